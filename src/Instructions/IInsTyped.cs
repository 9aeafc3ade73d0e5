using Lanvonor.Utility.Messages;
using Lanvonor.POU;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Typed instruction interface. This is a <see cref="T:IInsSized"/> instruction that has an <see cref="T:InstrInfo"/>
    /// object to associate with it.
    /// </summary>
    interface IInsTyped : IInsSized
    {
        /// <summary>
        /// Instruction information for the instruction.
        /// </summary>
        InstrInfo instrInfo { get; set; }
    }
}
