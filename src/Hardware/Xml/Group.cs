using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lanvonor.Hardware.Xml
{
    /// <summary>
    /// A named group of module parameters, such as "Settings" or "Data Areas".
    /// </summary>
    public class Group
    {
        public Group()
        {
            Parameters = new List<Parameter>();
        }
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("parameter")]
        public List<Parameter> Parameters { get; set; }
    }
    /// <summary>
    /// ClassID tells what the parameter is, for example "reference" for a reference address such
    /// as %I00001 or "ref_length" for its length.
    /// </summary>
    public class Parameter
    {
        [XmlElement("classID")]
        public string ClassID { get; set; }
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("value")]
        public string Value { get; set; }
    }
}
