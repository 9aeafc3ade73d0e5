using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lanvonor.Hardware.Xml
{
    /// <summary>
    /// A module in a slot, a sub-module, or the module behind a connector. The lists are
    /// pre-created so missing elements give empty lists instead of null.
    /// </summary>
    public class Module
    {
        public Module()
        {
            Modules = new List<Module>();
            Slots = new List<Slot>();
            Connectors = new List<Connector>();
            Groups = new List<Group>();
        }
        [XmlElement("catalogNumber")]
        public string CatalogNumber { get; set; }
        /// <summary>
        /// Sub-modules, as repeated module elements inside this module.
        /// </summary>
        [XmlElement("module")]
        public List<Module> Modules { get; set; }
        [XmlElement("slot")]
        public List<Slot> Slots { get; set; }
        [XmlElement("connector")]
        public List<Connector> Connectors { get; set; }
        [XmlElement("group")]
        public List<Group> Groups { get; set; }
    }
}
