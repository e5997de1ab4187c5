/*
 * Checks two parts of the core library: picking a localized column or value from a DataRow, and
 * reading an XML preferences file. One shared LocalizedDataRowRepository is built over settings
 * with location PL and culture en-GB. Language columns are therefore expected to end in "_en" and
 * location columns in "_PL". Missing or empty settings elements, and a missing file, fall back to
 * defaults.
 */
using System;
using System.Data;
using System.IO;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Repositories;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// Writes the XML to a new temp file, builds the repository and deletes the file straight away.
    /// The read-back assertions can only pass if the constructor has already read the settings,
    /// because an absent file yields defaults (ru-RU, as the last preferences assertion shows).
    /// </summary>
    private static PreferencesRepository Settings(string xml)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, xml);
        var repository = new PreferencesRepository(file);
        File.Delete(file);
        return repository;
    }

    /// <summary>
    /// Static, so every test in the class shares it; the "_en" suffix these tests expect is the
    /// language part of en-GB.
    /// </summary>
    private static readonly LocalizedDataRowRepository Localized =
        new LocalizedDataRowRepository(Settings("<settings><Location>PL</Location><Culture>en-GB</Culture></settings>"));

    [Fact]
    public void LocalizedText_UsesLanguageColumn_ElseBase()
    {
        var headings = new DataTable();
        headings.Columns.Add("heading");
        headings.Columns.Add("heading_en");
        var userElements = new DataTable();
        userElements.Columns.Add("heading");

        Assert.Equal("Poles", Localized.GetLocalizedText(headings.Rows.Add("Опоры", "Poles"), "heading"));
        // Text in the language column that is blank or whitespace, or DBNull, gives the base
        // column's text; so does a table that lacks the language column.
        Assert.Equal("Опоры", Localized.GetLocalizedText(headings.Rows.Add("Опоры", "  "), "heading"));
        Assert.Equal("Опоры", Localized.GetLocalizedText(headings.Rows.Add("Опоры", DBNull.Value), "heading"));
        Assert.Equal("Опоры", Localized.GetLocalizedText(userElements.Rows.Add("Опоры"), "heading"));
    }

    [Fact]
    public void LocalizedColumnName_SuffixByType()
    {
        var table = new DataTable();
        table.Columns.Add("is_visible");
        table.Columns.Add("is_visible_en");
        table.Columns.Add("is_visible_PL");
        table.Columns.Add("raiting");

        Assert.Equal("is_visible_en", Localized.GetLocalizedColumnName("is_visible", table));
        // Location and Editable both resolve to the location suffix; when no suffixed column
        // exists, as for "raiting", the base name comes back unchanged.
        Assert.Equal("is_visible_PL", Localized.GetLocalizedColumnName("is_visible", table, LocalizationType.Location));
        Assert.Equal("is_visible_PL", Localized.GetLocalizedColumnName("is_visible", table, LocalizationType.Editable));
        Assert.Equal("raiting", Localized.GetLocalizedColumnName("raiting", table, LocalizationType.Location));
    }

    [Fact]
    public void LocalizedValue_FallsBackToBaseOnNull()
    {
        var conductors = new DataTable();
        conductors.Columns.Add("clearance_pop", typeof(double));
        conductors.Columns.Add("clearance_pop_PL", typeof(double));

        Assert.Equal(7.5, Localized.GetLocalizedValue(conductors.Rows.Add(6.0, 7.5), "clearance_pop", LocalizationType.Location));
        Assert.Equal(6.0, Localized.GetLocalizedValue(conductors.Rows.Add(6.0, DBNull.Value), "clearance_pop", LocalizationType.Location));
    }

    [Fact]
    public void Preferences_ReadBackWithCulture_DefaultsForMissing()
    {
        Preferences preferences = Settings("<settings><Culture>pl-PL</Culture><AdditionalPercent>2.5</AdditionalPercent>" +
                                           "<UserDBCapacity></UserDBCapacity><ConnectionString>x</ConnectionString></settings>").GetPreferences();

        Assert.Equal("pl-PL", preferences.Culture.Name);
        Assert.Equal(2.5, preferences.AdditionalPercent);
        // The empty UserDBCapacity element falls back to 100, and the missing Location element
        // falls back to "RU".
        Assert.Equal(100, preferences.UserDBCapacity);
        Assert.Equal("RU", preferences.Location);
        // Количество детали разбирается обратно в культуре настроек, как в GroupEditorViewModel.
        Assert.Equal(1.5, Convert.ToDouble(new Part { Quantity = 1.5 }.QuantityToString, preferences.Culture));
        Assert.Equal("ru-RU", new PreferencesRepository(Path.Combine(Path.GetTempPath(), "absent.xml")).GetPreferences().Culture.Name);
    }
}
