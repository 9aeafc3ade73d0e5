using System;
using System.Linq;
using System.Text.RegularExpressions;

using Lanvonor.Extensions;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Variables {
    /// <summary>
    /// Parses a "%" numeric address, a "#" system variable, a symbol or a chained global name.
    /// Sorts each into type, group, area and register/bit size.
    /// </summary>
    internal class Address {
        #region Enumerations
        /// <summary>
        /// Memory area for value.
        /// </summary>
        public enum MArea {
            /// <summary>
            /// %AI[nn] not used
            /// </summary>
            AI,
            /// <summary>
            /// %AQ[nn]
            /// </summary>
            AQ,
            /// <summary>
            /// %G[nn] - Not typically written by the Mex32.
            /// </summary>
            G,
            /// <summary>
            /// %GA[nn]
            /// </summary>
            GA,
            /// <summary>
            /// %GB[nn]
            /// </summary>
            GB,
            /// <summary>
            /// %GC[nn]
            /// </summary>
            GC,
            /// <summary>
            /// %GD[nn]
            /// </summary>
            GD,
            /// <summary>
            /// %GE[nn]
            /// </summary>
            GE,
            /// <summary>
            /// Not used
            /// </summary>
            I,
            /// <summary>
            /// %L[nn]
            /// </summary>
            L,
            /// <summary>
            /// %M[nn]
            /// </summary>
            M,
            /// <summary>
            /// %P[nn]
            /// </summary>
            P,
            /// <summary>
            /// %Q[nn]
            /// </summary>
            Q,
            /// <summary>
            /// %R[nn]
            /// </summary>
            R,
            /// <summary>
            /// %S[nn]
            /// </summary>
            S,
            /// <summary>
            /// %SA[nn]
            /// </summary>
            SA,
            /// <summary>
            /// %SB[nn]
            /// </summary>
            SB,
            /// <summary>
            /// %SC[nn]
            /// </summary>
            SC,
            /// <summary>
            /// %T[nn]
            /// </summary>
            T,
            /// <summary>
            /// %W[nn]
            /// </summary>
            W,

            /// <summary>
            /// Symbolic name
            /// </summary>
            Symbolic,

            /// <summary>
            /// Udefined
            /// </summary>
            Undefined
        }

        /// <summary>
        /// High-level memory group for value (inputs, outputs, global, memory, system, or symbolic variable).
        /// </summary>
        public enum MGroup {
            /// <summary>
            /// Modicon inputs (I, AI)
            /// </summary>
            Input,

            /// <summary>
            /// Modicon outputs (logic virtual outputs, Q or AQ)
            /// </summary>
            Output,

            /// <summary>
            /// Modicon system variables
            /// </summary>
            System,

            /// <summary>
            /// Modicon memory variables
            /// </summary>
            Memory,

            /// <summary>
            /// Modicon global variables, both internal and external
            /// </summary>
            Global,

            /// <summary>
            /// User-defined symbolic variable
            /// </summary>
            Symbolic,

            /// <summary>
            /// User-defined indirect pointer (makes vars marked public defined)
            /// </summary>
            Chained,

            /// <summary>
            /// Undefined
            /// </summary>
            Undefined
        }

        /// <summary>
        /// Address group (AI/AQ/register or other area).
        /// </summary>
        public enum MSize {
            /// <summary>
            /// Other area
            /// </summary>
            Bit,

            /// <summary>
            /// Register variable (AI/AQ, itk, etc)
            /// </summary>
            Register,

            /// <summary>
            /// Undefined
            /// </summary>
            Undefined
        }

        /// <summary>
        /// Logic address type (numeric, symbolic, or other).
        /// </summary>
        public enum MType {
            /// <summary>
            /// Hard-coded Modicon address (Qxxxx), or derived address (AIxxxx)
            /// </summary>
            Numeric,

            /// <summary>
            /// User-defined symbolic variable
            /// </summary>
            Symbolic,

            /// <summary>
            /// Indirect pointer expression (chained global)
            /// </summary>
            Indirect,

            /// <summary>
            /// Undefined
            /// </summary>
            Undefined
        }
        #endregion

        /// <summary>
        /// Two-letter prefixes must stay ahead of their one-letter forms (%GA before %G, %SA before
        /// %S). Otherwise "%GA12" would match %G, and "A12" could not satisfy the digit group. The
        /// pattern is not anchored, so it can match anywhere in the string.
        /// </summary>
        private static string _numericRegexString =
            @"(?<name>%AI|%AQ|%GA|%GB|%GC|%GD|%GE|%G|%I|%L|%M|%P|%Q|%R|%SA|%SB|%SC|%S|%T|%W)(?<index>\d+)(\.X\[(?<bit>\d+)\])?";

        private static Regex _staticNumericRegex = new Regex(_numericRegexString, RegexOptions.IgnoreCase);

        private bool _isValid;

        private Regex _numericRegex = new Regex(_numericRegexString, RegexOptions.IgnoreCase);

        private string _name;
        private MType _type = MType.Undefined;
        private MGroup _group = MGroup.Undefined;
        private MArea _area = MArea.Undefined;
        private MSize _addressSize = MSize.Undefined;
        private int? _index = null;
        private int? _bit = null;

        private string _formatString;

        #region Property Imports (Properties)
        /// <summary>
        /// If the address is valid.
        /// </summary>
        public bool IsValid {
            get { return this._isValid; }
        }

        /// <summary>
        /// Kind of address.  Note that bit-index, and therefore bit address, is still considered numeric.  
        /// Bit-addressing is determined by examining <see cref="Lanvonor.Variables.Address.AddressSize"/>.
        /// </summary>
        public MType Type {
            get { return this._type; }
        }

        /// <summary>
        /// Primary group. 
        /// </summary>
        public MGroup Group {
            get { return this._group; }
        }

        /// <summary>
        /// Memory area.
        /// </summary>
        public MArea Area {
            get { return this._area; }
        }

        /// <summary>
        /// Register address or bit address.
        /// </summary>
        public MSize AddressSize {
            get { return this._addressSize; }
        }

        /// <summary>
        /// If the address is inherently-read-only (such as %Q values).
        /// </summary>
        public bool IsInherentRead {
            // Outputs are the only read-only group. Symbolic, chained and undefined addresses are
            // neither inherently read nor write.
            get { return (this._group == MGroup.Output); }
        }

        /// <summary>
        /// If the address is inherently-write-only (such as %G).
        /// </summary>
        public bool IsInherentWrite {
            get { return (this._group == MGroup.Global || this._group == MGroup.Input || this._group == MGroup.System); }
        }

        /// <summary>
        /// If an input.
        /// </summary>
        public bool IsInput {
            get { return (this._group == MGroup.Input); }
        }

        /// <summary>
        /// If an output.
        /// </summary>
        public bool IsOutput {
            get { return (this._group == MGroup.Output); }
        }

        /// <summary>
        /// If a memory area variable.
        /// </summary>
        public bool IsMemory {
            // Symbolic variables count as memory here, in line with the "M" criteria letter
            // covering symbolic variables.
            get { return (this._group == MGroup.Memory || this._group == MGroup.Symbolic); }
        }

        /// <summary>
        /// If a G-group variable.
        /// </summary>
        public bool IsGlobal {
            get { return (this._group == MGroup.Global); }
        }

        /// <summary>
        /// If a chained global.
        /// </summary>
        public bool IsChained {
            get { return (this._group == MGroup.Chained); }
        }

        /// <summary>
        /// If a system area (Sx or #name)
        /// </summary>
        public bool IsSystem {
            get { return (this._group == MGroup.System); }
        }

        /// <summary>
        /// If a numeric address.
        /// </summary>
        public bool IsNumeric {
            get { return (this._type == MType.Numeric); }
        }

        /// <summary>
        /// If an indirect (pointer) address.
        /// </summary>
        public bool IsIndirect {
            get { return (this._type == MType.Indirect); }
        }

        /// <summary>
        /// If a bit address..
        /// </summary>
        public bool IsBitAddress {
            get { return (this._addressSize == MSize.Bit); }
        }

        /// <summary>
        /// If a register address.
        /// </summary>
        public bool IsRegisterAddress {
            get { return (this._addressSize == MSize.Register); }
        }

        /// <summary>
        /// Group name.
        /// </summary>
        public string GroupName {
            get {
                switch (this._group) {
                case MGroup.Input:
                    return "I";
                case MGroup.Output:
                    return "O";
                case MGroup.Global:
                    return "G";
                case MGroup.Memory:
                // Symbolic shares "M" with Memory, so one filter letter selects both.
                case MGroup.Symbolic:
                    return "M";
                case MGroup.System:
                    return "S";
                case MGroup.Chained:
                    return "C";
                case MGroup.Undefined:
                    return "U";
                default:
                    return "?";
                }
            }
        }

        /// <summary>
        /// Type name.
        /// </summary>
        public string TypeName {
            get {
                switch (this._type) {
                case MType.Indirect:
                    return "I";
                case MType.Numeric:
                    return "N";
                case MType.Symbolic:
                    return "S";
                case MType.Undefined:
                    return "U";
                default:
                    return "?";
                }
            }
        }

        /// <summary>
        /// Bit or register address size.
        /// </summary>
        public string AddressSizeName {
            get {
                switch (this._addressSize) {
                case MSize.Bit:
                    return "B";
                case MSize.Register:
                    return "R";
                case MSize.Undefined:
                    return "U";
                default:
                    return "?";
                }
            }
        }

        /// <summary>
        /// Return address of current location.
        /// </summary>
        public string Value {
            // Holds the bit reference and any offset back. For a bit address, use Display.
            get { return GetOffset(0, 1); }
        }

        /// <summary>
        /// Address rendered suitably for a user display (containing the bit ref for a bit address).  For other
        /// representations, use <see cref="Lanvonor.Variables.Address.Value"/>.
        /// </summary>
        public string Display {
            get { return DisplayValue(); }
        }
        #endregion

        #region Constructors
        public Address(string address, bool isSystemVariable = false) {
            Update(address, isSystemVariable);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get the address at the given offset width * offset.  Assumes numeric/register areas only.
        /// </summary>
        public string GetOffset(int offset, int width = 1) {
            if (!this._isValid)
                return null;

            switch (this._type) {
            case MType.Numeric:
                // An index of zero or less yields null, so "%R0" parses as valid but has no Value.
                // This also covers the Int32.MinValue marker set on a parse failure.
                if (this._formatString == null || this._name == null || this._name.Length == 0 || !(this._index.HasValue) || this._index <= 0)
                    return null;

                return this._formatString.f(this._name, this._index + (offset * width));
            case MType.Symbolic:
                return null;
            case MType.Indirect:
                if (this._name == null || this._name.Length == 0)
                    return null;

                return this._name;
            case MType.Undefined:
                return null;
            default:
                return null;
            }
        }

        #endregion

        #region Private Methods
        private string DisplayValue() {
            string str = this.GetOffset(0, 1);

            // add bit ref for bit addresses
            if (this._bit != null)
                str = "{0}.X[{1:00}]".f(str, this._bit);

            return str;
        }

        /// <summary>
        /// Update from a Modicon address.  Recognizes only non-case-sensitive forms of %A, %G, %I, %L, %M, %P, %Q, %R, %S, %SA, %SB, %SC, %T, and %W.
        /// "address" is the currently-isValid address, usually taken from Address.Proper.  If isSystemVariable is false (i.e. a symbol),
        /// then "address" can be null (otherwise, invalid).
        /// </summary>
        public bool Update(string address, bool isSystemVariable) {
            bool isValid = true;
            string address2 = (address == null || address.Trim().Length == 0) ? null : address.Trim();

            if (address2 == null) {
                if (!isSystemVariable) {
                    this._type = MType.Symbolic;
                    this._group = MGroup.Symbolic;
                    this._area = MArea.Symbolic;
                    this._addressSize = MSize.Undefined;
                    this._name = null;
                    this._index = null;
                    this._bit = null;
                    this._formatString = null;
                }
                else {
                    this._type = MType.Symbolic;
                    this._group = MGroup.System;
                    this._area = MArea.Symbolic;
                    this._addressSize = MSize.Undefined;
                    this._name = null;
                    this._index = null;
                    this._bit = null;
                    this._formatString = null;
                }

                isValid = true;
            }
            else if (address2.StartsWith("%")) {
                // check/update numeric address
                MatchCollection matches = this._numericRegex.Matches(address2);

                // A "%" string with no recognised prefix sets only IsValid false. The other fields
                // keep whatever an earlier Update left.
                if (matches.Count != 0) {
                    this._type = MType.Numeric;

                    // Extract index
                    string indexStr = matches[0].Groups["index"].ToString();
                    int index = 0;
                    // TryParse fails when the digits overflow Int32, for example eleven digits.
                    // The index is then marked Int32.MinValue and the address made invalid.
                    if (Int32.TryParse(indexStr, out index))
                        this._index = index;
                    else {
                        this._index = Int32.MinValue;
                        isValid = false;
                    }

                    // Extract bit index (if there is one)
                    string bitStr = matches[0].Groups["bit"].ToString();
                    if (bitStr != null && bitStr.Length > 0) {
                        int bit = 0;
                        if (Int32.TryParse(bitStr, out bit))
                            this._bit = bit;
                        else {
                            this._bit = Int32.MinValue;
                            isValid = false;
                        }
                    }
                    else
                        this._bit = null;

                    // Prime basic properties
                    this._name = matches[0].Groups["name"].ToString().ToUpper();   // nominal case is "%SA"!
                    this._area = Address.MapArea(this._name);
                    this._group = Address.MapGroup(this._area);
                    this._addressSize = Address.MapSize(this._area);

                    this._formatString = MapFormatString(this._area);

                    // The regex prefixes and MapArea cases must list the same set. A prefix
                    // missing from MapArea would match here, but the address would come out
                    // invalid.
                    if (this._area == MArea.Undefined)
                        isValid = false;
                }
                else {
                    // Error
                    isValid = false;
                }
            }
            else {
                // indirect, chained global
                this._type = MType.Indirect;
                this._group = MGroup.Chained;
                this._area = MArea.Undefined;
                this._addressSize = MSize.Undefined;
                this._name = address2;
                this._index = null;
                this._bit = null;
                this._formatString = null;

                isValid = true;
            }

            this._isValid = isValid;

            return this._isValid;
        }

        /// <summary>
        /// Map a Modicon area string value to MArea enumeration.
        /// </summary>
        public static MArea MapArea(string area) {
            // The lookup is trimmed and case-insensitive, so " %gb " maps to GB.
            if (area == null || area.Trim().Length == 0)
                return MArea.Undefined;

            switch (area.Trim().ToUpper()) {
            case "%AI":
                return MArea.AI;
            case "%AQ":
                return MArea.AQ;
            case "%GA":
                return MArea.GA;
            case "%GB":
                return MArea.GB;
            case "%GC":
                return MArea.GC;
            case "%GD":
                return MArea.GD;
            case "%GE":
                return MArea.GE;
            case "%G":
                return MArea.G;
            case "%I":
                return MArea.I;
            case "%L":
                return MArea.L;
            case "%M":
                return MArea.M;
            case "%P":
                return MArea.P;
            case "%Q":
                return MArea.Q;
            case "%R":
                return MArea.R;
            case "%SA":
                return MArea.SA;
            case "%SB":
                return MArea.SB;
            case "%SC":
                return MArea.SC;
            case "%S":
                return MArea.S;
            case "%T":
                return MArea.T;
            case "%W":
                return MArea.W;
            default:
                return MArea.Undefined;
            }
        }

        /// <summary>
        /// Map an MArea enumeration to a MGroup MType enumeration.
        /// </summary>
        public static MGroup MapGroup(MArea area) {
            switch (area) {
            case MArea.AI:
            case MArea.I:
                return MGroup.Input;
            case MArea.AQ:
            case MArea.Q:
                return MGroup.Output;
            case MArea.G:
            case MArea.GA:
            case MArea.GB:
            case MArea.GC:
            case MArea.GD:
            case MArea.GE:
                return MGroup.Global;
            case MArea.L:
            case MArea.M:
            case MArea.P:
            case MArea.R:
            case MArea.T:
            case MArea.W:
                return MGroup.Memory;
            case MArea.S:
            case MArea.SA:
            case MArea.SB:
            case MArea.SC:
                return MGroup.System;
            case MArea.Symbolic:
                return MGroup.Symbolic;
            default:
                return MGroup.Undefined;
            }
        }

        /// <summary>
        /// Map a memory area (MArea) enumeration to an (MSize) enumeration.
        /// </summary>
        public static MSize MapSize(MArea area) {
            switch (area) {
            case MArea.AI:
            case MArea.AQ:
            case MArea.L:
            case MArea.P:
            case MArea.R:
            case MArea.W:
                return MSize.Register;
            case MArea.G:
            case MArea.GA:
            case MArea.GB:
            case MArea.GC:
            case MArea.GD:
            case MArea.GE:
            case MArea.I:
            case MArea.M:
            case MArea.Q:
            case MArea.S:
            case MArea.SA:
            case MArea.SB:
            case MArea.SC:
            case MArea.T:
                return MSize.Bit;
            case MArea.Symbolic:
            default:
                return MSize.Undefined;
            }
        }

        /// <summary>
        /// Each pattern pads the index to a minimum width: four digits for AI/AQ and S areas, seven
        /// for W, five for the rest. Index 12 under "{1:00000}" pads to 00012. Larger indices are
        /// not truncated.
        /// </summary>
        private static string MapFormatString(MArea area) {
            switch (area) {
            case MArea.AI:
            case MArea.AQ:
                return "{0}{1:0000}";
            case MArea.G:
            case MArea.GA:
            case MArea.GB:
            case MArea.GC:
            case MArea.GD:
            case MArea.GE:
                return "{0}{1:00000}";
            case MArea.I:
            case MArea.Q:
                return "{0}{1:00000}";
            case MArea.L:
            case MArea.M:
            case MArea.P:
            case MArea.R:
            case MArea.T:
                return "{0}{1:00000}";
            case MArea.W:
                return "{0}{1:0000000}";
            case MArea.S:
            case MArea.SA:
            case MArea.SB:
            case MArea.SC:
                return "{0}{1:0000}";
            default:
                return null;
            }
        }

        /// <summary>
        /// Check for a "properly" formatted numeric address, which is defined as:
        ///   {prefix}{index} - (or NULL if the "address" is not a valid Modbus address).  Casing is acceptable.
        /// </summary>
        public static string Proper(string address) {
            // check address validity
            if (address == null || address.Trim().Length == 0)
                return null;

            // check numeric
            MatchCollection matches = Address._staticNumericRegex.Matches(address);

            // Because the pattern is unanchored, a match can start after leading text. Only the
            // matched prefix and index are kept.
            if (matches.Count > 0) {
                string section = matches[0].Groups["name"].ToString();
                string indexStr = matches[0].Groups["index"].ToString();

                MArea area = MapArea(section);

                if (area == MArea.Undefined)
                    return null;

                int index = 0;

                // Digits beyond Int32 range give null rather than an invalid address.
                if (!Int32.TryParse(indexStr, out index))
                    return null;

                string result = MapFormatString(area);

                return result.f(section, index);
            }

            // return symbolic / pointer-based names unchanged
            return address.Trim();
        }

        /// <summary>
        /// Check for a "properly" formatted numeric address from [section input, integer index], which is defined as:
        ///   {prefix}{index} - (or NULL if the "address" is not a valid Modbus address).  Casing is not acceptable.
        /// </summary>
        public static string Proper(string section, int index) {
            // check address validity
            if (section == null || section.Trim().Length == 0 || index < 0)
                return null;

            // check numeric
            MArea area = MapArea(section);

            if (area == MArea.Undefined)
                return null;

            string result = MapFormatString(area);

            return result.f(section, index);
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Check the address and see if it is a numeric MODICON address.  Returns true if it is.
        /// </summary>
        public static bool CheckIfNumeric(string address) {
            if (address == null || address.Trim().Length == 0)
                return false;

            // This is a substring match, so any string containing a numeric address counts as
            // numeric.
            return Regex.IsMatch(address, _numericRegexString, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Check if a name is a system variable (begins with '#').
        /// </summary>
        public static bool CheckForSystemName(string name) {
            if (name == null || name.Trim().Length == 0)
                return false;

            // The test is on the untrimmed text, so a leading space before "#" gives false.
            return name.StartsWith("#");
        }
        #endregion
    }
}
