using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using System.Xml.Serialization;
using LorroRio.Views;
using Mech;

namespace LorroRio.ViewModels
{
    /// <summary>
    /// Serialized with XmlSerializer, so members marked XmlIgnore (pole and depth lists) are not
    /// stored and get rebuilt from the database on load.
    /// </summary>
    [Serializable]
    public class CalculationViewModel : BaseViewModel, ICloneable
    {
        private string name;

        /// <summary>
        /// Наименование расчета
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Filled from the database when the object is built, before any constructor body runs, so
        /// the named constructor can already test it for a default pole.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> availablePoles = FactoryDB.GetAvailablePoles();

        /// <summary>
        /// Перечень опор в базе данных
        /// </summary>
        [XmlIgnore]
        public System.Collections.ObjectModel.ObservableCollection<string> AvailablePoles
        {
            get { return availablePoles; }
            set
            {
                availablePoles = value;
                OnPropertyChanged("AvailablePoles");
            }
        }

        private string selectedPole;
        /// <summary>
        /// Every pole change reloads the depth list and selects its first entry, so the drawing and
        /// the depth always match the current pole.
        /// </summary>
        public string SelectedPole
        {
            get { return selectedPole; }
            set
            {
                selectedPole = value;

                OnPropertyChanged("SelectedPole");

                AvailableDepths = FactoryDB.GetAvailableDepths(SelectedPole);
                // First() throws if the database has no depths for the pole; a pole with no
                // embedment variants cannot be selected.
                SelectedDepth = AvailableDepths.First();
            }
        }

        private IEnumerable<double> availableDepths;

        /// <summary>
        /// Перечень заделок опоры, которые есть в БД
        /// </summary>
        [XmlIgnore]
        public IEnumerable<double> AvailableDepths
        {
            get { return availableDepths; }
            set
            {
                availableDepths = value;
                OnPropertyChanged("AvailableDepths");
            }
        }

        private double selectedDepth;
        /// <summary>
        /// Выбранная заделка опоры
        /// </summary>
        public double SelectedDepth
        {
            get { return selectedDepth; }
            set
            {
                selectedDepth = value;
                OnPropertyChanged("SelectedDepth");

                // A pole is built from the database on every depth change just to size the
                // drawing; selectedPole must already be set, so the pole must be assigned before
                // the depth.
                IntermediatePole pole = FactoryDB.CreateIntermediatePole(selectedPole, selectedDepth);
                // A pair missing from the database (a stored depth no longer there) leaves the
                // drawing as it was.
                if (pole == null)
                    return;
                // Drawing scale is 20 px per metre with ground level at y = 300, the same
                // constants ConductorMechViewModel uses. For example, H = 9.5 m gives an offset of
                // 300 - 190 = 110 px.
                Pole_offset_y = 300 - pole.H * 20;
                // Hст is the full post length including embedment, so the drawn pole reaches below
                // ground level.
                Pole_lengthInPixels = pole.Hст * 20;
            }
        }

        private double pole_offset_y;
        /// <summary>
        /// Смещение отрисовки по координате Y
        /// </summary>
        public double Pole_offset_y
        {
            get { return pole_offset_y; }
            set
            {
                pole_offset_y = value;
                OnPropertyChanged("Pole_offset_y");
            }
        }

        private double pole_lengthInPixels;
        /// <summary>
        /// Полная высота опоры с учетом заделки в грунт
        /// </summary>
        public double Pole_lengthInPixels
        {
            get { return pole_lengthInPixels; }
            set
            {
                pole_lengthInPixels = value;
                OnPropertyChanged("Pole_lengthInPixels");
            }
        }

        private Mech.LineEnvironment climat;
        /// <summary>
        /// Атмосферные параметры
        /// </summary>
        public Mech.LineEnvironment Climat
        {
            get { return climat; }
            set
            {
                climat = value;
                OnPropertyChanged("Climat");
            }
        }

