/*
 * Drives the mechanical calculation window's commands end to end. A new calculation is created,
 * edited, saved to a .slm file and opened again. An empty file that is held open is used to check
 * that Save as leaves it untouched.
 */
using System;
using System.IO;
using System.Linq;
using LorroRio;
using LorroRio.ViewModels;
using Xunit;

/// <summary>
/// New / Save / Save as / Open of a mechanical calculation (.slm) through the window's commands. The save dialog keeps
/// the proposed name in the current folder (the resources copy); the open dialog answers with the file in WPF_OPEN_FILE.
/// </summary>
[Collection("LorroRio statics")]
public class MechFileTests : IDisposable
{
    private readonly StartTests start = new StartTests();
    private readonly string folder = Directory.GetCurrentDirectory();

    /// <summary>
    /// xUnit runs this constructor before each test, so every test starts with Commands set up over
    /// a fresh resources copy as the current folder.
    /// </summary>
    public MechFileTests()
    {
        new Commands(start.cad, start.resources);
        Directory.SetCurrentDirectory(start.resources);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(folder);
        // Clearing WPF_OPEN_FILE keeps one test's chosen file from reaching the open dialog in the
        // next.
        Environment.SetEnvironmentVariable("WPF_OPEN_FILE", null);
        start.Dispose();
    }

    [Fact]
    public void NewCalculation_SavedAndOpened_KeepsInputs()
    {
        var window = new MechWindowViewModel();
        window.NewCalculation.Execute(null);
        CalculationViewModel model = window.CurrentModel;
        Assert.StartsWith("Расчет N", model.Name);
        model.SelectedDepth = 2.5;
        model.Climat.WindRegion = 3;
        model.SavedConductors[0].FeederNumber = 2;
        model.AddFitting.Execute(null);
        model.Opts_UseAverageSpan = true;
        // The save dialog proposes the calculation's name in the current folder, so the file is
        // expected here.
        string file = Path.Combine(start.resources, model.Name + ".slm");

        window.SaveCalculation.Execute(null);
        Environment.SetEnvironmentVariable("WPF_OPEN_FILE", file);
        // The open dialog answers with the file named in WPF_OPEN_FILE.
        window.OpenCalculation.Execute(null);
        CalculationViewModel opened = window.CurrentModel;

        Assert.NotSame(model, opened);
        Assert.Equal(model.Name, opened.Name);
        Assert.Equal("СВ95-3", opened.SelectedPole);
        Assert.Equal(2.5, opened.SelectedDepth); // not reset by the pole read before it
        Assert.Equal(new[] { 2.0, 2.5 }, opened.AvailableDepths);
        Assert.Equal(model.Pole_offset_y, opened.Pole_offset_y);
        Assert.Equal(3, opened.Climat.WindRegion);
        Assert.Equal(-40, opened.Climat.tmin);
        Assert.Equal(model.Climat.typeOfTerrainByWind, opened.Climat.typeOfTerrainByWind);
        Assert.Equal(new[] { "СИП-4 4х70 400 2 7" }, opened.SavedConductors.Select(c => c.Name + " " + c.Voltage + " " + c.FeederNumber + " " + c.Y));
        Assert.Equal(new[] { "СИП-4 4х25 25", "СИП-4 4х25 25" }, opened.Branches.Select(c => c.Name + " " + c.Span));
        // Masses are formatted in the invariant culture so the expected strings use a dot.
        Assert.Equal(new[] { "SO99+SOT29.10 1.535", "ТМ10 12" }, opened.Fittings.Select(f => f.Name + " " + f.Mass.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        Assert.True(opened.Opts_UseAverageSpan);
        Assert.Equal(model.Opts_RealSpans, opened.Opts_RealSpans);
        Assert.Equal(new[] { 20.0, 2, 70 }, new[] { opened.Opts_StartSpan, opened.Opts_Step, opened.Opts_EndSpan });
    }

    [Fact]
    public void SaveAs_FileInUse_LeftAsItWas()
    {
        var window = new MechWindowViewModel();
        string file = Path.Combine(start.resources, "Расчет N1.slm"); // the name Save as proposes for the first calculation
        File.WriteAllText(file, string.Empty);

        // The stream shares only reading, so the save cannot open the file for writing.
        using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            window.SaveCalculationAs.Execute(null); // RS.fileAccessDenied shown

        // The file is still empty after the failed save.
        Assert.Equal(0, new FileInfo(file).Length);
    }
}
