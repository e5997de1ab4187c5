/*
 * Covers the user database file, which holds favourites and user parts, as Commands loads it and
 * the user parts editor changes it. Each test owns a StartTests instance, so it starts from that
 * class's seeded userdatabase.xml unless it overwrites the file before constructing Commands.
 * Changes go through FactoryDB.Userdatabase, UserPartsViewModel or the Userdatabase methods, and
 * the tests then read the file into a separate Userdatabase to check what was really written. The
 * cases cover saving parts and preferring them over the catalogue, the capacity limit and
 * validation, adding favourites, converting a 1.1 file, and missing, broken or unknown files.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroRio;
using LorroRio.ViewModels;
using QuaraVel.Core.Entities;
using Xunit;

/// <summary>
/// The user database file (favourites and user parts) and the user parts editor as Commands.UserParts
/// drives it; the window itself and PartIdValidationRule (a WPF ValidationRule) do not load under Mono.
/// </summary>
[Collection("LorroRio statics")]
public class UserDatabaseTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance per test, so every test gets its own folder; Dispose
    /// passes the cleanup on.
    /// </summary>
    private readonly StartTests start = new StartTests();
    /// <summary>
    /// The trailing underscore keeps the property from clashing with System.IO.File.
    /// </summary>
    private string File_ => Path.Combine(start.resources, "userdatabase.xml");

    public void Dispose()
    {
        start.Dispose();
    }

    /// <summary>
    /// Builds an instance separate from FactoryDB.Userdatabase so the assertions see only the
    /// file's contents; Initialize runs before ReadBlocks, the same order Commands uses at start.
    /// </summary>
    private static Userdatabase Reread(string file)
    {
        var userdatabase = new Userdatabase(file);
        userdatabase.Initialize();
        userdatabase.ReadBlocks();
        return userdatabase;
    }

    [Fact]
    public void UserParts_EditedAndSaved_ReadBackAndPreferredOverCatalogue()
    {
        new Commands(start.cad, start.resources);
        Userdatabase userdatabase = FactoryDB.Userdatabase;
        var vm = new UserPartsViewModel(userdatabase.UserElements, FactoryDB.PreferencesRepository);
        // The editor opens with the seeded Хомут row selected, weight 0.5.
        Assert.Equal(0.5, vm.SelectedPart.Weight);
        var part = new UserPartViewModel { ID_element = "СВ95-3", Id_default_heading = 3, LongName = "Моя стойка", Weight = 12.5 };
        // СВ95-3 already exists in the catalogue, so this user part overrides it.
        Assert.True(part.OverridesDBPart);
        vm.UserParts.Add(part);

        vm.SaveCommand.Execute(null);
        Assert.True(vm.DialogResult);
        userdatabase.UserElements = vm.GetUserPartsAsATable(); // as Commands.UserParts does
        userdatabase.Save();

        Userdatabase reread = Reread(File_);
        Assert.Equal("2.0", reread.Version);
        Assert.Equal("Моя К1", Assert.Single(reread.Structures).Name);
        DataRow row = reread.UserElements.Rows.Find("СВ95-3");
        // Columns come back in the order heading, id, long name, two empty texts, unit and weight;
        // the unit is шт. even though the part never set one.
        Assert.Equal(new object[] { 3, "СВ95-3", "Моя стойка", "", "", "шт.", 12.5 }, row.ItemArray);
        // The seeded Хомут row plus the new part gives two rows.
        Assert.Equal(2, reread.UserElements.Rows.Count);

        // The catalogue id now resolves to the user row, so name and weight come from it.
        Part created = FactoryDB.CreatePart("СВ95-3", 2, true, null);
        Assert.True(created.IsUserPart);
        Assert.Equal("Моя стойка", created.LongName);
        Assert.Equal(12.5, created.Weight);
        Assert.Equal(0m, created.Price); // the catalogue's price is not taken
        // The header name is looked up from the user part's heading 3.
        Assert.Equal("Линейная арматура", created.TargetHeaderName);
    }

    [Fact]
    public void UserParts_CapacityDeleteAndValidation()
    {
        // The capacity must be written to settings before Commands starts so that the preferences
        // read 2.
        string settings = Path.Combine(start.resources, "settings.xml");
        XElement xml = XElement.Load(settings);
        xml.Element("UserDBCapacity").Value = "2";
        xml.Save(settings);
        new Commands(start.cad, start.resources);
        var vm = new UserPartsViewModel(FactoryDB.Userdatabase.UserElements, FactoryDB.PreferencesRepository);
        int notified = 0;
        // Counts only the notifications for CanUserAddRows, so the check below sees exactly one
        // change.
        vm.PropertyChanged += (s, e) => notified += e.PropertyName == "CanUserAddRows" ? 1 : 0;

        Assert.True(vm.CanUserAddRows);
        var twin = new UserPartViewModel { ID_element = "Хомут" };
        // The seeded row plus this one reaches the capacity of 2, so adding is switched off.
        vm.UserParts.Add(twin);
        Assert.False(vm.CanUserAddRows);
        Assert.Equal(1, notified); // the grid learns the limit was reached
        vm.SaveCommand.Execute(null);
        Assert.Null(vm.DialogResult); // duplicate id refused

        // A new id removes the duplicate, while the empty unit is meant to be the next reason for
        // refusal.
        twin.ID_element = "Скоба";
        twin.Unit = "";
        vm.SaveCommand.Execute(null);
        Assert.Null(vm.DialogResult); // empty unit refused
        Assert.NotEmpty(((IDataErrorInfo)twin)["Unit"]);
        // A negative weight is an error but zero is accepted, so the lower bound is inclusive.
        twin.Weight = -1;
        Assert.NotEmpty(((IDataErrorInfo)twin)["Weight"]);
        twin.Weight = 0;
        Assert.Empty(((IDataErrorInfo)twin)["Weight"]);

        vm.DeleteCommand.Execute(null); // removes the preselected first row
        Assert.Same(twin, Assert.Single(vm.UserParts));
        // Removing a row drops the count below capacity again, so adding is allowed once more.
        Assert.True(vm.CanUserAddRows);
    }

    [Fact]
    public void Favourite_Added_SavedAndReadBack()
    {
        new Commands(start.cad, start.resources);
        // Copies the catalogue structure К1 and renames it so it can be stored as a new favourite.
        StructureDrawingViewModel structure = FactoryDB.CreateStructureDrawingViewModel("К1");
        structure.Name = "Моя К1 копия";

        FactoryDB.Userdatabase.AddStructure(structure); // saved by the handler Commands attaches

        Userdatabase reread = Reread(File_);
        Assert.True(reread.ContainsStructure("Моя К1 копия"));
        StructureDrawingViewModel stored = reread.Structures.Single(s => s.Name == "Моя К1 копия");
        // Parts are compared in order as id plus quantity, so both the order and the amounts must
        // survive the round trip.
        Assert.Equal(structure.Parts.Select(p => p.ID_element + p.Quantity), stored.Parts.Select(p => p.ID_element + p.Quantity));
        // Adding a favourite leaves the existing user part untouched.
        Assert.Equal(0.5, reread.UserElements.Rows.Find("Хомут").Field<double>("weight"));
    }

    [Fact]
    public void Version11File_ConvertedAndSavedAs20()
    {
        // Builds one row of the 1.1 layout, where each table element repeats its own table name
        // and every row has the comment к.
        Func<string, string, string, string> row = (table, name, count) =>
            "<" + table + "><item_name>" + name + "</item_name><item_count>" + count + "</item_count>" +
            "<sendInSpecification>true</sendInSpecification><comment>к</comment></" + table + ">";
        File.WriteAllText(File_,
            "<Userdatabase><version>1.1</version><blocks><BlockObject><ObjectType>anchor</ObjectType><Name>Старая</Name>" +
            "<Number>5</Number><BlockName>pole_A</BlockName>" +
            "<Table_1><DocumentElement>" + row("Table_1", "СВ95-3", "1") + row("Table_1", "ES1500", "2") + "</DocumentElement></Table_1>" +
            "<Table_2><DocumentElement>" + row("Table_2", "ES1500", "1.5") + row("Table_2", "PA1500", "2") + "</DocumentElement></Table_2>" +
            "</BlockObject></blocks><userElements /></Userdatabase>");

        new Commands(start.cad, start.resources);
        // Save writes the converted content back in the 2.0 layout.
        FactoryDB.Userdatabase.Save();

        Userdatabase reread = Reread(File_);
        Assert.Equal("2.0", reread.Version);
        StructureDrawingViewModel old = Assert.Single(reread.Structures);
        Assert.Equal(new[] { "Старая", "5", "pole_A" }, new[] { old.Name, old.Number, old.BlockName });
        // ES1500 appears in Table_1 with 2 and in Table_2 with 1.5, so it is merged into one part
        // of 3.5 with an empty comment; the other parts keep their comment, and the order follows
        // their first appearance.
        Assert.Equal(new[] { "СВ95-3 1 к", "ES1500 3.5 ", "PA1500 2 к" },
                     old.Parts.Select(p => p.ID_element + " " + p.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.Comment));
    }

    [Fact]
    public void MissingBrokenOrUnknownFile_EmptyData_NothingWritten()
    {
        File.Delete(File_);
        new Commands(start.cad, start.resources);
        Userdatabase userdatabase = FactoryDB.Userdatabase;
        // A missing file leaves version 0.0 and empty data.
        Assert.Equal("0.0", userdatabase.Version);
        Assert.Empty(userdatabase.Structures);
        Assert.Equal(0, userdatabase.UserElements.Rows.Count);
        userdatabase.Save();
        Assert.False(File.Exists(File_)); // Save never creates the file

        // Two rows with the same id_element reject the whole file: the version stays 0.0 and no
        // rows are kept.
        string element = "<userElements><id_element>Хомут</id_element></userElements>";
        File.WriteAllText(File_, "<Userdatabase><version>2.0</version><blocks /><userElements><DocumentElement>" +
                                 element + element + "</DocumentElement></userElements></Userdatabase>");
        Userdatabase duplicate = Reread(File_);
        Assert.Equal("0.0", duplicate.Version);
        Assert.Equal(0, duplicate.UserElements.Rows.Count);

        // Under the unknown version 3.0 the favourites are dropped, but the single user part is
        // still read.
        File.WriteAllText(File_, "<Userdatabase><version>3.0</version><blocks><Element type=\"anchor\" name=\"А\" number=\"\" blockName=\"pole_A\" />" +
                                 "</blocks><userElements>" + "<DocumentElement>" + element + "</DocumentElement></userElements></Userdatabase>");
        Userdatabase unknown = Reread(File_);
        Assert.Empty(unknown.Structures);
        Assert.Equal(1, unknown.UserElements.Rows.Count);
    }
}
