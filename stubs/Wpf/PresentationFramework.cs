// Stand-in for WPF's PresentationFramework.dll, which Mono lacks: only the types LorroRio touches
// outside its WPF windows (MessageBox, CollectionViewSource, PropertyGroupDescription, the file
// dialogs), so that its start-up, the view models and the Windows Forms jobs load and run under Mono.
// A message box writes its text to the console and answers as a user who confirms. So do the file
// dialogs: a save dialog keeps the file name the code proposes (in the current folder when it names
// none); an open dialog answers with the file named by the environment variable WPF_OPEN_FILE, and
// as a user who cancels when it is not set.
// WPF windows and controls are not here: they still do not run under Mono.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Hand = 16, Question = 32, Exclamation = 48, Asterisk = 64 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine("[{0}] {1}", caption, messageBoxText);
            return button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Data
{
    public class CollectionViewSource
    {
        public object Source { get; set; }

        public ObservableCollection<GroupDescription> GroupDescriptions { get; } = new ObservableCollection<GroupDescription>();
    }

    public class PropertyGroupDescription : GroupDescription
    {
        public PropertyGroupDescription(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            return item.GetType().GetProperty(PropertyName)?.GetValue(item);
        }
    }
}

namespace Microsoft.Win32
{
    // LorroRio's compiled code names the members where WPF declares them: ShowDialog on
    // CommonDialog, FileName, Filter and DefaultExt on FileDialog.
    public abstract class CommonDialog
    {
        public abstract bool? ShowDialog();
    }

    public abstract class FileDialog : CommonDialog
    {
        public string DefaultExt { get; set; }

        public string FileName { get; set; } = string.Empty;

        public string Filter { get; set; }
    }

    public sealed class SaveFileDialog : FileDialog
    {
        public override bool? ShowDialog()
        {
            FileName = Path.GetFullPath(FileName);
            return true;
        }
    }

    public sealed class OpenFileDialog : FileDialog
    {
        public bool Multiselect { get; set; }

        public override bool? ShowDialog()
        {
            FileName = Environment.GetEnvironmentVariable("WPF_OPEN_FILE") ?? string.Empty;
            return FileName.Length > 0;
        }
    }
}
