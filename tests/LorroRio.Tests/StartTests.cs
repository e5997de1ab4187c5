/*
 * Each test gets a fresh temporary folder holding a copy of the build output's Resources files, a
 * generated userdatabase.xml and a small drawing.xml, and constructing Commands on that folder is
 * the start being tested. Commands fills statics shared by DAL, FactoryDB, IOHelper, ExportToODF
 * and the view models, so the class joins the "LorroRio statics" collection, which keeps xUnit
 * from running it in parallel with the other classes that use them. The constructor and Dispose
 * bracket every test, and UserDatabaseTests reuses the same setup by owning an instance.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Infrastructure.DataSet.Generated;
using QuaraVel.Infrastructure.DataSet.Providers.Zip;
using Xunit;

/// <summary>Start of the plug-in on the seeded MariaDB, in a copy of its resources folder.</summary>
[Collection("LorroRio statics")]
public class StartTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format gives every test instance its own folder, so runs never share or
    /// overwrite each other's files.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "LorroRioStart_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// These fields are internal so that UserDatabaseTests can start Commands on this setup's
    /// folder and facade.
    /// </summary>
    internal readonly string resources;
    private readonly string zip;
    internal readonly CadHost.CadFacade cad;

    public StartTests()
    {
        resources = Path.Combine(folder, "Resources");
        zip = Path.Combine(resources, "database.zip");
        Directory.CreateDirectory(resources);
        // Only top-level files are copied, not subfolders; File.Copy would throw on an existing
        // target, which cannot happen in the freshly created folder.
        foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources")))
            File.Copy(file, Path.Combine(resources, Path.GetFileName(file)));
        // Seeds a version 2.0 file with one anchor favourite of two items and one user part,
        // Хомут, whose heading 99 the first test expects to be reset to 0.
        File.WriteAllText(Path.Combine(resources, "userdatabase.xml"),
            "<Userdatabase><version>2.0</version><blocks>" +
            "<Element type=\"anchor\" name=\"Моя К1\" number=\"\" blockName=\"pole_A\" program=\"LorroRio\"><Specification name=\"FirstTable\">" +
            "<Item name=\"СВ95-3\" count=\"2\" sendInSpecification=\"True\" comment=\"\" />" +
            "<Item name=\"Хомут\" count=\"4\" sendInSpecification=\"True\" comment=\"\" /></Specification></Element></blocks>" +
            "<userElements><DocumentElement><userElements><id_default_heading>99</id_default_heading><id_element>Хомут</id_element>" +
            "<unit>шт.</unit><weight>0.5</weight></userElements></DocumentElement></userElements></Userdatabase>");
        // A minimal drawing, one polyline, is enough for CadFacade to open.
        File.WriteAllText(Path.Combine(folder, "drawing.xml"), "<drawing luprec=\"2\"><polyline>0,0 100,0</polyline></drawing>");
        cad = new CadHost.CadFacade(Path.Combine(folder, "drawing.xml"));
    }

    public void Dispose()
    {
        // Recursive delete also removes the zip and any files the tests wrote.
        Directory.Delete(folder, true);
    }

    [Fact]
    public void Start_LoadsLocalAndUserDatabase_SetsStatics()
    {
        new Commands(cad, resources);
        Assert.True(File.Exists(zip)); // no local database yet: taken from the server and saved
        // The second start finds the zip saved by the first one and loads from it, which is why
        // the mode below is Local.
        new Commands(cad, resources);

        Assert.Equal(QuaraVelDbContextMode.Local, DAL.DbContext.Mode);
        Assert.Same(DAL.DbContext, FactoryDB.DbContext);
        Assert.True(DAL.StructureIsContainedInDatabase("К1"));
        Assert.Contains("Севкабель", FactoryDB.GetSuppliers()); // the location's supplier names survive the local zip
        Assert.Same(cad, IOHelper.CadFacade);
        Assert.Same(FactoryDB.PreferencesRepository, ExportToODF.PreferencesRepository);
        Assert.Equal(resources, IOHelper.ResourcesFolder);
        Assert.Equal(resources, ExportToODF.ResourcesFolder);

        Userdatabase userdatabase = FactoryDB.Userdatabase;
        Assert.Same(userdatabase, StructureDrawingViewModel.Userdatabase);
        Assert.Same(userdatabase, SelectedPole.Userdatabase);
        // Unknown heading reset: the catalogue was loaded before the user database.
        Assert.Equal(0, userdatabase.UserElements.Rows[0].Field<int>("id_default_heading"));
        // The favourite's user part is found: FactoryDB.Userdatabase was set before ReadBlocks.
        StructureDrawingViewModel favourite = Assert.Single(userdatabase.Structures);
        Assert.True(favourite.Parts.Single(p => p.ID_element == "Хомут").IsUserPart);
    }

    [Fact]
    public void FavouriteDeleted_UserDatabaseSaved()
    {
        new Commands(cad, resources);

        FactoryDB.Userdatabase.DeleteStructure("Моя К1");

        Assert.DoesNotContain("Моя К1", File.ReadAllText(Path.Combine(resources, "userdatabase.xml")));
    }

    [Fact]
    public void DownloadCatalogue_ReplacesLocalZip_LoadedBack()
    {
        var commands = new Commands(cad, resources);
        // Overwriting the zip with junk means the reads below can only pass if DownloadCatalogue
        // wrote a new archive.
        File.WriteAllText(zip, "stale");

        commands.DownloadCatalogue();

        // After a download the context stays on the remote source rather than switching to the new
        // local file.
        Assert.Equal(QuaraVelDbContextMode.Remote, DAL.DbContext.Mode);
        // The provider is addressed by a key=value string naming the archive, its password and the
        // XML entry inside it.
        lepDataSet loaded = new ZipDataSetProvider("zip=" + zip + ";password=lep;entry=lep.xml").LoadDataSet<lepDataSet>();
        Assert.Equal(DAL.DbContext.Context.elements.Rows.Count, loaded.elements.Rows.Count);
        // The archive carries the full seeded catalogue, here the five element links of structure
        // К1.
        Assert.Equal(5, loaded.dwgobjects_elements.Select("id_dwgobject = 'К1'").Length);
        // A wrong password must fail inside the zip library, showing that the saved archive is
        // encrypted.
        Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => new ZipDataSetProvider("zip=" + zip + ";password=wrong;entry=lep.xml").LoadDataSet<lepDataSet>());
    }
}
