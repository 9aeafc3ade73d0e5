/*
 * Describes a variable's data type: its base type name, a display form with dimensions, up to two
 * array dimensions, whether it is derived (CLSID or UDT), and a SizedData built from the element
 * count. Instances come from a variable XML element, from a type string parsed by ArrayDef, from a
 * base type with optional sizes, or by cloning. Offset maps indices to a flat row-major position,
 * the string overload of Offset maps a position back to an element name, and Proper formats a name
 * with index brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.Instructions.Utility;
using Lanvonor.Extensions;
using Msg = Lanvonor.Utility.Messages;

namespace Lanvonor.Variables
{
    internal class DataType
    {
        /// <summary>
        /// Matches "prefix[d1]" or "prefix[d1, d2]" with digit-only indices, or any text containing
        /// "array"; in the latter case d1 is empty, which the index parser treats as failure.
        /// </summary>
        private static Regex arrayReference = new Regex(@"(?<prefix>.+)\[\s*(?<d1>[0-9]+)(\s*,\s*(?<d2>[0-9]+))?\s*\]|array", RegexOptions.IgnoreCase);

        /// <summary>
        /// The name of the variable who's type is described by this instance
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The base type (e.g. for a string 'String[10]' then 'String' is the base time)
        /// </summary>
        public string BaseType { get; set; }

        /// <summary>
        /// The full type, including dimensions as a properly formatted string (e.g., 'String[10]')
        /// </summary>
        public string FullType { get; set; }

        /// <summary>
        /// The size of the first dimension of the array (or zero)
        /// </summary>
        public int Dim1 { get; set; }

        /// <summary>
        /// The size of the second dimension of the array (or zero)
        /// </summary>
        public int Dim2 { get; set; }

        /// <summary>
        /// 0, 1, or 2 representing the whether the item is an 
        /// array and if so, how many dimensions it has.
        /// </summary>
        public int Dimensions { get; set; }

        /// <summary>
        /// Set if the variable is an array
        /// </summary>
        public bool IsArray { get; set; }

        /// <summary>
        /// Set if the variable is a CLSID or UDT
        /// We can determine this from the datatype only
        /// </summary>
        public bool IsDerived { get; set; }

        /// <summary>
        /// Set if the variables comprising a derived type have been added to the base type information
        /// </summary>
        public bool ProcessedDerived { get; set; }

        /// <summary>
        /// Size information for a CLSID
        /// This can come from:
        ///     The Variables for the Main routine passed in a CALL instruction
        ///     Error localSizeDetails dictionary
        /// This information is stored in a SizeDetails object and defined
        /// in the DCLT.xml file
        /// </summary>
        public SizedData SizedData { get; set; }

        /// <summary>
        /// A derived type is set to CLSID when its name starts with "{" and to UDT otherwise;
        /// setting UDTSize also changes this value.
        /// </summary>
        public TypeClass TClass { get; set; }

        private int _udtSize;
        /// <summary>
        /// Negative values are ignored. A positive size marks the type as a UDT and sizes it as
        /// BaseCount * size BYTE items; for example, an array of 4 with size 12 gives 48. Zero
        /// makes the type Standard again and sizes it from BaseType.
        /// </summary>
        public int UDTSize
        {
            get
            {
                return _udtSize;
            }
            set
            {
                if (value >= 0)
                {
                    _udtSize = value;
                    if (_udtSize > 0)
                    {
                        TClass = TypeClass.UDT;
                        SizedData = new SizedData("", SizedData.DataType.BYTE, BaseCount * _udtSize);
                    }
                    else
                    {
                        TClass = TypeClass.Standard;
                        SizedData = new SizedData("", BaseType, BaseCount);
                    }
                }
            }
        }

        public bool IsValid { get; set; }

        private Msg.MsgFlag _internalErrorFlag =
            new Msg.MsgFlag(false) { Quiet = false, Error = true, Normal = true, NoWarn = false };

        /// <summary>
        /// Proper is static, so its error report uses this static flag.
        /// </summary>
        private static Msg.MsgFlag _internalErrorFlagS =
            new Msg.MsgFlag(false) { Quiet = false, Error = true, Normal = true, NoWarn = false };

        /// <summary>
        /// Starts as an empty, invalid type and returns early, still invalid, when the element, its
        /// name attribute or its type child is missing. IsValid becomes true only when the whole
        /// path completes.
        /// </summary>
        public DataType(XElement varEl)
        {
            IsValid = false;
            IsArray = false;
            IsDerived = false;
            ProcessedDerived = false;
            TClass = TypeClass.Unknown;
            _udtSize = 0;

            Name = string.Empty;
            BaseType = string.Empty;
            FullType = string.Empty;
            Dim1 = Dim2 = Dimensions = 0;

            if (varEl == null)
            {
                return;
            }

            var name = varEl.Attribute(XMLNames.Variable_Attr_Name);
            if (name == null)
            {
                return;
            }
            Name = name.Value.ToString();

            // The first child of the Type element names the data type. If that child is a
            // "derived" element, its name attribute holds the real type instead.
            var dataTypeEl = varEl.Element(XMLNames.Type_El)?.Elements().FirstOrDefault();
            if (dataTypeEl == null)
            {
                return;
            }

            string tempDataType = dataTypeEl.Name.ToString();
            IsDerived = tempDataType.ToLower() == "derived";
            if (IsDerived)
            {
                tempDataType = dataTypeEl.Attribute("name").Value.ToString();
                TClass = (tempDataType.StartsWith("{")) ? TypeClass.CLSID : TypeClass.UDT;
            }
            else
            {
                TClass = TypeClass.Standard;
            }

            // A Dimension child marks an array. The bounds are then read from the Array element's
            // children, which also carry the base type as their single non-Dimension child.
            var dim = dataTypeEl.Element(XMLNames.Dimension_El);
            if (dim == null)
            {
                // Clean non-indexed TYPE!
                BaseType = tempDataType;
                FullType = BaseType;
            }
            else
            {
                IsArray = true;

                string dimBase = null;
                var lowerBounds = new List<int>();
                var upperBounds = new List<int>();
                var lowerIsInt = new List<bool>();
                var upperIsInt = new List<bool>();
                var childEls = varEl.Element(XMLNames.Type_El).Element(XMLNames.Array_El).Elements().Select(el => el);
                if (childEls == null)
                {
                    return;
                }
                foreach (XElement el in childEls)
                {
                    if (el.Name.ToString() == XMLNames.Dimension_El)
                    {
                        int tmp = 0;
                        // A bound that is not an integer is stored as -1 with a false flag, and
                        // both of these fail the checks below.
                        bool isInt = Int32.TryParse(el.Attribute(XMLNames.Dimension_Attr_Lower).Value.ToString(), out tmp);
                        lowerIsInt.Add(isInt);
                        lowerBounds.Add((isInt) ? tmp : -1);

                        int tmp2 = 0;
                        bool isInt2 = Int32.TryParse(el.Attribute(XMLNames.Dimension_Attr_Upper).Value.ToString(), out tmp2);
                        upperBounds.Add((isInt2) ? tmp2 : -1);
                        upperIsInt.Add(isInt2);
                    }
                    else
                    {
                        // A second non-Dimension child means the array names two types, so
                        // construction stops with IsValid false.
                        if (dimBase == null)
                        {
                            dimBase = el.Name.ToString();
                        }
                        else
                        {
                            // found a second type in the array definition!? it happens!!!
                            return;
                        }
                    }
                }

                {
                    // Malformed bounds, or other than one or two dimensions, leave IsValid false.
                    bool allOk = true;
                    // Both bound lists grow together, so requiring one or two entries limits the
                    // type to one or two dimensions.
                    allOk &= ((lowerBounds.Count == 1) || (lowerBounds.Count == 2));
                    foreach (bool b in lowerIsInt) { allOk &= b; }
                    foreach (bool b in upperIsInt) { allOk &= b; }
                    foreach (int i in lowerBounds) { allOk &= (i >= 0); }
                    foreach (int i in upperBounds) { allOk &= (i >= 0); }
                    if (!allOk) return;

                    // Build member values
                    if (upperBounds.Count > 0)
                    {
                        // Only the upper bounds become dimension sizes; the lower bounds are only
                        // checked. For example, bounds 0..10 and 0..3 give Dim1 10, Dim2 3 and
                        // FullType "T[10, 3]".
                        Dim1 = upperBounds[0];
                        Dimensions++;
                    }
                    if (upperBounds.Count > 1)
                    {
                        Dim2 = upperBounds[1];
                        Dimensions++;
                    }
                    BaseType = dimBase;
                    FullType = Proper(BaseType, Dimensions, Dim1, Dim2);
                    SizedData = new SizedData("", BaseType, BaseCount);
                }
            }
            IsValid = true;
        }

        /// <summary>
        /// Parses strings such as "T[5]" or "T[5, 4]" through ArrayDef's digit-only form, and any
        /// other text becomes a non-array type named as given. ArrayDef fails only when an index
        /// does not parse, such as digits beyond int range, and that leaves the names empty and
        /// IsValid false. IsDerived follows from the TClass the caller passes in.
        /// </summary>
        public DataType(string dataType, TypeClass typeClass = TypeClass.Unknown)
        {
            BaseType = string.Empty;
            FullType = string.Empty;
            Name = string.Empty;
            IsArray = false;
            TClass = typeClass;
            IsDerived = (TClass == TypeClass.CLSID) || (TClass == TypeClass.UDT);
            ProcessedDerived = false;
            _udtSize = 0;
            IsValid = false;
            Dim1 = Dim2 = Dimensions = 0;

            var matches = new ArrayDef(dataType);
            if (matches.IsValid)
            {
                IsValid = matches.IsValid;
                IsArray = matches.IsArray;
                Dimensions = matches.Dimensions;
                Dim1 = matches.Dim1;
                Dim2 = matches.Dim2;
                BaseType = matches.Base;
                if (IsArray)
                {
                    FullType = Proper(BaseType, Dimensions, Dim1, Dim2);
                }
                else
                {
                    FullType = matches.Base;
                }
            }

            // SizedData is built even when parsing failed, in which case it is built from an empty
            // BaseType.
            SizedData = new SizedData("", BaseType, BaseCount);
        }

        /// <summary>
        /// A blank name, a dim2 without a dim1, or any size of zero or less leaves the type
        /// invalid. For example, ("T", 5, null) gives one dimension and FullType "T[5]", and ("T",
        /// 5, 4) gives "T[5, 4]".
        /// </summary>
        public DataType(string baseType, int? dim1, int? dim2)
        {
            IsValid = false;
            IsDerived = false;
            ProcessedDerived = false;
            TClass = TypeClass.Standard;
            _udtSize = 0;
            IsArray = false;
            Name = string.Empty;
            BaseType = string.Empty;
            FullType = string.Empty;
            Dim1 = Dim2 = Dimensions = 0;

            if (baseType.IsNullOrBlank())
            {
                return;
            }
            if ((dim2 != null) && (dim1 == null))
            {
                return;
            }

            BaseType = string.Copy(baseType);
            if (dim1 != null)
            {
                if (dim1 <= 0)
                {
                    return;
                }
                Dim1 = (int)dim1;
                Dimensions++;
                IsArray = true;
            }
            if (dim2 != null)
            {
                if (dim2 <= 0)
                {
                    return;
                }
                Dim2 = (int)dim2;
                Dimensions++;
            }

            FullType = Proper(BaseType, Dimensions, Dim1, Dim2);
            SizedData = new SizedData("", BaseType, BaseCount);
            IsValid = true;
        }

        /// <summary>
        /// SizedData is not copied directly; the UDTSize setter rebuilds it from the base type and
        /// dimensions already copied above.
        /// </summary>
        public DataType(DataType clone)
        {
            Name = string.Copy(clone.Name);
            BaseType = string.Copy(clone.BaseType);
            FullType = string.Copy(clone.FullType);
            Dim1 = clone.Dim1;
            Dim2 = clone.Dim2;
            Dimensions = clone.Dimensions;
            IsArray = clone.IsArray;
            IsDerived = clone.IsDerived;
            ProcessedDerived = clone.ProcessedDerived;
            // The UDTSize setter overwrites TClass, so TClass must be copied after it or the clone
            // would take the class the setter picked.
            UDTSize = clone.UDTSize;
            TClass = clone.TClass;
            IsValid = clone.IsValid;
        }

        /// <summary>
        /// Turns the type into its scalar base, so "T[5]" becomes "T" with no dimensions.
        /// </summary>
        public void ClearArray()
        {
            IsArray = false;
            FullType = BaseType;
            Dim1 = Dim2 = Dimensions = 0;
        }

        /// <summary>
        /// Gives 1 for a scalar, Dim1 for one dimension and Dim1 * Dim2 for two, so [5, 4] gives
        /// 20; an array with any other dimension count gives 0.
        /// </summary>
        public int BaseCount
        {
            get
            {
                if (IsArray)
                {
                    if (Dimensions == 1)
                    {
                        return Dim1;
                    }
                    if (Dimensions == 2)
                    {
                        return Dim1 * Dim2;
                    }
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Offset to index of given member from given index
        /// </summary>
        /// <param name="indx"></param>
        /// <returns></returns>
        public int Offset(string indx)
        {
            // Make sure index is valid
            var match = arrayReference.Match(indx);
            // Text that fails the pattern, matches only the "array" alternative, or has indices
            // beyond int range gives -1.
            if (!match.Success)
            {
                return -1;
            }

            string dim1 = match.Groups["d1"].Value;
            string dim2 = match.Groups["d2"].Value;

            // Extract the offset numbers
            if (dim1.Length == 0)
            {
                return -1;
            }
            int fst;
            if (!Int32.TryParse(dim1, out fst))
            {
                return -1;
            }
            // A missing second index counts as 0, so "A[3]" on a two-dimension type gives 3 *
            // Dim2.
            int snd = 0;
            if (dim2.Length > 0)
            {
                if (!Int32.TryParse(dim2, out snd))
                {
                    return -1;
                }
            }

            return Offset(fst, snd);
        }

        /// <summary>
        /// Flat position in row-major order: for [5, 4], indices (2, 3) give 2 * 4 + 3 = 11. A
        /// non-array gives 0, and a one-dimension array ignores ind2.
        /// </summary>
        public int Offset(int ind1, int ind2)
        {
            if (!IsArray)
            {
                return 0;
            }

            if (Dimensions == 1)
            {
                return ind1;
            }
            if (Dimensions == 2)
            {
                return ((ind1 * Dim2) + ind2);
            }

            return 0;
        }

        /// <summary>
        /// Generate an element name from the UDT
        /// </summary>
        /// <param name="baseName">the base name assigned to the UDT variable</param>
        /// <param name="offset">the memember offset</param>
        /// <returns></returns>
        public string Offset(string baseName, int offset)
        {
            if (Dimensions == 1)
            {
                return Proper(baseName, Dimensions, offset, 0);
            }
            if (Dimensions == 2)
            {
                return Proper(baseName, Dimensions, (offset / Dim2), (offset % Dim2));
            }
            return null;
        }

        /// <summary>
        /// The name and full type fill fixed 32-character columns, followed by a marker when the
        /// type is invalid.
        /// </summary>
        public string Dump()
        {
            var properType = Proper(BaseType, Dimensions, Dim1, Dim2);
            return string.Format("{0,-32} {1,-32} {2}", Name, properType, ((IsValid) ? "" : "(Not Valid)"));
        }

        /// <summary>
        /// Also returns true for any text containing "array", because of the pattern's alternative.
        /// </summary>
        public static bool IsArrayMatch(string text)
        {
            return arrayReference.IsMatch(text);
        }

        /// <summary>
        /// Padding sets the digit count of each index; padding 2 with one dimension yields
        /// "{0}[{1:D2}]", so Proper("T", 1, 5, 0, 2) gives "T[05]".
        /// </summary>
        private static string buildArrayFormatString(int dimensions, int padding)
        {
            switch (dimensions)
            {
                case 1: return string.Format("{{0}}[{{1:D{0}}}]", padding);
                case 2: return string.Format("{{0}}[{{1:D{0}}}, {{2:D{0}}}]", padding);
                default: return "{0}??";
            }
        }

        /// <summary>
        /// Returns null for a blank name or negative padding. A trailing ".X[n]" is stripped first,
        /// so "T.X[3]" with one dimension and dim1 7 gives "T[7]". Any dimension count other than
        /// 0, 1 or 2 gives the trimmed name plus "??", and a formatting exception is reported and
        /// gives null.
        /// </summary>
        static public string Proper(string name, int dimensions, int dim1, int dim2, int padding = 0)
        {
            string rc;
            try
            {
                if ((name == null) || (name.Trim().Length == 0) || (padding < 0))
                {
                    return null;
                }

                name = Regex.Replace(name, @"\.X\[\d+\]$", "", RegexOptions.IgnoreCase);

                if (dimensions == 0)
                {
                    rc = name.Trim();
                }
                else if (dimensions == 1)
                {
                    rc = string.Format(buildArrayFormatString(1, padding), name, dim1);
                }
                else if (dimensions == 2)
                {
                    rc = string.Format(buildArrayFormatString(2, padding), name, dim1, dim2);
                }
                else
                {
                    rc = string.Format(buildArrayFormatString(3, padding), name.Trim());
                }
            }
            catch
            {
                Msg.MsgList.WriteLine(_internalErrorFlagS, Msg.MsgElement.Severity.Error, null, "Internal Error: DTP-01");
                rc = null;
            }

            return rc;
        }

        public enum TypeClass
        {
            Standard,
            CLSID,
            UDT,
            Unknown
        }
    }
}
