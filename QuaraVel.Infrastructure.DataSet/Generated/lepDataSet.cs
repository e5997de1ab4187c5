// The typed DataSet over the 19 tables of the lep database, in the shape the Visual Studio DataSet
// designer generates (nested TypedTableBase tables and typed rows, no table adapters), reduced to
// the tables, columns, keys and typed members that the providers and LorroRio use. Tables and
// columns carry the SQL names, misspellings included (intemediate_poles, raiting).
using System;
using System.Data;

namespace QuaraVel.Infrastructure.DataSet.Generated
{
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlRoot("lepDataSet")]
    public partial class lepDataSet : System.Data.DataSet
    {
        /// <summary>
        /// Each field is assigned once, in InitClass, and is the same object that is added to
        /// base.Tables, so the typed property and a lookup by name in Tables reach one table with
        /// the same rows.
        /// </summary>
        private blocksDataTable tableblocks;
        private groups_of_elementsDataTable tablegroups_of_elements;
        private specification_headingsDataTable tablespecification_headings;
        private types_of_dwgobjectsDataTable tabletypes_of_dwgobjects;
        private elementsDataTable tableelements;
        private standard_projectsDataTable tablestandard_projects;
        private dwgobjectsDataTable tabledwgobjects;
        private dwgobjects_elementsDataTable tabledwgobjects_elements;
        private dwgobjects_linksDataTable tabledwgobjects_links;
        private conductorsDataTable tableconductors;
        private unitsDataTable tableunits;
        private suppliersDataTable tablesuppliers;
        private types_of_trenchesDataTable tabletypes_of_trenches;
        private trenchesDataTable tabletrenches;
        private trenches_elementsDataTable tabletrenches_elements;
        private locationsDataTable tablelocations;
        private intemediate_polesDataTable tableintemediate_poles;
        private pricelistsDataTable tablepricelists;
        private parts_pricelistsDataTable tableparts_pricelists;

        /// <summary>
        /// Builds every table during construction, between the BeginInit and EndInit of the
        /// ISupportInitialize pair that DataSet implements; a new lepDataSet is empty but already
        /// has all its tables, columns and keys.
        /// </summary>
        public lepDataSet()
        {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// These getters return the fields with no check; for any instance made through the
        /// constructor they are non-null, because InitClass fills every field before the
        /// constructor returns.
        /// </summary>
        public blocksDataTable blocks { get { return this.tableblocks; } }
        public groups_of_elementsDataTable groups_of_elements { get { return this.tablegroups_of_elements; } }
        public specification_headingsDataTable specification_headings { get { return this.tablespecification_headings; } }
        public types_of_dwgobjectsDataTable types_of_dwgobjects { get { return this.tabletypes_of_dwgobjects; } }
        public elementsDataTable elements { get { return this.tableelements; } }
        public standard_projectsDataTable standard_projects { get { return this.tablestandard_projects; } }
        public dwgobjectsDataTable dwgobjects { get { return this.tabledwgobjects; } }
        public dwgobjects_elementsDataTable dwgobjects_elements { get { return this.tabledwgobjects_elements; } }
        public dwgobjects_linksDataTable dwgobjects_links { get { return this.tabledwgobjects_links; } }
        public conductorsDataTable conductors { get { return this.tableconductors; } }
        public unitsDataTable units { get { return this.tableunits; } }
        public suppliersDataTable suppliers { get { return this.tablesuppliers; } }
        public types_of_trenchesDataTable types_of_trenches { get { return this.tabletypes_of_trenches; } }
        public trenchesDataTable trenches { get { return this.tabletrenches; } }
        public trenches_elementsDataTable trenches_elements { get { return this.tabletrenches_elements; } }
        public locationsDataTable locations { get { return this.tablelocations; } }
        public intemediate_polesDataTable intemediate_poles { get { return this.tableintemediate_poles; } }
        public pricelistsDataTable pricelists { get { return this.tablepricelists; } }
        public parts_pricelistsDataTable parts_pricelists { get { return this.tableparts_pricelists; } }

        /// <summary>
        /// Sets the set name used as the XML root, an empty prefix and a fixed XML namespace used
        /// by ReadXml and WriteXml, then creates the tables.
        /// </summary>
        private void InitClass()
        {
            this.DataSetName = "lepDataSet";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/lepDataSet.xsd";
            // With EnforceConstraints on, every unique key defined below is checked as soon as a
            // row is added or a key cell changes, so a duplicate key throws at that call, not
            // later.
            this.EnforceConstraints = true;
            // Tables are added in this order, which fixes their positions in Tables; InitClass
            // adds no DataRelation, so columns that name rows of other tables, such as
            // elements.id_group or dwgobjects.id_type, are not checked against those tables by the
            // set.
            this.tableblocks = new blocksDataTable();
            base.Tables.Add(this.tableblocks);
            this.tablegroups_of_elements = new groups_of_elementsDataTable();
            base.Tables.Add(this.tablegroups_of_elements);
            this.tablespecification_headings = new specification_headingsDataTable();
            base.Tables.Add(this.tablespecification_headings);
            this.tabletypes_of_dwgobjects = new types_of_dwgobjectsDataTable();
            base.Tables.Add(this.tabletypes_of_dwgobjects);
            this.tableelements = new elementsDataTable();
            base.Tables.Add(this.tableelements);
            this.tablestandard_projects = new standard_projectsDataTable();
            base.Tables.Add(this.tablestandard_projects);
            this.tabledwgobjects = new dwgobjectsDataTable();
            base.Tables.Add(this.tabledwgobjects);
            this.tabledwgobjects_elements = new dwgobjects_elementsDataTable();
            base.Tables.Add(this.tabledwgobjects_elements);
            this.tabledwgobjects_links = new dwgobjects_linksDataTable();
            base.Tables.Add(this.tabledwgobjects_links);
            this.tableconductors = new conductorsDataTable();
            base.Tables.Add(this.tableconductors);
            this.tableunits = new unitsDataTable();
            base.Tables.Add(this.tableunits);
            this.tablesuppliers = new suppliersDataTable();
            base.Tables.Add(this.tablesuppliers);
            this.tabletypes_of_trenches = new types_of_trenchesDataTable();
            base.Tables.Add(this.tabletypes_of_trenches);
            this.tabletrenches = new trenchesDataTable();
            base.Tables.Add(this.tabletrenches);
            this.tabletrenches_elements = new trenches_elementsDataTable();
            base.Tables.Add(this.tabletrenches_elements);
            this.tablelocations = new locationsDataTable();
            base.Tables.Add(this.tablelocations);
            this.tableintemediate_poles = new intemediate_polesDataTable();
            base.Tables.Add(this.tableintemediate_poles);
            this.tablepricelists = new pricelistsDataTable();
            base.Tables.Add(this.tablepricelists);
            this.tableparts_pricelists = new parts_pricelistsDataTable();
            base.Tables.Add(this.tableparts_pricelists);
        }

        public partial class blocksDataTable : TypedTableBase<blocksRow>
        {
            /// <summary>
            /// The only column of blocks, kept in a field so InitClass can make it the key; this
            /// table has no typed column or row accessors.
            /// </summary>
            private DataColumn columnid_blockname;

            /// <summary>
            /// DataAdapter.Fill with a table name and ReadXml match incoming data to a table by its
            /// name, so TableName must equal the name the loaders use. The constructor then builds
            /// the columns through the same BeginInit, InitClass and EndInit steps as the set.
            /// </summary>
            public blocksDataTable()
            {
                this.TableName = "blocks";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// The base DataTable calls CreateInstance when it clones or copies the table, so a
            /// copy is again a blocksDataTable with the same columns and key.
            /// </summary>
            protected override DataTable CreateInstance() { return new blocksDataTable(); }
            /// <summary>
            /// Makes NewRow, and every row the table creates while loading, a blocksRow;
            /// TypedTableBase then yields rows of that type when the table is enumerated.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new blocksRow(builder); }
            /// <summary>
            /// Tells the base class which row class this table builds, for the row arrays it
            /// creates itself.
            /// </summary>
            protected override Type GetRowType() { return typeof(blocksRow); }

            private void InitClass()
            {
                // MappingType.Element makes the column a child element, not an attribute, in XML
                // the set writes or reads.
                this.columnid_blockname = new DataColumn("id_blockname", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid_blockname);
                // The true argument makes this constraint the primary key: id_blockname becomes
                // unique and non-null, and Rows.Find(name) returns the row for that block name or
                // null when none matches.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_blockname }, true));
            }
        }

        public partial class blocksRow : DataRow
        {
            /// <summary>
            /// Built only through blocksDataTable.NewRowFromBuilder; with no typed members, its
            /// value is read as this["id_blockname"] or this[0].
            /// </summary>
            internal blocksRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class groups_of_elementsDataTable : TypedTableBase<groups_of_elementsRow>
        {
            /// <summary>
            /// Fields for the three columns that get typed accessors; the other two columns of this
            /// table exist only in base.Columns.
            /// </summary>
            private DataColumn columnid_group;
            private DataColumn columnid_parent_group;
            private DataColumn columnuse_in_lop;

            public groups_of_elementsDataTable()
            {
                this.TableName = "groups_of_elements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Only these three columns are exposed; group_name and is_visible are read by name or
            /// position, as in row["group_name"], and a misspelt name throws ArgumentException at
            /// run time.
            /// </summary>
            public DataColumn id_groupColumn { get { return this.columnid_group; } }
            public DataColumn id_parent_groupColumn { get { return this.columnid_parent_group; } }
            public DataColumn use_in_lopColumn { get { return this.columnuse_in_lop; } }

            protected override DataTable CreateInstance() { return new groups_of_elementsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new groups_of_elementsRow(builder); }
            protected override Type GetRowType() { return typeof(groups_of_elementsRow); }

            private void InitClass()
            {
                // Column positions follow the order of adding: id_group 0, id_parent_group 1,
                // group_name 2, is_visible 3, use_in_lop 4; code that reads by index depends on
                // this order.
                this.columnid_group = new DataColumn("id_group", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_group);
                this.columnid_parent_group = new DataColumn("id_parent_group", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_parent_group);
                base.Columns.Add(new DataColumn("group_name", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("is_visible", typeof(bool), null, MappingType.Element));
                this.columnuse_in_lop = new DataColumn("use_in_lop", typeof(bool), null, MappingType.Element);
                base.Columns.Add(this.columnuse_in_lop);
                // id_group is the key; id_parent_group has no constraint, so any int is stored
                // there without a check against other rows.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_group }, true));
            }
        }

        public partial class groups_of_elementsRow : DataRow
        {
            /// <summary>
            /// The typed table is cached once per row so each accessor reaches its DataColumn
            /// directly.
            /// </summary>
            private groups_of_elementsDataTable tablegroups_of_elements;

            internal groups_of_elementsRow(DataRowBuilder rb) : base(rb)
            {
                // The cast holds because rows of this class come only from
                // groups_of_elementsDataTable.NewRowFromBuilder, whose builder gives the row that
                // table as its Table.
                this.tablegroups_of_elements = ((groups_of_elementsDataTable)(this.Table));
            }

            public int id_group
            {
                // Reads through the DataColumn object, so no name lookup is made; the unboxing
                // cast throws InvalidCastException on DBNull, which the primary key keeps out of
                // id_group for rows in the table.
                get { return ((int)(this[this.tablegroups_of_elements.id_groupColumn])); }
                set { this[this.tablegroups_of_elements.id_groupColumn] = value; }
            }

            public int id_parent_group
            {
                // id_parent_group is in no key, so DBNull is allowed there and this getter then
                // throws InvalidCastException; test IsNull(table.id_parent_groupColumn) before
                // reading.
                get { return ((int)(this[this.tablegroups_of_elements.id_parent_groupColumn])); }
                set { this[this.tablegroups_of_elements.id_parent_groupColumn] = value; }
            }

            public bool use_in_lop
            {
                // Throws InvalidCastException on a DBNull use_in_lop; an empty cell is not read as
                // false.
                get { return ((bool)(this[this.tablegroups_of_elements.use_in_lopColumn])); }
                set { this[this.tablegroups_of_elements.use_in_lopColumn] = value; }
            }
        }

        public partial class specification_headingsDataTable : TypedTableBase<specification_headingsRow>
        {
            /// <summary>
            /// id_heading is kept in a field only to build the key; code that reads it uses its
            /// name, as in row["id_heading"].
            /// </summary>
            private DataColumn columnid_heading;
            private DataColumn columnorder;

            public specification_headingsDataTable()
            {
                this.TableName = "specification_headings";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// order is the only column with a public DataColumn accessor; heading and id_heading
            /// are read by name.
            /// </summary>
            public DataColumn orderColumn { get { return this.columnorder; } }

            protected override DataTable CreateInstance() { return new specification_headingsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new specification_headingsRow(builder); }
            protected override Type GetRowType() { return typeof(specification_headingsRow); }

            private void InitClass()
            {
                // Column positions: id_heading 0, heading 1, order 2.
                this.columnid_heading = new DataColumn("id_heading", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_heading);
                base.Columns.Add(new DataColumn("heading", typeof(string), null, MappingType.Element));
                this.columnorder = new DataColumn("order", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnorder);
                // The key is id_heading, so Rows.Find(id) returns at most one heading row.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_heading }, true));
            }
        }

        public partial class specification_headingsRow : DataRow
        {
            private specification_headingsDataTable tablespecification_headings;

            internal specification_headingsRow(DataRowBuilder rb) : base(rb)
            {
                this.tablespecification_headings = ((specification_headingsDataTable)(this.Table));
            }

            public int order
            {
                // Throws InvalidCastException on a DBNull order; the setter stores any int, with
                // no range or uniqueness check.
                get { return ((int)(this[this.tablespecification_headings.orderColumn])); }
                set { this[this.tablespecification_headings.orderColumn] = value; }
            }
        }

        public partial class types_of_dwgobjectsDataTable : TypedTableBase<types_of_dwgobjectsRow>
        {
            /// <summary>
            /// Field for the string key id_type; of this table's columns only is_pole gets an
            /// accessor.
            /// </summary>
            private DataColumn columnid_type;
            private DataColumn columnis_pole;

            public types_of_dwgobjectsDataTable()
            {
                this.TableName = "types_of_dwgobjects";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// is_pole is the only typed accessor; group_name, order and id_heading of this table
            /// are read by name.
            /// </summary>
            public DataColumn is_poleColumn { get { return this.columnis_pole; } }

            protected override DataTable CreateInstance() { return new types_of_dwgobjectsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new types_of_dwgobjectsRow(builder); }
            protected override Type GetRowType() { return typeof(types_of_dwgobjectsRow); }

            private void InitClass()
            {
                this.columnid_type = new DataColumn("id_type", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid_type);
                base.Columns.Add(new DataColumn("group_name", typeof(string), null, MappingType.Element));
                this.columnis_pole = new DataColumn("is_pole", typeof(bool), null, MappingType.Element);
                base.Columns.Add(this.columnis_pole);
                base.Columns.Add(new DataColumn("order", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("id_heading", typeof(int), null, MappingType.Element));
                // id_type is the key, so Rows.Find with a type id returns one row or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_type }, true));
            }
        }

        public partial class types_of_dwgobjectsRow : DataRow
        {
            private types_of_dwgobjectsDataTable tabletypes_of_dwgobjects;

            internal types_of_dwgobjectsRow(DataRowBuilder rb) : base(rb)
            {
                this.tabletypes_of_dwgobjects = ((types_of_dwgobjectsDataTable)(this.Table));
            }

            public bool is_pole
            {
                // Throws InvalidCastException when is_pole is DBNull; a missing value is not read
                // as false.
                get { return ((bool)(this[this.tabletypes_of_dwgobjects.is_poleColumn])); }
                set { this[this.tabletypes_of_dwgobjects.is_poleColumn] = value; }
            }
        }

        public partial class elementsDataTable : TypedTableBase<elementsRow>
        {
            /// <summary>
            /// Fields for the key id_element and for id_group, the two columns that get accessors.
            /// </summary>
            private DataColumn columnid_element;
            private DataColumn columnid_group;

            public elementsDataTable()
            {
                this.TableName = "elements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn id_elementColumn { get { return this.columnid_element; } }
            public DataColumn id_groupColumn { get { return this.columnid_group; } }

            protected override DataTable CreateInstance() { return new elementsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new elementsRow(builder); }
            protected override Type GetRowType() { return typeof(elementsRow); }

            private void InitClass()
            {
                this.columnid_element = new DataColumn("id_element", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid_element);
                this.columnid_group = new DataColumn("id_group", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_group);
                // The remaining eight columns have no accessor and are read by name; weight is
                // double and price decimal, the same types as Part.Weight and Part.Price, so a
                // cell can be unboxed straight into them.
                base.Columns.Add(new DataColumn("id_default_heading", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("longName", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("code", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("originFactory", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("unit", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("weight", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("price", typeof(decimal), null, MappingType.Element));
                base.Columns.Add(new DataColumn("is_visible", typeof(bool), null, MappingType.Element));
                // id_element is the primary key: a second row with the same id throws under
                // EnforceConstraints, and Rows.Find(id) returns the row or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_element }, true));
            }
        }

        public partial class elementsRow : DataRow
        {
            private elementsDataTable tableelements;

            internal elementsRow(DataRowBuilder rb) : base(rb)
            {
                this.tableelements = ((elementsDataTable)(this.Table));
            }

            public string id_element
            {
                // The string cast throws InvalidCastException on DBNull rather than returning
                // null; as the key column, id_element cannot hold DBNull in a row that is in the
                // table.
                get { return ((string)(this[this.tableelements.id_elementColumn])); }
                set { this[this.tableelements.id_elementColumn] = value; }
            }

            public int id_group
            {
                // Throws on DBNull like the other int getters; the value is not checked against
                // groups_of_elements.
                get { return ((int)(this[this.tableelements.id_groupColumn])); }
                set { this[this.tableelements.id_groupColumn] = value; }
            }
        }

        public partial class standard_projectsDataTable : TypedTableBase<standard_projectsRow>
        {
            /// <summary>
            /// Key column of standard_projects, an int, kept in a field only to build the
            /// constraint.
            /// </summary>
            private DataColumn columnid;

            public standard_projectsDataTable()
            {
                this.TableName = "standard_projects";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new standard_projectsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new standard_projectsRow(builder); }
            protected override Type GetRowType() { return typeof(standard_projectsRow); }

            private void InitClass()
            {
                this.columnid = new DataColumn("id", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                // parent_id, number, name, image_index and is_visible have no constraint and no
                // accessor, so every read of them goes by column name.
                base.Columns.Add(new DataColumn("parent_id", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("number", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("name", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("image_index", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("is_visible", typeof(bool), null, MappingType.Element));
                // The key is id alone; number and name may repeat across rows.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class standard_projectsRow : DataRow
        {
            /// <summary>
            /// No typed accessors; values are read with the base indexer or with
            /// row.Field&lt;int?&gt;("parent_id"), which, unlike an unboxing cast, gives null for
            /// DBNull.
            /// </summary>
            internal standard_projectsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class dwgobjectsDataTable : TypedTableBase<dwgobjectsRow>
        {
            /// <summary>
            /// Key column of dwgobjects, a string id.
            /// </summary>
            private DataColumn columnid;

            public dwgobjectsDataTable()
            {
                this.TableName = "dwgobjects";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new dwgobjectsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new dwgobjectsRow(builder); }
            protected override Type GetRowType() { return typeof(dwgobjectsRow); }

            private void InitClass()
            {
                this.columnid = new DataColumn("id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                // id_type is string and id_standard_project int, the key types of
                // types_of_dwgobjects and standard_projects, so a value read here can be passed
                // straight to Rows.Find on those tables.
                base.Columns.Add(new DataColumn("id_type", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("id_blockname", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("id_standard_project", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("fullName", typeof(string), null, MappingType.Element));
                // id is the key, so each drawing object has exactly one row here.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class dwgobjectsRow : DataRow
        {
            internal dwgobjectsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class dwgobjects_elementsDataTable : TypedTableBase<dwgobjects_elementsRow>
        {
            /// <summary>
            /// dwgobjects_elements has no key and keeps no column in a field, so its constructor
            /// only names the table and adds the columns.
            /// </summary>
            public dwgobjects_elementsDataTable()
            {
                this.TableName = "dwgobjects_elements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new dwgobjects_elementsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new dwgobjects_elementsRow(builder); }
            protected override Type GetRowType() { return typeof(dwgobjects_elementsRow); }

            private void InitClass()
            {
                // Neither id_dwgobject nor id_element is unique here, and the same pair may appear
                // twice. With no primary key, Rows.Find throws MissingPrimaryKeyException, so
                // lookups go through Select or LINQ over the rows.
                base.Columns.Add(new DataColumn("id_dwgobject", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("id_element", typeof(string), null, MappingType.Element));
                // count is double, so fractional quantities are kept as stored.
                base.Columns.Add(new DataColumn("count", typeof(double), null, MappingType.Element));
            }
        }

        public partial class dwgobjects_elementsRow : DataRow
        {
            internal dwgobjects_elementsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class dwgobjects_linksDataTable : TypedTableBase<dwgobjects_linksRow>
        {
            /// <summary>
            /// Like dwgobjects_elements, this table has no key, so any number of link rows per
            /// object are kept and none is rejected as a duplicate.
            /// </summary>
            public dwgobjects_linksDataTable()
            {
                this.TableName = "dwgobjects_links";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new dwgobjects_linksDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new dwgobjects_linksRow(builder); }
            protected override Type GetRowType() { return typeof(dwgobjects_linksRow); }

            private void InitClass()
            {
                base.Columns.Add(new DataColumn("id_dwgobject", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("link_url", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("link_text", typeof(string), null, MappingType.Element));
            }
        }

        public partial class dwgobjects_linksRow : DataRow
        {
            internal dwgobjects_linksRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class conductorsDataTable : TypedTableBase<conductorsRow>
        {
            /// <summary>
            /// Key column of conductors, with the same name and string type as elements.id_element.
            /// </summary>
            private DataColumn columnid_element;

            public conductorsDataTable()
            {
                this.TableName = "conductors";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new conductorsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new conductorsRow(builder); }
            protected override Type GetRowType() { return typeof(conductorsRow); }

            private void InitClass()
            {
                this.columnid_element = new DataColumn("id_element", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid_element);
                base.Columns.Add(new DataColumn("id_type", typeof(string), null, MappingType.Element));
                // multiplier is int and the eleven columns after it are double; unboxing must use
                // exactly that type, so (int)row["diameter"] throws InvalidCastException where
                // (double)row["diameter"] works.
                base.Columns.Add(new DataColumn("multiplier", typeof(int), null, MappingType.Element));
                base.Columns.Add(new DataColumn("diameter", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("cross_section", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("elastic_module", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("alpha", typeof(double), null, MappingType.Element));
                // Lookup by name in a DataColumnCollection falls back to a case-insensitive match,
                // so row["tmax"] finds Tmax as long as no other column differs from it only in
                // case.
                base.Columns.Add(new DataColumn("Tmax", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("Tmax_annual", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("Tmax_annual_vib", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("Tmax_annual_vibB", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("clearance_pop", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("clearance_unpop", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("MBL", typeof(double), null, MappingType.Element));
                // id_element is the key: at most one conductor row per element.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_element }, true));
            }
        }

        public partial class conductorsRow : DataRow
        {
            internal conductorsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class unitsDataTable : TypedTableBase<unitsRow>
        {
            /// <summary>
            /// units has one column, which is also its key, so the table holds only distinct unit
            /// strings.
            /// </summary>
            private DataColumn columnunit;

            public unitsDataTable()
            {
                this.TableName = "units";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new unitsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new unitsRow(builder); }
            protected override Type GetRowType() { return typeof(unitsRow); }

            private void InitClass()
            {
                this.columnunit = new DataColumn("unit", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnunit);
                // Adding a unit already present throws ConstraintException; Rows.Contains(unit)
                // checks by the key without throwing.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnunit }, true));
            }
        }

        public partial class unitsRow : DataRow
        {
            internal unitsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class suppliersDataTable : TypedTableBase<suppliersRow>
        {
            /// <summary>
            /// Field for supplier_id only; the name column after it is reached by its column name.
            /// </summary>
            private DataColumn columnsupplier_id;

            public suppliersDataTable()
            {
                this.TableName = "suppliers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new suppliersDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new suppliersRow(builder); }
            protected override Type GetRowType() { return typeof(suppliersRow); }

            private void InitClass()
            {
                this.columnsupplier_id = new DataColumn("supplier_id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnsupplier_id);
                // Supplier names of the location RU (FactoryDB reads the column named after the location).
                base.Columns.Add(new DataColumn("RU", typeof(string), null, MappingType.Element));
                // supplier_id is the string key, so Rows.Find(supplier_id) returns one supplier
                // row or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnsupplier_id }, true));
            }
        }

        public partial class suppliersRow : DataRow
        {
            internal suppliersRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class types_of_trenchesDataTable : TypedTableBase<types_of_trenchesRow>
        {
            /// <summary>
            /// All three columns of types_of_trenches are kept in fields and exposed through
            /// accessors.
            /// </summary>
            private DataColumn columnid;
            private DataColumn columnwidth;
            private DataColumn columndepth;

            public types_of_trenchesDataTable()
            {
                this.TableName = "types_of_trenches";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn widthColumn { get { return this.columnwidth; } }
            public DataColumn depthColumn { get { return this.columndepth; } }

            protected override DataTable CreateInstance() { return new types_of_trenchesDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new types_of_trenchesRow(builder); }
            protected override Type GetRowType() { return typeof(types_of_trenchesRow); }

            private void InitClass()
            {
                // id is a string key; width and depth are double and carry no constraint.
                this.columnid = new DataColumn("id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                this.columnwidth = new DataColumn("width", typeof(double), null, MappingType.Element);
                base.Columns.Add(this.columnwidth);
                this.columndepth = new DataColumn("depth", typeof(double), null, MappingType.Element);
                base.Columns.Add(this.columndepth);
                // The key on id makes Rows.Find(id) return one trench type or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class types_of_trenchesRow : DataRow
        {
            private types_of_trenchesDataTable tabletypes_of_trenches;

            internal types_of_trenchesRow(DataRowBuilder rb) : base(rb)
            {
                this.tabletypes_of_trenches = ((types_of_trenchesDataTable)(this.Table));
            }

            public string id
            {
                // Throws InvalidCastException on DBNull, though id, as the key, cannot be DBNull
                // in a row that is in the table.
                get { return ((string)(this[this.tabletypes_of_trenches.idColumn])); }
                set { this[this.tabletypes_of_trenches.idColumn] = value; }
            }

            public double width
            {
                // Nothing forbids DBNull in width or depth, and these getters then throw
                // InvalidCastException; check IsNull(widthColumn) or IsNull(depthColumn) for rows
                // whose values may be missing.
                get { return ((double)(this[this.tabletypes_of_trenches.widthColumn])); }
                set { this[this.tabletypes_of_trenches.widthColumn] = value; }
            }

            public double depth
            {
                get { return ((double)(this[this.tabletypes_of_trenches.depthColumn])); }
                set { this[this.tabletypes_of_trenches.depthColumn] = value; }
            }
        }

        public partial class trenchesDataTable : TypedTableBase<trenchesRow>
        {
            /// <summary>
            /// Only id gets a field and an accessor; trenchType and tiltAngle are read by name.
            /// </summary>
            private DataColumn columnid;

            public trenchesDataTable()
            {
                this.TableName = "trenches";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn idColumn { get { return this.columnid; } }

            protected override DataTable CreateInstance() { return new trenchesDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new trenchesRow(builder); }
            protected override Type GetRowType() { return typeof(trenchesRow); }

            private void InitClass()
            {
                this.columnid = new DataColumn("id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                // trenchType is a string, the same type as types_of_trenches.id, and tiltAngle an
                // int, so a read must unbox it as int.
                base.Columns.Add(new DataColumn("trenchType", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("tiltAngle", typeof(int), null, MappingType.Element));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class trenchesRow : DataRow
        {
            private trenchesDataTable tabletrenches;

            internal trenchesRow(DataRowBuilder rb) : base(rb)
            {
                this.tabletrenches = ((trenchesDataTable)(this.Table));
            }

            public string id
            {
                // id is the key column, so this getter does not meet DBNull for rows in the table.
                get { return ((string)(this[this.tabletrenches.idColumn])); }
                set { this[this.tabletrenches.idColumn] = value; }
            }
        }

        public partial class trenches_elementsDataTable : TypedTableBase<trenches_elementsRow>
        {
            /// <summary>
            /// trenches_elements has no key, so its constructor only names the table and adds the
            /// columns.
            /// </summary>
            public trenches_elementsDataTable()
            {
                this.TableName = "trenches_elements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new trenches_elementsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new trenches_elementsRow(builder); }
            protected override Type GetRowType() { return typeof(trenches_elementsRow); }

            private void InitClass()
            {
                // No column here is unique, so one trench may list the same element in several
                // rows and every row is kept; quantity is double, comment a string.
                base.Columns.Add(new DataColumn("id_trench", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("id_element", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("quantity", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("comment", typeof(string), null, MappingType.Element));
            }
        }

        public partial class trenches_elementsRow : DataRow
        {
            internal trenches_elementsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class locationsDataTable : TypedTableBase<locationsRow>
        {
            /// <summary>
            /// The key id holds the location code that Preferences.Location names.
            /// </summary>
            private DataColumn columnid;

            public locationsDataTable()
            {
                this.TableName = "locations";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new locationsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new locationsRow(builder); }
            protected override Type GetRowType() { return typeof(locationsRow); }

            private void InitClass()
            {
                this.columnid = new DataColumn("id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                base.Columns.Add(new DataColumn("name", typeof(string), null, MappingType.Element));
                // language and myorder are read by name; myorder is int, so a DataView sort on it
                // is numeric, not textual.
                base.Columns.Add(new DataColumn("language", typeof(string), null, MappingType.Element));
                base.Columns.Add(new DataColumn("myorder", typeof(int), null, MappingType.Element));
                // id is the key, so each location code appears once.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class locationsRow : DataRow
        {
            internal locationsRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class intemediate_polesDataTable : TypedTableBase<intemediate_polesRow>
        {
            /// <summary>
            /// Both columns of the composite key are kept in fields; the table exposes no typed
            /// accessors.
            /// </summary>
            private DataColumn columnid;
            private DataColumn columndepth;

            public intemediate_polesDataTable()
            {
                this.TableName = "intemediate_poles";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            protected override DataTable CreateInstance() { return new intemediate_polesDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new intemediate_polesRow(builder); }
            protected override Type GetRowType() { return typeof(intemediate_polesRow); }

            private void InitClass()
            {
                this.columnid = new DataColumn("id", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid);
                this.columndepth = new DataColumn("depth", typeof(double), null, MappingType.Element);
                base.Columns.Add(this.columndepth);
                // The seven columns from moment to aerodynamic_coeff are all double and reached
                // only by name.
                base.Columns.Add(new DataColumn("moment", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("length", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("area", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("aboveground_weight", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("flexure", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("beta", typeof(double), null, MappingType.Element));
                base.Columns.Add(new DataColumn("aerodynamic_coeff", typeof(double), null, MappingType.Element));
                // Composite primary key: one row per (id, depth) pair, so the same id may repeat
                // with different depths. Rows.Find takes both values in key order, Find(new
                // object[] { id, depth }), and a double depth must equal the stored value exactly
                // to match.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid, this.columndepth }, true));
            }
        }

        public partial class intemediate_polesRow : DataRow
        {
            internal intemediate_polesRow(DataRowBuilder rb) : base(rb) { }
        }

        public partial class pricelistsDataTable : TypedTableBase<pricelistsRow>
        {
            /// <summary>
            /// Four of the six columns are kept in fields and exposed; is_visible and raiting are
            /// read by name.
            /// </summary>
            private DataColumn columnid_pricelist;
            private DataColumn columnname;
            private DataColumn columncurrency_format;
            private DataColumn columndate;

            public pricelistsDataTable()
            {
                this.TableName = "pricelists";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn id_pricelistColumn { get { return this.columnid_pricelist; } }
            public DataColumn nameColumn { get { return this.columnname; } }
            public DataColumn currency_formatColumn { get { return this.columncurrency_format; } }
            public DataColumn dateColumn { get { return this.columndate; } }

            protected override DataTable CreateInstance() { return new pricelistsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new pricelistsRow(builder); }
            protected override Type GetRowType() { return typeof(pricelistsRow); }

            private void InitClass()
            {
                // id_pricelist is int, the same type as parts_pricelists.id_pricelist, so a value
                // read from either table finds rows in the other without conversion.
                this.columnid_pricelist = new DataColumn("id_pricelist", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_pricelist);
                this.columnname = new DataColumn("name", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnname);
                this.columncurrency_format = new DataColumn("currency_format", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columncurrency_format);
                this.columndate = new DataColumn("date", typeof(DateTime), null, MappingType.Element);
                base.Columns.Add(this.columndate);
                base.Columns.Add(new DataColumn("is_visible", typeof(bool), null, MappingType.Element));
                // The column keeps its SQL spelling raiting; row["rating"] throws
                // ArgumentException because no such column exists.
                base.Columns.Add(new DataColumn("raiting", typeof(int), null, MappingType.Element));
                // id_pricelist is the key, so Rows.Find(id) returns one pricelist or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_pricelist }, true));
            }
        }

        public partial class pricelistsRow : DataRow
        {
            private pricelistsDataTable tablepricelists;

            /// <summary>
            /// Caches the typed table for the accessors, as the other typed rows do.
            /// </summary>
            internal pricelistsRow(DataRowBuilder rb) : base(rb)
            {
                this.tablepricelists = ((pricelistsDataTable)(this.Table));
            }

            public int id_pricelist
            {
                // id_pricelist, as the key, is never DBNull in a row in the table, so the unboxing
                // cast does not fail there.
                get { return ((int)(this[this.tablepricelists.id_pricelistColumn])); }
                set { this[this.tablepricelists.id_pricelistColumn] = value; }
            }

            public string name
            {
                // Unlike the other getters here, name checks IsNull first and returns null for
                // DBNull instead of throwing.
                get { return this.IsNull(this.tablepricelists.nameColumn) ? null : ((string)(this[this.tablepricelists.nameColumn])); }
                set { this[this.tablepricelists.nameColumn] = value; }
            }

            public string currency_format
            {
                // currency_format uses the same check, so an empty cell gives null, not an
                // exception.
                get { return this.IsNull(this.tablepricelists.currency_formatColumn) ? null : ((string)(this[this.tablepricelists.currency_formatColumn])); }
                set { this[this.tablepricelists.currency_formatColumn] = value; }
            }

            public DateTime date
            {
                // date has no such check, so a DBNull date throws InvalidCastException.
                get { return ((DateTime)(this[this.tablepricelists.dateColumn])); }
                set { this[this.tablepricelists.dateColumn] = value; }
            }
        }

        public partial class parts_pricelistsDataTable : TypedTableBase<parts_pricelistsRow>
        {
            /// <summary>
            /// All three columns are kept and exposed; id_part and id_pricelist together form the
            /// key.
            /// </summary>
            private DataColumn columnid_part;
            private DataColumn columnid_pricelist;
            private DataColumn columnprice;

            public parts_pricelistsDataTable()
            {
                this.TableName = "parts_pricelists";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn id_partColumn { get { return this.columnid_part; } }
            public DataColumn id_pricelistColumn { get { return this.columnid_pricelist; } }
            public DataColumn priceColumn { get { return this.columnprice; } }

            protected override DataTable CreateInstance() { return new parts_pricelistsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new parts_pricelistsRow(builder); }
            protected override Type GetRowType() { return typeof(parts_pricelistsRow); }

            private void InitClass()
            {
                // id_part is a string, the same type as elements.id_element.
                this.columnid_part = new DataColumn("id_part", typeof(string), null, MappingType.Element);
                base.Columns.Add(this.columnid_part);
                this.columnid_pricelist = new DataColumn("id_pricelist", typeof(int), null, MappingType.Element);
                base.Columns.Add(this.columnid_pricelist);
                // price is decimal, the same type as Part.Price, so a read value can be assigned
                // to it without conversion.
                this.columnprice = new DataColumn("price", typeof(decimal), null, MappingType.Element);
                base.Columns.Add(this.columnprice);
                // Composite primary key: a part has at most one price in each pricelist, and a
                // second row for the same pair throws. Find takes both values with the part id
                // first: Find(new object[] { idPart, idPricelist }).
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid_part, this.columnid_pricelist }, true));
            }
        }

        public partial class parts_pricelistsRow : DataRow
        {
            private parts_pricelistsDataTable tableparts_pricelists;

            internal parts_pricelistsRow(DataRowBuilder rb) : base(rb)
            {
                // Caches the typed table so the three accessors reach their columns directly.
                this.tableparts_pricelists = ((parts_pricelistsDataTable)(this.Table));
            }

            public string id_part
            {
                // As part of the key, id_part cannot be DBNull in a row in the table, so this cast
                // does not fail there.
                get { return ((string)(this[this.tableparts_pricelists.id_partColumn])); }
                set { this[this.tableparts_pricelists.id_partColumn] = value; }
            }

            public int id_pricelist
            {
                get { return ((int)(this[this.tableparts_pricelists.id_pricelistColumn])); }
                set { this[this.tableparts_pricelists.id_pricelistColumn] = value; }
            }

            public decimal price
            {
                // price is not in the key and may be DBNull, in which case this getter throws
                // InvalidCastException.
                get { return ((decimal)(this[this.tableparts_pricelists.priceColumn])); }
                set { this[this.tableparts_pricelists.priceColumn] = value; }
            }
        }
    }
}
