/*
 * Models ladder coils: the constructor builds the coil type from the instruction id, the target
 * variable and the input connection points. PreProcess looks up each input's source in the pou's
 * instruction cache and back-links it to this coil. Process records a one-bit BOOL write to the
 * variable in the variable reference store. The ToString overloads render one listing line, with
 * the inputs added when ID annotation is on.
 */
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Contract for instructions that keep their input connection points as a list and can render
    /// them.
    /// </summary>
    interface IConnectionInList
    {
        List<ConnectionIn> connectionsIn { get; set; }

        string ListInputs();
    }

    class Coil : InsTyped, IConnectionInList
    {
        /// <summary>
        /// Each member's value is the instrId that identifies that coil kind, so the constructor
        /// can turn an id straight into a member.
        /// </summary>
        public enum Type
        {
            COIL     = 13,
            NCCOIL   = 14,
            SETCOIL  = 17,
            RESETCOIL= 18,
            POSCOIL  = 30,
            NEGCOIL  = 31,
            CONTCOIL = 57,
            PTCOIL   = 602,
            NTCOIL   = 603,
        }

        public Type type { get; set; }
        public string variable { get; set; }
        public List<ConnectionIn>  connectionsIn { get; set; }


        public Coil(XElement instr, Data data, Pou pou, bool annotateID) : 
            base(instr, data, pou, annotateID)
        {
            Type cType;
            // TryParse on the numeric string accepts any number, so the id must also be defined in
            // Type: an id of 17 gives SETCOIL; any other id throws.
            if(!Enum.TryParse(instrInfo.instrId.ToString(), true, out cType) || !Enum.IsDefined(typeof(Type), cType))
            {
                throw new System.ArgumentException($"Contact(XElement instr) instrId {instrInfo.instrId} is not a valid coil");
            }
            this.type = cType;


            // CONTCOIL is the only kind that needs no variable element; for every other kind a
            // missing one throws. Its null variable prints as empty and makes Process skip it.
            if(this.type != Type.CONTCOIL)
            {
                var varEl = instr.Element(XMLNames.Variable_El);
                if (varEl == null)
                {
                    throw new System.ArgumentException($"Contact(XElement instr) cannot find {XMLNames.Variable_El} element");
                }

                this.variable = varEl.Value.ToString();
            }
            else
            {
                this.variable = null;
            }


            this.connectionsIn = new List<ConnectionIn>();
              // Descendants collects connection points at any depth under the instruction, in
              // document order.
              var cPsIn = from   conn
                            in   instr.Descendants(XMLNames.ConnectionPointIn_El)
                            select conn;

              foreach ( var con in cPsIn)
              {
                this.connectionsIn.Add(new ConnectionIn(con));
              }


        }


        /// <summary>
        /// Inputs with localIds 0 and 5 (parameter "EN") give " (LeftPwrRail), {5}.EN". Because +
        /// binds tighter than ?:, a localId of 0 never shows its formal parameter.
        /// </summary>
        public override string ListInputs()
        {
            var  sb = new System.Text.StringBuilder();
            bool commaApplied = false;

            foreach( var conIn in this.connectionsIn)
            {
                sb.AppendFormat("{0} {1}", commaApplied ? "," : "",
                        (conIn.localId == 0) ? "(LeftPwrRail)" : $"{{{conIn.localId}}}" +
                        ((conIn.formalParameter != null) ? $".{conIn.formalParameter}" : ""));
                commaApplied = true;
            }

            return sb.ToString();
        }

        public override string AnnotateInputs()
        {
            // Without ID annotation the line ends after the variable name.
            if (this.AnnoID == false) return "";
            return $" <={this.ListInputs()}";
        }

        public override string ToString()
        {
            return ToString(0);
        }


        /// <summary>
        /// The line is laid out as padding, rung number (or blank padding), coil type, id text,
        /// variable and optional input list.
        /// </summary>
        public override string ToString(int basePaddingWidth, bool rungNum = true)
        {
            return $"{new String(' ', basePaddingWidth)}" +
                   $"{ (rungNum ? string.Format(rungFormat, this.rungId) : RungNumberPadding()) }" + 
                   $"{ this.type.ToString() } " +
                   $"{ this.IdText() }" +
                   $"{ this.variable ?? "" }" +
                   $"{ this.AnnotateInputs() }";
        }


        /// <summary>
        /// Only inputs whose source is in the cache with a non-null entry are back-linked and
        /// recorded in idIn. A missing source adds an error message, but the method still returns
        /// true.
        /// </summary>
        public override bool PreProcess(Pou pou, MsgFlag flag)
        {
            string strNull = "";

            foreach( var conIn in this.connectionsIn )
            {
                if ( _pou.InstructionCache.Dict.ContainsKey(conIn.localId))
                {
                    var instr = _pou.InstructionCache.Dict[conIn.localId];
                    if (instr != null)
                    {
                        instr.BackLink( conIn,
                                        this.localId, 
                                        $"{this.type.ToString()} {this.variable}");

                        this.idIn.Add(conIn.localId);
                    }
                }
                else
                {
                    var message = $"In POU {this._pou.Name}, Cannot find previous instruction with localId {conIn.localId}";
                    Messages.Add(MsgElement.Severity.Error, strNull, message);
                }
            }

            return true;
        }


        public override bool Process(MsgFlag flag)
        {
            // A CONTCOIL has no variable, so nothing is recorded and the result is success.
            if (this.type == Type.CONTCOIL) return true;

            string strNull = "";

            // Records a one-element BOOL for the variable at this rung; the result is whatever
            // VarRef.Set returns.
            return _data.VarRef.Set(false, this.variable, new Utility.SizedData(strNull, Utility.SizedData.DataType.BOOL, 1)
                                                    , _pou, this.rungId, flag, this.Messages);
        }
    }
}
