using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Lanvonor.Utility;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Processing
{
	/// <summary>
	/// Matches command-line text against groups of option definitions, then checks licence level,
	/// per-option state and mutually exclusive sets. Read the outcome from IsValid, Messages and
	/// Unused after Process.
	/// </summary>
	internal class ArgProcessing
	{
		// Parsing
		private List<string>								_unused						= new List<string>();									// The arguments that weren't recognised
		private List<string>								_messages					= new List<string>();									// Shortname issues/errors encountered

		private bool										_isValid					= false;
		/// <summary>
		/// Of the options in each set, at most one may be given. A null from the caller becomes an
		/// empty list.
		/// </summary>
		private List<HashSet<IArgBase>>						_conflicts;
		
		// Used to pretty print
		private int											_maxWidthShort				= 0;
		private int											_maxWidthLong				= 0;
		
		private List<IArgBase>								_argDefList					= new List<IArgBase>();									// Flattened IArgBase's from the option list
		private List<IArgOptions>							_optionList					= new List<IArgOptions>();								// Argument options groups

		private Licensed									_licensed;

		public string										ProgramName					= "program";							// The name of the program (for help purposes)
		public string										ProgramDescription			= "program description";				// The description
		public string										CopyRight					{ get; set; }
		public string										EmailAddress				{ get; set; }
		public string										WebAddress					{ get; set; }

		private int											_wrapWidth					= 80;
		public int											WrapWidth {	get { return _wrapWidth; }
																// Values of zero or below are ignored, so wrapping
																// always keeps a positive limit.
																set	{ if (value > 0) { _wrapWidth = value;} } }
		public string										ErrorPrefix					{ get; set; }
		
		public List<string> Unused				{ get {		return _unused; } }
		public List<string> Messages			{ get {		return _messages; }  }
		public bool IsValid						{ get {		return _isValid; } }
		public Licensed Licensed				{ get {		return _licensed; } }
		
		public ArgProcessing
				(
					Licensed				licensed,
					string					progName,
					string					progDescription,
					string					copyright,
					string					emailAddress,
					string					webAddress,
					List<IArgOptions>		arguments,
					List<HashSet<IArgBase>>	conflicts
				)
		{
			_licensed = licensed;
			// Nulls become empty strings, so help text never prints null and the Length checks are
			// safe.
			ProgramName = (progName == null) ? string.Empty : progName.Trim();
			ProgramDescription = (progDescription == null) ? string.Empty :progDescription.Trim();
			CopyRight = (copyright == null) ? string.Empty : copyright.Trim();
			EmailAddress = (emailAddress == null) ? string.Empty : emailAddress.Trim();
			WebAddress = (webAddress == null) ? string.Empty : webAddress.Trim();
			_conflicts = (conflicts ?? new List<HashSet<IArgBase>>());

			ErrorPrefix = null;
																											// Create the list of argument options
			_optionList.AddRange(arguments);																// Already consolidated into a single object
																											// Flatten the arguments
			foreach (IArgOptions item in _optionList) { _argDefList.AddRange(item.Options);}				// Flatten the description/bool/param array
																											// Sort out how big we need to pad our columns
																											// Reflect the licensed size into this
			foreach (IArgBase item in _argDefList)
			{																								// Considering the License level requested
				_maxWidthShort = Math.Max(_maxWidthShort, item.ShortOptLength(_licensed.Functionalty));
				_maxWidthLong = Math.Max(_maxWidthLong, item.LongOptLength(_licensed.Functionalty));
			}
		}
		/// <summary>
		/// Process the arguments
		/// </summary>
		public void Process(List<string> args)
		{
			// Each argument is offered to the definitions in order and stops at the first that
			// consumes it. It counts as unused only when the last definition tried returned
			// Ignored.
			ArgProc found = ArgProc.Ignored;
			foreach (string arg in args)
			{
				foreach (IArgBase argDef in _argDefList)
				{
					// The order of _argDefList decides which definition wins when two could
					// consume the same text.
					if ((found = argDef.Process(arg)) == ArgProc.Consumed)
					{
						break;																	// has been found, no need to process it further
					}
				}
				if (found == ArgProc.Ignored)
				{
					_unused.Add((ErrorPrefix==null ? "" : ErrorPrefix) + arg);
				}
			}
																											// Set default answer to "yes, we're valid"
			_isValid = true;																				// All is well!
																											// Now see if we're overlicensed
																											// Now see if we're overlicensed
			foreach (IArgBase item in _argDefList)
			{
				// Any option set above the licensed level fails the run. The wording changes when
				// no licence is held at all.
				if (!item.IsLicensed(_licensed.Functionalty) && item.IsSet)								// Has this over reached its license?
				{
					_isValid = false;																	// then we're smoked!
																										// and make it clear why
					if (_licensed.Functionalty != Licensed.Functionality.None)
					{
						_messages.Add(string.Format("{0}{1} requires better than a {2} level license in order to be used",
							(ErrorPrefix == null ? "" : ErrorPrefix),
							item.Summary(_licensed.Functionalty, false, false),
							_licensed.Functionalty));
					}
					else
					{
						_messages.Add(string.Format("{0}{1} requires a valid license in order to be used",
							(ErrorPrefix == null ? "" : ErrorPrefix),
							item.Summary(_licensed.Functionalty, false, false),							// Report flags we set
							_licensed.Functionalty));
					}
				}
			}
			
			if (_unused.Count > 0)  _isValid = false;														// If there are unused parameters, we're out of here.
																											// Check each IArgBase
			string msg;
			foreach (IArgBase argDef in _argDefList)														// ...for validity
			{
				// ReportState returns null when the option is in a good state.
				if ((msg = argDef.ReportState()) != null)													// Report on the outcome of the ReportState
				{
					_isValid = false;
					_messages.Add((ErrorPrefix == null ? "" : ErrorPrefix) + msg);
				}
			}
																											// Check for combinational problems
			int cnt;
			List<string> opts;
			foreach (HashSet<IArgBase> item in _conflicts)													// Check each conflicted group
			{
				// Example: with a, b and c in one set and a and c given, cnt is 2 and the message
				// lists a and c, each prefixed by MarkerShort.
				cnt = (from p in item where p.IsSet select p).Count();										// Count the number that are set
				if (cnt > 1)																				// More than 1 is no good
				{
					_isValid = false;
					opts = new List<string>();																// For messaging purposes, gather up all the ShortNamed that are in conflict
					foreach (IArgBase arg in item)
					{
						if (arg.IsSet) opts.Add(ArgBase.MarkerShort + arg.ShortName);
					}
					_messages.Add ("Cannot combine " + string.Join(", ", opts));							// spew it out!
				}
			}
		}
		/// <summary>
		/// For when you're doing your own parsing
		/// </summary>
		/// <param name="unused"></param>
		public void AddUnused(string unused)														{ _unused.Add((ErrorPrefix == null ? "" : ErrorPrefix) + unused);  _isValid = false; }
		/// <summary>
		/// List entries are added as given, since lists taken from another ArgProcessing already
		/// carry its prefix.
		/// </summary>
		public void AddUnused(List<string> unused)													{ _unused.AddRange(unused); _isValid = false; }

		public void AddMessage(string msg)															{ _messages.Add((ErrorPrefix == null ? "" : ErrorPrefix) + msg);  _isValid = false; }
		public void AddMessage(List<string> msg)													{ _messages.AddRange(msg); _isValid = false; }

		/// <summary>
		/// Clears the results and leaves IsValid false until Process runs again.
		/// </summary>
		public void EmptyResults()																	{ _unused.Clear(); _messages.Clear(); _isValid = false; }
		/// <summary>
		/// Report the errors cited
		/// </summary>
		/// <returns></returns>
		public string ErrorMessages()
		{
			StringBuilder sb = new StringBuilder();
			int pad = 2;
			if (_messages.Count > 0)																		// there are messages to report
			{
				sb.AppendLine("Error in command line:");
				foreach (string item in _messages)
				{
					sb.AppendFormat("{0}{1}{2}", new String(' ', pad), item, Environment.NewLine);
				}
			}
			if (_unused.Count > 0)																			// there are unused arguments to report
			{
				if (_messages.Count > 0) sb.AppendLine();
				sb.AppendLine("Unused command line options:");
				sb.Append(new String(' ', pad));
				// This becomes true after the first item, so a comma goes before every item but
				// the first.
				bool first = false;
				foreach (string item in _unused)
				{
					sb.AppendFormat("{0}{1}", first ? ", " : "", item);
					first = true;
				}
				sb.AppendLine();
			}
			return sb.ToString();
		}
		/// <summary>
		/// Debug command that rattles out the options picked
		/// </summary>
		/// <returns></returns>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();
			foreach (IArgBase argDef in _argDefList)
			{
				sb.AppendLine(argDef.Dump());
			}
			return sb.ToString();
		}
		/// <summary>
		/// Documents the arguments
		/// </summary>
		/// <param name="detailed"></param>
		/// <returns></returns>
		public string Help(bool detailed = false)
		{
			// The summary wraps continuation lines to a 12-column indent.
			if (!detailed)	return HelpSummary(_wrapWidth, 12, true);
			else			return HelpDetailed();
		}
		/// <summary>
		/// Licensed options follow the usage prefix. Options above the licence follow in a second
		/// block, indented to the width of the usage prefix.
		/// </summary>
		private string HelpSummary(int wrapLength, int padWidth = 0, bool withUsage = false)
		{
			StringBuilder sb = new StringBuilder();
			int lineWidth = (withUsage ? "Usage: " : string.Empty).Length + ProgramName.Length;
			string us = (withUsage ? "Usage: " : string.Empty) + ProgramName;
			sb.Append(us);
																										// Find all the options that are licensed correctly
			HelpInfo hi = null;
			bool nonLic = false;
			foreach (IArgOptions item in _optionList)
			{
				hi = HelpSummaryOf(true, item.Options, wrapLength, lineWidth, padWidth);
				sb.Append(hi.HelpText);
				// The width carries across groups, so wrapping continues from where the previous
				// group ended.
				lineWidth = hi.LineWidth;
				nonLic |= hi.HasNonLicensedItems;
			}
																										// Now find all the options that are over-licensed
			if (nonLic)
			{
				sb.AppendLine();
				sb.AppendLine();
				if (_licensed.Functionalty != Licensed.Functionality.None)
				{
					sb.AppendFormat("{0} The following options require better than a {1} level license in order to be used:", new string(' ', us.Length), _licensed.Functionalty.ToString());
				}
				else
				{
					sb.AppendFormat("{0} The following options require a valid license in order to be used:", new string(' ', us.Length));
				}
				sb.AppendLine();
				sb.Append(new string(' ', us.Length));
				lineWidth = us.Length;
				foreach (IArgOptions item in _optionList)
				{
					hi = HelpSummaryOf(false, item.Options, wrapLength, lineWidth, us.Length);
					sb.Append(hi.HelpText);
					lineWidth = hi.LineWidth;
				}
			}
			return sb.ToString();
		}
		private HelpInfo HelpSummaryOf(bool showLicensed, List<IArgBase> opList, int wrapLength, int initialLength, int padWidth)
		{
			StringBuilder sb = new StringBuilder();
			int lineWidth = initialLength;
			int count = opList.Count;
			bool hasNonLic = false;
			for (int i = 0; i < count; i++)
			{
				IArgBase item = opList[i];
				// Relies on the ordering of the Functionality enum. The first pass keeps items at
				// or below the licensed level, the second keeps those above it.
				bool want = (showLicensed == true && item.ReqMinFunc <= _licensed.Functionalty)	||		// Want it because it's licensed
							(showLicensed == false && item.ReqMinFunc > _licensed.Functionalty);		// Want it because it isn't licensed
				// Tracked on both passes whatever showLicensed is, so the first pass tells the
				// caller whether a second block is needed.
				hasNonLic |= item.ReqMinFunc > _licensed.Functionalty;									// Remember if we're interested in it.
				if (want)
				{
					sb.Append(" ");
					// Level All keeps the summary entries free of unlicensed marks.
					string s = item.Summary(Licensed.Functionality.All, false, true);					// Don't flag non-licensed
					sb.Append(s);
					lineWidth += s.Length;
					// Wrap only once an item pushes past the limit, never after the last item.
					// Example: limit 80, width 75, item 10 gives 85, so a new line starts and the
					// width resets to padWidth.
					if (lineWidth > wrapLength && i < count - 1)
					{
						sb.AppendLine();
						sb.Append(new string(' ', padWidth));
						lineWidth = padWidth;
					}
				}
			}
			return new HelpInfo(sb.ToString(), lineWidth, hasNonLic);
		}
		private string HelpDetailed()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("{0} - {1}", ProgramName, ProgramDescription));
			bool lineRequired = true;
			if (CopyRight != null && CopyRight.Length > 0)
			{
				sb.AppendLine();
				sb.AppendLine(CopyRight);
				lineRequired = false;
			}
			if (EmailAddress != null && EmailAddress.Length > 0)
			{
				if (lineRequired) sb.AppendLine();
				sb.AppendFormat("For support and to report bugs, send emails to {0}{1}", EmailAddress, Environment.NewLine);
				lineRequired = false;
			}
			if (WebAddress != null && WebAddress.Length > 0)
			{
				if (lineRequired) sb.AppendLine();
				sb.AppendFormat("See {0} for more information{1}", WebAddress, Environment.NewLine);
			}
			sb.AppendFormat("Licensed Level: {0}{1}", _licensed.Functionalty.ToString(), Environment.NewLine);
			sb.AppendLine();
			sb.AppendFormat("{0}{1}", HelpSummary(_wrapWidth, 12, true), Environment.NewLine);		// withUsage, padWidth
			sb.AppendLine();
			sb.AppendLine("Where:");
																										// Look for any options that are not licensed to use, and provide a suitable warning
			bool hasUnlic = false;
			foreach (IArgOptions item in _optionList)
			{
				hasUnlic |= item.HasUnlicensed(_licensed.Functionalty);									// Is there an Arg that is not properly licensed
			}
			if (hasUnlic)
			{
				if (_licensed.Functionalty != Licensed.Functionality.None)
				{
					sb.AppendFormat("(Items marked with '*' require better than a {0} level license in order to be used)", _licensed.Functionalty.ToString());
				}
				else
				{
					sb.AppendFormat("(Items marked with '*' require a valid license in order to be used)");
				}
				sb.AppendLine();
				sb.AppendLine();
			}
			foreach (IArgOptions item in _optionList)
			{
				sb.Append(HelpDetailOf(item, 2, _maxWidthShort, _maxWidthLong, true));
			}
			return sb.ToString();
		}
		private string HelpDetailOf(IArgOptions argDef, int basePadding, int maxWidthShort, int maxWidthLong, bool appendLastLine = false)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}{1}{2}", new String(' ', basePadding), argDef.Title, Environment.NewLine);	// Title (user defined string with \n to control vertical)
			// Expanded text and notes align under the description. Example: basePadding 2 and
			// maxWidthShort 5 give 2 + 2 + 4 + 5 = 13.
			int expandedPadWidth = basePadding + 2 + 4 + maxWidthShort;
			bool isSpaced = false;
			foreach (IArgBase item in argDef.Options)
			{
				sb.AppendLine(item.Detail(_licensed.Functionalty, basePadding + 2, maxWidthShort, maxWidthLong));
				if (item.Expanded != null)	sb.Append(item.DetailExpanded(expandedPadWidth));
				// Reset for each item. A blank line follows an item only if a wildcard or repeat
				// note was printed.
				isSpaced = false;																				// Track if we've printed any additional lines

				// None, and any mode not listed below, print no wildcard note.
				if (item.HasParameter && item.ParameterWildCards != WildCards.None)
				{
					string wc = null;
					switch (item.ParameterWildCards)
					{
					case WildCards.FirstMatch:
						wc = string.Format("{0}Wildcards are allowed in <{1}>, but only the first match will be used{2}", new String(' ', expandedPadWidth), item.ParameterName, Environment.NewLine);
						break;
					case WildCards.AllMatches:
						wc = string.Format("{0}Wildcards are allowed in <{1}>, all matches will be used{2}", new String(' ', expandedPadWidth), item.ParameterName, Environment.NewLine);
						break;
					default:
						wc = null;
						break;
					}
					if (wc != null)
					{
						sb.Append(wc);
						isSpaced = true;
					}
				}
				if (item.IsRepeatable)
				{
					sb.AppendFormat("{0}This argument can be repeated multiple times{1}", new String(' ', expandedPadWidth), Environment.NewLine);
					isSpaced = true;
				}
				if (isSpaced) sb.AppendLine();
			}
			if (appendLastLine) sb.AppendLine();
			return sb.ToString();
		}
	}
}
