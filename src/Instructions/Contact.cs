/*
 * Builds a ladder contact from its XML instruction, checking that the instruction ID is one of the
 * contact kinds and collecting its variable and its input connections. PreProcess links each input
 * back to the instruction that drives it in the POU's instruction cache. Process records how the
 * variable is used through the data cache's variable references, and ToString renders one listing
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
	internal class Contact : InsTyped, IConnectionInList
	{
		#region Enums

		/// <summary>
		/// The values are the XML instruction IDs. For example an instrId of 354 becomes POSCON,
		/// while 3 parses but is not defined and is rejected.
		/// </summary>
		public enum Type
		{
			NOCON = 1,
			NCCON = 2,
			CONTCON = 56,
			FAULT = 338,
			NOFLT = 339,
			HIALR = 340,
			LOALR = 341,
			POSCON = 354,
			NEGCON = 355,
			PTCON = 600,
			NTCON = 601
		}

		#endregion

		#region Properties

		public Type type { get; set; }
		public string variable { get; set; }

		public List<ConnectionIn> connectionsIn { get; set; }

		#endregion

		#region Constructor
		// Constructors
		public Contact(XElement instr, Data data, Pou pou, bool annotateID)
			: base(instr, data, pou, annotateID)
		{
			Type cType;
			// Enum.TryParse also accepts any integer string, so the ID must also be defined in Type.
			if (!Enum.TryParse<Type>(instrInfo.instrId.ToString(), true, out cType) || !Enum.IsDefined(typeof(Type), cType))
			{
				throw new ArgumentException("Contact(XElement instr) instrId " + instrInfo.instrId + " is not a valid contact");
			}
			type = cType;

			// Get the name of the Variable
			XElement var;
			// CONTCON has no variable, so its variable stays null and Process skips it. Other
			// kinds take the variable element's text, or null when there is no such element.
			if (type != Type.CONTCON)
			{
				var = instr.Element(XMLNames.Variable_El);
				variable = (var == null) ? null : var.Value.ToString();
			}
			else
			{
				variable = null;
			}
			// get a list of input connections
			connectionsIn = new List<ConnectionIn>();
			var ccin = instr.Descendants(XMLNames.ConnectionPointIn_El).Select(con => con);
			foreach (XElement cin in ccin)
			{
				connectionsIn.Add(new ConnectionIn(cin));
			}
		}
		#endregion

		#region Overrides
		// Methods
		public override string ListInputs()
		{
			StringBuilder sb = new StringBuilder();
			// The flag only adds a comma before the later entries. Inputs 5 with parameter Q and 0
			// print " {5}.Q, (LeftPwrRail)", where localId 0 stands for the rail.
			bool first = false;
			foreach (var input in connectionsIn)
			{
				sb.AppendFormat("{0} {1}",
					first ? "," : "",
					(input.localId != 0) ? string.Format("{{{0}}}{1}",
					input.localId,
					(input.formalParameter != null) ? string.Format(".{0}", input.formalParameter) : "") : "(LeftPwrRail)");
				first = true;
			}
			return sb.ToString();
		}

		public override string AnnotateInputs()
		{
			if (!AnnoID)
				return "";
			return string.Format(" <={0}", ListInputs());
		}

		public override string ToString(int basePaddingWidth, bool rungNum = true)
		{
			return string.Format("{0}{1}{2} {3}{4}{5}",
				new string(' ', basePaddingWidth),
				rungNum ? string.Format(rungFormat, rungId) : RungNumberPadding(),
				type.ToString(),
				IdText(),
				(variable != null) ? variable : "",
				AnnotateInputs());
		}

		/// <summary>
		/// Each input found in the cache is given this contact's localId and a label such as "NOCON
		/// Start", and its id goes into idIn. An id missing from the cache is only logged, and the
		/// result is always true.
		/// </summary>
		public override bool PreProcess(Pou pou, MsgFlag flag)
		{
			string pouName = "";

			// Determine the type of instruction that this object received in its input
			// and back propagate this Contact's variable name
			foreach (var con in connectionsIn)
			{
				// Get the previous instruction
				if (_pou.InstructionCache.Dict.ContainsKey(con.localId))
				{
					var ins = _pou.InstructionCache.Dict[con.localId];
					if (ins != null)
					{
						ins.BackLink(con, localId, string.Format("{0} {1}", type.ToString(), variable));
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

		public override bool Process(MsgFlag flag)
		{
			if (type == Type.CONTCON)
				return true;

			// Every contact with a variable reads it as one BOOL, passing true as InVariable does.
			// PTCON and NTCON also pass false as OutVariable does, and both calls must succeed for
			// the result to be true.
			var sizedData = new SizedData("", SizedData.DataType.BOOL, 1);
			bool ret = _data.VarRef.Set(true, variable, sizedData, _pou, rungId, flag, Messages);
			if (type == Type.PTCON || type == Type.NTCON)
			{
				ret &= _data.VarRef.Set(false, variable, sizedData, _pou, rungId, flag, Messages);
			}
			return ret;
		}

		#endregion
	}
}
