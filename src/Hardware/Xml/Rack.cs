using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lanvonor.Hardware.Xml
{
    /// <summary>
    /// A main or expansion rack. Both kinds share this class; only the element name in
    /// RackSystem differs.
    /// </summary>
    public class Rack : IRackBase
    {
        public Rack()
        {
            Slots = new List<Slot>();
        }
        [XmlAttribute("version")]
        public string Version { get; set; }
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("clsid")]
        public string CLSID { get; set; }
        [XmlElement("catalogVersion")]
        public string CatalogVersion { get; set; }
        [XmlElement("catalogNumber")]
        public string CatalogNumber { get; set; }
        [XmlElement("majorType")]
        public string MajorType { get; set; }
        [XmlElement("minorType")]
        public string MinorType { get; set; }
        [XmlElement("slotCount")]
        public string SlotCount { get; set; }
        [XmlElement("fanKit")]
        public string FanKit { get; set; }
        [XmlElement("rackNumber")]
        public string RackNumber { get; set; }
        /// <summary>
        /// Every slot position has a slot element, in order, including empty ones.
        /// </summary>
        [XmlElement("slot")]
        public List<Slot> Slots { get; set; }
    }
}
