using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.Extensions;

namespace Lanvonor.Instructions
{
	// Can't make static because some instructions have a localId Attribute
	// that refers to other localIds for their connections
	class LocalId
	{
        /// <summary>
        /// Throws if the attribute is blank or not an integer; a missing attribute throws
        /// NullReferenceException.
        /// </summary>
        public static int GetLocalId(XElement instruction)
        {
            //get the instruction localId
            string localIdStr = instruction.Attribute(XMLNames.Instruction_Attr_LocalId).Value.ToString();
            if (localIdStr.IsNullOrBlank())
            {
                throw new ArgumentException("LocalId(XElement instruction) localId IsNullOrBlank");
            }
            int localId;
            if (!int.TryParse(localIdStr, out localId))
            {
                throw new ArgumentException("LocalId(XElement instruction) localId is not an int");
            }
            return localId;
        }
    }
}
