/*
 * XmlSerializer mappings for an EGD exchanges document. The EGDExchanges root holds
 * BuildInformation, a Device wrapping its DeviceConfiguration, and a series of Exchange entries,
 * each with a TransferDefinition listing variable or block definitions. Properties marked
 * XmlAttribute become attributes and the rest become child elements named after the property, so
 * renaming a property changes the XML it reads and writes. Int properties missing from the XML
 * stay zero.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lanvonor.EGD.Xml
{
    public class BuildInformation
    {
        [XmlAttribute]
        public string Editable { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ToolVersion { get; set; }
        public string ValidationCode { get; set; }
        public string LastBuildDate { get; set; }
        public string LastBuildTime { get; set; }
    }
    public class Device
    {
        public DeviceConfiguration DeviceConfiguration
        {
            get;
            set;
        }
    }
    public class DeviceConfiguration
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Rate { get; set; }
        public string LocalProducerID { get; set; }
        public int PPSEGDLANType { get; set; }
        public int PPSEGDLANA { get; set; }
        public int PPSEGDLANB { get; set; }
        public int PPSEGDDestination { get; set; }
    }
    public class DeviceValidation
    {
        [XmlAttribute]
        public string Editable { get; set; }
    }
    [XmlRoot("EGDExchanges", IsNullable=false)]
    public class EGDExchanges
    {
        /// <summary>
        /// Starts with an empty Exchanges list so code building a document can add exchanges
        /// without a null check.
        /// </summary>
        public EGDExchanges() 
        {
            Exchanges = new List<Exchange>();
        }
        public BuildInformation BuildInformation { get; set; }
        public Device Device { get; set; }
        /// <summary>
        /// Items are written with no wrapper element: each one is its own Exchange element directly
        /// under the root, so two exchanges give two sibling Exchange elements.
        /// </summary>
        [XmlElement("Exchange")]
        public List<Exchange> Exchanges { get; set; }
    }
    public class Exchange
    {
        public enum ESendType
        {
            Always
        }
        public enum EModeType
        {
            Produced,
            Consumed
        }
        /// <summary>
        /// Enum attributes are written as the member name, such as SendType="Always" or
        /// ModeType="Consumed"; text that matches no member makes deserialization fail.
        /// </summary>
        [XmlAttribute]
        public ESendType SendType { get; set; }
        [XmlAttribute]
        public EModeType ModeType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProducerID { get; set; }
        public int ExchangeID { get; set; }
        public int Signature { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public int Period { get; set; }
        public int Timeout { get; set; }
        public TransferDefinition TransferDefinition { get; set; }
    }
    public class TransferDefinition
    {
        public TransferDefinition() 
        {
            IOTransferTable = new List<VariableOrBlockDefinition>();
        }
        /// <summary>
        /// Unlike Exchanges, this list has no XmlElement attribute, so its entries sit inside an
        /// IOTransferTable element, each named VariableOrBlockDefinition after its type.
        /// </summary>
        public List<VariableOrBlockDefinition> IOTransferTable { get; set; }
    }
    public class VariableOrBlockDefinition
    {
        [XmlAttribute]
        public string Type { get; set; }
        [XmlAttribute]
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public int LengthInUnits { get; set; }
        public int OffsetInBytes { get; set; }
        public int BitOffset { get; set; }
        public string PointAddress { get; set; }
        //This section contains ExtensionVariable components
        public string DisplayVarName { get; set; }
        public string VarDataType { get; set; }
        public string IgnoreVal { get; set; }
        public int ArraySize { get; set; }
    }
}
