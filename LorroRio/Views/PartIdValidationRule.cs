/*
 * Validation rule that rejects a part id already used by an item of the bound collection.
 */
namespace LorroRio.Views
{
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Globalization;
    using QuaraVel.Application.Resources;
    using ViewModels;
    using System.Collections.ObjectModel;

    public class PartIdValidationRule : ValidationRule
    {
        public CollectionViewSource CurrentCollection { get;set; }
        /// <summary>
        /// Compares value.ToString() with each item's ID_element, case-sensitively. A null value
        /// passes, and Source must be an ObservableCollection&lt;UserPartViewModel&gt; or the cast
        /// throws.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)

        {

            if (value != null)
            {
                var id_part = value.ToString();

                var col = (ObservableCollection<UserPartViewModel>)CurrentCollection.Source;

                foreach (var item in col)
                {
                    if (item.ID_element ==id_part)
                        return new ValidationResult(false, string.Format(Res_Strings.valueMustBeUnique,Res_Strings.sp_type));
                }

            }

            return ValidationResult.ValidResult;
        }
    }
}
