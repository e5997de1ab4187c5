/*
 * Module entry point for the CAD host. The constructor reads settings.xml and builds the database
 * context over a local zip provider and a remote MySQL provider. It hands the same instances to
 * the static holders of DAL, FactoryDB, IOHelper and the exporters, then loads or downloads the
 * catalogue and opens the user database. Each public command opens a modal dialog, and commands
 * given a selection first turn its handle-to-XML dictionary into view models through
 * DrawingObjects. The palette field links the open insert palette to the user-database change
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using LorroRio.ViewModels;
using LorroRio.Views;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Repositories;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Infrastructure.DataSet.Providers.Zip;

namespace LorroRio
{
    /// <summary>
    /// Запуск модуля и его команды. Выбор пользователя передаётся как объекты чертежа: дескриптор и данные объекта.
    /// </summary>
    public class Commands
    {
        private readonly ICadFacade cadFacade;
        private readonly string resourcesFolder;
        /// <summary>
        /// Raw settings.xml tree, read for the database password and entry, the remote connection
        /// and the server file; preferencesRepository wraps the same file separately.
        /// </summary>
        private readonly XElement settings;
        private readonly PreferencesRepository preferencesRepository;
        private readonly QuaraVelDbContext dbContext;
        private readonly Userdatabase userdatabase;
        /// <summary>
        /// Holds the palette only while InsertStructure's window is open, so the user-database
        /// change handler can refresh it; it is null otherwise.
        /// </summary>
        private PaletteInsertStructureViewModel palette;

        /// <summary>
        /// Создаёт репозитории и контекст БД, загружает локальную БД (при её отсутствии скачивает с сервера)
        /// и пользовательскую БД, задаёт статические сервисы.
        /// </summary>
        public Commands(ICadFacade cadFacade, string resourcesFolder)
        {
            this.cadFacade = cadFacade;
            this.resourcesFolder = resourcesFolder;
            // XElement.Load throws when settings.xml is missing, so the module cannot start
            // without that file.
            settings = XElement.Load(Path.Combine(resourcesFolder, "settings.xml"));
            preferencesRepository = new PreferencesRepository(Path.Combine(resourcesFolder, "settings.xml"));
            var localizedDataRowRepository = new LocalizedDataRowRepository(preferencesRepository);
            // Builds a key=value connection string of zip path, password and entry for the zip
            // provider; a missing settings element casts to null instead of throwing.
            var local = new DbConnectionStringBuilder
            {
                ["zip"] = Path.Combine(resourcesFolder, IOHelper.DbFileLocalName),
                ["password"] = (string)settings.Element("DatabasePassword"),
                ["entry"] = (string)settings.Element("DatabaseEntry")
            };
            // The context pairs the local zip copy with the remote MySQL source named in the
            // settings; later commands move data between the two.
            dbContext = new QuaraVelDbContext(new ZipDataSetProvider(local.ConnectionString),
                                              new MySqlDataSetProvider((string)settings.Element("RemoteDatabase")));

            // Chained assignments run right to left, so every listed static holder receives the
            // very same instance.
            DAL.DbContext = FactoryDB.DbContext = dbContext;
            DAL.LocalizedDataRowRepository = FactoryDB.LocalizedDataRowRepository = localizedDataRowRepository;
            DAL.PreferencesRepository = FactoryDB.PreferencesRepository = IOHelper.PreferencesRepository = ExportToODF.PreferencesRepository = preferencesRepository;
            DAL.CadFacade = FactoryDB.CadFacade = IOHelper.CadFacade = ExportToODF.CadFacade = cadFacade;
            DAL.ResourcesFolder = FactoryDB.ResourcesFolder = IOHelper.ResourcesFolder = ExportToODF.ResourcesFolder = ExportToExcel.ResourcesFolder = resourcesFolder;

            // Checks the same path given as the zip key, so the local copy is read when present
            // and fetched from the server when absent.
            if (File.Exists(Path.Combine(resourcesFolder, IOHelper.DbFileLocalName)))
                DAL.LoadDataFromFile();
            else
                DownloadCatalogue();

            // The user database sits beside the settings and is published to FactoryDB,
            // StructureDrawingViewModel and SelectedPole after Initialize and before ReadBlocks.
            userdatabase = new Userdatabase(Path.Combine(resourcesFolder, "userdatabase.xml"));
            userdatabase.Initialize();
            FactoryDB.Userdatabase = StructureDrawingViewModel.Userdatabase = SelectedPole.Userdatabase = userdatabase;
            userdatabase.ReadBlocks();
            // Every change to the user structures is written to disk at once; palette?. skips the
            // refresh when no insert palette is open.
            userdatabase.StructuresCollectionChanged += () =>
            {
                userdatabase.Save();
                palette?.UpdateTreeView();
            };
        }

        /// <summary>Конструкции, проводники и траншеи из выбранных объектов чертежа, с их дескрипторами;
        /// у линейных объектов среда передаёт длину в чертеже атрибутом "length".</summary>
        private static List<BaseObjectDrawingViewModel> DrawingObjects(Dictionary<string, XElement> selection)
        {
            var drawingObjects = new List<BaseObjectDrawingViewModel>();
            foreach (var n in selection)
            {
                // Chooses the factory by the XML element name, and any other name yields null so
                // the entry is skipped; the cast on the middle branch gives the conditional chain
                // a common type.
                BaseObjectDrawingViewModel item = n.Value.Name == "Element" ? FactoryDB.CreateStructureDrawingViewModel(n.Value)
                    : n.Value.Name == "Conductor" ? (BaseObjectDrawingViewModel)FactoryDB.CreateConductorDrawingViewModel(n.Value)
                    : n.Value.Name == "Trench" ? FactoryDB.CreateTrenchDrawingViewModel(n.Value) : null;
                if (item == null)
                    continue;
                if (item is LinearObjectDrawingViewModel linear)
                    linear.Length_dwg = (double?)n.Value.Attribute("length") ?? 0;
                // The dictionary key is kept as Handle, so the view model stays tied to its
                // drawing object.
                item.Handle = n.Key;
                drawingObjects.Add(item);
            }
            return drawingObjects;
        }

        /// <summary>Конструкции из выбранных объектов чертежа.</summary>
        private static List<StructureDrawingViewModel> Structures(Dictionary<string, XElement> selection)
        {
            // Conductors and trenches are dropped, so the list is empty when no structure is
            // selected.
            return DrawingObjects(selection).OfType<StructureDrawingViewModel>().ToList();
        }

        private void SaveToDwg(BaseObjectDrawingViewModel drawingObject)
        {
            cadFacade.SaveDwgObjectToDwg(drawingObject, EventArgs.Empty);
        }

        public void MechCalculation()
        {
            new MechWindow(new MechWindowViewModel()).ShowDialog();
        }

        public void AutomaticPlacement()
        {
            // The placement dialog's settings persist between runs in placement.xml in the
            // resources folder.
            string file = Path.Combine(resourcesFolder, "placement.xml");
            var serializer = new XmlSerializer(typeof(AutomaticPlacementViewModel));
            AutomaticPlacementViewModel viewModel;
            // A saved file is deserialized; otherwise the default variants are used, with variant
            // "1" preselected.
            if (File.Exists(file))
            {
                using (var stream = File.OpenRead(file))
                    viewModel = (AutomaticPlacementViewModel)serializer.Deserialize(stream);
            }
            else
            {
                viewModel = new AutomaticPlacementViewModel { Variants = AutomaticPlacementViewModel.GetDefaultVariants(), SelectedVariantName = "1" };
            }
            // Set after either branch, so a loaded view model and a fresh one both get the facade.
            viewModel.CadFacade = cadFacade;
            // Save is a callback for the view model; File.Create overwrites the previous file with
            // the current state, using the same serializer that read it.
            viewModel.Save = () =>
            {
                using (var stream = File.Create(file))
                    serializer.Serialize(stream, viewModel);
            };
            new Views.AutomaticPlacement(viewModel).ShowDialog();
        }

        public void InsertStructure()
        {
            // Kept in the field for the dialog's lifetime, so user-database changes refresh this
            // palette.
            palette = new PaletteInsertStructureViewModel(false);
            // Both events pass the chosen structure id as the sender string; catalogue and user
            // structures go through different factory methods before being written to the drawing.
            palette.DwgObjectSelected += (s, e) => SaveToDwg(FactoryDB.CreateStructureDrawingViewModel((string)s));
            palette.UserDwgObjectSelected += (s, e) => SaveToDwg(FactoryDB.CreateUserStructureDrawingViewModel((string)s));
            new System.Windows.Window { Title = "LorroRio", Width = 320, Height = 600, Content = new PaletteInsertStructure(palette) }.ShowDialog();
            // Cleared once ShowDialog returns, so the change handler no longer touches the closed
            // palette.
            palette = null;
        }

        public void ConductorPalette()
        {
            var root = new TreeNode(Res_Strings.cablesWires);
            // Fills the root with catalogue nodes; ShowTree inserts only for nodes whose Tag is a
            // string id.
            DAL.PopulateTree(47, root);
            ShowTree(root, id => cadFacade.InsertConductorToDrawing(id));
        }

        public void TrenchList()
        {
            var root = new TreeNode("Траншеи");
            foreach (string name in DAL.GetNamesOfTrenches())
                root.Nodes.Add(new TreeNode(name) { Tag = name });
            ShowTree(root, id => cadFacade.InsertTrenchToDrawing(id));
        }

        private static void ShowTree(TreeNode root, Action<string> insert)
        {
            var tree = new TreeView { Dock = DockStyle.Fill };
            tree.Nodes.Add(root);
            root.Expand();
            tree.NodeMouseDoubleClick += (s, e) =>
            {
                // The roots carry no Tag, so double-clicking them does nothing; tagged leaves call
                // insert while the dialog stays open for further inserts.
                if (e.Node.Tag is string id)
                    insert(id);
            };
            // The using block disposes the form, and with it the tree, once the modal dialog
            // closes.
            using (var form = new Form { Text = "LorroRio", Width = 320, Height = 600, StartPosition = FormStartPosition.CenterScreen })
            {
                form.Controls.Add(tree);
                form.ShowDialog();
            }
        }

        /// <summary>Свойства выбранных конструкций, проводников и траншей; изменения сохраняются в чертёж.</summary>
        public void StructureProperties(Dictionary<string, XElement> selection)
        {
            // Objects open one after another: each window is modal, so the next appears only after
            // the previous one closes.
            foreach (var item in DrawingObjects(selection))
            {
                // Every change is written to the drawing as it happens, with the sender as the
                // object to save.
                item.Changed += (s, e) => cadFacade.SaveDwgObjectToDwg((BaseObjectDrawingViewModel)s, e);
                // Anything that is neither a structure nor a conductor gets the trench control,
                // and DrawingObjects yields only these three kinds.
                object palette = item is StructureDrawingViewModel ? new StructurePropertiesControl(item)
                    : item is ConductorDrawingViewModel ? (object)new ConductorPropertiesControl(item) : new TrenchPropertiesControl(item);
                new System.Windows.Window { Title = item.Name, Width = 400, Height = 600, Content = palette }.ShowDialog();
            }
        }

        public void Specification(Dictionary<string, XElement> selection)
        {
            var bom = new BillOfMaterials(DrawingObjects(selection), true);
            using (var form = new Form2_Specification(bom, cadFacade))
                form.ShowDialog();
        }

        /// <summary>Спецификация линий чертежа по опорам (PolishBom) в Excel, в файл, выбранный пользователем.</summary>
        public void BomForPoland()
        {
            // The facade returns the attached lines and, through the out parameter, the service
            // lines without a structure; both feed PolishBom.
            var bom = new PolishBom(cadFacade.GetLinesForPolishBom(out LinkedList<StructurePolishBom> unattachedServiceLines), unattachedServiceLines);
            using (var dialog = new SaveFileDialog { Filter = "Excel (*.xlsx)|*.xlsx", FileName = Res_Strings.BOM + ".xlsx", InitialDirectory = cadFacade.GetActiveDrawingDirectory() })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // Only an existing file is checked for write access: a locked one stops the export
                // with a warning, while a new path goes straight to the export.
                if (File.Exists(dialog.FileName) && !IOHelper.CanWrite(dialog.FileName))
                {
                    MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                ExportToExcel.ExportBomForPoland(dialog.FileName, bom);
            }
        }

        public void GroupEditor(Dictionary<string, XElement> selection)
        {
            // Only structures are edited as a group; conductors and trenches in the selection are
            // ignored.
            new GroupEditorWindow(new GroupEditorViewModel(Structures(selection), preferencesRepository, cadFacade)).ShowDialog();
        }

        public void UserParts()
        {
            var viewModel = new UserPartsViewModel(userdatabase.UserElements, preferencesRepository);
            new UserPartsWindow(viewModel).ShowDialog();
            // The user table is replaced and saved only on a true DialogResult, so cancelling or
            // closing leaves the user database untouched.
            if (viewModel.DialogResult == true)
            {
                userdatabase.UserElements = viewModel.GetUserPartsAsATable();
                userdatabase.Save();
            }
        }

        public void SendStructure(Dictionary<string, XElement> selection)
        {
            // First throws InvalidOperationException when the selection holds no structure, and
            // with several structures only the first is sent.
            var structure = Structures(selection).First();
            var viewModel = FactoryDB.CreateSendStructureViewModel(structure.Name, structure.BlockName, structure.ObjectType.ID);
            new Views.SendStructure(viewModel).ShowDialog();
            if (viewModel.DialogResult != true)
                return;
            // Reloads the server data into the shared context first, so the new rows are appended
            // to the current server tables before SaveToRemoteDatabase writes them back.
            dbContext.LoadFromRemoteDatabase();
            // One dwgobjects row describes the structure, and the loop adds one
            // dwgobjects_elements row per part, keyed by the same name with element id and
            // quantity.
            dbContext.Context.dwgobjects.Rows.Add(viewModel.Name, viewModel.SelectedType, viewModel.SelectedSymbol, viewModel.SelectedStandardProject.Key, viewModel.Description);
            foreach (var part in structure.Parts)
                dbContext.Context.dwgobjects_elements.Rows.Add(viewModel.Name, part.ID_element, part.Quantity);
            dbContext.SaveToRemoteDatabase();
        }

        public void DownloadCatalogue()
        {
            // Copies the server data into the context and writes it as the local database file;
            // the constructor calls this when that file is missing.
            dbContext.LoadFromRemoteDatabase();
            dbContext.SaveLocalDataBase();
        }

        public void UpdateDatabase()
        {
            // Each of the three outcomes reports to the command line: no update needed, download
            // failed, or reload from the new file with its version.
            string serverFile = (string)settings.Element("ServerDatabaseFile");
            if (!IOHelper.UpdateIsRequired(serverFile))
            {
                cadFacade.WriteMessage("Обновление БД не требуется.");
                return;
            }
            if (!IOHelper.DownloadFileFromWeb(serverFile))
            {
                cadFacade.WriteMessage("Не удалось скачать обновление БД.");
                return;
            }
            // The downloaded file is read into the context before the message is built, so the
            // message shows the new version.
            DAL.LoadDataFromFile();
            cadFacade.WriteMessage("БД обновлена: " + dbContext.DataBaseVersion);
        }

        public void RestoreDatabase()
        {
            // Reloads after restoring, so the context and the reported version match the backup
            // file.
            IOHelper.RestoreBackup();
            DAL.LoadDataFromFile();
            cadFacade.WriteMessage("БД восстановлена из резервной копии: " + dbContext.DataBaseVersion);
        }
    }
}
