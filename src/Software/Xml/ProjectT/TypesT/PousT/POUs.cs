/*
 * Maps a pou element and everything beneath it for XmlSerializer. Pou carries name and pouType
 * attributes, an addData block, documentation text, an interface with five variable lists, and a
 * body. The nested namespaces mirror the element nesting, so two AddData classes and two AddDataT
 * namespaces share short names. Several references therefore carry a namespace prefix to pick the
 * right class. Lists are created in constructors so freshly built objects can be filled directly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.AddDataT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.InterfaceT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.InterfaceT.VariableT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.InterfaceT.VariableT.AddDataT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.InterfaceT.VariableT.InitialValueT;
using Lanvonor.Software.Xml.ProjectT.TypesT.PousT.PouT.InterfaceT.VariableT.TypeT;

namespace Lanvonor.Software.Xml.ProjectT.TypesT.PousT
{
    public class Pou
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("pouType")]
        public string PouType { get; set; }
        /// <summary>
        /// The usings import both PouT and VariableT, each of which holds an AddData, so the prefix
        /// selects the pou-level class.
        /// </summary>
        [XmlElement("addData")]
        public PouT.AddData AddData { get; set; }
        /// <summary>
        /// Documentation is read and written as the text of its element; a null value leaves the
        /// element out.
        /// </summary>
        [XmlElement("documentation")]
        public string Documentation { get; set; }
        [XmlElement("interface")]
        public Interface Interface { get; set; }
        [XmlElement("body")]
        public Body Body { get; set; }
    }

    namespace PouT
    {
        namespace AddDataT
        {
            /// <summary>
            /// Each size value is kept as a string, so no number parsing or range checking happens
            /// during deserialization.
            /// </summary>
            public class SizeData
            {
                [XmlAttribute("LocalMemoryAccess")]
                public string LocalMemoryAccess { get; set; }
                [XmlAttribute("FixedNonDiscreteSize")]
                public string FixedNonDiscreteSize { get; set; }
                [XmlAttribute("FixedDiscreteSize")]
                public string FixedDiscreteSize { get; set; }
                [XmlAttribute("ExtraNonDiscreteSpace")]
                public string ExtraNonDiscreteSpace { get; set; }
                [XmlAttribute("ExtraDiscreteSpace")]
                public string ExtraDiscreteSpace { get; set; }
                [XmlAttribute("ExtraLocalWords")]
                public string ExtraLocalWords { get; set; }
            }
            /// <summary>
            /// Attributes map to the four properties, and the element's own text content goes to
            /// Text.
            /// </summary>
            public class LockSettings
            {
                [XmlAttribute("Algorithm")]
                public string Algorithm { get; set; }
                [XmlAttribute("TimeKey")]
                public string TimeKey { get; set; }
                [XmlAttribute("LockStateEncr")]
                public string LockStateEncr { get; set; }
                [XmlAttribute("LockState")]
                public string LockState { get; set; }
                [XmlText]
                public string Text { get; set; }
            }
            public class VersionSettings
            {
                [XmlAttribute("Version")]
                public string Version { get; set; }
            }
            /// <summary>
            /// Coordinates, flags and the instruction id stay text exactly as they appear in the
            /// attributes.
            /// </summary>
            public class WireInfo
            {
                [XmlAttribute("y")]
                public string Y { get; set; }
                [XmlAttribute("x")]
                public string X { get; set; }
                [XmlAttribute("Flags")]
                public string Flags { get; set; }
                [XmlAttribute("InstrID")]
                public string InstrID { get; set; }
            }
            public class Dimension
            {
                [XmlAttribute("height")]
                public string Height { get; set; }
                [XmlAttribute("width")]
                public string Width { get; set; }
            }
        }
        /// <summary>
        /// The addData block of a pou: single child elements plus two repeated lists, each list
        /// wrapped in its own container element.
        /// </summary>
        public class AddData
        {
            [XmlAttribute("name")]
            public string Name { get; set; }
            [XmlElement("BlockType")]
            public string BlockType { get; set; }
            [XmlElement("SizeData")]
            public SizeData SizeData { get; set; }
            [XmlElement("LockSettings")]
            public LockSettings LockSettings { get; set; }
            [XmlElement("VersionSettings")]
            public VersionSettings VersionSettings { get; set; }
            /// <summary>
            /// Each WireInfo item sits inside a WireList wrapper element.
            /// </summary>
            [XmlArray("WireList")]
            [XmlArrayItem("WireInfo")]
            public System.Collections.Generic.List<WireInfo> WireList { get; set; }
            [XmlElement("dimension")]
            public Dimension Dimension { get; set; }
            /// <summary>
            /// Each reference is a PouReference element whose text is the string.
            /// </summary>
            [XmlArray("PouReferences")]
            [XmlArrayItem("PouReference")]
            public System.Collections.Generic.List<string> PouReferences { get; set; }

            /// <summary>
            /// With the lists created here, an empty list still writes its empty wrapper element
            /// when serialized, whereas a null list would leave the element out.
            /// </summary>
            public AddData()
            {
                WireList = new List<WireInfo>();
                PouReferences = new List<string>();
            }
        }


        namespace InterfaceT
        {
            namespace VariableT
            {
                namespace AddDataT
                {
                    /// <summary>
                    /// Pairs an element attribute with the element's text content.
                    /// </summary>
                    public class Description
                    {
                        [XmlAttribute("element")]
                        public string Element { get; set; }
                        [XmlText]
                        public string Text { get; set; }
                    }
                    /// <summary>
                    /// Same shape as Address: value and element attributes, no text.
                    /// </summary>
                    public class Retentive
                    {
                        [XmlAttribute("value")]
                        public string Value { get; set; }
                        [XmlAttribute("element")]
                        public string Element { get; set; }
                    }
                    public class Address
                    {
                        [XmlAttribute("value")]
                        public string Value { get; set; }
                        [XmlAttribute("element")]
                        public string Element { get; set; }
                    }
                    /// <summary>
                    /// All six attributes stay strings; offsets and masks are not parsed into
                    /// numbers.
                    /// </summary>
                    public class UDTElementInfo
                    {
                        [XmlAttribute("BitMask")]
                        public string BitMask { get; set; }
                        [XmlAttribute("ByteOffset")]
                        public string ByteOffset { get; set; }
                        [XmlAttribute("DefaultRetentiveState")]
                        public string DefaultRetentiveState { get; set; }
                        [XmlAttribute("Public")]
                        public string Public { get; set; }
                        [XmlAttribute("Visible")]
                        public string Visible { get; set; }
                        [XmlAttribute("Allocated")]
                        public string Allocated { get; set; }
                    }
                    /// <summary>
                    /// XML name matching is case-sensitive, so the lowercase "retentive" here must
                    /// stay lowercase while its neighbours stay capitalised.
                    /// </summary>
                    public class VariableData
                    {
                        [XmlAttribute("DisplayFormat")]
                        public string DisplayFormat { get; set; }
                        [XmlAttribute("retentive")]
                        public string Retentive { get; set; }

                        [XmlAttribute("Publish")]
                        public string Publish { get; set; }
                    }
                }
                /// <summary>
                /// The addData block of a single variable, with three maps that each wrap repeated
                /// items in their own container element.
                /// </summary>
                public class AddData
                {
                    [XmlAttribute("name")]
                    public string Name { get; set; }
                    [XmlElement("VariableData")]
                    public VariableData VariableData { get; set; }
                    [XmlElement("UDTElementInfo")]
                    public UDTElementInfo UDTElementInfo { get; set; }
                    [XmlArray("descriptionMap")]
                    [XmlArrayItem("description")]
                    public List<Description> Descriptions { get; set; }
                    [XmlArray("retentiveMap")]
                    [XmlArrayItem("retentive")]
                    public List<Retentive> Retentives { get; set; }
                    [XmlArray("addressMap")]
                    [XmlArrayItem("address")]
                    public List<Address> Addresses { get; set; }
                    /// <summary>
                    /// Starting all three maps empty lets code add descriptions, retentives and
                    /// addresses without null checks.
                    /// </summary>
                    public AddData()
                    {
                        Descriptions = new List<Description>();
                        Retentives = new List<Retentive>();
                        Addresses = new List<Address>();
                    }

                }

                namespace InitialValueT
                {
                    public class SimpleValue
                    {
                        [XmlAttribute("value")]
                        public string Value { get; set; }
                    }
                }
                /// <summary>
                /// Only a simpleValue child is mapped; its value attribute holds the initial value
                /// as text.
                /// </summary>
                public class InitialValue
                {
                    [XmlElement("simpleValue")]
                    public SimpleValue SimpleValue { get; set; }
                }

                namespace TypeT
                {
                    public class Derived
                    {
                        [XmlAttribute("name")]
                        public string Name { get; set; }
                    }
                    public class Array
                    {
                    }
                }
                /// <summary>
                /// Written elsewhere as VariableT.Type, so it cannot be confused with System.Type,
                /// which the System using also brings in.
                /// </summary>
                public class Type
                {
                    [XmlElement("derived")]
                    public Derived Derived { get; set; }

                }

            }
            /// <summary>
            /// One variable entry: name and address attributes, plus type, documentation,
            /// initialValue and addData children.
            /// </summary>
            public class Variable
            {
                [XmlAttribute("name")]
                public string Name { get; set; }
                [XmlAttribute("address")]
                public string Address { get; set; }
                [XmlElement("type")]
                public VariableT.Type Type { get; set; }
                [XmlElement("documentation")]
                public string Documentation { get; set; }
                [XmlElement("initialValue")]
                public InitialValue InitialValue { get; set; }
                /// <summary>
                /// An unqualified AddData here would resolve to PouT.AddData from the enclosing
                /// namespace, so the prefix selects the variable-level class.
                /// </summary>
                [XmlElement("addData")]
                public VariableT.AddData AddData { get; set; }
            }
        }

        /// <summary>
        /// Five variable lists, each in its own wrapper with variable items; the in-out wrapper is
        /// named inOutVariables.
        /// </summary>
        public class Interface
        {
            [XmlArray("localVars")]
            [XmlArrayItem("variable")]
            public List<InterfaceT.Variable> LocalVars { get; set; }
            [XmlArray("inputVars")]
            [XmlArrayItem("variable")]
            public List<InterfaceT.Variable> InputVars { get; set; }
            [XmlArray("outputVars")]
            [XmlArrayItem("variable")]
            public List<InterfaceT.Variable> OutputVars { get; set; }
            [XmlArray("inOutVariables")]
            [XmlArrayItem("variable")]
            public List<InterfaceT.Variable> InOutVars { get; set; }
            [XmlArray("globalVars")]
            [XmlArrayItem("variable")]
            public List<InterfaceT.Variable> GlobalVars { get; set; }

            /// <summary>
            /// All five lists start empty, so an interface can be filled or serialized without null
            /// checks.
            /// </summary>
            public Interface()
            {
                OutputVars = new List<InterfaceT.Variable>();
                InputVars = new List<InterfaceT.Variable>();
                InOutVars = new List<InterfaceT.Variable>();
                LocalVars = new List<InterfaceT.Variable>();
                GlobalVars = new List<InterfaceT.Variable>();
            }
        }
        public class Body
        {

        }
    }
}
