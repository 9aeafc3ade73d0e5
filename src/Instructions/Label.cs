/*
 * Models a ladder label instruction, built only from elements whose base type is Label. Its name
 * comes from the label attribute, and it renders as the rung number (or blank padding) followed by
 * "LABEL <name>".
 */
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using System;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class Label : InsTyped
    {
        public string label { get; set; }

        public Label(XElement instr, Data data, Pou pou, bool annotateID) : 
            base(instr, data, pou, annotateID)
        {
            if (this.baseInstr != Utility.BaseInstrEnum.Label)
            {
                throw new System.ArgumentException("Label(XElement instr) baseInstr is not Label");
            }

            this.label = instr.StrAttribute(XMLNames.Instruction_Attr_Label);


        }

        public override string ToString()
        {
            return ToString(0);
        }

        public override string ToString(int basePaddingWidth, bool rungNum = true)
        {
            string rungString = rungNum ? string.Format(rungFormat, this.rungId) : RungNumberPadding();
            return $"{new String(' ', basePaddingWidth)}{rungString}" +
                   $"LABEL {this.label}";
        }
    }
}
