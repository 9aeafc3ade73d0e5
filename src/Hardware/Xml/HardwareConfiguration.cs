using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lanvonor.Hardware.Xml
{
    /// <summary>
    /// XmlSerializer root for the HardwareConfiguration.xml entry of a hardware configuration zip.
    /// Element names are lowercase, as in Connector.
    /// </summary>
    [XmlRoot("hardwareConfiguration", IsNullable=false)]
    public class HardwareConfiguration
    {
        [XmlElement("rackSystem")]
        public RackSystem RackSystem { get; set; }
    }
    public class RackSystem
    {
        /// <summary>
        /// The lists are pre-created so a file with no racks gives empty lists instead of null.
        /// </summary>
        public RackSystem()
        {
            Racks = new List<Rack>();
            ExpansionRacks = new List<Rack>();
        }
        /// <summary>
        /// Racks appear inline as repeated rack and expansionRack elements, without a wrapping
        /// list element.
        /// </summary>
        [XmlElement("rack")]
        public List<Rack> Racks { get; set; }
        [XmlElement("expansionRack")]
        public List<Rack> ExpansionRacks { get; set; }
    }
}
