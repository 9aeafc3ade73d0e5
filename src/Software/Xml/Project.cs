/*
 * Maps the root project element and its headers for XmlSerializer. A project holds fileHeader,
 * contentHeader and types elements, and types holds the dataType and pou lists whose classes live
 * in the other namespaces. The attribute strings, not the property names, fix the XML names, so
 * renaming a property keeps the format but editing an attribute string changes what is read and
 * written.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lanvonor.Software.Xml.ProjectT.TypesT.DataTypeT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT;

namespace Lanvonor.Software.Xml
{
    [XmlRoot("project", IsNullable = false)]
    public class Project
    {
        [XmlElement("fileHeader")]
        public ProjectT.FileHeader FileHeader { get; set; }

        [XmlElement("contentHeader")]
        public ProjectT.ContentHeader ContentHeader { get; set; }

        [XmlElement("types")]
        public ProjectT.Types Types { get; set; }

    }

    namespace ProjectT
    {
        public class FileHeader
        {
            /// <summary>
            /// All header values stay plain strings; no date or version parsing happens here.
            /// </summary>
            [XmlAttribute("creationDateTime")]
            public string CreationDateTime { get; set; }
            [XmlAttribute("productVersion")]
            public string ProductVersion { get; set; }
            [XmlAttribute("productName")]
            public string ProductName { get; set; }
            [XmlAttribute("companyName")]
            public string CompanyName { get; set; }
        }
        public class ContentHeader
        {
            [XmlAttribute("name")]
            public string Name { get; set; }
            /// <summary>
            /// Scaling is reached through coordinateInfo, then ld, then scaling, and its x and y
            /// stay text.
            /// </summary>
            [XmlElement("coordinateInfo")]
            public CoordinateInfo CoordinateInfo { get; set; }
        }



        public class Types
        {
            [XmlArray("dataTypes")]
            [XmlArrayItem("dataType")]
            public List<TypesT.DataTypeT.DataType> DataTypes { get; set; }
            [XmlArray("pous")]
            [XmlArrayItem("pou")]
            public List<TypesT.PousT.Pou> Pous { get; set; }

            /// <summary>
            /// Both lists start empty, so code building a project can add data types and pous
            /// without null checks.
            /// </summary>
            public Types()
            {
                Pous = new List<Pou>();
                DataTypes = new List<DataType>();
            }
        }
    }
}

namespace Lanvonor.Software.Xml
{
    /// <summary>
    /// Holds only name and vendor attributes, separate from the AddData classes of the pou mapping.
    /// </summary>
    public class AddDataInfo
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("vendor")]
        public string Vendor { get; set; }
    }
    public class CoordinateInfo
    {
        [XmlElement("ld")]
        public Ld Ld { get; set; }
    }
    public class Ld
    {
        [XmlElement("scaling")]
        public Scaling Scaling { get; set; }
    }
    public class Scaling
    {
        [XmlAttribute("x")]
        public string X { get; set; }
        [XmlAttribute("y")]
        public string Y { get; set; }

    }
}
