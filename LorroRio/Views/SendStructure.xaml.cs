using System.Windows;

namespace LorroRio.Views
{
    /// <summary>
    /// Defines the <see cref="SendStructure" />
    /// </summary>
    public partial class SendStructure : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendStructure"/> class.
        /// </summary>
        /// <param name="viewModel">The viewModel<see cref="object"/></param>
        public SendStructure(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            // Any object may be the binding source; nothing here checks its type or null.
            DataContext = viewModel;
        }
    }
}
