/*
 * Reads the layout and access attributes of one element of a user-defined type from an XML
 * variable element, using a child element found inside its addData child. All the work happens in
 * the XElement constructor. It resets every property through InitProperties, then checks and
 * parses the attributes in a fixed order. It stops at the first one that is missing or does not
 * parse and puts the reason in Msg. HasElement and IsValid show how far it got, and ToString sums
 * up the result for reports.
 */
using Lanvonor.Analysis.Utility;
using System.Text;
using System.Xml.Linq;

namespace Lanvonor.Variables
{
    /// <summary>
    /// Values parsed before a failure are kept, so rely on the other properties only when IsValid
    /// is true.
    /// </summary>
    internal class UDTElementInfo
    {
        /// <summary>
        /// When the element is in a UDT, these are the properties
        /// of that element from the addData element.
        /// </summary>
        #region "Properties"
        public int? MinimumByteAlignement { get; set; }
        /// <summary>
        /// Null when its attribute is absent or, like MinimumByteAlignement, when the attribute did
        /// not parse.
        /// </summary>
        public int? SizeInBytes { get; set; }
        public int BitMask { get; set; }
        public int ByteOffset { get; set; }
        public bool DefaultRetentiveState { get; set; }
        public bool Public { get; set; }
        public bool Visible { get; set; }
        public bool Allocated { get; set; }
        public bool HasElement { get; set; }
        public bool IsValid { get; set; }
        public string Msg { get; set; }
        #endregion

        /// <summary>
        /// Leaves the object in its reset state: HasElement and IsValid are false, both optional
        /// sizes are null and Msg is empty.
        /// </summary>
        public UDTElementInfo()
        {
            InitProperties();
        }

        public UDTElementInfo(XElement varEl)
        {
            // Reset first, so every early return below leaves the default values for anything not
            // yet parsed.
            InitProperties();

            XElement addDataEl = varEl.Element(XMLNames.AddData_El);
            if(addDataEl == null)
            {
                Msg = string.Format("addData is null: {0}", XMLNames.AddData_El);
                return;
            }

            XElement udtEl = addDataEl.Element(XMLNames.UDTElementInfo_El);
            if(udtEl == null)
            {
                Msg = string.Format("udtEl is null: {0}", XMLNames.UDTElementInfo_El);
                return;
            }

            // From here on HasElement stays true even if a later attribute fails, which tells bad
            // UDT data apart from a missing addData or missing UDT child.
            HasElement = true;

            // Alignment and size are optional: a missing attribute is skipped, but one that is
            // present and does not parse ends the constructor.
            XAttribute minAlignAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_MinimumByteAlignement);
            if(minAlignAttr != null)
            {
                int? minAlignTemp;
                MinimumByteAlignement = minAlignTemp = IntParse(minAlignAttr.Value.ToString());
                if(minAlignTemp == null)
                {
                    Msg = string.Format("MinimumByteAlignement is bad: {0}, {1}", XMLNames.UDTElementInfo_Attr_MinimumByteAlignement, minAlignAttr.ToString());
                    return;
                }
            }

            XAttribute sizeBytesAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_SizeInBytes);
            if (sizeBytesAttr != null)
            {
                int? sizeBytesTemp;
                SizeInBytes = sizeBytesTemp = IntParse(sizeBytesAttr.Value.ToString());
                if (sizeBytesTemp == null)
                {
                    Msg = string.Format("SizeInBytes is bad: {0}, {1}", XMLNames.UDTElementInfo_Attr_SizeInBytes, sizeBytesAttr.ToString());
                    return;
                }
            }

