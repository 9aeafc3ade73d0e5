/*
 * Defines a command-line option whose parameter becomes a SortCriteriaOpt. Parsing happens in
 * Assign, while acceptance is decided afterwards in TestIsValid from the parsed object's own
 * IsValid.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Reporting.Access;

namespace Lanvonor.Program.CommandLine.Definition.SpecialTypes
{
	internal class ArgSortCriteria : ArgBase, IArgValue<SortCriteriaOpt>
	{
		protected SortCriteriaOpt	_sortCriteria;

		public SortCriteriaOpt Value																			{	get { return _sortCriteria; } }
		public ArgSortCriteria() : base()							{ HasParameter = true; ParameterName = "Param"; }

		/// <summary>
		/// Records the raw text through the base first, so Input is available to ValidationError.
		/// It reports Set whatever the parse outcome.
		/// </summary>
		public override ArgState Assign(string arg)
		{
			base.Assign(arg);
			_sortCriteria = new SortCriteriaOpt(arg);
			return ArgState.Set;
		}
		/// <summary>
		/// If the option is required and absent, the null field makes it invalid. If it is optional
		/// and absent, only the base check applies.
		/// </summary>
		public override bool TestIsValid()
		{
			bool valid = base.TestIsValid();
			if (IsRequired)																						// If it's required then check we have some stuff defined
			{
				if (_sortCriteria == null)	valid = false;							else	valid &= _sortCriteria.IsValid;
			}
			else																								// else IIF someone has created the object, make sure it's valid
			{
				if (_sortCriteria != null)																	valid &= _sortCriteria.IsValid;
			}
			return valid;
		}
		public override string ValidationError()
		{
			// The bracketed letters are echoed to the user unchanged.
			return MarkerShort + ShortName + " could not interpret \"" + Input + "\" as <" + ParameterName + "> (nNdDaA)";
		}
	}
}
