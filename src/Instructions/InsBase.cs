using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Base of every ladder instruction: reads the element kind, localId and position. Also used
    /// as is for an element of no known kind.
    /// </summary>
    internal class InsBase : IInsBase
    {
        /// <summary>
        /// Rung number column, for example "   12 ".
        /// </summary>
        protected const string rungFormat = "{0,5} ";

        protected Data _data;
        protected Pou _pou;
        private MsgList _messages = new MsgList();

        public BaseInstrEnum baseInstr { get; set; }
        public int localId { get; set; }
        public Position position { get; set; }
        public int rungId { get; set; }
        public bool IsCall { get; set; }
        public bool IsCustom { get; set; }
        public bool AnnoID { get; set; }
        public HashSet<int> idIn { get; } = new HashSet<int>();
        public HashSet<int> idOut { get; } = new HashSet<int>();

        public MsgList Messages { get { return this._messages; } }
        public Pou Pou { get { return this._pou; } }

        /// <summary>
        /// Throws if the localId or the position is missing or invalid.
        /// </summary>
        public InsBase(XElement instr, Data data, Pou pou, bool annotateID)
        {
            this._data = data;
            this._pou = pou;
            this.AnnoID = annotateID;
            this.baseInstr = BaseEnum.MakeEnum(instr);
            this.localId = LocalId.GetLocalId(instr);
            this.position = new Position(instr.Element(XMLNames.Position_El));
        }

        /// <summary>
        /// Records the instruction fed by this one, so rung numbering can follow it.
        /// </summary>
        public virtual void BackLink(ConnectionIn backLink, int fwdId, string fwdType)
        {
            this.idOut.Add(fwdId);
        }

        /// <summary>
        /// Blanks as wide as the rung number column, used when rung numbers are suppressed.
        /// </summary>
        protected string RungNumberPadding()
        {
            return new string(' ', string.Format(rungFormat, this.rungId).Length);
        }

        /// <summary>
        /// "{localId} " when ids are shown, otherwise empty; displayID overrides AnnoID.
        /// </summary>
        public string IdText(bool? displayID = null)
        {
            return (displayID ?? this.AnnoID) ? $"{{{this.localId}}} " : string.Empty;
        }

        public virtual string ListInputs()
        {
            return string.Join(",", this.idIn.Select(id => $" {{{id}}}"));
        }

        public virtual string AnnotateInputs()
        {
            if (!this.AnnoID || this.idIn.Count == 0) return "";
            return $" <={this.ListInputs()}";
        }

        public override string ToString()
        {
            return ToString(0, true);
        }

        public virtual string ToString(int padding, bool rungNum = true)
        {
            return ($"{new string(' ', padding)}" +
                    $"{(rungNum ? string.Format(rungFormat, this.rungId) : RungNumberPadding())}" +
                    $"{BaseEnum.MakeString(this.baseInstr).ToUpper()} " +
                    $"{IdText()}{AnnotateInputs()}").TrimEnd();
        }

        /// <summary>
        /// No size is known at this level.
        /// </summary>
        public virtual SizedData GetDataTypeSize(string parameter)
        {
            return null;
        }

        public virtual bool PreProcess(Pou pou, MsgFlag flag)
        {
            return true;
        }

        public virtual bool Process(MsgFlag flag)
        {
            return true;
        }
    }
}
