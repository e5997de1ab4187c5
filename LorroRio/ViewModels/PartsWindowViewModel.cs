/*
 * Filters a parts catalogue for a picker dialog by a folder tree and a search text, and reports
 * how many parts stay visible. SetPartsViewFilter installs one predicate on the default collection
 * view of Parts. After that, setting SelectedFolder or SearchString refreshes that view and
 * recounts it. Folder membership is tested against a cached list holding the Ids of the selected
 * folder and all its descendants. The OK command closes the dialog only for a selected part that
 * is enabled for selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{
    public class PartsWindowViewModel : BaseViewModel
    {
        private ObservableCollection<Item> folders;
        private Item selectedFolder;
        private ObservableCollection<PartWinViewModel> parts;
        private ICollectionView partsCollectionView;
        private PartWinViewModel selectedPart;
        private string searchString;

        /// <summary>
        /// The selected folder's Id followed by the Ids of all its descendants. The first entry is
        /// also the key IsPartInSelectedFolder uses to decide whether the list is stale.
        /// </summary>
        private List<int> folderIDs = new List<int>();

        private int numberOfDisplayedParts;
        private double quantityOfSelectingParts;
        private bool selectionIsEnabled;
        private bool showQuantitySelector;

        public ObservableCollection<Item> Folders
        {
            get { return folders; }
            set
            {
                folders = value;
                OnPropertyChanged("Folders");
            }
        }

        public Item SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                selectedFolder = value;
                OnPropertyChanged("SelectedFolder");
                // Refresh re-runs the filter for every part. The count comes from enumerating the
                // view, which yields only the parts the filter accepted.
                PartsCollectionView.Refresh();
                NumberOfDisplayedParts = PartsCollectionView.Cast<PartWinViewModel>().Count(); 
            }
        }

        public ObservableCollection<PartWinViewModel> Parts
        {
            get { return parts; }
            set
            {
                parts = value;
                OnPropertyChanged("Parts");
            }
        }

        public ICollectionView PartsCollectionView
        {
            // GetDefaultView returns the same view for the same Parts collection, so the filter
            // installed earlier stays in effect. A newly assigned Parts collection gets a
            // different view that has no filter.
            get { return CollectionViewSource.GetDefaultView(Parts); }
            set
            {
                partsCollectionView = value;
                OnPropertyChanged("PartsCollectionView");
            }
        }

        public PartWinViewModel SelectedPart

        {
            get { return selectedPart; }
            set
            {
                selectedPart = value;
                OnPropertyChanged("SelectedPart");
            }
        }

        public string SearchString
        {
            get { return searchString; }
            set
            {
                searchString = value;
                OnPropertyChanged("SearchString"); 
                PartsCollectionView.Refresh();
                NumberOfDisplayedParts = PartsCollectionView.Cast<PartWinViewModel>().Count();
            }
        }

        public int NumberOfDisplayedParts
        {
            get { return numberOfDisplayedParts; }
            set
            {
                numberOfDisplayedParts = value;
                OnPropertyChanged("NumberOfDisplayedParts");
            }
        }

        public double QuantityOfSelectingParts
        {
            get { return quantityOfSelectingParts; }
            set
            {
                quantityOfSelectingParts = value;
                OnPropertyChanged("QuantityOfSelectingParts");
            }
        }

       public bool SelectionIsEnabled
        {
            get { return selectionIsEnabled; }
            set
            {
                selectionIsEnabled = value;
                OnPropertyChanged("SelectionIsEnabled");
            }
        }

         public bool ShowQuantitySelector
        {
            get { return showQuantitySelector; }
            set
            {
                showQuantitySelector = value;
                OnPropertyChanged("ShowQuantitySelector");
            }
        }

        private RelayCommand okCommand;

        public RelayCommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(obj =>
                {
                    // With no selection, or with a disabled part, the command does nothing and the
                    // dialog stays open.
                    if (SelectedPart != null && SelectedPart.IsEnabledToSelect)
                    {
                        DialogResult = true;
                    }
                }));
            }
        }


        /// <summary>
        /// Call this after Folders and Parts are assigned. With no folder selected it takes the
        /// first one, writing the field directly, so no notification or refresh is raised. First
        /// throws if Folders is empty.
        /// </summary>
        public void SetPartsViewFilter()
        {
            if (selectedFolder == null)
            {
                selectedFolder = Folders.First();
            }

            PartsCollectionView.Filter = item =>
            {
                var part = item as PartWinViewModel;

                // A user-parts folder ignores the tree: every IsUserPart part that matches the
                // search is shown.
                if (SelectedFolder is FolderUserParts)
                {
                    if (!part.IsUserPart)
                        return false;

                    return IsPartContainSearchString(part);
                }

                return IsPartInSelectedFolder(part) && IsPartContainSearchString(part);
            };
        }

        /// <summary>
        /// Case-insensitive substring test on ID, LongName, Supplier or Code in the current
        /// culture. "bolt" matches "Anchor Bolt M16". An empty search matches every part, because
        /// IndexOf of an empty string returns 0.
        /// </summary>
        private bool IsPartContainSearchString(PartWinViewModel part)
        {
            if (part.ID.IndexOf(SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                part.LongName.IndexOf(SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                part.Supplier.IndexOf(SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                part.Code.IndexOf(SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsPartInSelectedFolder(PartWinViewModel part)
        {
            // Example: folder 5 has child 7, which has child 9. Selecting folder 5 rebuilds the
            // list as [5, 7, 9], so a part with IdGroup 9 passes. Later calls for folder 5 reuse
            // the list without walking the tree again.
            if (!folderIDs.Any() || SelectedFolder.Id != folderIDs.First())
            {
                folderIDs = new List<int>() { SelectedFolder.Id };

                AddChildIDsToList(SelectedFolder);
            }

            return folderIDs.Contains(part.IdGroup);
           
        }

        /// <summary>
        /// Depth-first walk that appends each child's Id before the Ids of that child's own
        /// children.
        /// </summary>
        private void AddChildIDsToList(Item folder)
        {
            foreach (var item in folder.Items)
            {
                folderIDs.Add(item.Id);

                AddChildIDsToList(item);
            }
        }

    }


    /// <summary>
    /// Plain row data with no change notifications. IdGroup is matched against folder Ids,
    /// IsUserPart drives the user-parts folder, and IsEnabledToSelect gates OK.
    /// </summary>
    public class PartWinViewModel
    {
        public int IdGroup { get; set; }

        public string ID { get; set; }

        public string LongName { get; set; }

        public string Code { get; set; }

        public string Supplier { get; set; }

        public string Unit { get; set; }

        public double Weight { get; set; }

        public bool LongNameTranslationMissed { get; set; }

        public bool IsUserPart { get; set; }

        public bool IsEnabledToSelect { get; set; }
    }


}
