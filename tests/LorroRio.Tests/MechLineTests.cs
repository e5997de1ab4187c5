using System;
using System.IO;
using LorroRio;
using LorroRio.ViewModels;
using PdfSharpCore.Pdf.IO;
using Xunit;

/// <summary>
/// The default line of CalculationViewModel(name), calculated from the seeded catalogue by the Run button's command
/// with the three optional tables ticked; the save dialog keeps the proposed name in the current folder.
/// </summary>
[Collection("LorroRio statics")]
public class MechLineTests : IDisposable
{
    private readonly StartTests start = new StartTests();
    private readonly string folder = Directory.GetCurrentDirectory();

    public void Dispose()
    {
        Directory.SetCurrentDirectory(folder);
        start.Dispose();
    }

    [Fact]
    public void DefaultLine_FromSeededCatalogue_WritesSpansIntoOnePdf()
    {
        new Commands(start.cad, start.resources);
        Directory.SetCurrentDirectory(start.resources);
        var vm = new CalculationViewModel("Расчет") { Opts_CalculateClearanceSpan = true, Opts_CalculateWindSpan = true, Opts_CalculateSpansTable = true };

        vm.RunCalculation.Execute(null);

        using (var document = PdfReader.Open(Path.Combine(start.resources, "Расчет.pdf"), PdfDocumentOpenMode.Import))
        {
            Assert.True(document.PageCount >= 5);
        }

        File.Delete(Path.Combine(start.resources, "Расчет.pdf"));
        vm.Opts_Step = 0; // a zero step in the sags table's range: its start span alone
        vm.RunCalculation.Execute(null);
        Assert.True(File.Exists(Path.Combine(start.resources, "Расчет.pdf")));
    }
}
