using System;
using System.Text.RegularExpressions;
using System.Text;

namespace Lanvonor.Variables
{
    /// <summary>
    /// Splits text such as "TAG1[3]" or "TAG1[5,4]" into a base word and up to two dimensions. Text
    /// that does not match becomes the base as it stands, with IsArray false and IsValid true.
    /// </summary>
    class ArrayDef
    {
        /// <summary>
        /// The "|array" alternative matches any text containing "array" in any case. Such text
        /// gives no d1, so it becomes the base as it stands.
        /// </summary>
        private static Regex arrayReferenceDigitsOnly = new Regex(@"(?<prefix>.+)\[\s*(?<d1>[0-9]+)(\s*,\s*(?<d2>[0-9]+))?\s*\]|array", RegexOptions.IgnoreCase);
        /// <summary>
        /// Same pattern, but each dimension may be any run of non-space characters ending at a
        /// comma, so names such as "Tag2" are captured as references.
        /// </summary>
        private static Regex arrayReferenceIndirection = new Regex(@"(?<prefix>.+)\[\s*(?<d1>[^\s,]+)(\s*,\s*(?<d2>\S+))?\s*\]|array", RegexOptions.IgnoreCase);

        /// <summary>
        /// The base word of the array (e.g. 'TAG1' from 'TAG1[3]')
        /// </summary>
        private string _base;
        public string Base { get { return _base; } }

        /// <summary>
        /// The number of dimensions for the array (e.g. 'Base[5,4]' -> 2)
        /// </summary>
        private int _dimensions;
        public int Dimensions { get { return _dimensions; } }

        /// <summary>
        /// If _dim1 = 0, then _dim2 is not valid unless _dim1Ref != NULL
        /// </summary>
        private int _dim1;
        public int Dim1 { get { return _dim1; } }

        private string _dim1Ref = null;
        /// <summary>
        /// The name of a refernce address if the array size was expressed as a reference (e.g. 'Base[Tag2]')
        /// </summary>
        public string Dim1Ref { get { return _dim1Ref; } }

        /// <summary>
        /// If this is true, the size of the first dimention is expressed as a reference
        /// </summary>
        public bool IsDim1Indirect { get { return _dim1Ref != null; } }

        /// <summary>
        /// The size is _dim1 * _dim2
        /// </summary>
        private int _dim2;
        public int Dim2 { get { return _dim2; } }

        private string _dim2Ref = null;
        /// <summary>
        /// The name of a refernce address if the array size was expressed as a reference (e.g. 'Base[5,Tag3]')
        /// </summary>
        public string Dim2Ref { get { return _dim2Ref; } }

        /// <summary>
        /// If this is true, the size of the second dimention is expressed as a reference
        /// </summary>
        public bool IsDim2Indirect { get { return _dim2Ref != null; } }

        private bool _isValid;
        public bool IsValid { get { return _isValid; } }

        private bool _isArray;
        public bool IsArray { get { return _isArray; } }

        public bool HasIndirection { get { return (IsDim1Indirect || IsDim2Indirect); } }

        public ArrayDef(string value, bool withIndirection = false)
        {
            _isValid = true;

            // Only the indirection pattern lets a non-numeric dimension through. With
            // withIndirection false, "TAG[X]" does not match at all and the whole string becomes
            // the base.
            var match = withIndirection ? arrayReferenceIndirection.Match(value) : arrayReferenceDigitsOnly.Match(value);
            if (match.Success && match.Groups["d1"].Success)
            {
                _base = match.Groups["prefix"].Value.ToString();
                var d1 = match.Groups["d1"];
                var d2 = match.Groups["d2"];
                if (d1.Success)
                {
                    _isArray = true;
                    Int32 x;
                    bool found = false;
                    if (int.TryParse(d1.Value.ToString(), out x))
                    {
                        _dim1 = x;
                        _dimensions++;
                        found = true;
                    }
                    // A dimension is tried as an integer first. It is stored as a reference name
                    // only when parsing fails, so "[5]" always gives Dim1 and never Dim1Ref.
                    if (withIndirection && !found)
                    {
                        _dim1Ref = d1.Value.ToString();
                        _dimensions++;
                        found = true;
                    }
                    if (!found)
                    {
                        _isArray = false;
                        _isValid = false;
                    }
                }
                // The second dimension is counted even when the first failed. On a bad second
                // dimension, IsArray and IsValid are both cleared.
                if (d2.Success)
                {
                    Int32 x;
                    bool found = false;
                    if (int.TryParse(d2.Value.ToString(), out x))
                    {
                        _dim2 = x;
                        _dimensions++;
                        found = true;
                    }
                    if (withIndirection && !found)
                    {
                        _dim2Ref = d2.Value.ToString();
                        _dimensions++;
                        found = true;
                    }
                    if (!found)
                    {
                        _isArray = false;
                        _isValid = false;
                        return;
                    }
                }
            }
            else
            {
                _base = value;
            }
        }

        /// <summary>
        /// Invalid definitions print "??". Two dimensions print as "[a][b]", not as "[a,b]".
        /// </summary>
        public override string ToString()
        {
            if (!IsValid)
            {
                return "??";
            }

            var sb = new StringBuilder();
            sb.Append(Base);
            if (IsArray)
            {
                sb.AppendFormat("[{0}]", (IsDim1Indirect) ? Dim1Ref : Dim1.ToString());
                if (Dimensions > 1)
                {
                    sb.AppendFormat("[{0}]", (IsDim2Indirect) ? Dim2Ref : Dim2.ToString());
                }
            }

            return sb.ToString();
        }
    }
}
