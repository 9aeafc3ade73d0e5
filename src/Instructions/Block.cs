/*
 * Builds a typed function-block instruction from a ladder XML element and links it to the rest of
 * its POU. The constructor reads the type name, instance name, input connection points and output
 * connection points into two case-insensitive dictionaries keyed by formal parameter. PreProcess
 * then calls BackFill, which resolves each input's source instruction through the POU's
 * instruction cache. BackFill tells each source which block consumes it and gives input variables
 * a SizedData derived from the parameter's standard data type. Static helpers classify raw XML or
 * type names without building a block, and the Find* helpers read the constant wired to a given
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Extensions;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility.Messages;
using static Lanvonor.Variables.Access;

namespace Lanvonor.Instructions
{
    partial class Block : InsTyped, IConnectionInDict, IConnectOutDict, IBlock
    {
        /// <summary>
        /// Taken from the _blockTypes table for the parsed type, or Group.Unknown when the type has
        /// no entry there.
        /// </summary>
        public Group group { get; set; }
        public Type type { get; set; }
        public String typeName { get; set; }
        public string instanceName { get; set; }
        /// <summary>
        /// Each formal parameter can hold several connection points, so values are lists; duplicate
        /// parameter elements in the XML append to the same list.
        /// </summary>
        public Dictionary<string, List<ConnectionIn>> connectionsIn { get; set; }
        /// <summary>
        /// Only one connection per output name is kept: the first element seen for a parameter
        /// wins. Lookups ignore case, so "y0" and "Y0" are the same key.
        /// </summary>
        public Dictionary<string, ConnectionOut> connectionsOut { get; set; }
        /// <summary>
        /// Element count used for the SZN* data types in SizedDataFor; the constructor sets it to
        /// 1.
        /// </summary>
        public Int32 N { get; set; }

        public Block(XElement instr, Data data, Pou pou, bool annotateID)
            : base(instr, data, pou, annotateID)
        {
            // Passed as the stack text of every message logged here; it stays empty.
            String fullStackMsg = "";

            typeName = instr.StrAttribute(XMLNames.Instruction_Attr_TypeName);

            // Returning here leaves type, group and both connection dictionaries unset, so later
            // code sees null dictionaries for such a block.
            if (typeName == null)
            {
                Messages.Add(MsgElement.Severity.Error, fullStackMsg, $"In POU {_pou.Name} Instruction, Could not determine the block's type from the XML file");
                return;
            }

            instanceName = instr.StrAttribute(XMLNames.Instruction_Attr_InstanceName);

            Type parsedType;

            // Parsing ignores case; any name that is not a Type member is treated as a custom
            // function block rather than rejected.
            if (!Enum.TryParse<Type>(typeName, true, out parsedType))
            {
                parsedType = Type.CUSTOMFB;
            }

            type = parsedType;

            if (_blockTypes.ContainsKey(type))
            {
                group = _blockTypes[type];
            }
            else
            {
                group = Group.Unknown;
            }

            connectionsIn = new Dictionary<string, List<ConnectionIn>>(StringComparer.InvariantCultureIgnoreCase);
            connectionsOut = new Dictionary<string, ConnectionOut>(StringComparer.InvariantCultureIgnoreCase);
            
            N = 1;

            var invars = instr.Element(XMLNames.InputVariables_El);

            // Blocks with an InputVariables element list their inputs per formal parameter; blocks
            // without one carry at most a single bare connection point, handled in the else
            // branch.
            if (invars != null)
            {
                var inputVarEls = 
                    from vars
                    in invars.Descendants(XMLNames.Variable_El)
                    select vars;

                foreach (var inputVarEl in inputVarEls)
                {
                    string formalParameter = inputVarEl.StrAttribute(XMLNames.Variable_Attr_FormalParameter);

                    // A blank formal parameter aborts the rest of construction, so inputs after it
                    // and all outputs are left unread.
                    if (formalParameter.IsNullOrBlank())
                    {
                        Messages.Add(MsgElement.Severity.Error, fullStackMsg, $"In POU {_pou.Name} Instruction, Could not understand the {type} {instanceName} block's inputs from the XML file ");
                        return;
                    }
                    else
                    {
                        List<ConnectionIn> connInList = null;

                        if (!connectionsIn.ContainsKey(formalParameter))
                        {
                            connInList = new List<ConnectionIn>();
                            connectionsIn[formalParameter] = connInList;
                        }
                        else
                        {
                            connInList = connectionsIn[formalParameter];
                        }

                        var locConnections =
                            from connIn
                            in inputVarEl.Descendants(XMLNames.ConnectionPointIn_El)
                            select connIn;

                        foreach (var locConn in locConnections)
                        {
                            connInList.Add(new ConnectionIn(locConn));
                        }
                    } 
                }    
            }
            else
            {
                var conn = instr.Element(XMLNames.ConnectionPointIn_El);

                if (conn != null)
                {
                    var newConn = new ConnectionIn(conn);
                    // The bare input is filed under the synthetic parameter name "[EN]", which is
                    // how it appears in ListInputs and BackFill.
                    newConn.formalParameter = "[EN]";
                    
                    List<ConnectionIn> connInList = null;

                    if (!connectionsIn.ContainsKey(newConn.formalParameter))
                    {
                        connInList = new List<ConnectionIn>();
                        connectionsIn[newConn.formalParameter] = connInList;
                    }
                    else
                    {
                        connInList = connectionsIn[newConn.formalParameter];
                    }

                    connInList.Add(newConn);
                }
            }

            var outvars = instr.Element(XMLNames.OutputVariables_El);
            // Records whether the XML named a Y0 output, compared without regard to case.
            bool hasY0 = false;
            
            if (outvars != null)
	        {
		        var outputVarEls = 
                    from vars
                    in outvars.Descendants(XMLNames.Variable_El)
                    select vars;

                foreach (var outputVarEl in outputVarEls)
                {
                    string formalParameter = outputVarEl.StrAttribute(XMLNames.Variable_Attr_FormalParameter);

                    if (!formalParameter.IsNullOrBlank())
                    {
                        var conn = outputVarEl.Element(XMLNames.ConnectionPointOut_El);

                        // An output variable without a connection point aborts construction,
                        // leaving the Y0 default unadded.
                        if (conn == null)
                        {
                            Messages.Add(MsgElement.Severity.Error, fullStackMsg, $"In POU {_pou.Name} Instruction, Could not understand the {type} {instanceName} block's output connection point from the XML file");
                            return;
                        }
                        else
                        {
                            if(!connectionsOut.ContainsKey(formalParameter))
                            {
                                connectionsOut[formalParameter] = new ConnectionOut(conn);
                            }
                            if (String.Compare(formalParameter, "Y0", true) == 0)
                            {
                                hasY0 = true;
                            }
                        }                        
                    }
                }
                // When outputs exist but none is called Y0, an empty ConnectionOut is added under
                // "Y0". A block with no OutputVariables element gets no Y0 entry at all.
                if (!hasY0)
                {
                    connectionsOut["Y0"] = new ConnectionOut();
                }
	        }
        }

        /// <summary>
        /// Renders every input as "[param &lt;- sources]", with entries separated by a space and
        /// sources by ", ". For example, inputs IN1 from localId 5 via formal parameter Q and IN2
        /// with localId 0 give "[IN1 &lt;- {5}.Q] [IN2 &lt;- (LeftPwrRail)]".
        /// </summary>
        public override string ListInputs()
        {
            StringBuilder str = new StringBuilder();

            // Despite the name, true means at least one entry has already been written, so the
            // separating space goes before every entry except the first.
            Boolean first = false;

            foreach (var par in connectionsIn)
            {
                str.AppendFormat("{0}[{1} <- ", first? " " : "", par.Key.ToString());

                Boolean first1 = false;

                foreach (var conn in par.Value)
                {
                    if (first1)
                    {
                        str.Append(", ");
                    }
                    
                    // A localId of 0 is shown as the left power rail; otherwise the source id is
                    // shown in braces, followed by the source's formal parameter when one is set.
                    str.Append(conn.localId != 0? 
                        $"{{{conn.localId}}}{(conn.formalParameter != null? $".{conn.formalParameter}" : "")}" : 
                        "(LeftPwrRail)");
                    
                    first1 = true;
                }

                first = true;

                str.Append("]");
            }

            return str.ToString();
        }

        /// <summary>
        /// Returns an empty string unless ID annotation was requested when the instruction was
        /// built.
        /// </summary>
        public override String AnnotateInputs()
        {
            if (!AnnoID)
            {
                return "";
            }
            return " <= " + ListInputs();
        }

        public override string ToString()
        {
            return ToString(0);
        }

        /// <summary>
        /// Produces padding, then either the formatted rung id or RungNumberPadding(), then
        /// "BLOCK", the id text, the type name as written in the XML, the instance name if any, and
        /// the input annotation.
        /// </summary>
        public override string ToString(Int32 basePaddingWidth, Boolean rungNum = true)
        {
            return string.Format("{0}{1}BLOCK {2}{3}{4}{5}",
                new string(' ', basePaddingWidth), rungNum? string.Format(rungFormat, rungId) : RungNumberPadding(), IdText(), typeName,
                instanceName != null ? " " + instanceName : "",
                AnnotateInputs());
        }

        /// <summary>
        /// Looks up the declared data type in the parameters table, keyed by this block's type and
        /// the parameter name upper-cased and trimmed, so " in1" and "IN1" match. A null or
        /// unlisted name gives UNKNOWN.
        /// </summary>
        private DataType StandardDataType(string parameter)
        {
            if (parameter == null)
            {
                return DataType.UNKNOWN;
            }

            DataType dataType = DataType.UNKNOWN;

            if (!parameters.TryGetValue(type, parameter.ToUpper().Trim(), out dataType))
            {
                return DataType.UNKNOWN;
            }

            return dataType;
        }

        /// <summary>
        /// Maps a scalar DataType to the SizedData data type of the same name. When no parameter
        /// name is given, the type's own name becomes the SizedData name. Sized or special types
        /// are not handled here and give null.
        /// </summary>
        private SizedData MakeSizedData(string parameter, DataType type, Int32 size)
        {
            switch (type)
            {
                case DataType.BCD4:
                    return new SizedData(parameter ?? SizedData.DataType.BCD4.ToString(), SizedData.DataType.BCD4, size);

                case DataType.BCD8:
                    return new SizedData(parameter ?? SizedData.DataType.BCD8.ToString(), SizedData.DataType.BCD8, size);

                case DataType.BOOL:
                    return new SizedData(parameter ?? SizedData.DataType.BOOL.ToString(), SizedData.DataType.BOOL, size);

                case DataType.BYTE:
                    return new SizedData(parameter ?? SizedData.DataType.BYTE.ToString(), SizedData.DataType.BYTE, size);

                case DataType.DINT:
                    return new SizedData(parameter ?? SizedData.DataType.DINT.ToString(), SizedData.DataType.DINT, size);

                case DataType.DWORD:
                    return new SizedData(parameter ?? SizedData.DataType.DWORD.ToString(), SizedData.DataType.DWORD, size);

                case DataType.ENUM:
                    return new SizedData(parameter ?? SizedData.DataType.ENUM.ToString(), SizedData.DataType.ENUM, size);

                case DataType.LREAL:
                    return new SizedData(parameter ?? SizedData.DataType.LREAL.ToString(), SizedData.DataType.LREAL, size);

                case DataType.REAL:
                    return new SizedData(parameter ?? SizedData.DataType.REAL.ToString(), SizedData.DataType.REAL, size);

                case DataType.INT:
                    return new SizedData(parameter ?? SizedData.DataType.INT.ToString(), SizedData.DataType.INT, size);

                case DataType.UINT:
                    return new SizedData(parameter ?? SizedData.DataType.UINT.ToString(), SizedData.DataType.UINT, size);

                case DataType.WORD:
                    return new SizedData(parameter ?? SizedData.DataType.WORD.ToString(), SizedData.DataType.WORD, size);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns a parameter's declared type into an element type and a count. Plain types have
        /// count 1, SZ* types take instrInfo.length, SZ7* types are fixed at 7, and SZN* types use
        /// N. For example, a parameter listed as SZ7INT yields an INT SizedData of size 7 named
        /// after the parameter.
        /// </summary>
        public virtual SizedData SizedDataFor(string parameter)
        {
            DataType type = StandardDataType(parameter);

            switch (type)
            {
                case DataType.BCD4:
                    return MakeSizedData(parameter, DataType.BCD4, 1);

                case DataType.BCD8:
                    return MakeSizedData(parameter, DataType.BCD8, 1);

                case DataType.BOOL:
                    return MakeSizedData(parameter, DataType.BOOL, 1);

                case DataType.BYTE:
                    return MakeSizedData(parameter, DataType.BYTE, 1);

                case DataType.DINT:
                    return MakeSizedData(parameter, DataType.DINT, 1);

                case DataType.DWORD:
                    return MakeSizedData(parameter, DataType.DWORD, 1);

                case DataType.ENUM:
                    return MakeSizedData(parameter, DataType.ENUM, 1);

                case DataType.INT:
                    return MakeSizedData(parameter, DataType.INT, 1);

                case DataType.LREAL:
                    return MakeSizedData(parameter, DataType.LREAL, 1);

                case DataType.REAL:
                    return MakeSizedData(parameter, DataType.REAL, 1);

                case DataType.UINT:
                    return MakeSizedData(parameter, DataType.UINT, 1);

                case DataType.WORD:
                    return MakeSizedData(parameter, DataType.WORD, 1);

                case DataType.SZBOOL:
                    return MakeSizedData(parameter, DataType.BOOL, instrInfo.length);

                case DataType.SZBYTE:
                    return MakeSizedData(parameter, DataType.BYTE, instrInfo.length);

                case DataType.SZDINT:
                    return MakeSizedData(parameter, DataType.DINT, instrInfo.length);

                case DataType.SZDWORD:
                    return MakeSizedData(parameter, DataType.DWORD, instrInfo.length);

                case DataType.SZENUM:
                    return MakeSizedData(parameter, DataType.ENUM, instrInfo.length);

                case DataType.SZINT:
                    return MakeSizedData(parameter, DataType.INT, instrInfo.length);

                case DataType.SZLREAL:
                    return MakeSizedData(parameter, DataType.LREAL, instrInfo.length);

                case DataType.SZREAL:
                    return MakeSizedData(parameter, DataType.REAL, instrInfo.length);

                case DataType.SZUINT:
                    return MakeSizedData(parameter, DataType.UINT, instrInfo.length);

                case DataType.SZWORD:
                    return MakeSizedData(parameter, DataType.WORD, instrInfo.length);

                case DataType.SZ7DINT:
                    return MakeSizedData(parameter, DataType.DINT, 7);

                case DataType.SZ7DWORD:
                    return MakeSizedData(parameter, DataType.DWORD, 7);

                case DataType.SZ7INT:
                    return MakeSizedData(parameter, DataType.INT, 7);

                case DataType.SZ7REAL:
                    return MakeSizedData(parameter, DataType.REAL, 7);

                case DataType.SZ7UINT:
                    return MakeSizedData(parameter, DataType.UINT, 7);

                case DataType.SZ7WORD:
                    return MakeSizedData(parameter, DataType.WORD, 7);

                // These types carry no fixed layout, so no SizedData is produced and callers
                // receive null.
                case DataType.ANY:
                case DataType.ARRAY:
                case DataType.CONSTANT:
                case DataType.UNKNOWN:
                    return null;

                case DataType.SVCREQ:
                    return null;

                case DataType.SZNBOOL:
                    return MakeSizedData(parameter, DataType.BOOL, N);

                case DataType.SZNDWORD:
                    return MakeSizedData(parameter, DataType.DWORD, N);

                case DataType.SZNWORD:
                    return MakeSizedData(parameter, DataType.WORD, N);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Called by a downstream instruction that reads one of this block's outputs.
        /// backLink.formalParameter names that output, and null is treated as an empty key. The
        /// forward id is recorded only when this block actually has an output of that name.
        /// </summary>
        public override void BackLink(ConnectionIn backLink, Int32 fwdId, String fwdType)
        {
            base.BackLink(backLink, fwdId, fwdType);

            String key = backLink.formalParameter ?? String.Empty;

            if (connectionsOut.ContainsKey(key))
            {
                connectionsOut[key].backIDs.Add(fwdId);
            }
        }

        /// <summary>
        /// Always reports success; all of its work is the back-filling of input links.
        /// </summary>
        public override bool PreProcess(Pou pou, MsgFlag flag)
        {
            BackFill();

            return true;            
        }
        /// <summary>
        /// For each input parameter the SizedData is computed once and shared by all of its
        /// connections. Each connection's source is looked up in the POU's instruction cache, and
        /// ids missing from the cache are skipped without a message. A found source is told that
        /// this block consumes it, labelled "TYPE instance", and its id is added to idIn.
        /// </summary>
        public virtual void BackFill()
        {
            foreach (var parConIn in connectionsIn)
            {
                SizedData sizedData = SizedDataFor(parConIn.Key);

                var conIns = parConIn.Value;

                if (conIns != null)
                {
                    foreach (var conIn in conIns)
                    {
                        if (_pou.InstructionCache.Dict.ContainsKey(conIn.localId))
                        {
                            var foundIn = _pou.InstructionCache.Dict[conIn.localId];

                            if (foundIn != null)
                            {
                                foundIn.BackLink(conIn, localId, string.Format("{0} {1}", type.ToString(), instanceName));
                                
                                idIn.Add(conIn.localId);

                                var foundInVar = foundIn as InVariable;

                                // Only input variables receive the transfer description. It can be
                                // null when the parameter's type is unknown or has no layout.
                                if (foundInVar != null)
                                {
                                    foundInVar.Transfer = sizedData;
                                }
                            }
                       }
                   }
               }
           }
        }

        /// <summary>
        /// Returns Type.UNKNOWN whatever name is passed in.
        /// </summary>
        public static Type GetBlockType(string type)
        {
            return Type.UNKNOWN;
        }

        /// <summary>
        /// A missing type attribute gives UNKNOWN and an unrecognised name gives CUSTOMFB, matching
        /// how the constructor sets the type.
        /// </summary>
        public static Type BlockType(XElement instr)
        {
            var typeName = instr.StrAttribute(XMLNames.Instruction_Attr_TypeName);

            if (typeName == null)
            {
                return Type.UNKNOWN;
            }

            Type toReturn;

            if (Enum.TryParse<Type>(typeName, true, out toReturn))
            {
                return toReturn;
            }
            else
            {
                return Type.CUSTOMFB;
            }
        }

        public static Type BlockType(string instr)
        {
            if (instr == null)
            {
                return Type.UNKNOWN;
            }

            Type toReturn;

            // Unlike the XML overload, surrounding whitespace is trimmed before parsing.
            if (Enum.TryParse<Type>(instr.Trim(), true, out toReturn))
            {
                return toReturn;
            }
            else
            {
                return Type.CUSTOMFB;
            }
        }

        /// <summary>
        /// Performs the same group lookup as the constructor without building a block. Here a blank
        /// or whitespace-only type name also counts as Unknown, before any parsing.
        /// </summary>
        public static Group Classify(XElement instr)
        {
            string typeName;

            typeName = instr.StrAttribute(XMLNames.Instruction_Attr_TypeName);

            if (typeName == null || typeName.Trim().Length == 0)
            {
                return Group.Unknown;
            }

            Type type;

            if (!Enum.TryParse<Type>(typeName, true, out type))
            {
                type = Type.CUSTOMFB;
            }

            if (_blockTypes.ContainsKey(type))
            {
                return _blockTypes[type];
            }
            else
            {
                return Group.Unknown;
            }
        }

        /// <summary>
        /// The key comparison ignores case. A parameter that is not present gives null rather than
        /// an empty list, and a null parameter is rejected by the dictionary.
        /// </summary>
        public List<ConnectionIn> FindInputs(string parameter)
        {
            if(connectionsIn.ContainsKey(parameter))
	        {
                return connectionsIn[parameter];
	        }

            return null;
        }

        /// <summary>
        /// Only the first connection of the parameter is considered. The result is null when there
        /// is none or its id is not in the instruction cache.
        /// </summary>
        public IInsBase FindFirstInput(string parameter)
        {
            var inputs = FindInputs(parameter);

            if (inputs != null && inputs.Count > 0)
            {
                var first = inputs.First();

                if (_pou.InstructionCache.Dict.ContainsKey(first.localId))
                {
                    return _pou.InstructionCache.Dict[first.localId];
                }
            }
            return null;
        }

        /// <summary>
        /// Any variable instruction qualifies, so the Constant is built from whatever expression
        /// text it holds. Callers use Constant.IsValid to tell literals apart.
        /// </summary>
        public Constant FindConstantIn(string parameter)
        {
            var foundInput = FindFirstInput(parameter);

            if (foundInput != null)   
            {
                var foundInputVar = foundInput as IInsVariable;

                if (foundInputVar != null)
                {
                    return new Constant(foundInputVar.Expression);
                }
            }
            return null;
        }

        /// <summary>
        /// Yields a value only for a valid integral constant; a missing input, a non-variable
        /// source, an invalid expression or a non-integral domain all give null.
        /// </summary>
        public Int32? FindIntConstantIn(string parameter)
        {
            var constant = FindConstantIn(parameter);

            if (constant == null)
            {
                return null;
            }

            if (!constant.IsValid || constant.Domain != Constant.DomainEnum.INTEGRAL)
            {
                return null;
            }

            return constant.IntValue;
        }

        /// <summary>
        /// Resolves the variable first by its plain name, then qualified with the POU name, e.g.
        /// "Main.Count" for varName "Count" in POU Main. The access criteria are then recorded
        /// through the data's VarRef. Lookup and criteria failures are logged with the rung number.
        /// The method returns true on every path.
        /// </summary>
        protected bool SetAccessInBlock(String varName, List<AccessType> access, Int32 rung, MsgFlag flag)
        {
            String fullStackMsg = "";

            var foundVar = _data.ByName(varName);

            if (foundVar == null)
            {
                foundVar = _data.ByName($"{_pou.Name}.{varName}");
            }

            if (foundVar == null)
            {
                String debug_msg1 = string.Format("In POU {0}, rung {1}, Could not find Variable {2} or {0}.{2}",
                    _pou.Name, rung, varName);
                Messages.Add(MsgElement.Severity.Error, fullStackMsg, debug_msg1);
                return true;
            }                                                                    

            AccessCriteriaOpt criteria = new AccessCriteriaOpt(access);

            if (!criteria.IsValid)
            {
                string debug_msg2 = string.Format("In POU {0}, rung {1}, Invalid access criteria for Variable {2}",
                    _pou.Name, rung, varName);
                Messages.Add(MsgElement.Severity.Error, fullStackMsg, debug_msg2);
                return true;
            }
            
            // Because Access is on the left of the ||, it is still called; the true on the right
            // only fixes the result.
            return _data.VarRef.Access(foundVar, criteria, $"In POU {_pou.Name}, rung {rung}", flag, Messages) || true;
        }
    }
}
