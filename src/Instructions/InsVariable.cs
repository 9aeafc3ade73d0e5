/*
 * Reads the expression text that every variable instruction needs, throwing when the element is
 * absent, and resolves the expression's size through the data cache.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
	internal class InsVariable : InsTypedVar, IInsVariable
	{
		public string Expression { get; set; }

		public bool IsConstant { get; set; }

		public InsVariable(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
			// Any ConstType value marks a constant; an absent or non-integer attribute does not.
			IsConstant = varInfo.constType.HasValue;
			XElement expEl = instr.Element(XMLNames.Expresion_El);
			if (expEl == null)
			{
				throw new ArgumentException(string.Format("Variable(XElement instr) cannot find {0} element", XMLNames.Expresion_El));
			}
			Expression = expEl.Value.ToString();
		}

		/// <summary>
		/// Only the empty parameter has a size. Built-in types return the variable's own SizedData.
		/// A structure or UDT is counted in bytes as its size times BaseCount, so 6 × 3 gives BYTE
		/// ×18. An unknown variable, type or size gives null.
		/// </summary>
		public override SizedData GetDataTypeSize(string parameter)
		{
			if (parameter != String.Empty)
				return null;
			Variable var = _data.ByScopedName(_pou.Name, Expression, true);

			if (var == null)
			{
				return null;
			}
			SizedData sd = var.DataType.SizedData;
			if (sd.Type == Utility.SizedData.DataType.UNKNOWN)
			{
				// The data type is not an inbuilt one, so this base type is a Structure or UDT
				if (_data.DerivedTypeCache.Types.ContainsKey(var.DataType.BaseType))
				{
					var type = _data.DerivedTypeCache.Types[var.DataType.BaseType];
					if (type.Size == null)
						return null;
					return new SizedData(var.DataType.BaseType, SizedData.DataType.BYTE, ((int)type.Size) * var.DataType.BaseCount);
				}
				return null;
			}
			return sd;
		}
	}
}
