/*
 * Reads the instrInfo block under an instruction's addData. Only instrId is required; a missing
 * flags or flagsEx becomes -1 and a missing length becomes 1. All segmentFlags and dataInit
 * descendants are collected in document order, and ToString shows the flags in decimal, hex and
 * binary.
 */
using Lanvonor.Analysis.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class InstrInfo
    {
        public int instrId { get; set; }
        public int flags { get; set; }
        public int flagsEx { get; set; }
        public int length { get; set; }
        public List<SegmentFlags> segmentFlags { get; set; }
        public List<DataInit> dataInits { get; set; }


        //<xsd:element name="instrInfo">
        public InstrInfo(XElement instr)
        {
            // The null check only covers a missing instrInfo; with no addData at all, the chained
            // Element call throws NullReferenceException first.
            var instrInfo = instr.Element(XMLNames.AddData_El).Element(XMLNames.InstrInfo_El);
            if (instrInfo == null)
            {
                throw new System.ArgumentException($"InstrInfo(XElement instr) cannot find {XMLNames.InstrInfo_El} data");
            }

            int? id      = instrInfo.IntAttribute(XMLNames.InstrInfo_Attr_InstrID);
            int? flags   = instrInfo.IntAttribute(XMLNames.InstrInfo_Attr_Flags);
            int? flagsEx = instrInfo.IntAttribute(XMLNames.InstrInfo_Attr_FlagsEx);
            int? length  = instrInfo.IntAttribute(XMLNames.InstrInfo_Attr_Length);

            if (id == null)
            {
                throw new System.ArgumentException("InstrInfo(XElement instr) ID Attribute is not valid");
            }
            this.instrId = (int)id;
            this.flags = flags ?? -1;
            this.flagsEx = flagsEx ?? -1;
            this.length = length ?? 1;

            this.segmentFlags = new List<SegmentFlags>();
              var segments = from    segs
                                in    instrInfo.Descendants(XMLNames.SegmentFlags_El)
                                select segs;

              foreach ( var seg in segments)
              { 
                this.segmentFlags.Add(new SegmentFlags(seg));
              }


            this.dataInits = new List<DataInit>();
              var inits = from init
                            in instrInfo.Descendants(XMLNames.DataInit_El)
                            select init;

              foreach ( var init in inits)
              {
                this.dataInits.Add(new DataInit(init));
              }

        }

        public override string ToString()
        {
            return ToString(0);
        }

        public virtual string ToString(int padding)
        {
            // Flags 5 gives "    5 0005 000000000000000101 "; the default -1 gives "FFFFFFFF" and
            // 32 ones, because both widths are minimums.
            return $"{new String(' ', padding)}{this.flags,5} " +
                     $"{ this.flags.ToString("X4") } " +
                     $"{ Convert.ToString(this.flags, 2).PadLeft(18, '0')} ";
        }
 
    }
}
