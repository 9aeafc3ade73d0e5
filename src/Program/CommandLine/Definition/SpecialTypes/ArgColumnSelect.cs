/*
 * Wraps a command-line option whose single parameter is parsed into a ColumnSelectOpt. Assign
 * records the raw text through ArgBase and builds the option from it. TestIsValid combines
 * ArgBase's state rule with the parsed value's own IsValid, and ValidationError supplies the
 * message that ArgBase.ReportState falls back to.
 */
using System.Linq;
using Lanvonor.Reporting.Access;
using Lanvonor.Program.CommandLine.Processing;

namespace Lanvonor.Program.CommandLine.Definition.SpecialTypes
{
    class ArgColumnSelect : ArgBase, IArgValue<ColumnSelectOpt>
    {
        public ColumnSelectOpt Value { get { return(_columnSelect); } }

        /// <summary>
        /// Starts as a default ColumnSelectOpt, so an unset optional argument is still checked
        /// against that default's IsValid.
        /// </summary>
        protected ColumnSelectOpt _columnSelect = new ColumnSelectOpt();

        public ArgColumnSelect()
        {
            HasParameter = true;
            ParameterName = "Param";
        }

        public override ArgState Assign(string arg)
        {
            // Use normal assignment for string argument (everything is valid by default)
            base.Assign(arg);

            // Create custom type value from input argument 
            _columnSelect = new ColumnSelectOpt(arg);
            return (ArgState.Set);
        }

        public override bool TestIsValid()
        {
            bool valid = base.TestIsValid();

            if (IsRequired)
            {
                // A required argument with no parsed value is invalid whatever the base state
                // check said.
                if (_columnSelect == null)
                    valid = false;
                else
                    valid &= _columnSelect.IsValid;
            }
            else
            {
                if (_columnSelect != null)
                    valid &= _columnSelect.IsValid;
            }

            return (valid);
        }

        public override string ValidationError()
        {
            return (string.Format("{0}{1} could not interpret \"{2}\" as <{3}> (NDAVACME)",
                ArgBase.MarkerShort, ShortName, Input, ParameterName));
        }
    }
}
