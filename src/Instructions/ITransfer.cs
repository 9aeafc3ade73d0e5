using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Transfer interface. This is a <see cref="T:IInsVariable"/> instruction that supports additional Transfer information.
    /// </summary>
    interface ITransfer
    {
        /// <summary>
        /// Transfer status & data for the (<see cref="T:IInsVariable"/>) variable instruction.
        /// </summary>
        SizedData Transfer { get; set; }
    }
}
