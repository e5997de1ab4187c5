/*
 * A plain data holder for an object type; XML serialization skips the two heading properties
 * marked XmlIgnore.
 */
using System.Xml.Serialization;

namespace LorroRio
{
    public class TypeOfObject
    {
        public string ID { get; set; }
        
        public string LocalizedName { get; set; }
        
        public bool IsUnknownObjectType {get;set;}

        [XmlIgnore]
        public string TargetHeaderName { get; set; }

        [XmlIgnore]
        public int TargetHeaderOrder { get; set; }
    }
}
