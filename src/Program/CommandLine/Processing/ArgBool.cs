using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Program.CommandLine.Processing
{
	internal class ArgBool : ArgBase, IArgValue<bool>
	{
		/// <summary>
		/// Links to the shared verbosity switches. They stay null unless assigned, and are passed
		/// into every Flag built.
		/// </summary>
		public ArgBool	Verbose								{ get; set; }
		public ArgBool	NoWarnings							{ get; set; }
		public ArgBool	Quiet								{ get; set; }

		public bool Value																			{	get {	return IsSet; } }
		public ArgBool()	
		{
			Verbose = null;
			NoWarnings = null;
			Quiet = null;
		}
		public override bool TestIsValid()
		{
			// A flag must carry neither a parameter nor input text, whatever its set state.
			return (State == ArgState.Set || (State == ArgState.NotSet && !IsRequired))				// All is fine as long as... we've been assigned, or we're not required
					&& !HasParameter && Input == null																// (We are a flag that doesn't have a parameter)
					? true
					: false;
		}

		/// <summary>
		/// A new MsgFlag is built on each read, so later changes to the switches show through.
		/// </summary>
		public MsgFlag Flag						{		get { return new MsgFlag(IsSet, Verbose, Quiet, NoWarnings); } }
	}
}
