/*
 * Writes bill-of-materials data to .xlsx files by three independent routes. SpecificationToXLSX
 * lays out sections and their parts with ClosedXML. It uses the worksheet's active cell as a
 * moving cursor: FillBom/FillBomRow advance it first, then FillPricelists/FillPricelistRow advance
 * it again in the same section order, so each price lands on the row of its part.
 * ExportUPoleBOMToExcel builds the package directly with the OpenXML SDK from a DataTable, styling
 * cells through indexes into the stylesheet that GenerateStylesheet builds. ExportBomForPoland
 * places the pole table, span labels, conductor markings and an optional service-line table at
 * computed row and column offsets. In that layout each data column after the first nine spans two
 * merged sheet columns, and the result is then merged, styled and bordered.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Res = QuaraVel.Application.Resources;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Ap = DocumentFormat.OpenXml.ExtendedProperties;
using Vt = DocumentFormat.OpenXml.VariantTypes;
using System.Data;
using System.IO;
using QuaraVel.Core.Entities;
using System.Windows;


namespace LorroRio
{
    /// <summary>
    /// Экспорт BOM по разделам в Excel
    /// </summary>
    public static class ExportToExcel
    {
        /// <summary>
        /// Static and settable by any caller; the Obsolete attribute makes the compiler warn at
        /// each use.
        /// </summary>
        [Obsolete("IoC")]
        public static string ResourcesFolder { get; set; }

        /// <summary>
        /// Спецификация верхнего уровня
        /// </summary>
        /// <param name="bom"></param>
        public static void SpecificationToXLSX(string filename, BillOfMaterials bom, bool includePriceLists = false)
        {
            // One worksheet holds both blocks: the BOM in columns B to J and, when requested, the
            // price block in columns L to O on the same rows.
            XLWorkbook wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(Res.Res_Strings.BOM);

            // FillBom must run first. It leaves data rows at fixed positions that FillPricelists
            // reproduces by repeating the same cursor steps, and the totals row FillPricelists
            // adds is placed below the last used row of the sheet.
            FillBom(bom, ws);

            if (includePriceLists)
            {
                FillPricelists(bom, ws);
            }

            // The workbook is written only here, after all filling and formatting is done.
            wb.SaveAs(filename);
        }

        private static void FillBom(BillOfMaterials bom, IXLWorksheet worksheet)
        {
            // The active cell is the write cursor for the whole BOM; the caption row goes in row 2
            // starting at column B.
            worksheet.Cell("B2").SetActive();
            // InsertData with a single inner array writes the nine captions across one row, B2
            // through J2.
            worksheet.ActiveCell.InsertData(new[]{new[] {Res.Res_Strings.sp_position, Res.Res_Strings.sp_name, Res.Res_Strings.sp_type,
                Res.Res_Strings.sp_code, Res.Res_Strings.sp_manufacturer, Res.Res_Strings.sp_unit,
                Res.Res_Strings.sp_quantity, Res.Res_Strings.sp_weight, Res.Res_Strings.sp_note}});
            // The cursor is now at B3. FillBomRow steps down once before each section, so row 3
            // stays empty and the first section heading lands in row 4.
            worksheet.ActiveCell.CellBelow().SetActive();
            // Only two levels are written: top sections, then the direct subsections of each, both
            // ordered by Order. Headers nested inside a subsection are not visited.
            foreach (var header in bom.Headers.OrderBy(n => n.Order))
            {
                FillBomRow(worksheet, header, 1);
                foreach (var subHeader in header.Headers.OrderBy(n => n.Order))
                {
                    FillBomRow(worksheet, subHeader, 2);
                }
            }
            //Формат таблицы и ячеек
            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            // The bordered area runs from B2 to the cell below the last used cell, so the table
            // ends with an empty bordered row.
            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            // Each pass outlines a two-column strip from row 2 to one row below the data. Pairing
            // columns 2–9 with their right neighbour puts a medium line on every column boundary
            // from B to J; e.g. i = 2 covers B:C and i = 9 covers I:J.
            for (int i = 2; i < 10; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            }
            // The caption row B2:J2 gets its own medium outline, separating the captions from the
            // data.
            worksheet.Range(2, 2, 2, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            // This style range reaches column 11 (K), one past the last caption column, and stops
            // at the last used row rather than at the extra bordered row.
            var cellRangeEntireLeft = worksheet.Range(2, 2, worksheet.LastRowUsed().RowNumber(), 11);
            cellRangeEntireLeft.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            cellRangeEntireLeft.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            cellRangeEntireLeft.Style.Alignment.WrapText = true;
            cellRangeEntireLeft.Style.Font.FontSize = 12;
            cellRangeEntireLeft.Style.Font.FontName = "Times New Roman";
            //Высота и ширина ячеек
            worksheet.Row(2).Height = 70.7;
            // Columns A and K are narrow margins around the table; the widths for B to J follow
            // the nine captions in order.
            worksheet.Column(1).Width = 1.86;
            worksheet.Column(2).Width = 10;
            worksheet.Column(3).Width = 69.43;
            worksheet.Column(4).Width = 31.57;
            worksheet.Column(5).Width = 18.14;
            worksheet.Column(6).Width = 23.57;
            worksheet.Column(7).Width = 10;
            worksheet.Column(8).Width = 10;
            worksheet.Column(9).Width = 12.715;
            worksheet.Column(10).Width = 20.86;
            worksheet.Column(11).Width = 1.86;

            //Выравнивание наименований
            worksheet.Range(3, 3, worksheet.LastRowUsed().RowNumber(), 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
        }

        private static void FillPricelists(BillOfMaterials bom, IXLWorksheet worksheet)
        {
            // The price block starts at L2, one column right of the BOM's last caption column J;
            // its four captions fill L2:O2.
            worksheet.Cell("L2").SetActive();
            worksheet.ActiveCell.InsertData(
                new[] { new[] { Res.Res_Strings.sp_price, Res.Res_Strings.sp_cost, Res.Res_Strings.sp_relevanceDate, Res.Res_Strings.sp_pricelistName } });
            // The cursor is at L3. FillPricelistRow then steps down twice per section to stay
            // level with the rows FillBomRow wrote.
            worksheet.ActiveCell.CellBelow().SetActive();

            //Используемый формат числа ячеек цены и стоимости
            string currencyFormat = string.Empty;

            // Sections are walked in exactly the order FillBom used. Any difference in ordering or
            // nesting would shift every later price onto the wrong part row.
            foreach (var header in bom.Headers.OrderBy(n => n.Order))
            {
                string cf = FillPricelistRow(worksheet, header);
                // The total cell takes the first non-blank format returned. FillPricelistRow
                // returns the last non-blank format within its section, so with sections in
                // formats X then Y the total uses X.
                if (string.IsNullOrWhiteSpace(currencyFormat)) currencyFormat = cf;

                foreach (var subHeader in header.Headers.OrderBy(n => n.Order))
                {
                    cf = FillPricelistRow(worksheet, subHeader);
                    // Subsections are checked the same way, so a subsection's format counts only
                    // if no earlier section supplied one.
                    if (string.IsNullOrWhiteSpace(currencyFormat)) currencyFormat = cf;
                }
            }
            //Формат таблицы и ячеек
            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            // As in FillBom, the outlined area runs from L2 to one row below the last used cell of
            // the sheet.
            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            // Pairing columns 12 to 14 with their neighbours puts a medium line on each boundary
            // from L to O.
            for (int i = 12; i < 15; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            }
            worksheet.Range(2, 12, 2, 15).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            // This style range stops at column 15 (O), with no spare column after it as in the BOM
            // block.
            var cellRangeEntireLeft = worksheet.Range(2, 12, worksheet.LastRowUsed().RowNumber(), 15);
            cellRangeEntireLeft.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            cellRangeEntireLeft.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            cellRangeEntireLeft.Style.Alignment.WrapText = true;
            cellRangeEntireLeft.Style.Font.FontSize = 12;
            cellRangeEntireLeft.Style.Font.FontName = "Times New Roman";

            //Выравнивание ячеек названия прайс-листа
            worksheet.Range(3, 15, worksheet.LastRowUsed().RowNumber(), 15).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            //Ширина ячеек
            worksheet.Column(12).Width = 13;
            worksheet.Column(13).Width = 20;
            worksheet.Column(14).Width = 13;
            worksheet.Column(15).Width = 39.71;

            //Итого
            var resultCell = worksheet.Cell(worksheet.LastRowUsed().RowNumber() + 3, "L");
            // The total label goes in column L, three rows below the last used row. Its value cell
            // is the one to its right in column M, under the cost captions.
            resultCell.Value = Res.Res_Strings.lop_sum + ":";
            resultCell.Style.Font.Bold = true;
            resultCell.Style.Font.FontSize = 14;
            resultCell.Style.Font.FontName = "Times New Roman";
            // SUM over column M from row 3, the first row under the captions, to the last used row
            // of the price range. Section heading rows, blank rows and rows without a price hold
            // no cost, so they add nothing.
            resultCell.CellRight().FormulaA1 = string.Format("SUM(M3:M{0})", cellRangeEntireLeft.LastRowUsed().RowNumber());
            resultCell.CellRight().Style.Font.Bold = true;
            resultCell.CellRight().Style.Font.FontSize = 14;
            resultCell.CellRight().Style.Font.FontName = "Times New Roman";
            // The total is formatted with the currency format collected from the sections, not
            // with a format of its own.
            resultCell.CellRight().Style.NumberFormat.Format = currencyFormat;
        }

        /// <summary>
        /// Writes one section: a bold heading row with the number in the cursor column and the name
        /// beside it, underlined only at level 1, then one row per part. The first step down leaves
        /// an empty row above every heading. Example: with the cursor at B3, a section with two
        /// parts puts its heading in row 4 and its parts in rows 5 and 6, leaving the cursor on B7.
        /// </summary>
        private static void FillBomRow(IXLWorksheet worksheet, Section header, int level)
        {
            worksheet.ActiveCell.CellBelow().SetActive();
            // The section number is forced to text so Excel keeps it as written instead of
            // converting it to a number.
            worksheet.ActiveCell.SetValue(header.Number).SetDataType(XLDataType.Text);
            worksheet.ActiveCell.Style.Font.Bold = true;
            worksheet.ActiveCell.CellRight().Value = header.Name;
            worksheet.ActiveCell.CellRight().Style.Font.Bold = true;
            if (level == 1)
                worksheet.ActiveCell.CellRight().Style.Font.Underline = XLFontUnderlineValues.Single;

            // The cursor moves to the first part row under the heading.
            worksheet.ActiveCell.CellBelow().SetActive();

            // Parts are key/value pairs: the key carries the element data, and the value is
            // written as text in the cursor column. Sorting by ID_element matches the sort in
            // FillPricelistRow, which relies on the same row order.
            foreach (var part in header.Parts.OrderBy(n => n.Key.ID_element))
            {
                // Row and column are read from the cursor so the neighbouring cells can be
                // addressed by offset: +1 name, +2 ID_element, +3 code, +4 supplier, +5 unit, +6
                // quantity (column H, read by the cost formula), +7 weight, +8 comment.
                var row = worksheet.ActiveCell.WorksheetRow().RowNumber();
                var column = worksheet.ActiveCell.WorksheetColumn().ColumnNumber();

                worksheet.ActiveCell.SetValue(part.Value).SetDataType(XLDataType.Text);
                worksheet.Cell(row, column + 1).Value = part.Key.LongName;
                worksheet.Cell(row, column + 2).Value = part.Key.ID_element;
                worksheet.Cell(row, column + 3).SetValue(part.Key.Code);
                worksheet.Cell(row, column + 4).Value = part.Key.Supplier;
                worksheet.Cell(row, column + 5).Value = part.Key.Unit;
                worksheet.Cell(row, column + 6).Value = part.Key.Quantity;
                worksheet.Cell(row, column + 7).Value = part.Key.Weight;
                worksheet.Cell(row, column + 8).Value = part.Key.Comment;

                // Steps down so the next part, or the next section's heading step, continues
                // below.
                worksheet.ActiveCell.CellBelow().SetActive();
            }
        }

        /// <summary>
        /// Repeats FillBomRow's cursor movement without writing headings, filling price, cost, date
        /// and price list name for each part in columns L to O. Returns the last non-blank currency
        /// format seen in this section, or an empty string when no part had one.
        /// </summary>
        private static string FillPricelistRow(IXLWorksheet ws, Section header)
        {
            string currencyFormat = string.Empty;

            // The first step lands on the row where FillBomRow put the section heading; nothing is
            // written there.
            ws.ActiveCell.CellBelow().SetActive();

            // The second step reaches the first part row, matching FillBomRow's step under its
            // heading. Example: starting at L3, the first section's parts begin at L5, as in the
            // BOM block.
            ws.ActiveCell.CellBelow().SetActive();

            // Same ordering as FillBomRow, which keeps each price on the row of its part.
            foreach (var part in header.Parts.OrderBy(n => n.Key.ID_element))
            {
                // One lookup per part; a null result is handled as no price for that element.
                var price = FactoryDB.GetPriceOfElement(part.Key.ID_element);

                if (price == null)
                {
                    // The not-found message goes three cells right, into the price list name
                    // column O, in red; price, cost and date stay empty on that row.
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = Res.Res_Strings.sp_priceNotFound;
                    ws.ActiveCell.CellRight().CellRight().CellRight().Style.Font.FontColor = XLColor.Red;
                }
                else
                {
                    // Only non-blank formats replace the remembered one, so the return value is
                    // the last non-blank format in the section.
                    if (!string.IsNullOrWhiteSpace(price.CurrencyFormat))
                        currencyFormat = price.CurrencyFormat;

                    // Each price cell uses its own price's format, so one column may mix formats;
                    // only the total uses the remembered one.
                    ws.ActiveCell.Value = price.Price;
                    ws.ActiveCell.Style.NumberFormat.Format = price.CurrencyFormat;
                    // R1C1 formula relative to the cost cell in column M: RC[-1] is the price in
                    // L, and RC[-5] is column H of the same row, where FillBomRow wrote Quantity.
                    // So cost = price × quantity; e.g. 2.5 × 4 gives 10.
                    ws.ActiveCell.CellRight().FormulaR1C1 = "RC[-1] * RC[-5]";
                    ws.ActiveCell.CellRight().Style.NumberFormat.Format = price.CurrencyFormat;
                    ws.ActiveCell.CellRight().CellRight().Value = price.Date;
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = price.Name;
                }

                // Advances whether or not a price was found, so the rows stay aligned.
                ws.ActiveCell.CellBelow().SetActive();
            }

            return currencyFormat;
        }

        /// <summary>
        /// Writes the DataTable through the OpenXML SDK: one sheet, two header rows, then for each
        /// heading group a blank spacer row, a title row and its part rows. The first two DataTable
        /// columns are never written, so sheet column 1 holds DataTable column 2. Rows[0] supplies
        /// the second header row, so the table needs at least one row.
        /// </summary>
        public static void ExportUPoleBOMToExcel(string fileName, DataTable dataTable)
        {

            using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(
                fileName, SpreadsheetDocumentType.Workbook))
            {
                // The workbook, worksheet and styles parts are created before any data, so cells
                // can refer to style indexes in the stylesheet.
                WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new Worksheet();

                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                // The StyleIndex values used below (1 to 5) are positions in this stylesheet's
                // CellFormats list; reordering that list changes how every cell looks.
                stylesPart.Stylesheet = GenerateStylesheet();
                stylesPart.Stylesheet.Save();

                // Sheet column 1 (DataTable column 2) is 60 wide, column 2 is 25, and columns 3
                // through Count-4 are 5 wide; e.g. with 20 DataTable columns the narrow range is
                // 3..16.
                Columns columns = new Columns(
                   new Column // id column
                   {
                       Min = 1,
                       Max = 1,
                       Width = 60,
                       BestFit = true,
                       CustomWidth = true
                   },
                   new Column // name column
                   {
                       Min = 2,
                       Max = 2,
                       Width = 25,
                       BestFit = true,
                       CustomWidth = true
                   },
                   new Column // all other columns
                   {
                       Min = 3,
                       Max = (uint)(dataTable.Columns.Count - 4),
                       Width = 5,
                       BestFit = true,
                       CustomWidth = true
                   }
                );

                // The cols element must come before sheetData, because SpreadsheetML fixes that
                // order of children inside a worksheet.
                worksheetPart.Worksheet.AppendChild(columns);

                Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());

                // GetIdOfPart gives the relationship id that links this sheet entry to the
                // worksheet part; SheetId 1 belongs to the only sheet.
                Sheet sheet = new Sheet() { Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "BOM" };
                sheets.Append(sheet);
                workbookPart.Workbook.Save();

                // All rows below are appended to this one SheetData in display order.
                SheetData sheetData = worksheetPart.Worksheet.AppendChild(new SheetData());
                Row headerRow1 = new Row();
                Row headerRow2 = new Row();
                // nameColumn, elementIdColumn, numberColumn
                for (int i = 2; i < dataTable.Columns.Count; i++)
                {
                    // First header row: column captions in style 3, a dashed box with text rotated
                    // 90 degrees.
                    headerRow1.Append(ConstructCell(dataTable.Columns[i].Caption, CellValues.String, 3));
                    // Second header row: values taken from the table's first row, in style 4, a
                    // dashed box without rotation.
                    headerRow2.Append(ConstructCell(dataTable.Rows[0][i].ToString(), CellValues.String, 4));
                }
                sheetData.AppendChild(headerRow1);
                sheetData.AppendChild(headerRow2);
                // Saved here and again after each group, writing the worksheet XML built so far
                // into its part.
                worksheetPart.Worksheet.Save();
                
                // Deleted and detached rows are skipped, which also avoids reading fields of
                // deleted rows, which throws. Rows whose heading is "numbers" are left out of the
                // groups. Rows are sorted by item_name before GroupBy, which keeps that order
                // within each group, and the groups are then ordered by the value
                // DAL.GetHeaderOrder returns for their heading.
                foreach (var newGroup in dataTable.AsEnumerable().Where(w => w.RowState == DataRowState.Unchanged || w.RowState == DataRowState.Modified || w.RowState == DataRowState.Added)
                                                                    .Where(w => w.Field<string>("heading") != "numbers")
                                                                    .OrderBy(w => w.Field<string>("item_name"))
                                                                    .GroupBy(w => w.Field<string>("heading"))
                                                                    .OrderBy(newGroup => DAL.GetHeaderOrder(newGroup.Key)))
                {
                    // Each group starts with a blank spacer row and a title row, built cell by
                    // cell so that borders run across the full width.
                    Row emptyRow = new Row();
                    Row groupRow = new Row();

                    for (int i = 2; i < dataTable.Columns.Count; i++)
                    {
                        // The first written column carries the group title in style 5 (bold,
                        // underlined, dashed sides); the spacer gets a style 2 cell there.
                        if (i == 2)
                        {
                            emptyRow.Append(ConstructCell(string.Empty, CellValues.String, 2));
                            groupRow.Append(ConstructCell(newGroup.Key, CellValues.String, 5));
                        }
                        else if (i == 3 || i > dataTable.Columns.Count - 4)
                        {
                            // The second written column (i = 3) and the last three DataTable
                            // columns get style 2, dashed sides with wrapping; with 20 columns
                            // that is i = 3, 17, 18 and 19. The rest get style 1, a thin box.
                            emptyRow.Append(ConstructCell(string.Empty, CellValues.String, 2));
                            groupRow.Append(ConstructCell(string.Empty, CellValues.String, 2));
                        }
                        else
                        {
                            emptyRow.Append(ConstructCell(string.Empty, CellValues.String, 1));
                            groupRow.Append(ConstructCell(string.Empty, CellValues.String, 1));
                        }
                    }
                    sheetData.AppendChild(emptyRow);
                    sheetData.AppendChild(groupRow);
                    // The part rows of the group, already in item_name order.
                    foreach (var partRow in newGroup)
                    {
                        Row row = new Row();
                        for (int i = 2; i < dataTable.Columns.Count; i++)
                        {
                            // Part rows use style 2 in the same columns as the group rows, i = 3
                            // and i above Count-4. Every other cell, including the first, keeps
                            // the default style 0 with no border.
                            if (i == 3 || (i > dataTable.Columns.Count - 4 && i < dataTable.Columns.Count))
                            {
                                // Every value, numbers included, is written as a string via
                                // ToString.
                                row.Append(ConstructCell(partRow.ItemArray[i].ToString(), CellValues.String, 2));
                            }
                            else
                            {
                                row.Append(ConstructCell(partRow.ItemArray[i].ToString(), CellValues.String));
                            }
                        }
                        sheetData.AppendChild(row);
                    }
                    worksheetPart.Worksheet.Save();
                }
            }
        }

        /// <summary>
        /// Builds one cell holding the value as string-typed data with the given style index, where
        /// 0 is the default format. The cell gets no CellReference attribute.
        /// </summary>
        private static Cell ConstructCell(string value, CellValues dataType, uint styleIndex = 0)
        {
            Cell cell = new Cell();
            cell.CellValue = new CellValue(value);
            cell.DataType = new EnumValue<CellValues>(dataType);
            cell.StyleIndex = styleIndex;
            return cell;
        }

        /// <summary>
        /// Builds the stylesheet whose CellFormats list is indexed by ConstructCell's styleIndex: 0
        /// default, 1 thin box, 2 dashed sides with thin top/bottom and wrapping, 3 all-dashed box
        /// with text rotated 90 degrees and aligned right and centre, 4 all-dashed box, 5 bold
        /// underlined font with the border of 2.
        /// </summary>
        private static Stylesheet GenerateStylesheet()
        {
            Fonts fonts = new Fonts(
                new Font(),
                new Font(new Bold(), new Underline())
            );

            // Fill 0 (none) and fill 1 (gray125) are the two entries Excel expects at the start of
            // a fills list; every CellFormat here uses FillId 0.
            Fills fills = new Fills(
                new Fill(new PatternFill() { PatternType = PatternValues.None }),
                new Fill(new PatternFill() { PatternType = PatternValues.Gray125 }),
                new Fill(new PatternFill(new ForegroundColor() { Rgb = new HexBinaryValue() { Value = "66666666" } })
                {
                    PatternType = PatternValues.Solid
                })
            );

            Borders borders = new Borders(
                new Border(), // index 0 default
                new Border( // index 1
                    new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new DiagonalBorder()),
                new Border( // index 2
                    new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                    new DiagonalBorder()),
                new Border( // index 3
                    new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Dashed },
                    new DiagonalBorder())
            );

            // Each Alignment instance is attached to only one CellFormat; an OpenXML element can
            // have only one parent, so reusing one needs a clone.
            var textVerticalAlignment = new Alignment() { TextRotation = 90, Vertical = VerticalAlignmentValues.Center, Horizontal = HorizontalAlignmentValues.Right }; // вертикальный текст наизнанку, выравнивание вправо
            var wrapText = new Alignment() { WrapText = true };

            CellFormats cellFormats = new CellFormats(
                new CellFormat(), // default
                new CellFormat // index 1 for data
                {
                    FontId = 0,
                    FillId = 0,
                    BorderId = 1,
                    ApplyBorder = true
                },
                new CellFormat // index 2 for data
                {
                    FontId = 0,
                    FillId = 0,
                    BorderId = 2,
                    ApplyBorder = true,
                    Alignment = wrapText
                },
                new CellFormat // index 3 for data
                {
                    FontId = 0,
                    FillId = 0,
                    BorderId = 3,
                    ApplyBorder = true,
                    Alignment = textVerticalAlignment
                },
                new CellFormat // index 4 for data
                {
                    FontId = 0,
                    FillId = 0,
                    BorderId = 3,
                    ApplyBorder = true
                },
                new CellFormat //index for bold font
                {
                    FontId = 1,
                    FillId = 0,
                    BorderId = 2,
                    ApplyBorder = true
                }
            );

            // Children are passed in the schema order of fonts, fills, borders, then cell formats.
            Stylesheet styleSheet = new Stylesheet(fonts, fills, borders, cellFormats);
            return styleSheet;
        }

        /// <summary>
        /// Lays out PolishBom on one sheet in a fixed grid: a title row at row 2, an eleven-row
        /// header block in rows 3..13, pole data from row 14, and, when the service-line headings
        /// table has columns, a service-line table starting three rows after the last pole row. The
        /// first nine columns of each data table map one to one onto sheet columns B..J; each later
        /// column takes a pair of merged sheet columns.
        /// </summary>
        public static void ExportBomForPoland(string fileName, PolishBom bom)
        {
            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(Res.Res_Strings.BOM);

            //Номер столбца построй таблицы для смещения
            int colIndexConst = 9;
            //Проверка есть ли подтаблица с опорами
            bool hasPoleElements;
            // Whether each subtable is present is judged by its headings table having any columns,
            // not by it having data rows.
            if (bom.PolesHeadingsTable.Columns.Count > 0)
            {
                hasPoleElements = true;
            }
            else { hasPoleElements = false;}
            //Проверка есть ли подтаблица с линиями обслуживания
            bool hasServiceElements;
            if (bom.ServiceLinesHeadingsTable.Columns.Count > 0)
            {
                hasServiceElements = true;
            }
            else { hasServiceElements = false; }
            
            //Номера ряда и колонки с которого пишется таблица
            int startRowIndex = 2;
            int startColIndex = 2;
            
            //Идентификаторы таблиц с опорами
            //Номер ряда и колонка с которой пишется таблица с опорами
            
            int rowIndexPoles = startRowIndex + 12;
            int colIndexPoles = startColIndex;
            
            //Номер последнего ряда и колонки в таблице с опорами
            int endRowIndexPoles = rowIndexPoles + bom.PolesTable.Rows.Count - 1;
            // Last pole column: nine fixed columns, then two sheet columns per remaining data
            // column; e.g. 12 data columns give 2 - 1 + 9 + 3 × 2 = 16 (column P).
            int endColIndexPoles = colIndexPoles - 1 + colIndexConst + (bom.PolesTable.Columns.Count - colIndexConst) * 2;
            
            //Крайние точки таблицы с опорами -- нужны для границ
            int newRowIndexPoles = endRowIndexPoles;
            // Kept as separate names for the merge, font and border code below; they equal the end
            // indexes.
            int newColIndexPoles = endColIndexPoles;
            
            //Индексы заголовков подтаблицы с опорами
            int rowIndexPolesHeadings = startRowIndex + 7;
            // Pole headings take three rows starting at sheet row 9 and start at column 11 (K),
            // the first paired column.
            int colIndexPolesHeadings = colIndexPoles + colIndexConst;
            
            //Индексы подтаблицы "Пролеты"
            int rowIndexSpans = startRowIndex + 3;
            // Span labels go in row 5, starting one column right of the pole pairs. Pole j sits in
            // columns 11+2j..12+2j and span j in 12+2j..13+2j, so each span straddles the boundary
            // between poles j and j+1.
            int colIndexSpans = colIndexPolesHeadings + 1;
            
            //Идентификаторы для таблицы сервисных линий
            //Индексы primary каждой таблицы
            int rowIndexServices = endRowIndexPoles + 3;
            // Service table title row; it leaves two blank rows after the last pole row.
            int colIndexServices = startColIndex;

            //Идентификаторы для таблицы опор линий обслуживания
            int rowIndexServicesPoles = rowIndexServices + 7;
            // Service data starts seven rows below its title, after heading rows from title + 1
            // and column captions at title + 5 and + 6.
            int colIndexServicesPoles = startColIndex;
            
            //Номер последнего ряда и колонки таблицы линий обслуживания
            int endRowIndexService = rowIndexServicesPoles + bom.ServiceLinesTable.Rows.Count - 1;
            // Same width formula as the pole table, applied to the service-line columns.
            int endColIndexService = colIndexServicesPoles - 1 + colIndexConst + (bom.ServiceLinesTable.Columns.Count - colIndexConst) * 2;
            
            //Идентификаторы для подтаблицы заголовков сервисных опор
            int rowIndexServicesPolesHeadings = rowIndexServices + 1;
            // Service headings start one row below the service title, at the first paired column.
            int colIndexServicesPolesHeadings = colIndexServicesPoles + colIndexConst;
            
            //Идентификаторы последнего ряда и колонки таблицы линий обслуживания
            int newRowIndexServices = endRowIndexService;
            int newColIndexServices = endColIndexService;
            
            //Высота ячеек
            ws.Style.Font.FontSize = 8;
            // Sheet-wide defaults: 8 pt font, rows 13.5 high and column width 1, so every column
            // not sized below is one narrow unit; the paired data columns are built from two of
            // these.
            ws.RowHeight = 13.5;

            //Ширина ячеек
            ws.ColumnWidth = 1;    

            //Выравнивание всех столбцов по центру горизонтально и вертикально
            ws.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            
            //Ширина столбцов таблицы с опорами
            ws.Column(startColIndex).Width = 3.29;
            // Widths for the fixed columns B..J in order; columns from K on keep the default
            // width.
            ws.Column(startColIndex + 1).Width = 2;
            ws.Column(startColIndex + 2).Width = 35.57;
            ws.Column(startColIndex + 3).Width = 3.71;
            ws.Column(startColIndex + 4).Width = 3.29;
            ws.Column(startColIndex + 5).Width = 4.57;
            ws.Column(startColIndex + 6).Width = 5.71;
            ws.Column(startColIndex + 7).Width = 11.71;
            ws.Column(startColIndex + 8).Width = 23.43;

            //Высота строк таблицы с опорами
            ws.Row(startRowIndex).Height = 30;
            // Heights for rows 6, 11, 12 and 13, inside the pole table header.
            ws.Row(startRowIndex + 4).Height = 36.5;
            ws.Row(startRowIndex + 9).Height = 19.5;
            ws.Row(startRowIndex + 10).Height = 24;
            ws.Row(startRowIndex + 11).Height = 24.75;
            
            //Строки для линий обслуживания
            ws.Row(rowIndexServices).Height = 30;
            // Matching heights in the service table: its title, its second heading row and its two
            // caption rows.
            ws.Row(rowIndexServices + 2).Height = 50;
            ws.Row(rowIndexServices + 5).Height = 24;
            ws.Row(rowIndexServices + 6).Height = 24.75;

            //Цикл заполнения таблицы с опорами
            for (var i = 0; i < bom.PolesTable.Rows.Count; i++)
            {
                // Each PolesTable row goes to sheet row 14 + i.
                var row = bom.PolesTable.Rows[i];
                var rowIndexDataCells = i + rowIndexPoles;
                for (var j = 0; j < colIndexConst; j++)
                {
                    // The first column is written as text so it stays as written; the other fixed
                    // columns keep their value types.
                    if (j == 0)
                        ws.Cell(rowIndexDataCells, j + colIndexPoles).SetValue(row.ItemArray[j].ToString());
                    else
                        ws.Cell(rowIndexDataCells, j + colIndexPoles).Value = row.ItemArray[j];
                }
                int index = colIndexConst;
                int index1 = 0;
                // The remaining columns go to every second sheet column from K (11): data column 9
                // goes to 11, column 10 to 13, and so on. The right neighbour of each is merged in
                // later.
                while (index < bom.PolesTable.Columns.Count)
                {
                    //Сдвиг на постоянное число ячеек
                    var newCellX = index1*2 + colIndexPoles + colIndexConst;
                    ws.Cell(rowIndexDataCells, newCellX).Value = row.ItemArray[index];
                    index += 1;
                    index1++;
                }
            }
            //Заполнение заголовков подтаблицы опор
            for (var j = 0; j < 3; j++)
            {
                // Reads exactly three heading rows from PolesHeadingsTable into sheet rows 9, 10
                // and 11, so that table must have at least three rows.
                var headingsRows = bom.PolesHeadingsTable.Rows[j];
                var rowIndexHeadingCells = j + rowIndexPolesHeadings;
                
                for (var i = 0; i < bom.PolesHeadingsTable.Columns.Count; i++)
                {
                    var newCellX = i * 2 + colIndexPolesHeadings;
                    
                    ws.Cell(rowIndexHeadingCells, newCellX).Value = headingsRows.ItemArray[i];
                    //Для 2 строчки делаем вертикальное выравнивание
                    if (j==2)
                    {                  
                    // The third heading row (index 2) is rotated over a block three rows high and
                    // two columns wide, the same block that is merged vertically further down.
                    ws.Range(rowIndexHeadingCells, newCellX, rowIndexHeadingCells+2, newCellX +1).Style.Alignment.TextRotation = 90;
                    }
                }
            }

            //Заполнение заголовков таблицы пролетов
                var spansRow = bom.SpansTable.Rows[0];
                // Only the first SpansTable row is used; the table needs at least one row.
                var rowIndexSpansCells = rowIndexSpans;
                for (var i = 0; i < bom.SpansTable.Columns.Count; i++)
                {
                    //Сдвиг на 2 потому что каждую ячейку надо расширить на 2 для удобного чтения значений
                    var newCellX = i * 2 + colIndexSpans;
                    ws.Cell( rowIndexSpansCells, newCellX).Value = spansRow.ItemArray[i];
                }
                
            //Запись значений в основную таблицу по столбцам
            for (var i = 0; i < bom.ConductorsMarkingsTable.Rows.Count; i++)
            {
                // Each marking row targets the first PolesTable row whose third column starts with
                // the marking's first column plus a space; the space keeps an ID "W1" from
                // matching "W10 ...". If no row matches, First throws and the export stops.
                var row = bom.ConductorsMarkingsTable.Rows[i];
                // Метки пролётов пишутся в строку самого провода в таблице опор (наименование начинается с его ID).
                var rowIndexDataCells = rowIndexPoles + bom.PolesTable.Rows.IndexOf(bom.PolesTable.AsEnumerable().First(r => r.Field<string>(2).StartsWith(row.Field<string>(0) + " ")));
                // Marking values start at column 1 and go into the same paired columns as the pole
                // data, replacing what the pole row wrote there.
                int index = 1;
                int index1 = 0;
                while (index < bom.ConductorsMarkingsTable.Columns.Count)
                {
                    var newCellX = index1 * 2 + colIndexPoles + colIndexConst;
                    ws.Cell( rowIndexDataCells, newCellX).Value = row.ItemArray[index];
                    index += 1;
                    index1++;
                }
            }
            
            //Запись значений в таблицу линий обслуживания
            if (hasServiceElements)
            {
                //Основная таблица
                for (var i = 0; i < bom.ServiceLinesTable.Rows.Count; i++)
                {
                    // Service data follows the pole fill: row title + 7 + i, first column as text,
                    // later columns in pairs from column 11.
                    var row = bom.ServiceLinesTable.Rows[i];
                    var rowIndexDataCells = i + rowIndexServicesPoles;
                    for (var j = 0; j < colIndexConst; j++)
                    {
                        if (j == 0)
                            ws.Cell(rowIndexDataCells, j + colIndexServicesPoles).SetValue(row.ItemArray[j].ToString());
                        else
                            ws.Cell(rowIndexDataCells, j + colIndexServicesPoles).Value = row.ItemArray[j];
                    }
                    int index = colIndexConst;
                    int index1 = 0;
                    while (index < bom.ServiceLinesTable.Columns.Count)
                    {
                        var newCellX = index1 * 2 + colIndexServicesPoles + colIndexConst;
                        ws.Cell( rowIndexDataCells, newCellX).Value = row.ItemArray[index];
                        index += 1;
                        index1++;
                    }
                }
                
                //Заполнение заголовков подтаблицы линий обслуживания
                for (var j = 0; j < bom.ServiceLinesHeadingsTable.Rows.Count; j++)
                {
                    // Every row of ServiceLinesHeadingsTable is written, starting one row below
                    // the service title.
                    var headingsRows = bom.ServiceLinesHeadingsTable.Rows[j];
                    var rowIndexHeadingCells = j + rowIndexServicesPolesHeadings ;
                    for (var i = 0; i < bom.ServiceLinesHeadingsTable.Columns.Count; i++)
                    {
                        var newCellX = i * 2 + colIndexServicesPolesHeadings;

                        ws.Cell(rowIndexHeadingCells, newCellX).Value = headingsRows.ItemArray[i];
                        //2 и 4 строчки делаем вертикальное выравнивание
                        if (j == 1)
                        {
                            // Heading row index 1, which falls on the taller title + 2 row, is
                            // rotated within that row only.
                            ws.Range(rowIndexHeadingCells, newCellX, rowIndexHeadingCells,  newCellX+1).Style.Alignment.TextRotation = 90;
                        }

                        // Heading row index 3 falls on title + 4 and is rotated over the three-row
                        // block that is merged vertically below.
                        if (j == 3)
                        {
                            ws.Range(rowIndexHeadingCells, newCellX, rowIndexHeadingCells+2, newCellX+1).Style.Alignment.TextRotation = 90;
                        }
                    }
                }
            }
            #region Заполнение таблиц (заголовки и надписи)
            // The BOM title cell K2 is written only when pole headings exist; the other captions
            // are always written.
            if (hasPoleElements)
            {
                //Строки для первой ячейки
                ws.Cell(startRowIndex, startColIndex+9).Value = Res.Res_Strings.sp_BOM;
            }
            //Строки для первой ячейки
            ws.Cell(startRowIndex, startColIndex).Value = Res.Res_Strings.sp_Contractor;
            //Строки для последней ячейки 
            ws.Cell(startRowIndex, startColIndex + 8).Value = Res.Res_Strings.sp_ObjNum;
            //Строки для первой ячейки
            ws.Cell(startRowIndex + 1, startColIndex).Value = Res.Res_Strings.sp_ProjectDescription;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 1, startColIndex + 8).Value = Res.Res_Strings.sp_Tension;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 2, startColIndex + 8).Value = Res.Res_Strings.sp_SectionLenght;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 3, startColIndex + 8).Value = Res.Res_Strings.sp_Span;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 4, startColIndex + 8).Value = Res.Res_Strings.sp_Intersection;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 5, startColIndex + 8).Value = Res.Res_Strings.sp_SafetyFactor;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 6, startColIndex + 8).Value = Res.Res_Strings.sp_WireLayout;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 7, startColIndex + 8).Value = Res.Res_Strings.sp_Angle;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 8, startColIndex + 8).Value = Res.Res_Strings.sp_PoleNumber;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 9, startColIndex + 8).Value = Res.Res_Strings.sp_PoleFunction;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 8).Value = Res.Res_Strings.sp_StandardNumber;
            //Строки для первой ячейки
            ws.Cell(startRowIndex + 8, startColIndex).Value = Res.Res_Strings.sp_LineName;
            //Строки для первой ячейки
            ws.Cell(startRowIndex + 10, startColIndex).Value = Res.Res_Strings.sp_Number;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 2).Value = Res.Res_Strings.sp_Name2;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 3).Value = Res.Res_Strings.sp_Unit3;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 4).Value = Res.Res_Strings.sp_Qty2;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 5).Value = Res.Res_Strings.sp_Weight2;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 11, startColIndex + 5).Value = Res.Res_Strings.sp_PerUnit;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 11, startColIndex + 6).Value = Res.Res_Strings.sp_Total;
            //Строки для последней ячейки
            ws.Cell(startRowIndex + 10, startColIndex + 7).Value = Res.Res_Strings.sp_Notes;
            // The service title row repeats the top-left and object-number cells through relative
            // R1C1 references back to row 2; e.g. with the service title on row 23 the formula is
            // R[-21]C.
            if (hasServiceElements)
            {
                //BOM
                ws.Cell(rowIndexServices, colIndexServices).FormulaR1C1 = string.Format("R[{0}]C", startRowIndex - rowIndexServices);
                ws.Cell(rowIndexServices, colIndexServices + 8).FormulaR1C1 = string.Format("R[{0}]C", startRowIndex - rowIndexServices);
                //BOM
                ws.Cell(rowIndexServices + 1, colIndexServices).Value = Res.Res_Strings.sp_ServiceLinesTableName;
                
                // The BOM title cell of the service table, in the same column K as on the top
                // table.
                ws.Cell(rowIndexServices, colIndexServices + 9).Value = Res.Res_Strings.sp_BOM;

                ws.Cell(rowIndexServices + 1, colIndexServices + 8).Value = Res.Res_Strings.sp_PoleNumber;
                ws.Cell(rowIndexServices + 2, colIndexServices + 8).Value = Res.Res_Strings.sp_PoleFunction;
                ws.Cell(rowIndexServices + 3, colIndexServices + 8).Value = Res.Res_Strings.sp_ServiceLineNumber;
                ws.Cell(rowIndexServices + 4, colIndexServices + 8).Value = Res.Res_Strings.sp_ServiceLineName;
                ws.Cell(rowIndexServices + 5, colIndexServices + 8).Value = Res.Res_Strings.sp_StandardNumber;

                // The column captions of the service table copy the pole table's caption layout,
                // five rows below the service title.
                ws.Cell(rowIndexServices + 5, colIndexServicesPoles).Value = Res.Res_Strings.sp_Number;
                ws.Cell(rowIndexServices + 5, colIndexServicesPoles + 2).Value = Res.Res_Strings.sp_Name2;
                ws.Cell(rowIndexServices + 5, colIndexServicesPoles + 3).Value = Res.Res_Strings.sp_Unit3;
                ws.Cell(rowIndexServices + 5, colIndexServicesPoles + 4).Value = Res.Res_Strings.sp_Qty2;
                ws.Cell(rowIndexServices + 5, colIndexServicesPoles + 5).Value = Res.Res_Strings.sp_Weight2;
                ws.Cell(rowIndexServices + 6, colIndexServicesPoles + 5).Value = Res.Res_Strings.sp_PerUnit;
                ws.Cell(rowIndexServices + 6, colIndexServices + 6).Value = Res.Res_Strings.sp_Total;
                ws.Cell(rowIndexServices + 5, colIndexServices + 7).Value = Res.Res_Strings.sp_Notes;
            }
            #endregion

            #region Производим объединение ячеек таблицы с опорами
            //Объединяем столбец с именами
            int startColumnIndex = startColIndex + 1;
            // Column C (startColIndex + 1) holds repeated group names in the pole data rows; runs
            // of equal values are merged and rotated.
            MergeGroupNames(ws,startColumnIndex, rowIndexPoles, endRowIndexPoles);
            //Объединяем вертикально 2 первых раза и 6 последних
            for (var i = 0; i < colIndexConst; i++)
            {
                // The fixed caption columns are merged over rows 12 and 13, except indexes 5 and 6
                // (sheet columns G and H). There, row 12 holds a shared weight caption merged
                // across both columns and row 13 holds the per-unit and total captions.
                if (i!= 5 && i!=6) ws.Range(startRowIndex+10, startColIndex + i, startRowIndex+11, startColIndex + i).Merge();
            }
            //Объединяем горизонтально первые 2 и последние 6 столбцов
            ws.Range(startRowIndex, startColIndex, startRowIndex, startColIndex + colIndexConst-2).Merge();
            // Row 2: B2..I2 are merged for the contractor text and J2 is left alone for the object
            // number; K2 to the last pole column is merged for the BOM title only when pole
            // headings exist.
            if (hasPoleElements)
            {
                ws.Range(startRowIndex, startColIndex + colIndexConst, startRowIndex, newColIndexPoles).Merge();
            }
            // Rows 3..9 of columns B..I hold the project description; rows 10..11 hold the line
            // name.
            ws.Range(startRowIndex + 1, startColIndex, startRowIndex + 7, startColIndex + colIndexConst-2).Merge();
            ws.Range(startRowIndex + 8, startColIndex, startRowIndex + 9, startColIndex + colIndexConst-2).Merge();
            ws.Range(startRowIndex+10, startColIndex + 5, startRowIndex+10, startColIndex + 6).Merge();
            //Объединяем в подтаблице с опорами по 2 ячейки
            //Объединяем столбцы
            for (var j = 0; j < bom.PolesTable.Columns.Count - colIndexConst - 1; j++)
            {
                //Получаем индекс левой ячейки
                var newCellX = j * 2 + colIndexPoles + colIndexConst + 1;
                // Rows 3..8 get pairs starting one column right of the pole pairs (12, 14, ...) to
                // carry the span labels. There is one pair fewer than pole pairs, one for each gap
                // between poles.
                for (var i = 0; i < 6; i++)
                    {
                        //Получаем индекс верхней ячейки
                        var newCellY = i + startRowIndex + 1;
                        ws.Range(newCellY, newCellX, newCellY, newCellX + 1).Merge();
                    }
                }
            //Объединяем ячейки в заголовке таблицы
            for (var j = 0; j < bom.PolesTable.Columns.Count - colIndexConst; j++)
            {
                var newCellX = j * 2 + colIndexPoles + colIndexConst;
                // Pole heading rows 9 and 10 are merged in the same pairs as the pole data.
                for (var i = 0; i < 2; i++)
                    {
                        var newCellY = i + startRowIndex + 7;
                        ws.Range(newCellY, newCellX, newCellY, newCellX + 1).Merge();
                    }
            }

            //Объединяем вертикально ячейки в заголовке таблицы
            for (var j = 0; j < bom.PolesTable.Columns.Count - colIndexConst; j++)
            {
                // Rows 11..13 are merged into one block, three rows by two columns, for each pole;
                // the rotated third heading row fills it.
                var newCellX = j * 2 + colIndexPoles + colIndexConst;
                var newColY = startRowIndex + 9;
                ws.Range(newColY, newCellX, newColY + 2, newCellX + 1).Merge();
            }

            //Объединяем подтаблице Опоры 2 строчки в одну
            for (var j= 0; j < bom.PolesTable.Columns.Count - colIndexConst; j ++)
            {
                // In every pole data row, each value is merged with its right neighbour.
                var newCellX = j * 2 + colIndexPoles + colIndexConst;
                for (var i=0; i< bom.PolesTable.Rows.Count; i ++)
                {
                    var newRowY = i + rowIndexPoles;
                    ws.Range(newRowY, newCellX, newRowY, newCellX +1).Merge();
                }
            }
#endregion
                // The service table gets the same merge pattern, shifted to its own rows.
                if (hasServiceElements)
            {
                //Объединяем столбец с именами
                MergeGroupNames(ws, startColumnIndex, rowIndexServicesPoles, endRowIndexService);
                //Объединяем вертикально 2 первых раза и 6 последних
                for (var i = 0; i < colIndexConst; i++)
                {
                    if (i != 5 && i != 6) ws.Range(rowIndexServices + 5, colIndexServices + i, rowIndexServices + 6, colIndexServices + i).Merge();
                }
                //Объединяем горизонтально первые 2 и последние 6 столбцов
                ws.Range(rowIndexServices, colIndexServices, rowIndexServices, colIndexServices + colIndexConst - 2).Merge();
                // The service BOM title is merged without the hasPoleElements check, because this
                // whole block runs only when service headings exist.
                ws.Range(rowIndexServices, colIndexServices + colIndexConst, rowIndexServices, newColIndexServices).Merge();
                ws.Range(rowIndexServices + 1, colIndexServices, rowIndexServices + 4, colIndexServices + colIndexConst - 2).Merge();
                ws.Range(rowIndexServices + 5, colIndexServices + 5, rowIndexServices + 5, colIndexServices + 6).Merge();
                //Объединяем заголовки таблицы линий обслуживания

                for (var z = 0; z < bom.ServiceLinesTable.Columns.Count - colIndexConst; z++)
                {

                    //Получаем индекс левой ячейки
                    int newCellX = z * 2 + colIndexServicesPoles + colIndexConst;
                    // Heading rows title + 1 .. + 3 are merged in pairs aligned with the data
                    // pairs, without the one-column shift used for spans.
                    for (var i = 0; i < 3; i++)
                    {
                        int newCellY = rowIndexServicesPolesHeadings + i;
                        ws.Range(newCellY, newCellX, newCellY, newCellX + 1).Merge();
                    }
                }

                //Объединяем ячейки в заголовке таблицы Линии обслуживания
                for (var j = 0; j < bom.ServiceLinesTable.Columns.Count - colIndexConst; j++)
                {
                    var newCellX = j * 2 + colIndexServicesPoles + colIndexConst;
                    var newRowH = rowIndexServices + 4;
                    // Rows title + 4 .. + 6 are merged for each pole into a block of three rows by
                    // two columns, holding the rotated fourth heading row.
                    ws.Range(newRowH, newCellX, newRowH + 2, newCellX + 1).Merge();

                }

                //Объединяем ячейки в подтаблице линий обслуживания
                for (var j = 0; j < bom.ServiceLinesTable.Columns.Count - colIndexConst; j++)
                {
                    var newCellX = j * 2 + colIndexServicesPoles + colIndexConst;
                    for (var i = 0; i < bom.ServiceLinesTable.Rows.Count; i++)
                    {
                        var newColY = i + rowIndexServicesPoles;
                        ws.Range(newColY, newCellX, newColY, newCellX + 1).Merge();
                    }
                }
            }
            
            ws.Column(startColIndex + 7).Style.Alignment.WrapText = true;
            ws.Column(startColIndex + 8).Style.Alignment.WrapText = true;
            ws.Range(rowIndexPoles, startColIndex + 2, endRowIndexPoles, startColIndex + 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            
            //выделение используемых ячеек
            ws.RangeUsed().Style.Alignment.WrapText = true;

            #region Верхние заголовки таблиц
            if (hasServiceElements)
            {
                //Сервисные линии
                ws.Column(colIndexServicesPoles + 7).Style.Alignment.WrapText = true;
                ws.Column(colIndexServicesPoles + 8).Style.Alignment.WrapText = true;
                ws.Range(rowIndexServicesPoles, colIndexServicesPoles + 2, newRowIndexServices, colIndexServicesPoles + 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                //выделение используемых ячеек
                ws.RangeUsed().Style.Alignment.WrapText = true;
            }
#endregion
            #region Шрифты
            // Row 2 is bold 14 pt across the pole table width, column B rows 3..10 are bold 12 pt
            // for the left captions, and column F, the quantity column, is bold over the data
            // rows.
            ws.Range(startRowIndex, startColIndex, startRowIndex, endColIndexPoles).Style.Font.Bold = true;
            ws.Range(startRowIndex, startColIndex, startRowIndex, endColIndexPoles).Style.Font.FontSize = 14;

            ws.Range(startRowIndex + 1, startColIndex, startRowIndex + 8, startColIndex).Style.Font.Bold = true;
            ws.Range(startRowIndex + 1, startColIndex, startRowIndex + 8, startColIndex).Style.Font.FontSize = 12;
            //Жирный текст для подтаблицы
            ws.Range(rowIndexPoles, colIndexPoles + 4, endRowIndexPoles, colIndexPoles + 4).Style.Font.Bold = true;
            if(hasServiceElements) { 
                //Шрифт тайтла
                ws.Range(rowIndexServices, colIndexServices, rowIndexServices, newColIndexServices).Style.Font.Bold = true;
                ws.Range(rowIndexServices, colIndexServices, rowIndexServices, newColIndexServices).Style.Font.FontSize = 14;

                ws.Range(rowIndexServices + 1, colIndexServices, rowIndexServices + 4, startColIndex + 8).Style.Font.Bold = true;
                ws.Range(rowIndexServices + 1, colIndexServices, rowIndexServices + 4, startColIndex + 8).Style.Font.FontSize = 12;
                  //Жирный текст для подтаблицы
                ws.Range(rowIndexServicesPoles, colIndexServicesPoles + 4, newRowIndexServices, colIndexServicesPoles + 4).Style.Font.Bold = true;
            }
#endregion

            #region Границы таблиц
            // The whole pole table gets a medium outside border and thin inside lines. Medium
            // outlines are then drawn around the title row, rows 3..9, rows 10..13, the caption
            // block B12:J13, columns B..I and column J, which draws the section lines over the
            // thin grid.
            ws.Range(startRowIndex, startColIndex, newRowIndexPoles, endColIndexPoles).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Range(startRowIndex, startColIndex, newRowIndexPoles, endColIndexPoles).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            //Верхняя граница тайтла
            ws.Range(startRowIndex, startColIndex, startRowIndex, endColIndexPoles).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Range(startRowIndex + 1, startColIndex, startRowIndex + 7, endColIndexPoles).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Range(startRowIndex + 8, startColIndex, startRowIndex + 11, endColIndexPoles).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            //Границы для первой подтаблицы
            ws.Range(startRowIndex + 10, startColIndex, startRowIndex + 11, startColIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Range(startRowIndex, startColIndex, newRowIndexPoles, startColIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Range(startRowIndex, startColIndex + 8, newRowIndexPoles, startColIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            //Сервисные линии
            if (hasServiceElements)
            {
                // The service block is outlined the same way, with its own width
                // newColIndexServices as the right edge.
                ws.Range(rowIndexServices, colIndexServices, newRowIndexServices, newColIndexServices).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                ws.Range(rowIndexServices, colIndexServices, newRowIndexServices, newColIndexServices).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range(rowIndexServices + 1, colIndexServices, rowIndexServices + 6, newColIndexServices).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                ws.Range(rowIndexServices + 5, colIndexServices, rowIndexServices + 6, colIndexServices + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                 ws.Range(rowIndexServices, colIndexServices + 8, newRowIndexServices, startColIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            }
#endregion

            // Written once, after all content, merges and styles are in place.
            wb.SaveAs(fileName);
        }

        /// <summary>
        /// Merges each run of equal values in one column between firstRowIndex and lastRowIndex,
        /// then rotates the whole span 90 degrees. Values are compared by their string form. A run
        /// is grown by re-merging from its first row to the current row each time a value repeats;
        /// e.g. values A, A, B merge rows 1..1, then 1..2, then start a new run at B.
        /// </summary>
        private static void MergeGroupNames(IXLWorksheet ws, int colIndex, int firstRowIndex, int lastRowIndex)
        {
            int firstRow = firstRowIndex;
            string oldValue = ws.Cell(firstRow, colIndex).Value.ToString();
            for (int i = firstRow; i <= lastRowIndex; i++)
            {
                string newValue = ws.Cell(i, colIndex).Value.ToString();
                if (newValue == oldValue)
                {
                    ws.Range(firstRow, colIndex, i, colIndex).Merge();
                }
                else
                {
                    // A different value starts a new run at this row; the row is not merged until
                    // the next row repeats its value.
                    firstRow = i;
                    oldValue = newValue;
                }
            }
            ws.Range(firstRowIndex, colIndex, lastRowIndex, colIndex).Style.Alignment.TextRotation = 90;
        }
    }
}
