/*
 * Builds small drawings by hand and runs Commands.Specification through its real form, then checks
 * the specification table written back into the drawing file. It also checks
 * ExportToExcel.SpecificationToXLSX on the same structures, with and without prices. Start writes
 * the drawing and the WriteCommentsToBOM setting, and only then constructs Commands, so each
 * test's Commands works over both. Specification drives the modal form from Application.Idle: it
 * closes and counts every other form, then fills in the start number and clicks draw once. Bom
 * builds the bill the Excel tests export.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ClosedXML.Excel;
using LorroRio;
using LorroRio.ViewModels;
using LorroRio.Views;
using QuaraVel.Application.Resources;
using Xunit;
using BillOfMaterials = LorroRio.BillOfMaterials;

/// <summary>The specification of the drawing's structures: the form drawing it into the drawing, and the Excel export the form calls.</summary>
[Collection("LorroRio statics")]
public class SpecificationTests : IDisposable
{
    private readonly StartTests start = new StartTests();
    private readonly string drawing;
    /// <summary>
    /// Set by Start, so Specification and the exports may run only after Start.
    /// </summary>
    private Commands commands;

    public SpecificationTests()
    {
        drawing = Path.Combine(start.resources, "spec.xml");
    }

    public void Dispose()
    {
        start.Dispose();
    }

    /// <summary>
    /// Each item string is split as "name:count:comment". It needs two colons, since the comment is
    /// read from the third part even when empty. Every item is sent to the specification, with
    /// number and blockName left empty.
    /// </summary>
    private static XElement Block(string handle, string name, string type, params string[] items)
    {
        return new XElement("block", new XAttribute("handle", handle), new XElement("Element", new XAttribute("type", type), new XAttribute("name", name),
            new XAttribute("number", ""), new XAttribute("blockName", ""), items.Select(i => i.Split(':')).Select(i => new XElement("Item",
                new XAttribute("name", i[0]), new XAttribute("count", i[1]), new XAttribute("sendInSpecification", "True"), new XAttribute("comment", i[2])))));
    }

    /// <summary>Two anchor poles with differently commented tape and an earthing with the user part "Хомут" (no price list has it).</summary>
    private CadHost.CadFacade Start(bool writeComments = true, bool empty = false)
    {
        // The polyline runs 50 from 0,0 to 30,40, then 12.5 to 30,52.5: 62.5 in all, the length
        // the conductor and trench test relies on. With empty set, null replaces the blocks, and
        // XElement ignores null content.
        new XElement("drawing", new XAttribute("luprec", 2), new XElement("polyline", "0,0 30,40 30,52.5"), empty ? null : new[] { Block("1A", "К1", "anchor", "СВ95-3:2:", "F207:3:у опоры"),
            Block("1B", "К1", "anchor", "СВ95-3:2:", "F207:3:на подкосе"), Block("1C", "ЗУ-1", "ground", "Уголок 50х50х5:7.5:", "Хомут:4:") }).Save(drawing);
        string settings = Path.Combine(start.resources, "settings.xml");
        XElement xSettings = XElement.Load(settings);
        // Adds the element or replaces its value in the copied settings.xml before Commands is
        // built.
        xSettings.SetElementValue("WriteCommentsToBOM", writeComments);
        xSettings.Save(settings);
        var cad = new CadHost.CadFacade(drawing);
        commands = new Commands(cad, start.resources);
        return cad;
    }

    /// <summary>The bill of materials Commands.Specification hands to the form.</summary>
    private static BillOfMaterials Bom(CadHost.CadFacade cad)
    {
        // Each drawn element becomes a structure view model, cast to the base type the
        // BillOfMaterials list holds.
        return new BillOfMaterials(cad.GetObjects().Values.Select(x => (BaseObjectDrawingViewModel)FactoryDB.CreateStructureDrawingViewModel(x)).ToList(), true);
    }

    /// <summary>Runs Commands.Specification; once its form is shown, types the start number and clicks "draw".
    /// Message boxes are closed and counted.</summary>
    private int Specification(CadHost.CadFacade cad, string startNumber)
    {
        // clicked makes sure the form is filled only once, even though Idle fires repeatedly.
        bool clicked = false;
        int messages = 0;
        EventHandler idle = (s, e) =>
        {
            // The forms are copied to a list first, because closing them changes
            // Application.OpenForms during the loop.
            var forms = Application.OpenForms.Cast<Form>().ToList();
            // Any form other than the specification form is taken as a message box, closed and
            // counted.
            foreach (Form message in forms.Where(f => !(f is Form2_Specification)))
            {
                message.Close();
                messages++;
            }
            Form form = forms.OfType<Form2_Specification>().FirstOrDefault();
            // The form is filled only when it is the sole open form. A message box over it is
            // closed on an earlier Idle.
            if (form == null || clicked || forms.Count > 1)
                return;
            clicked = true;
            var box = (MaskedTextBox)form.Controls.Find("maskedTextBox1", true)[0];
            box.PromptChar = ' '; // Mono's MaskedTextBox.Text keeps the prompt characters ("5____"), Windows' drops them.
            box.Text = startNumber;
            ((Button)form.Controls.Find("btn_ExportToDWG", true)[0]).PerformClick();
            // The draw button writes the table into the drawing. Closing the form then lets the
            // call below finish.
            form.Close();
        };
        Application.Idle += idle;
        try
        {
            // This blocks while the form is open, and Idle runs the handler in the meantime.
            commands.Specification(cad.GetObjects());
        }
        finally
        {
            // Removed in finally so the handler cannot drive forms in later tests.
            Application.Idle -= idle;
        }
        return messages;
    }

    [Fact]
    public void Specification_RenumberedInForm_DrawnIntoDrawing()
    {
        var cad = Start();

        // A drawing with structures shows no message box.
        Assert.Equal(0, Specification(cad, "5"));

        // The table named Specification is read back from the saved drawing, each row as its cell
        // texts.
        var rows = XElement.Load(drawing).Elements("table").Single(t => (string)t.Attribute("name") == "Specification")
            .Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray()).ToList();
        // Numbering starts at the typed 5 instead of 1.
        Assert.Equal(new[] { "5", "Опоры" }, rows[0]);
        // Both poles' СВ95-3 are merged in column 6: 2 + 2 = 4.
        Assert.Equal(new[] { "5.1", "СВ95-3", "4" }, new[] { rows[1][0], rows[1][2], rows[1][6] });
        Assert.Equal(new[] { "5.2", "Линейная арматура" }, rows[2]);
        // Tape of both poles: quantities added, both comments kept.
        Assert.Equal(new[] { "5.2.1", "F207", "6", "у опоры" + Environment.NewLine + "на подкосе" }, new[] { rows[3][0], rows[3][2], rows[3][6], rows[3][8] });
        // The grounding section follows as the next number, 6.
        Assert.Equal(new[] { "6", "Заземляющие устройства" }, rows[4]);
    }

    [Fact]
    public void Specification_NoStructures_MessageNothingDrawn()
    {
        var cad = Start(empty: true);

        // An empty drawing gives exactly one message and writes no table.
        Assert.Equal(1, Specification(cad, "1"));

        Assert.Empty(XElement.Load(drawing).Elements("table"));
    }

    /// <summary>A conductor and a trench inserted along the 62.5 m polyline count their drawn length, handed over with the selection.</summary>
    [Fact]
    public void Specification_ConductorAndTrench_DrawnLength()
    {
        var cad = Start(empty: true);
        cad.InsertConductorToDrawing("СИП-4 4х70");
        // Both are inserted into the empty drawing along its 62.5 polyline.
        cad.InsertTrenchToDrawing("ТК-10-1");

        Specification(cad, "1");

        // Rows with more than two cells are part rows, keyed by type (column 2) to quantity
        // (column 6). A type repeated across rows would make ToDictionary throw.
        var rows = XElement.Load(drawing).Elements("table").Single().Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray())
            .Where(r => r.Length > 2).ToDictionary(r => r[2], r => r[6]);
        Assert.Equal("63", rows["СИП-4 4х70"]); // 62.5 x 1 x 1, rounded up
        Assert.Equal("500", rows["Кирпич М100"]); // 8 per metre
        // Unlike the conductor, this one is not rounded, and it is written with a comma.
        Assert.Equal("62,5", rows["ЛСЭ-150"]);
    }

    [Fact]
    public void ExportToExcel_SectionsAndParts()
    {
        var cad = Start();
        string file = Path.Combine(start.resources, "Спецификация.xlsx");
        DAL.DbContext.Context.elements.Rows.Find("F207")["originFactory"] = "Завод-Х"; // not among the suppliers: shown as it is

        // false leaves out the price columns.
        ExportToExcel.SpecificationToXLSX(file, Bom(cad), false);

        using (var wb = new XLWorkbook(file))
        {
            IXLWorksheet ws = wb.Worksheet(Res_Strings.BOM);
            Assert.Equal(new[] { Res_Strings.sp_position, Res_Strings.sp_name, Res_Strings.sp_type, Res_Strings.sp_code, Res_Strings.sp_manufacturer,
                Res_Strings.sp_unit, Res_Strings.sp_quantity, Res_Strings.sp_weight, Res_Strings.sp_note }, ws.Range("B2:J2").Cells().Select(c => c.GetString()));
            Assert.Equal(new[] { "1", "Опоры" }, new[] { ws.Cell("B4").GetString(), ws.Cell("C4").GetString() });
            // The section title is underlined; the subsection title below is not.
            Assert.Equal(XLFontUnderlineValues.Single, ws.Cell("C4").Style.Font.Underline);
            // The position is stored as text, so 1.1 stays a position and not a number.
            Assert.Equal(XLDataType.Text, ws.Cell("B5").DataType);
            Assert.Equal(new object[] { "1.1", "СВ95-3", 4.0 }, new[] { ws.Cell("B5").Value, ws.Cell("D5").Value, ws.Cell("H5").Value });
            // A blank row separates one subsection's parts from the next subsection.
            Assert.True(ws.Row(6).IsEmpty());
            Assert.Equal(new[] { "1.2", "Линейная арматура" }, new[] { ws.Cell("B7").GetString(), ws.Cell("C7").GetString() });
            Assert.Equal(XLFontUnderlineValues.None, ws.Cell("C7").Style.Font.Underline);
            Assert.Equal(new object[] { "1.2.1", "F207", "Завод-Х", 6.0, "у опоры" + Environment.NewLine + "на подкосе" },
                new[] { ws.Cell("B8").Value, ws.Cell("D8").Value, ws.Cell("F8").Value, ws.Cell("H8").Value, ws.Cell("J8").Value });
            Assert.Equal(new[] { "2", "Заземляющие устройства" }, new[] { ws.Cell("B10").GetString(), ws.Cell("C10").GetString() });
            // The user part Хомут is listed in the grounding section as 2.2.1.
            Assert.Equal(new[] { "2.2.1", "Хомут" }, new[] { ws.Cell("B14").GetString(), ws.Cell("D14").GetString() });
            // Without prices, nothing is written past the last part row.
            Assert.Equal(14, ws.LastRowUsed().RowNumber());
        }
    }

    [Fact]
    public void ExportToExcel_Prices_BestVisibleList_CostAndTotal()
    {
        // Comments are switched off in settings, so the note column stays empty below.
        var cad = Start(writeComments: false);
        string file = Path.Combine(start.resources, "Спецификация.xlsx");

        ExportToExcel.SpecificationToXLSX(file, Bom(cad), true);

        using (var wb = new XLWorkbook(file))
        {
            IXLWorksheet ws = wb.Worksheet(Res_Strings.BOM);
            Assert.Equal("", ws.Cell("J8").GetString()); // comments left out of the BOM
            // СВ95-3: the hidden archive list rates higher, the visible list rated 10 wins over the one rated 5.
            Assert.Equal(new object[] { 9850.0, 39400.0, new DateTime(2024, 1, 15), "Прайс-лист поставщиков, I кв. 2024 г." },
                new[] { ws.Cell("L5").Value, ws.Cell("M5").Value, ws.Cell("N5").Value, ws.Cell("O5").Value });
            // The cost is quantity times price: 348 for 6 units of tape is 58 each, just as 39400
            // is 4 × 9850 above.
            Assert.Equal(348.0, ws.Cell("M8").Value);
            Assert.Equal(2640.0, ws.Cell("M11").Value);
            // Хомут has no price, so the source column says so in red.
            Assert.Equal(Res_Strings.sp_priceNotFound, ws.Cell("O14").GetString());
            Assert.Equal(XLColor.Red, ws.Cell("O14").Style.Font.FontColor);
            Assert.Equal(Res_Strings.lop_sum + ":", ws.Cell("L17").GetString());
            // The total sums the costs that were found; the part without a price adds nothing.
            Assert.Equal(39400.0 + 348 + 2640, ws.Cell("M17").Value);
            // The total is formatted with two decimals and the "руб." suffix.
            Assert.Equal("#,##0.00 \"руб.\"", ws.Cell("M17").Style.NumberFormat.Format);
        }
    }
}
