namespace Lanvonor.Instructions
{
    /// <summary>
    /// Variable interface. This is a <see cref="T:IInsTypedVar"/> instruction that supports the variable-name information.
    /// </summary>
    interface IInsVariable
    {
        /// <summary>
        /// The expression for the (<see cref="T:IInsTypedVar"/>) variable instruction.
        /// </summary>
        string Expression { get; set; }

        /// <summary>
        /// The instruction is fixed value.
        /// This affects coils processing.
        /// </summary>
        bool IsConstant { get; set; }
    }
}
