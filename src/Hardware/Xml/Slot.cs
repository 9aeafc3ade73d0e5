using System;
using System.Xml;
using System.Xml.Serialization;

namespace Lanvonor.Hardware.Xml
{
    public class Slot
    {
        /// <summary>
        /// Null when the slot element has no module element, which is an empty slot.
        /// </summary>
        [XmlElement("module")]
        public Module Module { get; set; }
    }
}
