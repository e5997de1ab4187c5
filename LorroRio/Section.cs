/*
 * A named, ordered group of bill items that holds numbered parts and nested subsections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuaraVel.Core.Entities;

namespace LorroRio
{
    public class Section
    {
        public Section(string name, int order)
        {
            Name = name;
            Number = string.Empty;
            Order = order;
            Parts = new Dictionary<Part, string>();
            Headers = new ObservableCollection<Section>();
        }

        public string Name { get; set; }
        /// <summary>
        /// Empty until multilevel numbering sets it.
        /// </summary>
        public string Number { get; set; }
        public int Order { get; set; }
        public ObservableCollection<Section> Headers { get; set; }
        /// <summary>
        /// Maps each merged part to its item number text.
        /// </summary>
        public Dictionary<Part, string> Parts { get; set; }
    }
}
