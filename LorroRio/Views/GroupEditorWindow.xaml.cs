namespace LorroRio.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using LorroRio.ViewModels;

    /// <summary>
    /// Логика взаимодействия для GroupEditorWindow.xaml
    /// </summary>
    public partial class GroupEditorWindow : Window
    {
        private readonly GroupEditorViewModel viewModel;

        public GroupEditorWindow(GroupEditorViewModel viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.viewModel = viewModel;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// The type's FilterTable command does nothing, so the table is rebuilt here after IsOn
        /// has changed; unsaved edits of the table are lost.
        /// </summary>
        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.DataTbl = this.viewModel.CreateTableOfdwgobjects();
        }

        /// <summary>
        /// Headers are the column captions (pole names for the "pref" + Handle columns); heading
        /// and headingOrder are hidden, and only the pole columns are editable.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = this.viewModel.DataTbl.Columns[e.PropertyName];
            e.Cancel = column.ColumnName == "heading" || column.ColumnName == "headingOrder";
            e.Column.Header = column.Caption;
            e.Column.IsReadOnly = !column.ColumnName.StartsWith("pref");
        }
    }
}
