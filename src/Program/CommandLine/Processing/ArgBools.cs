namespace Lanvonor.Program.CommandLine.Processing
{
    /// <summary>
    /// Return status after processing an argument.
    /// </summary>
    internal enum ArgProc
    {
        /// <summary>
        /// Returned when the argument does not belong to this option, so the parser can offer it to
        /// the next option.
        /// </summary>
        Ignored,
        /// <summary>
        /// Returned when this option has taken the argument, which is then not offered to other
        /// options.
        /// </summary>
        Consumed
    }

    /// <summary>
    /// The various states that the arguments can be in.
    /// There is no equivalent 'failed validation' state as the code path is different.
    /// Also over-consumption is dealt with by the code, not the argument.
    /// </summary>
    internal enum ArgState
    {
        /// <summary>Default. Not set, able for processing.</summary>
        NotSet,
        /// <summary>Set</summary>
        Set,
        /// <summary>Set, and can have multiple instances. Able for processing.</summary>
        AllowMultipleSet,
        /// <summary>An intermediate state showing an option was set that required a parameter.</summary>
        NeedMore,
        /// <summary>An attempt to set something that cannot be (yet?) defined.</summary>
        Duplicated,
        /// <summary>Parsing stopped, augment needed. Not an argument error, but parsing terminated</summary>
        NotComplete
    }
}
