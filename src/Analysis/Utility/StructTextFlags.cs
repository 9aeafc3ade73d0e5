using Lanvonor.Program.CommandLine.Definition;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Analysis.Utility
{
    /// <summary>
    /// Structured-text options; AutoGenBlank leaves the description of auto-created variables
    /// empty.
    /// </summary>
    internal class StructTextFlags
    {
        public MsgFlag MsgFlag { get; set; }
        public bool Annotate { get; set; }
        public bool AutoGenBlank { get; set; }

        public StructTextFlags(Lanvonor.Program.CommandLine.Definition.SummaryFlags.ProcessFlags procFlags, Lanvonor.Program.CommandLine.Definition.SummaryFlags.MessageFlags msgFlags)
        {
            AutoGenBlank = procFlags.AutoGenBlank;

            // MsgFlag
            MsgFlag = msgFlags.StructTextBody ?? new MsgFlag(false);

            // Additional parameters
            Annotate = msgFlags.StructTextAnnotate;
        }
    }
}
