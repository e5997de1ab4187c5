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
    private readonly string folder = Directory.GetCurrentDirectory();

    public void Dispose()
    {
        Directory.SetCurrentDirectory(folder);
        start.Dispose();
    }

    private static DataRowView Row(GroupEditorViewModel editor, string id)
    {
        return editor.DataTbl.DefaultView.Cast<DataRowView>().Single(r => (string)r["item_name"] == id);
    }

    private Dictionary<string, XElement> SavedPoles()
    {
        return DrawingObjectTests.Drawing(start).Elements("block").Select(b => b.Element("Element")).ToDictionary(e => (string)e.Attribute("name"));
    }

    [Fact]
    public void Table_TotalsAndTypeFilter_DrawnAsSupportsSpecification()
    {
        new Commands(start.cad, start.resources);
        List<StructureDrawingViewModel> poles = DrawingObjectTests.Poles(start, "К1", "П1", "ЗУ-1");

        var editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);

        Assert.Equal(new[] { "ЗУ-1", "К1", "П1" }, editor.DataTbl.Columns.Cast<DataColumn>().Skip(4).Take(3).Select(c => c.Caption));
        Assert.Equal(new[] { "heading", "headingOrder", "longName", "item_name", "total", "unit", "weight" },
            editor.DataTbl.Columns.Cast<DataColumn>().Where(c => !c.ColumnName.StartsWith("pref")).Select(c => c.ColumnName));
        Assert.Equal("5", Row(editor, "F207")["total"]); // 3 + 2
        Assert.Equal("7,5", Row(editor, "Уголок 50х50х5")["total"]);

        editor.Types.Single(t => t.LocalizedName == "Заземления 0,4 кВ").IsOn = false;
        editor.DataTbl = editor.CreateTableOfdwgobjects();
        editor.ExportToDWG.Execute(null);

        Assert.DoesNotContain(editor.DataTbl.Rows.Cast<DataRow>(), r => (string)r["item_name"] == "Уголок 50х50х5");
        XElement table = Assert.Single(DrawingObjectTests.Drawing(start).Elements("table"));
        Assert.Equal("Supports", (string)table.Attribute("name"));
        var rows = table.Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray()).ToList();
        Assert.Equal(new[] { "К1", "П1" }, rows[0].Skip(4).Take(2));
        Assert.Equal(new[] { "3", "2", "5" }, rows.Single(r => r[3] == "F207").Skip(4).Take(3));
    }

    [Fact]
    public void Save_EditsIntoEachPole_InvalidNumberStopsBeforeLaterPoles()
    {
        new Commands(start.cad, start.resources);
        List<StructureDrawingViewModel> poles = DrawingObjectTests.Poles(start, "К1", "П1", "ЗУ-1");
        string k1 = "pref" + poles.Single(p => p.Name == "К1").Handle, p1 = "pref" + poles.Single(p => p.Name == "П1").Handle;
        var editor = new GroupEditorViewModel(poles, FactoryDB.PreferencesRepository, start.cad);

        editor.SelectedRow = editor.DataTbl.DefaultView[0];
        editor.DeletePart.Execute(null); // the numbers row stays
        editor.SelectedRow = Row(editor, "F207");
        editor.DeletePart.Execute(null);
        Row(editor, "СВ95-3")[k1] = "1.5";
        Row(editor, "NC20")[p1] = "";
        editor.DataTbl.Rows[0][k1] = "7";
        Row(editor, "PA1500")[p1] = "1x";
        editor.Save.Execute(null);

        Dictionary<string, XElement> saved = SavedPoles();
        Assert.Equal("7", (string)saved["К1"].Attribute("number"));
        Assert.Equal("1.5", (string)saved["К1"].Descendants("Item").Single(i => (string)i.Attribute("name") == "СВ95-3").Attribute("count"));
        Assert.DoesNotContain(saved["К1"].Descendants("Item"), i => (string)i.Attribute("name") == "F207");
        Assert.Contains(saved["П1"].Descendants("Item"), i => (string)i.Attribute("name") == "F207"); // not saved: its column holds "1x"
        Assert.NotNull(editor.DataTbl.GetChanges());

        Row(editor, "PA1500")[p1] = "1,0";
        editor.Save.Execute(null);

        saved = SavedPoles();
        Assert.Equal(new[] { "CS10.3", "ES1500", "PA1500", "СВ95-3" }, saved["П1"].Descendants("Item").Select(i => (string)i.Attribute("name")));
        Assert.Equal(new[] { "7", "", "" }, new[] { "К1", "П1", "ЗУ-1" }.Select(n => (string)saved[n].Attribute("number")));
        Assert.Null(editor.DataTbl.GetChanges());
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
            Assert.Equal(new[] { "ЗУ-1", "К1", "П1", "Всего" }, ws.Range("C1:F1").Cells().Select(c => c.GetString()));
            Assert.Equal(new[] { "Опоры", "Линейная арматура", "Заземляющие устройства" }, new[] { "A4", "A7", "A14" }.Select(a => ws.Cell(a).GetString()));
            Assert.Equal(new[] { "F207", "", "3", "2", "5", "м" }, ws.Range("B10:G10").Cells().Select(c => c.GetString()));
        }
    }
}
