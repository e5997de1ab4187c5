/*
 * Models a conductor drawn in CAD. It takes either the drawn or the manually entered length,
 * applies a multiplier, a percentage allowance and two fixed extra lengths, and rounds the result
 * according to a preferences setting. It shows the same calculation as a readable formula, writes
 * its data to XML and builds a bill of materials. The preferences and the CAD facade come in
 * through the constructor and are read by Length and CalculationText. Every setter goes through
 * the base OnPropertyChanged, which also raises Changed once per notified name.
 */
using System;

using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Repositories;
using System.Xml.Linq;
using QuaraVel.Application.Resources;
using LorroRio.Views;

namespace LorroRio.ViewModels
{
    public class ConductorDrawingViewModel: LinearObjectDrawingViewModel
    {
        #region Поля
        private double additionalPercent;
        /// <summary>
        /// Defaults to 0, so until Multiplier is set, Length is only AdditionalLength1 +
        /// AdditionalLength2, whatever the drawn length.
        /// </summary>
        private int multiplier;
        private double additionalLength1;
        private double additionalLength2;
        private string start;
        private string end;
        #endregion

        #region Свойства
        /// <summary>
        /// Дополнительный процент длины
        /// </summary>
        public double AdditionalPercent
        {
            get { return additionalPercent; }
            set
            {
                additionalPercent = value;
                // CalculationText is also announced because it depends on this value, so one
                // assignment fires Changed twice.
                OnPropertyChanged("AdditionalPercent");
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Кратность
        /// </summary>
        public int Multiplier
        {
            get { return multiplier; }
            set
            {
                multiplier = value;
                OnPropertyChanged("Multiplier");
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Доп.длина 1
        /// </summary>
        public double AdditionalLength1
        {
            get { return additionalLength1; }
            set
            {
                additionalLength1 = value;
                OnPropertyChanged("AdditionalLength1");
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Доп.длина 2
        /// </summary>
        public double AdditionalLength2
        {
            get { return additionalLength2; }
            set
            {
                additionalLength2 = value;
                OnPropertyChanged("AdditionalLength2");
                OnPropertyChanged("CalculationText");
            }
        }

        /// <summary>
        /// Длина объекта
        /// </summary>
        public override double Length
        {
            get
            {
                // The UseRedefLength flag decides whether the manual length replaces the length
                // measured in the drawing.
                double length = UseRedefLength ? Length_redef : Length_dwg;
        
                // Example: length 10, Multiplier 2, AdditionalPercent 5, extra lengths 0.5 and 0.3
                // give 10 * 2 * 1.05 + 0.8 = 21.8.
                double result = length * Multiplier * (1 + AdditionalPercent / 100) + AdditionalLength1 + AdditionalLength2;

                #region Округление
                // A non-negative mode is the number of decimal places kept. Math.Round uses
                // banker's rounding by default, so 2.25 at one place becomes 2.2.
                if (preferences.ConductorRoundingMode >= 0) //если положительное округляем 
                    return Math.Round(result, preferences.ConductorRoundingMode);
                // With mode -1, 21.2 becomes 22.
                if (preferences.ConductorRoundingMode == -1) //округляем в большую сторону
                    return Math.Ceiling(result);
                if (preferences.ConductorRoundingMode == -2) //округляем по точности линейных единиц САПР
                  return Math.Round(result, cadFacade.GetLUPREC());
                #endregion

                // Any other negative mode, such as -3, leaves the value unrounded.
                return result;
            }
        }
        /// <summary>
        /// Вывод формулы на экран
        /// </summary>
        public string CalculationText
        {
            get
            {
                // Numbers and the units word are formatted with the culture from preferences, so
                // the decimal separator follows that setting.
                var culture = preferences.Culture;
                var rm = new System.Resources.ResourceManager(typeof(Res_Strings));
              
                var line1 = UseRedefLength == true ? Length_redef.ToString(culture) : Length_dwg.ToString(culture);
                var line2 = Multiplier.ToString(culture);
                // Shows the factor, not the percent: AdditionalPercent 5 appears as 1.05.
                var line3 = (1 + AdditionalPercent / 100).ToString(culture);
                var line4 = AdditionalLength1.ToString(culture);
                var line5 = AdditionalLength2.ToString(culture);
                // The final figure is Length, so it is already rounded, while the inputs on the
                // left are shown unrounded.
                var line6 = Length.ToString(culture);
                var units = rm.GetString("units_meter", culture);

                // Example with the numbers above: "L = 10 x 2 x 1.05 + 0.5 + 0.3 = 21.8 " followed
                // by the units_meter resource string and ";".
                return "L = " + line1 + " x " + line2 + " x " + line3 + " + " + line4 + " + " + line5 + " = " + line6 + " " + units + ";";
            }
        }
        /// <summary>
        /// Описание трассы проводника из
        /// </summary>
        public string Start
        {
            get { return start; }
            set
            {
                start = value;
                OnPropertyChanged("Start");
            }
        }
        /// <summary>
        /// Описание трассы проводника до
        /// </summary>
        public string End
        {
            get { return end; }
            set
            {
                end = value;
                OnPropertyChanged("End");
            }
        }
        #endregion

        #region Поля
        /// <summary>
        /// MVVM модель работы с настройками 
        /// </summary>
        private readonly Preferences preferences;
        /// <summary>
        /// Фасад для работы с САПР
        /// </summary>
        private readonly ICadFacade cadFacade;
        #endregion

        public ConductorDrawingViewModel(IPreferencesRepository preferencesRepository, ICadFacade cadFacade)
            :base()
        {
            // Preferences are read once here, and Length and CalculationText use this same
            // instance afterwards.
            this.preferences = preferencesRepository.GetPreferences();
            this.cadFacade = cadFacade;
        }

        #region Команды
        private RelayCommand changeWire;

        /// <summary>
        /// Команда на изменения трассы проводника
        /// </summary>
        public RelayCommand ChangeWire
        {
            get
            {
                return changeWire ??
                    (changeWire = new RelayCommand(obj =>
                    {
                        // Opens the picker in conductor mode with no list of IDs to exclude,
                        // unlike the add-part commands.
                        PartsWindowViewModel vm = FactoryDB.CreatePartsWindowViewModel(FactoryDB.PartSelectionMode.SelectConductor);
                        PartsWindow w = new PartsWindow(vm);
                        w.ShowDialog();

                        if (vm.DialogResult == true)
                        {
                            // The chosen part's ID becomes the conductor's Name, and
                            // GetBillOfMaterials later uses it as the conductor's own part ID.
                            Name = vm.SelectedPart.ID;
                            OnChanged();
                        }
                    }));
            }
        }
        #endregion

        #region Xml
        /// <summary>
        /// Преобразование данных объекта в XElement для последующей работы с Xml
        /// </summary>
        /// <returns></returns>
        public override XElement ToXElement()
        {
            // Numbers are written with the en-US culture so the decimal point does not depend on
            // the user's culture. Only the manual length and its flag are stored, not Length_dwg.
            XElement result = new XElement("Conductor");
            result.Add(new XElement("Name", Name));
            // ObjectType must be set before saving, because its ID is read directly.
            result.Add(new XElement("ObjectType", ObjectType.ID));
            result.Add(new XElement("Number", Number));
            result.Add(new XElement("Length_redef", Length_redef.ToString(new System.Globalization.CultureInfo("en-US"))));
            result.Add(new XElement("UseRedefLength", UseRedefLength));
            result.Add(new XElement("AdditionalPercent", AdditionalPercent.ToString(new System.Globalization.CultureInfo("en-US"))));
            result.Add(new XElement("Multiplier", Multiplier.ToString(new System.Globalization.CultureInfo("en-US"))));
            result.Add(new XElement("AdditionalLength1", AdditionalLength1.ToString(new System.Globalization.CultureInfo("en-US"))));
            result.Add(new XElement("AdditionalLength2", AdditionalLength2.ToString(new System.Globalization.CultureInfo("en-US"))));
            result.Add(new XElement("Start", Start));
            result.Add(new XElement("End", End));

            XElement xParts = new XElement("Parts");
            result.Add(xParts);
            foreach (Part part in Parts)
                xParts.Add(new XElement("Part", new XAttribute("name", part.ID_element), new XAttribute("quantity", part.Quantity.ToString(new System.Globalization.CultureInfo("en-US"))),
                    new XAttribute("sendInSpecification", part.UseInTheBOM.ToString(new System.Globalization.CultureInfo("en-US"))), new XAttribute("comment", part.Comment)));

            // Per-meter parts keep their per-meter quantity here; they are multiplied by Length
            // only in GetAllExtraParts.
            XElement xParts_1m = new XElement("Parts_1m");
            result.Add(xParts_1m);
            foreach (Part part in Parts_1m)
                xParts_1m.Add(new XElement("Part", new XAttribute("name", part.ID_element), new XAttribute("quantity", part.Quantity.ToString(new System.Globalization.CultureInfo("en-US"))),
                    new XAttribute("sendInSpecification", part.UseInTheBOM.ToString(new System.Globalization.CultureInfo("en-US"))), new XAttribute("comment", part.Comment)));

            return result;
        }
        #endregion

        /// <summary>
        /// Возвращает список компонентов данного объекта
        /// </summary>
        /// <returns></returns>
        public override ObservableCollection<Part> GetBillOfMaterials()
        {
            // The returned collection is new, so adding the conductor to it does not change Parts
            // or Parts_1m.
            ObservableCollection<Part> parts = GetAllExtraParts();

            // The conductor is listed as a part whose ID is Name and whose quantity is the rounded
            // Length.
            parts.Add(FactoryDB.CreatePart(this.Name, Length, true, string.Empty));

            return parts;
        }


        /// <summary>
        /// Возвращает список всех доп элементов
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<Part> GetAllExtraParts()
        {
            // Copies are made through the factory, so summing quantities below never changes the
            // user's own Part objects.
            ObservableCollection<Part> parts = new ObservableCollection<Part>();
            foreach (Part p in Parts)
            {
                // Parts not marked for the bill of materials, or with quantity 0, are left out.
                if (p.UseInTheBOM == true && p.Quantity != 0)
                {
                    Part _part = FactoryDB.CreatePart(p.ID_element, p.Quantity, p.UseInTheBOM, p.Comment);
                    // Entries with the same ID_element are merged: quantities 2 and 3 for one ID
                    // give a single entry of 5.
                    if (parts.Where(n => n.ID_element == _part.ID_element).Any())
                    {
                        parts.Where(n => n.ID_element == _part.ID_element).First().Quantity += _part.Quantity;
                    }
                    else
                    {
                        parts.Add(_part);
                    }
                }
            }

            foreach (Part p in Parts_1m)
            {
                if (p.UseInTheBOM == true && p.Quantity != 0)
                {
                    // The quantity is per meter, so 0.5 with Length 21.8 gives 10.9. Merging also
                    // adds it to an entry with the same ID from Parts.
                    Part _part = FactoryDB.CreatePart(p.ID_element, p.Quantity * Length, p.UseInTheBOM, p.Comment);
                    if (parts.Where(n => n.ID_element == _part.ID_element).Any())
                    {
                        parts.Where(n => n.ID_element == _part.ID_element).First().Quantity += _part.Quantity;
                    }
                    else
                    {
                        parts.Add(_part);
                    }
                }
            }

            return parts;
        }
    }
}
