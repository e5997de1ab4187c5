/*
 * Holds one part of an object and its specification. Quantity, UseInTheBOM and Comment raise
 * PropertyChanged with their own name on every set, even when the new value equals the old one.
 * All other properties are plain data with no notification. The quantity and weight texts use the
 * shared static Culture, so a change to it affects every Part at once.
 */
using System.ComponentModel;
using System.Globalization;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Деталь (ЭКМ) в составе объекта и спецификации.
    /// Равенство по ссылке: деталь служит ключом словаря и меняется на месте.
    /// </summary>
    public class Part : INotifyPropertyChanged
    {
        /// <summary>
        /// Культура текстов QuantityToString и WeightToString; её задаёт PreferencesRepository по настройкам.
        /// </summary>
        internal static CultureInfo Culture = CultureInfo.CurrentCulture;

        private double quantity;
        private bool useInTheBOM;
        private string comment;

        public string ID_element { get; set; }

        public double Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        public bool UseInTheBOM
        {
            get { return useInTheBOM; }
            set
            {
                useInTheBOM = value;
                OnPropertyChanged("UseInTheBOM");
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public string LongName { get; set; }
        public string Code { get; set; }
        public string Supplier { get; set; }
        public string Unit { get; set; }
        public double Weight { get; set; }
        public decimal Price { get; set; }
        public bool IDnotFound { get; set; }
        public bool IsUserPart { get; set; }
        public int Id_default_heading { get; set; }
        public int Id_group { get; set; }
        public string TargetHeaderName { get; set; }
        public int TargetHeaderOrder { get; set; }

        public string QuantityToString
        {
            // Culture is read on each get, so a culture set later also shows in parts created
            // before it.
            get { return Quantity.ToString(Culture); }
        }

        public string WeightToString
        {
            get { return Weight.ToString(Culture); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string prop)
        {
            // The null-conditional call lets setters run when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
