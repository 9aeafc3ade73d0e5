/*
 * Parses a SegmentFlags element into its pos, Flags and FlagsEx integers, and all three are
 * required.
 */
using System;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Instructions
{
    class SegmentFlags
    {
        #region Properties
        public int pos { get; set; }

        public int flags { get; set; }

        public int flagsEx { get; set; }

        #endregion

        #region Constructor

        public SegmentFlags(XElement flagsEl)
        {
            // XName.ToString includes any namespace in braces, so this check passes only for an
            // unqualified element named exactly SegmentFlags.
            if (flagsEl.Name.ToString() != XMLNames.SegmentFlags_El)
            {
                throw new ArgumentException("SegmentFlags(XElement flags) flags is not a SegmentFlags XML element");
            }
            
            int? posOpt = XMLNames.IntAttribute(flagsEl, XMLNames.SegmentFlags_Attr_Pos);
            int? flagsOpt = XMLNames.IntAttribute(flagsEl, XMLNames.SegmentFlags_Attr_Flags);
            int? flagsExOpt = XMLNames.IntAttribute(flagsEl, XMLNames.SegmentFlags_Attr_FlagsEx);
            // All three attributes are read before any is checked, and one absent or non-numeric
            // value rejects the whole element.
            if (!posOpt.HasValue || !flagsOpt.HasValue || !flagsExOpt.HasValue)
            {
                throw new ArgumentException("SegmentFlags(XElement flags) pos, flags or flagsEx Attribute is not valid");
            }
            pos = posOpt.Value;
            flags = flagsOpt.Value;
            flagsEx = flagsExOpt.Value;
        }

        #endregion
    }
}
