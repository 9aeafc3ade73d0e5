/*
 * Groups conversion block instructions under Block, passing every construction argument unchanged
 * to the base constructor.
 */
using System.Xml.Linq;
using Lanvonor.POU;
using Lanvonor.DataCache;

namespace Lanvonor.Instructions
{
    internal class Conversion : Block
    {
        public Conversion(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
}
