/*
 * An editable user part row that validates itself per column through IDataErrorInfo and reports
 * whether its ID_element matches a name known to DAL.
 */
using System;
using System.ComponentModel;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{

    public class UserPartViewModel: BaseViewModel, IDataErrorInfo
    {
        private string id_element;
        public int Id_default_heading { get; set; }
        public string ID_element
        {
            get { return id_element; }
            set
            {
                id_element = value;
                OnPropertyChanged("ID_element");
                // OverridesDBPart is derived from the id, so its change is raised here too,
                // keeping any binding on it current.
                OnPropertyChanged("OverridesDBPart");
            }
        }
        public string LongName { get; set; }
        public string Code { get; set; }
        public string Supplier { get; set; }
        public string Unit { get; set; } = "шт.";
        public double Weight { get; set; }

        /// <summary>
        /// Not cached: each read queries DAL with the current id.
        /// </summary>
        public bool OverridesDBPart => DAL.IsSameNameAsInDatabase(id_element);

        #region [ IDataErrorInfo implementation ]

        /// <summary>
        /// Returns the message for one column or an empty string; only ID_element, Unit and Weight
        /// are checked, and a null or other column name yields empty. A Weight of 0 passes, since
        /// only values below zero fail.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var error = string.Empty;
                if (columnName != null)
                {
                    switch (columnName)
                    {
                        case "ID_element":
                            if (String.IsNullOrEmpty(this.ID_element))
                            {
                                error = String.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_type);
                            }
                            break;
                        case "Unit":
                            if (String.IsNullOrEmpty(this.Unit))
                            {
                                error = String.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_unit);
                            }
                            break;
                        case "Weight":
                            if (this.Weight < 0)
                            {
                                error = String.Format(Res_Strings.valueMustBePositive, Res_Strings.sp_weight);
                            }
                            break;
                    }
                }
                return error;
            }
        }

        /// <summary>
        /// No whole-object error is ever reported; all validation runs per column through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }
        #endregion

    }

}
