using System;
using System.Collections.Generic;
using System.Linq;

namespace Mech
{
    /// <summary>
    /// Вариант ВЛ: фидеры, ответвления к вводам и весовые нагрузки на опоре
    /// </summary>
    public class Variant
    {
        public List<Feeder> Feeders { get; }
        public List<Branch> Branches { get; }
        public IEnumerable<Fitting> Fittings { get; }

        public Variant(List<Feeder> feeders, List<Branch> branches, IEnumerable<Fitting> fittings)
        {
            Feeders = feeders;
            Branches = branches;
            Fittings = fittings;
        }
    }

    /// <summary>
    /// Фидер - группа электрически связанных проводов одного напряжения
    /// </summary>
    public class Feeder
    {
        public List<Conductor> Conductors { get; }
        public string Number { get; }

        /// <summary>
        /// Напряжение фидера, В (по его проводам)
        /// </summary>
        public double Voltage => Conductors.Max(n => n.Voltage);

        public Feeder(List<Conductor> conductors, string number)
        {
            Conductors = conductors;
            Number = number;
        }
    }

    /// <summary>
    /// Весовая нагрузка на опоре (траверса, арматура): масса, кг; высота Y и смещение X от оси опоры, м
    /// </summary>
    public class Fitting : ICloneable
    {
        public string Name { get; set; }
        public double Mass { get; set; }
        public double Y { get; set; }
        public double X { get; set; }

        public Fitting()
        {
        }

        public Fitting(string name, double mass, double y, double x)
        {
            Name = name;
            Mass = mass;
            Y = y;
            X = x;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
