using LorroRio.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LorroRio.Views
{
    /// <summary>
    /// Defines the <see cref="PartsWindow" />
    /// </summary>
    public partial class PartsWindow : Window
    {
        /// <summary>
        /// Defines the viewModel
        /// </summary>
        private PartsWindowViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartsWindow"/> class.
        /// </summary>
        /// <param name="viewModel">The viewModel<see cref="PartsWindowViewModel"/></param>
        public PartsWindow(PartsWindowViewModel viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.viewModel = viewModel;
            DataContext = viewModel;
        }

        /// <summary>
        /// The TreeViewItem_RequestBringIntoView
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RequestBringIntoViewEventArgs"/></param>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request stops the surrounding scroll viewer from scrolling an item into
            // view when it is selected or focused.
            e.Handled = true;
        }

        /// <summary>
        /// The TreeView_SelectedItemChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RoutedPropertyChangedEventArgs{object}"/></param>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared selection or a node that is not an Item is ignored, and the view model's
            // SelectedFolder keeps its last value.
            if (!((sender as TreeView)?.SelectedItem is Item item)) { return; }
            this.viewModel.SelectedFolder = item;
        }
    }
}
