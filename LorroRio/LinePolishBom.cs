using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuaraVel.Core.Entities;

namespace LorroRio
{
    /// <summary>
    /// Эта структура создана для корректного создания спецификации. Данные одной линии: опоры, провод и дополнительные детали.
    /// </summary>
    public class LinePolishBom
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Handle { get; set; }
        public Part Conductor { get; set; }
        public double PolylineLength { get; set; }
        public LinkedList<StructurePolishBom> Structures { get; set; } = new LinkedList<StructurePolishBom>();
        public ObservableCollection<Part> ExtraParts { get; set; } = new ObservableCollection<Part>();
    }
}
