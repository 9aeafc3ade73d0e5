/*
 * Writes a value from a block output into the variable named by its expression. The constructor
 * collects the input connections, and PreProcess back-links each one to the instruction that
 * drives it with a "WRITE expr" label. Process checks that the single input comes from a Block,
 * takes that block's SizedData for the connected formal parameter and records the write.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
	internal class OutVariable : InsVariable, IConnectionInList, ITransfer
	{
		#region Constructors
		public OutVariable(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
			// Descendants gathers connectionPointIn elements at any depth under the instruction,
			// in document order.
			connectionsIn = new List<ConnectionIn>();
			// get list of input connections
			var ccin = instr.Descendants(XMLNames.ConnectionPointIn_El).Select(con => con);
			foreach (XElement cin in ccin)
			{
				connectionsIn.Add(new ConnectionIn(cin));
			}
		}
		#endregion

		#region IConnectionInList Members

		public List<ConnectionIn> connectionsIn { get; set; }

		#endregion

		#region ITransfer Members
		private SizedData _transfer;
		public SizedData Transfer { get { return _transfer; } set { _transfer = value; } }
		#endregion ITransfer Members

		#region Methods
		/// <summary>
		/// Shows only the first input. When there is none, or its localId is not in the cache, the
		/// text is " ??"; otherwise it is the driving instruction's IdText joined directly to the
		/// formal parameter.
		/// </summary>
		public override string ListInputs()
		{
			string retStr = " ??";
			// Will have only one InConnection
			if (connectionsIn.Count > 0)
			{
				ConnectionIn connection = connectionsIn[0];

				IInsBase ins = null;
				if (_pou.InstructionCache.Dict.ContainsKey(connection.localId))
				{
					ins = _pou.InstructionCache.Dict[connection.localId];
				}
				if (ins != null)
				{
					retStr = string.Format(" {0}{1}", ins.IdText(AnnoID), connection.formalParameter);
				}
			}
			return retStr;
		}

		public override string AnnotateInputs()
		{
			if (!AnnoID)
				return "";
			return string.Format(" <={0}", ListInputs());
		}

		public override string ToString(int basePaddingWidth, bool rungNum = true)
		{
			return string.Format("{0}{1}WRITE {2}{3}{4}",
				new string(' ', basePaddingWidth),
				rungNum ? string.Format(rungFormat, rungId) : RungNumberPadding(),
				IdText(),
				Expression,
				AnnotateInputs());
		}

		/// <summary>
		/// The label passed back is WRITE plus the expression. A missing predecessor is logged but
		/// never stops the pass, which always returns true.
		/// </summary>
		public override bool PreProcess(Pou pou, MsgFlag flag)
		{
			string pouName = "";

			// Determine the type of instruction that this object received in its input
			// and back propagate this Out object's variable name
			foreach (var con in connectionsIn)
			{
				// Get the previous instruction
				if (_pou.InstructionCache.Dict.ContainsKey(con.localId))
				{
					var ins = _pou.InstructionCache.Dict[con.localId];
					if (ins != null)
					{
						ins.BackLink(con, localId, string.Format("{0} {1}", "WRITE", Expression));
						idIn.Add(con.localId);
					}
				}
				else
				{
					string textInfo = string.Format("In POU {0}, Cannot find previous instruction with localId {1}", _pou.Name, con.localId);
					Messages.Add(MsgElement.Severity.Error, pouName, textInfo);
				}
			}
			return true;
		}

		/// <summary>
		/// Each failed check logs an error and returns true, so only the final VarRef.Set call can
		/// make Process return false.
		/// </summary>
		public override bool Process(MsgFlag flag)
		{
			string pouName = "";
			// Can only have one input
			if (connectionsIn == null || connectionsIn.Count != 1)
			{
				string textInfo = string.Format("In POU {0}, Encountered OutVariable {1} that had invalid connections 'In'", _pou.Name, Expression);
				Messages.Add(MsgElement.Severity.Error, pouName, textInfo);
				return true;
			}

			// See if the instruction this OutVariable conects to 'In' exists
			// (it should, unless there is an error with that instruction)
			int id = connectionsIn[0].localId;
			IInsBase ins;
			if (!_pou.InstructionCache.Dict.TryGetValue(id, out ins))
			{
				string textInfo = string.Format("In POU {0}, Could not find any connections in to OutVariable {1}, ID={2}", _pou.Name, Expression, id);
				Messages.Add(MsgElement.Severity.Error, pouName, textInfo);
				return true;
			}

			// Only a Block can supply the value. Any other base kind is reported, with its name in
			// the message.
			if (ins.baseInstr != BaseInstrEnum.Block)
			{
				string textInfo = string.Format("In POU {0}, OutVariable {1} did not originate from a block, instead it came from a {2}", _pou.Name, Expression, ins.baseInstr.ToString());
				Messages.Add(MsgElement.Severity.Error, pouName, textInfo);
				return true;
			}

			// Use the value stored in the instruction to assign the value to the variable
			var block = ins as Block;
			// The block's SizedData for the connected formal parameter becomes Transfer, and the
			// write is recorded with false as the first argument, the opposite of InVariable's
			// read.
			_transfer = block.SizedDataFor(connectionsIn[0].formalParameter);

			return _data.VarRef.Set(false, Expression, _transfer, _pou, rungId, flag, Messages);
		}

		#endregion
	}
}
