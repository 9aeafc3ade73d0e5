using System.Collections.Generic;
using static Lanvonor.Program.Licensing.Licensed;

namespace Lanvonor.Program.CommandLine.Processing
{
    /// <summary>
    /// Interface for a collection of options. Primarily used by the main parser routine.
    /// </summary>
    internal interface IArgOptions
    {
        /// <summary>
        /// An array of options/arguments to parse.
        /// </summary>
        List<IArgBase> Options { get; set; }
        /// <summary>
        /// The title preceding the command-line arguments.
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// Check if options contain any higher level functionality.
        /// </summary>
        /// <param name="licensedFunctionality">The level of functionality we have.</param>
        /// <returns>It contains some unlicensed functionality.</returns>
        bool HasUnlicensed(Functionality licensedFunctionality);
    }
}
