/*
 * Backs the conductor picker dialog: Wires holds the rows, SelectedConductor the chosen row, and
 * the SelectConductor command sets DialogResult to true only when a row is chosen, which callers
 * check after the dialog closes.
 */
using System.Windows;


using Mech;

namespace LorroRio.ViewModels
{
    public class ConductorsWindowViewModel : BaseViewModel
    {        
        /// <summary>
        /// Выбранный проводник
        /// </summary>
        public ConductorWindowViewModel SelectedConductor { get; set; }

        /// <summary>
        /// Провода, которые извлечены во выборку из БД
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ConductorWindowViewModel> Wires { get; set; }

        private RelayCommand selectConductor;
        public RelayCommand SelectConductor
        {
            get
            {
                return selectConductor ??
                  (selectConductor = new RelayCommand(obj =>
                  {
                      // With nothing selected, DialogResult is left untouched and a message is
                      // shown instead.
                      if (SelectedConductor != null)
                      {
                          this.DialogResult = true;
                      }
                      else
                      {
                          MessageBox.Show("Проводник не выбран");
                      }
                  }));
            }
        }
    }
}
