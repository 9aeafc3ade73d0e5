using System;
using System.Collections.Generic;
using Lanvonor.DataCache.Sections;
using Lanvonor.POU;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Reporting.Structure
{
    /// <summary>
    /// Lists the call order of the program blocks: each POU that nothing calls starts a tree, and
    /// under every POU the blocks it calls are listed in program order, indented by depth.
    /// Relies on PouCache.SetCallStatus having been run.
    /// </summary>
    internal class CallTree
    {
        private const int IndentStep = 2;

        private PouCache _pous;
        private MsgFlag _flag;

        public CallTree(PouCache pous, MsgFlag flag)
        {
            this._pous = pous;
            this._flag = flag;
        }

        public void Display()
        {
            Separators.GenericSection(this._flag, Separators.Type.Group, 0, 2, "POU Call Order", true);

            // Names is sorted, so the roots come out in name order.
            HashSet<string> roots = this._pous.CallStatus(false);
            foreach (string name in this._pous.Names)
            {
                if (roots.Contains(name))
                {
                    MsgList.WriteLine(this._flag, MsgElement.Severity.Normal);
                    Show(name, IndentStep, new HashSet<string>(StringComparer.InvariantCultureIgnoreCase));
                }
            }
            MsgList.WriteLine(this._flag, MsgElement.Severity.Normal);
        }

        /// <summary>
        /// Writes one block and, when it is a known POU, what it calls. The callers holds the
        /// POUs on the path down to this one; a call back into one of them is written but not
        /// followed. Names that are not POUs are written as leaves.
        /// </summary>
        private void Show(string name, int indent, HashSet<string> callers)
        {
            Pou pou = this._pous.Get(name);
            bool recursive = callers.Contains(name);
            MsgList.WriteLine(this._flag, MsgElement.Severity.Normal, null, "{0}{1}{2}",
                new string(' ', indent), pou != null ? pou.Name : name, recursive ? "  (recursive, not followed)" : "");

            if (pou == null || recursive)
            {
                return;
            }

            callers.Add(pou.Name);
            foreach (string called in pou.InstructionCache.CallList)
            {
                Show(called, indent + IndentStep, callers);
            }
            callers.Remove(pou.Name);
        }
    }
}
