/*
 * Holds the parameter interface of one named block. AddParam classifies each parameter by its
 * class letter, builds a ParamDef and files it both in a per-class list and in a name dictionary.
 * It records any rejection in Messages instead of throwing. SizedDataFor later looks a parameter
 * up by name and sizes it, taking indirect dimensions from constants found in a given Block, and
 * ToString renders the input, output and in/out lists as aligned columns. The per-class lists and
 * the dictionary always hold the same accepted parameters, because both are updated only at the
 * end of a successful AddParam.
 */
using System.Collections.Generic;
using System;
using Lanvonor.Utility.Messages;
using Lanvonor.Instructions;
using Lanvonor.Instructions.Utility;

namespace Lanvonor
{
    internal class BlockDef
    {
        public string Name { get { return _blockName; } }

        public SortedDictionary<string, ParamDef> Dict { get { return _dict; } }

        public MsgList Messages { get { return _messages; } }

        List<ParamDef> _inputs = new List<ParamDef>();
        List<ParamDef> _outputs = new List<ParamDef>();
        List<ParamDef> _inout = new List<ParamDef>();
        List<ParamDef> _member = new List<ParamDef>();
        /// <summary>
        /// Keys compare without regard to case, so "Speed" and "SPEED" count as a repeat in
        /// AddParam, and either spelling finds the parameter in SizedDataFor.
        /// </summary>
        SortedDictionary<string, ParamDef> _dict = new SortedDictionary<string, ParamDef>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Collects the errors raised by AddParam; callers read them through Messages once the
        /// parameters are loaded.
        /// </summary>
        MsgList _messages = new MsgList();

        private string _blockName;

        public BlockDef(string name)
        {
            _blockName = name;
        }

        /// <summary>
        /// Returns false and logs one error when the type or its base type is invalid, the name is
        /// already present, or the class letter is not I, O, X or M. Tag only prefixes the message
        /// text.
        /// </summary>
        public bool AddParam(string pclass, string name, string type, string description, string tag)
        {
            string subRoutine = "";

            ParamDef.PClass p = ParamDef.Classify(pclass);

            // All of the parameters are stored as "Arrays" - what this means is that if there
            // is no duplication the type inforation is stored as a single.  If there is
            // duplication, it is stored as duplicated.  Thus a BCD (which has no Dim1 and Dim2
            // values would be 1,1 if not duplicated) and a BCD,1,5 (which has default values 
            // set to 1,1) would be stored as 1,5.  This helps later when they're compared by
            // making sure the two types can match properly.
            ParamDef pd = new ParamDef(name, type, description, p);
            if(!pd.IsValid)
            {
                _messages.Add(MsgElement.Severity.Error, subRoutine,
                    "{0}, Block {1}: Invalid parameter definition: {2} {3} {4}", 
                    tag, _blockName, pclass, name, type);
                return false;
            }

            // Checked before the class switch, so a rejected duplicate reaches neither a list nor
            // the dictionary.
            if (_dict.ContainsKey(name))
            {
                _messages.Add(MsgElement.Severity.Error, subRoutine,
                    "{0}, Block {1}: Parameter name {2} has been repeated", tag, _blockName, name);
                return false;
            }

            switch(p)
            {
                case ParamDef.PClass.Input: _inputs.Add(pd); break;
                case ParamDef.PClass.Output: _outputs.Add(pd); break;
                case ParamDef.PClass.InputOutput: _inout.Add(pd); break;
                case ParamDef.PClass.Member: _member.Add(pd); break;
                // Reached for PClass.Unknown. An unrecognised letter still yields a ParamDef whose
                // validity depends only on its type, so the class has to be rejected here.
                default:
                    _messages.Add(MsgElement.Severity.Error, subRoutine,
                        "{0}, Block {1}: Invalid parameter class: {2}", tag, _blockName, pclass);
                    return false;
            }

            _dict.Add(name, pd);
            return true;
        }

        /// <summary>
        /// Returns null when the parameter is not defined in this block, or when ParamDef.Size
        /// cannot size it. A parameter with a dimension that refers to a constant takes that
        /// constant from block, while a directly dimensioned parameter ignores block.
        /// </summary>
        public SizedData SizedDataFor(string parameter, Block  block)
        {
            ParamDef pd = null;
            if (!_dict.TryGetValue(parameter, out pd))
            {
                return null;
            }
            // See if the parameter is defined indirectly
            if (pd.Type.HasIndirection)
            {
                // A direct dimension is passed as null. Size uses its own stored size for that
                // dimension and demands a value only for an indirect one.
                int? dim1 = !pd.Type.IsDim1Indirect ?
                    null : block.FindIntConstantIn(pd.Type.Dim1Ref);
                int? dim2 = !pd.Type.IsDim2Indirect ?
                    null : block.FindIntConstantIn(pd.Type.Dim2Ref);
                return pd.Size(dim1, dim2);
            }

            return pd.Size();
        }

        public override string ToString()
        {
            return ToString(0);
        }

        /// <summary>
        /// Members are left out: only the input, output and in/out lists are measured and printed,
        /// in that order.
        /// </summary>
        public string ToString(int indent)
        {
            int maxClass = 1;
            int maxName = 1;
            int maxType = 1;

            List<ParamDef>[] lists = new List<ParamDef>[] { _inputs, _outputs, _inout };
            foreach (var l in lists)
            {
                foreach (var pd in l)
                {
                    maxName = Math.Max(maxName, pd.Name.Length);
                    maxType = Math.Max(maxType, pd.Type.ToString().Length);
                }
            }

            // Every UnClassify result, including "?" for Unknown, is one character, so maxClass
            // stays 1. The loop sizes the class column from the labels themselves.
            foreach (ParamDef.PClass pc in (ParamDef.PClass [])Enum.GetValues(typeof(ParamDef.PClass)))
            {
                maxClass = Math.Max(maxClass, ParamDef.UnClassify(pc).Length);
            }

            // Builds a format of left-aligned padded columns. Example: maxClass 1, maxName 5 and
            // maxType 8 give "{0}{1,-1}  {2,-5}  {3,-8}  {4}", where {0} is the indent and the
            // description is left unpadded.
            string format = string.Format(
                "{{0}}{{1,-{0}}}  {{2,-{1}}}  {{3,-{2}}}  {{4}}",
                maxClass, maxName, maxType);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // A newline goes before every line except the first.
            bool wroteLine = false;
            string ind = new string(' ', indent);
            foreach (var l in lists)
            {
                foreach (var pd in l)
                {
                    if (wroteLine)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(string.Format(format, ind, 
                        ParamDef.UnClassify(pd.Class), pd.Name, pd.Type.ToString(), pd.Description));
                    wroteLine = true;
                }
            }

            // With no input, output or in/out parameters the result is an empty string, and no
            // trailing newline is added.
            return sb.ToString();
        }
    }
}
