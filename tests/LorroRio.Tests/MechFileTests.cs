using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using LorroRio;
using LorroRio.ViewModels;
using Xunit;

/// <summary>
/// New / Save / Open of a mechanical calculation (.slm). The file dialogs do not run under Mono: Save goes
/// through the method both save commands call with the dialog's path, Open reads the file as its command does.
/// </summary>
[Collection("LorroRio statics")]
public class MechFileTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    /// <summary>What Save / Save as do with the path their dialog returns (the commands themselves need
    /// Microsoft.Win32.SaveFileDialog, which the PresentationFramework stand-in lacks).</summary>
    private static bool Save(MechWindowViewModel window, string file)
    {
        return (bool)typeof(MechWindowViewModel).GetMethod("SaveCalculationToFile", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(window, new object[] { file, window.CurrentModel });
    }

    private static CalculationViewModel Open(string file)
    {
        using (var fs = File.OpenRead(file))
            return new XmlSerializer(typeof(CalculationViewModel)).Deserialize(fs) as CalculationViewModel;
    }

    [Fact]
    public void NewCalculation_SavedAndOpened_KeepsInputs()
    {
        new Commands(start.cad, start.resources);
        var window = new MechWindowViewModel();
        window.NewCalculation.Execute(null);
        CalculationViewModel model = window.CurrentModel;
        Assert.StartsWith("Расчет N", model.Name);
        model.SelectedDepth = 2.5;
        model.Climat.WindRegion = 3;
        model.SavedConductors[0].FeederNumber = 2;
        model.AddFitting.Execute(null);
        model.Opts_UseAverageSpan = true;
        string file = Path.Combine(start.resources, model.Name + ".slm");

        Assert.True(Save(window, file));
        CalculationViewModel opened = Open(file);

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
        Assert.Equal(new[] { "SO99+SOT29.10 1.535", "ТМ10 12" }, opened.Fittings.Select(f => f.Name + " " + f.Mass.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        Assert.True(opened.Opts_UseAverageSpan);
        Assert.Equal(model.Opts_RealSpans, opened.Opts_RealSpans);
        Assert.Equal(new[] { 20.0, 2, 70 }, new[] { opened.Opts_StartSpan, opened.Opts_Step, opened.Opts_EndSpan });
    }

    [Fact]
    public void Save_FileInUse_LeftAsItWas()
    {
        new Commands(start.cad, start.resources);
        var window = new MechWindowViewModel();
        string file = Path.Combine(start.resources, "busy.slm");
        File.WriteAllText(file, string.Empty);

        using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.False(Save(window, file)); // RS.fileAccessDenied shown

        Assert.Equal(0, new FileInfo(file).Length);
    }
}
