/*
 * Defines a command-line option whose parameter is parsed into a MemoryCriteriaOpt. Assign does
 * the parsing, but a bad value is only caught later, when TestIsValid asks the parsed object
 * whether it is valid.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Reporting.Access;

namespace Lanvonor.Program.CommandLine.Definition.SpecialTypes
{
	internal class ArgMemoryCriteria : ArgBase, IArgValue<MemoryCriteriaOpt>
	{
		protected MemoryCriteriaOpt	_memoryCriteria;
		
		public MemoryCriteriaOpt Value																			{	get { return _memoryCriteria; } }
		public ArgMemoryCriteria() : base()							{ HasParameter = true; ParameterName = "Param"; }

		/// <summary>
		/// Always returns Set, even when the text cannot be parsed. The parse failure only shows up
		/// later through TestIsValid.
		/// </summary>
		public override ArgState Assign(string arg)
		{
			base.Assign(arg);
			_memoryCriteria = new MemoryCriteriaOpt(arg);
			return ArgState.Set;
		}
		/// <summary>
		/// A required option that was never assigned fails because the field is still null. An
		/// optional one that was never assigned keeps the base result.
		/// </summary>
		public override bool TestIsValid()
		{
			bool valid = base.TestIsValid();
			if (IsRequired)																						// If it's required then check we have some stuff defined
			{
				if (_memoryCriteria == null)	valid = false;							else	valid &= _memoryCriteria.IsValid;
			}
			else																								// else IIF someone has created the object, make sure it's valid
			{
				if (_memoryCriteria != null)																	valid &= _memoryCriteria.IsValid;
			}
			return valid;
		}
		public override string ValidationError()
		{
			// The letters in brackets are shown to the user exactly as written.
			return MarkerShort + ShortName + " could not interpret \"" + Input + "\" as <" + ParameterName + "> (IOMCGS)";
		}
	}
}
