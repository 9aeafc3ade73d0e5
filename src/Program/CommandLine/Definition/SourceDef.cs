/*
 * Declares the source-file options that feed the analysis: one program-code file plus optional
 * EGD, hardware, preload, force and interface files. CodeFile needs only a Trial licence. The rest
 * need Standard, so setting them under a lower licence makes ArgProcessing.Process mark the
 * command line invalid. WorkToDo lets callers tell whether any source input was given at all. The
 * three list options may be repeated.
 */
using System.Linq;

using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Definition
{
	internal class SourceDef : DefBase
	{
		public ArgStringList	ForceFile					{ get; set; }													// Account Optional repeatable (& force file processing)
		public ArgStringList	PreloadFile					{ get; set; }													// Account Optional repeatable (& preloaded file processing)
		public ArgString		CodeFile					{ get; set; }													// Account Required (one of the 'files')
		public ArgStringList	BlockInterfaceFile			{ get; set; }													// Account Optional repeatable (& block interface file processing)
		public ArgString		EGDFile						{ get; set; }													// Account Optional
		public ArgString		HardwareFile				{ get; set; }													// Account Optional

		public SourceDef()
		{
			Title = "Source File Arguments\n";
			// AllMatches makes the detailed help say every wildcard match is used. EGDFile and
			// HardwareFile use FirstMatch, so only the first match counts.
			CodeFile = new ArgString()					{ ShortName = "X", LongName = "Code-File", Description = "Program files (.xml) exported from the ME project", ParameterName = "ProgramFile(s)", ParameterWildCards = WildCards.AllMatches, ReqMinFunc = Licensed.Functionality.Trial };
			EGDFile = new ArgString()					{ ShortName = "E", LongName = "EGD-File", Description = "EGD Configuration file (.egd) exported from the ME project", ParameterName = "EGDFile", ParameterWildCards = WildCards.FirstMatch, ReqMinFunc = Licensed.Functionality.Standard };
			HardwareFile = new ArgString()				{ ShortName = "H", LongName = "Hardware-File", Description = "Hardware Configuration file (.hwc) exported from the ME project", ParameterName = "HardwareFile", ParameterWildCards = WildCards.FirstMatch, ReqMinFunc = Licensed.Functionality.Standard };

			// IsRepeatable adds the "can be repeated" note under this option in the detailed help.
			PreloadFile = new ArgStringList()			{ ShortName = "P", LongName = "Preload-File", Description = "Preload Variables (.xml) exported from the ME project", ParameterName = "PreloadFile(s)", ReqMinFunc = Licensed.Functionality.Standard, ParameterWildCards = WildCards.AllMatches, IsRepeatable = true };
			ForceFile = new ArgStringList()				{ ShortName = "V", LongName = "Var-Force-File", Description = "Force State of Variables as defined in user created text file(s)", ParameterName = "VarForceFile(s)", ReqMinFunc = Licensed.Functionality.Standard, ParameterWildCards = WildCards.AllMatches, IsRepeatable = true };

			BlockInterfaceFile = new ArgStringList()	{ ShortName = "I", LongName = "Interface-File", Description = "Function Block Interface Definitions as defined in user created text file(s)", ParameterName = "InterfaceFile(s)", ReqMinFunc = Licensed.Functionality.Standard, ParameterWildCards = WildCards.AllMatches, IsRepeatable = true };
			
			// Options order fixes both the help listing order and the order in which each argument
			// is offered to these definitions.
			Options.Add(CodeFile);
			Options.Add(EGDFile);
			Options.Add(HardwareFile);
			Options.Add(PreloadFile);
			Options.Add(ForceFile);
			Options.Add(BlockInterfaceFile);
		}
		/// <summary>
		/// True as soon as any one source option is set. For example, passing only -V with a force
		/// file still counts as work even though CodeFile is empty.
		/// </summary>
		public bool WorkToDo
		{
			get { return CodeFile.IsSet || EGDFile.IsSet || HardwareFile.IsSet || PreloadFile.IsSet || ForceFile.IsSet || BlockInterfaceFile.IsSet; }
		}
	}
}
