/*
 * Defines data-move block instructions, including moves whose transfer size follows a user-defined
 * type. MoveUDT answers SizedDataFor for EN, DC and ENO through Block. For every other parameter
 * it returns one size taken from a wired neighbour. That neighbour is the input variable on IN
 * when the type is an input, otherwise an output variable or block fed from Q. MoveToFlat selects
 * the input path.
 */
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Variables;
using Lanvonor.Utility.Messages;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    internal class DataMove : Block
    {
        public DataMove(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
    internal abstract class MoveUDT : DataMove
    {
        protected const string _EN = "EN";
        protected const string _DC = "DC";
        protected const string _IN = "IN";
        protected const string _ENO = "ENO";
        protected const string _Q = "Q";
        private SizedData _xferSize;
        protected string _udtParameter;
        protected bool _udtIsInput;
        /// <summary>
        /// These are the only parameters sized by Block; the names are compared after upper-casing.
        /// </summary>
        private static HashSet<string> _standardParameters = new HashSet<string>() { _EN, _DC, _ENO };

        public MoveUDT(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }

        public override SizedData SizedDataFor(string parameter)
        {
            string sPrm = parameter.ToUpper();
            if (_standardParameters.Contains(sPrm))
            {
                return base.SizedDataFor(parameter);
            }
            else
            {
                // The size is computed once and cached. A null result is not remembered, so the
                // lookup repeats on each call until a size is found.
                if (_xferSize == null)
                {
                    _xferSize = TransferSize();
                }
                return _xferSize;
            }
        }

        private SizedData TransferSize()
        {
            IInsBase instr;
            if (_udtIsInput)
            {
                instr = FindFirstInput(_IN);
                // Only an input variable wired to IN can supply the size; anything else yields
                // null.
                if (instr == null || instr.baseInstr != BaseInstrEnum.InVariable)
                {
                    return null;
                }
                InVariable inv = (InVariable)instr;
                return inv.GetDataTypeSize(string.Empty);
            }
            else
            {
                //Gotta be MOVE_FROM_FLAT instruction
                Connection c = new Connection(localId, _Q);
                // The key pairs this block's id with its Q output, and the lookup collects every
                // connection fed from that output.
                if (_pou.LinkCache.Links.ContainsKey(c))
                {
                    HashSet<Connection> links = _pou.LinkCache.Links[c];
                    SizedData szD = null;
                    // The first linked output variable or block found in the instruction cache
                    // supplies the size for the parameter it connects to. That choice depends on
                    // the HashSet's enumeration order when several qualify.
                    foreach (Connection conn in links)
                    {
                        if (_pou.InstructionCache.Dict.ContainsKey(conn.LocalID))
                        {
                            instr = _pou.InstructionCache.Dict[conn.LocalID];
                            if (instr.baseInstr == BaseInstrEnum.OutVariable || instr.baseInstr == BaseInstrEnum.Block)
                            {
                                szD = instr.GetDataTypeSize(conn.Parameter);
                                break;
                            }
                        }
                    }
                    return szD;
                }
                return null;
            }
        }
    }

    internal class MoveToFlat : MoveUDT
    {
        public MoveToFlat(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
            _udtParameter = _EN;
            _udtIsInput = true;
        }
    }
}
