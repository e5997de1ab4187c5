/*
 * Window bound to a given view model that keeps its calculation button disabled while any bound
 * field reports a validation error. It also filters the characters typed into numeric text boxes,
 * using the UI culture's decimal separator.
 */
namespace LorroRio.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для MechWindow.xaml
    /// </summary>
    public partial class MechWindow : Window
    {
        /// <summary>
        /// Net count of active validation errors: two invalid fields give 2, and fixing one leaves
        /// 1, so the button stays disabled.
        /// </summary>
        private int errorCount;

        public MechWindow(object viewModel)
        {
            this.InitializeComponent();
            ViewBindings.Prepare(this);
            this.DataContext = viewModel;
            // Validation.ErrorEvent bubbles up from child elements, so one window-level handler
            // sees the errors of every field.
            this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(this.OnErrorEvent));
        }

        private void OnErrorEvent(object sender, RoutedEventArgs e)
        {
            var args = e as ValidationErrorEventArgs;
            if (args == null)
            {
                throw new Exception("Unexpected event args");
            }

            switch (args.Action)
            {
                case ValidationErrorEventAction.Added:
                    this.errorCount++;
                    break;
                case ValidationErrorEventAction.Removed:
                    this.errorCount--;
                    break;
                default:
                    throw new Exception("Unknown action");
            }

            this.btn_RunCalculation.IsEnabled = this.errorCount == 0;
        }

        private void Tb_PreviewTextInput_NumbersOnly(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the character from reaching the text box; only digits, the
            // separator and "-" get through this check.
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator && e.Text != "-")
            {
                e.Handled = true;
            }

            var txtBox = e.OriginalSource as TextBox;
            // Blocks a second decimal separator, so "1,5" cannot become "1,5,".
            if (e.Text == decimalSeparator && txtBox.Text.Contains(decimalSeparator))
            {
                e.Handled = true;
            }
        }

        private void Tb_PreviewTextInput_PositiveNumbersOnly(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator)
            {
                e.Handled = true;
            }

            var txtBox = e.OriginalSource as TextBox;
            if (e.Text == decimalSeparator && txtBox.Text.Contains(decimalSeparator))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// There is no single-separator check here, so a list such as 1.5;2.5, with one separator
        /// per value, is accepted.
        /// </summary>
        private void Tb_PreviewTextInput_PositiveNumbersAndSemicolons(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator && e.Text != ";")
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Read from CurrentUICulture when the window is constructed, for example "," under a
        /// Russian UI culture, so later culture changes are not picked up.
        /// </summary>
        private readonly string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator;
    }
}
