/*
 * Groups bit-operation block instructions under Block, passing every construction argument
 * unchanged to the base constructor.
 */
using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.POU;

namespace Lanvonor.Instructions
{
    internal class BitOperation : Block
    {
        public BitOperation(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
}