            // From the bit mask on, every attribute is required. Each step either stores the value
            // or sets Msg and returns, so later properties keep their reset values.
            XAttribute bitMaskAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_BitMask);
            if(bitMaskAttr == null)
            {
                Msg = string.Format("bitMaskAttr is null: {0}", XMLNames.UDTElementInfo_Attr_BitMask);
                return;
            }
            int? bitMaskTemp = IntParse(bitMaskAttr.Value.ToString());
            if(bitMaskTemp == null)
            {
                Msg = string.Format("bitMaskTemp is bad: {0}", bitMaskAttr.ToString());
                return;
            }
            this.BitMask = (int) bitMaskTemp;

            XAttribute byteOffsetAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_ByteOffset);
            if (byteOffsetAttr == null)
            {
                Msg = string.Format("byteOffsetAttr is null: {0}", XMLNames.UDTElementInfo_Attr_ByteOffset);
                return;
            }
            int? byteOffsetTemp = IntParse(byteOffsetAttr.Value.ToString());
            if (byteOffsetTemp == null)
            {
                Msg = string.Format("byteOffsetTemp is bad: {0}", byteOffsetAttr.ToString());
                return;
            }
            this.ByteOffset = (int)byteOffsetTemp;

            XAttribute defaultStateAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_DefaultRetentiveState);
            if (defaultStateAttr == null)
            {
                Msg = string.Format("defaultStateAttr is null: {0}", XMLNames.UDTElementInfo_Attr_DefaultRetentiveState);
                return;
            }
            bool? defaultStateTemp = BoolParse(defaultStateAttr.Value.ToString());
            if (defaultStateTemp == null)
            {
                Msg = string.Format("defaultStateTemp is bad: {0}", defaultStateAttr.ToString());
                return;
            }
            this.DefaultRetentiveState = (bool)defaultStateTemp;

            XAttribute publicAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_Public);
            if (publicAttr == null)
            {
                Msg = string.Format("publicAttr is null: {0}", XMLNames.UDTElementInfo_Attr_Public);
                return;
            }
            bool? publicTemp = BoolParse(publicAttr.Value.ToString());
            if (publicTemp == null)
            {
                Msg = string.Format("publicTemp is bad: {0}", publicAttr.ToString());
                return;
            }
            this.Public = (bool)publicTemp;

            XAttribute visibleAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_Visible);
            if (visibleAttr == null)
            {
                Msg = string.Format("visibleAttr is null: {0}", XMLNames.UDTElementInfo_Attr_Visible);
                return;
            }
            bool? visibleTemp = BoolParse(visibleAttr.Value.ToString());
            if (visibleTemp == null)
            {
                Msg = string.Format("visibleTemp is bad: {0}", visibleAttr.ToString());
                return;
            }
            this.Visible = (bool)visibleTemp;

            XAttribute allocatedAttr = udtEl.Attribute(XMLNames.UDTElementInfo_Attr_Allocated);
            if (allocatedAttr == null)
            {
                Msg = string.Format("allocatedAttr is null: {0}", XMLNames.UDTElementInfo_Attr_Allocated);
                return;
            }
            bool? allocatedTemp = BoolParse(allocatedAttr.Value.ToString());
            if (allocatedTemp == null)
            {
                Msg = string.Format("allocatedTemp is bad: {0}", allocatedAttr.ToString());
                return;
            }
            this.Allocated = (bool)allocatedTemp;

            // Reached only when all six required attributes parsed; Msg then stays empty.
            IsValid = true;
        }

        /// <summary>
        /// Sets the values a caller sees for anything the constructor did not reach.
        /// </summary>
        void InitProperties()
        {
            this.MinimumByteAlignement = null;
            this.SizeInBytes = null;
            this.BitMask = 0;
            this.ByteOffset = 0;
            this.DefaultRetentiveState = false;
            this.Public = false;
            this.Visible = false;
            this.Allocated = false;
            this.HasElement = false;
            this.IsValid = false;
            this.Msg = string.Empty;
        }

        /// <summary>
        /// int.TryParse with the current culture accepts an optional sign and surrounding
        /// whitespace but not decimals or hex, so "12" gives 12 while "0x0C" or "1.5" give null.
        /// </summary>
        int? IntParse(string text)
        {
            int temp;
            if(int.TryParse(text, out temp))
            {
                return temp;
            }
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace,
        /// and rejects "1" or "0", which makes the attribute invalid here.
        /// </summary>
        bool? BoolParse(string text)
        {
            bool temp;
            if(bool.TryParse(text, out temp))
            {
                return temp;
            }
            return null;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            // Fixed widths keep report columns lined up: a valid element at offset 8 with size 4
            // prints "VL Offset:   8,  Size:   4  " followed by Msg. The Size part is left out
            // when no size was read.
            buffer.AppendFormat("{0,2} Offset:{1,4}", this.IsValid ? "VL" : "NV", this.ByteOffset);
            if(this.SizeInBytes != null)
            {
                buffer.AppendFormat(",  Size:{0,4}", this.SizeInBytes.Value);
            }
            buffer.AppendFormat("  {0}", this.Msg);
            return buffer.ToString();
        }
    }
}
