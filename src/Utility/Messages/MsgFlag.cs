namespace Lanvonor.Utility.Messages
{
    using Lanvonor.Program.CommandLine.Processing;

    /// <summary>
    /// Decides which severities of message are printed: errors and warnings print when Error or
    /// Normal is set (warnings only without NoWarn), normal and debug lines only when Normal is set.
    /// </summary>
    internal class MsgFlag
    {
        public bool Quiet { get; set; }
        public bool Error { get; set; }
        public bool Normal { get; set; }
        public bool NoWarn { get; set; }

        /// <summary>
        /// Errors and warnings are always shown; normal lines only when isSet.
        /// </summary>
        public MsgFlag(bool isSet)
        {
            Quiet = false;
            Error = true;
            Normal = isSet;
            NoWarn = false;
        }

        /// <summary>
        /// A stage's own switch or verbose shows its listing; quiet silences everything, errors
        /// included; no-warnings hides warnings. Any of the three switches may be null.
        /// </summary>
        public MsgFlag(bool isSet, ArgBool verbose, ArgBool quiet, ArgBool noWarnings)
        {
            Quiet = quiet != null && quiet.IsSet;
            Error = !Quiet;
            Normal = !Quiet && (isSet || (verbose != null && verbose.IsSet));
            NoWarn = noWarnings != null && noWarnings.IsSet;
        }

        /// <summary>
        /// True when a line of that severity would print under this flag.
        /// </summary>
        public bool Match(MsgElement.Severity severity)
        {
            switch (severity)
            {
                case MsgElement.Severity.Error:
                    return Error || Normal;
                case MsgElement.Severity.Warning:
                    return (Error || Normal) && !NoWarn;
                default:
                    return Normal;
            }
        }

        /// <summary>
        /// A flag that shows a line when any of the flags would; it is quiet, or hides warnings,
        /// only when all of them do. Null flags are passed over.
        /// </summary>
        public static MsgFlag OR(params MsgFlag[] flags)
        {
            MsgFlag result = new MsgFlag(false) { Quiet = true, Error = false, Normal = false, NoWarn = true };
            foreach (MsgFlag f in flags)
            {
                if (f == null) continue;
                result.Quiet &= f.Quiet;
                result.Error |= f.Error;
                result.Normal |= f.Normal;
                result.NoWarn &= f.NoWarn;
            }
            return result;
        }
    }
}
