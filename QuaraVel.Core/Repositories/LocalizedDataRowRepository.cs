/*
 * Chooses between a base column and its suffixed localized column in a DataRow, asking for the
 * preferences on every call so the suffix follows the current settings.
 */
using System.Data;

namespace QuaraVel.Core.Repositories
{
    /// <summary>
    /// Локализованные столбцы: &lt;столбец&gt;_&lt;язык&gt; (Display, язык культуры настроек)
    /// и &lt;столбец&gt;_&lt;локация&gt; (Location, Editable). Базовый столбец хранит русский текст.
    /// </summary>
    public class LocalizedDataRowRepository : ILocalizedDataRowRepository
    {
        private readonly IPreferencesRepository preferencesRepository;

        public LocalizedDataRowRepository(IPreferencesRepository preferencesRepository)
        {
            this.preferencesRepository = preferencesRepository;
        }

        public string GetLocalizedText(DataRow row, string columnName)
        {
            // The as-cast yields null for DBNull, so a missing, empty or blank localized value
            // falls back to the base column; with culture ru-RU the column tried first is
            // columnName + "_ru".
            string text = row[GetLocalizedColumnName(columnName, row.Table)] as string;
            return string.IsNullOrWhiteSpace(text) ? row.Field<string>(columnName) : text;
        }

        public string GetLocalizedColumnName(string columnName, DataTable table, LocalizationType type = LocalizationType.Display)
        {
            Preferences preferences = preferencesRepository.GetPreferences();
            // Display uses the two-letter language ("ru" for ru-RU); Location and Editable both
            // use Preferences.Location ("RU" by default).
            string suffix = type == LocalizationType.Display ? preferences.Culture.TwoLetterISOLanguageName : preferences.Location;
            string localizedColumnName = columnName + "_" + suffix;
            return table.Columns.Contains(localizedColumnName) ? localizedColumnName : columnName;
        }

        public double GetLocalizedValue(DataRow row, string columnName, LocalizationType type)
        {
            string localizedColumnName = GetLocalizedColumnName(columnName, row.Table, type);
            // Only DBNull in the localized cell triggers the fallback; a zero there is returned as
            // it stands.
            return row.Field<double>(row.IsNull(localizedColumnName) ? columnName : localizedColumnName);
        }
    }
}
