/*
 * Base for view models that raise PropertyChanged and expose a DialogResult that dialogs can set
 * and bound code can observe.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LorroRio.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Свойства

        private bool? dialogResult;
        /// <summary>
        /// DialogResult is left out of XML serialization, and each assignment raises a change
        /// notification even when the value is unchanged.
        /// </summary>
        [XmlIgnore]
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                OnPropertyChanged("DialogResult");
            }
        }

        #endregion

        #region Методы

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the handler is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
    }
}
