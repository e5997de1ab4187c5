/*
 * Tests the group editor, which lays the parts of several poles out as one table. There is one row
 * per part, plus a leading row of pole numbers, and one "pref"+handle column per pole. Edits in
 * the table are saved back into each pole's drawing block, and the table can be exported to the
 * drawing or to an Excel workbook. Each test inserts poles through DrawingObjectTests.Poles and
 * reads the saved blocks back from drawing.xml.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ClosedXML.Excel;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Application.Resources;
using Xunit;

/// <summary>Group editor over the poles of the drawing, as Commands.GroupEditor builds it.</summary>
[Collection("LorroRio statics")]
public class GroupEditorTests : IDisposable
{
    private readonly StartTests start = new StartTests();
    /// <summary>
    /// Remembered so Dispose can restore the working directory that the Excel test changes.
    /// </summary>
    private readonly string folder = Directory.GetCurrentDirectory();

    public void Dispose()
    {
        Directory.SetCurrentDirectory(folder);
        start.Dispose();
    }

    private static DataRowView Row(GroupEditorViewModel editor, string id)
    {
        // Finds the view row for a part by its id; Single throws if the part has no row or has
        // two.
        return editor.DataTbl.DefaultView.Cast<DataRowView>().Single(r => (string)r["item_name"] == id);
    }

    private Dictionary<string, XElement> SavedPoles()
    {
        // Keys saved poles by name; two poles with the same name would make ToDictionary throw.
        return DrawingObjectTests.Drawing(start).Elements("block").Select(b => b.Element("Element")).ToDictionary(e => (string)e.Attribute("name"));
    }

    [Fact]
    public void Table_TotalsAndTypeFilter_DrawnAsSupportsSpecification()
    {
        new Commands(start.cad, start.resources);
        List<StructureDrawingViewModel> poles = DrawingObjectTests.Poles(start, "К1", "П1", "ЗУ-1");

        var editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);

        // The first four columns are fixed, and the pole columns follow, sorted with ЗУ-1 first.
        Assert.Equal(new[] { "ЗУ-1", "К1", "П1" }, editor.DataTbl.Columns.Cast<DataColumn>().Skip(4).Take(3).Select(c => c.Caption));
        Assert.Equal(new[] { "heading", "headingOrder", "longName", "item_name", "total", "unit", "weight" },
            editor.DataTbl.Columns.Cast<DataColumn>().Where(c => !c.ColumnName.StartsWith("pref")).Select(c => c.ColumnName));
        // Totals are held as text in the current culture, hence "7,5" with a comma.
        Assert.Equal("5", Row(editor, "F207")["total"]); // 3 + 2
        Assert.Equal("7,5", Row(editor, "Уголок 50х50х5")["total"]);

        editor.Types.Single(t => t.LocalizedName == "Заземления 0,4 кВ").IsOn = false;
        // Changing a type filter has no effect until the table is rebuilt and assigned again.
        editor.DataTbl = editor.CreateTableOfdwgobjects();
        editor.ExportToDWG.Execute(null);

        Assert.DoesNotContain(editor.DataTbl.Rows.Cast<DataRow>(), r => (string)r["item_name"] == "Уголок 50х50х5");
        XElement table = Assert.Single(DrawingObjectTests.Drawing(start).Elements("table"));
        Assert.Equal("Supports", (string)table.Attribute("name"));
        var rows = table.Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray()).ToList();
        // With the grounding type switched off, the exported table has no ЗУ-1 column.
        Assert.Equal(new[] { "К1", "П1" }, rows[0].Skip(4).Take(2));
        Assert.Equal(new[] { "3", "2", "5" }, rows.Single(r => r[3] == "F207").Skip(4).Take(3));

        poles.Single(p => p.Name == "К1").Number = "10000000001"; // columns by number, digit runs compared as numbers of any length
        poles.Single(p => p.Name == "П1").Number = "9";
        editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);
        // 9 sorts before 10000000001 because the digit runs are compared as numbers; ЗУ-1 stays
        // first.
        Assert.Equal(new[] { "ЗУ-1", "П1", "К1" }, editor.DataTbl.Columns.Cast<DataColumn>().Skip(4).Take(3).Select(c => c.Caption));
    }

    [Fact]
    public void Save_EditsIntoEachPole_InvalidNumberStopsBeforeLaterPoles()
    {
        new Commands(start.cad, start.resources);
        List<StructureDrawingViewModel> poles = DrawingObjectTests.Poles(start, "К1", "П1", "ЗУ-1");
        // Pole columns are named "pref" plus the pole's handle.
        string k1 = "pref" + poles.Single(p => p.Name == "К1").Handle, p1 = "pref" + poles.Single(p => p.Name == "П1").Handle;
        var editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);

        editor.SelectedRow = editor.DataTbl.DefaultView[0];
        editor.DeletePart.Execute(null); // the numbers row stays
        editor.SelectedRow = Row(editor, "F207");
        editor.DeletePart.Execute(null);
        Row(editor, "СВ95-3")[k1] = "1.5";
        // Emptying a cell removes that part from the pole.
        Row(editor, "NC20")[p1] = "";
        editor.DataTbl.Rows[0][k1] = "7";
        // "1x" does not parse, so saving stops at П1, after К1 has already been written.
        Row(editor, "PA1500")[p1] = "1x";
        editor.Save.Execute(null);

        Dictionary<string, XElement> saved = SavedPoles();
        Assert.Equal("7", (string)saved["К1"].Attribute("number"));
        Assert.Equal("1.5", (string)saved["К1"].Descendants("Item").Single(i => (string)i.Attribute("name") == "СВ95-3").Attribute("count"));
        Assert.DoesNotContain(saved["К1"].Descendants("Item"), i => (string)i.Attribute("name") == "F207");
        Assert.Contains(saved["П1"].Descendants("Item"), i => (string)i.Attribute("name") == "F207"); // not saved: its column holds "1x"
        Assert.NotNull(editor.DataTbl.GetChanges());

        // A comma decimal is accepted in the current culture.
        Row(editor, "PA1500")[p1] = "1,0";
        editor.Save.Execute(null);

        saved = SavedPoles();
        // F207 and NC20 are now gone from П1, and both changes are accepted.
        Assert.Equal(new[] { "CS10.3", "ES1500", "PA1500", "СВ95-3" }, saved["П1"].Descendants("Item").Select(i => (string)i.Attribute("name")));
        Assert.Equal(new[] { "7", "", "" }, new[] { "К1", "П1", "ЗУ-1" }.Select(n => (string)saved[n].Attribute("number")));
        Assert.Null(editor.DataTbl.GetChanges());
    }

    [Fact]
    public void Save_PartHeldTwiceOrLeftOutOfBom_EditedAndDeletedWhole()
    {
        new Commands(start.cad, start.resources);
        List<StructureDrawingViewModel> poles = DrawingObjectTests.Poles(start, "К1", "П1");
        StructureDrawingViewModel k1 = poles.Single(p => p.Name == "К1"), p1 = poles.Single(p => p.Name == "П1");
        k1.Parts.Add(FactoryDB.CreatePart("F207", 1, true, "")); // К1 holds F207 as 3 + 1
        k1.Parts.Add(FactoryDB.CreatePart("СВ95-3", 1, true, "")); // and СВ95-3 as 2 + 1
        k1.Parts.Add(FactoryDB.CreatePart("ES1500", 1, false, "")); // left out of the BOM: a blank cell
        p1.Parts.Add(FactoryDB.CreatePart("СВ95-3", 1, false, ""));
        var editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);

        editor.DeletePart.Execute(null); // no row selected
        // К1's two F207 entries are shown summed as 3 + 1.
        Assert.Equal("4", Row(editor, "F207")["pref" + k1.Handle]);
        Row(editor, "F207")["pref" + p1.Handle] = "2.5";
        Row(editor, "ES1500")["pref" + p1.Handle] = "3";
        editor.SelectedRow = Row(editor, "СВ95-3");
        editor.DeletePart.Execute(null);
        editor.Save.Execute(null);

        Dictionary<string, XElement> saved = SavedPoles();
        Func<string, string, string[]> items = (pole, id) => saved[pole].Descendants("Item").Where(i => (string)i.Attribute("name") == id)
            .Select(i => (string)i.Attribute("count") + " " + (string)i.Attribute("sendInSpecification")).ToArray();
        // The two F207 entries are saved back as one item.
        Assert.Equal(new[] { "4 True" }, items("К1", "F207"));
        Assert.Equal(new[] { "1 False" }, items("К1", "ES1500"));
        Assert.Empty(items("К1", "СВ95-3"));
        // Deleting the СВ95-3 row removes both of К1's entries. П1's СВ95-3, which is left out of
        // the BOM, survives.
        Assert.Equal(new[] { "1 False" }, items("П1", "СВ95-3"));
    }

    [Fact]
    public void ExportToExcel_WritesPartsByHeadingWithPoleColumns()
    {
        new Commands(start.cad, start.resources);
        var editor = new GroupEditorViewModel(DrawingObjectTests.Poles(start, "К1", "П1", "ЗУ-1"), FactoryDB.PreferencesRepository, start.cad);
        Directory.SetCurrentDirectory(start.resources); // the save dialog keeps the proposed name in the current folder

        editor.ExportToExcel.Execute(null);

        using (var wb = new XLWorkbook(Path.Combine(start.resources, Res_Strings.BOM + ".xlsx")))
        {
            IXLWorksheet ws = wb.Worksheet("BOM");
            // Pole columns run from C to E, followed by the total in F.
            Assert.Equal(new[] { "ЗУ-1", "К1", "П1", "Всего" }, ws.Range("C1:F1").Cells().Select(c => c.GetString()));
            Assert.Equal(new[] { "Опоры", "Линейная арматура", "Заземляющие устройства" }, new[] { "A4", "A7", "A14" }.Select(a => ws.Cell(a).GetString()));
            // Row 10 is F207: an empty ЗУ-1 cell, then 3 and 2, a total of 5 and the unit in G.
            Assert.Equal(new[] { "F207", "", "3", "2", "5", "м" }, ws.Range("B10:G10").Cells().Select(c => c.GetString()));
        }
    }
}
