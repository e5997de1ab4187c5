/*
 * Structure property panel: builds its XAML, then applies the shared binding set-up before
 * binding, so the first conversion already uses the UI culture.
 */
namespace LorroRio.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для StructurePropertiesControl.xaml
    /// </summary>
    public partial class StructurePropertiesControl : UserControl
    {
        public StructurePropertiesControl(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.DataContext = viewModel;
        }
    }
}
