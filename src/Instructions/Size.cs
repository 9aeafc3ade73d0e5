/*
 * Reads an instruction's height, which must be an integer or construction throws, and its width,
 * which stays null when it is absent or not numeric.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Instructions
{
	class Size
	{
		public int height { get; set; }

		public int? width { get; set; }

		public Size(XElement instr)
		{
			// get height attribute - Required
			int? heightOpt = XMLNames.IntAttribute(instr, XMLNames.Instruction_Attr_Height);
			int? widthOpt = XMLNames.IntAttribute(instr, XMLNames.Instruction_Attr_Width);
			if (!heightOpt.HasValue)
			{
				throw new ArgumentException("Size(XElement instr) height Attribute is not valid");
			}
			height = heightOpt.Value;
			width = widthOpt;
		}

	}
}
