/*
 * Builds parts, drawing-object view models, catalog folder trees, selection-window models and
 * mechanical calculation objects from rows of the tables reached through the static DbContext, the
 * user database and the localization repository. The methods read those static properties directly
 * and never check them for null, so all of them must be assigned before the first call. CreatePart
 * is the shared step: the structure, trench and conductor factories call it once per element, then
 * merge, order or subscribe the parts it returns. Object types are resolved through
 * CreateTypeOfObject, which substitutes a fallback type rather than failing on an unknown ID.
 * Folder trees are built recursively by AddFolder and PopulateTree from parent-id columns, and
 * localized codes, supplier names and visibility flags come from columns chosen by the current
 * Location preference, with a fallback to the default column.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using QuaraVel.Core.Entities;
using LorroRio.ViewModels;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Repositories;
using QuaraVel.Infrastructure.DataSet.Generated;
using System.Globalization;
using QuaraVel.Infrastructure.DataSet.DbContext;
using LorroRio.DTOs;

namespace LorroRio
{
    //**********************************************************************************************************
    // Класс для создания различных данных на основе информации из базы данных
    //**********************************************************************************************************
    // Статический класс с кучей зависимостей: преимущественно god-класс со статическими методами, вызываемыми отовсюду.

    public static class FactoryDB
    {
        /// <summary>
        /// Зависимость, которую не трудно устранить, и которую надо устранять рефакторингом.
        /// </summary>
        [Obsolete("IoC")]
        public static IPreferencesRepository PreferencesRepository { get; set; }
        /// <summary>
        /// Зависимость, которую не трудно устранить, и которую надо устранять рефакторингом.
        /// </summary>
        [Obsolete("IoC")]
        public static ICadFacade CadFacade { get; set; }
        /// <summary>
        /// Зависимость времени исполнения, которую не трудно устранить.
        /// </summary>
        [Obsolete("IoC")]
        public static string ResourcesFolder { get; set; }

        /// <summary>
        /// Зависимость, которую не трудно устранить, и которую надо устранять рефакторингом.
        /// </summary>
        [Obsolete("IoC")]
        public static ILocalizedDataRowRepository LocalizedDataRowRepository { get; set; }

        /// <summary>
        /// Зависимость, которую не трудно устранить, и которую надо устранять рефакторингом.
        /// </summary>
        [Obsolete("IoC")]
        public static QuaraVelDbContext DbContext { get; set; }

        /// <summary>
        /// Данные пользователя.
        /// </summary>
        [Obsolete("IoC")]
        public static Userdatabase Userdatabase { get; set; }
        
        
        /// <summary>
        /// Создание новой детали на основе ID элемента.
        /// </summary>
        /// <param name="id_element">Идентификатор ЭКМ в БД.</param>
        /// <param name="quantity">Количество.</param>
        /// <param name="useInTheBOM">Использование детали при формировании спецификации.</param>
        /// <param name="comment">Комментарий к детали.</param>
        /// <returns>Новая деталь.</returns>
        public static Part CreatePart(string id_element, double quantity, bool useInTheBOM, string comment)
        {
            // Only the four caller-supplied values are set here, with a null comment turned into
            // an empty string; every other field depends on which table holds the ID and is filled
            // by one of the three branches below.
            var part = new Part
                         {
                             ID_element = id_element,
                             Quantity = quantity,
                             UseInTheBOM = useInTheBOM,
                             Comment = comment ?? String.Empty
                         };

            // Both tables are fetched once because all three branches need the heading table and
            // two of them need the units table.
            var headings_table = DbContext.Context.specification_headings;
            var units_table = DbContext.Context.units;

            // The user database is checked before the main elements table, so an ID present in
            // both takes its name, code, supplier, unit and weight from the user row.
            if (Userdatabase.UserElements.Rows.Contains(id_element))
            {
                //пользовательская ЭКМ

                var row = Userdatabase.UserElements.Rows.Find(id_element);

                // Field<int> throws InvalidCastException if id_default_heading is DBNull, so every
                // user element row must carry a default heading.
                part.Id_default_heading = row.Field<int>("id_default_heading");
                // Only the long name goes through the localization repository; code, supplier and
                // unit of a user element are taken as stored, with null replaced by an empty
                // string.
                part.LongName = LocalizedDataRowRepository.GetLocalizedText(row, "longName");
                part.Code = row.Field<string>("code") ?? string.Empty;
                part.Supplier = row.Field<string>("originFactory") ?? string.Empty;
                part.Unit = row.Field<string>("unit") ?? string.Empty;

                // The weight column may be null; null gives 0, so a user element without a weight
                // adds nothing to any weight total built from Quantity and Weight.
                if (row.Field<double?>("weight").HasValue)
                    part.Weight = row.Field<double>("weight");
                else
                    part.Weight = 0;

                // User elements carry no price, so Price is always 0 for them, and Id_group is not
                // assigned in this branch.
                part.Price = 0;
                // Both flags are set explicitly because the third branch below uses IDnotFound =
                // true to mark an ID found in neither table.
                part.IDnotFound = false;
                part.IsUserPart = true;

                // The heading ID is read again to find the heading row twice: once for its
                // localized name and once for its sort order.
                int id_default_heading = row.Field<int>("id_default_heading");
                // Find returns null if the heading ID is not a key of specification_headings, and
                // the Field call on the next line would then throw, so every element's default
                // heading must exist there.
                part.TargetHeaderName = LocalizedDataRowRepository.GetLocalizedText(headings_table.Rows.Find(id_default_heading), "heading");
                // TargetHeaderOrder is what the structure factories sort parts by and
                // TargetHeaderName is what they group by, so both must come from the same heading
                // row.
                part.TargetHeaderOrder = headings_table.Rows.Find(id_default_heading).Field<int>("order");
            }
            else if (DbContext.Context.elements.Rows.Contains(id_element))
            {
                //не пользовательская ЭКМ

                var row = DbContext.Context.elements.Rows.Find(id_element);

                // Unlike the user branch, the main branch also records the element group, which
                // the parts window uses to place elements in its folder tree.
                part.Id_default_heading = row.Field<int>("id_default_heading");
                part.Id_group = row.Field<int>("id_group");
                // The long name of a main element comes through the repository, just as for a user
                // element.
                part.LongName = LocalizedDataRowRepository.GetLocalizedText(row, "longName");
                // GetPartCode prefers the location-specific code column and falls back to the
                // plain code column.
                part.Code = GetPartCode(row);
                // GetPartSupplier maps the stored supplier ID to its name for the current
                // location, or returns the ID unchanged when no such name exists.
                part.Supplier = GetPartSupplier(row.Field<string>("originFactory")) ?? string.Empty;
                // The element's unit value is a key into the units table; the displayed unit is
                // the localized text of that row, so an unknown unit key passes a null row to the
                // repository.
                part.Unit = LocalizedDataRowRepository.GetLocalizedText(units_table.Rows.Find(row.Field<string>("unit")), "unit");

                // Null weight becomes 0, exactly as in the user branch.
                if (row.Field<double?>("weight").HasValue)
                    part.Weight = row.Field<double>("weight");
                else
                    part.Weight = 0;

                // Price is a nullable decimal column; null becomes 0 so that a missing price never
                // makes the part fail to build.
                if (row.Field<decimal?>("price").HasValue)
                    part.Price = row.Field<decimal>("price");
                else
                    part.Price = 0;

                // IDnotFound false and IsUserPart false together mark a part that came from the
                // main catalog.
                part.IDnotFound = false;
                part.IsUserPart = false;

                // As in the user branch, the default heading must exist in specification_headings
                // or the Field call on its Find result throws.
                int id_default_heading = row.Field<int>("id_default_heading");
                part.TargetHeaderName = LocalizedDataRowRepository.GetLocalizedText(headings_table.Rows.Find(id_default_heading), "heading");
                part.TargetHeaderOrder = headings_table.Rows.Find(id_default_heading).Field<int>("order");
            }
            else
            {
                //так быть не должно

                part.Id_default_heading = 0;
                // With no row to read, the raw ID stands in as the long name so the unknown
                // element is still visible in lists and specifications.
                part.LongName = id_element;
                part.Code = string.Empty;
                part.Supplier = string.Empty;
                // The unit row is looked up with the fixed key "шт.", so that key must be present
                // in the units table for this branch to get a unit text.
                part.Unit = LocalizedDataRowRepository.GetLocalizedText(units_table.Rows.Find("шт."), "unit");
                part.Weight = 0;
                // Weight and price are zero, so an unresolved element contributes nothing to any
                // weight or cost summed from parts.
                part.Price = 0;

                // IDnotFound = true is the only flag distinguishing this placeholder from a real
                // part with empty code and supplier.
                part.IDnotFound = true;
                part.IsUserPart = false;

                // The heading row with key 0 must exist; Find(0) returns null otherwise and the
                // order lookup on the next line throws.
                part.TargetHeaderName = LocalizedDataRowRepository.GetLocalizedText(headings_table.Rows.Find(0), "heading");
                part.TargetHeaderOrder = headings_table.Rows.Find(0).Field<int>("order");
            }

            // The returned part has no PropertyChanged subscribers yet; callers that need change
            // notifications attach their own handler afterwards.
            return part;
        }


        /// <summary>
        /// Создание списка всех поставщиков.
        /// </summary>
        /// <returns>Список поставщиков.</returns>
        public static List<string> GetSuppliers()
        {
            // Rows are returned in the order the suppliers table enumerates them, with no sorting
            // or removal of duplicates.
            var suppliersTable = DbContext.Context.suppliers;
            // The Location preference names a column in the suppliers table that holds supplier
            // names for that location.
            var location = PreferencesRepository.GetPreferences().Location;
            var suppliers = new List<string>();

            // When the table has no column for the current location, the list is just the supplier
            // IDs.
            if (!suppliersTable.Columns.Contains(location))
            {
                foreach (DataRow row in suppliersTable.Rows)
                {
                    // Field<string> gives null for a DBNull ID, and such a null is added as it is.
                    suppliers.Add(row.Field<string>("supplier_id"));
                }

                return suppliers;
            }

            // With a location column present, each row contributes exactly one entry, so the count
            // always equals the row count.
            foreach (DataRow row in suppliersTable.Rows)
            {
                // A row whose location column is null falls back to its ID; for example a row with
                // supplier_id "S1" and an empty location cell yields "S1".
                if (row.Field<string>(location) == null)
                    suppliers.Add(row.Field<string>("supplier_id"));
                else
                    suppliers.Add(row.Field<string>(location));
            }

            // Mixed results are possible: some entries may be localized names and others raw IDs.
            return suppliers;
        }

        /// <summary>
        /// Получить поставщика из базы данных на основе указанного ID.
        /// </summary>
        /// <param name="supplier">ID поставщика.</param>
        /// <returns>Поставщик.</returns>
        public static string GetPartSupplier(string supplier)
        {
            // The same suppliers table and location column as in GetSuppliers, but resolved for a
            // single ID.
            var table = DbContext.Context.suppliers;

            // Find returns null for an unknown supplier ID, which is then shown as it is. A null
            // supplier argument reaches Find as the key.
            var row = table.Rows.Find(supplier);

            // The location is read after Find, so the lookup happens even when the location column
            // turns out to be absent.
            var location = PreferencesRepository.GetPreferences().Location;
            // No column for the current location means no localized supplier names, and the stored
            // ID itself is the result.
            if (!table.Columns.Contains(location))
            {
                return supplier;
            }

            // An unknown ID or an empty localized cell both fall back to the ID given by the
            // caller, which may itself be null.
            if (row == null || row.Field<string>(location) == null)
            {
                return supplier;
            }

            // Only a known ID with a non-null cell in the location column yields a localized
            // supplier name.
            return row.Field<string>(location);
        }

        /// <summary>
        /// Получить код элемента.
        /// </summary>
        /// <param name="elementRow">Сведения об элементе.</param>
        /// <returns>Код элемента.</returns>
        public static string GetPartCode(DataRow elementRow)
        {
            // The column check uses the elements table, so elementRow must come from that table
            // (or one with the same columns) for the localized column to be readable.
            var elements_table = DbContext.Context.elements;

            // The localized column name is the default name plus an underscore plus the Location
            // preference; a location value L gives "code_L".
            string defaultCodeColumnName = "code";
            string localizedCodeColumnName = defaultCodeColumnName + "_" + PreferencesRepository.GetPreferences().Location;

            string code = string.Empty;

            // A missing localized column means every element uses its plain code, with null
            // replaced by an empty string.
            if (!elements_table.Columns.Contains(localizedCodeColumnName))
            {
                return elementRow.Field<string>(defaultCodeColumnName) ?? String.Empty;
            }

            // The localized column exists but this element has no value in it, so its plain code
            // is used instead.
            if (elementRow.Field<string>(localizedCodeColumnName) == null)
            {
                code = elementRow.Field<string>(defaultCodeColumnName) ?? String.Empty;
            }
            else
            {
                // A non-null localized value always wins, even when it is an empty string.
                code = elementRow.Field<string>(localizedCodeColumnName) ?? String.Empty;
            }

            // The result is never null: each path replaces a null code with an empty string.
            return code;
        }



        /// <summary>
        /// Создание ViewModel стрктуры из XML кода, полученного в связи с отсутствием её в локальной базе данных.
        /// Используется в тех случаях, когда на чертеже используются структуры, которых нет в текущей версии локальной базы данных.
        /// </summary>
        /// <param name="xData">XML код.</param>
        /// <returns>ViewModel структуры.</returns>
        /// <exception cref="ArgumentNullException">Исключение, возникающее, если параметр xData равен null.</exception>
        public static StructureDrawingViewModel CreateStructureDrawingViewModel(XElement xData)
        {
            // Only null xData is rejected here; a missing attribute further down still fails, with
            // NullReferenceException from .Value.
            if (xData == null)
                throw new ArgumentNullException("xData");

            // The view model shares the same preferences repository and CAD facade as every other
            // factory method in this class.
            var item = new StructureDrawingViewModel(PreferencesRepository, CadFacade)
            {
                Name = xData.Attribute("name").Value
            };

            // CreateTypeOfObject never fails on an unknown type ID; it returns a substitute type
            // marked IsUnknownObjectType.
            TypeOfObject tempType = CreateTypeOfObject(xData.Attribute("type").Value);
            if (tempType.IsUnknownObjectType)
            {
                // The substitution is only reported through the CAD message line, naming the
                // structure and the type it was replaced by, and building continues.
                CadFacade.WriteMessage(string.Format("Не удалось определить тип объекта '{0}'. Заменено на '{1} - {2}'", item.Name, tempType.ID, tempType.LocalizedName));
            }

            // First() throws if AvailableTypes has no entry with the resolved type ID, so that
            // list must cover every row in types_of_dwgobjects.
            item.ObjectType = BaseObjectDrawingViewModel.AvailableTypes.Where(n => n.ID == tempType.ID).First();
            // Number and blockName attributes are required; either one missing throws through
            // .Value.
            item.Number = xData.Attribute("number").Value;
            // The block name is copied as text from the XML with no check against the blocks
            // table.
            item.BlockName = xData.Attribute("blockName").Value;
            
            //создание деталей
            var unionParts = new ObservableCollection<Part>();
            // Descendants walks all nested Item elements, not only direct children, so items at
            // any depth under xData become parts.
            foreach (var xelement in xData.Descendants("Item"))
            {                
                // The count attribute is parsed with en-US rules, so "1.5" means one and a half
                // whatever the current culture; sendInSpecification goes through
                // Convert.ToBoolean, which accepts "True" or "False" in any letter case.
                var newPart = CreatePart(xelement.Attribute("name").Value,
                                         Convert.ToDouble(xelement.Attribute("count").Value, CultureInfo.GetCultureInfo("en-US")), //(double) конвертируется согласно текущей культуре, а нужно согласно US.
                                         Convert.ToBoolean(xelement.Attribute("sendInSpecification").Value),
                                         xelement.Attribute("comment").Value);

                // Items with the same element ID are merged into one part: counts 2 and 3 for the
                // same ID give a single part with Quantity 5, keeping the comment and
                // specification flag of the first occurrence.
                if (unionParts.Any(n => n.ID_element == newPart.ID_element))
                {
                    // The quantity is added to the already stored part, which is why the new part
                    // is discarded by the continue.
                    unionParts.Where(n => n.ID_element == newPart.ID_element).First().Quantity += newPart.Quantity;
                    continue;
                }
                // Only the first occurrence of each ID reaches the collection.
                unionParts.Add(newPart);
            }

            //создание коллекции деталей
            item.Parts = new ObservableCollection<Part>();
            // OrderBy is stable, so the second OrderBy makes TargetHeaderOrder the main key and
            // keeps ID_element order among parts with equal heading order; orders 2/"B", 1/"C",
            // 2/"A" come out as C, A, B.
            foreach(var part in unionParts.OrderBy(n=>n.ID_element).OrderBy(n=>n.TargetHeaderOrder))
            {
                // Parts are copied into a fresh collection so that item.Parts holds them in the
                // sorted order.
                item.Parts.Add(part);
            }

            // The grouped view is built over item.Parts itself, so parts added to or removed from
            // that collection later appear in the grouped view too.
            item.GroupedParts = new CollectionViewSource() {Source = item.Parts};
            // Grouping is by heading name while ordering is by heading order, so the groups follow
            // the order in which heading names first appear in the sorted list.
            item.GroupedParts.GroupDescriptions.Add(new PropertyGroupDescription("TargetHeaderName"));

            //подписка на изменения полей деталей. 
            foreach(var part in item.Parts) part.PropertyChanged += item.ItemPropertyChanged;

            // Each part is now subscribed to the view model's ItemPropertyChanged handler; parts
            // added to Parts later are not subscribed automatically.
            return item;
        }

        /// <summary>
        /// Создание ViewModel конструкции на основе информации из базы данных по её ID.
        /// </summary>
        /// <param name="id">ID конструкции.</param>
        /// <returns>ViewModel конструкции.</returns>
        /// <exception cref="KeyNotFoundException">Исключение, возникающее, если в БД нет записи с указанным ID.</exception>
        public static StructureDrawingViewModel CreateStructureDrawingViewModel(string id)
        {
            // An unknown structure ID is rejected with KeyNotFoundException before anything is
            // built, using the localized error text with the ID.
            if (DbContext.Context.dwgobjects.Rows.Contains (id) == false)
            {
                throw new KeyNotFoundException(string.Format(Res_Strings.err_UnknownDwgobject, id));
            }

            // Handle and Number are empty because a structure built from the database has not been
            // placed in a drawing yet.
            var item = new StructureDrawingViewModel(PreferencesRepository, CadFacade);
            // Contains was checked just above, so Find returns a row here.
            var dwg_object_row = DbContext.Context.dwgobjects.Rows.Find(id);

            item.Handle = "";
            // The database ID also serves as the structure's name.
            item.Name = id;
            item.Number = "";

            // The type comes from the id_type column and falls back to the substitute type when
            // that ID is unknown.
            var tempType = CreateTypeOfObject(dwg_object_row.Field<string>("id_type"));
            if (tempType.IsUnknownObjectType)
            {
                // Same message as in the XML overload, built by concatenation instead of
                // string.Format.
                CadFacade.WriteMessage("Не удалось определить тип объекта '" + item.Name + "'. Заменено на '" + tempType.ID + " - " + tempType.LocalizedName + "'");
            }

            // The resolved type ID must be in AvailableTypes, otherwise First() throws
            // InvalidOperationException.
            item.ObjectType = BaseObjectDrawingViewModel.AvailableTypes.Where(n => n.ID == tempType.ID).First();
            // The block name is taken from the id_blockname column of the structure row.
            item.BlockName = dwg_object_row.Field<string>("id_blockname");

            // The same merge-by-ID rule as in the XML overload applies to element rows of this
            // structure.
            var unionParts = new ObservableCollection<Part>();
            // Rows of dwgobjects_elements are matched by id_dwgobject; the query is deferred and
            // is run once by Count and again by the foreach.
            var dwg_element_rows = DbContext.Context.dwgobjects_elements.AsEnumerable().Where(n => n.Field<string>("id_dwgobject") == id);
            // A structure with no element rows is an error here rather than an empty parts list.
            if (dwg_element_rows.Count() > 0)
            {
                foreach (var row in dwg_element_rows)
                {
                    // Database parts always go into the specification and have no comment; the
                    // quantity comes from the count column, which must not be DBNull.
                    Part newPart = CreatePart(row.Field<string>("id_element"), row.Field<double>("count"), true, string.Empty);
                    // Duplicate element rows for the same structure add up, e.g. two rows of count
                    // 1 for one element give a single part with Quantity 2.
                    if (unionParts.Any(n => n.ID_element == newPart.ID_element))
                    {
                        unionParts.Where(n => n.ID_element == newPart.ID_element).First().Quantity += newPart.Quantity;
                        continue;
                    }
                    unionParts.Add(newPart);
                }

                item.Parts = new ObservableCollection<Part>();
                // Stable sort again: heading order first, element ID within the same heading.
                foreach (var part in unionParts.OrderBy(n => n.ID_element).OrderBy(n => n.TargetHeaderOrder))
                {
                    item.Parts.Add(part);
                }

                // The grouped view wraps item.Parts, so it follows that collection rather than a
                // copy.
                item.GroupedParts = new CollectionViewSource() {Source = item.Parts};
                item.GroupedParts.GroupDescriptions.Add(new PropertyGroupDescription("TargetHeaderName"));

                //подписка на изменения полей деталей. 
                foreach (var part in item.Parts) part.PropertyChanged += item.ItemPropertyChanged;
            }
            else
            {
                // A structure that exists in dwgobjects but has no element rows throws a plain
                // Exception with the localized message naming it.
                throw new Exception(String.Format(Res_Strings.err_BOMnotFound, item.Name));
            }

            // Parts, GroupedParts and subscriptions are all set up only on the path that returns.
            return item;
        }

        /// <summary>
        /// Создание ViewModel пользовательской конструкции на основе информации из базы данных по её ID.
        /// </summary>
        /// <param name="id">ID пользовательской конструкции в пользовательской БД.</param>
        /// <returns>ViewModel пользовательской конструкции.</returns>
        /// <exception cref="KeyNotFoundException">Исключение, возникающее, если в пользовательской БД нет записи с указанным ID.</exception>
        public static StructureDrawingViewModel CreateUserStructureDrawingViewModel(string id)
        {
            // The lookup is by Name only, so of several stored structures with the same name only
            // the first one is ever returned.
            if (!Userdatabase.Structures.Any(n => n.Name == id))
            {
                throw new KeyNotFoundException(string.Format(Res_Strings.err_UnknownDwgobject, id));
            }

            // The caller gets the result of Clone on the stored structure, not the stored instance
            // itself.
            return Userdatabase.Structures.Where(n => n.Name == id).First().Clone();
        }

        /// <summary>
        /// Создание ViewModel проводника на основе информации из базы данных по его ID.
        /// </summary>
        /// <param name="id">ID проводника.</param>
        /// <returns>ViewModel проводника.</returns>
        /// <exception cref="ArgumentNullException">Исключение, возникающее, если значение id равно null.</exception>
        public static ConductorDrawingViewModel CreateConductorDrawingViewModel(string id)
        {

            // Only null is rejected; an ID that is not a key of elements makes Find return null
            // and the next statement throws.
            if (id == null)
                throw new ArgumentNullException("id");

            // Handle is empty because the conductor is not yet attached to a drawing object.
            var item = new ConductorDrawingViewModel(PreferencesRepository, CadFacade)
            {
                Handle = "",
                Name = DbContext.Context.elements.Rows.Find(id).Field<string>("id_element")
            };

            // The conductor must also have a row in the conductors table keyed by the same name,
            // otherwise Find returns null and this line throws.
            item.ObjectType = CreateTypeOfObject(DbContext.Context.conductors.Rows.Find(item.Name).Field<string>("id_type"));

            // A new conductor starts with number "0", zero drawing and override lengths, override
            // off and empty parts lists.
            item.Number = "0";
            item.Parts = new ObservableCollection<Part>();
            item.Length_dwg = 0;
            item.Length_redef = 0;
            item.UseRedefLength = false;
            item.Parts_1m = new ObservableCollection<Part>();

            // The extra-length percentage is copied from the current preferences when the
            // conductor is created; later preference changes do not reach this instance.
            item.AdditionalPercent = PreferencesRepository.GetPreferences().AdditionalPercent;
            // The multiplier is read from the conductors row and must not be DBNull, since it is
            // read as a non-nullable int.
            item.Multiplier = DbContext.Context.conductors.Rows.Find(item.Name).Field<int>("multiplier");

            // Both additional lengths and both end labels start empty and are left for the user to
            // fill in.
            item.AdditionalLength1 = 0;
            item.AdditionalLength2 = 0;

            item.Start = string.Empty;
            item.End = string.Empty;

            // Parts and Parts_1m are empty collections here, so no parts are subscribed to change
            // notifications yet.
            return item;
        }

        /// <summary>
        /// Создание ViewModel проводника из XML кода, сохранённого в объекте чертежа (ConductorDrawingViewModel.ToXElement).
        /// Длина в чертеже в XML не сохраняется.
        /// </summary>
        /// <param name="xData">XML код.</param>
        /// <returns>ViewModel проводника.</returns>
        /// <exception cref="ArgumentNullException">Исключение, возникающее, если параметр xData равен null.</exception>
        public static ConductorDrawingViewModel CreateConductorDrawingViewModel(XElement xData)
        {
            // Every child element read below is required; a missing one throws
            // NullReferenceException from .Value.
            if (xData == null)
                throw new ArgumentNullException("xData");

            // Numbers in the saved XML are read with en-US rules, so "12.5" is parsed the same on
            // any system culture.
            var culture = CultureInfo.GetCultureInfo("en-US");
            // Each saved field is restored in the initializer; Length_dwg is left as the
            // constructor sets it.
            var item = new ConductorDrawingViewModel(PreferencesRepository, CadFacade)
            {
                Name = xData.Element("Name").Value,
                ObjectType = CreateTypeOfObject(xData.Element("ObjectType").Value),
                Number = xData.Element("Number").Value,
                Length_redef = Convert.ToDouble(xData.Element("Length_redef").Value, culture),
                UseRedefLength = Convert.ToBoolean(xData.Element("UseRedefLength").Value),
                AdditionalPercent = Convert.ToDouble(xData.Element("AdditionalPercent").Value, culture),
                Multiplier = Convert.ToInt32(xData.Element("Multiplier").Value, culture),
                AdditionalLength1 = Convert.ToDouble(xData.Element("AdditionalLength1").Value, culture),
                AdditionalLength2 = Convert.ToDouble(xData.Element("AdditionalLength2").Value, culture),
                Start = xData.Element("Start").Value,
                End = xData.Element("End").Value
            };
            // Parts and Parts_1m are rebuilt by CreateParts, which also subscribes each part to
            // this conductor's change handler.
            item.Parts = CreateParts(xData.Element("Parts"), item);
            item.Parts_1m = CreateParts(xData.Element("Parts_1m"), item);

            return item;
        }

        /// <summary>
        /// Создание ViewModel траншеи на основе информации из базы данных по её ID.
        /// </summary>
        /// <param name="id">ID траншеи.</param>
        /// <returns>ViewModel траншеи.</returns>
        /// <exception cref="ArgumentNullException">Исключение, возникающее, если значение id равно null.</exception>
        public static TrenchDrawingViewModel CreateTrenchDrawingViewModel(string id)
        {
            // Both a null ID and an ID missing from the trenches table are rejected, with
            // different exceptions.
            if (id == null)
                throw new ArgumentNullException("id");

            if (DbContext.Context.trenches.Rows.Contains(id) == false)
            {
                // Unlike the structure overload, the message here is the error text without the ID
                // inserted.
                throw new KeyNotFoundException(Res_Strings.err_UnknownDwgobject);
            }

            // Contains was checked above, so the row exists.
            DataRow trenchRow = DbContext.Context.trenches.Rows.Find(id);

            // A trench from the database always gets the "trench" type and a fixed number string,
            // with zero lengths and the override off.
            var item = new TrenchDrawingViewModel(ResourcesFolder)
                           {
                               Handle = "",
                               ObjectType = CreateTypeOfObject("trench"),
                               Number = "ТК-1",
                               Parts = new ObservableCollection<Part>(),
                               Length_dwg = 0,
                               Length_redef = 0,
                               UseRedefLength = false,
                               Parts_1m = new ObservableCollection<Part>(),
                               TiltAngle = trenchRow.Field<int>("tiltAngle")
                           };

            // The trenchType value decides whether the new trench is treated as one of the
            // standard trenches.
            string trenchName = trenchRow.Field<string>("trenchType");
            // A type listed in types_of_trenches is a standard trench and is selected by name.
            if (DbContext.Context.types_of_trenches.Rows.Contains(trenchName))
            {
                // First() throws if AvailableStandardTrenches does not contain a type that is
                // present in types_of_trenches.
                item.SelectedStandardTrench = TrenchDrawingViewModel.AvailableStandardTrenches.Where(n => n == trenchName).First();
                item.IsStandard = true;
            }
            else
            {
                // Any other type falls back to the first standard trench as the selection but is
                // marked non-standard; AvailableStandardTrenches must not be empty, or First()
                // throws.
                item.SelectedStandardTrench = TrenchDrawingViewModel.AvailableStandardTrenches.First();
                item.IsStandard = false;
            }

            // Per-metre parts are the trenches_elements rows whose id_trench matches the trench
            // row's id column; each row becomes one part and duplicates are not merged here.
            foreach (var row in DbContext.Context.trenches_elements.AsEnumerable().Where(n => n.Field<string>("id_trench") == trenchRow.Field<string>("id")))
            {
                // Quantity is read from the quantity column and the comment may be empty; all
                // these parts go into the specification.
                item.Parts_1m.Add(CreatePart(row.Field<string>("id_element"), 
                                             row.Field<double>("quantity"), 
                                             true, 
                                             row.Field<string>("comment")??string.Empty));
            }

            // Parts stays empty, and the Parts_1m entries are not subscribed to the view model's
            // change handler here.
            return item;
        }

        /// <summary>
        /// Создание ViewModel траншеи из XML кода, сохранённого в объекте чертежа (TrenchDrawingViewModel.ToXElement).
        /// Длина в чертеже в XML не сохраняется.
        /// </summary>
        /// <param name="xData">XML код.</param>
        /// <returns>ViewModel траншеи.</returns>
        /// <exception cref="ArgumentNullException">Исключение, возникающее, если параметр xData равен null.</exception>
        public static TrenchDrawingViewModel CreateTrenchDrawingViewModel(XElement xData)
        {
            // As with the conductor overload, every child element used below must be present in
            // the XML.
            if (xData == null)
                throw new ArgumentNullException("xData");

            // Numeric values are parsed with en-US rules, matching the way numbers are read
            // elsewhere in this class.
            var culture = CultureInfo.GetCultureInfo("en-US");
            // Fields with no side effects are set in the initializer; the standard-trench fields
            // follow in a fixed order below.
            var item = new TrenchDrawingViewModel(ResourcesFolder)
                           {
                               ObjectType = CreateTypeOfObject(xData.Element("ObjectType").Value),
                               Number = xData.Element("Number").Value,
                               Length_redef = Convert.ToDouble(xData.Element("Length_redef").Value, culture),
                               UseRedefLength = Convert.ToBoolean(xData.Element("UseRedefLength").Value),
                               TiltAngle = Convert.ToInt32(xData.Element("TiltAngle").Value, culture)
                           };

            // Пока траншея нестандартная, выбор стандартной только запоминается, а размеры пишутся в поля.
            // Затем IsStandard = true берёт размеры стандартной траншеи из БД; имя восстанавливается последним,
            // так как сеттеры размеров и IsStandard его перезаписывают.
            bool isStandard = Convert.ToBoolean(xData.Element("IsStandard").Value);
            // A standard trench reselects its saved name; a non-standard one just records the
            // first standard trench as the selection.
            item.SelectedStandardTrench = isStandard ? xData.Element("Name").Value : TrenchDrawingViewModel.AvailableStandardTrenches.First();
            item.Width = Convert.ToDouble(xData.Element("Width").Value, culture);
            item.Depth = Convert.ToDouble(xData.Element("Depth").Value, culture);
            // The element read for the sand layer is named "SandLlayer" exactly, so the saved XML
            // must use that element name.
            item.SandLayer = Convert.ToDouble(xData.Element("SandLlayer").Value, culture);
            item.IsStandard = isStandard;
            // The saved name is applied last, after the size setters and IsStandard have run.
            item.Name = xData.Element("Name").Value;

            // Parts are rebuilt from XML and subscribed to the trench's change handler, as for
            // conductors.
            item.Parts = CreateParts(xData.Element("Parts"), item);
            item.Parts_1m = CreateParts(xData.Element("Parts_1m"), item);

            return item;
        }

        /// <summary>
        /// Создание коллекции деталей линейного объекта из XML кода (элементы Part) с подпиской объекта на их изменения.
        /// </summary>
        /// <param name="xParts">XML код деталей.</param>
        /// <param name="item">ViewModel объекта.</param>
        /// <returns>Коллекция деталей.</returns>
        private static ObservableCollection<Part> CreateParts(XElement xParts, BaseObjectDrawingViewModel item)
        {
            // Unlike the structure factory, parts with the same ID are kept as separate entries
            // and their quantities are not added together.
            var parts = new ObservableCollection<Part>();
            // Only direct Part children are read; xParts must not be null, or the Elements call
            // throws.
            foreach (var xelement in xParts.Elements("Part"))
            {
                // Here the count attribute is named quantity, not count as in the structure XML;
                // it is parsed with en-US rules.
                var part = CreatePart(xelement.Attribute("name").Value,
                                      Convert.ToDouble(xelement.Attribute("quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                                      Convert.ToBoolean(xelement.Attribute("sendInSpecification").Value),
                                      xelement.Attribute("comment").Value);
                // The handler is attached before the part is added, so the object is told of any
                // later change to any part it owns.
                part.PropertyChanged += item.ItemPropertyChanged;
                parts.Add(part);
            }
            // The collection is new on every call; the caller assigns it to Parts or Parts_1m.
            return parts;
        }

        /// <summary>
        /// Создание коллекции корневых директорий списка объектов.
        /// </summary>
        /// <param name="polesOnly">Показывать только опоры.</param>
        /// <returns>Коллекция корневых директорий списка объектов.</returns>
        public static ObservableCollection<Item> CreateMainAndUserFolders(bool polesOnly)
        {
            // The result always holds exactly two roots: the main catalog folder first and the
            // user favorites folder second.
            var rootFolders = new ObservableCollection<Item>();

            Item mainDBfolder;

            // The main root differs only by class and name: a local database shows its version in
            // the name, a server connection a fixed name.
            if (DbContext.Mode == QuaraVelDbContextMode.Local)
            {
                mainDBfolder = new MainDB
                                  {
                                      Name = String.Format(Res_Strings.localDBname, DbContext.DataBaseVersion),
                                      Items = new ObservableCollection<Item>(),
                                      IsExpanded = true
                                  };
            }
            else
            {
                mainDBfolder = new MainDBServer
                                  {
                                      Name = "catalog-server.example",
                                      Items = new ObservableCollection<Item>(),
                                      IsExpanded = true
                                  };
            }



            // The main folder is added before being filled, so AddFolder populates it through the
            // same reference.
            rootFolders.Add(mainDBfolder);

            var standard_projects_table = DbContext.Context.standard_projects;

            // Visibility is read from a location-specific column of standard_projects whose name
            // the repository chooses.
            string isVisible = LocalizedDataRowRepository.GetLocalizedColumnName("is_visible", standard_projects_table, LocalizationType.Location);

            // Top-level projects are the visible rows with parent_id 0; because OrderBy is stable,
            // the second sort makes number the main key and image_index the tie-breaker.
            var topFolders = standard_projects_table.AsEnumerable().Where(n => n.Field<bool>(isVisible))
                                                    .Where(n => n.Field<int>("parent_id") == 0)
                                                    .OrderBy(n => n.Field<int>("image_index")).OrderBy(n => n.Field<string>("number"));

            // With a single top-level project its level is skipped: its children are placed
            // straight under the main folder and all of them start expanded.
            if (topFolders.Count() == 1)
            {
                // These children are not filtered by the visibility column, and here the main key
                // is image_index with number as tie-breaker.
                var users_standards = standard_projects_table.AsEnumerable()
                                                             .Where(n => n.Field<int>("parent_id") == 
                                                             topFolders.First().Field<int>("id"))
                                                             .OrderBy(n => n.Field<string>("number")).OrderBy(n => n.Field<int>("image_index"));
                
                foreach (var users_standard in users_standards)
                {
                    AddFolder(users_standard, mainDBfolder, true, polesOnly);
                }
            }
            else
            {
                // With several top-level projects each becomes its own folder, and only the one
                // matching the current location is expanded.
                foreach (var globalizedStandard in topFolders)
                {
                    // The match compares the project number with the GlobalizedLocation preference
                    // after ToUpper on both, so letter case does not matter.
                    if (globalizedStandard.Field<string>("number").ToUpper() == PreferencesRepository.GetPreferences().GlobalizedLocation.ToUpper())
                    {
                        AddFolder(globalizedStandard, mainDBfolder, true, polesOnly);
                    }
                    else
                    {
                        AddFolder(globalizedStandard, mainDBfolder, false, polesOnly);
                    }
                }
            }
            // The favorites folder is built last and always follows the main catalog folder.
            rootFolders.Add(CreateUserNode(polesOnly));
            
            return rootFolders;
        }

        /// <summary>
        /// Создание ViewModel директории пользовательских конструкций.
        /// </summary>
        /// <param name="polesOnly">Показывать только опоры.</param>
        /// <returns>ViewModel директории пользовательских конструкций.</returns>
        public static Favorites CreateUserNode(bool polesOnly)
        {
            // Favorites always exists, even when the user has no structures and it stays empty.
            var folder = new Favorites
            {
                Name = Res_Strings.Favorites,
                Items = new ObservableCollection<Item>(),
                IsExpanded = true
            };

            var types_of_dwgobjects_table = DbContext.Context.types_of_dwgobjects;

            var types_of_dwgobjects_rows = types_of_dwgobjects_table.AsEnumerable();
            IEnumerable<lepDataSet.types_of_dwgobjectsRow> sortedBySortorder;

            // With polesOnly only types flagged is_pole are considered, so user structures of
            // other types are left out of the tree.
            if (polesOnly)
            {
                sortedBySortorder = types_of_dwgobjects_rows.Where(n => n.Field<bool>("is_pole")).
                                                        OrderBy(n => n.Field<int>("order"));   
            }
            else
            {
                // Types are visited in the order of their order column, which decides the order of
                // the sub-folders.
                sortedBySortorder = types_of_dwgobjects_rows.OrderBy(n => n.Field<int>("order"));   
            }

            foreach (var type_row in sortedBySortorder)
            {
                // User structures are matched to a type by their ObjectType ID; a structure whose
                // type is not in types_of_dwgobjects never appears here.
                var userStructures = Userdatabase.Structures.Where(n => n.ObjectType.ID == type_row.Field<string>("id_type"));

                //если структура найдена, то создаётся папка
                if (userStructures.Count() > 0)
                {
                    // A folder is created only for a type that has at least one user structure,
                    // named after the type's localized group name.
                    var structureType = new Folder
                    {
                        Name = LocalizedDataRowRepository.GetLocalizedText(type_row, "group_name"),
                        Items = new ObservableCollection<Item>()
                    };
                    folder.Items.Add(structureType);

                    //заполнение папки структурами, полученными на основе выборки
                    foreach (var structure in userStructures.OrderBy(n => n.Name, new NaturalComparator()))
                    {
                        // The palette carries only the name; CreateUserStructureDrawingViewModel
                        // later finds the stored structure by this same name.
                        var palette = new UserStructurePaletteViewModel
                        {
                            Name = structure.Name,
                            Description = structure.Name
                        };
                        structureType.Items.Add(palette);
                    }
                }
            }

            return folder;
        }


        /// <summary>
        /// Recursively adds one standard-project folder under parentFolder, then its sub-projects,
        /// then the structures that belong to it.
        /// </summary>
        private static void AddFolder(DataRow row, Item parentFolder, bool isExpanded, bool polesOnly)
        {
            // image_index picks the folder class; each value has its own case, and an unlisted
            // value keeps the plain Folder created just below.
            int icon_id = row.Field<int>("image_index");

            //Создаётся пустая папка, который затем преобразуется в нужную директорию, в соответствии с иконкой,
            //полученной со строки переименования стандартных проектов
            Item folder = new Folder();

            switch (icon_id)
            {
                case 1:
                    {
                        folder = new FolderMV();
                        break;
                    }
                case 2:
                    {
                        folder = new FolderLV();
                        break;
                    }
                case 3:
                    {
                        folder = new Folder();
                        break;
                    }
                case 4:
                    {
                        folder = new FolderMV2();
                        break;
                    }
                case 12:
                    {
                        folder = new FolderRU();
                        break;
                    }
                case 13:
                    {
                        folder = new FolderUA();
                        break;
                    }
                case 14:
                    {
                        folder = new FolderKZ();
                        break;
                    }
                case 15:
                    {
                        folder = new FolderPL();
                        break;
                    }
                case 16:
                    {
                        folder = new FolderBY();
                        break;
                    }
                // Unknown icon values fall through here with the default Folder already in place.
                default:
                    break;
            }

            // The label joins the project number and name, e.g. number "A1" and name "Poles" give
            // "A1 - Poles".
            folder.Name = string.Format("{0} - {1}", row.Field<string>("number"), row.Field<string>("name"));
            folder.Items = new ObservableCollection<Item>();
            folder.IsExpanded = isExpanded;
            // The folder is attached to its parent before its own contents are built, so the tree
            // is filled top-down.
            parentFolder.Items.Add(folder);

            var standard_projects_table = DbContext.Context.standard_projects;

            //Создание подпапок, с полученных из строки БД, у которых также анализируется иконка.
            foreach (var subFolder in standard_projects_table.AsEnumerable().Where(n => n.Field<int>("parent_id") == row.Field<int>("id")).
                                                            OrderBy(n => n.Field<string>("number")).OrderBy(n => n.Field<int>("image_index")))
            {
                // Recursion ends only where a project has no child rows.
                AddFolder(subFolder, folder, false, polesOnly);
            }

            //Создание структур, которые принадлежат данному стандартному проекту
            var dwgobjects_table_rows = DbContext.Context.dwgobjects.AsEnumerable();
            // Despite its name, this sequence is not sorted: structures appear in the table's row
            // order.
            IEnumerable<lepDataSet.dwgobjectsRow> sortedBySortorderStructures;
            if (polesOnly)
            {
                // For polesOnly, each structure's type row is found by id_type; a type ID missing
                // from types_of_dwgobjects makes Find return null and the filter throws.
                sortedBySortorderStructures = dwgobjects_table_rows.Where(n => n.Field<int>("id_standard_project") == row.Field<int>("id")).
                                                                    Where(n => DbContext.Context.types_of_dwgobjects.Rows.
                                                                    Find(n.Field<string>("id_type")).Field<bool>("is_pole"));
            }
            else
            {
                // Without polesOnly every structure of this project is listed.
                sortedBySortorderStructures = dwgobjects_table_rows.Where(n => n.Field<int>("id_standard_project") == row.Field<int>("id"));
            }


            // Structures come after the sub-folders in folder.Items because they are added after
            // the recursive calls.
            if (sortedBySortorderStructures.Count() > 0)
            {
                foreach (var structure in sortedBySortorderStructures)
                {
                    string fullName = structure.Field<string>("fullName");
                    // A blank or whitespace-only full name is shown as the localized
                    // no-description text.
                    if (string.IsNullOrWhiteSpace(fullName))
                    {
                        fullName = Res_Strings.noDescription;
                    }
                    // The palette name is the structure ID, which
                    // CreateStructureDrawingViewModel(string) expects later.
                    var palette = new StructurePaletteViewModel
                    {
                        Name = structure.Field<string>("id"),
                        Description = fullName,
                        Files = new ObservableCollection<FileLink>()
                    };
                    folder.Items.Add(palette);

                    // Links are matched by the structure ID the palette now carries.
                    var dwgobject_links = DbContext.Context.dwgobjects_links.AsEnumerable()
                                                        .Where(n => n.Field<string>("id_dwgobject") == palette.Name);
                    foreach (var dwgobject_link in dwgobject_links)
                    {
                        string linkUrl = dwgobject_link.Field<string>("link_url");
                        string linkText = dwgobject_link.Field<string>("link_text");
                        // The extension is taken from the link text, not from the URL, and
                        // lowered, so "Plan.PDF" gives ".pdf" and a FilePDF entry.
                        string ext = Path.GetExtension(linkText).ToLower();
                        FileLink fileLink = new FileLink();
                        // Only .dwg, .pdf and .zip get a special class; any other extension keeps
                        // the plain FileLink created above.
                        switch (ext)
                        {
                            case ".dwg":
                                fileLink = new FileDWG();
                                break;
                            case ".pdf":
                                fileLink = new FilePDF();
                                break;
                            case ".zip":
                                fileLink = new FileZIP();
                                break;
                        }
                        // Name and URI are set after the switch so that they reach whichever
                        // object the switch chose.
                        fileLink.Name = linkText;
                        fileLink.URI = linkUrl;
                        palette.Files.Add(fileLink);
                    }
                }
            }
        }

        /// <summary>
        /// Создание ViewModel окна выбора ЭКМ.
        /// </summary>
        /// <param name="mode">Режим списка ЭКМ: выбор ЭКМ или просмотр.</param>
        /// <returns>ViewModel окна выбора ЭКМ.</returns>
        public static PartsWindowViewModel CreatePartsWindowViewModel(PartSelectionMode mode)
        {
            // Same as the overload below with nothing chosen, so every part can be selected.
            return CreatePartsWindowViewModel(mode, new List<string>());
        }

        /// <summary>
        /// Создание ViewModel окна выбора ЭКМ.
        /// </summary>
        /// <param name="mode">Режим списка ЭКМ: выбор ЭКМ или просмотр.</param>
        /// <param name="idsOfChosenParts">ID ЭКМ, выбранных ранее. ЭКМ с ID из этого списка будут недоступны для выбора.</param>
        /// <returns>ViewModel окна выбора ЭКМ.</returns>
        public static PartsWindowViewModel CreatePartsWindowViewModel(PartSelectionMode mode, List<string> idsOfChosenParts)
        {
            // The list is required because each part's ID is checked against it below.
            if (idsOfChosenParts == null)
                throw new ArgumentNullException("idsOfChosenParts");

            // By default one unit is selected at a time; only the group-editor add mode changes
            // this to 0 below.
            var item = new PartsWindowViewModel
                           {
                               Parts =
                                   new ObservableCollection<PartWinViewModel>(),
                               Folders = new ObservableCollection<Item>(),
                               SearchString = string.Empty,
                               QuantityOfSelectingParts = 1
                           };

            // The mode sets only the selection and quantity-selector flags, plus the quantity for
            // the group-editor add mode.
            switch (mode)
            {
                case PartSelectionMode.Select:
                    item.SelectionIsEnabled = true;
                    item.ShowQuantitySelector = true;
                    break;
                case PartSelectionMode.SelectConductor:
                    item.SelectionIsEnabled = true;
                    item.ShowQuantitySelector = false;
                    break;
                case PartSelectionMode.ReadOnly:
                    item.SelectionIsEnabled = false;
                    item.ShowQuantitySelector = false;
                    break;
                case PartSelectionMode.GroupEditorAddCommand:
                    item.SelectionIsEnabled = true;
                    item.ShowQuantitySelector = true;
                    // Group-editor add mode starts with quantity 0 instead of 1.
                    item.QuantityOfSelectingParts = 0;
                    break;
                case PartSelectionMode.GroupEditorReplaceCommand:
                    item.SelectionIsEnabled = true;
                    item.ShowQuantitySelector = false;
                    break;
                // Any other value leaves the flags as the view model's defaults.
                default:
                    break;
            }

            var elements_table = DbContext.Context.elements;
            var units_table = DbContext.Context.units;

            // The long-name column is chosen once for the whole table, not per row.
            string longNameColumnName = LocalizedDataRowRepository.GetLocalizedColumnName("longName", elements_table);

            // Main catalog elements are listed first, then user elements, so a shared ID appears
            // twice in Parts.
            foreach (DataRow row in elements_table.Rows)
            {           //загрузка основной базы данных

                // Code and supplier are localized by the same helpers CreatePart uses, so the
                // window shows the same values as the parts later created.
                PartWinViewModel part = new PartWinViewModel
                {
                    ID = row.Field<string>("id_element"),
                    IdGroup = row.Field<int>("id_group"),
                    Code = GetPartCode(row),
                    Supplier = GetPartSupplier(row.Field<string>("originFactory")) ?? string.Empty,
                    Unit = LocalizedDataRowRepository.GetLocalizedText(units_table.Rows.Find(row.Field<string>("unit")), "unit")
                };

                // A blank localized long name falls back to the plain longName column and flags
                // the missing translation.
                if (!string.IsNullOrWhiteSpace(row.Field<string>(longNameColumnName)))
                {
                    part.LongName = row.Field<string>(longNameColumnName);
                    part.LongNameTranslationMissed = false;
                }
                else
                {
                    part.LongName = row.Field<string>("longName");
                    part.LongNameTranslationMissed = true;
                }

                // Missing weight shows as 0.
                double? weight = row.Field<double?>("weight");
                if (weight.HasValue)
                {
                    part.Weight = row.Field<double>("weight");
                }
                else
                {
                    part.Weight = 0;
                }

                // IsUserPart keeps main and user parts apart in the same list.
                part.IsUserPart = false;

                // IDs already chosen stay listed but cannot be selected again.
                if (idsOfChosenParts.Contains(part.ID))
                {
                    part.IsEnabledToSelect = false;
                }
                else
                {
                    part.IsEnabledToSelect = true;
                }
                
                item.Parts.Add(part);
            }

            // User elements are taken as stored, with no group ID and no localized supplier or
            // code.
            foreach (DataRow row in Userdatabase.UserElements.Rows)
            {        //загрузка пользовательской базы данных

                PartWinViewModel part = new PartWinViewModel
                                            {
                                                ID = row.Field<string>("id_element"),
                                                LongName = LocalizedDataRowRepository.GetLocalizedText(row, "longName"),
                                                Code = row.Field<string>("code") ?? string.Empty,
                                                Supplier = row.Field<string>("originFactory") ?? string.Empty,
                                                Unit = row.Field<string>("unit") ?? string.Empty
                                            };

                double? weight = row.Field<double?>("weight");
                if (weight.HasValue)
                    part.Weight = row.Field<double>("weight");
                else
                    part.Weight = 0;

                // User parts sit in the same Parts list and are told apart only by this flag.
                part.IsUserPart = true;

                // The chosen-ID check applies to user elements exactly as to main ones.
                if (idsOfChosenParts.Contains(part.ID))
                {
                    part.IsEnabledToSelect = false;
                }
                else
                {
                    part.IsEnabledToSelect = true;
                }

                item.Parts.Add(part);
            }

            var mainDBfolder = new FolderMainDBParts { Items = new ObservableCollection<Item>(), IsExpanded = true };
            
            // Conductor selection roots the group tree at group 47; every other mode roots it at
            // group 0.
            if (mode == PartSelectionMode.SelectConductor)
            {
                mainDBfolder.Name = Res_Strings.cablesWires;
                PopulateTree(47, mainDBfolder);
            }
            else
            {
                mainDBfolder.Name = Res_Strings.publicListofParts;
                PopulateTree(0, mainDBfolder);
            }

            // The user folder gets only a name here; its Items collection is not created.
            var usersDBfolder = new FolderUserParts { Name = Res_Strings.myParts };

            // The main catalog folder is always first, so it becomes the selected folder.
            item.Folders.Add(mainDBfolder);
            item.Folders.Add(usersDBfolder);

            if (item.Folders.Any())
            {
                // The view filter is set up before the first folder is selected.
                item.SetPartsViewFilter();
                item.SelectedFolder = item.Folders.First();
            }

            // Parts holds every element of both databases; the filter and the selected folder
            // decide which are shown.
            return item;
        }

        /// <summary>
        /// Отдельный метод, использующийся для заполнения списка ЭКМ из базы данных в древовидную структуру.
        /// </summary>
        /// <param name="parentGroupID">ID корневой структуры.</param>
        /// <param name="folder">Корневая дирректория.</param>
        private static void PopulateTree(int parentGroupID, Item folder)
        {
            // Depth-first: each visible child group is added and then filled with its own children
            // before the next sibling is processed.
            var groups_of_elements_table = DbContext.Context.groups_of_elements;

            // Visibility is read from a location-specific column chosen by the repository.
            string isVisible = LocalizedDataRowRepository.GetLocalizedColumnName("is_visible", groups_of_elements_table, LocalizationType.Location);

            // Children are sorted by the stored group_name, while the shown name is the localized
            // one, so the visible order may not be alphabetical in the display language.
            foreach (var row in groups_of_elements_table.AsEnumerable().
                Where(n => n.Field<int>("id_parent_group") == parentGroupID).
                Where(n => n.Field<bool>(isVisible)).
                OrderBy(n => n.Field<string>("group_name")))
            {
                // The group ID is kept on the folder so a selected folder can be matched against a
                // part's IdGroup.
                var new_item = new FolderParts
                                   {
                                       Name = LocalizedDataRowRepository.GetLocalizedText(row, "group_name"),
                                       Items = new ObservableCollection<Item>(),
                                       Id = row.Field<int>("id_group")
                                   };
                folder.Items.Add(new_item);
                
                // Recursion stops at groups with no visible children.
                PopulateTree(row.Field<int>("id_group"), new_item);
            }
        }






        /// <summary>
        /// Создание коллекции, содержащей все известные стуктуры.
        /// </summary>
        public static ObservableCollection<TypeOfObject> CreateAllTypesOfObjects()
        {
            // Each row's own ID is passed, so none of these types is marked unknown.
            var types = new ObservableCollection<TypeOfObject>();
            foreach (DataRow item in DbContext.Context.types_of_dwgobjects.Rows)
            {
                types.Add(FactoryDB.CreateTypeOfObject(item.Field<string>("id_type")));
            }

            var result = new ObservableCollection<TypeOfObject>();
            // The result is sorted by localized name, so its order depends on the display
            // language.
            foreach (var item in types.OrderBy(n=>n.LocalizedName))
            {
                result.Add(item);
            }

            return result;
        }

        /// <summary> 
        /// Создание экземпляра типа структуры на основе его ID.
        /// </summary>
        /// <param name="id">ID из индификаторов структуры.</param>
        /// <returns></returns>
        public static TypeOfObject CreateTypeOfObject(string id)
        {
            // The type starts as known, with the requested ID; the branches below may replace
            // both.
            var type = new TypeOfObject {ID = id};
            type.IsUnknownObjectType = false;
            var table = DbContext.Context.types_of_dwgobjects;
 
            DataRow typeRow;

            // A known ID uses its own row.
            if (table.Rows.Contains(type.ID))
            {
               typeRow = table.Rows.Find(type.ID);
            }
            else
            {
                // An unknown ID is replaced by "other10" when that row exists, or else by the
                // first row of the table; the first-row fallback throws if the table is empty.
                type.IsUnknownObjectType = true;
                type.ID = "other10";
                if (table.Rows.Contains(type.ID))
                {
                    typeRow = DbContext.Context.types_of_dwgobjects.Rows.Find(type.ID);
                }
                else
                {
                    typeRow = DbContext.Context.types_of_dwgobjects.Rows[0];
                    // After the first-row fallback the ID is overwritten with that row's id_type
                    // so later lookups by ID find the same row.
                    type.ID = typeRow.Field<string>("id_type");
                }

            }

            if (typeRow == null)
                throw new Exception();

            string defaultColumn = "group_name";
            // The localized group-name column is picked by the repository; an empty or whitespace
            // value falls back to the default group_name column.
            string localizedColumn = LocalizedDataRowRepository.GetLocalizedColumnName(defaultColumn, table);

            if (String.IsNullOrEmpty(typeRow.Field<string>(localizedColumn)) ||
                typeRow.Field<string>(localizedColumn).Trim() == String.Empty)
            {
                // The default column value is used as it is and may be null.
                type.LocalizedName = typeRow.Field<string>(defaultColumn);
            }
            else
            {
                type.LocalizedName = typeRow.Field<string>(localizedColumn)??string.Empty;
            }

            var headings_table = DbContext.Context.specification_headings;

            // The heading is found through the resolved ID, and it must exist in
            // specification_headings or the order lookup throws.
            int id_heading = table.Rows.Find(type.ID).Field<int>("id_heading");
            type.TargetHeaderName = LocalizedDataRowRepository.GetLocalizedText(headings_table.Rows.Find(id_heading), "heading");
            type.TargetHeaderOrder = headings_table.Rows.Find(id_heading).Field<int>("order");

            return type;
        }





        /// <summary>
        /// Создать экземпляр класса, описывающего сохраняемую на сервере структуру. 
        /// </summary>
        /// <param name="name">Имя структуры.</param>
        /// <param name="symbolName">Имя символа структуры (используется для получения возможного типа структуры).</param>
        /// <param name="objectTypeID">Идентификатор типа структуры по умолчанию.</param>
        /// <returns></returns>
        public static SendStructureViewModel CreateSendStructureViewModel(string name, string symbolName, string objectTypeID)
        {
            // All three lists are filled from the database so the form offers every project, block
            // and type.
            var item = new SendStructureViewModel {Name = name, StandardProjects = new Dictionary<int, string>(),
                                                   Symbols = new List<string>(), Types = new List<string>()};

            // Project IDs are dictionary keys, so a repeated ID throws ArgumentException on Add.
            foreach (DataRow row in DbContext.Context.standard_projects.Rows)
            {
                item.StandardProjects.Add(row.Field<int>("id"), row.Field<string>("number") + " - " + row.Field<string>("name"));
            }
            // The default project is the last pair enumerated, and Last throws if
            // standard_projects has no rows.
            item.SelectedStandardProject = item.StandardProjects.Last();

            foreach (DataRow row in DbContext.Context.blocks.Rows)
            {
                item.Symbols.Add(row.Field<string>("id_blockname"));
            }

            // A symbol name found in blocks is preselected; otherwise the first block is, which
            // needs at least one block row.
            if (item.Symbols.Contains(symbolName))
            {
                item.SelectedSymbol = item.Symbols.Find(n => n == symbolName);
            }
            else
            {
                item.SelectedSymbol = item.Symbols.First();
            }

            foreach (DataRow row in DbContext.Context.types_of_dwgobjects.Rows)
            {
                item.Types.Add(row.Field<string>("id_type"));
            }

            // The given type ID is preselected if known; otherwise the first type in the table is.
            if (item.Types.Contains(objectTypeID))
            {
                item.SelectedType = item.Types.Find(n => n == objectTypeID);
            }
            else
            {
                item.SelectedType = item.Types.First();
            }

            // No link is kept back to the database rows; the view model holds only copies of IDs
            // and labels.
            return item;
        }





        /// <summary>
        /// Создание ViewModel окна выбора ЭКМ-проводника.
        /// </summary>
        /// <param name="isBranch">Фильтр: проводники для выбора или ответвления к проводникам в пролёте.</param>
        /// <returns>ViewModel окна выбора ЭКМ-проводника.</returns>
        public static ConductorsWindowViewModel CreateConductorsWindowViewModel(bool isBranch)
        {
            // Only conductors with all nine mechanical values filled appear, since the view model
            // needs those values.
            var item = new ConductorsWindowViewModel { Wires = new ObservableCollection<ConductorWindowViewModel>() };

            // Branch mode further limits the list to conductors whose id_type is exactly
            // "OHLwire".
            if (isBranch)
            {
                // cross_section, elastic_module, alpha and both clearance columns must be non-null
                // too, although only five numbers reach the constructor.
                foreach (var conductor in DbContext.Context.conductors.AsEnumerable().Where(el => el.Field<double?>("diameter") != null &&
                                                                                                                      el.Field<double?>("Tmax") != null &&
                                                                                                                      el.Field<double?>("cross_section") != null &&
                                                                                                                      el.Field<double?>("elastic_module") != null &&
                                                                                                                      el.Field<double?>("alpha") != null &&
                                                                                                                      el.Field<double?>("Tmax_annual") != null &&
                                                                                                                      el.Field<double?>("clearance_pop") != null &&
                                                                                                                      el.Field<double?>("clearance_unpop") != null &&
                                                                                                                      el.Field<double?>("MBL") != null &&
                                                                                                                      el.Field<string>("id_type") == "OHLwire")
                                                                        .Select(el => new ConductorWindowViewModel(el.Field<string>("id_element"),
                                                                                                                   el.Field<double>("MBL"),
                                                                                                                   el.Field<double>("Tmax"),
                                                                                                                   el.Field<double>("Tmax_annual"),
                                                                                                                   el.Field<double>("diameter"),
                                                                                                                   el.Field<string>("id_type"))))
                {
                    item.Wires.Add(conductor);
                }
            }
            else
            {
                // Without branch mode every conductor type passes, as long as all nine values are
                // present.
                foreach (var conductor in DbContext.Context.conductors.AsEnumerable().Where(el => el.Field<double?>("diameter") != null &&
                                                                                              el.Field<double?>("Tmax") != null &&
                                                                                              el.Field<double?>("cross_section") != null &&
                                                                                              el.Field<double?>("elastic_module") != null &&
                                                                                              el.Field<double?>("alpha") != null &&
                                                                                              el.Field<double?>("Tmax_annual") != null &&
                                                                                              el.Field<double?>("clearance_pop") != null &&
                                                                                              el.Field<double?>("clearance_unpop") != null &&
                                                                                              el.Field<double?>("MBL") != null)
                                                                        .Select(el => new ConductorWindowViewModel(el.Field<string>("id_element"),
                                                                                                                   el.Field<double>("MBL"),
                                                                                                                   el.Field<double>("Tmax"),
                                                                                                                   el.Field<double>("Tmax_annual"),
                                                                                                                   el.Field<double>("diameter"),
                                                                                                                   el.Field<string>("id_type"))))
                
                {
                    item.Wires.Add(conductor);
                }
            }
            // Wires keeps the conductors table's row order.
            return item;
        }

        /// <summary>
        /// Создание объекта класса Mech.Conductor на основе данных из модели представления.
        /// </summary>
        /// <param name="conductorVM">Модель представления проводника.</param>
        public static Mech.Conductor CreateConductor(ConductorMechViewModel conductorVM, Mech.LineEnvironment env)
        {
            // A conductor missing from the table, or one without Tmax, gives null instead of an
            // exception.
            var conductor = DbContext.Context.conductors.Rows.Find(conductorVM.Name);

            if (conductor == null || conductor.Field<double?>("Tmax") == null)
            {
                return null;
            }

            // The weight comes from the elements row with the same name and must not be DBNull;
            // that row must exist.
            double elWeight = DbContext.Context.elements.Rows.Find(conductorVM.Name).Field<double>("weight");
            string type = conductor.Field<string>("id_type");
            double pressure;
            // Two type IDs use pressure 10000, all others 400.
            if (type == "OHLwire10" || type == "ucabel10")
            {
                pressure = 10000;
            }
            else
            {
                pressure = 400;
            }

            double Tmax_annual;
            // Terrain value 0 prefers Tmax_annual_vib, terrain B prefers Tmax_annual_vibB, and
            // each falls back to Tmax_annual when its column is null.
            if (env.typeOfTerrainByWind == 0)
            {
                if (conductor.Field<double?>("Tmax_annual_vib") != null)
                {
                    Tmax_annual = conductor.Field<double>("Tmax_annual_vib");
                }
                else Tmax_annual = conductor.Field<double>("Tmax_annual");
            }
            else if (env.typeOfTerrainByWind == Mech.LineEnvironment.TypeOfTerrainByWind.B)
            {
                if (conductor.Field<double?>("Tmax_annual_vibB") != null)
                {
                    Tmax_annual = conductor.Field<double>("Tmax_annual_vibB");
                }
                else Tmax_annual = conductor.Field<double>("Tmax_annual");
            }
            else
            {
                // Any other terrain uses Tmax_annual directly.
                Tmax_annual = conductor.Field<double>("Tmax_annual");
            }
            
            // Both the plain Tmax_annual and the terrain-adjusted value are passed, so the
            // conductor receives each of them.
            return new Mech.Conductor(conductor.Field<string>("id_element"),
                                        conductor.Field<double>("diameter"),
                                        elWeight,
                                        conductor.Field<double>("cross_section"),
                                        conductor.Field<double>("elastic_module"),
                                        conductor.Field<double>("alpha"),
                                        conductor.Field<double>("Tmax"),
                                        conductor.Field<double>("Tmax_annual"),
                                        Tmax_annual,
                                        conductorVM.Tн,
                                        conductorVM.Y,
                                        pressure,
                                        LocalizedDataRowRepository.GetLocalizedValue(conductor, "clearance_pop", LocalizationType.Location),
                                        LocalizedDataRowRepository.GetLocalizedValue(conductor, "clearance_unpop", LocalizationType.Location),
                                        conductorVM.X);
        }

        /// <summary>
        /// Создание объекта класса Mech.Branch на основе данных из модели представления.
        /// </summary>
        /// <param name="conductorVM">Модель представления проводника.</param>
        public static Mech.Branch CreateBranch(ConductorMechViewModel conductorVM)
        {
            // Same null rule as CreateConductor: an unknown conductor or one without Tmax gives
            // null.
            var conductor = DbContext.Context.conductors.Rows.Find(conductorVM.Name);

            if (conductor == null || conductor.Field<double?>("Tmax") == null)
            {
                return null;
            }

            // The branch weight also comes from the elements table.
            double elWeight = DbContext.Context.elements.Rows.Find(conductorVM.Name).Field<double>("weight");

            double Tmax_annual;
            // Branches have no terrain input, so only Tmax_annual_vib can replace the plain annual
            // value.
            if (conductor.Field<double?>("Tmax_annual_vib") != null)
            {
                Tmax_annual = conductor.Field<double>("Tmax_annual_vib");
            }
            else Tmax_annual = conductor.Field<double>("Tmax_annual");


            // Span comes from the view model and replaces the pressure, clearances and position
            // given to a conductor.
            return new Mech.Branch(conductor.Field<string>("id_element"),
                                        conductor.Field<double>("diameter"),
                                        elWeight,
                                        conductor.Field<double>("cross_section"),
                                        conductor.Field<double>("elastic_module"),
                                        conductor.Field<double>("alpha"),
                                        conductor.Field<double>("Tmax"),
                                        conductor.Field<double>("Tmax_annual"),
                                        Tmax_annual,
                                        conductorVM.Tн,
                                        conductorVM.Y,
                                        conductorVM.Span);
        }

        /// <summary>
        /// Создание объекта класса Mech.IntermediatePole на основе данных из базы данных.
        /// </summary>
        /// <param name="selectedPole">Выбранная опора.</param>
        /// <param name="selectedDepth">Выбранная глубина заглубления.</param>
        public static Mech.IntermediatePole CreateIntermediatePole(string selectedPole, 
            double selectedDepth)
        {
            // The key array lists the pole ID first and the depth second, matching the order of
            // the table's composite primary key.
            var arr = new object[] { selectedPole, selectedDepth };
            // Depth is matched exactly as a double, so it should be one of the values from
            // GetAvailableDepths.
            var row = DbContext.Context.intemediate_poles.Rows.Find(arr);

            if (row == null)
            {
                // No row for that pole and depth gives null.
                return null;
            }
            return new Mech.IntermediatePole(row.Field<string>("id"),
                                    row.Field<double>("moment"),
                                    row.Field<double>("length"),
                                    row.Field<double>("depth"),
                                    row.Field<double>("area"),
                                    row.Field<double>("aboveground_weight"),
                                    row.Field<double>("flexure"),
                                    row.Field<double>("beta"),
                                    row.Field<double>("aerodynamic_coeff"));
        }

        /// <summary>
        /// получить список доступных для выбора опор в промежуточной точке.
        /// </summary>
        public static ObservableCollection<string> GetAvailablePoles()
        {
            var poles = new ObservableCollection<string>();
            // GroupBy keeps keys in order of first appearance, so each pole ID appears once in
            // table order.
            foreach (var group in DbContext.Context.intemediate_poles.AsEnumerable().GroupBy(n => n.Field<string>("id")))
            {
                poles.Add(group.Key);
            }
            return poles;
        }

        /// <summary>
        /// Получение списка доступных для выбора глубин заглубления выбранной опоры в промежуточной точке.
        /// </summary>
        /// <param name="selectedPole"></param>
        public static IEnumerable<double> GetAvailableDepths(string selectedPole)
        {
            // The query is deferred and reads the table each time it is enumerated.
            return DbContext.Context.intemediate_poles.Where(el => el.Field<string>("id") == selectedPole).Select(el => el.Field<double>("depth"));
        }

        /// <summary>
        /// Получение цены на указанный в текущей локализации ЭКМ из текущего прайс-листа.
        /// </summary>
        /// <param name="id">ID ЭКМ.</param>
        public static PricesOfElementsViewModel GetPriceOfElement(string id)
        {
            // Visibility is read from a localized column; the rating is read from a
            // location-specific one.
            string isVisibleColumnName = LocalizedDataRowRepository.GetLocalizedColumnName("is_visible", DbContext.Context.pricelists);
            string raitingColumnName = LocalizedDataRowRepository.GetLocalizedColumnName("raiting", DbContext.Context.pricelists, LocalizationType.Location);

            // Only visible price lists containing the element are considered, and the highest
            // rating wins; with no match the result is null.
            return (from e in DbContext.Context.parts_pricelists
                    where e.id_part.Equals(id)
                    join pl in DbContext.Context.pricelists on e.id_pricelist equals pl.id_pricelist
                    select new
                            {
                                Name = pl.name,
                                CurrencyFormat = pl.currency_format,
                                pl.date,
                                e.price,
                                IsVisible = pl[isVisibleColumnName],
                                Raiting = pl[raitingColumnName]
                            }
                    into t
                    where (bool) t.IsVisible
                    orderby t.Raiting descending
                    select new PricesOfElementsViewModel {Name = t.Name, Price = t.price, CurrencyFormat = t.CurrencyFormat, Date = t.date}
                    ).FirstOrDefault();
        }

        /// <summary>
        /// Получения списка доступных в БД ресурсов (локаций)
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public static ObservableCollection<LocationDTO> GetLocationsCollection()
        {
            // Locations are listed in the order given by their myorder column.
            var locations_table = DbContext.Context.locations;

            var locations = new ObservableCollection<LocationDTO>();

            foreach (var location_row in locations_table.AsEnumerable().OrderBy(n => n.Field<int>("myorder")))
            {
                // The language column supplies the two-letter culture name for each location.
                var location = new LocationDTO
                                   {
                                       Id = location_row.Field<string>("id"),
                                       Name = location_row.Field<string>("name"),
                                       CultureTwoLetterISOName = location_row.Field<string>("language")
                                   };

                locations.Add(location);
            }

            return locations;
        }

        /// <summary>
        /// Режим списка ЭКМ.
        /// </summary>
        public enum PartSelectionMode
        {
            /// <summary>
            /// The values are fixed numbers, so existing modes keep their value if another is
            /// added.
            /// </summary>
            Select = 0,
            SelectConductor = 1,
            ReadOnly = 2,
            GroupEditorAddCommand = 3,
            GroupEditorReplaceCommand = 4
        }
    }
}
