/*
 * Serves as the base for command-line options. It matches tokens against the option's short or
 * long name, moves through ArgState as tokens arrive one at a time through Process, and renders
 * usage and help lines. A matching name either completes a flag or waits for the next token as its
 * parameter, which Assign stores. Subclasses change what a value means by overriding Assign,
 * IsDupedArgument, GetInput, TestIsSet, TestIsValid and ValidationError, and ReportState turns the
 * final state into an error message or null.
 */
using System;
using System.Text;
using System.Globalization;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Processing
{
    class ArgBase : IArgBase, IArgTest
    {
        /// <summary>
        /// Being static, a change here alters name matching, parameter detection and every rendered
        /// usage line for all options together.
        /// </summary>
        public static string MarkerShort = "-"; // assume this is the same for all instances of ArgBase____/IArgBase____ classes
        public static string MarkerLong = "--"; // assume this is the same for all instances of ArgBase____/IArgBase____ classes

        public Licensed.Functionality ReqMinFunc { get; set; }
        public string ShortName { get; set; }
        public string LongName { get; set; }
        public string Description { get; set; }
        public string Expanded { get; set; }
        public bool IsRequired { get; set; }
        public bool IsRepeatable { get; set; }
        public bool HasParameter { get; set; }
        public string ParameterName { get; set; }
        public WildCards ParameterWildCards { get; set; }
        public bool CaseSensitive { get; set; }

        /// <summary>
        /// Raw parameter text set by Assign; subclasses may expose something else through GetInput,
        /// which Input and Dump use.
        /// </summary>
        protected string _input;

        public virtual string GetInput()
        {
            return (_input);
        }

        public string Input { get { return (GetInput()); } }

        public ArgState State { get; set; }

        public bool IsSet { get { return (TestIsSet()); } }
        public bool IsValid { get { return (TestIsValid()); } }

        public string ShortUsage { get { return (string.Format("{0}{1}", MarkerShort, ShortName)); } }

        public ArgBase()
        {
            ReqMinFunc = Licensed.Functionality.None;
            ShortName = null;
            LongName = null;
            Description = null;
            Expanded = null;
            IsRequired = false;
            IsRepeatable = false;
            CaseSensitive = true;
            HasParameter = false;
            ParameterWildCards = WildCards.None;
            State = ArgState.NotSet;
            _input = null;
        }

        #region IArgBase Members

        /// <summary>
        /// Returns Consumed when the token belonged to this option and Ignored otherwise. For -f
        /// file, the token -f moves NotSet to NeedMore and then file is assigned. Duplicated and
        /// NotComplete fall to the default branch, so the option ignores every later token.
        /// </summary>
        public virtual ArgProc Process(string arg)
        {
            switch (State)
            {
                case ArgState.NotSet:
                case ArgState.AllowMultipleSet:
                    
                    // Matches the argument name?
                    
                    if (!NameMatch(arg))
                        return (ArgProc.Ignored);
                    
                    if (!HasParameter)
                    {
                        State = ArgState.Set;
                    }
                    else
                    {
                        State = ArgState.NeedMore;
                    }
                    return (ArgProc.Consumed);

                case ArgState.NeedMore:

                    // MarkerLong begins with MarkerShort, so any token starting with a dash,
                    // including a negative number such as -5, counts as the next option and leaves
                    // this one NotComplete.
                    if (arg.StartsWith(MarkerShort) || arg.StartsWith(MarkerLong))
                    {
                        State = ArgState.NotComplete;
                        return (ArgProc.Ignored);
                    }

                    if (IsDupedArgument(arg))
                    {
                        State = ArgState.Duplicated;
                        return (ArgProc.Ignored);
                    }

                    // The subclass decides the new state; ArgStringList returns AllowMultipleSet
                    // so that its name can match again.
                    State = Assign(arg);
                    return (ArgProc.Consumed);

                case ArgState.Set:
                    // A second appearance of the name marks the option Duplicated, which the base
                    // TestIsValid treats as invalid.
                    State = NameMatch(arg) ? ArgState.Duplicated : State;
                    return (ArgProc.Ignored);

                default:
                    
                    return (ArgProc.Ignored);
            }
        }
        
        /// <summary>
        /// Compares argument name to provided string using the specified case sensitivity.
        /// </summary>
        /// <param name="arg">string to test argument name against</param>
        /// <returns>Outcome of comparison</returns>
        protected bool NameMatch(string arg)
        {
            string sn = string.Format("{0}{1}", MarkerShort, ShortName);
            string ln = string.Format("{0}{1}", MarkerLong, LongName);

            if (ShortName != null && LongName != null) // both non-null → match to either
            {
                // Case is ignored only when CaseSensitive is false, and the invariant culture is
                // used; with ShortName sCO, the token -sco matches only in that case.
                return (string.Compare(sn, arg, !CaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
                        string.Compare(ln, arg, !CaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0);
            }
            else if (ShortName != null) // short name is non-null → ln is null → match to sn
            {
                return (string.Compare(sn, arg, !CaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0);
            }
            else if (LongName != null) // long name is non-null → sn is null → match to ln
            {
                return (string.Compare(ln, arg, !CaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0);
            }

            return (false); // everything is null (should never happen)
        }

        /// <summary>
        /// Relies on the enum order None 0, Trial 1, Standard 2, All 100: an option needing
        /// Standard is licensed under Standard or All but not under Trial.
        /// </summary>
        public bool IsLicensed(Licensed.Functionality licensedFunctionality)
        {
            return (ReqMinFunc <= licensedFunctionality);
        }
        /// <summary>
        /// What is the length of the short option?
        /// </summary>
        public int ShortOptLength(Licensed.Functionality licensedFunctionality)
        {
            return (Summary(licensedFunctionality, true, true).Length);
        }

        public int LongOptLength(Licensed.Functionality licensedFunctionality)
        {
            return (Summary(licensedFunctionality, true, true).Length);
        }

        public virtual bool IsDupedArgument(string arg)
        {
            return (false);
        }

        public virtual ArgState Assign(string arg)
        {
            _input = arg;
            return (ArgState.Set);
        }

        /// <summary>
        /// Builds the usage token: an optional mark prefix, brackets when the option is optional,
        /// the short name, &lt;ParameterName&gt; when a parameter is taken, and + when repeatable.
        /// For example, an unlicensed, optional, repeatable option with a parameter gives "* [-f
        /// &lt;Param&gt;]+".
        /// </summary>
        public virtual string Summary(Licensed.Functionality licensedFunctionality = Licensed.Functionality.All, bool mark = false, bool showReq = true)
        {

            return (string.Format("{0}{1}{2}{3}{4}{5}{6}",
                (mark)
                    ? ((IsLicensed(licensedFunctionality)) ? "  " : "* ")
                    : "",
                (showReq) ? ((IsRequired) ? "" : "[") : string.Empty,
                MarkerShort,
                ShortName,
                (HasParameter) ? string.Format(" <{0}>", ParameterName) : "",
                (showReq) ? ((IsRequired) ? "" : "]") : string.Empty,
                (IsRepeatable) ? "+" : string.Empty
                ));
        }

        public virtual string Detail(Licensed.Functionality licensedFunctionality, int padding = 0, int widthShort = 0, int widthLong = 0)
        {
            // Doubled braces survive the first Format, so padding 2 and widthShort 16 give the
            // format "  {0,-16}  {1}", which left-aligns the summary in 16 columns before the
            // description.
            string format = string.Format("{0}{{0,-{1}}}  {{1}}", new string(' ', padding), widthShort);
            return (string.Format(format,
                    Summary(licensedFunctionality, true, true), 
                    Description));
        }

        public virtual string DetailExpanded(int padding = 0)
        {
            // Each |-separated piece becomes its own padded line; Expanded must not be null, and
            // an empty string yields one padded empty line.
            string[] lines = Expanded.Split(new char[] { '|' });
            StringBuilder sb = new StringBuilder();

            foreach (string line in lines)
            {
                sb.AppendFormat("{0}{1}{2}", new string(' ', padding), line, Environment.NewLine);
            }

            return (sb.ToString());
        }

        public virtual string Dump()
        {
            // Gives a debug line such as "-sCO SET VLD" followed by the input text, with the state
            // code taken from DumpState.
            return (string.Format("{0}{1} {2} {3} {4}", MarkerShort, ShortName, DumpState(State), ((IsValid) ? "VLD" : "NVD"), Input));
        }

        private string DumpState(ArgState state)
        {
            switch (state)
            {
                case ArgState.Duplicated: return ("DUP");
                case ArgState.NeedMore:   return ("NDM");
                case ArgState.NotComplete:return ("NCP");
                case ArgState.NotSet:     return ("NST");
                case ArgState.AllowMultipleSet: return ("AMS");
                case ArgState.Set:        return ("SET");
                default:                  return("???");
            }
        }

        public virtual string ReportState()
        {
            // Checks run in order, so a required but unset option reports that it is missing
            // rather than a validation error. Options that are invalid for any other reason reach
            // ValidationError.
            if (IsValid)
                return (null);

            if (State == ArgState.NotSet && IsRequired)
            {
                return (string.Format("{0}{1} is a required option, but was not set", MarkerShort, ShortName));
            }

            if (State == ArgState.Duplicated)
            {
                return (string.Format("{0}{1} Was duplicated on the command line", MarkerShort, ShortName));
            }

            if (State == ArgState.NeedMore || State == ArgState.NotComplete)
            {
                return (string.Format("{0}{1} requires the <{2}> parameter", MarkerShort, ShortName, ParameterName));
            }

            return (ValidationError());
        }

        // What is problem with the input?
        public virtual string ValidationError()
        {
            return (string.Format("{0}{1} had and unknown error", MarkerShort, ShortName));
        }


        public virtual bool TestIsSet()
        {
            return (State == ArgState.Set);
        }

        /// <summary>
        /// Only Set, or NotSet on an optional argument, is valid; NeedMore, NotComplete and
        /// Duplicated are invalid here.
        /// </summary>
        public virtual bool TestIsValid()
        {
            return (State == ArgState.Set || (State == ArgState.NotSet && !IsRequired));
        }

        #endregion
    }


}
