using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mech;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Pdf.IO;
using Xunit;

public class MechTests
{
    // A hand-made СИП-4 4х70 (SI units): d 36 mm, 1.1 kg/m, S 280 mm², E 62500 N/mm², α 23e-6,
    // Tmax 15 kN, Tmax_сг and vibration limit 10 kN, height 7 m, clearances 6 m / 5 m.
    private static Conductor Wire(double Tн)
    {
        return new Conductor("СИП-4 4х70", 0.036, 1.1, 2.8e-4, 6.25e10, 2.3e-5, 15000, 10000, 10000, Tн, 7, 400, 6, 5, 0.1);
    }

    private static Variant Line(Conductor wire)
    {
        return new Variant(new List<Feeder> { new Feeder(new List<Conductor> { wire }, "1") }, new List<Branch>(),
            new[] { new Fitting("SO99+SOT29.10", 1.535, 7, 0) });
    }

    private static LineEnvironment Climat()
    {
        return new LineEnvironment(2, 2, 0, -40, 40, 1, 1, LineEnvironment.TypeOfTerrain.Populated, LineEnvironment.TypeOfTerrainByWind.B);
    }

    [Fact]
    public void FindRoot_SolvesStateEquationByHand()
    {
        // E = 60000 N/mm², α = 2e-5, L = 50 m. Base: ice at t0 = -5 °C, γ0 = 0.06 N/(m·mm²), σ0 = 60 N/mm².
        // A = σ0 - Eγ0²L²/(24σ0²) - αE(t - t0) = 60 - 6.25 - 6 = 47.75 N/mm² at t = 0 °C;
        // B = Eγ²L²/24 = 5625 (N/mm²)³ for γ = 0.03, and σ²(σ - A) = 2500·2.25 = 5625 gives σ = 50 N/mm².
        var wire = new Conductor("test", 0.01, 1, 1e-4, 6e10, 2e-5, 1, 1, 1, 1, 7, 400, 6, 5, 0);

        Assert.Equal(50e6, wire.FindRoot(50, -5, 6e4, 60e6, 0, 3e4), 0);
        // A weightless wire heated from 1 N/mm² by 40 °C would be slack: A = 1 - 48 < 0, no positive root.
        Assert.Equal(0, wire.FindRoot(50, 0, 0, 1e6, 40, 0));
    }

    [Fact]
    public void CalculateConductor_WithoutInitialMode_Throws()
    {
        // A designer limit Tн = 0 gives σ_p_доп = σ_сг_доп = 0, so no base state is valid.
        var ex = Assert.Throws<Exception>(() => Engine.CalculateConductor(Wire(0), 50, 50, Climat(), 1, 1, new List<double>(), null, false));
        Assert.Equal("Не удалось определить исходный режим", ex.Message);
    }

    [Fact]
    public void ReliabilityFactors_OneFeederUpTo1000V()
    {
        var variant = Line(new Conductor("СИП-2 3х70+1х70", 0.036, 1.1, 2.8e-4, 6.25e10, 2.3e-5, 15000, 10000, 10000, 7000, 7, 1000, 6, 5, 0.1));

        Assert.Equal(0.9, Engine.γ_nw(variant));
        Assert.Equal(0.9, Engine.γ_nг(variant));
    }

    [Fact]
    public void ComputeClearanceSpan_ReturnsLastSpanThatKeepsClearance()
    {
        var wire = Wire(7000);
        var climat = Climat();
        var variant = Line(wire);
        Func<double, double> groundClearance = span => wire.H - Engine.CalculateConductor(wire, span, span, climat,
            Engine.γ_nw(variant), Engine.γ_nг(variant), new List<double>(), null, false).MaxSag;

        double L = Engine.ComputeClearanceSpan(climat, variant, null, false);

        Assert.True(groundClearance(L) >= wire.GetClearance(climat.typeOfTerrain));
        Assert.True(groundClearance(L + 1) < wire.GetClearance(climat.typeOfTerrain));
    }

    [Fact]
    public void Engine_WritesReportToPdf()
    {
        var climat = Climat();
        var climatWP = (LineEnvironment)climat.Clone();
        climatWP.φ = Math.PI;
        var variant = Line(Wire(7000));
        var pole = new IntermediatePole("СВ95-3", 30000, 9.5, 2, 1.1, 900, 0.1, 1, 0.7);
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

        var pdf = new OutPDF();
        pdf.WriteHeader("Исходные данные", 1);
        climat.WriteToPDF(pdf);
        pole.WriteToPDF(pdf);
        Engine.WriteTableOfWires(variant, climat, pdf);
        Engine.CalculateSagsTable(variant, climat, new List<double> { 40, 42.5, 45 }, true, true, pdf);
        Engine.ComputeClearanceSpan(climat, variant, pdf, true);
        Assert.True(Engine.ComputeWindSpan(climat, climatWP, variant, pole, pdf, true) > 0);
        Engine.CalculateSpansTable(new List<Variant> { variant }, pole, climat, pdf);
        Table spans = pdf.document.LastSection.Elements.OfType<Table>().Last();
        Assert.All(spans.Rows.Cast<Row>().SelectMany(r => r.Cells.Cast<Cell>()), c => Assert.True(c.Column.Index + c.MergeRight < spans.Columns.Count));
        pdf.Save(file);

        using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
        {
            Assert.True(document.PageCount >= 5);
        }
        File.Delete(file);
    }
}
