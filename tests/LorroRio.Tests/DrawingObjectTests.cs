using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Core.Repositories;
using Xunit;

/// <summary>Properties of drawing objects: poles read from the drawing, a conductor and a trench from the catalogue.</summary>
[Collection("LorroRio statics")]
public class DrawingObjectTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets a new StartTests; the
    /// collection attribute keeps these tests from running in parallel over shared statics.
    /// </summary>
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    internal static XElement Drawing(StartTests start)
    {
        // drawing.xml sits in the parent folder of the resources directory.
        return XElement.Load(Path.Combine(Path.GetDirectoryName(start.resources), "drawing.xml"));
    }

    /// <summary>Poles inserted from the palette, then read back as Commands reads a selection.</summary>
    internal static List<StructureDrawingViewModel> Poles(StartTests start, params string[] names)
    {
        foreach (string name in names)
            start.cad.SaveDwgObjectToDwg(FactoryDB.CreateStructureDrawingViewModel(name), EventArgs.Empty);
        // Reflection reaches the private Commands.Structures; if that method is renamed, GetMethod
        // returns null and the Invoke fails.
        return (List<StructureDrawingViewModel>)typeof(Commands).GetMethod("Structures", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { start.cad.GetObjects() });
    }

    /// <summary>Runs a command that ends in Windows Forms message boxes, each answered with the given button.</summary>
    private static void Answer(RelayCommand command, DialogResult answer)
    {
        // A Windows Forms timer ticks on the message loop, which keeps running inside a modal
        // dialog. Every 200 ms each open form is given the answer, which closes a modal one. The
        // timer keeps ticking until Execute returns, so dialogs shown one after another are each
        // answered.
        using (var timer = new Timer { Interval = 200 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.DialogResult = answer;
            };
            timer.Start();
            command.Execute(null);
        }
    }

    [Fact]
    public void PoleProperties_EditedParts_SavedIntoDrawing()
    {
        new Commands(start.cad, start.resources);
        StructureDrawingViewModel pole = Poles(start, "К1").Single();
        pole.Changed += (s, e) => start.cad.SaveDwgObjectToDwg((BaseObjectDrawingViewModel)s, e); // as StructureProperties

        pole.Parts.Single(p => p.ID_element == "F207").Quantity = 4.5;
        pole.Parts.Single(p => p.ID_element == "CS10.3").UseInTheBOM = false;
        pole.SelectedPart = pole.Parts.Single(p => p.ID_element == "NC20");
        pole.DeletePart.Execute(null);

        // The pole is saved on each change under its one handle, so the drawing still holds a
        // single block.
        XElement block = Assert.Single(Drawing(start).Elements("block"));
        var items = block.Descendants("Item").ToDictionary(n => (string)n.Attribute("name"));
        Assert.Equal(new[] { "CS10.3", "F207", "PA1500", "СВ95-3" }, items.Keys);
        // The stored count uses a dot, while the BOM text below shows the same quantity with a
        // comma.
        Assert.Equal("4.5", (string)items["F207"].Attribute("count"));
        Assert.Equal("False", (string)items["CS10.3"].Attribute("sendInSpecification"));
        // CS10.3 is left out of the BOM text, and the deleted NC20 is absent from both.
        Assert.Equal(string.Join(Environment.NewLine, "СВ95-3 - 2 шт.", "F207 - 4,5 м", "PA1500 - 1 шт."), pole.BOM());
    }

    [Fact]
    public void ExportToDWG_OnePoleBOM_SkipsUnusedParts_CommentsByPreference()
    {
        new Commands(start.cad, start.resources);
        StructureDrawingViewModel pole = FactoryDB.CreateStructureDrawingViewModel("П1");
        pole.Parts.Single(p => p.ID_element == "F207").Comment = "на опору";
        pole.Parts.Single(p => p.ID_element == "NC20").Quantity = 0;
        pole.Parts.Single(p => p.ID_element == "ES1500").UseInTheBOM = false;

        pole.ExportToDWG.Execute(null);
        FactoryDB.PreferencesRepository.GetPreferences().WriteCommentsToBOM = false;
        // The second export runs after WriteCommentsToBOM is switched off, producing a second
        // table.
        pole.ExportToDWG.Execute(null);

        var tables = Drawing(start).Elements("table").Select(t => t.Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray())
            .Where(r => r.Length > 2).ToDictionary(r => r[2])).ToList();
        Assert.Equal(2, tables.Count);
        // NC20 (quantity 0) and ES1500 (left out of the BOM) produce no rows.
        Assert.Equal(new[] { "CS10.3", "F207", "СВ95-3" }, tables[0].Keys.OrderBy(k => k));
        Assert.Equal("2", tables[0]["F207"][6]); // 1 + 1 in the catalogue
        Assert.Equal("на опору", tables[0]["F207"][8]);
        Assert.Equal("", tables[1]["F207"][8]);
    }

    [Fact]
    public void AddToFavorites_NewDuplicateAndBlankName()
    {
        new Commands(start.cad, start.resources);
        string file = Path.Combine(start.resources, "userdatabase.xml");
        StructureDrawingViewModel pole = FactoryDB.CreateStructureDrawingViewModel("П1");
        pole.Name = "Моя К1"; // already a favourite: replaced after confirmation

        Answer(pole.AddToFavorites, DialogResult.OK);
        pole.Parts.Clear(); // the favourite is a copy
        pole.Name = "Моя П1";
        Answer(pole.AddToFavorites, DialogResult.OK);
        // A whitespace name is not added as a favourite.
        pole.Name = " ";
        Answer(pole.AddToFavorites, DialogResult.OK);

        Assert.Equal(new[] { "Моя К1", "Моя П1" }, FactoryDB.Userdatabase.Structures.Select(s => s.Name));
        Assert.Equal("pole_P", FactoryDB.Userdatabase.Structures[0].BlockName);
        Assert.Equal(5, FactoryDB.Userdatabase.Structures[0].Parts.Count);
        var saved = new Userdatabase(file);
        saved.Initialize();
        // Rereading the saved file shows that the first favourite kept its five parts after the
        // live pole's parts were cleared.
        saved.ReadBlocks();
        Assert.Equal(new[] { 5, 0 }, saved.Structures.Select(s => s.Parts.Count));
    }

    [Fact]
    public void Conductor_LengthRoundingText_PartsPerMetre()
    {
        new Commands(start.cad, start.resources);
        Preferences preferences = FactoryDB.PreferencesRepository.GetPreferences();
        ConductorDrawingViewModel conductor = FactoryDB.CreateConductorDrawingViewModel("СИП-3 1х50"); // three wires
        conductor.Length_dwg = 10.123;
        conductor.AdditionalPercent = 5;
        conductor.AdditionalLength1 = 0.5;
        conductor.AdditionalLength2 = 0.3;

        // 10.123 × 3 × 1.05 = 31.88745, and adding 0.5 + 0.3 gives 32.68745, shown as 33.
        Assert.Equal("L = 10,123 x 3 x 1,05 + 0,5 + 0,3 = 33 м;", conductor.CalculationText); // 32.68745 rounded up
        preferences.ConductorRoundingMode = 1;
        Assert.Equal(32.7, conductor.Length);
        preferences.ConductorRoundingMode = -2; // the drawing's LUPREC is 2
        Assert.Equal(32.69, conductor.Length);
        // Mode 1 keeps one decimal and −2 takes the drawing's precision, while −3 leaves the
        // length unrounded.
        preferences.ConductorRoundingMode = -3;
        Assert.Equal(32.68745, conductor.Length, 9);

        preferences.ConductorRoundingMode = -1;
        conductor.UseRedefLength = true;
        conductor.Length_redef = 20; // 20 x 3 x 1.05 + 0.8 = 63.8 -> 64
        conductor.Parts.Add(FactoryDB.CreatePart("F207", 2, true, ""));
        conductor.Parts_1m.Add(FactoryDB.CreatePart("F207", 1, true, ""));
        conductor.Parts_1m.Add(FactoryDB.CreatePart("NC20", 0.5, true, ""));
        conductor.Parts_1m.Add(FactoryDB.CreatePart("ES1500", 1, false, ""));

        var bom = conductor.GetBillOfMaterials();
        Assert.Equal(new[] { "F207", "NC20", "СИП-3 1х50" }, bom.Select(p => p.ID_element));
        // Per-metre parts scale with the rounded length of 64. F207 is 2 + 1 × 64 = 66 and NC20 is
        // 0.5 × 64 = 32. ES1500 is not in the BOM, and the conductor itself is listed last with
        // 64.
        Assert.Equal(new[] { 66, 32, 64.0 }, bom.Select(p => p.Quantity));
    }

    [Fact]
    public void Trench_StandardAndCustom_VolumesAndSand()
    {
        new Commands(start.cad, start.resources);
        TrenchDrawingViewModel trench = FactoryDB.CreateTrenchDrawingViewModel("ТК-10-1");
        Assert.Equal("Т-2", trench.Name); // 0.6 x 0.8, sand 0.3
        Assert.True(trench.IsStandard);
        // Per 100 m: digging 0.6 × 0.8 × 100 = 48, sand 0.3 × 0.6 × 100 = 18, and backfilling 48 −
        // 18 = 30.
        Assert.Equal(new[] { 48, 30, 18.0 }, new[] { trench.Digging_100m, trench.Backfilling_100m, trench.AmountOfSand_100m });
        trench.Length_dwg = 100;
        var bom = trench.GetBillOfMaterials();
        Assert.Equal(new[] { "Песок", "Кирпич М100", "ЛСЭ-150" }, bom.Select(p => p.ID_element));
        Assert.Equal(new[] { 18, 800, 100.0 }, bom.Select(p => Math.Round(p.Quantity, 9)));

        trench.TiltAngle = 45; // walls widen by the depth on each side
        // The top width grows to 0.6 + 2 × 0.8 = 2.2, and the mean width 1.4 × 0.8 × 100 gives
        // 112. The sand layer widens from 0.6 to 1.2 for a mean of 0.9, and 0.9 × 0.3 × 100 gives
        // 27. Backfilling is 112 − 27 = 85.
        Assert.Equal(new[] { 112, 85, 27.0 }, new[] { trench.Digging_100m, trench.Backfilling_100m, trench.AmountOfSand_100m });

        trench.IsNotStandard = true;
        trench.Width = 1;
        // string.Format uses the current culture, matching how the name itself formats its
        // decimals.
        Assert.Equal(string.Format("{0}x{1}x{2}", 1, 0.8, 0.3), trench.Name);
        Assert.Equal(144, trench.Digging_100m); // 0.8 x (1 + 0.8)
        trench.SelectedStandardTrench = "Т-3"; // remembered only while custom
        Assert.Equal(1, trench.Width);
        trench.IsStandard = true;
        Assert.Equal("Т-3", trench.Name);
        Assert.Equal(new[] { 0.8, 1 }, new[] { trench.Width, trench.Depth });
        trench.SelectedStandardTrench = "Т-9";
        // An unknown standard name turns the trench back into a custom one.
        Assert.Equal("Not found!", trench.Name);
        Assert.False(trench.IsStandard);
    }

    private static List<BaseObjectDrawingViewModel> DrawingObjects(Dictionary<string, XElement> selection)
    {
        // Calls the private Commands.DrawingObjects the same way Poles reaches Structures.
        return (List<BaseObjectDrawingViewModel>)typeof(Commands).GetMethod("DrawingObjects", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { selection });
    }

    /// <summary>The object data stored on a block of the drawing.</summary>
    private XElement ObjectData(string handle)
    {
        // Single throws unless exactly one block has the handle and it holds exactly one child
        // element.
        return Drawing(start).Elements("block").Single(b => (string)b.Attribute("handle") == handle).Elements().Single();
    }

    /// <summary>A conductor and two trenches read from the drawing as StructureProperties reads them, edited in the palette, saved and read back.</summary>
    [Fact]
    public void ConductorAndTrench_FromDrawing_EditedSaved_ReadBackWhole()
    {
        new Commands(start.cad, start.resources);
        start.cad.InsertConductorToDrawing("СИП-4 4х70");
        start.cad.InsertTrenchToDrawing("ТК-10-1");
        start.cad.InsertTrenchToDrawing("ТК-10-1");
        List<BaseObjectDrawingViewModel> read = DrawingObjects(start.cad.GetObjects());
        // The order of objects read back is assumed to follow insertion order: the conductor, then
        // the two trenches.
        var conductor = (ConductorDrawingViewModel)read[0];
        var standard = (TrenchDrawingViewModel)read[1];
        var custom = (TrenchDrawingViewModel)read[2];
        Assert.Equal("Т-2", standard.SelectedStandardTrench);
        foreach (var item in read)
        {
            Assert.Equal(ObjectData(item.Handle).ToString(), item.ToXElement().ToString()); // the inserted objects read back whole
            item.PropertyChanged += delegate { }; // the palette's bindings
            item.Changed += (s, e) => start.cad.SaveDwgObjectToDwg((BaseObjectDrawingViewModel)s, e);
        }

        // No explicit save follows these edits; each change raises Changed, and the handler above
        // writes the object into the drawing.
        conductor.Parts_1m.Add(FactoryDB.CreatePart("F207", 0.5, false, "скоба"));
        conductor.Length_redef = 12.5;
        conductor.UseRedefLength = true;
        conductor.Multiplier = 2;
        conductor.AdditionalPercent = 2.5;
        conductor.End = "Оп. 5";
        standard.TiltAngle = 45;
        standard.Parts_1m[0].Quantity = 9; // a restored part still saves its edits
        custom.IsNotStandard = true;
        custom.Width = 1.2;
        custom.SandLayer = 0.25;

        // Each object's XML must match both its stored block data and a fresh read of the drawing.
        List<BaseObjectDrawingViewModel> back = DrawingObjects(start.cad.GetObjects());
        for (int i = 0; i < read.Count; i++)
        {
            string xml = read[i].ToXElement().ToString();
            Assert.Equal(xml, ObjectData(read[i].Handle).ToString());
            Assert.Equal(xml, back[i].ToXElement().ToString());
        }
    }
}
