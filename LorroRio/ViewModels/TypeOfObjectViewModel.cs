/*
 * Holds one object type's localized name and an on/off mark for binding. Setting IsOn raises its
 * change event, and the constructor assigns through the property, so construction notifies too.
 */
using System.Data.SqlClient;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Core.Repositories;
using System.Windows;

namespace LorroRio.ViewModels
{
    /// <summary>Вид объекта.</summary>
    public class TypeOfObjectViewModel : BaseViewModel
    {
        private bool isOn;

        /// <summary>Локализованное название типа объекта.</summary>
        public string LocalizedName { get; set; }
        /// <summary>Отметка.</summary>
        public bool IsOn
        {
            get => isOn;
            set
            {
                isOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        public TypeOfObjectViewModel(string name, bool isOn)
        {
            LocalizedName = name;
            IsOn = isOn;
        }
        private RelayCommand filterTable;
        public RelayCommand FilterTable
        {
            get
            {
                return filterTable ??
                    (filterTable = new RelayCommand((obj) =>
                    {
                    }));
            }
        }

    }
}
