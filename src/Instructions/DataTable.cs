/*
 * A Block subclass with only a constructor, so data table instructions get all their behaviour
 * from Block.
 */
using System.Xml.Linq;

using Lanvonor.DataCache;
using Lanvonor.POU;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Instructions
{
  internal class DataTable : Block
  {
    public DataTable( XElement instr, Data data, POU.Pou pou, bool annotateID)
      :base(instr, data, pou, annotateID)
    {
    }
  }
}
