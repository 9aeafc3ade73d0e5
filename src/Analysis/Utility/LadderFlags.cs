/*
 * Gathers the ladder output settings from the command-line flag groups: AutoGenBlank from the
 * process flags, and MsgFlag, Annotate and ShowRungNum from the message flags. A null LadderBody
 * flag is replaced by a MsgFlag built with false, so the constructor never leaves MsgFlag null.
 */
using Lanvonor.Program.CommandLine.Definition;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Analysis.Utility
{
    internal class LadderFlags
    {
        public MsgFlag MsgFlag { get; set; }
        public bool Annotate { get; set; }
        public bool ShowRungNum { get; set; }
        public bool AutoGenBlank { get; set; }

        public LadderFlags(Lanvonor.Program.CommandLine.Definition.SummaryFlags.ProcessFlags procFlags, Lanvonor.Program.CommandLine.Definition.SummaryFlags.MessageFlags msgFlags)
        {
            AutoGenBlank = procFlags.AutoGenBlank;

            // MsgFlag
            MsgFlag = msgFlags.LadderBody ?? new MsgFlag(false);

            // Additional parameters
            Annotate = msgFlags.LadderAnnotate;
            ShowRungNum = msgFlags.LadderShowRungNum;
        }
    }
}
