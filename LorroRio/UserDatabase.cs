/*
 * Loads a user database XML file into a table of user elements and a list of structure view
 * models, and writes both back in the 2.0 layout. Initialize must run first: it reads the version
 * and the userElements table and leaves an empty structure list. ReadBlocks then fills that list,
 * converting 1.1 BlockObject entries to the 2.0 Element form on the way. Load failures show a
 * message box and fall back to empty data instead of throwing. AddStructure and DeleteStructure
 * edit the list and raise StructuresCollectionChanged, and Save serializes the current state over
 * the existing file.
 */
namespace LorroRio
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using LorroRio.ViewModels;

    using QuaraVel.Application.Resources;

    public class Userdatabase
    {
        /// <summary>
        /// Path of the XML file that Initialize and ReadBlocks read and Save overwrites; Save will
        /// not create the file if it is missing.
        /// </summary>
        private readonly string dbFilePath;

        /// <summary>
        /// Backing list for Structures; it stays null until Initialize runs, and the other members
        /// rely on it being set.
        /// </summary>
        private List<StructureDrawingViewModel> structures;

        /// <summary>
        /// Wraps the live list, so callers see later additions and removals but can change it only
        /// through AddStructure and DeleteStructure.
        /// </summary>
        public ReadOnlyCollection<StructureDrawingViewModel> Structures => this.structures.AsReadOnly();

        /// <summary>
        /// Version string read from the file; ReadBlocks picks its parser from it, and "0.0" marks
        /// a failed load, so ReadBlocks reports an error instead of parsing.
        /// </summary>
        public string Version { get; set; }

        public DataTable UserElements { get; set; }

        public Userdatabase(string dbFilePath)
        {
            this.dbFilePath = dbFilePath;
        }

        public void Initialize()
        {
            // A missing file gives empty defaults rather than an exception, so the caller can
            // carry on with no user data.
            if (!File.Exists(this.dbFilePath))
            {
                System.Windows.MessageBox.Show(
                    Res_Strings.incorrectPathToUserDB,
                    Res_Strings.Error,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);

                this.structures = new List<StructureDrawingViewModel>();

                this.Version = "0.0";

                this.UserElements = this.CreateEmptyDataTable();
                return;
            }

            this.structures = new List<StructureDrawingViewModel>();

            try
            {
                // Any failure from here on is caught below and replaces all state with empty
                // defaults: a missing version or userElements element, a non-numeric heading, or a
                // row the table rejects.
                var document = XElement.Load(this.dbFilePath);

                this.Version = document.Element("version").Value;

                var userElm = document.Element("userElements");

                this.UserElements = this.CreateEmptyDataTable();
                // Expects the layout that DataTable.WriteXml produces in Save: userElements, then
                // a DocumentElement root, then one userElements element per row.
                foreach (var dataSet in userElm.Descendants("DocumentElement"))
                {
                    foreach (var dataRow in dataSet.Elements("userElements"))
                    {
                        // NewRow fills in the column defaults, so an absent id_default_heading
                        // becomes 0 and an absent unit becomes the localized pieces unit, while an
                        // absent weight stays DBNull.
                        var row = this.UserElements.NewRow();

                        if (dataRow.Element("id_element") != null)
                        {
                            row.SetField("id_element", dataRow.Element("id_element").Value);
                        }

                        if (dataRow.Element("id_default_heading") != null)
                        {
                            row.SetField("id_default_heading", Convert.ToInt32(dataRow.Element("id_default_heading").Value));
                        }

                        if (dataRow.Element("longName") != null)
                        {
                            row.SetField("longName", dataRow.Element("longName").Value);
                        }

                        if (dataRow.Element("code") != null)
                        {
                            row.SetField("code", dataRow.Element("code").Value);
                        }

                        if (dataRow.Element("originFactory") != null)
                        {
                            row.SetField("originFactory", dataRow.Element("originFactory").Value);
                        }

                        if (dataRow.Element("unit") != null)
                        {
                            row.SetField("unit", dataRow.Element("unit").Value);
                        }

                        if (dataRow.Element("weight") != null)
                        {
                            // Weight is parsed with en-US, so "12.5" reads as 12.5 even when the
                            // system culture uses a comma as the decimal separator.
                            row.SetField("weight", Convert.ToDouble(dataRow.Element("weight").Value, new CultureInfo("en-US")));
                        }

                        // id_element is the primary key, so a row without it, or with an id
                        // already added, throws here and the catch discards the whole table.
                        this.UserElements.Rows.Add(row);
                    }
                }

                // Убираем неизвестные разделы спецификации
                foreach (DataRow r in this.UserElements.Rows)
                {
                    // The heading is reset to 0, the column default, so rows whose heading DAL
                    // does not recognize still load.
                    if (DAL.IsUnknownHeading(r.Field<int>("id_default_heading")))
                    {
                        r.SetField("id_default_heading", 0);
                    }
                }

                // Marks every loaded row as Unchanged, so later edits are tracked against the file
                // contents.
                this.UserElements.AcceptChanges();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    "Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine
                    + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine
                    + "Проверьте настройки.",
                    Res_Strings.Error,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);

                // Same fallback state as the missing-file branch, so after Initialize the
                // collections are non-null whichever path ran.
                this.structures = new List<StructureDrawingViewModel>();

                this.Version = "0.0";

                this.UserElements = this.CreateEmptyDataTable();
            }
        }

        /// <summary>
        /// Reads the file a second time and appends structures from the blocks element according to
        /// Version. It appends to the existing list, so it relies on Initialize having just created
        /// an empty one, and it does not raise StructuresCollectionChanged.
        /// </summary>
        public void ReadBlocks()
        {
            try
            {
                var document = XElement.Load(dbFilePath);
                // Version 2.0 files already store Element entries, which the factory reads
                // directly.
                if (Version == "2.0")
                {
                    foreach (var elmData in document.Element("blocks").Elements("Element"))
                    {
                        structures.Add(FactoryDB.CreateStructureDrawingViewModel(elmData));
                    }
                }
                else if (Version == "1.1")
                {
                    foreach (var objDataOld in document.Element("blocks").Elements("BlockObject"))
                    {
                        // Version 1.1 files store BlockObject entries, rebuilt in memory into the
                        // 2.0 Element shape; the file itself changes only when Save writes it
                        // back.
                        var elmData = ConvertFromOldStyleToNew(objDataOld);
                        structures.Add(FactoryDB.CreateStructureDrawingViewModel(elmData));
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(
                        "Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine
                        + "Проверьте настройки.",
                        Res_Strings.Error,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Hand);
                    // Any other version, including the "0.0" left by a failed Initialize, is
                    // reported and leaves no structures.
                    this.structures = new List<StructureDrawingViewModel>();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    "Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine
                    + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine
                    + "Проверьте настройки.",
                    Res_Strings.Error,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);

                // A failure partway through the loop, such as a BlockObject missing a required
                // child, also drops the structures already added from this file.
                this.structures = new List<StructureDrawingViewModel>();
            }
        }

        /// <summary>
        /// Builds a 2.0 Element from a 1.1 BlockObject: the header children become attributes,
        /// Table_1 items go into FirstTable, and Table_2 items are merged into that same
        /// FirstTable, while SecondTable is written empty. A missing header child, Table_1, Table_2
        /// or item child throws a NullReferenceException, which ReadBlocks catches.
        /// </summary>
        private XElement ConvertFromOldStyleToNew(XElement old)
        {
            XElement objData = new XElement("Element",
                new XAttribute("type", old.Element("ObjectType").Value),
                new XAttribute("name", old.Element("Name").Value),
                new XAttribute("number", old.Element("Number").Value),
                new XAttribute("blockName", old.Element("BlockName").Value),
                new XAttribute("program", Res_Strings.extentionDataName));

            XElement firstTable = new XElement("Specification", new XAttribute("name", "FirstTable"));
            XElement secondTable = new XElement("Specification", new XAttribute("name", "SecondTable"));

            // Only the first DocumentElement under each table is read.
            if (old.Element("Table_1").Descendants("DocumentElement").Any())
            {
                foreach (XElement part in old.Element("Table_1").Descendants("DocumentElement").First().Elements())
                {
                    // A missing comment is stored as an empty attribute, so the merge below can
                    // always assign to it.
                    var comment = part.Element("comment") == null ? string.Empty : part.Element("comment").Value;
                    firstTable.Add(new XElement("Item",
                        new XAttribute("name", part.Element("item_name").Value),
                        new XAttribute("count", part.Element("item_count").Value),
                        new XAttribute("sendInSpecification", part.Element("sendInSpecification").Value),
                        new XAttribute("comment", comment)));
                }
            }

            if (old.Element("Table_2").Descendants("DocumentElement").Any())
                foreach (XElement part in old.Element("Table_2").Descendants("DocumentElement").First().Elements())
                {
                    // Example: Table_1 holds item "A" with count "2" and Table_2 holds "A" with
                    // "1.5"; the merged item gets count "3.5" and an empty comment. A name found
                    // only in Table_2 is added as a new item.
                    if (firstTable.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).Any())
                    {
                        var item = firstTable.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).First();
                        // Counts are parsed and written with en-US, so both tables are expected to
                        // use a decimal point.
                        var v1 = Convert.ToDouble(item.Attribute("count").Value, new CultureInfo("en-US"));
                        var v2 = Convert.ToDouble(part.Element("item_count").Value, new CultureInfo("en-US"));
                        item.Attribute("count").Value = (v1 + v2).ToString(new CultureInfo("en-US"));
                        // The comment is dropped on merge; only items that were not merged keep
                        // theirs.
                        item.Attribute("comment").Value = String.Empty;
                    }
                    else
                    {
                        var comment = part.Element("comment") == null ? string.Empty : part.Element("comment").Value;

                        firstTable.Add(new XElement("Item",
                            new XAttribute("name", part.Element("item_name").Value),
                            new XAttribute("count", part.Element("item_count").Value),
                            new XAttribute("sendInSpecification", part.Element("sendInSpecification").Value),
                            new XAttribute("comment", comment)));
                    }
                }

            objData.Add(firstTable);
            objData.Add(secondTable);
            return objData;
        }

        /// <summary>
        /// Overwrites the existing file with the in-memory state, always as version "2.0", so a
        /// loaded 1.1 file is stored in the new layout after the first save. If the file is
        /// missing, it only shows a warning and writes nothing.
        /// </summary>
        public void Save()
        {
            if (!File.Exists(dbFilePath))
            {
                System.Windows.MessageBox.Show(
                    Res_Strings.incorrectPathToUserDB,
                    Res_Strings.Warning,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            var document = new XElement("Userdatabase");

            var xmlVersion = new XElement("version") { Value = "2.0" };
            document.Add(xmlVersion);

            var xmlStructures = new XElement("blocks");
            // Each structure serializes itself, and the order of the list is the order in the
            // file.
            foreach (var structure in this.Structures)
            {
                xmlStructures.Add(structure.ToXElement());
            }

            document.Add(xmlStructures);

            // Сохранение таблицы пользовательских элементов
            var xmlElements = new XElement("userElements");
            // The writer streams into xmlElements; disposing it at the end of the using block
            // completes the content before the element is added to the document.
            using (var xmlWrt = xmlElements.CreateWriter())
            {
                // A DataTable outside a DataSet is written under a DocumentElement root, with each
                // row named after the table, which is the shape Initialize reads back.
                this.UserElements.WriteXml(xmlWrt); // пишем экземпляр XmlWriter, созданный из XElement
            }

            document.Add(xmlElements);
            // The file is replaced only after all serialization above has succeeded; exceptions
            // here are not caught.
            document.Save(this.dbFilePath);
        }

        /// <summary>
        /// Создаёт пустую таблицу пользовательских элементов
        /// </summary>
        private DataTable CreateEmptyDataTable()
        {
            // The table name must stay "userElements", because WriteXml emits it as the row
            // element name and Initialize looks for that name.
            var emptyTable = new DataTable("userElements");

            emptyTable.Columns.Add("id_default_heading", Type.GetType("System.Int32"));

            emptyTable.Columns.Add("id_element", Type.GetType("System.String"));
            emptyTable.Columns.Add("longName", Type.GetType("System.String"));
            emptyTable.Columns.Add("code", Type.GetType("System.String"));
            emptyTable.Columns.Add("originFactory", Type.GetType("System.String"));
            emptyTable.Columns.Add("unit", Type.GetType("System.String"));
            // Weight has no default, so rows without a weight hold DBNull.
            emptyTable.Columns.Add("weight", Type.GetType("System.Double"));

            emptyTable.Columns["id_default_heading"].DefaultValue = 0;
            emptyTable.Columns["longName"].DefaultValue = string.Empty;

            emptyTable.Columns["code"].DefaultValue = string.Empty;

            emptyTable.Columns["originFactory"].DefaultValue = string.Empty;
            emptyTable.Columns["unit"].DefaultValue = Res_Strings.units_pcs;

            // The primary key on id_element makes the table reject null and duplicate ids when
            // rows are added.
            emptyTable.PrimaryKey = new DataColumn[] { emptyTable.Columns["id_element"] };

            return emptyTable;
        }

        public event Action StructuresCollectionChanged;

        /// <summary>
        /// Matches on Name and removes only the first match; the event fires only when something
        /// was removed.
        /// </summary>
        public void DeleteStructure(string id)
        {
            var toRemove = this.structures.FirstOrDefault(x => x.Name == id);

            if (toRemove != null)
            {
                this.structures.Remove(toRemove);
                this.OnStructuresCollectionChanged();
            }
        }

        /// <summary>
        /// There is no duplicate-name check, so the same Name can appear twice, and DeleteStructure
        /// then removes one copy per call.
        /// </summary>
        public void AddStructure(StructureDrawingViewModel structure)
        {
            if (structure == null)
            {
                throw new ArgumentNullException();
            }

            structures.Add(structure);
            this.OnStructuresCollectionChanged();
        }

        protected void OnStructuresCollectionChanged()
        {
            // Handlers receive no arguments and must re-read Structures.
            this.StructuresCollectionChanged?.Invoke();
        }

        /// <summary>
        /// Uses the same ordinal, case-sensitive Name comparison as DeleteStructure.
        /// </summary>
        public bool ContainsStructure(string id)
        {
            return this.Structures.Any(n => n.Name == id);
        }
    }
}
