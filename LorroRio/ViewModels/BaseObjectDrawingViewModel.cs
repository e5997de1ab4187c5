using System;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;
using QuaraVel.Core.Entities;
using LorroRio.Views;

namespace LorroRio.ViewModels
{
	//Класс описывает модель представления объекта чертерта. Все интересные события и данные моделируются через поля и свойства данного класса
	//Наследование позволяет делать единый интерфейс для объектов разного типа. Здесь определяются свойства, одинаковые для любых объектов
	/// <summary>
	/// Базовая viewmodel объектов чертежа
	/// </summary>
	public abstract class BaseObjectDrawingViewModel : INotifyPropertyChanged
	{
		#region Статические свойства
		/// <summary>
		/// Loaded once per process when the type is first used, and shared by every instance.
		/// </summary>
		public static ObservableCollection<TypeOfObject> AvailableTypes { get; } = FactoryDB.CreateAllTypesOfObjects();
		#endregion

		#region Свойства и поля

		#region Общие для любого объекта

		/// <summary>
		/// Дескриптор объекта чертежа 
		/// </summary>
		public string Handle { get; set; }

		/// <summary>
		/// Наименование объекта
		/// </summary>
		private string name;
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
		/// Тип объекта
		/// </summary>
		private TypeOfObject objectType;
		public TypeOfObject ObjectType
		{
			get { return objectType; }
			set
			{
				objectType = value;
				OnPropertyChanged("ObjectType");
			}
		}
		
		/// <summary>
		/// Номер наименования объекта
		/// </summary>
		private string number;
		public string Number
		{
			get { return number; }
			set
			{
				number = value;
				OnPropertyChanged("Number");
			}
		}
		
		/// <summary>
		/// Доп элементы
		/// </summary>
		private ObservableCollection<Part> parts;
		public ObservableCollection<Part> Parts
		{
			get { return parts; }
			set
			{
				parts = value;
				OnPropertyChanged("Parts");
			}
		}

		/// <summary>
		/// Коллекция связанная со списком деталей
		/// </summary>
		private CollectionViewSource groupedParts;
		public CollectionViewSource GroupedParts
		{
			get { return groupedParts; }
			set
			{
				groupedParts = value;
				OnPropertyChanged("GroupedParts");
			}
		}

		/// <summary>
		/// Выбранная деталь из списка доп элементов
		/// </summary>
		public Part SelectedPart { get; set; }
		#endregion
		#endregion

		#region Команды

		#region Общие для любого объекта
		/// <summary>
		/// Команда на удаление выбранного элемента
		/// </summary>
		private RelayCommand deletePart;
		public RelayCommand DeletePart
		{
			get
			{
				return deletePart ??
						(deletePart = new RelayCommand(obj =>
						{

							if (SelectedPart != null)
							{
								// Removing the part does not detach ItemPropertyChanged from it.
								Parts.Remove(SelectedPart);
								OnChanged();
							}
						}));
			}
		}
		/// <summary>
		/// Команда добавления нового элемента в коллекцию доп элементов
		/// </summary>
		private RelayCommand addPart;
		public RelayCommand AddPart
		{
			get
			{
				return addPart ??
						(addPart = new RelayCommand(obj =>
						{
							var ids = new System.Collections.Generic.List<string>();
							foreach (Part part in Parts)
								ids.Add(part.ID_element);

							PartsWindowViewModel vm = FactoryDB.CreatePartsWindowViewModel(FactoryDB.PartSelectionMode.Select, ids);
							PartsWindow w = new PartsWindow(vm);
							w.ShowDialog();

							if (vm.DialogResult == true)
							{
								Part part = FactoryDB.CreatePart(vm.SelectedPart.ID, vm.QuantityOfSelectingParts, true, string.Empty);
								part.PropertyChanged += ItemPropertyChanged;
								Parts.Add(part);
								OnChanged();
							}
						}));
			}
		}
		#endregion
		#endregion

		#region События

		#region Общие для любого объекта

		public virtual event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string prop)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
			// Every property notification also raises Changed, also on an unbound object, so a
			// setter that announces three names fires Changed three times.
			OnChanged();
		}

		/// <summary>
		/// Обработчик события изменения свойства подчиненного объекта
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The sender and argument are ignored; any change in a child part counts as a change
			// of this object.
			OnChanged();
		}
		#endregion

		/// <summary>
		/// Событие происходит после всех Change
		/// </summary>
		public event EventHandler Changed;
		protected void OnChanged()
		{
			// A null check, then the invoke; Changed is raised even when nothing listens to
			// PropertyChanged.
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
		#endregion

		#region Конструктор
		protected BaseObjectDrawingViewModel()
		{
		}
		#endregion

		#region Методы

		#region Xml
		/// <summary>
		/// Преобразование данных объекта в XElement для последующей работы с Xml
		/// </summary>
		/// <returns></returns>
		public abstract XElement ToXElement();
		#endregion

		/// <summary>
		/// Возвращает список компонентов данного объекта
		/// </summary>
		/// <returns></returns>
		public abstract ObservableCollection<Part> GetBillOfMaterials();
		#endregion
	}
}
