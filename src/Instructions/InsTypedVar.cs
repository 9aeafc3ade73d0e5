/*
 * Adds the VarInfo parsed from the instruction's addData element, so construction fails when that
 * data or its Flags attribute is invalid.
 */
using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Instructions
{
	internal class InsTypedVar : InsSized, IInsTypedVar
	{
		public VarInfo varInfo { get; set; }

		public InsTypedVar(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
			varInfo = new VarInfo(instr);
		}

	}
}
