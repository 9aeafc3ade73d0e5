using static Lanvonor.Program.Licensing.Licensed;

namespace Lanvonor.Program.CommandLine.Processing
{
    /// <summary>
    /// Interface for base argument processing class and its implementing class(es) for objects.
    /// </summary>
    internal interface IArgBase
    {
        /// <summary>
        /// Minimum required functionality (packaging level) for option, using same flags as the Licensed (package).
        /// </summary>
        Functionality ReqMinFunc { get; set; }
        /// <summary>
        /// Argument's short option tag.
        /// </summary>
        string ShortName { get; set; }
        /// <summary>
        /// Argument's long option tag.
        /// </summary>
        string LongName { get; set; }
        /// <summary>
        /// Description of argument.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// More detailed description to show when expanded.
        /// </summary>
        string Expanded { get; set; }
        /// <summary>
        /// Argument required as option for program operation.
        /// </summary>
        bool IsRequired { get; set; }
        /// <summary>
        /// Argument can be set multiple times.
        /// </summary>
        bool IsRepeatable { get; set; }
        /// <summary>
        /// Argument has a parameter programatic / inline parameter.
        /// </summary>
        bool HasParameter { get; set; }
        /// <summary>
        /// Argument parameter name, used for display.
        /// </summary>
        string ParameterName { get; set; }
        /// <summary>
        /// Parameter can use wildcards.
        /// </summary>
        WildCards ParameterWildCards { get; set; }
        /// <summary>
        /// Parameter is case sensitive.
        /// </summary>
        bool CaseSensitive { get; set; }
        /// <summary>
        /// The original command-line usage for the option's filter.
        /// </summary>
        string Input { get; }
        /// <summary>
        /// Current state of the argument option.
        /// </summary>
        ArgState State { get; set; }
        /// <summary>
        /// Option is set.
        /// </summary>
        bool IsSet { get; }
        /// <summary>
        /// Validation of object passed.
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// Process an argument and determine if it's applicable.
        /// </summary>
        /// <param name="arg">Command-line argument.</param>
        /// <returns>Returnf if argument was consumed or ignored.</returns>
        ArgProc Process(string arg);
        /// <summary>
        /// Determine if an argument will run with the licensed functionality.
        /// </summary>
        /// <param name="licensedFunctionality">Actual licensed value.</param>
        /// <returns>true: it is licensed, false: it is not</returns>
        bool IsLicensed(Functionality licensedFunctionality);
        /// <summary>
        /// Return the length of the short option form.
        /// </summary>
        /// <param name="licensedFunctionality">Actual licensed value.</param>
        /// <returns>Default length should be 1, return 0 for not licensed.</returns>
        int ShortOptLength(Functionality licensedFunctionality);
        /// <summary>
        /// Return the length of the long option form.
        /// </summary>
        /// <param name="licensedFunctionality">Actual licensed value.</param>
        /// <returns>0 for not licensed, others for maximum length.</returns>
        int LongOptLength(Functionality licensedFunctionality);
        /// <summary>
        /// A short singleline usage for the argument.
        /// </summary>
        string ShortUsage { get; }
        /// <summary>
        /// Provide a summary of usage for the option.
        /// </summary>
        /// <param name="licensedFunctionality">The licensed functionality to be used (reqMinFunc of parser).</param>
        /// <param name="mark">Mark required & conditional items.</param>
        /// <param name="showReq">Show required as conditional, optional items as unconditional.</param>
        /// <returns>A possibly formatted string.</returns>
        string Summary(Functionality licensedFunctionality = Functionality.All, bool mark = false, bool showReq = true);
        /// <summary>
        /// Provide details of usage for the option.
        /// </summary>
        /// <param name="minRecFunctionality">Minimum recognised level of functionality which could use this option.</param>
        /// <param name="padding">Initial line's left padding.</param>
        /// <param name="widthShort">Fixed width of the short option's field.</param>
        /// <param name="widthLong">Fixed width of the long option's field.</param>
        /// <returns>A possibly formatted string.</returns>
        string Detail(Functionality minRecFunctionality, int padding = 0, int widthShort = 0, int widthLong = 0);
        /// <summary>
        /// Provide expanded details for a single option (one line only).
        /// </summary>
        /// <param name="padding">Initial line's left padding.</param>
        /// <returns></returns>
        string DetailExpanded (int padding = 0);
        /// <summary>
        /// Assign new value to Option. State determines outcome.
        /// </summary>
        /// <param name="arg">Value to assign.</param>
        /// <returns>New state.</returns>
        ArgState Assign(string arg);
        /// <summary>
        /// Return a Option and its Value.
        /// </summary>
        /// <returns>A string, typically debug, showing their internals.</returns>
        string Dump();
        /// <summary>
        /// Report the validation state of the argument.
		/// Used usually after all processing has completed.
        /// </summary>
        /// <returns>The Validity, and if invalid why and what options were conflicting.</returns>
        string ReportState();
        /// <summary>
        /// The reason for the validation error, if any.
        /// (Only valid after Process() is called).
        /// </summary>
        /// <returns>The message for an invalid state.</returns>
        string ValidationError();
    }
}
