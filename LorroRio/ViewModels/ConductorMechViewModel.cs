using System;
using System.Windows;
using System.Windows.Media;

using Mech;

namespace LorroRio.ViewModels
{
    [Serializable]
    public class ConductorMechViewModel : BaseViewModel, ICloneable
    {
        private string name;

        /// <summary>
        /// Наименование провода
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("ToolTip");
            }
        }

        private double tn;

        /// <summary>
        /// Горизонтальная составляющая натяжения на стойке
        /// </summary>
        public double Tн
        {
            get { return tn; }
            set
            {
                tn = value;
                OnPropertyChanged("Tн");
                OnPropertyChanged("ToolTip");
            }
        }

        private double y;

        /// <summary>
        /// Подвесная высота провода
        /// </summary>
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                OnPropertyChanged("Y");
                OnPropertyChanged("ToolTip");

                // Screen Y grows downward from the ground line at 300 px, at 20 px per metre. Half
                // the 6 px circle is taken off so the circle is centred on the point. For example,
                // Y = 7 gives 300 - 140 - 3 = 157.
                Pixel_y = offset_y - y * scale - Diameter / 2;
            }
        }

        private double x;

        /// <summary>
        /// Смещение вдоль опоры, величина в диапазоне от -2 до 2
        /// </summary>
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                OnPropertyChanged("X");

                // The pole axis is at 80 px. For example, X = 0.1 gives 0.1 * 20 + 80 - 3 = 79.
                Pixel_x = x * scale + offset_x - Diameter / 2; 
            }
        }

        /// <summary>
        /// Геометрическое свойство элемента - диаметр круга, которым показывается провод
        /// </summary>
        public double Diameter
        {
            get { return 2 * 3; }
        }

        private const double offset_x = 80, offset_y = 300;
        private double pixel_x;

        /// <summary>
        /// Системная переменная положения подвеса провода по оси Х. Связана с переменной X
        /// </summary>
        public double Pixel_x
        {
            get { return pixel_x; }
            set
            {
                pixel_x = value;
                OnPropertyChanged("Pixel_x");
            }
        }

        private const double scale = 20;
        private double pixel_y;

        /// <summary>
        /// Системная переменная положения подвеса провода по ости Y. Связана с переменной Y
        /// </summary>
        public double Pixel_y
        {
            get { return pixel_y; }
            set
            {
                pixel_y = value;
                OnPropertyChanged("Pixel_y");
            }
        }

        private double voltage;

        /// <summary>
        /// Класс напряжения провода. По этому показателю программа отрисовывает цвет элемента провода.
        /// </summary>
        public double Voltage
        {
            get { return voltage; }
            set
            {
                voltage = value;
                OnPropertyChanged("Voltage");

                // Anything up to and including 1000 V counts as low voltage and is drawn dark
                // blue; anything higher is drawn red.
                if (voltage <= 1000)
                {
                    ColorCircle = Colors.DarkBlue;
                }
                else
                {
                    ColorCircle = Colors.Red;
                }
            }
        }

        private Color colorCircle;

        /// <summary>
        /// Цвет, по которому проверяется, какой тип провода - низковольтная ВЛ, высоковольтная ВЛ или ответвления к вводам
        /// </summary>
        public Color ColorCircle
        {
            get { return colorCircle; }
            set
            {
                colorCircle = value;
                OnPropertyChanged("ColorCircle");
            }
        }

        private int feederNumber;

        /// <summary>
        /// Принадлежность провода к фидеру
        /// </summary>
        public int FeederNumber
        {
            get { return feederNumber; }
            set
            {
                feederNumber = value; 
                OnPropertyChanged("FeederNumber");
                OnPropertyChanged("ToolTip");
            }
        }

        private double span;

        /// <summary>
        /// Длина ответвления к сторону подключения
        /// </summary>
        public double Span
        {
            get { return span; }
            set
            {
                span = value;
                OnPropertyChanged("Span");
            }
        }

        /// <summary>
        /// При наведении на сечение провода отображается подсказка
        /// </summary>
        public string ToolTip
        {
            // Argument {0} is the line break, so the tooltip has three lines: name with feeder,
            // tension in N, and height in m.
            get { return string.Format("{1} (фидер {2}){0}Тн={3} Н{0}H={4} м", Environment.NewLine, name, FeederNumber, tn, y); }
        }


        public ConductorMechViewModel(string _name, double _voltage, int _feederNumber)
        {
            name = _name;
            tn = 7000;
            // Y and X go through their setters so the pixel positions are worked out at once.
            Y = 7;
            X = 0.1;
            Voltage = _voltage;
            feederNumber = _feederNumber;
            span = 0;
        }
        /// <summary>
        /// Parameterless constructor for deserialization. Pixel positions and colour stay at their
        /// defaults until Y, X and Voltage are set.
        /// </summary>
        public ConductorMechViewModel()
        {
            name = "000";
        }

        /// <summary>
        /// Constructor for a service branch with the given span. Branches are always 400 V, on
        /// feeder 0, at 6 m.
        /// </summary>
        public ConductorMechViewModel(string _name, double _span)
        {
            name = _name;
            tn = 800;
            Y = 6;
            X = 0;
            Voltage = 400;
            feederNumber = 0;
            span = _span;
        }

        /// <summary>
        /// Клонирование без привязки в памяти
        /// </summary>
        public object Clone()
        {
            // Shallow copy is enough because every field is a value type or a string.
            return MemberwiseClone();
        }
    }
}
