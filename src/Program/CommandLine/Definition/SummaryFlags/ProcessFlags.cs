using System;

namespace Lanvonor.Program.CommandLine.Definition.SummaryFlags
{
	/// <summary>
	/// Plain settable bools that stay false until a caller assigns them.
	/// </summary>
	internal class ProcessFlags
	{
		// Process Flags - Defined here rather than Params as they are used in more than 1 module
		public bool						SkipFBs					{ get; set; }
		public bool						SkipAnalysis			{ get; set; }
		public bool						AutoGenBlank			{ get; set; }
	}
}
