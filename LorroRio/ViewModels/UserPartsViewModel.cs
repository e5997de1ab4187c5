/*
 * Edits the user parts list in memory, built from a DataTable and turned back into one on demand.
 * The constructor copies the table rows into UserPartViewModel items and keeps the table only for
 * its schema. GetUserPartsAsATable clones that schema to rebuild rows in a fixed column order.
 * CanUserAddRows compares the count with a capacity read once from preferences and is re-announced
 * on each collection change. Save and Send both run ValidateUserParts first; Save only sets
 * DialogResult, while Send opens the send window with a freshly built table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Repositories;
using LorroRio.Views;

namespace LorroRio.ViewModels
{
    public class UserPartsViewModel: BaseViewModel
    {
        /// <summary>
        /// Kept for its columns only; its rows are not read again after the constructor converts
        /// them.
        /// </summary>
        private readonly DataTable userPartsTable;
        private ObservableCollection<UserPartViewModel> userParts;

        public ObservableCollection<UserPartViewModel> UserParts
        {
            get { return userParts; }
            set
            {
                userParts = value;
                OnPropertyChanged("UserParts");
            }
        }

        private UserPartViewModel selectedPart;

        public UserPartViewModel SelectedPart
        {
            get { return selectedPart; }
            set
            {
                selectedPart = value;
                OnPropertyChanged("SelectedPart");
            }
        }

        /// <summary>
        /// Read once in the constructor, so later preference changes do not affect this instance.
        /// </summary>
        private readonly int userDBCapacity;
        private readonly IPreferencesRepository PreferencesRepository;
        public Dictionary<int,string> Headings { get; }
        public Dictionary<string,string> Units { get; }
        public List<string> Suppliers { get; }
        public string UserDBCapacityText { get;}
        /// <summary>
        /// With a capacity of 100, adding rows is allowed up to 99 parts and disabled at 100.
        /// </summary>
        public bool CanUserAddRows
        {
            get
            {
                return UserParts.Count < userDBCapacity;
            }

        }

        private readonly string canUserAddRowsPropName = "CanUserAddRows";




        public UserPartsViewModel(DataTable userPartsTable, IPreferencesRepository preferencesRepository)
        {
            UserParts = ConvertTableToUserParts(userPartsTable);
            this.userPartsTable = userPartsTable;
            Headings = DAL.GetHeadings();
            Units = DAL.GetUnits();
            Suppliers = FactoryDB.GetSuppliers();
            PreferencesRepository = preferencesRepository;
            // GetPreferences is called once here; the same capacity also feeds the text shown to
            // the user.
            userDBCapacity = PreferencesRepository.GetPreferences().UserDBCapacity;
            UserDBCapacityText = string.Format(Res_Strings.udb_MaxQuantity, userDBCapacity);

            // Preselects the first part so DeleteCommand has a target; an empty table leaves
            // SelectedPart null.
            if (UserParts.Any())
                SelectedPart = UserParts.First();

            // Every add or remove re-raises CanUserAddRows, so the view enables or disables new
            // rows as the count crosses the capacity.
            UserParts.CollectionChanged += UserParts_CollectionChanged;

        }

        /// <summary>
        /// Временное решение. Потом заменим Userdatabase.UserElements с DataTable на коллекцию и замапим
        /// </summary>
        [Obsolete("Временное решение. Потом заменим Userdatabase.UserElements с DataTable на коллекцию и замапим")]
        public DataTable GetUserPartsAsATable()
        {
            // Clone copies the schema without rows. Rows.Add fills values by position, so the
            // source table's columns must run heading id, id, long name, code, supplier, unit,
            // weight.
            var table = userPartsTable.Clone();
                foreach (var part in UserParts)
                {
                    table.Rows.Add(part.Id_default_heading, part.ID_element, part.LongName, part.Code, part.Supplier, part.Unit, part.Weight);
                }

            // Marks the new rows as Unchanged so the returned table carries no pending additions.
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Временное решение. Потом заменим Userdatabase.UserElements с DataTable на коллекцию и замапим
        /// </summary>
        [Obsolete("Временное решение. Потом заменим Userdatabase.UserElements с DataTable на коллекцию и замапим")]
        private ObservableCollection<UserPartViewModel> ConvertTableToUserParts(DataTable table)
        {
            var observableCollection = new ObservableCollection<UserPartViewModel>();
            foreach (DataRow row in table.Rows)
            {
                // Field<int> requires a value in id_default_heading, while a null weight becomes
                // 0; string columns may stay null and are caught later by validation where they
                // are required.
                var userPart =
                    new UserPartViewModel
                    {
                        Id_default_heading = row.Field<int>("id_default_heading"),
                        ID_element = row.Field<string>("id_element"),
                        LongName = row.Field<string>("longName"),
                        Code = row.Field<string>("code"),
                        Supplier = row.Field<string>("originFactory"),
                        Unit = row.Field<string>("unit"),
                        Weight =  row.Field<double?>("weight") ?? 0,
                    };

                observableCollection.Add(userPart);
            }

            return observableCollection;
        }

        #region [ Event handlers ]

        private void UserParts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(canUserAddRowsPropName);
        }

        #endregion

        #region [ Validate ]
        /// <summary>
        /// Returns the first problem found or an empty string. Weight is checked by the part's own
        /// per-cell validation.
        /// </summary>
        private string ValidateUserParts()
        {
            // Parts are checked one at a time in list order, and within a part in the order type,
            // unit, weight, uniqueness, so only the first problem found is returned.
            var error = String.Empty;

            foreach (UserPartViewModel userPart in UserParts)
            {
                if (String.IsNullOrEmpty(userPart.ID_element))
                {
                    return String.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_type);
                }
                if (String.IsNullOrEmpty(userPart.Unit))
                {
                    return String.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_unit);
                }
                if (!String.IsNullOrEmpty(userPart["Weight"]))
                {
                    return userPart["Weight"];
                }
                // Counts parts sharing this id with ordinal equality; for ids A, B, A the first A
                // already counts 2 and fails, while A and a would both pass. The scan repeats for
                // every part, so the cost grows with the square of the count.
                if (UserParts.Count(n => (n.ID_element == userPart.ID_element)) > 1)
                {
                    return String.Format(Res_Strings.valueMustBeUnique, Res_Strings.sp_type);
                }
            }

            return error;
        }

        #endregion

        #region [ Commands ]

        private RelayCommand deleteCommand;
        public RelayCommand DeleteCommand
        {
            get
            {
                return deleteCommand ??
                       (deleteCommand = new RelayCommand(
                                              obj =>
                                              {

                                                  // With no selection nothing is removed;
                                                  // CanUserAddRows is still raised, though a real
                                                  // removal has already raised it through
                                                  // CollectionChanged.
                                                  if (SelectedPart != null)
                                                      UserParts.Remove(SelectedPart);

                                                  OnPropertyChanged(canUserAddRowsPropName);
                                              }));
            }
        }


        private RelayCommand saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return saveCommand ??
                       (saveCommand = new RelayCommand(
                                              obj =>
                                              {
                                                  // Nothing is written here; a passing check only sets
                                                  // DialogResult, leaving the edited list in
                                                  // UserParts.
                                                  var error = ValidateUserParts();

                                                  if(!string.IsNullOrWhiteSpace(error))
                                                  {
                                                      MessageBox.Show(error, Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                      return;
                                                  }

                                                  DialogResult = true;
                                              }));
            }
        }


        private RelayCommand sendCommand;
        public RelayCommand SendCommand
        {
            get
            {
                return sendCommand ??
                       (sendCommand = new RelayCommand(
                                              obj =>
                                              {
                                                  // An empty list is reported as nothing to send
                                                  // before validation runs, since an empty list would
                                                  // otherwise pass it.
                                                  if (!UserParts.Any())
                                                  {
                                                      MessageBox.Show(Res_Strings.nothingToSend, Res_Strings.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                                                      return;
                                                  }

                                                  var error = ValidateUserParts();

                                                  if (!string.IsNullOrWhiteSpace(error))
                                                  {
                                                      MessageBox.Show(error, Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                      return;
                                                  }

                                                  // The table is rebuilt from the current list at this
                                                  // moment, and the send window runs modally with the
                                                  // same preferences repository.
                                                  var window = new Form_SendUserParts(GetUserPartsAsATable(), PreferencesRepository);
                                                  window.ShowDialog();
                                                  
                                              }));
            }
        }


        #endregion
    }
}
