/*
 * Describes one block parameter: its class, name, description and an ArrayDef parsed from the type
 * text. The constructor resolves the base data type and sets IsValid once. Size then turns the
 * stored dimensions, plus any sizes supplied for indirect ones, into a SizedData element count.
 * The static functions convert between class letters, PClass and Variable.Class.
 */
using System;
using Lanvonor.Instructions.Utility;
using Lanvonor.Variables;

namespace Lanvonor
{
    internal class ParamDef
    {
        public enum PClass
        {
            Input
            , Output
            , InputOutput
            , Member
            , Unknown
        }

        public PClass Class { get { return _pclass; } }
        public Variable.Class VClass { get { return Map(Class); } }

        public string Name { get { return _name; } }
        public string Description { get { return _description; } }
        public ArrayDef Type { get { return _type; } }
        public bool IsValid { get { return _isValid; } }

        private PClass _pclass = PClass.Unknown;
        private string _name;
        private string _description;
        private ArrayDef _type;
        /// <summary>
        /// Stays UNKNOWN when the base type name is not recognised, except for members, which fall
        /// back to BCD4.
        /// </summary>
        private SizedData.DataType _baseType = SizedData.DataType.UNKNOWN;
        private bool _isValid;

        public ParamDef(string name, string type, string description, PClass pclass)
        {
            _name = name;
            _type = new ArrayDef(type, true);
            _description = description;
            _pclass = pclass;

            _baseType = SizedData.TypeForName(_type.Base);
            // Hardware data members we will default to being BCD. 
            if(pclass == PClass.Member && _baseType == SizedData.DataType.UNKNOWN)
            {
                _baseType = SizedData.DataType.BCD4;
            }

            // Both a valid parsed type and a known base type are required. A member with an
            // unknown base name can still be valid through the BCD4 fallback.
            _isValid = _type.IsValid && (_baseType != SizedData.DataType.UNKNOWN);
        }

        /// <summary>
        /// The element count is 1 for a scalar, the first dimension for one dimension, and the
        /// product of both for two. Example: dims 3 and 4 give 12; an indirect first dimension with
        /// dim1Sz 8 and a direct second of 2 gives 16. Returns null if an indirect dimension has no
        /// size passed, or if there are more than two dimensions.
        /// </summary>
        public SizedData Size(int? dim1Sz = null, int? dim2Sz = null)
        {
            // Checked before the switch so the cases below can read .Value without throwing.
            if (_type.IsDim1Indirect && !dim1Sz.HasValue)
            {
                return null;
            }

            if (_type.IsDim2Indirect && !dim2Sz.HasValue)
            {
                return null;
            }

            int sz = 0;
            switch (_type.Dimensions)
            {
                case 0:
                    sz = 1;
                    break;

                case 1:
                    sz = _type.IsDim1Indirect ? dim1Sz.Value : _type.Dim1;
                    break;

                case 2:
                    sz = _type.IsDim1Indirect ? dim1Sz.Value : _type.Dim1;
                    sz *= (_type.IsDim2Indirect ? dim2Sz.Value : _type.Dim2);
                    break;

                default:
                    return null;
            }

            return new SizedData(_name, _baseType, sz);
        }

        public override string ToString()
        {
            return string.Format("{0,-12} {1,-16} {2}", _name, _type.ToString(), _description);
        }

        /// <summary>
        /// Case-insensitive: "i" and "I" both give Input, and any other text gives Unknown.
        /// </summary>
        public static PClass Classify(string pclass)
        {
            switch(pclass.ToUpper())
            {
                case "I": return PClass.Input;
                case "O": return PClass.Output;
                case "X": return PClass.InputOutput;
                case "M": return PClass.Member;
                default: return PClass.Unknown;
            }
        }

        /// <summary>
        /// Inverse of Classify; Unknown becomes "?".
        /// </summary>
        public static string UnClassify(PClass pClass)
        {
            switch(pClass)
            {
                case PClass.InputOutput: return "X";
                case PClass.Input: return "I";
                case PClass.Member: return "M";
                case PClass.Output: return "O";
                default: return "?";
            }
        }

        public static Variable.Class Map(PClass pClass)
        {
            switch(pClass)
            {
                case PClass.Input: return Variable.Class.Input;
                case PClass.InputOutput: return Variable.Class.InputOutput;
                case PClass.Member: return Variable.Class.Member;
                case PClass.Output: return Variable.Class.Output;
                default: return Variable.Class.Unknown;
            }
        }
    }
}
