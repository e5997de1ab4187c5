using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace LorroRio.Views
{
    /// <summary>
    /// Set-up shared by the windows and palettes that bind values the user types.
    /// </summary>
    public static class ViewBindings
    {
        /// <summary>
        /// Called by the view's constructor before its DataContext is set, so that the first conversion
        /// already has it. Every binding in the view then converts in the UI culture, the one
        /// MechWindow's key filters take the decimal separator from, instead of WPF's default en-US.
        /// A text box updates its source when it loses focus, which an IsDefault button run by Enter
        /// or a menu item (a focus scope of its own) does not make it do; so a button's or menu item's
        /// Click, raised before its command runs, first pushes the focused text box's text.
        /// </summary>
        public static void Prepare(FrameworkElement view)
        {
            view.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            RoutedEventHandler push = (s, e) => (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(view)) as TextBox)
                ?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            view.AddHandler(ButtonBase.ClickEvent, push, true);
            view.AddHandler(MenuItem.ClickEvent, push, true);
        }
    }
}
