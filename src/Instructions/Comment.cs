/*
 * Holds the text of a ladder comment and renders it as a listing line. It turns "<br/>" into line
 * breaks indented to line up under the first text column, replaces two entity forms by hand, then
 * HTML-decodes the rest; ToStringRaw gives the stored content unchanged.
 */
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using System;
using System.Net;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class Comment : InsSized
    {
        public string Content { get; set; }

        public Comment(XElement instr, Data data, Pou pou, bool annotateID) : 
            base(instr, data, pou, annotateID)
        {
            if (this.baseInstr != Utility.BaseInstrEnum.Comment)
            {
                throw new System.ArgumentException("Comment(XElement instr) baseInstr is not Comment");
            }

            var contentEl = instr.Element(XMLNames.Content_El);
            if (contentEl == null)
            {
                throw new System.ArgumentException("Comment(XElement instr) cannot find content");
            }
            this.Content = contentEl.Value.ToString();
        }

        public override string ToString()
        {
            return ToString(0);
        }

        public override string ToString(int basePaddingWidth, bool rungNum = true)
        {
            string encapStr = new string(' ', basePaddingWidth);
            string typeStr = Utility.BaseEnum.MakeString(this.baseInstr);
            // With padding 2 and a rung string of length L, the text starts after "COMMENT " at
            // column 2+L+8. Continuation lines use the same indent so they line up. This indent
            // always counts the formatted rung number, even when rungNum is false.
            int newLineIndent = basePaddingWidth
                                + typeStr.Length + 1
                                + string.Format(rungFormat, this.rungId).Length;
            string spaceCmt = System.Environment.NewLine + new string(' ', newLineIndent);
            string strRaw = this.Content != null ? this.Content.Replace("<br/>", spaceCmt) : "";
            strRaw = strRaw.Replace("&nbsp;", " ");
            // "&rt;" is not a standard entity, so HtmlDecode would leave it; it is replaced before
            // decoding.
            strRaw = strRaw.Replace("&rt;", ">");
            strRaw = WebUtility.HtmlDecode(strRaw);
            string rungStr = rungNum ? string.Format(rungFormat, this.rungId) : RungNumberPadding();
            return $"{encapStr}{rungStr}{typeStr.ToUpper()} {strRaw}";
        }



        /// <summary>
        /// Unlike ToString, the content is left with its markup and entities as stored.
        /// </summary>
        public string ToStringRaw()
        {
            return $"{Utility.BaseEnum.MakeString(this.baseInstr)} {this.Content}";
        }


    }
}
