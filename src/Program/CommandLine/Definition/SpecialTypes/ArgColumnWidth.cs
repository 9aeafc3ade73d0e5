/*
 * Handles a command-line option whose parameter text becomes a ColumnWidthOpt. Assign stores the
 * raw text via ArgBase and parses it, and TestIsValid ANDs ArgBase's state rule with the parsed
 * value's IsValid. ValidationError gives the text that ArgBase.ReportState returns when no
 * state-specific message applies.
 */
using System.Linq;
using Lanvonor.Reporting.Access;
using Lanvonor.Program.CommandLine.Processing;

namespace Lanvonor.Program.CommandLine.Definition.SpecialTypes
{
    class ArgColumnWidth : ArgBase, IArgValue<ColumnWidthOpt>
    {
        public ColumnWidthOpt Value { get { return (_columnWidth); } }

        /// <summary>
        /// Initialised to a default ColumnWidthOpt so validity can be checked before any value is
        /// assigned.
        /// </summary>
        protected ColumnWidthOpt _columnWidth = new ColumnWidthOpt();

        public ArgColumnWidth()
        {
            HasParameter = true;
            ParameterName = "Param";
        }

        public override ArgState Assign(string arg)
        {
            // Use normal assignment for string argument (everything is valid by default)
            base.Assign(arg);

            // Create custom type value from input argument 
            _columnWidth = new ColumnWidthOpt(arg);
            // Always Set, whatever base.Assign returned, so ArgBase.Process treats one value as
            // complete and marks a repeated option name as Duplicated.
            return (ArgState.Set);
        }

        public override bool TestIsValid()
        {
            bool valid = base.TestIsValid();

            if (IsRequired)
            {
                if (_columnWidth == null)
                    valid = false;
                else
                    valid &= _columnWidth.IsValid;
            }
            else
            {
                if (_columnWidth != null)
                    valid &= _columnWidth.IsValid;
            }

            return (valid);
        }

        public override string ValidationError()
        {
            return (string.Format("{0}{1} could not interpret \"{2}\" as <{3}> (Nnn:Dnn:Ann:Enn)",
                ArgBase.MarkerShort, ShortName, Input, ParameterName));
        }
    }
}
