using System;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Program.CommandLine.Definition.SummaryFlags
{
	// This class holds the Message Flags for items that are just name regex match controlled
	// The outputs described here are built by common code which parses the Raw Analysis Items
	// and filters/builds a specific set of IOutput objects
	internal class MessageFlags
	{
		/// <summary>
		/// Each MsgFlag carries its own set state plus the verbose, quiet and no-warnings switches,
		/// as built by ArgBool.Flag.
		/// </summary>
		public MsgFlag					Chain									{ get; set; }
		public MsgFlag					BlockInterface							{ get; set; }
		public MsgFlag					Force									{ get; set; }
		public MsgFlag					Preload									{ get; set; }
		public MsgFlag					Hardware								{ get; set; }
		public bool						IsHardwareSuppressDescription			{ get; set; }
		public MsgFlag					EGD										{ get; set; }
		public bool						IsEGDSuppressDescription				{ get; set; }
		public MsgFlag					Code									{ get; set; }
		public MsgFlag					ReportSummary							{ get; set; }
		/// <summary>
		/// NameRegex should be read only when this is true.
		/// </summary>
		public bool						IsNameRegex								{ get; set; }	// If true then the string below is populated/valid
		public string					NameRegex								{ get; set; }	
		public MsgFlag					LadderBody								{ get; set; }
		public MsgFlag					LadderInterface							{ get; set; }
		public MsgFlag					LadderDerived							{ get; set; }
		/// <summary>
		/// These are plain bools, not MsgFlag, so they carry no verbosity settings of their own.
		/// </summary>
		public bool						LadderAnnotate							{ get; set; }
		public bool						LadderShowRungNum						{ get; set; }
		public MsgFlag					StructTextBody							{ get; set; }
		public MsgFlag					StructTextInterface						{ get; set; }
		public MsgFlag					StructTextDerived						{ get; set; }
		public bool						StructTextAnnotate						{ get; set; }
	}
}
