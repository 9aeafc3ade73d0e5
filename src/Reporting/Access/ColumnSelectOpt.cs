/*
 * Parses a column-letter option into seven column flags and writes them back in report order. The
 * constructor runs Validate once, which sets each nullable field to true as its letter is read. A
 * null field marks a letter not yet seen, so a repeat can be caught, and the public property reads
 * it as false. Dump rebuilds the selection in fixed column order, either as letters or as
 * bracketed names.
 */
using System.Text;

namespace Lanvonor.Reporting.Access
{
    /// <summary>
    /// Column Select Command Line Option Class
    /// </summary>
    internal class ColumnSelectOpt
    {
        /// <summary>
        /// Columns shown when the option is not given or is blank.
        /// </summary>
        private const string DefaultColumns = "NDACE";

        /// <summary>
        /// False when the criteria held an unknown character, an inner space or a repeated letter;
        /// flags set before the failure still read true, so check this first.
        /// </summary>
        public bool IsValid { get { return _isValid; } }
        private bool _isValid;

        /// <summary>
        /// Only true is ever stored, so null is the sole "off" state for every column.
        /// </summary>
        public bool Name { get { return _name ?? false; } }
        private bool? _name = null;

        public bool DataType { get { return _dataType ?? false; } }
        private bool? _dataType = null;

        public bool Address { get { return _address ?? false; } }
        private bool? _address = null;

        public bool Definition { get { return _definition ?? false; } }
        private bool? _definition = null;

        public bool Access { get { return _access ?? false; } }
        private bool? _access = null;

        public bool Memory { get { return _memory ?? false; } }
        private bool? _memory = null;

        public bool Description { get { return _description ?? false; } }
        private bool? _description = null;

        /// <summary>
        /// Selects the default columns NDACE: Name, DataType, Address, Access and Description on,
        /// Definition and Memory off.
        /// </summary>
        public ColumnSelectOpt()
            : this(null)
        {
        }

        public ColumnSelectOpt(string criteria)
        {
            // Validate fills the fields as it reads, so it must run only once per instance; a
            // second pass would see every earlier letter as a repeat.
            _isValid = Validate(criteria);
        }

        private bool Validate(string criteria)
        {
            // A null or blank string selects the default columns.
            if ((criteria == null) || (criteria.Trim().Length == 0))
            {
                // The default has only known letters and no repeats, so blank input always
                // validates.
                criteria = DefaultColumns;
            }

            // Surrounding spaces are trimmed, an inner space fails. Letters are upper-case only.
            foreach (char ch in criteria.Trim())
            {
                switch (ch)
                {
                    case 'N':
                        {
                            // A repeated letter fails, e.g. "NN".
                            if (_name != null) return false;
                            _name = true;
                            break;
                        }
                    case 'D':
                        {
                            if (_dataType != null) return false;
                            _dataType = true;
                            break;
                        }
                    case 'A':
                        {
                            if (_address != null) return false;
                            _address = true;
                            break;
                        }
                    // Definition takes 'V' because 'D' belongs to DataType.
                    case 'V':
                        {
                            if (_definition != null) return false;
                            _definition = true;
                            break;
                        }
                    // Access takes 'C' because 'A' belongs to Address.
                    case 'C':
                        {
                            if (_access != null) return false;
                            _access = true;
                            break;
                        }
                    case 'M':
                        {
                            if (_memory != null) return false;
                            _memory = true;
                            break;
                        }
                    // Description takes 'E' because 'D' belongs to DataType.
                    case 'E':
                        {
                            if (_description != null) return false;
                            _description = true;
                            break;
                        }
                    default:
                        // Letters read before the bad character stay selected.
                        return false;
                }
            }
            // Reached only when every character is a known letter seen once, e.g. " NA " passes
            // while "N A" fails at the space.
            return true;
        }

        /// <summary>
        /// Output follows the report's column order N D A V C M E, not the input order, so "EN"
        /// dumps as "NE".
        /// </summary>
        public string Dump(bool expanded)
        {
            StringBuilder buffer = new StringBuilder();
            if (this.Name)
                buffer.Append(expanded ? "[Name] " : "N");
            if (this.DataType)
                buffer.Append(expanded ? "[Data Type] " : "D");
            if (this.Address)
                buffer.Append(expanded ? "[Address] " : "A");
            if (this.Definition)
                buffer.Append(expanded ? "[Variable Definition] " : "V");
            if (this.Access)
                buffer.Append(expanded ? "[Access Criteria] " : "C");
            if (this.Memory)
                buffer.Append(expanded ? "[Memory Group] " : "M");
            if (this.Description)
                buffer.Append(expanded ? "[Description]" : "E");
            // Trim drops the space after the last bracketed name, so expanded "NA" gives "[Name]
            // [Address]". Input that fails on its first character leaves every flag off and gives
            // "".
            return buffer.ToString().Trim();
        }
    }
}
