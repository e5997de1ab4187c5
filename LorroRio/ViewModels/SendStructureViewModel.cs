/*
 * Carries the inputs of a send-structure dialog: a standard project chosen from an Id-to-name map,
 * a name, a description, a symbol and a type. The properties raise no notifications, and OK sets
 * DialogResult without checking any of them.
 */
using System.Collections.Generic;

namespace LorroRio.ViewModels
{
    public class SendStructureViewModel : BaseViewModel
    {
        public Dictionary<int, string> StandardProjects { get; set; }
        public KeyValuePair<int, string> SelectedStandardProject { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Symbols { get; set; }
        public string SelectedSymbol { get; set; }
        public List<string> Types { get; set; }
        public string SelectedType { get; set; }

        private RelayCommand okCommand;

        public RelayCommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(obj =>
                {
                    DialogResult = true;
                }));

            }
        }
    }
}
