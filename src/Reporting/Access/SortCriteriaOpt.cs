/*
 * Parses a sort option made of single letters into an ordered list of sort keys, and can write
 * that list back as letters or as bracketed labels. The constructor runs Validate once, which
 * fills Order and sets IsValid. Dump only reads Order, so it also shows entries added before a
 * rejected character. Name, data type and address may each appear at most once: an upper-case
 * letter means ascending and a lower-case letter means descending.
 */
using System.Collections.Generic;
using System.Text;

namespace Lanvonor.Reporting.Access
{
    /// <summary>
    /// Sort Criteria Command Line Option Class
    /// </summary>
    internal class SortCriteriaOpt
    {
        /// <summary>
        /// Validate never produces Unknown; only Dump handles it, in its default branch.
        /// </summary>
        public enum SortTypes { NameDesc, NameAsc, DataTypeDesc, DataTypeAsc, AddressDesc, AddressAsc, Unknown, }

        public string Criteria { get { return _criteria; } }
        private string _criteria;

        public bool IsValid { get { return _isValid; } }
        private bool _isValid;

        public List<SortTypes> Order { get { return _order; } }
        /// <summary>
        /// Only Validate fills this list, in the order the letters appear, so the first letter is
        /// the primary key. It stays empty for null or blank criteria.
        /// </summary>
        private List<SortTypes> _order = new List<SortTypes>();

        public SortCriteriaOpt(string criteria)
        {
            _criteria = criteria;
            _isValid = Validate(_criteria);
        }

        private bool Validate(string criteria)
        {
            // Null, empty or all-whitespace input counts as valid and leaves Order empty, meaning
            // no sort was asked for.
            if ((criteria == null) || (criteria.Trim().Length == 0))
            {
                return true;
            }

            // There is one flag per key and both cases share it, so "nN" fails on its second
            // letter just as "nn" does.
            bool haveName = false;
            bool haveDataType = false;
            bool haveAddress = false;

            // The string is not trimmed here, so any space, even a leading or trailing one,
            // reaches the default branch and fails. For "Na", Order becomes [NameAsc, AddressDesc]
            // and the result is true.
            foreach (char ch in criteria)
            {
                switch (ch)
                {
                    case 'n':
                        {
                            if (haveName) return false;
                            _order.Add(SortTypes.NameDesc);
                            haveName = true;
                            break;
                        }
                    case 'N':
                        {
                            if (haveName) return false;
                            _order.Add(SortTypes.NameAsc);
                            haveName = true;
                            break;
                        }
                    case 'd':
                        {
                            if (haveDataType) return false;
                            _order.Add(SortTypes.DataTypeDesc);
                            haveDataType = true;
                            break;
                        }
                    case 'D':
                        {
                            if (haveDataType) return false;
                            _order.Add(SortTypes.DataTypeAsc);
                            haveDataType = true;
                            break;
                        }
                    case 'a':
                        {
                            if (haveAddress) return false;
                            _order.Add(SortTypes.AddressDesc);
                            haveAddress = true;
                            break;
                        }
                    case 'A':
                        {
                            if (haveAddress) return false;
                            _order.Add(SortTypes.AddressAsc);
                            haveAddress = true;
                            break;
                        }
                    // Keys added before the rejected character stay in Order, so check IsValid
                    // before using Order.
                    default:
                        return false;
                }
            }
            return true;
        }

        public string Dump(bool expanded)
        {
            StringBuilder buffer = new StringBuilder();
            foreach (SortTypes type in _order)
            {
                switch (type)
                {
                    case SortTypes.AddressAsc:
                        buffer.Append(expanded ? "[Address Asc] " : "A");
                        break;
                    case SortTypes.AddressDesc:
                        buffer.Append(expanded ? "[Address Desc] " : "a");
                        break;
                    case SortTypes.DataTypeAsc:
                        buffer.Append(expanded ? "[Data Type Asc] " : "D");
                        break;
                    case SortTypes.DataTypeDesc:
                        buffer.Append(expanded ? "[Data TYpe Desc] " : "d");
                        break;
                    case SortTypes.NameAsc:
                        buffer.Append(expanded ? "[Name Asc] " : "N");
                        break;
                    case SortTypes.NameDesc:
                        buffer.Append(expanded ? "[Name Desc] " : "n");
                        break;
                    default:
                        buffer.Append(expanded ? "[Unknown] " : "?");
                        break;
                }
            }
            // Trim removes the space after the last expanded label. For [NameAsc, AddressAsc],
            // Dump(true) gives "[Name Asc] [Address Asc]" and Dump(false) gives "NA".
            return buffer.ToString().Trim();
        }
    }
}
