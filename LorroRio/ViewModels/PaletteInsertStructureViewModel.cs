/*
 * The palette's tree root, whose commands turn clicks into events for the host or into actions.
 * Insert commands raise DwgObjectSelected or UserDwgObjectSelected, and delete asks for
 * confirmation before removing a user structure. Navigation starts a process on the given target.
 */
using System;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Repositories;
using System.Windows;
using System.Diagnostics;

namespace LorroRio.ViewModels
{
    /// <summary>
    /// Root of the palette tree of main and user structure folders. polesOnly is kept so
    /// UpdateTreeView rebuilds the tree with the same filter.
    /// </summary>
    public class PaletteInsertStructureViewModel : Item
    {
        /// <summary>
        /// This is the filter passed to FactoryDB.CreateMainAndUserFolders on both construction and
        /// refresh.
        /// </summary>
        private readonly bool polesOnly;

        #region Command Members

        private RelayCommand insertStructure;
        private RelayCommand insertUserStructure;
        private RelayCommand deleteUserStructure;
        private RelayCommand navigateCommand;

        #endregion

        public PaletteInsertStructureViewModel(bool polesOnly)
            : base()
        {
            Name = "VM";
            // Items is built before polesOnly is stored, but both calls receive the same
            // constructor argument.
            Items = FactoryDB.CreateMainAndUserFolders(polesOnly);
            this.polesOnly = polesOnly;
        }

        #region Command Members

        /// <summary>
        /// Both events pass the command parameter's text as sender, not this view model, so
        /// handlers read the structure name from the sender.
        /// </summary>
        public event EventHandler DwgObjectSelected;
        public event EventHandler UserDwgObjectSelected;

        /// <summary>
        /// With no subscriber attached, executing the command does nothing.
        /// </summary>
        public RelayCommand InsertStructure
        {
            get
            {
                return insertStructure ?? (insertStructure = new RelayCommand(obj =>
                                                                                  {
                                                                                      if (DwgObjectSelected != null)
                                                                                          DwgObjectSelected(obj.ToString(), EventArgs.Empty);
                                                                                  }));
            }
        }

        /// <summary>
        /// Same pattern as InsertStructure but for user structures, raising UserDwgObjectSelected.
        /// </summary>
        public RelayCommand InsertUserStructure
        {
            get
            {
                return insertUserStructure ?? (insertUserStructure = new RelayCommand(obj =>
                                                                                          {
                                                                                              if (UserDwgObjectSelected != null)
                                                                                                  UserDwgObjectSelected(
                                                                                                      obj.ToString(),
                                                                                                      EventArgs.Empty);
                                                                                          }));
            }
        }

        public RelayCommand DeleteUserStructure
        {
            get
            {
                return deleteUserStructure ?? (deleteUserStructure = new RelayCommand(obj =>
                                                                                          {
                                                                                              var structureName = obj.ToString();
                                                                                              // Removes the structure from the user database only
                                                                                              // after the user confirms with OK. The tree is not
                                                                                              // rebuilt here; UpdateTreeView does that.
                                                                                              if (
                                                                                                 System.Windows.MessageBox.Show(
                                                                                                     string.Format(
                                                                                                         "{0} {1}?",
                                                                                                         Res_Strings.
                                                                                                             delete, structureName),
                                                                                                     "Удаление",
                                                                                                     System.Windows.MessageBoxButton.OKCancel,
                                                                                                     System.Windows.MessageBoxImage.Warning) ==
                                                                                                 System.Windows.MessageBoxResult.OK)
                                                                                          FactoryDB.Userdatabase.DeleteStructure
                                                                                                  (structureName);
                                                                                          }));
            }
        }

        public RelayCommand NavigateCommand
        {
            get
            {
                // The parameter text is handed directly to Process.Start.
                return navigateCommand ?? (navigateCommand =new RelayCommand(obj => Process.Start(obj.ToString())));
            }
        }

        #region Actions

        public void UpdateTreeView()
        {
            // Assigning through Items raises the change notification, so the bound tree shows the
            // refreshed folders.
            Items = FactoryDB.CreateMainAndUserFolders(polesOnly);
        }

        #endregion

        #endregion
    }
}
