/*
 * Reads a variable or constant named by its expression element into the logic and lists itself as
 * a READ line.
 */
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
	internal class InVariable : InsVariable, ITransfer
	{
		// Constructors
		#region Constructors
		public InVariable(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
		}
		#endregion Constructors

		#region ITransfer Members
		private  SizedData _transfer;
		public SizedData Transfer { get { return _transfer; } set { _transfer = value; } }
		#endregion ITransfer Members

		// Methods
		public override string ToString(int basePaddingWidth, bool rungNum = true)
		{
			return string.Format("{0}{1}READ {2}{3}{4}", 
				new string(' ', basePaddingWidth), 
				rungNum ? string.Format(rungFormat, rungId) : RungNumberPadding(),
				IdText(), 
				Expression, 
				AnnotateInputs());
		}

		/// <summary>
		/// Constants skip the bookkeeping. Otherwise the expression is recorded with true and with
		/// whatever SizedData was assigned through Transfer, which this class never sets itself, so
		/// it stays null until something assigns it.
		/// </summary>
		public override bool Process(MsgFlag flag)
		{
			if (IsConstant)
				return true;
			return _data.VarRef.Set(true, Expression, _transfer, _pou, rungId, flag, Messages);
		}

	}
}
