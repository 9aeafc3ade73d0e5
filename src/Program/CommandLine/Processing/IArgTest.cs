namespace Lanvonor.Program.CommandLine.Processing
{
    /// <summary>
    /// Optional interface for testing command-line arguments in their parameters. Sample tests for base object types.
    /// </summary>
    internal interface IArgTest
    {
        /// <summary>
        /// Test if can be valid.
        /// </summary>
        /// <returns>True can be valid, false cannot.</returns>
        bool TestIsValid();
        /// <summary>
        /// Test if is set.
        /// </summary>
        /// <returns>True if set, false not.</returns>
        bool TestIsSet();
    }
}
