using System.Windows.Controls;
using LorroRio.ViewModels;

namespace LorroRio.Views
{
    /// <summary>
    /// Дерево каталога и избранных конструкций для вставки в чертёж.
    /// </summary>
    public partial class PaletteInsertStructure : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaletteInsertStructure"/> class.
        /// </summary>
        /// <param name="viewModel">The viewModel<see cref="PaletteInsertStructureViewModel"/></param>
        public PaletteInsertStructure(PaletteInsertStructureViewModel viewModel)
        {
            this.InitializeComponent();
            DataContext = viewModel;
        }
    }
}