        /// <summary>
        /// Перечень географических регионов в соответствии с ПУЭ
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<int> Regions
        {
            get
            {
                // A new collection is returned on every read. Only the values and their order
                // matter, not the instance.
                return new System.Collections.ObjectModel.ObservableCollection<int>()
                    {
                        1, 2, 3, 4, 5, 6, 7
                    };
            }
        }

        /// <summary>
        /// Перечень типов местности
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> TypesOfTerrain
        {
            get
            {
                // Order matters: Start casts the index of the selection to
                // LineEnvironment.TypeOfTerrain, so index 0 must match the first enum value.
                return new System.Collections.ObjectModel.ObservableCollection<string>()
                    {
                        "Населенная",
                        "Ненаселенная"
                    };
            }
        }

        /// <summary>
        /// Перечень типов местности по ветровому районированию
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> TypesOfTerrainByWind
        {
            get
            {
                // Same index-to-enum rule for TypeOfTerrainByWind: A = 0, B = 1, C = 2.
                return new System.Collections.ObjectModel.ObservableCollection<string>()
                    {
                        "A", "B", "C"
                    };
            }
        }

        private string selectedTypeOfTerrain;
        /// <summary>
        /// Выбранный тип местности
        /// </summary>
        public string SelectedTypeOfTerrain
        {
            get { return selectedTypeOfTerrain; }
            set
            {
                selectedTypeOfTerrain = value;
                OnPropertyChanged("SelectedTypeOfTerrain");
            }
        }

        private string selectedTypeOfTerrainByWind;
        /// <summary>
        /// Выбранный тип местности по ветровому районированию
        /// </summary>
        public string SelectedTypeOfTerrainByWind
        {
            get { return selectedTypeOfTerrainByWind; }
            set
            {
                selectedTypeOfTerrainByWind = value;
                OnPropertyChanged("SelectedTypeOfTerrainByWind");
            }
        }

        /// <summary>
        /// Holds the main line conductors behind SavedConductors; Clone and Start use the field
        /// directly.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel> VM_conductors;
        /// <summary>
        /// Список проводов магистрали
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel> SavedConductors
        {
            get { return VM_conductors; }
            set
            {
                VM_conductors = value;
                OnPropertyChanged("SavedConductors");
            }
        }

        private ConductorMechViewModel selectedConductor;
        /// <summary>
        /// Выбранный провод магистрали
        /// </summary>
        public ConductorMechViewModel SelectedConductor
        {
            get { return selectedConductor; }
            set
            {
                selectedConductor = value;
                OnPropertyChanged("SelectedConductor");
            }
        }
        
        private System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel> VM_branches;
        /// <summary>
        /// Список ответвлений к вводам
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel> Branches
        {
            get { return VM_branches; }
            set
            {
                VM_branches = value;
                OnPropertyChanged("Branches");
            }
        }

