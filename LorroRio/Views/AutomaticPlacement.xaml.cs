/*
 * Window code-behind that loads its XAML, runs ViewBindings.Prepare on it and binds the given
 * object as its data context.
 */
namespace LorroRio.Views
{
    using System.Windows;

    /// <summary>
    ///     Логика взаимодействия для AutomaticPlacement.xaml
    /// </summary>
    public partial class AutomaticPlacement : Window
    {
        public AutomaticPlacement(object context)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.DataContext = context;
        }
    }
}
