/*
 * Plain holder for an offset, an address and a variable list, starting as 0, null and null.
 */
using Lanvonor.Variables;
using System.Collections.Generic;

namespace Lanvonor.Analysis.Utility
{
    internal class SubVarList
    {
        public int Offset { get; set; }
        public string Address { get; set; }
        public List<Variable> Variables { get; set; }

        public SubVarList()
        {
            Offset = 0;
            Address = null;
            Variables = null;
        }
    }
}
