using System.Globalization;

namespace Lanvonor.Reporting.Access
{
    /// <summary>
    /// Column Width Command Line Option Class. Widths are given as "N48:D16", a column letter
    /// followed by a width, for N (Name), D (Data Type), A (Address) and E (Description).
    /// </summary>
    internal class ColumnWidthOpt
    {
        public bool IsValid { get { return _isValid; } }
        private bool _isValid;

        /// <summary>
        /// Each width is null until its letter is seen; null marks "not yet given" for duplicate
        /// checks and reads as 0 through the property, which ColumnWidths treats as no minimum.
        /// </summary>
        public int Name { get { return _name ?? 0; } }
        private int? _name = null;

        public int DataType { get { return _dataType ?? 0; } }
        private int? _dataType = null;

        public int Address { get { return _address ?? 0; } }
        private int? _address = null;

        public int Description { get { return _description ?? 0; } }
        private int? _description = null;

        public ColumnWidthOpt()
            : this(null)
        {
        }

        public ColumnWidthOpt(string criteria)
        {
            _isValid = Validate(criteria);
        }

        private bool Validate(string criteria)
        {
            // A null or blank string requests no widths, so every column sizes to its data.
            if ((criteria == null) || (criteria.Trim().Length == 0))
            {
                return true;
            }

            // Surrounding spaces are trimmed; each ':' separated entry must be one upper-case
            // letter followed directly by digits, so "N", "N-1", "N 4" and "N48::D16" all fail.
            foreach (string entry in criteria.Trim().Split(':'))
            {
                int width;
                if ((entry.Length < 2) ||
                    !int.TryParse(entry.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out width))
                {
                    return false;
                }

                switch (entry[0])
                {
                    case 'N':
                        {
                            // A repeated letter fails, e.g. "N10:N20".
                            if (_name != null) return false;
                            _name = width;
                            break;
                        }
                    case 'D':
                        {
                            if (_dataType != null) return false;
                            _dataType = width;
                            break;
                        }
                    case 'A':
                        {
                            if (_address != null) return false;
                            _address = width;
                            break;
                        }
                    case 'E':
                        {
                            if (_description != null) return false;
                            _description = width;
                            break;
                        }
                    default:
                        // Widths read before the bad entry keep their values.
                        return false;
                }
            }
            return true;
        }
    }
}
