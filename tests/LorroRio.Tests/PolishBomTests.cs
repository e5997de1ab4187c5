using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using LorroRio;
using Xunit;

/// <summary>The bill of the sample drawing's line by poles, built and exported as Commands.BomForPoland does.</summary>
[Collection("LorroRio statics")]
public class PolishBomTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    [Fact]
    public void SampleDrawing_PolesSpansConductorAndGrounding()
    {
        string drawing = Path.Combine(start.resources, "sample.xml");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml"), drawing);
        var cad = new CadHost.CadFacade(drawing);
        new Commands(cad, start.resources);
        string file = Path.Combine(start.resources, "bom.xlsx");

        ExportToExcel.ExportBomForPoland(file, new PolishBom(cad.GetLinesForPolishBom(out LinkedList<StructurePolishBom> unattached), unattached));

        using (var wb = new XLWorkbook(file))
        {
            IXLWorksheet ws = wb.Worksheets.First();
            Func<int, string[]> poles = row => new[] { "K", "M", "O" }.Select(c => ws.Cell(c + row).GetString()).ToArray();
            Assert.Equal(new[] { "1", "2", "3" }, poles(10)); // numbers, in order along the line
            Assert.Equal(new[] { "К1", "П1", "К1" }, poles(11));
            Assert.Equal(new[] { "", "", "24" }, poles(9)); // the line turns at the third pole
            Assert.Equal(new[] { "40", "80" }, new[] { ws.Cell("L5").GetString(), ws.Cell("N5").GetString() }); // spans between them
            Assert.Equal(new[] { "1.1", "5", "2", "1", "2" }, new[] { ws.Cell("B14").GetString(), ws.Cell("F14").GetString() }.Concat(poles(14)));
            Assert.StartsWith("СИП-4 4х70", ws.Cell("D15").GetString());
            Assert.Equal(218.489, ws.Cell("F15").GetDouble(), 3); // the line's length
            Assert.Equal(new[] { "|----", "-----", "----|" }, poles(15));
            // The grounding under the first pole: its number and name, its parts.
            Assert.Equal(new[] { "1", "К1", "ЗУ-1", "12" }, new[] { "K24", "K25", "K27", "K30" }.Select(c => ws.Cell(c).GetString()));
        }
    }
}
