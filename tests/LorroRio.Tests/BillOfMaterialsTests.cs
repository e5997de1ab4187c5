using System;
using System.Collections.Generic;
using System.Linq;
using LorroRio;
using LorroRio.ViewModels;
using Xunit;
using BillOfMaterials = LorroRio.BillOfMaterials;

[Collection("LorroRio statics")]
public class BillOfMaterialsTests : IDisposable
{
    private readonly StartTests start = new StartTests();

    public void Dispose()
    {
        start.Dispose();
    }

    [Fact]
    public void Numerate_SubsectionsFollowSectionParts()
    {
        // The instance is not kept; the assertions depend only on what its constructor sets up.
        new Commands(start.cad, start.resources);

        var bom = new BillOfMaterials(new List<BaseObjectDrawingViewModel> { FactoryDB.CreateStructureDrawingViewModel("ЗУ-1"),
            FactoryDB.CreateStructureDrawingViewModel("К1") }, true);

        Section poles = bom.Headers.Single(n => n.Name == "Опоры");
        Assert.Equal("1", poles.Number);
        Assert.Equal("1.1", poles.Parts.Single(n => n.Key.ID_element == "СВ95-3").Value);
        // Fittings form a subsection of the poles: they are numbered 1.2, after the poles' own
        // part 1.1, and the next top-level section gets 2.
        Section fittings = Assert.Single(poles.Headers);
        Assert.Equal("1.2", fittings.Number);
        Assert.Equal(new[] { "1.2.1", "1.2.2", "1.2.3", "1.2.4" }, fittings.Parts.OrderBy(n => n.Key.ID_element).Select(n => n.Value));
        Assert.Equal("2", bom.Headers.Single(n => n.Name == "Заземляющие устройства").Number);
    }
}
