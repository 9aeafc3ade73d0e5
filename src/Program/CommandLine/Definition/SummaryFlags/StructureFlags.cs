/*
 * Carries the message flags for the structure report's call-order and mapped-address output,
 * filled by StructureDef.Summary.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Program.CommandLine.Definition.SummaryFlags
{
    class StructureFlags
    {
        public MsgFlag CallOrder { get; set; }
        public MsgFlag MappedAddress { get; set; }

    } //EOF StructureFlags
} //EOF module
