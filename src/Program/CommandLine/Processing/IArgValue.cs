namespace Lanvonor.Program.CommandLine.Processing
{
    /// <summary>
    /// Optional interface for returning command-line arguments in their default object types.
    /// </summary>
    internal interface IArgValue<T>
    {
        /// <summary>
        /// Return the value for an argument as its default object type.
        /// </summary>
        T Value { get; }
    }
}
