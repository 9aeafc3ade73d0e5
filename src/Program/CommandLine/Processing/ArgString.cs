/*
 * Defines a plain string option whose value is the raw parameter text.
 */
namespace Lanvonor.Program.CommandLine.Processing
{
	internal class ArgString : ArgBase, IArgValue<string>
	{
		public string Value											{	get { return Input; } }
		public ArgString() : base()									{ HasParameter = true; ParameterName = "Param"; }
	}
}
