/*
 * Builds an editable bill-of-materials table from a set of structures and writes the user's edits
 * back to them. CreateTableOfdwgobjects builds one row per heading and part id and one quantity
 * column per structure of an enabled type. Row 0 holds the structure numbers. DeletePart,
 * ReplacePart and AddPart change rows, and CalculateTotalColumn refreshes the total column after
 * them and when the selected row moves while edits are pending. Save reads the row states to
 * remove, recreate or add parts on each structure, sends each structure to the CAD facade, then
 * accepts the changes. Those row states are the only record of pending edits, so accepting changes
 * elsewhere would make Save skip them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Repositories;
using LorroRio.Views;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace LorroRio.ViewModels
{
    public class GroupEditorViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The commands and CalculateTotalColumn use this field directly. Only assignments through
        /// DataTbl notify the view.
        /// </summary>
        private DataTable dataTbl;
        /// <summary>
        /// Save edits the Parts of these structures. Table columns map back to them by handle.
        /// </summary>
        public List<StructureDrawingViewModel> Structures { get; set; }

        public DataTable DataTbl
        {
            get { return dataTbl; }
            set
            {
                dataTbl = value;
                OnPropertyChanged("DataTbl");
            }
        }

        /// <summary>
        /// Holds one entry per distinct localized type name, built in the constructor.
        /// CreateTableOfdwgobjects drops structures whose entry is not IsOn.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TypeOfObjectViewModel> Types { get; set; }

        /// <summary>
        /// Setting this also recalculates totals through OnPropertyChanged when the table holds
        /// uncommitted edits. A cell edit's total therefore catches up once the user moves to
        /// another row.
        /// </summary>
        public DataRowView SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged("SelectedRow");
            }
        }

        private DataRowView selectedRow;

        #region Command Members

        private RelayCommand deletePart;
        private RelayCommand replacePart;
        private RelayCommand addPart;
        private RelayCommand exportToDWG;
        private RelayCommand exportToExcel;
        private RelayCommand save;

        #endregion

        private readonly Preferences preferences;
        private readonly ICadFacade cadFacade;

        #endregion

        #region Constructor Members

        /// <summary>
        /// Preferences and Types must be set before the table is built, because
        /// CreateTableOfdwgobjects filters by Types and parses quantities with preferences.Culture.
        /// </summary>
        public GroupEditorViewModel(List<StructureDrawingViewModel> structures, IPreferencesRepository preferencesRepository, ICadFacade cadFacade)
        {
            Structures = structures;
            preferences = preferencesRepository.GetPreferences();
            this.cadFacade = cadFacade;

            Types = new System.Collections.ObjectModel.ObservableCollection<TypeOfObjectViewModel>();
            foreach (StructureDrawingViewModel blObj in structures)
            {
                // Types are deduplicated by localized name, so five structures of two types give
                // two entries.
                if (!Types.Where(n => n.LocalizedName == blObj.ObjectType.LocalizedName).Any())
                {
                    Types.Add(new TypeOfObjectViewModel(blObj.ObjectType.LocalizedName, true));
                }
            }

            DataTbl = CreateTableOfdwgobjects();
        }

        #endregion

        #region Command Members

        public RelayCommand DeletePart
        {
            get
            {
                return deletePart ?? (deletePart = new RelayCommand(obj =>
                {
                    // Row 0 is the structure-number row and its item_name is blank spaces, so the
                    // trim check keeps it from being deleted. Without a selected row nothing is deleted.
                    if (SelectedRow != null && SelectedRow.Row.Field<string>("item_name").Trim() != string.Empty)
                    {
                        // Delete only marks a row loaded from the structures as Deleted, so Save
                        // can still read its original id. A row added since the last AcceptChanges
                        // is removed at once.
                        SelectedRow.Delete();
                    }
                }));
            }
        }

        public RelayCommand ReplacePart
        {
            get
            {
                return replacePart ?? (replacePart = new RelayCommand(obj =>
                {
                    string value = SelectedRow?.Row.Field<string>("item_name");
                    // Blank item_name marks the structure-number row, which has no part to
                    // replace, as does no selected row.
                    if (String.IsNullOrWhiteSpace(value))
                        return;

                    // Opens the parts window in replace mode with only the current id.
                    PartsWindowViewModel dataContext =
                        FactoryDB.CreatePartsWindowViewModel(FactoryDB.PartSelectionMode.GroupEditorReplaceCommand,
                                                             new List<string> { value });

                    PartsWindow window = new PartsWindow(dataContext);
                    window.ShowDialog();
                    if (dataContext.DialogResult != true)
                        return;

                    // Rows still holds Deleted rows until AcceptChanges, so the state check keeps
                    // their ids out of the list.
                    List<string> lst = new List<string>();
                    foreach (DataRow n in dataTbl.Rows)
                    {
                        if (n.RowState != DataRowState.Deleted && n.RowState != DataRowState.Detached)
                        {
                            lst.Add(n.Field<string>("item_name"));
                        }
                    }
                    // The new id is looked up by item_name alone, so a match under another heading
                    // still counts as a duplicate. If the user cancels the merge prompt, nothing
                    // changes.
                    if (lst.Contains(dataContext.SelectedPart.ID))
                    {
                        if (MessageBox.Show(string.Format(Res_Strings.mess_PartDduplicatingMerge, dataContext.SelectedPart.ID),
                            Res_Strings.Information, MessageBoxButton.OKCancel,
                            MessageBoxImage.Information) == MessageBoxResult.OK)
                        {
                            DataRow dataRow =
                                dataTbl.AsEnumerable().Where(n => n.RowState != DataRowState.Deleted && n.RowState != DataRowState.Detached
                                    && n.Field<string>("item_name") == dataContext.SelectedPart.ID).First();

                            // The structure quantity columns run from ordinal 4 up to the three
                            // trailing columns total, unit and weight. With two structures the
                            // table has 9 columns, so i takes 4 and 5.
                            for (int i = 4; i < dataTbl.Columns.Count - 3; i++)
                            {
                                DataColumn col = dataTbl.Columns[i];
                                string d = dataRow.Field<string>(col.ColumnName);
                                string s = SelectedRow.Row.Field<string>(col.ColumnName);
                                double number, number1;
                                // Merge rule per structure: a parsable source value is copied into
                                // an empty target or added to a numeric one. Otherwise it
                                // overwrites the target. Source "3" and target "2" give "5". A
                                // blank source parses as 0, so a numeric target keeps its value.
                                if (s != null && MyTryParse(s, out number))
                                {
                                    if (d == null)
                                    {
                                        dataRow.SetField(col.ColumnName, s);
                                    }
                                    else
                                    {
                                        if (MyTryParse(d, out number1))
                                            dataRow.SetField(col.ColumnName, (number1 + number).ToString());
                                        else
                                            dataRow.SetField(col.ColumnName, s);
                                    }
                                }
                            }
                            // The merged row is removed and the surviving row's total is
                            // recomputed.
                            SelectedRow.Delete();
                            CalculateTotalColumn(ref dataTbl);
                            return;
                        }
                    }
                    else
                    {
                        // Only the descriptive fields take the new part's data. The per-structure
                        // quantities stay in place, so the total does not change.
                        Part part = FactoryDB.CreatePart(dataContext.SelectedPart.ID, 0, true, string.Empty);

                        SelectedRow.Row.SetField("heading", part.TargetHeaderName);
                        SelectedRow.Row.SetField("headingOrder", part.TargetHeaderOrder);
                        SelectedRow.Row.SetField("longName", part.LongName);
                        SelectedRow.Row.SetField("item_name", part.ID_element);
                        SelectedRow.Row.SetField("unit", part.Unit);
                        SelectedRow.Row.SetField("weight", part.WeightToString);
                    }
                }));
            }
        }

        public RelayCommand AddPart
        {
            get
            {
                return addPart ?? (addPart = new RelayCommand(obj =>
                {
                    // The ids already in the table are handed to the parts window.
                    List<string> lst = new List<string>();
                    foreach (DataRow n in dataTbl.Rows)
                    {
                        if (n.RowState != DataRowState.Deleted && n.RowState != DataRowState.Detached)
                        {
                            lst.Add(n.Field<string>("item_name"));
                        }
                    }

                    PartsWindowViewModel dataContext =
                        FactoryDB.CreatePartsWindowViewModel(FactoryDB.PartSelectionMode.GroupEditorAddCommand, lst);

                    PartsWindow window = new PartsWindow(dataContext);
                    window.ShowDialog();
                    if (dataContext.DialogResult == true)
                    {
                        Part part =
                            FactoryDB.CreatePart(dataContext.SelectedPart.ID, dataContext.QuantityOfSelectingParts, true, string.Empty);

                        DataRow dataRow = DataTbl.NewRow();
                        dataRow.SetField("heading", part.TargetHeaderName);
                        dataRow.SetField("headingOrder", part.TargetHeaderOrder);
                        dataRow.SetField("longName", part.LongName);
                        dataRow.SetField("item_name", part.ID_element);
                        dataRow.SetField("unit", part.Unit);
                        dataRow.SetField("weight", part.WeightToString);

                        // A positive chosen quantity fills every structure column. For example, 2
                        // across three structures gives cells of "2" and a total of 6. A zero
                        // quantity leaves the cells empty.
                        if (part.Quantity > 0)
                        {
                            foreach (DataColumn column in DataTbl.Columns)
                            {
                                if (column.ColumnName != "heading" && column.ColumnName != "headingOrder"
                                    && column.ColumnName != "longName" && column.ColumnName != "item_name"
                                    && column.ColumnName != "unit" && column.ColumnName != "weight"
                                    && column.ColumnName != "total")
                                {
                                    dataRow.SetField(column.ColumnName, part.QuantityToString);
                                }
                            }
                        }
                        DataTbl.Rows.Add(dataRow);
                        CalculateTotalColumn(ref dataTbl);
                    }
                }));
            }
        }

        public RelayCommand ExportToDWG
        {
            get
            {
                // Passes the table as currently edited, whether saved or not.
                return exportToDWG ?? (exportToDWG = new RelayCommand(obj => cadFacade.DrawSupportsSpecification(dataTbl)));
            }
        }

        public RelayCommand ExportToExcel
        {
            get
            {
                return exportToExcel ?? (exportToExcel = new RelayCommand(obj =>
                {
                    // Only .xlsx is offered, with the localized BOM name as the default file name.
                    SaveFileDialog saveFileDialog = new SaveFileDialog() { Filter = "Excel (*.xlsx)|*.xlsx", FileName = Res_Strings.BOM + ".xlsx" };
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // Сохраняем имя выбранного файла
                        string fileName = saveFileDialog.FileName;

                        // Проверяем доступ к файлу
                        if (File.Exists(fileName) && !IOHelper.CanWrite(fileName))
                        {
                            MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        try
                        {
                            LorroRio.ExportToExcel.ExportUPoleBOMToExcel(fileName, dataTbl);
                            // Opens the written workbook with its associated application. Any
                            // failure in export or opening is shown as the exception message.
                            Process.Start(fileName);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }));
            }
        }

        public RelayCommand Save
        {
            get
            {
                return save ??
                       (save =
                        new RelayCommand(
                            obj =>
                            {
                                // Each structure column is processed in turn: every row is applied
                                // to that column's structure, and then the structure is saved.
                                foreach (DataColumn col in dataTbl.Columns)
                                {
                                    if (col.ColumnName == "heading" || col.ColumnName == "headingOrder" ||
                                        col.ColumnName == "longName" || col.ColumnName == "item_name" ||
                                        col.ColumnName == "unit" || col.ColumnName == "weight" ||
                                        col.ColumnName == "total")
                                    {
                                        continue;
                                    }
                                    // Strips the four-character "pref" prefix that
                                    // CreateTableOfdwgobjects put on the handle, so "prefABC" maps
                                    // back to the structure with handle "ABC".
                                    StructureDrawingViewModel dwgObj = Structures.Where(n => n.Handle == col.ColumnName.Remove(0, 4)).First(); 
                                    foreach (DataRow row in dataTbl.Rows)
                                    {
                                        // The Deleted test comes first because reading the current
                                        // item_name of a deleted row throws. Rows with a blank
                                        // item_name, which is the header row, go to the else
                                        // branch.
                                        if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached ||
                                            !string.IsNullOrWhiteSpace(row.Field<string>("item_name")))
                                        {
                                            // Unchanged rows match no case and leave the structure
                                            // alone.
                                            switch (row.RowState)
                                            {
                                                case DataRowState.Deleted:
                                                    {
                                                        // A deleted row only has an Original version, so the
                                                        // id is read from there and every entry of the part
                                                        // that the table shows (UseInTheBOM) removed from this
                                                        // structure.
                                                        var id = row.Field<string>("item_name", DataRowVersion.Original);
                                                        if (!dwgObj.Parts.Where(n => n.ID_element == id && n.UseInTheBOM).Any())
                                                            continue;

                                                        foreach (Part findPart in dwgObj.Parts.Where(n => n.ID_element == id && n.UseInTheBOM).ToList())
                                                            dwgObj.Parts.Remove(findPart);
                                                        continue;
                                                    }

                                                case DataRowState.Modified:
                                                    {
                                                        // The original id lets a row whose part was swapped
                                                        // by ReplacePart still find the old part on the
                                                        // structure.
                                                        var idChanged = row.Field<string>("item_name", DataRowVersion.Original);
                                                        var val = row.Field<string>(col.ColumnName);
                                                        double number;
                                                        // An unparsable cell aborts the save with a warning.
                                                        // Structures of earlier columns have already been
                                                        // sent by then, and AcceptChanges is not reached, so
                                                        // the edits stay pending.
                                                        if (!MyTryParse(val, out number))
                                                        {
                                                            MessageBox.Show(Res_Strings.mess_InvalidDataInput, Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                            return;
                                                        }

                                                        // A blank or zero quantity removes the part's entries
                                                        // that the table shows from this structure; entries
                                                        // left out of the BOM stay.
                                                        if (string.IsNullOrWhiteSpace(val) || number == 0)
                                                        {
                                                            if (!dwgObj.Parts.Where(n => n.ID_element == idChanged && n.UseInTheBOM).Any())
                                                                continue;

                                                            foreach (Part findPart in dwgObj.Parts.Where(n => n.ID_element == idChanged && n.UseInTheBOM).ToList())
                                                                dwgObj.Parts.Remove(findPart);
                                                            continue;
                                                        }

                                                        // The part is recreated rather than edited so a
                                                        // replaced id takes the new part's data, while
                                                        // UseInTheBOM and Comment carry over from the old
                                                        // one. The cell holds the sum of all the part's
                                                        // entries in the table, so the new part replaces
                                                        // all of them.
                                                        if (dwgObj.Parts.Where(n => n.ID_element == idChanged && n.UseInTheBOM).Any())
                                                        {
                                                            Part findPart = dwgObj.Parts.Where(n => n.ID_element == idChanged && n.UseInTheBOM).First();
                                                            Part newPart = FactoryDB.CreatePart(row.Field<string>("item_name"), number, findPart.UseInTheBOM, findPart.Comment);
                                                            foreach (Part oldPart in dwgObj.Parts.Where(n => n.ID_element == idChanged && n.UseInTheBOM).ToList())
                                                                dwgObj.Parts.Remove(oldPart);
                                                            dwgObj.Parts.Add(newPart);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            // When the structure has no BOM entry for the old
                                                            // id, the part is added fresh with UseInTheBOM set
                                                            // and an empty comment.
                                                            Part newPart = FactoryDB.CreatePart(row.Field<string>("item_name"), number, true, string.Empty);
                                                            dwgObj.Parts.Add(newPart);
                                                            continue;
                                                        }
                                                    }

                                                case DataRowState.Added:
                                                    {
                                                        var val = row.Field<string>(col.ColumnName);
                                                        double number;
                                                        if (!MyTryParse(val, out number))
                                                        {
                                                            MessageBox.Show(Res_Strings.mess_InvalidDataInput, Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                            return;
                                                        }

                                                        // An added row with a blank or zero cell adds
                                                        // nothing to that structure.
                                                        if (!String.IsNullOrWhiteSpace(val) && number != 0)
                                                        {
                                                            Part addPart = FactoryDB.CreatePart(row.Field<string>("item_name"),
                                                                number, true, string.Empty);
                                                            dwgObj.Parts.Add(addPart);
                                                        }
                                                        continue;
                                                    }
                                            }
                                        }
                                        else
                                        {
                                            // The header row's cell becomes the structure number
                                            // on every save, whatever its row state.
                                            dwgObj.Number = row.Field<string>(col.ColumnName);
                                        }
                                    }

                                    // Each structure is sent once, after all rows have been
                                    // applied to it.
                                    cadFacade.SaveDwgObjectToDwg(dwgObj, EventArgs.Empty);
                                }

                                    // AcceptChanges drops Deleted rows and marks the rest
                                    // Unchanged, so the next Save acts only on later edits.
                                    dataTbl.AcceptChanges();
                                    MessageBox.Show(Res_Strings.changesSaved, Res_Strings.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            ));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts from the four key columns plus unit and weight, adds the structure-number row,
        /// then adds one column per kept structure. It merges parts by heading and id and appends
        /// the total column. Finally it moves unit and weight to the end.
        /// </summary>
        public DataTable CreateTableOfdwgobjects()
        {
            bool notFoundUnknownParts = false;

            DataTable dataTable = new DataTable("MyTable");
            // Объявление переменной-столбца.  
            DataColumn dataHeading = new DataColumn("heading", Type.GetType("System.String"));
            // Unset rows get a large headingOrder. The header row gets -999999, so it orders
            // before every part row.
            DataColumn dataHeadingOrder = new DataColumn("headingOrder", Type.GetType("System.Int32"))
            { DefaultValue = 999999 };
            DataColumn dataLongName = new DataColumn("longName", Type.GetType("System.String"));
            DataColumn dataItem_name = new DataColumn("item_name", Type.GetType("System.String"));
            DataColumn dataProductionUnit = new DataColumn("unit", Type.GetType("System.String"));
            DataColumn dataWeight = new DataColumn("weight", Type.GetType("System.String"));

            dataLongName.Caption = "";
            dataItem_name.Caption = "";
            dataProductionUnit.Caption = Res_Strings.sp_unit;
            dataWeight.Caption = Res_Strings.sp_weight;
            //Добавим столбцы в таблицу  
            dataTable.Columns.Add(dataHeading);
            dataTable.Columns.Add(dataHeadingOrder);
            dataTable.Columns.Add(dataLongName);
            dataTable.Columns.Add(dataItem_name);
            dataTable.Columns.Add(dataProductionUnit);
            dataTable.Columns.Add(dataWeight);

            // Строка с записями шапки
            DataRow headerDataRow = dataTable.NewRow();
            headerDataRow.SetField(dataHeading.ColumnName, "numbers");
            headerDataRow.SetField(dataHeadingOrder.ColumnName, -999999);
            headerDataRow.SetField(dataLongName.ColumnName, "  " + Res_Strings.upsp_poleNumber);
            // Blank spaces in item_name are what the commands and Save use to recognise this row.
            headerDataRow.SetField(dataItem_name.ColumnName, "  ");
            dataTable.Rows.Add(headerDataRow);

            // Объявление переменной-ключа.   
            dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[dataHeading.ColumnName], dataTable.Columns[dataItem_name.ColumnName] };

            NaturalComparator comparer = new NaturalComparator();
            // OrderBy is stable, so structures end up ordered by Number with ties ordered by Name,
            // both through NaturalComparator.
            foreach (StructureDrawingViewModel dwgObject in Structures.OrderBy(n => n.Name, comparer).OrderBy(n => n.Number, comparer))
            {
                //фильтрация drawObjectsList от ненужных objs
                #region Filtration

                if (!Types.Where(n => n.LocalizedName == dwgObject.ObjectType.LocalizedName).Any()
                    || Types.Where(n => n.LocalizedName == dwgObject.ObjectType.LocalizedName).First().IsOn)
                {
                    #region Это цикл добавления столбца  - это делается 1 раз для каждого objectID

                    // The column name is "pref" plus the handle, which Save strips to find the
                    // structure again.
                    DataColumn dataColumn = new DataColumn("pref"+dwgObject.Handle, Type.GetType("System.String"))
                            { Caption = dwgObject.Name };
                    dataTable.Columns.Add(dataColumn);

                    dataTable.Rows[0].SetField(dataColumn.ColumnName, dwgObject.Number);
                    #endregion

                    #region это цикл заполнения строк значениями - это делается 1 раз для каждого детали в objecte
                    foreach (Part part in dwgObject.Parts)
                    {
                        // Parts not flagged UseInTheBOM never enter the table, so Save leaves them
                        // untouched.
                        if (part.UseInTheBOM)
                        {
                            //пытаемся свежесозданную записать объект, если именно такого  еще небыло,
                            //либо попытаемся получить ссылку на объект, записанный при предыдущих шагах -
                            //чтобы в него добавить количество элемента
                            object[] findTheseVals = new object[] { part.TargetHeaderName, part.ID_element };
                            if (dataTable.Rows.Contains(findTheseVals))
                            {
                                //биндинг ячеек к таблице деталей
                                DataRow dataRow = dataTable.Rows.Find(findTheseVals);

                                // The same part repeated in one structure accumulates. An empty
                                // cell converts to 0, so a cell of "2" plus a quantity of 3
                                // becomes "5".
                                double commonMater = Convert.ToDouble(dataRow.Field<string>(dataColumn.ColumnName), preferences.Culture) + part.Quantity;
                                dataRow.SetField(dataColumn.ColumnName, commonMater.ToString(preferences.Culture));
                            }
                            else
                            {
                                //биндинг ячеек к таблице деталей
                                DataRow dataRow = dataTable.NewRow();
                                dataRow.SetField(dataHeading.ColumnName, part.TargetHeaderName);
                                dataRow.SetField(dataHeadingOrder.ColumnName, part.TargetHeaderOrder);
                                dataRow.SetField(dataLongName.ColumnName, part.LongName);
                                dataRow.SetField(dataItem_name.ColumnName, part.ID_element);
                                dataRow.SetField(dataProductionUnit.ColumnName, part.Unit);
                                dataRow.SetField(dataWeight.ColumnName, part.WeightToString);
                                dataRow.SetField(dataColumn.ColumnName, part.QuantityToString);

                                dataTable.Rows.Add(dataRow);
                            }
                        }
                    }
                    #endregion
                }
            }
            #endregion

            if (notFoundUnknownParts)
            {
                MessageBox.Show(string.Format(Res_Strings.mess_unknownElementFound, DAL.GetLocalizedHeadingText(0)), Res_Strings.Information, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Расчет колонки с общей массой - начало
            DataColumn dataTotalColumn = new DataColumn("total", Type.GetType("System.String")) { Caption = Res_Strings.upsp_sum };

            // Total is added last, then weight and unit are moved behind it. With two structures
            // the order becomes the four key columns, two structure columns, total, unit and
            // weight.
            dataTable.Columns.Add(dataTotalColumn);
            dataWeight.SetOrdinal(dataTable.Columns.Count - 1);
            dataProductionUnit.SetOrdinal(dataTable.Columns.Count - 2);

            CalculateTotalColumn(ref dataTable);

            // Accepting here marks the built rows Unchanged, so Save only sees the user's edits.
            dataTable.AcceptChanges();
            return dataTable;
        }

        /// <summary>
        /// Sums the structure columns of each live part row into total, skipping the header row at
        /// index 0 and any Deleted row.
        /// </summary>
        private void CalculateTotalColumn(ref DataTable dTable)
        {
            for (int i = 1; i < dTable.Rows.Count; i++)
            {
                double sum = 0;
                DataRow dataRow = dTable.Rows[i];
                if (dataRow.RowState != DataRowState.Deleted && dataRow.RowState != DataRowState.Detached)
                {
                    // Высчитывание суммы
                    for (int j = 4; j < dTable.Columns.Count - 3; j++)
                    {
                        DataColumn col = dTable.Columns[j];
                        // Empty cells are skipped.
                        if (dTable.Rows[i].ItemArray[col.Ordinal] is DBNull) continue;

                        string val = dataRow.Field<string>(col.ColumnName);
                        double quantity;
                        // Unparsable cells are ignored here rather than rejected as in Save.
                        if (MyTryParse(val, out quantity))
                        {
                            sum += quantity;
                        }
                    }
                    // Rounds up to three decimals, so 1.2341 gives 1.235. Rounding to 7 digits
                    // first keeps binary noise from pushing a sum such as 0.1 + 0.2 up to 0.301.
                    dataRow.SetField("total", (Math.Ceiling(Math.Round(sum, 7) * 1000) / 1000).ToString(preferences.Culture));
                }
            }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs only when something is subscribed. A selected-row change also recalculates totals
        /// when the table has pending changes.
        /// </summary>
        internal void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
                if (prop == "SelectedRow" && dataTbl.GetChanges() != null)
                {
                    CalculateTotalColumn(ref dataTbl);
                }
            }
        }

        #endregion

        /// <summary>
        /// Blank or whitespace text counts as 0 and succeeds. Either '.' or ',' is accepted as the
        /// decimal mark when the culture uses the other one, so "1.5" parses as 1.5 under a comma
        /// culture.
        /// </summary>
        private bool MyTryParse(string txt, out double number)
        {
            if (String.IsNullOrWhiteSpace(txt))
            {
                number = 0;
                return true;
            }
            string separator = preferences.Culture.NumberFormat.NumberDecimalSeparator;
            string wrongSeparator = String.Empty;
            if (separator == ".")
            {
                wrongSeparator = ",";
            }
            else if (separator == ",")
            {
                wrongSeparator = ".";
            }
            // Only a decimal point is allowed, so a sign, group separators or surrounding spaces
            // make parsing fail.
            if (Double.TryParse(txt.Replace(wrongSeparator, separator), NumberStyles.AllowDecimalPoint, preferences.Culture, out number))
                return true;

            return false;
        }
    }
}
