using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;
using System.Xml.Linq;
using System.Windows.Data;
using LorroRio.Views;

namespace LorroRio.ViewModels
{
    //Класс описывает модель представления объекта чертерта. Все интересные события и данные моделируются через поля и свойства данного класса
    //Наследование позволяет делать единый интерфейс для объектов разного типа. Здесь определяются свойства, одинаковые для любых линейных объектов
    /// <summary>
    /// Viewmodel линейных объектов чертежа
    /// </summary>
    public abstract class LinearObjectDrawingViewModel : BaseObjectDrawingViewModel
    {
        #region Поля
        /// <summary>
        /// Drawn length as measured in the drawing; Length uses it only while UseRedefLength is
        /// false.
        /// </summary>
        private double length_dwg;
        private double length_redef;
        private bool useRedefLength;
        private ObservableCollection<Part> parts_1m;
        private Part selectedPart_1m;
        private CollectionViewSource groupedParts_1m;
        #endregion

        #region Свойства
        #region Общие для линейного объекта

        /// <summary>
        /// Длина объекта
        /// </summary>
        public abstract double Length
        {
            // Final computed length; ConductorDrawingViewModel derives it from the drawn or
            // redefined length, multiplier, percent, added lengths and rounding, and uses it both
            // for the formula text and for per-metre parts.
            get;
        }

        /// <summary>
        /// Длина объекта в чертеже
        /// </summary>
        public double Length_dwg
        {
            get { return length_dwg; }
            set
            {
                // Like Length_redef, this raises CalculationText, so a bound formula display is
                // refreshed when only the drawn length changes.
                length_dwg = value;
                OnPropertyChanged("Length_dwg");
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Введенная вручную длина объекта
        /// </summary>
        public double Length_redef
        {
            get { return length_redef; }
            set
            {
                length_redef = value;
                OnPropertyChanged("Length_redef");
                // CalculationText is computed, so it must be announced explicitly whenever an
                // input to the formula changes.
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Использовать введенную вручную длину
        /// </summary>
        public bool UseRedefLength
        {
            get { return useRedefLength; }
            set
            {
                useRedefLength = value;
                OnPropertyChanged("UseRedefLength");
                OnPropertyChanged("NotUseRedefLength");
                OnPropertyChanged("CalculationText");
            }
        }
        /// <summary>
        /// Не использовать введенную вручную длину
        /// </summary>
        public bool NotUseRedefLength
        {
            // Inverse view of the same flag, so two radio buttons can bind to one field; both
            // setters raise both names so the pair stays in step.
            get { return !useRedefLength; }
            set
            {
                // Writes the shared field directly, bypassing UseRedefLength's setter, so the
                // three notifications are repeated here.
                useRedefLength = !value;
                OnPropertyChanged("UseRedefLength");
                OnPropertyChanged("NotUseRedefLength");
                OnPropertyChanged("CalculationText");
            }
        }

        /// <summary>
        /// Детали, которые идут метр за метр
        /// </summary>
        public ObservableCollection<Part> Parts_1m
        {
            get { return parts_1m; }
            set
            {
                // Replacing the collection does not attach ItemPropertyChanged to the new items;
                // only parts added through AddPart_1m are subscribed.
                parts_1m = value;
                OnPropertyChanged("Parts_1m");
            }
        }
        /// <summary>
        /// Выбранная деталь из списка Детали которые идут метр за метр
        /// </summary>
        public Part SelectedPart_1m
        {
            get { return selectedPart_1m; }
            set
            {
                selectedPart_1m = value;
                OnPropertyChanged("SelectedPart_1m");
            }
        }

        /// <summary>
        /// Коллекция связанная со списком деталей которые идут метр за метр
        /// </summary>
        public CollectionViewSource GroupedParts_1m
        {
            get { return groupedParts_1m; }
            set
            {
                groupedParts_1m = value;
                OnPropertyChanged("GroupedParts_1m");
            }
        }
        #endregion
        #endregion

        #region Команды
        #region Команды на доп элементы

        /// <summary>
        /// Команда на удаление выбранного элемента
        /// </summary>
        private RelayCommand deletePart_1m;
        public RelayCommand DeletePart_1m
        {
            get
            {
                // Created once on first access and cached, so every binding shares the same
                // command instance.
                return deletePart_1m ??
                    (deletePart_1m = new RelayCommand(obj =>
                    {

                        // Nothing selected means nothing to remove, and Changed is not raised.
                        if (SelectedPart_1m != null)
                        {
                            Parts_1m.Remove(SelectedPart_1m);
                            OnChanged();
                        }
                    }));
            }
        }


        /// <summary>
        /// Команда добавления нового элемента в коллекцию доп элементов
        /// </summary>
        private RelayCommand addPart_1m;
        public RelayCommand AddPart_1m
        {
            get
            {
                return addPart_1m ??
                    (addPart_1m = new RelayCommand(obj =>
                    {
                        // IDs already attached are passed to the selection dialog along with the
                        // select mode.
                        List<string> ids = new List<string>();
                        foreach (Part part in Parts_1m)
                            ids.Add(part.ID_element);

                        PartsWindowViewModel vm = FactoryDB.CreatePartsWindowViewModel(FactoryDB.PartSelectionMode.Select, ids);
                        PartsWindow w = new PartsWindow(vm);
                        w.ShowDialog();

                        // DialogResult is a nullable bool; a closed or cancelled dialog leaves the
                        // list untouched.
                        if (vm.DialogResult == true)
                        {
                            Part part = FactoryDB.CreatePart(vm.SelectedPart.ID, vm.QuantityOfSelectingParts, true, string.Empty);
                            // Edits to the new part's own properties raise Changed through
                            // ItemPropertyChanged.
                            part.PropertyChanged += ItemPropertyChanged;
                            Parts_1m.Add(part);
                            OnChanged();
                        }
                    }));
            }
        }
        #endregion
        #endregion

        protected LinearObjectDrawingViewModel()
            : base()
        {

        }
    }
}
