using Lanvonor.Utility.Messages;
using Lanvonor.POU;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Typed variable instruction interface. This is a <see cref="T:IInsSized"/> instruction that has a <see cref="T:VarInfo"/>
    /// object to associate with it.
    /// </summary>
    interface IInsTypedVar : IInsSized
    {
        /// <summary>
        /// Variable information for the instruction.
        /// </summary>
        VarInfo varInfo { get; set; }
    }
}
