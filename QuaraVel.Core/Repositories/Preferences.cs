using System.Globalization;

namespace QuaraVel.Core.Repositories
{
    /// <summary>
    /// Настройки пользователя. Значения по умолчанию действуют, где файл настроек их не задаёт.
    /// </summary>
    public class Preferences
    {
        /// <summary>Код локации (locations.id), суффикс локализованных столбцов.</summary>
        public string Location { get; set; } = "RU";
        /// <summary>Номер верхней папки типовых проектов, раскрываемой при открытии.</summary>
        public string GlobalizedLocation { get; set; } = "CIS";
        /// <summary>Культура чисел; её двухбуквенный язык выбирает язык столбцов.</summary>
        public CultureInfo Culture { get; set; } = CultureInfo.GetCultureInfo("ru-RU");
        /// <summary>Запас длины провода, %.</summary>
        public double AdditionalPercent { get; set; }
        /// <summary>≥0 — число знаков; -1 — вверх до целого; -2 — по точности единиц САПР.</summary>
        public int ConductorRoundingMode { get; set; } = -1;
        public bool WriteCommentsToBOM { get; set; } = true;
        /// <summary>Наибольшее число пользовательских ЭКМ.</summary>
        public int UserDBCapacity { get; set; } = 100;
        public string UserID { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
    }
}
