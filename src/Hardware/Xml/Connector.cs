/*
 * XML shapes for a connector: a version attribute and a module child element, plus a Choice pair
 * read from lowercase name and bin elements.
 */
namespace Lanvonor.Hardware.Xml
{
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class Choice
    {
        [System.Xml.Serialization.XmlElement("name")]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElement("bin")]
        public string Bin { get; set; }
    }
    public class Connector
    {
        [System.Xml.Serialization.XmlAttribute("version")]
        public string version { get; set; }
        [System.Xml.Serialization.XmlElement("module")]
        public Module Module { get; set; }
    }
}
