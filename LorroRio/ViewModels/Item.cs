/*
 * A tree node for the structure palette: a name, an id, child nodes with change notification, and
 * an expansion flag.
 */
using System.Collections.ObjectModel;

namespace LorroRio.ViewModels
{
    public class Item : BaseViewModel
    {
        public string Name { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Replacing the whole collection raises the change notification, so a bound tree rebuilds.
        /// Changes inside the collection are reported by the collection itself.
        /// </summary>
        public ObservableCollection<Item> Items
        {
            get { return items; }
            set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }
        private ObservableCollection<Item> items;

        public bool IsExpanded { get; set; }
    }

    /// <summary>
    /// The subclasses add no members and differ only by their type.
    /// </summary>
    public class MainDB : Item
    {
        public MainDB() : base() { }
    }

    public class MainDBServer : Item
    {
        public MainDBServer() : base() { }
    }

    public class FolderRU : Item 
    {
        public FolderRU() : base() { }
    }

    public class FolderUA : Item
    {
        public FolderUA() : base() { }
    }

    public class FolderKZ : Item
    {
        public FolderKZ() : base() { }
    }

    public class FolderBY : Item
    {
        public FolderBY() : base() { }
    }

    public class FolderPL : Item
    {
        public FolderPL() : base() { }
    }

    public class Favorites : Item
    {
        public Favorites() : base() { }
    }

    public class Folder : Item
    {
        public Folder() : base() { }
    }
}
