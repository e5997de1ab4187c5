using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace LorroRio.Views
{
    /// <summary>
    /// Set-up shared by the windows and palettes that bind values the user types.
    /// </summary>
    public static class ViewBindings
    {
        /// <summary>
        /// Called by the view's constructor before its DataContext is set (a binding keeps the culture
        /// of its first conversion). Every binding in the view then converts in the UI culture, the one
        /// MechWindow's key filters take the decimal separator from, instead of WPF's default en-US.
        /// </summary>
        public static void Prepare(FrameworkElement view)
        {
            view.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
        }
    }
}
