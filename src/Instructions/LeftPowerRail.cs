/*
 * Stands for the left power rail and accepts only an instruction whose base kind is LeftPowerRail.
 * It ignores BackLink calls, so instructions fed by the rail can call it like any other
 * predecessor.
 */
using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;

namespace Lanvonor.Instructions
{
	internal class LeftPowerRail : InsBase
	{
		#region Constructors
		// Contructors
		public LeftPowerRail(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
			if (baseInstr != BaseInstrEnum.LeftPowerRail)
			{
				throw new System.ArgumentException("LeftPowerRail(XElement instr) baseInstr is not LeftPowerRail");
			}
		}
		#endregion

		#region Overrides
		// Methods
		public override void BackLink(ConnectionIn backLink, int fwdId, string fwdType)
		{

		}
		#endregion
	}


}
