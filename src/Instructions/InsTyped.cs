using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.POU;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Adds the InstrInfo parsed from addData to a sized instruction.
    /// </summary>
    internal class InsTyped : InsSized, IInsTyped
    {
        public InstrInfo instrInfo { get; set; }

        public InsTyped(XElement instr, Data data, Pou pou, bool annotateID)
            : base(instr, data, pou, annotateID)
        {
            // Throws if the addData/instrInfo element or its id is missing.
            this.instrInfo = new InstrInfo(instr);
        }
    }
}