        private ConductorMechViewModel selectedBranch;
        /// <summary>
        /// Выбранный провод ответвления
        /// </summary>
        public ConductorMechViewModel SelectedBranch
        {
            get { return selectedBranch; }
            set
            {
                selectedBranch = value;
                OnPropertyChanged("SelectedBranch");
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<Fitting> fittings;
        /// <summary>
        /// Список весовых нагрузок на подвеске
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Fitting> Fittings
        {
            get { return fittings; }
            set
            {
                fittings = value;
                OnPropertyChanged("Fittings");
            }
        }

        private Fitting selectedFitting;
        /// <summary>
        /// Выбранная весовая нагрузка на подвесе
        /// </summary>
        public Fitting SelectedFitting
        {
            get { return selectedFitting; }
            set
            {
                selectedFitting = value;
                OnPropertyChanged("SelectedFitting");
            }
        }

        private bool opts_CalculateSagsTable;
        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать таблицу стрел провеса
        /// </summary>
        public bool Opts_CalculateSagsTable
        {
            get { return opts_CalculateSagsTable; }
            set
            {
                opts_CalculateSagsTable = value;
                OnPropertyChanged("Opts_CalculateSagsTable");
            }
        }

        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать пролет отсутствия опасных сближений
        /// </summary>
        private bool opts_CalculateClearanceSpan;
        public bool Opts_CalculateClearanceSpan
        {
            get { return opts_CalculateClearanceSpan; }
            set
            {
                opts_CalculateClearanceSpan = value;
                OnPropertyChanged("Opts_CalculateClearanceSpan");
            }
        }

        private bool opts_CalculateWindSpan;
        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать ветровой пролет
        /// </summary>
        public bool Opts_CalculateWindSpan
        {
            get { return opts_CalculateWindSpan; }
            set
            {
                opts_CalculateWindSpan = value;
                OnPropertyChanged("Opts_CalculateWindSpan");
            }
        }

        private bool opts_CalculateSpansTable;
        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать наибольшие допустимые пролеты исходя из механики ВЛ
        /// </summary>
        public bool Opts_CalculateSpansTable
        {
            get { return opts_CalculateSpansTable; }
            set
            {
                opts_CalculateSpansTable = value;
                OnPropertyChanged("Opts_CalculateSpansTable");
            }
        }

        private bool opts_UseAverageSpan;
        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать стрелы провеса с учетом нормативного выравнивания тяжений
        /// </summary>
        public bool Opts_UseAverageSpan
        {
            get { return opts_UseAverageSpan; }
            set
            {
                opts_UseAverageSpan = value;
                OnPropertyChanged("Opts_UseAverageSpan");
            }
        }

        private bool opts_WriteSags;
        /// <summary>
        /// Параметры расчета - Нужно ли рассчитывать стелы провеса в таблице с изменением температуры
        /// </summary>
        public bool Opts_WriteSags
        {
            get { return opts_WriteSags; }
            set
            {
                opts_WriteSags = value;
                OnPropertyChanged("Opts_WriteSags");
            }
        }

        /// <summary>
        /// Free text of spans separated by ';' with '.' as the decimal mark; it is parsed only when
        /// Start runs with averaged tensions.
        /// </summary>
        private string opts_RealSpans;
        /// <summary>
        /// Параметры расчета - Перечень реальных пролетов анкерного участка
        /// </summary>
        public string Opts_RealSpans
        {
            get { return opts_RealSpans; }
            set
            {
                opts_RealSpans = value;
                OnPropertyChanged("Opts_RealSpans");
            }
        }

        private double opts_StartSpan;
        /// <summary>
        /// Параметры расчета - начальный средний пролет таблицы стрел провеса (при усредненном расчете)
        /// </summary>
        public double Opts_StartSpan
        {
            get { return opts_StartSpan; }
            set
            {
                opts_StartSpan = value;
                OnPropertyChanged("Opts_StartSpan");
            }
        }

        private double opts_Step;
        /// <summary>
        /// Параметры расчета - шаг средних пролетов таблицы стрел провеса (при усредненном расчете)
        /// </summary>
        public double Opts_Step
        {
            get { return opts_Step; }
            set
            {
                opts_Step = value;
                OnPropertyChanged("Opts_Step");
            }
        }

        private double opts_EndSpan;
        /// <summary>
        /// Параметры расчета - конечный средний пролет таблицы стрел провеса (при усредненном расчете)
        /// </summary>
        public double Opts_EndSpan
        {
            get { return opts_EndSpan; }
            set
            {
                opts_EndSpan = value;
                OnPropertyChanged("Opts_EndSpan");
            }
        }

        #region Запуски расчетных процедур
        private RelayCommand runCalculation;

        /// <summary>
        /// Формирование отчета PDF
        /// </summary>
        public RelayCommand RunCalculation
        {
            get
            {
                return runCalculation ??
                  (runCalculation = new RelayCommand(obj =>
                  {
                      Start();
                  }));
            }
        }

        /// <summary>
        /// Команда на удаление провода магистрали
        /// </summary>
        private ICommand removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ??
                  (removeCommand = new RelayCommand((object param) =>
                  {
                      RemoveConductor();
                  }));
            }
        }
        /// <summary>
        /// Метод удаляет выбранный провод магистрали
        /// </summary>
        private void RemoveConductor()
        {
            if (selectedConductor != null)
            {
                VM_conductors.Remove(selectedConductor);
            }
        }

