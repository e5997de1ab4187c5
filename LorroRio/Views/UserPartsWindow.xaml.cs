namespace LorroRio.Views
{
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для UserPartsWindow.xaml
    /// </summary>
    public partial class UserPartsWindow : Window
    {
        public UserPartsWindow(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            // The collection sources in the resources bind to this object too.
            this.DataContext = viewModel;
        }
    }
}
