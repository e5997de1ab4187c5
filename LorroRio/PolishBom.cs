/*
 * Turns lines, their structures and their service lines into the DataTables of a bill of
 * materials. The constructor builds all six tables once from the two lists it is given, so later
 * edits to those lists do not reach the tables. Each part table has one row per heading and part.
 * It also has one numeric column per structure, service line or line with extra parts, named by
 * that handle. The headings and spans tables walk the lists in the same order with the same handle
 * names, so their columns line up with the part tables. Totals and weights are derived per row,
 * then rows are numbered by section and sorted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Application.Resources;

namespace LorroRio
{
    public class PolishBom
    {
        /// <summary>
        /// Lines whose structures become table columns; every builder walks this list in the same
        /// order, which keeps handle columns aligned across tables.
        /// </summary>
        private readonly LinkedList<LinePolishBom> lines;
        /// <summary>
        /// Service lines not tied to any structure; they come after all attached service lines in
        /// ServiceLinesTable and in its headings table.
        /// </summary>
        private readonly LinkedList<StructurePolishBom> unattachedServiceLines;

        /// <summary>
        /// Fixed column names; CreateEmptyTable adds these eleven in declaration order, and the row
        /// sum in CreatePartsTable depends on that count.
        /// </summary>
        const string numberColumnName       = "number";
        const string headingColumnName      = "heading";
        const string headingOrderColumnName = "headingOrder";
        const string partNameColumnName     = "partName";
        const string partDescriptionColumnName = "partDescription";
        const string unitColumnName         = "unit";
        const string totalColumnName        = "total";
        const string weightColumnName       = "weight";
        const string weightSumColumnName    = "weightSum";
        const string commentColumnName      = "comment";
        const string supplierColumnName     = "supplier";

        public DataTable SpansTable { get; } //Таблица пролетов (расстояние до следующей опоры) для BOMа опор.
        public DataTable PolesHeadingsTable { get; } //Таблица угла поворота, номера и имени опоры и имени линии для каждой опоры. Соединяется со спанс таблицей по хандл.
        public DataTable PolesTable { get; } //таблица деталей опор
        public DataTable ServiceLinesTable { get; } //Таблица деталей заземляющих проводников.
        public DataTable ServiceLinesHeadingsTable { get; } //таблица номеров и имен опор и заземлителей. Соединяется с ServiceLinesTable по handle.
        public DataTable ConductorsMarkingsTable { get; } //Таблица изображения токоведущих каит по пролетам. Возможное значения ячеек будут (["|----", "--|--", "----|", "=====", "-----"])



        public PolishBom(LinkedList<LinePolishBom> lines, LinkedList<StructurePolishBom> unattachedServiceLines)
        {
            this.lines = lines;
            this.unattachedServiceLines = unattachedServiceLines;

            // Each builder only reads the lists and the constants, so the order of these calls
            // does not change any table.
            SpansTable = CreateSpansTable();
            PolesHeadingsTable = CreatePolesHeadingsTable();
            PolesTable = CreatePartsTable(true);
            ServiceLinesTable = CreatePartsTable(false);
            ServiceLinesHeadingsTable = CreateServiceLinesHeadingsTable();
            ConductorsMarkingsTable = CreateConductorsMarkingsTable();
        }

        /// <summary>
        /// Builds PolesTable when forPoles is true and ServiceLinesTable otherwise. Quantities are
        /// first spread into per-handle columns, then summed into total. Only the poles table then
        /// adds each line's conductor straight into total, with no per-structure column.
        /// </summary>
        private DataTable CreatePartsTable(bool forPoles)
        {
            DataTable baseTable = CreateEmptyTable();
            if (forPoles)
            {
                foreach (LinePolishBom line in lines)
                {
                    foreach (StructurePolishBom structure in line.Structures)
                        AddColumnToTable(ref baseTable, structure.Handle, structure.Parts);
                }
            }
            else
            {
                foreach (LinePolishBom line in lines)
                {
                    foreach (StructurePolishBom structure in line.Structures)
                    {
                        foreach (StructurePolishBom serviceLine in structure.ServiceLines)
                            AddColumnToTable(ref baseTable, serviceLine.Handle, serviceLine.Parts);
                    }
                }
            }
            if(forPoles)
            {
                foreach (LinePolishBom line in lines)
                {
                    if(line.ExtraParts.Any())
                        AddColumnToTable(ref baseTable, line.Handle, line.ExtraParts);
                }
            }
            else
            {
                foreach (StructurePolishBom structure in unattachedServiceLines)
                {
                    AddColumnToTable(ref baseTable, structure.Handle, structure.Parts);
                }
            }

            foreach (DataRow row in baseTable.Rows)
            {
                double rowSum = 0;
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    // Starting at 11 skips the fixed columns from CreateEmptyTable, so only handle
                    // columns are summed; adding a fixed column means moving this start. An empty
                    // cell means the part is absent at that handle and adds nothing.
                    for (int i = 11; i < baseTable.Columns.Count; i++)
                    {
                        DataColumn column = baseTable.Columns[i];
                        if (!(row.ItemArray[column.Ordinal] is DBNull))
                            rowSum += row.Field<double>(column.ColumnName);
                    }
                    // Rounds to 7 places to drop floating-point noise, then rounds up to 3 places:
                    // 2.0001 gives 2.001, while 1.0000000001 gives 1.0 instead of 1.001.
                    row.SetField(totalColumnName, Math.Ceiling(Math.Round(rowSum, 7) * 1000) / 1000);
                }
            }

            // Conductors are added after the rounding above, so their quantity enters total
            // unrounded, and they are not filtered by UseInTheBOM. Lines whose conductors share
            // heading and part ID share one row, and their quantities add up.
            if (forPoles)
            {
                foreach (LinePolishBom line in lines)
                {
                    if (line.Conductor == null) continue;
                    Part part = line.Conductor;
                    if (baseTable.Rows.Contains(new object[] { part.TargetHeaderName, part.ID_element }))
                    {
                        // The conductor merges into a row some structure already created for the
                        // same part under the same heading; its comment goes on a new line after
                        // the earlier text.
                        DataRow row = baseTable.Rows.Find(new object[] { part.TargetHeaderName, part.ID_element });

                        double sum = (row.Field<double?>(totalColumnName) ?? 0) + part.Quantity;
                        row.SetField(totalColumnName, sum);
                        string comm = row.Field<string>(commentColumnName);
                        row.SetField(commentColumnName, comm + Environment.NewLine + part.Comment);
                    }
                    else
                    {
                        // A conductor not listed among structure parts gets a row of its own with
                        // every handle cell empty.
                        DataRow row = baseTable.NewRow();

                        row.SetField(headingColumnName, part.TargetHeaderName);
                        row.SetField(headingOrderColumnName, part.TargetHeaderOrder);
                        row.SetField(partNameColumnName, part.ID_element);
                        row.SetField(partDescriptionColumnName, part.LongName);
                        row.SetField(unitColumnName, part.Unit);
                        row.SetField(weightColumnName, part.Weight);
                        row.SetField(totalColumnName, part.Quantity);
                        row.SetField(commentColumnName, part.Comment);
                        row.SetField(supplierColumnName, part.Supplier);

                        baseTable.Rows.Add(row);
                    }
                }
            }
            foreach (DataRow row in baseTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    // Every row-creating path above writes weight and total, which these reads
                    // need, because Field<double> throws on an empty cell.
                    var weight = row.Field<double>(weightColumnName);
                    var count = row.Field<double>(totalColumnName);
                    double weightSum = weight * count;
                    // Same rounding as total; for example, weight 1.5 and total 3 give 4.5.
                    row.SetField(weightSumColumnName, Math.Ceiling(Math.Round(weightSum, 7) * 1000) / 1000);
                }
            }

            //Генерируем нумерацию позиций по разделам.
            var query = from row in baseTable.AsEnumerable().OrderBy(row => row.Field<string>(partNameColumnName)).OrderBy(row => row.Field<int>(headingOrderColumnName))
                        group row by row.Field<int>(headingOrderColumnName)
            into newGr
            select newGr;

            // The second OrderBy is a stable sort, so rows end up ordered by heading order and
            // then by part name, and grouping keeps that order. Sections are numbered by position,
            // not by the order value: heading orders 5 and 9 give 1.1, 1.2 and 2.1. Rows with
            // different heading names but the same order share one section.
            int headingIndex = 1;
            foreach (var newGr in query)
            {
                int rowIndex = 1;
                foreach (DataRow row in newGr)
                {
                    row.SetField(numberColumnName, $"{headingIndex}.{rowIndex}");
                    rowIndex++;
                }
                headingIndex++;
            }
            // Heading order served only for numbering and is dropped from the output.
            baseTable.Columns.Remove(headingOrderColumnName);

            // Name and description merge into one display column, so A12 and bolt become "A12
            // bolt"; a missing description leaves a trailing space.
            foreach (DataRow row in baseTable.Rows)
            {
                var name = row.Field<string>(partNameColumnName);
                var desc = row.Field<string>(partDescriptionColumnName);
                row.SetField(partNameColumnName, $"{name} {desc}");
            }
            baseTable.Columns.Remove(partDescriptionColumnName);

            baseTable.AcceptChanges();

            DataTable resultTable;
            // CopyToDataTable throws on an empty sequence, so an empty table is returned as it is.
            if (baseTable.Rows.Count>0)
            {
                // Rows are sorted by their position number into a new table.
                resultTable = baseTable.AsEnumerable().OrderBy(n => n.Field<string>(numberColumnName), new NaturalComparator()).CopyToDataTable();
            }
            else
            {
                resultTable = baseTable;
            }

            // Heading and weight-sum columns get empty captions. partName and the handle columns
            // keep their column names as captions, since a caption defaults to the column name.
            resultTable.Columns[numberColumnName].Caption = Res_Strings.sp_position;
            resultTable.Columns[headingColumnName].Caption = string.Empty;
            resultTable.Columns[unitColumnName].Caption = Res_Strings.sp_unit;
            resultTable.Columns[totalColumnName].Caption = Res_Strings.upsp_sum;
            resultTable.Columns[weightColumnName].Caption = Res_Strings.sp_weight;
            resultTable.Columns[weightSumColumnName].Caption = string.Empty;
            resultTable.Columns[commentColumnName].Caption = Res_Strings.sp_note;
            resultTable.Columns[supplierColumnName].Caption = Res_Strings.sp_manufacturer;
            resultTable.AcceptChanges();

            return resultTable;
        }

        /// <summary>
        /// Adds one double column named by the handle and writes each BOM part's quantity into it.
        /// A row is created the first time a heading and part ID pair is seen. A duplicate handle,
        /// or one equal to a fixed column name, makes Columns.Add throw. Two parts with the same
        /// key at one handle add up: 2 and 3 give 5. total is not set here; CreatePartsTable sums
        /// it afterwards.
        /// </summary>
        private void AddColumnToTable(ref DataTable myTable, string columnName, ObservableCollection<Part> parts)
        {
            DataColumn tableColumn = new DataColumn(columnName, Type.GetType("System.Double"));
            myTable.Columns.Add(tableColumn);

            foreach (Part part in parts)
            {
                // Parts excluded from the BOM leave neither a row nor a quantity.
                if (!part.UseInTheBOM)
                    continue;

                if (myTable.Rows.Contains(new object[] { part.TargetHeaderName, part.ID_element }))
                {
                    DataRow row = myTable.Rows.Find(new object[] { part.TargetHeaderName, part.ID_element });

                    double sum = (row.Field<double?>(tableColumn.ColumnName) ?? 0) + part.Quantity;
                    row.SetField(tableColumn.ColumnName, sum);
                }
                else
                {
                    DataRow row = myTable.NewRow();

                    row.SetField(headingColumnName, part.TargetHeaderName);
                    row.SetField(headingOrderColumnName, part.TargetHeaderOrder);
                    row.SetField(partNameColumnName, part.ID_element);
                    row.SetField(partDescriptionColumnName, part.LongName);
                    row.SetField(unitColumnName, part.Unit);
                    row.SetField(weightColumnName, part.Weight);
                    row.SetField(supplierColumnName, part.Supplier);
                    row.SetField(tableColumn.ColumnName, part.Quantity);

                    myTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Rows are keyed by heading name and part ID together, so the same part under two headings
        /// gets two rows; Rows.Contains and Find in the builders rely on this key.
        /// </summary>
        private DataTable CreateEmptyTable()
        {
            DataTable myTable = new DataTable();
            DataColumn number = new DataColumn(numberColumnName, Type.GetType("System.String"));
            DataColumn targetHeaderName = new DataColumn(headingColumnName, Type.GetType("System.String"));
            DataColumn targetHeaderOrder = new DataColumn(headingOrderColumnName, Type.GetType("System.Int32"));
            DataColumn partName = new DataColumn(partNameColumnName, Type.GetType("System.String"));
            DataColumn description = new DataColumn(partDescriptionColumnName, Type.GetType("System.String"));
            DataColumn unit = new DataColumn(unitColumnName, Type.GetType("System.String"));
            DataColumn quantity = new DataColumn(totalColumnName, Type.GetType("System.Double"));
            DataColumn weight = new DataColumn(weightColumnName, Type.GetType("System.Double"));
            DataColumn weightSum = new DataColumn(weightSumColumnName, Type.GetType("System.Double"));
            DataColumn comment = new DataColumn(commentColumnName, Type.GetType("System.String"));
            DataColumn supplier = new DataColumn(supplierColumnName, Type.GetType("System.String"));

            myTable.Columns.Add(number);
            myTable.Columns.Add(targetHeaderName);
            myTable.Columns.Add(targetHeaderOrder);
            myTable.Columns.Add(partName);
            myTable.Columns.Add(description);
            myTable.Columns.Add(unit);
            myTable.Columns.Add(quantity);
            myTable.Columns.Add(weight);
            myTable.Columns.Add(weightSum);
            myTable.Columns.Add(comment);
            myTable.Columns.Add(supplier);

            myTable.PrimaryKey = new[] { myTable.Columns[targetHeaderName.ColumnName], myTable.Columns[partName.ColumnName] };
            return myTable;
        }

        /// <summary>
        /// Four fixed rows hold angle, number, name and line name for each structure column. After
        /// those comes one column per line with extra parts, filled only in the name row. This is
        /// the same filter the poles part table uses, so both column sets match.
        /// </summary>
        private DataTable CreatePolesHeadingsTable()
        {
            DataTable myTable = new DataTable("HeadingsTable");

            myTable.Rows.Add();
            myTable.Rows.Add();
            myTable.Rows.Add();
            myTable.Rows.Add();

            DataRow angleRow = myTable.Rows[0];
            DataRow numberRow = myTable.Rows[1];
            DataRow nameRow = myTable.Rows[2];
            DataRow lineRow = myTable.Rows[3];

            foreach (LinePolishBom line in lines)
            {
                foreach (StructurePolishBom structure in line.Structures)
                {
                    DataColumn handleColumn = new DataColumn(structure.Handle, Type.GetType("System.String"));
                    myTable.Columns.Add(handleColumn);

                    // Angles below 0.1 leave the cell empty. Others are rounded to a whole number
                    // with the default to-even midpoint rule, so 12.5 shows 12 and 13.5 shows 14.
                    if (structure.RotationAngle >= 0.1)
                        angleRow.SetField(handleColumn, Math.Round(structure.RotationAngle));

                    numberRow.SetField(handleColumn, structure.Number);
                    nameRow.SetField(handleColumn, structure.Name);
                    lineRow.SetField(handleColumn, line.Name);
                }
            }
            foreach (LinePolishBom line in lines)
            {
                if (line.ExtraParts.Any())
                {
                    DataColumn lineHandleColumn = new DataColumn(line.Handle, Type.GetType("System.String"));
                    myTable.Columns.Add(lineHandleColumn);

                    nameRow.SetField(lineHandleColumn, string.Format(Res_Strings.sp_ExtraParts, line.Name));
                }
            }
            return myTable;
        }

        /// <summary>
        /// Rows hold pole number, pole name, service line number and service line name. Unattached
        /// service lines come last and leave both pole rows empty.
        /// </summary>
        private DataTable CreateServiceLinesHeadingsTable()
        {
            DataTable myTable = new DataTable("HeadingsTable");

            myTable.Rows.Add();
            myTable.Rows.Add();
            myTable.Rows.Add();
            myTable.Rows.Add();

            DataRow poleNumberRow = myTable.Rows[0];
            DataRow poleNameRow = myTable.Rows[1];
            DataRow serviceLineNumberRow = myTable.Rows[2];
            DataRow serviceLineNameRow = myTable.Rows[3];

            foreach (LinePolishBom line in lines)
            {
                foreach (StructurePolishBom structure in line.Structures)
                {
                    foreach (StructurePolishBom serviceLine in structure.ServiceLines)
                    {
                        DataColumn handleColumn = new DataColumn(serviceLine.Handle, Type.GetType("System.String"));
                        myTable.Columns.Add(handleColumn);

                        poleNumberRow.SetField(handleColumn, structure.Number);
                        poleNameRow.SetField(handleColumn, structure.Name);
                        serviceLineNumberRow.SetField(handleColumn, serviceLine.Number);
                        serviceLineNameRow.SetField(handleColumn, serviceLine.Name);
                    }
                }
            }
            foreach (StructurePolishBom serviceLine in unattachedServiceLines)
            {
                DataColumn handleColumn = new DataColumn(serviceLine.Handle, Type.GetType("System.String"));
                myTable.Columns.Add(handleColumn);

                serviceLineNumberRow.SetField(handleColumn, serviceLine.Number);
                serviceLineNameRow.SetField(handleColumn, serviceLine.Name);
            }
            return myTable;
        }

        /// <summary>
        /// Two rows are created but only the first is filled. Each structure column holds the
        /// distance to the next pole rounded to one decimal, so 35.46 gives 35.5; a distance of
        /// exactly zero stays empty.
        /// </summary>
        private DataTable CreateSpansTable()
        {
            DataTable myTable = new DataTable("SpansTable");
            myTable.Rows.Add();
            myTable.Rows.Add();

            foreach (LinePolishBom line in lines)
            {
                foreach (StructurePolishBom structure in line.Structures)
                {
                    DataColumn handleColumn = new DataColumn(structure.Handle, Type.GetType("System.Double"));
                    myTable.Columns.Add(handleColumn);
                    if (structure.NextPoleDistance != 0)
                        myTable.Rows[0].SetField(handleColumn, Math.Round(structure.NextPoleDistance, 1));
                }
            }
            return myTable;
        }

        /// <summary>
        /// Keeps one row per conductor part ID, so lines with the same conductor share a row and
        /// each writes its own structure columns. Cells for other lines' structures stay empty. A
        /// line with a conductor but no structures still adds its row.
        /// </summary>
        private DataTable CreateConductorsMarkingsTable()
        {
            DataTable myTable = new DataTable("ConductorsMarkings");
            DataColumn nameCol = new DataColumn("name", Type.GetType("System.String"));
            myTable.Columns.Add(nameCol);
            myTable.PrimaryKey = new[] { nameCol };

            foreach (LinePolishBom line in lines)
            {
                if (line.Conductor == null) continue;

                DataRow row;
                if (myTable.Rows.Contains(line.Conductor.ID_element))
                {
                    row = myTable.Rows.Find(line.Conductor.ID_element);
                }
                else
                {
                    row = myTable.Rows.Add(line.Conductor.ID_element);
                }

                if (!line.Structures.Any()) continue;

                LinkedListNode<StructurePolishBom> structureNode = line.Structures.First;
                bool startHasNoParts = !line.Structures.First.Value.Parts.Any();
                bool endHasNoParts = !line.Structures.Last.Value.Parts.Any();
                // The first matching rule picks the symbol: first structure, the one after a first
                // with no parts, the one before a last with no parts, the last, then any angle
                // above 30. With A, B, C, D, where A has no parts and C turns 45: A |----, B
                // --|--, C --|--, D ----|. With only A and D, and A without parts, D gets --|--
                // instead of ----|. A single structure gets |----.
                while (structureNode != null)
                {
                    string sym;
                    if (structureNode == line.Structures.First)
                    {
                        sym = "|----";
                    }
                    else if (structureNode.Previous == line.Structures.First && startHasNoParts)
                    {
                        sym = "--|--";
                    }
                    else if (structureNode.Next == line.Structures.Last && endHasNoParts)
                    {
                        sym = "--|--";
                    }
                    else if (structureNode == line.Structures.Last)
                    {
                        sym = "----|";
                    }
                    else if (structureNode.Value.RotationAngle > 30)
                    {
                        sym = "--|--";
                    }
                    else
                    {
                        sym = "-----";
                    }
                    string handle = structureNode.Value.Handle;
                    DataColumn newColumn = new DataColumn(handle, Type.GetType("System.String"));
                    myTable.Columns.Add(newColumn);
                    row.SetField(handle, sym);

                    structureNode = structureNode.Next;
                }
            }
            DataTable resultTable;
            // Same empty-table guard as in CreatePartsTable, then rows are ordered by conductor
            // name.
            if (myTable.Rows.Count > 0)
            {
                resultTable = myTable.AsEnumerable().OrderBy(n => n.Field<string>(nameCol), new NaturalComparator()).CopyToDataTable();
            }
            else
            {
                resultTable = myTable;
            }

            return resultTable;
        }

    }
}
