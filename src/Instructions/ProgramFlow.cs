using System.Xml.Linq;
using Lanvonor.POU;
using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using System.Collections.Generic;
using Lanvonor.Variables;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Instructions
{
    internal class ProgramFlow : Block
    {
        public ProgramFlow(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }

    }
    /// <summary>
    /// Call block: its input connections are renamed to the called POU's parameter names, so later
    /// sizing and linking use the callee's names.
    /// </summary>
    internal class Call : ProgramFlow
    {
        public Call(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
            IsCall = true;
        }
        /// <summary>
        /// Never returns null. A name matching a data variable is sized from that variable;
        /// otherwise the callee's matching parameter is used, and failing that an empty SizedData.
        /// </summary>
        public override SizedData SizedDataFor(string parameter)
        {
            Variable v = null;

            //Try to find a constant or variable in the current pou

            v = _data.ByName(parameter);

            SizedData sz = null;
            if (v == null)
            {
                sz = null;
                Pou calleeCodeSection;
                if ((calleeCodeSection = _data.PouCache.Get(instanceName)) != null)
                {
                    Variable pv = calleeCodeSection.ParameterCache.Match(parameter);
                    if (pv != null)
                    {
                        sz = pv.DataType.SizedData;
                    }
                }
                if (sz == null)
                {
                    sz = new SizedData();
                }
            }
            else
            {
                sz = new SizedData(parameter, v.DataType.BaseType, v.DataType.BaseCount);
            }
            return sz;
        }
        /// <summary>
        /// Renames matched keys in connectionsIn before the base preprocessing runs, so the base
        /// sees the callee's parameter names.
        /// </summary>
        public override bool PreProcess(Pou pou, MsgFlag flag)
        {
            Pou calledCodeSection = null;
            //Find code section for the "called pou"
            if ((calledCodeSection = _data.PouCache.Get(instanceName)) != null)
            {
                //Of the connectionIn parameters, which match up with a parameter in the called pou
                List<string> removedMatches = new List<string>();
                //Parallel dictionary with the same ordering of connetionsIn, however the key contains the name of the parameter
                //in the called pou
                Dictionary<string, List<ConnectionIn>> addedMatches = new Dictionary<string, List<ConnectionIn>>();
                Variable calledParameter;
                //Compare each "parameter" on the called code section with a parameter from block reference
                foreach (KeyValuePair<string, List<ConnectionIn>> pair in connectionsIn)
                {
                    calledParameter = null;
                    if ((calledParameter = calledCodeSection.ParameterCache.Match(pair.Key)) != null)
                    {
                        // Changes are collected here because connectionsIn cannot be modified
                        // while it is being enumerated.
                        removedMatches.Add(pair.Key);
                        // Dictionary.Add throws if two block parameters match the same callee
                        // parameter.
                        addedMatches.Add(calledParameter.Name.Value, pair.Value);
                    }
                }
                //Remove the ones we need to match
                foreach (string s in removedMatches)
                {
                    // All matched keys are removed before any are added back, so a key that
                    // matches its own name, or a name another key is about to take, does not
                    // collide.
                    connectionsIn.Remove(s);
                }
                //Add the ones that match according to the called section, will match up with parameters defined there
                foreach (KeyValuePair<string, List<ConnectionIn>> newPair in addedMatches)
                {
                    // This still throws if an unmatched key already has the callee's parameter
                    // name.
                    connectionsIn.Add(newPair.Key, newPair.Value);
                }
            }
            return base.PreProcess(pou, flag);
        }
    }
    /// <summary>
    /// Used for block instructions whose type is not recognised; it adds no behaviour of its own.
    /// </summary>
    internal class Unknown : Block
    {
        public Unknown(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
}
