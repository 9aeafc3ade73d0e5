using System;
using System.Linq;
using System.Text;

using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Reporting.Access {
    /// <summary>
    /// Object that maintains the Restricted Memory filtering criteria that controls which elements are written to the
    /// LanvoNor file by the Memory Extractor.  Criteria is specified as "I" (Inputs), "O" (Outputs), "G" (Global), "M" (Memory), "C" (Chained) and
    /// "S" (System), with all NULL (or empty) string meaning "write all".  Specifying one or more of these criteria intersects
    /// the request with that criteria, exhcluding all others.
    /// </summary>
    internal class MemoryCriteriaOpt {
        /// <summary>
        /// Kept exactly as given, before trimming, so it can be echoed back to the user.
        /// </summary>
        private string _criteria;

        private bool _isValid;

        /// <summary>
        /// Full user-specified criteria.
        /// </summary>
        public string Criteria {
            get { return this._criteria; }
        }

        /// <summary>
        /// If criteria was specified as valid.
        /// </summary>
        public bool IsValid {
            get { return this._isValid; }
        }

        /// <summary>
        /// Include Input in the extract.
        /// </summary>
        public bool SelectInputs {
            get { return this._selectInputs.HasValue ? this._selectInputs.Value : false; }
        }

        /// <summary>
        /// Include Output in the extract.
        /// </summary>
        public bool SelectOutputs {
            get { return this._selectOutputs.HasValue ? this._selectOutputs.Value : false; }
        }

        /// <summary>
        /// Include Memory in the extract.
        /// </summary>
        public bool SelectMemory {
            get { return this._selectMemory.HasValue ? this._selectMemory.Value : false; }
        }

        /// <summary>
        /// Include Global in the extract.
        /// </summary>
        public bool SelectGlobal {
            get { return this._selectGlobal.HasValue ? this._selectGlobal.Value : false; }
        }

        /// <summary>
        /// Include System in the extract.
        /// </summary>
        public bool SelectSystem {
            get { return this._selectSystem.HasValue ? this._selectSystem.Value : false; }
        }

        /// <summary>
        /// Include Chained in the extract.
        /// </summary>
        public bool SelectChained {
            get { return this._selectChained.HasValue ? this._selectChained.Value : false; }
        }

        /// <summary>
        /// Each flag stays null until its letter is seen. A second copy of the same letter then
        /// finds HasValue set, and the criteria is rejected.
        /// </summary>
        private bool? _selectInputs = null;

        private bool? _selectOutputs = null;

        private bool? _selectMemory = null;

        private bool? _selectGlobal = null;

        private bool? _selectSystem = null;

        private bool? _selectChained = null;

        /// <summary>
        /// Empty criteria means "select everything".
        /// </summary>
        public MemoryCriteriaOpt(string criteria) {
            this._criteria = criteria;
            this._isValid = Validate(this._criteria);
        }

        /// <summary>
        /// Sets the selection flags and reports whether the string is acceptable. On rejection,
        /// letters read before the bad character stay selected, and all the others read as false.
        /// </summary>
        private bool Validate(string criteria) {
            // NULL or empty criteria == everything
            if (criteria == null || criteria.Trim().Length == 0) {
                this._selectInputs = true;
                this._selectOutputs = true;
                this._selectMemory = true;
                this._selectGlobal = true;
                this._selectChained = true;
                this._selectSystem = true;

                return true;
            }

            // criteria semantic: "I" all inputs, "O" all outputs, "M" all memory, "G" all global, "C" all chained, "S" all system
            string work = criteria.Trim();
            // Letters are matched case-sensitively, and nothing is skipped inside the string.
            // "io", "I O" and "I,O" are all rejected. "IO" and "OI" select the same groups.
            for (var i = 0; i < work.Length; ++i) {
                var ch = work[i];
                switch (ch) {
                case 'I':      // AI, %I, and "bang-bang" I/O
                    if (this._selectInputs.HasValue)
                        return false;   // [NOT VALID]

                    this._selectInputs = true;

                    break;
                case 'O':      // AQ, %Q, and "bang-bang" I/O
                    if (this._selectOutputs.HasValue)
                        return false;   // [NOT VALID]

                    this._selectOutputs = true;

                    break;
                case 'M':      // M, R, and symbolic variables
                    if (this._selectMemory.HasValue)
                        return false;   // [NOT VALID]

                    this._selectMemory = true;

                    break;
                case 'G':      // various flavors of G
                    if (this._selectGlobal.HasValue)
                        return false;   // [NOT VALID]

                    this._selectGlobal = true;

                    break;
                case 'C':      // chained globals
                    if (this._selectChained.HasValue)
                        return false;   // [NOT VALID]

                    this._selectChained = true;

                    break;
                case 'S':      // system address areas (%S and %Sx) and numeric system vars (#SY)
                    if (this._selectSystem.HasValue)
                        return false;   // [NOT VALID]

                    this._selectSystem = true;

                    break;
                // Any character outside I, O, M, G, C and S makes the whole criteria invalid.
                default:
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Output order is always I, O, M, G, S, C, whatever order the user typed. "CI" dumps as
        /// "IC". Nothing selected gives an empty string.
        /// </summary>
        public string Dump(bool expanded) {
            var sb = new StringBuilder();

            if (expanded) {
                if (this.SelectInputs)
                    sb.Append("[Inputs (%I, %AI)] ");

                if (this.SelectOutputs)
                    sb.Append("[Outputs (%Q, %AQ)] ");

                if (this.SelectMemory)
                    sb.Append("[Memory (%M, %R, <symbolic>)] ");

                if (this.SelectGlobal)
                    sb.Append("[Global (%G's)] ");

                if (this.SelectSystem)
                    sb.Append("[System (%S, #)] ");

                if (this.SelectChained)
                    sb.Append("[Chained]");
            }
            else {
                if (this.SelectInputs)
                    sb.Append("I");

                if (this.SelectOutputs)
                    sb.Append("O");

                if (this.SelectMemory)
                    sb.Append("M");

                if (this.SelectGlobal)
                    sb.Append("G");

                if (this.SelectSystem)
                    sb.Append("S");

                if (this.SelectChained)
                    sb.Append("C");
            }

            // Trim drops the trailing space left by the last bracketed label in the expanded form.
            return sb.ToString().Trim();
        }
    }
}
