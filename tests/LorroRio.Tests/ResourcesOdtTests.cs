/*
 * Exports a one-structure bill of materials with ExportToODF.Specification_to_ODT and reads the
 * result back as a zip, taking the named table from content.xml. The first test compares only the
 * rows added after the template's own rows, and checks that the temp working folder is gone. The
 * second packs a marked language-specific template and checks that the output came from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using LorroRio;
using LorroRio.ViewModels;
using Xunit;
using BillOfMaterials = LorroRio.BillOfMaterials;

/// <summary>The ODT export of the bill of materials of an anchor pole, in a copy of the plug-in's resources folder.</summary>
[Collection("LorroRio statics")]
public class ResourcesOdtTests : IDisposable
{
    /// <summary>
    /// The OpenDocument table namespace. The table, row and cell elements and the name attribute
    /// all belong to it.
    /// </summary>
    private static readonly XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    private static BillOfMaterials Bom()
    {
        // A bill built from a single К1 structure view model.
        return new BillOfMaterials(new List<BaseObjectDrawingViewModel> { FactoryDB.CreateStructureDrawingViewModel("К1") }, true);
    }

    private static XElement Table(string odt)
    {
        using (var zip = new ZipFile(odt))
        using (var content = zip.GetInputStream(zip.GetEntry("content.xml")))
        {
            // Single fails the test if content.xml has no table named Таблица4, or more than one.
            return XElement.Load(content).Descendants(table + "table").Single(t => (string)t.Attribute(table + "name") == "Таблица4");
        }
    }

    [Fact]
    public void Export_FillsTemplateTable_RemovesTempFolder()
    {
        new Commands(start.cad, start.resources);
        string odt = Path.Combine(start.resources, "Спецификация.odt");
        // The template's own rows are counted first, so only appended rows are compared.
        int templateRows = Table(Path.Combine(start.resources, "specification.odt")).Elements(table + "table-row").Count();

        ExportToODF.Specification_to_ODT(odt, Bom());

        // Each appended row is flattened to the texts of its cells.
        var rows = Table(odt).Elements(table + "table-row").Skip(templateRows)
            .Select(r => r.Elements(table + "table-cell").Select(c => c.Value).ToArray()).ToList();
        Assert.Equal(9, rows.Count); // section: blank and title rows, 1 part; subsection: blank and title rows, 4 parts
        Assert.Equal(new[] { "1", "Опоры" }, rows[1].Take(2));
        // Columns 0, 2, 5 and 6 are read here for position, type, unit and quantity.
        Assert.Equal(new[] { "1.1", "СВ95-3", "шт.", "2" }, new[] { rows[2][0], rows[2][2], rows[2][5], rows[2][6] });
        Assert.Equal(new[] { "1.2", "Линейная арматура" }, rows[4].Take(2));
        Assert.Equal(new[] { "1.2.2", "F207", "м", "3" }, new[] { rows[6][0], rows[6][2], rows[6][5], rows[6][6] });
        // The export works in a temp folder under resources, and that folder must be gone
        // afterwards.
        Assert.False(Directory.Exists(Path.Combine(start.resources, "temp")));
    }

    [Fact]
    public void Export_PrefersTemplateOfUiLanguage()
    {
        new Commands(start.cad, start.resources);
        string folder = Path.Combine(start.resources, "ru");
        new FastZip().ExtractZip(Path.Combine(start.resources, "specification.odt"), folder, null);
        File.WriteAllText(Path.Combine(folder, "ru.txt"), "ru");
        // The template is unpacked, marked with a ru.txt entry and repacked as
        // specification_ru.odt. A ru.txt entry in the output then shows which template was used.
        new FastZip().CreateZip(Path.Combine(start.resources, "specification_ru.odt"), folder, true, null);
        string odt = Path.Combine(start.resources, "Спецификация.odt");

        ExportToODF.Specification_to_ODT(odt, Bom());

        using (var zip = new ZipFile(odt))
        {
            Assert.NotNull(zip.GetEntry("ru.txt"));
        }
    }
}
