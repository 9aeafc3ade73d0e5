/*
 * Turns a type filter of upper-case letters into yes/no flags for inputs, outputs, input/outputs,
 * globals, locals, members and unknowns, and writes the selected flags back as letters or labels.
 * The constructor runs Validate once. Each flag starts as null, which lets Validate catch a letter
 * given twice, and the public properties read null as false. A null or blank filter selects every
 * kind. Dump depends only on the flags, so it prints them in a fixed order whatever order the
 * letters came in.
 */
using System.Text;

namespace Lanvonor.Reporting.Access
{
    /// <summary>
    /// Type Criteria Command Line Option Class
    /// </summary>
    internal class TypeCriteriaOpt
    {
        public string Criteria { get { return _criteria; } }
        private string _criteria;

        public bool IsValid { get { return _isValid; } }
        private bool _isValid;

        public bool SelectInputs { get { return _selectInputs ?? false; } }
        /// <summary>
        /// Null means the letter has not been seen and true means it was given. Nothing ever stores
        /// false, so a false from the getter always comes from null.
        /// </summary>
        private bool? _selectInputs = null;

        public bool SelectOutputs { get { return _selectOutputs ?? false; } }
        private bool? _selectOutputs = null;

        public bool SelectInputsOutputs { get { return _selectInputsOutputs ?? false; } }
        private bool? _selectInputsOutputs = null;

        public bool SelectGlobals { get { return _selectGlobals ?? false; } }
        private bool? _selectGlobals = null;

        public bool SelectLocals { get { return _selectLocals ?? false; } }
        private bool? _selectLocals = null;

        public bool SelectMembers { get { return _selectMembers ?? false; } }
        private bool? _selectMembers = null;

        public bool SelectUnknowns { get { return _selectUnknowns ?? false; } }
        private bool? _selectUnknowns = null;


        public TypeCriteriaOpt(string criteria)
        {
            _criteria = criteria;
            _isValid = Validate(_criteria);
        }

        private bool Validate(string criteria)
        {
            // No filter means select everything: all seven flags become true and the input is
            // valid, so Dump(false) then gives "IOXGLMU".
            if ((criteria == null) || (criteria.Trim().Length == 0))
            {
                _selectInputs = true;
                _selectOutputs = true;
                _selectInputsOutputs = true;
                _selectGlobals = true;
                _selectUnknowns = true;
                _selectLocals = true;
                _selectMembers = true;
                return true;
            }

            // Outer whitespace is dropped, but inner spaces and lower-case letters reach the
            // default branch and make the filter invalid.
            string cleaned = criteria.Trim();
            foreach (char ch in cleaned)
            {
                switch (ch)
                {
                    case 'I':
                        {
                            // A non-null flag means this letter already appeared, so "II" is
                            // rejected; every case below uses the same check.
                            if (_selectInputs != null) return false;
                            _selectInputs = true;
                            break;
                        }
                    case 'O':
                        {
                            if (_selectOutputs != null) return false;
                            _selectOutputs = true;
                            break;
                        }
                    case 'X':
                        {
                            if (_selectInputsOutputs != null) return false;
                            _selectInputsOutputs = true;
                            break;
                        }
                    case 'G':
                        {
                            if (_selectGlobals != null) return false;
                            _selectGlobals = true;
                            break;
                        }
                    case 'U':
                        {
                            if (_selectUnknowns != null) return false;
                            _selectUnknowns = true;
                            break;
                        }
                    case 'L':
                        {
                            if (_selectLocals != null) return false;
                            _selectLocals = true;
                            break;
                        }
                    case 'M':
                        {
                            if (_selectMembers != null) return false;
                            _selectMembers = true;
                            break;
                        }
                    // The early return leaves flags from earlier letters set to true, so for "IZ"
                    // SelectInputs is true while IsValid is false.
                    default:
                        return false;
                }
            }
            return true;
        }

        public string Dump(bool expanded)
        {
            StringBuilder buffer = new StringBuilder();
            // These checks, not the input, fix the output order: criteria "GI" dumps as "IG", or
            // as "[Input] [Global]" when expanded.
            if (expanded)
            {
                if (this.SelectInputs)
                    buffer.Append("[Input] ");
                if (this.SelectOutputs)
                    buffer.Append("[Output] ");
                if (this.SelectInputsOutputs)
                    buffer.Append("[Input/Output] ");
                if (this.SelectGlobals)
                    buffer.Append("[Global] ");
                if (this.SelectLocals)
                    buffer.Append("[Local] ");
                if (this.SelectMembers)
                    buffer.Append("[Member] ");
                if (this.SelectUnknowns)
                    buffer.Append("[Unknown]");
            }
            else
            {
                if (this.SelectInputs)
                    buffer.Append("I");
                if (this.SelectOutputs)
                    buffer.Append("O");
                if(this.SelectInputsOutputs)
                    buffer.Append("X");
                if (this.SelectGlobals)
                    buffer.Append("G");
                if (this.SelectLocals)
                    buffer.Append("L");
                if (this.SelectMembers)
                    buffer.Append("M");
                if(this.SelectUnknowns)
                    buffer.Append("U");
            }
            // Trim drops the space after the last expanded label. An invalid filter whose first
            // letter was rejected, such as "Z", leaves every flag null, so this returns an empty
            // string.
            return buffer.ToString().Trim();
        }
    }
}
