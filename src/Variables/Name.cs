using System;
using System.Linq;
using System.Text.RegularExpressions;

using Lanvonor.Extensions;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Variables {
    /// <summary>
    /// Name encapsulation and processing, used internally by Mex32.  Does not support Modbus. formats, call 
    /// Lanvonor.Variables.Address instead for those.
    /// </summary>
    internal class Name {
        #region Data
        private string _name;

        private bool _isValid;

        private string _baseName;

        private bool _isArrayElement;

        /// <summary>
        /// The greedy prefix binds to the last bracket pair. In "a[1].b[2]" the prefix is "a[1].b"
        /// and d1 is 2; in "a[1].b" the suffix ".b" is kept. Spaces around the indices and the
        /// comma are allowed.
        /// </summary>
        private static Regex arrayIndex = new Regex(@"(?<prefix>.+)\[\s*(?<d1>[0-9]+)(\s*,\s*(?<d2>[0-9]+))?\s*\](?<suffix>[^\[\]]*)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches only a bit reference at the very end of the name.
        /// </summary>
        private static Regex bitReference = new Regex(@"\.X\[\d+\]$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Cuts from the first '[' onward, so "a[1].b[2]" has base "a".
        /// </summary>
        private static Regex removeIndex = new Regex(@"\[.*", RegexOptions.IgnoreCase);
        #endregion

        #region Property Imports (Properties)
        /// <summary>
        /// The variable name.  This value is case-sensitive.
        /// </summary>
        public string Value {
            get { return this._name; }
        }

        /// <summary>
        /// If the variable name is valid.
        /// </summary>
        public bool IsValid {
            get { return this._isValid; }
        }

        /// <summary>
        /// "Base" of a possibly-array type name (without any "[x, y]" on the end).  Returns the value if 
        ///  name references an array element.
        /// </summary>
        public string Base {
            get { return this._baseName; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize the object with a proper name, "" otherwise.
        /// </summary>
        /// <param name="name">Variable name.</param>
        public Name(string name) {
            // Bit references are kept here. A null or blank name leaves Value null and IsValid
            // false.
            this._name = Name.Proper(name, false);

            // tag arrays
            this._isArrayElement = this._name != null && this._name.Contains("[");
            this._baseName = this._isArrayElement ? removeIndex.Replace(this._name, "") : this._name;
            this._isValid = (this._name == null) ? false : true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Return variable name including array indices, if any.
        /// </summary>
        public string GetOffset(int? d1, int? d2 = null) {
            // A name that already holds indices is returned as is, and the passed indices are
            // ignored. Passing no indices also returns the name unchanged.
            if (this._isArrayElement || (d1 == null && d2 == null))
                return this._name;

            // errors
            if (d1 == null && d2 != null)
                throw new ArgumentNullException("d1 is null");

            return ArrayFormat(this._name, d1.Value.ToString(), d2 != null ? d2.Value.ToString() : null);
        }
        #endregion

        #region Private Static Methods
        private static string ArrayFormat(string prefix, string d1, string d2) {
            if (prefix == null || d1 == null)
                throw new ArgumentNullException("{0} {1}".f(prefix == null ? "prefix is null" : "",
                    d1 == null ? "d1 is null" : ""));

            if (d2 == null)
                return "{0}[{1}]".f(prefix, d1);

            return "{0}[{1}, {2}]".f(prefix, d1, d2);
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Check for a "properly" formatted name.  If none is found, NULL is returned, otherwise, the name.
        /// </summary>
        public static string Proper(string name, bool stripBit = false) {
            string result = null;

            try {
                // check validity
                if (name == null || name.Trim().Length == 0)
                    return null;

                // strip bit references if we're asked to
                if (stripBit)
                    name = StripBitRef(name);

                // check array references
                Match match = Name.arrayIndex.Match(name);

                if (match.Success) {
                    // get array prefix and indices
                    Group prefix_g = match.Groups["prefix"];
                    string prefix = prefix_g.Value.ToString();

                    Group d1_g = match.Groups["d1"];
                    string d1_s = d1_g.Value.ToString();

                    int value = 0;
                    // Parsing strips leading zeros. On overflow the digit text is kept as written.
                    if (Int32.TryParse(d1_s, out value))
                        d1_s = value.ToString();

                    // allow a second array dimension
                    Group d2_g = match.Groups["d2"];
                    string d2_s = d2_g.Success ? d2_g.Value.ToString() : null;

                    // When there is no second dimension, d2_s is null, so TryParse fails and it
                    // stays null, giving the one-dimension form.
                    if (Int32.TryParse(d2_s, out value))
                        d2_s = value.ToString();

                    result = Name.ArrayFormat(prefix, d1_s, d2_s) + match.Groups["suffix"].Value;
                }
                else
                    result = name;
            }
            catch {
                MsgList.WriteLine(Name._internalErrorFlagS, MsgElement.Severity.Error, null, "Internal Error: NP-01");
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Look for a bit reference in the variable name (i.e. ".X[x]").  If found, return true.
        /// </summary>
        public static bool HasBitRef(string name) {
            // A null name throws from Regex.IsMatch rather than returning false.
            return Name.bitReference.IsMatch(name);
        }

        /// <summary>
        /// Look for a bit reference in the variable name (i.e. ".X[x]").  If found, return the variable name without the bit reference on the end.
        /// </summary>
        public static string StripBitRef(string name) {
            return Name.bitReference.Replace(name, "");
        }
        #endregion

        private MsgFlag _internalErrorFlag = new MsgFlag(false) { Quiet = false, Error = true, Normal = true, NoWarn = false };

        private static MsgFlag _internalErrorFlagS = new MsgFlag(false) { Quiet = false, Error = true, Normal = true, NoWarn = false };
    }
}
