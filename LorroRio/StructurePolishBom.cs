/*
 * Holds one structure's BOM data. PolishBom uses Handle as a column name, Number, Name and
 * RotationAngle for headings, and NextPoleDistance for spans. Parts supplies quantities, and
 * ServiceLines nests entries of this same type whose Parts fill the service-line table.
 */
using System.Collections.ObjectModel;
using QuaraVel.Core.Entities;

namespace LorroRio
{
    public class StructurePolishBom
    {
        public TypeOfObject ObjectType { get; set; }
        public string Handle { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double NextPoleDistance { get; set; }
        public double DistanceFromStartPointOfLine { get; set; }
        public double RotationAngle { get; set; }
        public ObservableCollection<Part> Parts { get; set; } = new ObservableCollection<Part>();
        public ObservableCollection<StructurePolishBom> ServiceLines { get; set; } = new ObservableCollection<StructurePolishBom>();
    }
}
