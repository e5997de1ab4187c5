using System.Data;

namespace QuaraVel.Core.Repositories
{
    /// <summary>
    /// Доступ к локализованным столбцам вида &lt;столбец&gt;_&lt;язык или локация&gt;.
    /// </summary>
    public interface ILocalizedDataRowRepository
    {
        /// <summary>Текст на языке интерфейса; если его нет или он пуст — из базового столбца.</summary>
        string GetLocalizedText(DataRow row, string columnName);

        /// <summary>Имя локализованного столбца, если он есть в таблице, иначе базовое имя.</summary>
        string GetLocalizedColumnName(string columnName, DataTable table, LocalizationType type = LocalizationType.Display);

        /// <summary>Число из локализованного столбца; если его нет или там DBNull — из базового.</summary>
        double GetLocalizedValue(DataRow row, string columnName, LocalizationType type);
    }
}
