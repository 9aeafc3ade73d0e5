/*
 * A MoveUDT variant that sets Q as the user-defined-type parameter and marks it as an output
 * rather than an input.
 */
using System.Xml.Linq;

using Lanvonor.DataCache;

namespace Lanvonor.Instructions
{
  internal class MoveFromFlat : MoveUDT
  {
    public MoveFromFlat(XElement instr, Data data, POU.Pou pou, bool annotateID)
      : base(instr, data, pou, annotateID)
    {
      _udtParameter = "Q";
      _udtIsInput = false;
    }
  }
}
