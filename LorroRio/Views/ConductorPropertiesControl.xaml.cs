/*
 * Conductor property panel: builds its XAML, then applies the shared binding set-up before
 * binding, so the first conversion already uses the UI culture.
 */
namespace LorroRio.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для ConductorPropertiesControl.xaml
    /// </summary>
    public partial class ConductorPropertiesControl : UserControl
    {
        public ConductorPropertiesControl(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.DataContext = viewModel;
        }
    }
}