        /// <summary>
        /// Команда на редактирование провода магистрали
        /// </summary>
        private ICommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                return editCommand ??
                  (editCommand = new RelayCommand((object param) =>
                  {
                      EditConductor();
                  }));
            }
        }
        private void EditConductor()
        {
            ConductorsWindowViewModel vm = FactoryDB.CreateConductorsWindowViewModel(false);

            ConductorsWindow window = new ConductorsWindow(vm);
            window.ShowDialog();

            if (vm.DialogResult == true && selectedConductor != null && vm.SelectedConductor != null)
            {
                selectedConductor.Name = vm.SelectedConductor.Name;
                selectedConductor.Voltage = vm.SelectedConductor.Voltage;
            }
        }
        /// <summary>
        /// Команда на добавления провода в магистраль
        /// </summary>
        private RelayCommand addConductor;
        public RelayCommand AddConductor
        {
            get
            {
                return addConductor ??
                  (addConductor = new RelayCommand(obj =>
                  {
                      ConductorsWindowViewModel vm = FactoryDB.CreateConductorsWindowViewModel(false);

                      ConductorsWindow window = new ConductorsWindow(vm);
                      window.ShowDialog();

                      if (vm.DialogResult == true && vm.SelectedConductor != null)
                      {
                          // New main-line conductors always go to feeder 1; the feeder number is
                          // changed later through the conductor item.
                          VM_conductors.Add(new ConductorMechViewModel(vm.SelectedConductor.Name, vm.SelectedConductor.Voltage, 1));
                      }
                  }));
            }
        }

        /// <summary>
        /// Команда на удаление провода ответвления
        /// </summary>
        private ICommand removeBranchCommand;
        public ICommand RemoveBranchCommand
        {
            get
            {
                return removeBranchCommand ??
                  (removeBranchCommand = new RelayCommand((object param) =>
                  {
                      RemoveBranch();
                  }));
            }
        }
        /// <summary>
        /// Метод удаляет выбранный провод ответвления
        /// </summary>
        private void RemoveBranch()
        {
            if (selectedBranch != null)
            {
                VM_branches.Remove(selectedBranch);
            }
        }

        /// <summary>
        /// Команда на редактирование провода ответвления
        /// </summary>
        private ICommand editBranchCommand;
        public ICommand EditBranchCommand
        {
            get
            {
                return editBranchCommand ??
                  (editBranchCommand = new RelayCommand((object param) =>
                  {
                      EditBranch();
                  }));
            }
        }
        /// <summary>
        /// Метод открывает окно редактирования ветки
        /// </summary>
        private void EditBranch()
        {
            ConductorsWindowViewModel vm = FactoryDB.CreateConductorsWindowViewModel(true);

            ConductorsWindow window = new ConductorsWindow(vm);
            window.ShowDialog();

            if (vm.DialogResult == true && selectedBranch != null && vm.SelectedConductor != null)
            {
                selectedBranch.Name = vm.SelectedConductor.Name;
            }
        }
        /// <summary>
        /// Команда на добавления провода в ответвление к вводом
        /// </summary>
        private RelayCommand addBranch;
        public RelayCommand AddBranch
        {
            get
            {
                return addBranch ??
                  (addBranch = new RelayCommand(obj =>
                  {
                      ConductorsWindowViewModel vm = FactoryDB.CreateConductorsWindowViewModel(true);

                      ConductorsWindow window = new ConductorsWindow(vm);
                      window.ShowDialog();

                      if (vm.DialogResult == true && vm.SelectedConductor != null)
                      {
                          // The two-argument constructor makes a service branch; 25 is its
                          // span.
                          VM_branches.Add(new ConductorMechViewModel(vm.SelectedConductor.Name, 25));
                      }
                  }));
            }
        }

        /// <summary>
        /// Команда на удаление весовой нагрузки
        /// </summary>
        private ICommand removeFittingCommand;
        public ICommand RemoveFittingCommand
        {
            get
            {
                return removeFittingCommand ??
                  (removeFittingCommand = new RelayCommand((object param) =>
                  {
                      RemoveFitting();
                  }));
            }
        }
        private void RemoveFitting()
        {
            if (selectedFitting != null)
            {
                fittings.Remove(selectedFitting);
            }
        }
        
        /// <summary>
        /// Команда на добавления весовой нагрузки
        /// </summary>
        private RelayCommand addFitting;
        public RelayCommand AddFitting
        {
            get
            {
                return addFitting ??
                  (addFitting = new RelayCommand(obj =>
                  {
                      // Every added fitting starts with the same default values and is then edited
                      // in place.
                      fittings.Add(new Fitting("ТМ10", 12, 7, 0));
                  }));
            }
        }
        #endregion

        /// <summary>
        /// Parameterless constructor used by XmlSerializer. It leaves branches, climate, pole and
        /// options unset, so they must come from the deserialized data.
        /// </summary>
        public CalculationViewModel()
        {
            VM_conductors = new System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel>();
            fittings = new System.Collections.ObjectModel.ObservableCollection<Fitting>();
        }

        /// <summary>
        /// Constructor for a new calculation filled with defaults. It throws if the database holds
        /// no poles, because the rest of the form depends on having a selected pole.
        /// </summary>
        public CalculationViewModel(string _name)
        {
            name = _name;

            // После инициализации формы с входными данными мы проставляем значения по умолчанию
            // Список стоек по умолчанию заполняем источника из БД
            if (availablePoles.Contains("СВ95-3"))
            {
                // Setting SelectedPole here also fills AvailableDepths and selects a depth.
                SelectedPole = "СВ95-3";
            }
            else if (availablePoles.Any())
            {
                SelectedPole = availablePoles[0];
            }
            else
                throw new Exception("В БД нет ни одной опоры");

            // Sets the depth again, which rebuilds the pole drawing one more time; it has the same
            // value the pole setter already chose.
            SelectedDepth = availableDepths.First();

            // Тип местности по умолчанию - населенная, по ветру - B
            SelectedTypeOfTerrain = TypesOfTerrain[0];
            SelectedTypeOfTerrainByWind = TypesOfTerrainByWind[1];

            // Инициализируем климатические условия
            climat = new Mech.LineEnvironment(2, 2, 0, -40, 40, 1, 1, 
                (LineEnvironment.TypeOfTerrain)TypesOfTerrain.IndexOf(SelectedTypeOfTerrain),
                (LineEnvironment.TypeOfTerrainByWind)TypesOfTerrainByWind.IndexOf(SelectedTypeOfTerrainByWind));

            // Инициализируем основные параметры расчета
            Opts_CalculateSagsTable = true;
            Opts_CalculateClearanceSpan = false;
            Opts_CalculateWindSpan = false;
            Opts_CalculateSpansTable = false;
            Opts_UseAverageSpan = false;
            Opts_WriteSags = true;

            // При выбранном фильтре стрелы провеса считаем, что необходимо вычислить стрелы как с
            // учетом реальных пролетов, так и при наличии лишь среднего пролета.
            Opts_RealSpans = "20; 30; 40; 40; 40; 42; 42";
            // Range 20..70 in steps of 2 gives (70 - 20) / 2 + 1 = 26 spans.
            Opts_StartSpan = 20;
            Opts_Step = 2;
            Opts_EndSpan = 70;

            // Проводник магистрали по умолчанию
            VM_conductors = new System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel>()
                {
                    new ConductorMechViewModel("СИП-4 4х70", 400, 1)
                };

            // Провод ответвления по умолчанию
            VM_branches = new System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel>()
            {
                new ConductorMechViewModel("СИП-4 4х25", 25),
                new ConductorMechViewModel("СИП-4 4х25", 25)
            };

            // Весовые нагрузки по умолчанию
            Fitting fS029T29 = new Fitting("SO99+SOT29.10", 1.535, 7.0, 0.0);
            fittings = new System.Collections.ObjectModel.ObservableCollection<Mech.Fitting>(){
                fS029T29
            };
        }

        /// <summary>
        /// Клонирование без привязки в памяти, за исключением климата, списка проводов магистрали
        /// и списка ответвлений к вводам.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone shares reference fields, so climate and every collection are rebuilt
            // below. Otherwise edits to the copy would change this instance. AvailablePoles,
            // AvailableDepths and the selected items stay shared.
            CalculationViewModel vm = MemberwiseClone() as CalculationViewModel;

            vm.Climat = Climat.Clone() as LineEnvironment;

            vm.VM_conductors = new System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel>();
            foreach (ConductorMechViewModel conductor in VM_conductors)
            {
                // Each ConductorMechViewModel.Clone is itself only a shallow copy; its fields are
                // values and strings.
                vm.VM_conductors.Add(conductor.Clone() as ConductorMechViewModel);
            }

            vm.VM_branches = new System.Collections.ObjectModel.ObservableCollection<ConductorMechViewModel>();
            foreach (ConductorMechViewModel conductor in VM_branches)
            {
                vm.VM_branches.Add(conductor.Clone() as ConductorMechViewModel);
            }

            vm.Fittings = new System.Collections.ObjectModel.ObservableCollection<Fitting>();
            foreach (Fitting fitting in Fittings)
            {
                vm.Fittings.Add(fitting.Clone() as Fitting);
            }
            
            return vm;
        }

        /// <summary>
        /// Основной метод, производящий вычисления (по нажатию на кнопку "Сформировать отчет PDF")
        /// </summary>
        private void Start()
        {
            // Terrain enums are taken from the current selections at run time, since the selection
            // setters do not update climat.
            climat.typeOfTerrain = (LineEnvironment.TypeOfTerrain)TypesOfTerrain.IndexOf(SelectedTypeOfTerrain);
            climat.typeOfTerrainByWind = (LineEnvironment.TypeOfTerrainByWind)TypesOfTerrainByWind.IndexOf(SelectedTypeOfTerrainByWind);

            // Equal limits are rejected too: the temperature range must be non-empty.
            if (climat.tmax <= climat.tmin)
            {
                MessageBox.Show(
                    "Максимальная температура не может быть меньше минимальной",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            // The mean annual temperature must lie strictly between tmin and tmax; either limit
            // itself is rejected.
            if (climat.tсг <= climat.tmin || climat.tсг >= climat.tmax)
            {
                MessageBox.Show(
                    "Среднегодовая температура должна быть в пределах tmin..tmax",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            if (climat.γ_pw < 1 || climat.γ_pw > 1.3)
            {
                MessageBox.Show(
                    "Региональный коэффициент по ветру должен быть в диапазоне от 1 до 1,3 (ПУЭ 2.5.54).",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            if (climat.γ_pг < 1 || climat.γ_pг > 1.5)
            {
                MessageBox.Show(
                    "Региональный коэффициент по гололеду должен быть в диапазоне от 1 до 1,5 (ПУЭ 2.5.55).",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }


            // Климатические условия расчета для ветрового пролета
            LineEnvironment climatWP = (climat.Clone() as LineEnvironment);
            climatWP.φ = Math.PI;

            // Промежуточная опора
            IntermediatePole pole = FactoryDB.CreateIntermediatePole(selectedPole, selectedDepth);
            if (pole == null)
            {
                MessageBox.Show("Не удалось найти промежуточную опору в БД", "Некорректные исходные данные",
                    MessageBoxButton.OK,MessageBoxImage.Exclamation);

                return;
            }

            #region Проверяем, что введенные данные верны
            // Нельзя рассчитать пустую ВЛ
            if (!VM_conductors.Any())
            {
                MessageBox.Show(
                    "Не заданы проводники магистрали",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK, 
                    MessageBoxImage.Exclamation);

                return;
            }

            // Для ответвлений к вводам у ВЛ должен быть хотя бы один провод магистрали до 1000 В
            if (!VM_conductors.Any(n => n.Voltage <= 1000) && VM_branches.Any())
            {
                MessageBox.Show(
                    "Для ответвлений к вводам необходимо задать провод магистрали ВЛ",
                    "Некорректные исходные данные",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            // В фидере все провода должны быть одного класса напряжения. 
            // Берем группу проводов, сортируем по фидеру, выполняем проверку
            List<Feeder> feeders = new List<Feeder>();
            // Grouping by feeder number. Each group becomes one Feeder named after its number, and
            // the feeders come out in ascending order.
            foreach (var feederConductor in VM_conductors.OrderBy(n => n.FeederNumber).GroupBy(n => n.FeederNumber))
            {
                // All conductors in one feeder must share one voltage; the first mixed group stops
                // the whole run.
                if (feederConductor.Select(n => n.Voltage).Distinct().Count() > 1)
                {
                    MessageBox.Show(
                        "Проводники разного напряжения не могут принадлежать одному фидеру",
                        "Некорректные исходные данные",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }
                
                List<Conductor> conductors = new List<Conductor>();
                // The feeder keeps a reference to this list, so conductors added to
                // feeder.Conductors below go into the same list.
                Feeder feeder = new Feeder(conductors, feederConductor.Key.ToString());

                // Здесь мы к каждой группе проводов добавляем провода из таблицы и на этом же шаге цикла 
                // производим проверку габарита до земли согласно требований ПУЭ (Таблица 2.5.18)
                foreach (ConductorMechViewModel VM_conductor in feederConductor)
                {
                    // conductor - Провод магистрали с учетом пользовательских параметров. 
                    // Мы забираем его из БД на основании данных введенных в интерфейс пользователя
                    // feeder - Фидер. Группа проводов, который электрически связана между собой
                    Conductor conductor = FactoryDB.CreateConductor(VM_conductor, climat);
                    var hGround = conductor.GetClearance(climat.typeOfTerrain);
                    

                    // Equal height also fails: the suspension height must be strictly above the
                    // ground clearance.
                    if (conductor.H <= hGround)
                    {
                        string error = string.Format("При подвеске {0} не соблюден допустимый габарит до земли:\n\t{1} м - допустимый габарит\n\t{2} м - высота подвески",
                            conductor.Name, hGround, conductor.H);

                        MessageBox.Show(
                            error,
                            "Некорректные исходные данные",
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);

                        return;
                    }

                    feeder.Conductors.Add(conductor);
                }

                feeders.Add(feeder);
            }

            // Ответвления к линиям
            List<Mech.Branch> branch = new List<Branch>();
            foreach (ConductorMechViewModel VM_conductor in VM_branches)
            {
                branch.Add(FactoryDB.CreateBranch(VM_conductor));
            }


            // Вариант - 1 ВЛ со всеми элементами
            Variant variant = new Variant(feeders, branch, fittings);
            // Вариантов в расчете - 1
            List<Variant> variants = new List<Variant>(){variant};
            #endregion

            #region Формирование отчета

            // Default path on the Desktop. It is replaced by the dialog's file name whenever the
            // dialog is confirmed, and nothing is written otherwise.
            string file_path = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                "Mech.pdf");

            // Создаем диалог для сохранения файла
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = name + ".pdf",
                DefaultExt = ".pdf",
                Filter = "PDF documents (.pdf)|*.pdf"
            };

            // Показываем диалог
            var result = dialog.ShowDialog();

            // Обработка отчета
            if (result == true)
            {
                file_path = dialog.FileName;
                OutPDF OutputDocument = new OutPDF();

                // Входные данные
                OutputDocument.WriteHeader("Исходные данные", 1);

                climat.WriteToPDF(OutputDocument);
                pole.WriteToPDF(OutputDocument);


                // Таблица проводников
                Engine.WriteTableOfWires(variant, climat, OutputDocument);

                /* 
                  * Если выбран расчет таблицы стрел провеса, то вычисляем ее:
                  *      1). При выравнивании тяжений расчет ведется по списку реальных пролетов анкерного участка.
                  *      2). В противном случае расчет ведется по диапазону пролетов с заданным шагом.
                  */
                if (opts_CalculateSagsTable)
                {
                    bool isAverage = opts_UseAverageSpan;

                    // Перед вычислением надо убедиться, что ввели корректные пролеты
                    if (isAverage)
                    {
                        List<double> spans = GetSpansFromString();
                        // An empty list means nothing could be parsed. In that case the report is
                        // neither saved nor opened, even though earlier sections were already
                        // written.
                        if (spans.Any())
                        {
                            Engine.CalculateSagsTable(variant, climat, spans, true, opts_WriteSags, OutputDocument);
                        }
                        else
                        {
                            MessageBox.Show(
                                "Не удалось распознать список пролетов в анкерном участке.\nИспользуйте ';' для разделения пролетов,\nточку - в качестве разделителя целой и дробной части"
                                );

                            return;
                        }
                    }
                    else
                    {
                        // Without averaging, the spans come from the start/step/end range.
                        Engine.CalculateSagsTable(variant, climat, GetSpansFromRange(opts_StartSpan, opts_Step, opts_EndSpan), false, opts_WriteSags, OutputDocument);
                    }
                }

                /* 
                 * Таблица №3
                 * Если выбрано расчет пролета отсутствия опасных сближений, то вычисляем его
                 */
                if (opts_CalculateClearanceSpan)
                {
                    Engine.ComputeClearanceSpan(climat, variant, OutputDocument, true);
                }

                /* 
                 * Таблица №4. Длина ветрового пролета
                 * Если выбран ветровой пролет, то вычисляем его
                 */
                if (opts_CalculateWindSpan)
	            {
                    Engine.ComputeWindSpan(climat, climatWP, variant, pole, OutputDocument, true);
	            }

                /* 
                 * Таблица №5. Наибольшие допустимые пролеты из механических условий
                 */
                if (opts_CalculateSpansTable)
                {
                    Engine.CalculateSpansTable(variants, pole, climat, OutputDocument);
                }

                // Конец расчета
                try
                {
                    // Saving and opening share one try, so a file locked by a viewer or a missing
                    // PDF handler is only shown as a message.
                    OutputDocument.Save(file_path);
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    // Starting the process on a file path opens it with the program registered for
                    // .pdf.
                    proc.StartInfo.FileName = file_path;
                    proc.Start();
                    proc.Dispose();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
            #endregion
        }

        /// <summary>
        /// Метод собирает в список значения пролетов из текстового поля окна, проводит парсинг неверных строк
        /// и возвращает корректный полностью заполненный список
        /// </summary>
        private List<double> GetSpansFromString()
        {
            List<double> list = new List<double>();
            // Empty entries are dropped, so "20;;30;" gives [20, 30].
            string[] words = opts_RealSpans.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string element in words)
            {
                double span;
                // A decimal point or comma is allowed (the Russian UI types a comma), but no sign or
                // thousands separator: "-5" is skipped silently instead of failing.
                if (double.TryParse(element.Trim().Replace(',', '.'), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out span))
                {
                    list.Add(span);
                }
            }

            return list;
        }

        /// <summary>
        /// Метод возвращает список пролетов в соотвествии с тремя введенными парамерами. Начальное значение, 
        /// конечное значение и шаг.
        /// </summary>
        private static List<double> GetSpansFromRange(double spanMin, double spanStep, double spanMax)
        {
            // Only whole steps are counted, so the range never runs past spanMax: 20..71 by 2 ends
            // at 70. The small tolerance keeps a whole step that floating-point division leaves
            // just under an integer. A zero step takes no step: the list is spanMin alone. If
            // spanMax < spanMin, count is 0 or less and the list is empty.
            int count = spanStep > 0 ? (int)Math.Floor((spanMax - spanMin) / spanStep + 1e-9) + 1 : 1;
            List<double> list = new List<double>();
            for (int i = 0; i < count; i++)
            {
                list.Add(spanMin + spanStep * i);
            }

            return list;
        }
    }

}
