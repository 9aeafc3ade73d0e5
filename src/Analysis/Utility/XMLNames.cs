/*
 * Reads attributes off LINQ to XML elements as strings or nullable ints, and keeps the element and
 * attribute names that the instruction classes look up when they parse an instruction's XML.
 * IntAttribute turns an absent, blank or non-numeric attribute into null, so callers such as
 * Position, Size and VarInfo decide for themselves whether a value is required and throw their own
 * ArgumentException.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Extensions;

namespace Lanvonor.Analysis.Utility
{
	// holds handy XElement and name factories
	static class XMLNames
	{
		/// <summary>
		/// Gives the attribute as an int only when it exists, is not blank and parses with
		/// int.TryParse; every other case returns null. For example width="120" yields 120, while
		/// width="12.5" or a missing width yields null, which Size then keeps as an absent width.
		/// </summary>
		public static int? IntAttribute(this XElement el, string attrName)
		{
			var attr = el.Attribute(attrName);
			if (attr != null)
			{
				string strVal = attr.Value.ToString();
				int value;
				if (!strVal.IsNullOrBlank())
				{
					if(int.TryParse(strVal, out value))
					{
						return value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the raw attribute text, which can be empty, and returns null only when the
		/// attribute is absent, so a caller can tell a missing attribute from an empty one.
		/// </summary>
		public static string StrAttribute(this XElement el, string attrName)
		{
			var attr = el.Attribute(attrName);
			if (attr != null)
			{
				return attr.Value.ToString();
			}
			return null;
		}

		/// <summary>
		/// The names below are plain static fields, matched against the XML exactly as written,
		/// including case. Several share one text, such as Flags and FlagsEx for SegmentFlags,
		/// InstrInfo and VarInfo, so the prefix records which element a name is read from, not a
		/// different spelling.
		/// </summary>
		public static string Instruction_Attr_LocalId = "localId";
		public static string Instruction_Attr_Height = "height";
		public static string Instruction_Attr_Width = "width";
		public static string Instruction_Attr_TypeName = "typeName";
		public static string Instruction_Attr_InstanceName = "instanceName";
		public static string Instruction_Attr_Label = "label"; // for JMP instructions
		
		public static string Position_El = "position";
		public static string Position_Attr_x = "x";
		public static string Position_Attr_y = "y";
		public static string Content_El = "content";

		public static string SegmentFlags_El = "SegmentFlags";
		public static string SegmentFlags_Attr_Pos = "pos";
		public static string SegmentFlags_Attr_Flags = "Flags";
		public static string SegmentFlags_Attr_FlagsEx = "FlagsEx";

		public static string DataInit_El = "DataInit";
		public static string DataInit_Attr_Length = "length";
		public static string AddData_El = "addData";
		public static string BlockType_El = "BlockType";
		public static string Body_El = "body";
		public static string Interface_El = "interface";

		public static string InstrInfo_El = "InstrInfo";
		public static string InstrInfo_Attr_InstrID = "InstrID";
		public static string InstrInfo_Attr_Flags = "Flags";
		public static string InstrInfo_Attr_FlagsEx = "FlagsEx";
		public static string InstrInfo_Attr_Length = "length";

		public static string VarInfo_El = "VarInfo";
		public static string VarInfo_Attr_Flags = "Flags";
		public static string VarInfo_Attr_FlagsEx = "FlagsEx";
		public static string VarInfo_Attr_ConstType = "ConstType";

		public static string Expresion_El = "expression";

		public static string Variable_El = "variable";
		public static string Variable_Attr_FormalParameter = "formalParameter";
		public static string Variable_Attr_Name = "name";
		public static string Type_El = "type";
		public static string Array_El = "array";
		public static string Dimension_El = "dimension";
		public static string Dimension_Attr_Upper = "upper";
		public static string Dimension_Attr_Lower = "lower";
		public static string DescriptionArray_El = "descriptionArray";
		public static string Description_El = "description";
		public static string Description_Attr_Element = "element";

		public static string ConnectionPointIn_El = "connectionPointIn";
		public static string ConnectionPointOut_El = "connectionPointOut";

		public static string RelPosition_El = "relPosition";
		public static string RelPosition_Attr_x = "x";
		public static string RelPosition_Attr_y = "y";

		public static string Connection_El = "connection";
		public static string Connection_Attr_RefLocalID = "refLocalId";
		public static string Connection_Attr_FormalParameter = "formalParameter";

		public static string InputVariables_El = "inputVariables";
		public static string OutputVariables_El = "outputVariables";

		static public string UDTElementInfo_El = "UDTElementInfo";
		static public string UDTElementInfo_Attr_MinimumByteAlignement = "MinimumByteAlignement";
		static public string UDTElementInfo_Attr_SizeInBytes = "SizeInBytes";
		static public string UDTElementInfo_Attr_BitMask = "BitMask";
		static public string UDTElementInfo_Attr_ByteOffset = "ByteOffset";
		static public string UDTElementInfo_Attr_DefaultRetentiveState = "DefaultRetentiveState";
		static public string UDTElementInfo_Attr_Public = "Public";
		static public string UDTElementInfo_Attr_Visible = "Visible";
		static public string UDTElementInfo_Attr_Allocated = "Allocated";
	}
}
