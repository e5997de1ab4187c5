/*
 * Drives AutomaticPlacementViewModel's OkCommand over the seeded catalogue and the drawing's
 * polyline, wiring CadFacade and the Save callback by hand. OkCommand checks the selected
 * variant's pole names before placing anything. On a refusal, DialogResult stays null, nothing is
 * drawn and Save is not called. On success, poles are numbered along the line and Save runs.
 * PlacementVariant's indexer is tested separately as per-property validation of spans and angles.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Application.Resources;
using Xunit;

/// <summary>
/// Automatic placement of poles along the drawing's polyline (0,0 - 100,0). Commands.AutomaticPlacement
/// shows a WPF window, which Mono cannot: its view model and variants file are set up here as it does.
/// </summary>
[Collection("LorroRio statics")]
public class PlacementTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    /// <summary>
    /// Each drawn pole becomes its name and number attributes joined by a space, in the facade's
    /// order.
    /// </summary>
    private string[] Poles()
    {
        return start.cad.GetObjects().Values.Select(n => (string)n.Attribute("name") + " " + (string)n.Attribute("number")).ToArray();
    }

    [Fact]
    public void OkCommand_PlacesNumberedPoles_VariantsFileRoundTrip()
    {
        new Commands(start.cad, start.resources);
        string file = Path.Combine(start.resources, "placement.xml");
        // The whole view model is serialized, so the round trip covers the variants, the selected
        // name and each pole's flags.
        var serializer = new XmlSerializer(typeof(AutomaticPlacementViewModel));
        var vm = new AutomaticPlacementViewModel { Variants = AutomaticPlacementViewModel.GetDefaultVariants(), SelectedVariantName = "1" };
        vm.CadFacade = start.cad;
        // OkCommand calls Save after placing. Here it writes placement.xml, so the file exists
        // only after a placement succeeds.
        vm.Save = () =>
        {
            using (var stream = File.Create(file))
                serializer.Serialize(stream, vm);
        };

        vm.OkCommand.Execute(null); // the preset's poles are not in the seed catalogue: refused
        Assert.Null(vm.DialogResult);
        Assert.Empty(start.cad.GetObjects());
        Assert.False(File.Exists(file));

        PlacementVariant variant = vm.SelectedVariant;
        variant.Prefix = "Оп.";
        // A chained assignment: both intermediate roles get П1 and both anchor roles get К1.
        variant.IntermediatePole.Name = variant.AngularIntermediatePole.Name = "П1";
        variant.AngularAnchorPole.Name = variant.AnchorPole.Name = "К1";
        variant.DeadEndPole.Name = "Моя К1";
        // With TakenFromUserDB set, the dead-end pole is looked up among the favourites.
        variant.DeadEndPole.TakenFromUserDB = true;
        vm.OkCommand.Execute(null);

        Assert.True(vm.DialogResult);
        // Both ends get the dead-end pole and the middle gets the intermediate one. Numbers run 1
        // to 3 along the polyline, with the prefix in front.
        Assert.Equal(new[] { "Моя К1 Оп.1", "П1 Оп.2", "Моя К1 Оп.3" }, Poles());
        AutomaticPlacementViewModel loaded;
        using (var stream = File.OpenRead(file))
            loaded = (AutomaticPlacementViewModel)serializer.Deserialize(stream);
        // All five variants survive the round trip, not just the selected one.
        Assert.Equal(5, loaded.Variants.Count);
        Assert.Equal("Оп.", loaded.SelectedVariant.Prefix);
        Assert.Equal("П1", loaded.SelectedVariant.IntermediatePole.Name);
        Assert.True(loaded.SelectedVariant.DeadEndPole.TakenFromUserDB);
        // The dead-end pole found among the favourites comes back with NameIsNotFound false.
        Assert.False(loaded.SelectedVariant.DeadEndPole.NameIsNotFound);
    }

    [Fact]
    public void OkCommand_DeadEndPoleLookedUpWhereTaken_CheckedOnlyWhenEndsArePlaced()
    {
        new Commands(start.cad, start.resources);
        bool saved = false;
        var vm = new AutomaticPlacementViewModel { Variants = AutomaticPlacementViewModel.GetDefaultVariants(), SelectedVariantName = "2" };
        vm.CadFacade = start.cad;
        // This only records that Save ran, so a refused OkCommand can be told apart from an
        // accepted one.
        vm.Save = () => saved = true;
        vm.SelectedVariantName = "6"; // no such variant: reported, nothing placed
        vm.OkCommand.Execute(null);
        Assert.Null(vm.DialogResult);
        vm.SelectedVariantName = "2";
        PlacementVariant variant = vm.SelectedVariant;
        // Every non-end role gets a catalogue pole, so only the dead-end pole can cause a refusal.
        variant.IntermediatePole.Name = variant.AngularIntermediatePole.Name = variant.AngularAnchorPole.Name = variant.AnchorPole.Name = "П1";

        variant.DeadEndPole.Name = "К1"; // in the catalogue, not among the favourites
        variant.DeadEndPole.TakenFromUserDB = true;
        // With TakenFromUserDB, only the favourites are searched, and К1 is not there: refused.
        vm.OkCommand.Execute(null);
        Assert.Empty(start.cad.GetObjects());
        variant.DeadEndPole.Name = "Моя К1"; // a favourite, not in the catalogue
        variant.DeadEndPole.TakenFromUserDB = false;
        // Without TakenFromUserDB, only the catalogue is searched, and Моя К1 is not there:
        // refused again.
        vm.OkCommand.Execute(null);
        Assert.Empty(start.cad.GetObjects());
        Assert.False(saved);

        // With neither end placed, the dead-end pole is not checked, so its unknown name no longer
        // blocks placement.
        variant.PlaceStartPole = variant.PlaceEndPole = false;
        vm.OkCommand.Execute(null);

        // Only intermediate poles are placed; the polyline's ends get none.
        Assert.Equal(new[] { "П1 1", "П1 2" }, Poles()); // 35 m spans
        Assert.True(saved);
    }

    [Fact]
    public void PlacementVariant_SpansAndAngleBandsValidated()
    {
        // The indexer takes a property name and returns its error text, which is empty when the
        // value is valid.
        var variant = new PlacementVariant { MaxSegmentLength = 0 };
        Assert.Equal(Res_Strings.ap_SpanMustBePositive, variant["MaxSegmentLength"]);
        // MaxSpanInt is left as constructed and reports the same non-positive error.
        Assert.Equal(Res_Strings.ap_SpanMustBePositive, variant["MaxSpanInt"]);

        variant.MaxSpanInt = 35;
        variant.MaxSpanAngularInt = 35;
        variant.MaxSpanAnc = 50;
        // The intermediate span must be the largest, and 35 against an anchor span of 50 fails.
        Assert.Equal(Res_Strings.ap_IntSpanIsNotTheBiggest, variant["MaxSpanInt"]);
        Assert.Equal(string.Empty, variant["MaxSpanAngularInt"]); // equal to the intermediate span
        // The one conflict is flagged on both sides: the anchor span of 50 exceeds the
        // intermediate 35.
        Assert.Equal(Res_Strings.ap_SpanCanNotExceed, variant["MaxSpanAnc"]);

        Assert.Equal(string.Empty, variant["MaxAngularAnchorAngle"]); // 0 < 30 < 90
        variant.MaxIntermediateAngle = 30;
        variant.MaxAngularAnchorAngle = 91;
        // With the intermediate angle at 30 and the angular anchor at 91, all three angle
        // properties now report errors.
        Assert.Equal(Res_Strings.ap_IntAngleError, variant["MaxIntermediateAngle"]);
        Assert.Equal(Res_Strings.ap_AngIntAngleError, variant["MaxAngularIntermediateAngle"]);
        Assert.Equal(Res_Strings.ap_AngAncAngleError, variant["MaxAngularAnchorAngle"]);
    }
}
