/*
 * Reads the VarInfo element under an instruction's addData into a required Flags value and
 * optional FlagsEx and ConstType values, and formats the flags for listings.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Instructions
{
	class VarInfo
	{
		#region Properties
		public int flags { get; set; }
		public int? flagsEx { get; set; }
		public int? constType { get; set; }

		#endregion

		#region Constructor

		public VarInfo(XElement instr)
		{
			// The VarInfo child is required; a missing VarInfo element throws ArgumentException.
			XElement datEl = instr.Element(XMLNames.AddData_El).Element(XMLNames.VarInfo_El);
			if (datEl == null)
			{
				throw new ArgumentException(string.Format("VarInfo(XElement instr) cannot find {0} data", XMLNames.VarInfo_El));
			}
			int? flagsOpt = XMLNames.IntAttribute(datEl, XMLNames.VarInfo_Attr_Flags);
			int? flagsExOpt = XMLNames.IntAttribute(datEl, XMLNames.VarInfo_Attr_FlagsEx);
			int? constOpt = XMLNames.IntAttribute(datEl, XMLNames.VarInfo_Attr_ConstType);
			if (!flagsOpt.HasValue)
			{
				throw new ArgumentException("VarInfo(XElement instr) flags Attribute is not valid");
			}
			flags = flagsOpt.Value;
			flagsEx = flagsExOpt;
			constType = constOpt;
		}

		#endregion

		#region Methods
		public override string ToString()
		{
			return ToString(0);
		}
		/// <summary>
		/// Prints Flags three ways after the padding: as a decimal right-aligned in five columns,
		/// as four hex digits and as 18 binary digits. For example 5 gives "    5 0005
		/// 000000000000000101 ".
		/// </summary>
		public virtual string ToString(int padding)
		{
			return string.Format("{0}{1,5} {2} {3} ", new string(' ', padding),
				flags, flags.ToString("X4"),
				System.Convert.ToString(flags, 2).PadLeft(18,'0'));
		}
		#endregion
	}
}
