/*
 * Window bound to a given view model, with mouse wheel scrolling slowed down.
 */
namespace LorroRio.Views
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для ConductorsWindow.xaml
    /// </summary>
    public partial class ConductorsWindow : Window
    {
        public ConductorsWindow(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.DataContext = viewModel;
        }

        private void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One wheel notch (delta 120) scrolls 40 units; a positive delta scrolls up, hence the
            // subtraction.
            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - e.Delta / 3);
        }
    }
}
