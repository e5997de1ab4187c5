/*
 * Tests the structure palette's catalogue and favourites trees and its insert and delete-favourite
 * commands, then the conductor tree and the trench list, all over the catalogue StartTests seeds.
 * Each test first constructs Commands with the shared CadFacade and resources folder, because the
 * palettes read the catalogue after that. Picks are fed straight into the facade, and their
 * results are read back through GetObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Application.Resources;
using Xunit;

/// <summary>
/// The structure palette, the conductor palette and the trench list over the seeded catalogue. Their
/// windows do not run in tests: what a pick does is called as Commands wires it.
/// </summary>
[Collection("LorroRio statics")]
public class PaletteTests : IDisposable
{
    /// <summary>
    /// Each test gets its own StartTests. The "LorroRio statics" collection makes xUnit run these
    /// tests one at a time with the other classes that share those statics.
    /// </summary>
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    [Fact]
    public void StructurePalette_CatalogueFoldersLinksAndFavourites()
    {
        new Commands(start.cad, start.resources); // no local catalogue yet: read from the server
        // The first palette's root is a MainDBServer. Only after the second Commands construction
        // below does the palette find a local MainDB.
        Assert.IsType<MainDBServer>(new PaletteInsertStructureViewModel(false).Items[0]);
        new Commands(start.cad, start.resources);

        var palette = new PaletteInsertStructureViewModel(false);

        MainDB main = Assert.IsType<MainDB>(palette.Items[0]);
        // The expected name is built from the same localized pattern and the database version, so
        // the check holds in any UI language.
        Assert.Equal(string.Format(Res_Strings.localDBname, DAL.DbContext.DataBaseVersion), main.Name);
        // The only top folder (RU) is skipped: its projects by icon, then number (the archive is not downloaded).
        Assert.Equal(new[] { "27.0002", "3.407-150" }, main.Items.Select(n => n.Name.Split(' ')[0]));
        Assert.IsType<FolderLV>(main.Items[0]);
        var p1 = (StructurePaletteViewModel)main.Items[0].Items.Single(n => n.Name == "П1");
        // The files of П1 are listed with the DWG before the PDF.
        Assert.Equal(new[] { typeof(FileDWG), typeof(FilePDF) }, p1.Files.Select(n => n.GetType()));
        Favorites favorites = Assert.IsType<Favorites>(palette.Items[1]);
        // Calling Single twice checks both counts: one folder, holding one structure. It also
        // reaches that structure's name.
        Assert.Equal("Моя К1", Assert.Single(Assert.Single(favorites.Items).Items).Name);
        Assert.Equal(new[] { "ЗУ-1" }, main.Items[1].Items.Select(n => n.Name));
        // This is the same folder as above, but the palette is built with true, so ЗУ-1 drops out.
        Assert.Empty(new PaletteInsertStructureViewModel(true).Items[0].Items[1].Items); // poles only
    }

    [Fact]
    public void StructurePalette_InsertsIntoDrawing_DeletedFavouriteGone()
    {
        new Commands(start.cad, start.resources);
        var palette = new PaletteInsertStructureViewModel(false);
        // Commands.InsertStructure's two subscriptions.
        palette.DwgObjectSelected += (s, e) => start.cad.SaveDwgObjectToDwg(FactoryDB.CreateStructureDrawingViewModel((string)s), EventArgs.Empty);
        // Each handler turns the picked name, passed as the sender, into a drawing view model and
        // saves it. Catalogue picks and favourite picks go through different FactoryDB factories.
        palette.UserDwgObjectSelected += (s, e) => start.cad.SaveDwgObjectToDwg(FactoryDB.CreateUserStructureDrawingViewModel((string)s), EventArgs.Empty);

        palette.InsertStructure.Execute("П1");
        palette.InsertUserStructure.Execute("Моя К1");

        Assert.Equal(new[] { "pole_P П1", "pole_A Моя К1" },
            start.cad.GetObjects().Values.Select(n => (string)n.Attribute("blockName") + " " + (string)n.Attribute("name")));
        // The inserted П1 block carries its parts as Item descendants, and СВ95-3 is among them.
        Assert.Contains(start.cad.GetObjects().Values.First().Descendants("Item"), n => (string)n.Attribute("name") == "СВ95-3");

        palette.DeleteUserStructure.Execute("Моя К1"); // confirmed
        // The tree is rebuilt after the delete, so Items[1] shows the favourites as they now
        // stand.
        palette.UpdateTreeView();

        Assert.Empty(palette.Items[1].Items);
        // A deleted favourite can no longer be looked up, so inserting it throws instead of doing
        // nothing.
        Assert.Throws<KeyNotFoundException>(() => palette.InsertUserStructure.Execute("Моя К1"));
    }

    [Fact]
    public void ConductorPaletteAndTrenchList_InsertIntoDrawing()
    {
        new Commands(start.cad, start.resources);
        DAL.DbContext.Context.elements.Rows.Add("СИП-4 4х35", 48, 2, null, null, null, "м", null, null, true); // not in conductors
        var root = new TreeNode(Res_Strings.cablesWires);

        // Fills root with two levels: group nodes by Text, and conductor nodes that carry the
        // conductor name in Tag. The row added above is absent from the expected tree.
        DAL.PopulateTree(47, root);
        // This is the second conductor of the first group, СИП-4 4х70 by the assertions below.
        start.cad.InsertConductorToDrawing((string)root.Nodes[0].Nodes[1].Tag);
        // The last trench name is ТК-10-2. Its drawn object's Name element reads Т-3.
        start.cad.InsertTrenchToDrawing(DAL.GetNamesOfTrenches().Last());

        Assert.Equal(new[] { "Провода самонесущие изолированные 0,4 кВ", "Провода самонесущие изолированные 10 кВ" },
            root.Nodes.Cast<TreeNode>().Select(n => n.Text));
        Assert.Equal(new[] { "СИП-4 4х25", "СИП-4 4х70" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => (string)n.Tag));
        Assert.Equal(new[] { "ТК-0,4-1", "ТК-10-1", "ТК-10-2" }, DAL.GetNamesOfTrenches());
        // Objects are compared by position: the conductor first, the trench second.
        var objects = start.cad.GetObjects().Values.ToList();
        Assert.Equal("СИП-4 4х70", (string)objects[0].Element("Name"));
        Assert.Equal("OHLwire", (string)objects[0].Element("ObjectType"));
        Assert.Equal("Т-3", (string)objects[1].Element("Name"));
        Assert.Equal("0.8", (string)objects[1].Element("Width"));
        // Parts_1m lists the trench's per-metre parts by their name attribute.
        Assert.Equal(new[] { "Кирпич М100", "ЛСЭ-150" }, objects[1].Element("Parts_1m").Elements().Select(n => (string)n.Attribute("name")));
    }
}
