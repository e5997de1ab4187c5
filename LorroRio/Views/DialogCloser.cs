using System.Windows;

namespace LorroRio.Views
{
    /// <summary>
    /// Defines the <see cref="DialogCloser" />
    /// </summary>
    public static class DialogCloser
    {
        /// <summary>
        /// Defines the DialogResultProperty
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult", typeof(bool?), typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        /// <summary>
        /// The DialogResultChanged
        /// </summary>
        /// <param name="d">The d<see cref="DependencyObject"/></param>
        /// <param name="e">The e<see cref="DependencyPropertyChangedEventArgs"/></param>
        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only windows react. The callback fires only when the value changes, so setting the
            // same value twice does nothing. Assigning DialogResult throws unless the window was
            // opened with ShowDialog.
            if (d is Window window)
                window.DialogResult = e.NewValue as bool?;
        }

        /// <summary>
        /// The SetDialogResult
        /// </summary>
        /// <param name="target">The target<see cref="Window"/></param>
        /// <param name="value">The value<see cref="bool?"/></param>
        public static void SetDialogResult(Window target, bool? value)
        {
            // Code-side setter for the attached value; it goes through the same change callback.
            target.SetValue(DialogResultProperty, value);
        }
    }
}
