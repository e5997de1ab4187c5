using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using QuaraVel.Core.Entities;

namespace QuaraVel.Core.Repositories
{
    /// <summary>
    /// Настройки из файла &lt;settings&gt; с элементом на каждое свойство Preferences (числа в инвариантной культуре).
    /// Отсутствующие или пустые элементы оставляют значения по умолчанию, чужие элементы пропускаются.
    /// </summary>
    public class PreferencesRepository : IPreferencesRepository
    {
        private readonly Preferences preferences = new Preferences();

        public PreferencesRepository(string settingsFile)
        {
            if (File.Exists(settingsFile))
            {
                XElement root = XDocument.Load(settingsFile).Root;
                foreach (var property in typeof(Preferences).GetProperties())
                {
                    string value = (string)root.Element(property.Name);
                    if (string.IsNullOrWhiteSpace(value))
                        continue;
                    value = value.Trim();
                    property.SetValue(preferences, property.PropertyType == typeof(CultureInfo)
                                                       ? CultureInfo.GetCultureInfo(value)
                                                       : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            // Количество и вес детали выводятся в культуре настроек, чтобы их можно было разобрать обратно.
            Part.Culture = preferences.Culture;
        }

        public Preferences GetPreferences()
        {
            return preferences;
        }
    }
}
