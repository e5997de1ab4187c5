using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroRio;
using LorroRio.ViewModels;
using Mech;
using PdfSharpCore.Pdf.IO;
using Xunit;

/// <summary>
/// The default line of CalculationViewModel(name), calculated from the seeded catalogue the way Start does it,
/// with the three optional tables ticked and the report written where the save dialog would put it.
/// </summary>
[Collection("LorroRio statics")]
public class MechLineTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    [Fact]
    public void DefaultLine_FromSeededCatalogue_WritesSpansIntoOnePdf()
    {
        new Commands(start.cad, start.resources);
        var vm = new CalculationViewModel("Расчет");
        LineEnvironment climat = vm.Climat;
        var climatWP = (LineEnvironment)climat.Clone();
        climatWP.φ = Math.PI;
        IntermediatePole pole = FactoryDB.CreateIntermediatePole(vm.SelectedPole, vm.SelectedDepth);
        var feeders = vm.SavedConductors.OrderBy(n => n.FeederNumber).GroupBy(n => n.FeederNumber)
            .Select(g => new Feeder(g.Select(n => FactoryDB.CreateConductor(n, climat)).ToList(), g.Key.ToString())).ToList();
        Assert.All(feeders.SelectMany(f => f.Conductors), c => Assert.True(c.H > c.GetClearance(climat.typeOfTerrain)));
        var variant = new Variant(feeders, vm.Branches.Select(FactoryDB.CreateBranch).ToList(), vm.Fittings);
        var spans = Enumerable.Range(0, 26).Select(i => vm.Opts_StartSpan + vm.Opts_Step * i).ToList(); // 20..70 by 2
        string file = Path.Combine(start.resources, vm.Name + ".pdf");

        var pdf = new OutPDF();
        pdf.WriteHeader("Исходные данные", 1);
        climat.WriteToPDF(pdf);
        pole.WriteToPDF(pdf);
        Engine.WriteTableOfWires(variant, climat, pdf);
        Engine.CalculateSagsTable(variant, climat, spans, vm.Opts_UseAverageSpan, vm.Opts_WriteSags, pdf);
        double clearanceSpan = Engine.ComputeClearanceSpan(climat, variant, pdf, true);
        double windSpan = Engine.ComputeWindSpan(climat, climatWP, variant, pole, pdf, true);
        Engine.CalculateSpansTable(new List<Variant> { variant }, pole, climat, pdf);
        pdf.Save(file);

        Assert.Equal(7.5, pole.H); // 9.5 m post, 2 m in the ground
        // 7 m suspension above the 5 m clearance leaves 2 m of sag: at 40 °C it is 1.95 m at 62 m, 2.00 m at 63 m.
        Assert.Equal(62, clearanceSpan);
        Assert.True(windSpan > clearanceSpan);
        using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
        {
            Assert.True(document.PageCount >= 5);
        }
    }
}
