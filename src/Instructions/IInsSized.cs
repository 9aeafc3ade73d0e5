using Lanvonor.Utility.Messages;
using Lanvonor.POU;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// A Sized instruction interface. This is an instruction that occupies physical space on a rung as defined based
    /// on either the number of input and output rows*columns or the length of GraphicValue string.
    /// </summary>
    interface IInsSized : IInsBase
    {
        /// <summary>
        /// The size of the instruction.
        /// </summary>
        Size size { get; set; }
    }
}
