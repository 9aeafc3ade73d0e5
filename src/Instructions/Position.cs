/*
 * Reads an element's integer x and y attributes and throws ArgumentException unless both parse, so
 * x="40" y="abc" is rejected.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Instructions
{
	class Position
	{
		public int x { get; set; }

		public int y { get; set; }

		public Position(XElement position)
		{
			// get x and y from position
			int? xOpt = XMLNames.IntAttribute(position, XMLNames.Position_Attr_x);
			int? yOpt = XMLNames.IntAttribute(position, XMLNames.Position_Attr_y);
			if (!xOpt.HasValue || !yOpt.HasValue)
			{
				throw new ArgumentException("Position(XElement position) x or y Attribute is not valid");
			}
			x = xOpt.Value;
			y = yOpt.Value;
		}
	}
}
