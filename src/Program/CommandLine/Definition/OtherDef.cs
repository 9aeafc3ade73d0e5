/*
 * Defines the always-available flags for program help, version and the licence summary and
 * details. Every flag has ReqMinFunc set to None, so it can be used with no licence at all. The
 * help text and argument matching both follow the order of Options.
 */
using System;

using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Definition
{
	internal class OtherDef : DefBase
	{
		public ArgBool	Help						{ get; set; }							// Account Only
		public ArgBool	Version						{ get; set; }							// Account Only
		public ArgBool	LicenseSummary				{ get; set; }							// Account Only
		public ArgBool	LicenseDetails				{ get; set; }							// Account Only

		public OtherDef()
		{
			Title = "Other Arguments\n";
			Help = new ArgBool()						{ ShortName = "?", LongName = "Program-Help", Description = "Display program help", ReqMinFunc = Licensed.Functionality.None };
			Version = new ArgBool()						{ ShortName = "pv", LongName = "Program-Version", Description = "Display program version", ReqMinFunc = Licensed.Functionality.None };
			LicenseSummary = new ArgBool()				{ ShortName = "lS", LongName = "License-Summary", Description = "Display chosen license", ReqMinFunc = Licensed.Functionality.None };
			LicenseDetails = new ArgBool()				{ ShortName = "lD", LongName = "License-Details", Description = "Display all licenses", ReqMinFunc = Licensed.Functionality.None };

			// The order added here is the order the flags appear in help. It is also the order
			// ArgProcessing tries them against each argument, where the first one to consume it
			// wins.
			Options.Add(Version);
			Options.Add(LicenseSummary);
			Options.Add(LicenseDetails);
			Options.Add(Help);
		}
	}
}
