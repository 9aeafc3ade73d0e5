/*
 * Maps one dataType element: its name attribute and a baseType child, deserialized into BaseType.
 */
using System.Xml.Serialization;
using Lanvonor.Software.Xml.ProjectT.TypesT.DataTypeT.BaseTypeT;

namespace Lanvonor.Software.Xml.ProjectT.TypesT.DataTypeT
{
    public class DataType
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("baseType", typeof(BaseType))]
        public BaseType BaseType { get; set; }

    }





}
