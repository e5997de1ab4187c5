namespace LorroRio.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Length and parts of a linear object (conductor, trench); used inside their property
    /// controls and bound to the same view model through the inherited DataContext.
    /// </summary>
    public partial class LinearPartsControl : UserControl
    {
        public LinearPartsControl()
        {
            this.InitializeComponent();
        }
    }
}
