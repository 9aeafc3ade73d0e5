/*
 * Holds the output flag and the AutoGenBlank setting for derived processing. AutoGenBlank is
 * copied from the process flags, and a null derivedFlag is replaced by a MsgFlag built with false,
 * so MsgFlag is not null when the constructor returns.
 */
using Lanvonor.Program.CommandLine.Definition;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Analysis.Utility
{
    internal class DerivedFlags
    {
        public MsgFlag MsgFlag { get; set; }
        public bool AutoGenBlank { get; set; }

        public DerivedFlags(Lanvonor.Program.CommandLine.Definition.SummaryFlags.ProcessFlags procFlags, Lanvonor.Program.CommandLine.Definition.SummaryFlags.MessageFlags msgFlags, MsgFlag derivedFlag)
        {
            AutoGenBlank = procFlags.AutoGenBlank;

            // MsgFlag
            MsgFlag = derivedFlag ?? new MsgFlag(false);
        }
    }
}
