/*
 * Groups advanced-math block instructions under Block, passing every construction argument
 * unchanged to the base constructor.
 */
using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.POU;

namespace Lanvonor.Instructions
{
    internal class AdvancedMath : Block
    {
        public AdvancedMath(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
}
