using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LorroRio;
using Mech;
using PdfSharpCore.Pdf.IO;
using QuaraVel.Core.Repositories;
using Xunit;

/// <summary>
/// The default line of CalculationViewModel(name), built from the seeded catalogue the way Start builds it.
/// FactoryDB.CreateConductor and CreateBranch take a ConductorMechViewModel, which does not load under Mono
/// (its colorCircle field is a WPF Color), so the wires are built here from the same rows and columns.
/// </summary>
[Collection("LorroRio statics")]
public class MechLineTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    private static DataRow Row(string name)
    {
        return FactoryDB.DbContext.Context.conductors.Rows.Find(name);
    }

    private static double Weight(string name)
    {
        return FactoryDB.DbContext.Context.elements.Rows.Find(name).Field<double>("weight");
    }

    [Fact]
    public void DefaultLine_FromSeededCatalogue_WritesSpansIntoOnePdf()
    {
        new Commands(start.cad, start.resources);
        var climat = new LineEnvironment(2, 2, 0, -40, 40, 1, 1, LineEnvironment.TypeOfTerrain.Populated, LineEnvironment.TypeOfTerrainByWind.B);
        var climatWP = (LineEnvironment)climat.Clone();
        climatWP.φ = Math.PI;
        IntermediatePole pole = FactoryDB.CreateIntermediatePole("СВ95-3", FactoryDB.GetAvailableDepths("СВ95-3").First());
        // Tн, H, X of the ConductorMechViewModel defaults (main 7000 N, 7 m, 0.1 m; branch 800 N, 6 m, 25 m span), 400 V for OHLwire.
        DataRow r70 = Row("СИП-4 4х70"), r25 = Row("СИП-4 4х25");
        var conductor = new Conductor("СИП-4 4х70", r70.Field<double>("diameter"), Weight("СИП-4 4х70"), r70.Field<double>("cross_section"),
            r70.Field<double>("elastic_module"), r70.Field<double>("alpha"), r70.Field<double>("Tmax"), r70.Field<double>("Tmax_annual"),
            r70.Field<double>("Tmax_annual"), 7000, 7, 400,
            FactoryDB.LocalizedDataRowRepository.GetLocalizedValue(r70, "clearance_pop", LocalizationType.Location),
            FactoryDB.LocalizedDataRowRepository.GetLocalizedValue(r70, "clearance_unpop", LocalizationType.Location), 0.1);
        Assert.True(conductor.H > conductor.GetClearance(climat.typeOfTerrain));
        var branch = new Branch("СИП-4 4х25", r25.Field<double>("diameter"), Weight("СИП-4 4х25"), r25.Field<double>("cross_section"),
            r25.Field<double>("elastic_module"), r25.Field<double>("alpha"), r25.Field<double>("Tmax"), r25.Field<double>("Tmax_annual"),
            r25.Field<double>("Tmax_annual"), 800, 6, 25);
        var variant = new Variant(new List<Feeder> { new Feeder(new List<Conductor> { conductor }, "1") }, new List<Branch> { branch, branch },
            new[] { new Fitting("SO99+SOT29.10", 1.535, 7.0, 0.0) });
        string file = Path.Combine(start.resources, "Расчет.pdf");

        var pdf = new OutPDF();
        pdf.WriteHeader("Исходные данные", 1);
        climat.WriteToPDF(pdf);
        pole.WriteToPDF(pdf);
        Engine.WriteTableOfWires(variant, climat, pdf);
        Engine.CalculateSagsTable(variant, climat, Enumerable.Range(0, 26).Select(i => 20.0 + 2 * i).ToList(), false, true, pdf);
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
