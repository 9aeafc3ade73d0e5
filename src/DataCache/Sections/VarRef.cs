using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lanvonor.POU;
using Lanvonor.Utility;
using Lanvonor.Reporting;
using Lanvonor.Reporting.Access;
using Lanvonor.Variables;
using Lanvonor.Utility.Messages;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.DataCache.Sections
{
    /// <summary>
    /// Reads a variable, by searching and adding as required to the name cache
    /// the variable name being read is essentially a copy of the passed
    /// string. No spaces etc are remove, except for leading and trailing ones.etc.
    /// </summary>
    internal class VarRef
    {
        /// <summary>
        /// Undefined means no index was given or the index is not an integral constant; Calculated
        /// means the index text did not parse as a constant, so it is taken to be a variable name.
        /// </summary>
        private enum IndexType
        {
            Undefined,
            Constant,
            Calculated
        }
        private Data _data;

        public bool AutoGenBlank { get; set; }

        public VarRef(Data data, bool autoGenBlank = false)
        {
            _data = data;
            AutoGenBlank = autoGenBlank;
        }

        private IndexType GetIndexType(Constant dimension)
        {
            // A null dimension is the normal case for a one-dimensional index, where cD2 is never
            // built.
            if (dimension == null) return IndexType.Undefined;

            if (!dimension.IsValid) return IndexType.Calculated;

            // A valid constant of a non-integral domain, such as a real, falls through to
            // Undefined, which Base then routes to Type4 as not resolvable at compile time.
            if (dimension.IsValid && dimension.Domain == Constant.DomainEnum.INTEGRAL)
                return IndexType.Constant;

            return IndexType.Undefined;
        }
        #region Support function
        private string AutoDescription(string verbString, string instr, string expression)
        {
            // With AutoGenBlank set, auto-created variables get an empty description instead of
            // the generated text.
            return AutoGenBlank
                       ? string.Empty
                       : string.Format("** Auto-generated variable from reference {0}: {1} {2}", verbString, instr, expression);
        }
        /// <summary>
        /// Looks up the POU-qualified name first, then the bare name, so a local variable shadows a
        /// global one of the same name. A bit suffix is stripped from both names before lookup.
        /// </summary>
        private Variable GetVariable(string varName,  string verbString, string pouName, MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            Variable varObj = null;

            var properName = Name.Proper(varName, false);
            // The comparison is case-insensitive, so "Main.x" and "MAIN.x" both count as already
            // qualified for a POU named Main.
            var isFQNqualified = properName.ToLower().StartsWith(string.Format("{0}.", pouName).ToLower());
            var isBitQualified = Name.HasBitRef(properName);


            //All references to variables inside a POU are expected to have POU names
            //prepended. However, the IL compiler doesn't do this, so create basic both for this function
            var qname = Name.StripBitRef(isFQNqualified ? properName : string.Format("{0}.{1}", pouName, properName));
            var uname = Name.StripBitRef(properName);

            // Returns null and logs an error when neither name resolves. Callers treat null as
            // "stop, but report success", so one missing variable does not abort the scan.
            if ((varObj = _data.ByName(qname)) == null)
            {
                varObj = _data.ByName(uname);
            }

            //All reference are expected to be already defined within variables and either in the POU name
            //space or globally. So if we get here and have a Nil-variable, it is an error. Warn the user
            if (varObj == null)
            {
                var msg = string.Format(
                    "{0}, Could not find {1} as either {2}, or {3} in the variables list",
                    verbString, varName, uname, qname);
                messages.Add(MsgElement.Severity.Error, spName, msg);
            }
            return varObj;
        }
        #endregion
        /// <summary>
        /// File references have no POU, so pouName is empty and only the bare name can match in
        /// GetVariable.
        /// </summary>
        public bool Set(AccessCriteriaOpt accessCriteria, string varName, SizedData transfer, string fileName, MsgFlag flag, MsgList messages)
        {
            var pouName = string.Format("In File {0}", fileName);

            return Base(accessCriteria, varName, transfer, pouName, string.Empty, flag, messages);
        }
        /// <summary>
        /// A rung reference is either a read or a write, never both. The other flag is set to
        /// Ignore so it leaves that state unchanged.
        /// </summary>
        public bool Set(bool read, string expression, SizedData transfer, Pou pou, int rung, MsgFlag flag, MsgList messages)
        {
            var pouName = string.Format("In POU {0}, rung {1}", pou.Name, rung);
            var accessCriteria = new AccessCriteriaOpt
            {
                Read = read ? AccessCriteriaOpt.State.Set : AccessCriteriaOpt.State.Ignore,
                Write = read ? AccessCriteriaOpt.State.Ignore : AccessCriteriaOpt.State.Set
            };
            return Base(accessCriteria, expression, transfer, pouName, pou.Name, flag, messages);
        }
        /// <summary>
        /// Returns false only for a malformed expression or index, or when Type2 or Type3 reports a
        /// failed element lookup. Lookup, size and access errors are logged, and true is still
        /// returned.
        /// </summary>
        public bool Base(AccessCriteriaOpt accessCriteria, string expression, SizedData transfer, string verbString, string pouName, MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            Variable varObj;

            //Occurs when the user expects automatic data transfer sizing, but it can't be determined
            if (transfer == null || transfer.Type == SizedData.DataType.UNKNOWN)
            {
                // With no known transfer size, the whole expression, including any index, is
                // looked up as a name, and only the variable itself is marked.
                if ((varObj = GetVariable(expression, verbString, pouName, flag, messages)) == null) return true;
                if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;

                var msg2 = string.Format("{0}, Can't determine the data transfer size of {1}," +
                                        " so setting a generic {2} status for it",
                                        verbString, expression, accessCriteria.Dump2(true));
                messages.Add(MsgElement.Severity.Error, spName, msg2);

                return true;
            }

            // The regex splits "name[i,j].X[b]" into variable, index and bitoffset groups. The
            // bitoffset group is captured but not used.
            var m = _decompose.Match(expression);
            if (!m.Success)
            {
                var msg = string.Format("{0}, Don't recognize {1} as a valid variable name reference",
                                        verbString, expression);
                messages.Add(MsgElement.Severity.Error, spName, msg);

                return false;
            }

            //Determine the type of variable this resolves
            //Type 3 Array variables with array indexes that can be completely resolved as constants
            //Type 4 Array variables with array indexes that can't be resolved as constants, at compile time, must be variables
            //Type 2 An array type variable with no array index, whose size must be determined from the data type
            //Type 1 An scaler type variable
            var hasIndex = m.Groups["index"] != null && m.Groups["index"].Value.Length > 0;
            // Indexed references resolve only the name before the brackets. Unindexed references
            // use the whole expression.
            if (hasIndex)
            {
                var rawIndex = m.Groups["index"].Value;
                var name = m.Groups["variable"].Value;
                // ReSharper disable once UnusedVariable
                var bitOffset = m.Groups["bitoffset"].Value;

                if ((varObj = GetVariable(name, verbString, pouName, flag, messages)) == null) return true;

                //Obtain the index dimension
                //We currently are supporting only one or two dimensional indexes
                var indexes = rawIndex.Split(new[] { ',' });
                var nIndexes = indexes.Length;
                // Split never returns an empty array, so in practice this rejects three or more
                // dimensions.
                if (nIndexes < 1 || nIndexes > 2)
                {
                    var msg = string.Format("{0}, Encountered malformed array index {1} in Variable expression {2}",
                        verbString, rawIndex, expression);
                    messages.Add(MsgElement.Severity.Error, spName, msg);

                    return false;
                }
                var rD1 = indexes[0].Trim();
                var rD2 = nIndexes == 2 ? indexes[1].Trim() : null;

                var cD1 = new Constant(rD1);
                var cD2 = nIndexes == 2 ? new Constant(rD2) : null;
                var iD1 = GetIndexType(cD1);
                var iD2 = GetIndexType(cD2);

                // The index is resolved at compile time only when every supplied dimension is an
                // integral constant. If either is calculated, Type4 handles the reference.
                var isCompletedResolvedAtCompileTime = iD1 == IndexType.Constant &&
                                                       (nIndexes == 2 ? iD2 == IndexType.Constant : true);

                return isCompletedResolvedAtCompileTime 
                    ? Type3(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages, cD1, cD2) 
                    : Type4(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages, iD1, iD2, cD1, cD2);
            }

            if ((varObj = GetVariable(expression, verbString, pouName, flag, messages)) == null) return true;

            return varObj.DataType.IsArray
                ? Type2(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages)
                : Type1(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages);
        }

        /// <summary>
        /// Handles a lone Variable as the reference:
        /// We need to determine how many physical variable are required to contiguously store
        /// the read or written data. This will include addressed variables
        /// </summary>
        /// <param name="varObj">the Variable under consideration</param>
        /// <param name="transfer">the amount of data to be transfered to or from the Variable</param>
        /// <param name="expression"></param>
        /// <param name="accessCriteria"></param>
        /// <param name="verbString"></param>
        /// <param name="pouName"></param>
        /// <param name="flag"></param>
        /// <param name="messages"></param>
        /// <returns></returns>
        private bool Type1(Variable varObj, SizedData transfer, string expression, AccessCriteriaOpt accessCriteria,
            string verbString, string pouName, MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            //Something bad happened
            var regSize = varObj.DataType.SizedData;
            if (regSize.Type == SizedData.DataType.UNKNOWN)
            {
                var msg = string.Format("{0}, Variable {1} Data type {2} is undefined for size computations.",
                                            verbString, varObj.Name.Value, varObj.DataType.FullType);
                messages.Add(MsgElement.Severity.Error, spName, msg);
                return true;
            }

            if(varObj.HasAddressPLC)
            {
                return Type1_WithAddress(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages);
            }

            return Type1_WithOutAddress(varObj, transfer, accessCriteria, verbString, pouName, flag, messages);
        }
        private bool Type1_WithAddress(Variable varObj, SizedData transfer,
            string expression, AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            var regSize = varObj.DataType.SizedData;
            // Per-register width: bit-addressed variables use the bit count of the type, others
            // use its register count.
            var inreg = varObj.Address.IsBitAddress
                ? SizedData.BitSizeFor(regSize.Type)     //It is
                : SizedData.RegSizeFor(regSize.Type);     //It is not
            // Rounds up. For example, a 48-bit transfer over a 16-bit type gives 3 registers, and
            // a 20-bit transfer gives 2. A transfer smaller than one type still touches 1.
            var nReg = transfer.BitSize / regSize.BitSize;
            if (nReg == 0)
            {
                nReg++;
            }
            else if (transfer.BitSize % regSize.BitSize > 0)
            {
                nReg++;
            }
            #region Access Each Variable
            // For bit addresses, every bit of each register is visited. For register addresses,
            // there is one lookup per register.
            var ntimes = varObj.Address.IsBitAddress ? inreg : 1;
            var bitwind = 0;

            for (var reg = 0; reg < nReg; reg++)
            {
                for (var offset = 0; offset < ntimes; offset++)
                {
                    // bitwind advances by one register width per outer pass, so offsets walk
                    // contiguously from the base address.
                    var lclAddress = varObj.Address.GetOffset(bitwind + offset, 1);      //Get the rest of the name
                    var lclvarlist = _data.ByAddr(lclAddress);
                    //First filter out array variables
                    if (lclvarlist != null)
                        lclvarlist.RemoveAll(f => f.DataType.IsArray);
                    if (lclvarlist != null && lclvarlist.Count > 0)
                    {
                        if (!Access(lclvarlist[0], accessCriteria, verbString, flag, messages)) return true;
                    }
                    else if (offset == 0) //No need to create the same variable multiple times
                    {
                        //Don't get this, because if it fails,
                        //let the call add it as a standard variable later.

                        //Rebuild the variable, but with the new address
                        var newName = lclAddress.Substring(1);

                        var newVarObj = new Variable(newName, lclAddress, varObj.DataType.BaseType,
                                                                        DataType.TypeClass.Standard,
                                                                        AutoDescription(verbString,
                                                                        accessCriteria.Dump2(true),
                                                                        expression),
                                                                        Variable.Source.LadderLogic, pouName,
                                                                        Variable.Class.Unknown,
                                                                        Variable.Generation.AutoGenerated);
                        newVarObj.Access.Set(accessCriteria);
                        _data.AddVar(newVarObj);
                    }
                }
                bitwind += inreg;
            }
            #endregion
            return true;
        }
        private bool Type1_WithOutAddress(Variable varObj, SizedData transfer, AccessCriteriaOpt accessCriteria,
                                    string verbString, string pouName, MsgFlag flag, MsgList messages)
        {
            const string spName = "";

            if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;

            if (varObj.DataType.IsDerived && !Derived(varObj, accessCriteria, verbString, pouName, flag, messages))
                return true;

            // Without an address, nothing beyond the variable can be marked, so an oversized
            // transfer is only reported.
            if (varObj.DataType.SizedData.BitSize < transfer.BitSize)
            {
                var msg = string.Format("{0}, Variable {1} does not have a PLC address, but the amount of data to {2} is greater than its size",
                                        verbString, varObj.Name.Value, accessCriteria.Dump2(true));
                messages.Add(MsgElement.Severity.Error, spName, msg);
                return true;
            }
            return true;
        }
        private bool Type2(Variable varObj, SizedData transfer, string expression,
                            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
                            MsgFlag flag, MsgList messages)
        {
            const string spName = "";

            //Something bad happened
            var regSize = varObj.DataType.SizedData;
            if (regSize.Type == SizedData.DataType.UNKNOWN)
            {
                var msg = string.Format("{0}, Variable {1} Data type {2} is undefined for size computations.",
                                            verbString, varObj.Name.Value, varObj.DataType.FullType);
                messages.Add(MsgElement.Severity.Error, spName, msg);
                return true;
            }

            if(varObj.HasAddressPLC)
            {
                if (!Type2_WithAddress(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages))
                    return true;
            }
            else if (!Type2_WithOutAddress(varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages))
                return true;
            return true;
        }
        private bool Type2_WithAddress(Variable varObj, SizedData transfer, string expression,
            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            //Something bad happened
            var regSize = varObj.DataType.SizedData;

            var target_size = regSize;
            // transferSize is the excess of the transfer over the array's total size. Zero or less
            // means the transfer fits.
            var transferSize = transfer - target_size;
            // If the transfer fits, the element count comes from the transfer size, otherwise from
            // the whole array. Both are rounded up by the remainder check. For example, 40 bits
            // over 16-bit elements gives 2+1=3.
            var nReg = (transferSize.BitSize <= 0 ? transfer.BitSize : regSize.BitSize) / SizedData.BitSizeFor(regSize.Type);
            if (transfer.BitSize % SizedData.BitSizeFor(regSize.Type) > 0)
            {
                nReg++;
            }
            //Don't loop beyond the possible number of elements
            nReg = System.Math.Min(nReg, varObj.DataType.BaseCount);
            var startAt = 0;

            var nIndexedInUnits = transferSize.BitSize / SizedData.BitSizeFor(regSize.Type);
            var nIndexExtraBits = transferSize.BitSize % SizedData.BitSizeFor(regSize.Type);

            var nIndexedDescription = nIndexExtraBits == 0
                ? string.Format("{0} {1}", nIndexedInUnits, varObj.DataType.BaseType)
                : string.Format("{0} {1}, {2} Bit", nIndexedInUnits, varObj.DataType.BaseType, nIndexExtraBits);

            // The array as a whole is marked only when the transfer covers at least its full size.
            if (transferSize.BitSize >= 0)
                if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;

            if (!Array_Elements_WithAddress(startAt, nReg, varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages)) return true;

            if (transferSize.BitSize > 0)
            {
                var varInlineMsg = string.Format("{0}, Data transfer will exceed size of Variable {1} by {2}",
                                        verbString, varObj.Name.Value, nIndexedDescription);
                messages.Add(MsgElement.Severity.Error, spName, varInlineMsg);
                if (!Array_Elements_WithAddress(
                    varObj.DataType.BaseCount, System.Math.Max(nIndexedInUnits + (nIndexExtraBits > 0 ? 1 : 0), 1),
                    varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages)) return true;
            }
            return true;
        }
        private bool Array_Elements_WithAddress(int startElement, int numberOfElements, Variable varObj, SizedData transfer, string expression,
            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            var regSize = varObj.DataType.SizedData;
            var elementLength = varObj.Address.IsBitAddress
                ? SizedData.BitSizeFor(regSize.Type) //Works when all elements are bit quantities
                : SizedData.RegSizeFor(regSize.Type); //Works when all elements are not bit quantities

            var bitscount = varObj.Address.IsBitAddress ? elementLength : 1;

            //Now walk thru each of the element ranges, checking each element and its bit-wise ranges, if needed
            //for total access
            var varEndingPoint = elementLength * startElement;
            var nReg = startElement;
            while (nReg < startElement + numberOfElements)
            {
                for (var offset = 0; offset < bitscount; offset++)
                {
                    var lclAddress = varObj.Address.GetOffset(varEndingPoint + offset, 1);      //Get the rest of the name
                    var lclvarlist = _data.ByAddr(lclAddress);
                    //First filter out array variables
                    if (lclvarlist != null)
                        lclvarlist.RemoveAll(f => f.DataType.IsArray);
                    if (lclvarlist != null && lclvarlist.Count > 0)
                    {
                        if (!Access(lclvarlist[0], accessCriteria, verbString, flag, messages)) return true;
                    }
                    else if (offset == 0) //No need to create the same variable multiple times
                    {                        //Don't get this, because if it fails,
                        //let the call add it as a standard variable later.

                        //Rebuild the variable, but with the new address
                        var newName = lclAddress.Substring(1);

                        var newVarObj = new Variable(newName, lclAddress, varObj.DataType.BaseType,
                                                                        DataType.TypeClass.Standard,
                                                                        AutoDescription(verbString,
                                                                        accessCriteria.Dump2(true),
                                                                        expression),
                                                                        Variable.Source.LadderLogic, pouName,
                                                                        Variable.Class.Unknown,
                                                                        Variable.Generation.AutoGenerated);
                        newVarObj.Access.Set(accessCriteria);
                        _data.AddVar(newVarObj);
                    }
                }
                nReg += 1;
                varEndingPoint += elementLength;
            }
            return true;
        }

        private bool Array_Elements_WithOutAddress(int startElement, int numberOfElements, Variable varObj, SizedData transfer, string expression,
            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            //First, some things always happen
            const string spName = "";
            var eleIndex = startElement;

            while (eleIndex < startElement + numberOfElements)
            {
                // Elements without addresses are resolved by name through GetElement, and each
                // must already exist as a variable.
                var eleName = varObj.GetElement(eleIndex);

                if (eleName == null)
                {
                    var msg = string.Format("{0}, Failed to get element at offset({1}) from start of {2}",
                                            verbString, eleIndex, varObj.Name.Value);
                    messages.Add(MsgElement.Severity.Error, spName, msg);
                    return false;
                }

                var varObj2 = GetVariable(eleName, verbString, pouName, flag, messages);
                if (varObj2 == null) return true;

                if (!Access(varObj2, accessCriteria, verbString, flag, messages)) return true;

                //However, each of the array elements may also be derived types
                if (varObj2.DataType.IsDerived && !Derived(varObj2, accessCriteria, verbString, pouName, flag, messages))
                    return true;

                eleIndex++;
            }
            return true;
        }
        private bool Type2_WithOutAddress(Variable varObj, SizedData transfer, string expression,
            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            var regSize = varObj.DataType.SizedData;
            var target_size = regSize;
            var transferSize = transfer - target_size;

            //This computes the exact number of elements,
            //referenced from the base of the DataTransfer, that
            //includes any
            var nReg = (transferSize.BitSize <= 0 ? transfer.BitSize : regSize.BitSize) / SizedData.BitSizeFor(regSize.Type);
            if (transfer.BitSize % SizedData.BitSizeFor(regSize.Type) > 0)
            {
                nReg++;
            }
            //Don't loop beyond the possible number of elements
            nReg = System.Math.Min(nReg, varObj.DataType.BaseCount);

            //First assume the worst, all of the elements involved in the transfer
            //will be referenced
            var startAt = 0;

            if (transferSize.BitSize >= 0)
                if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;

            // The "|| true" means this path always reports success, even when an element lookup
            // failed.
            return Array_Elements_WithOutAddress(startAt, nReg, varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages) || true;
        }
        private bool Type3(Variable varObj, SizedData transfer, string expression,
                            AccessCriteriaOpt accessCriteria, string verbString, string pouName,
                            MsgFlag flag, MsgList messages,
                            Constant cD1, Constant cD2)
        {
            const string spName = "";
            var regSize = varObj.DataType.SizedData;

            string debugInfo;
            //Something bad happened
            if (regSize.Type == SizedData.DataType.UNKNOWN)
            {
                debugInfo = string.Format("{0}, Variable {1} Data type {2} is undefined for size computations.",
                                            verbString, varObj.Name.Value, varObj.DataType.FullType);
                messages.Add(MsgElement.Severity.Error, spName, debugInfo);
                return true;
            }
            var target_size = regSize;
            var transferSize = transfer - target_size;
            //This computes the exact number of elements,
            //referenced from the base of the DataTransfer, that
            //includes any
            var nReg = (transferSize.BitSize <= 0 ? transfer.BitSize : regSize.BitSize) / SizedData.BitSizeFor(regSize.Type);
            if (transfer.BitSize % SizedData.BitSizeFor(regSize.Type) > 0)
            {
                nReg++;
            }

            //How many elements does the type has
            var wElements = varObj.DataType.BaseCount;

            //Elements may be offset
            var startAt = varObj.DataType.Offset(cD1.IntValue, cD2 != null ? cD2.IntValue : 0);

            //nErrors represents the number of references whose indexes are out of bounds
            var minStart = System.Math.Min(wElements - startAt, nReg);
            // nRefs and minStart are computed but not used below.
            var nRefs = System.Math.Min(nReg, minStart - startAt);
            // nErrors is the number of elements past the end. For example, startAt 8, nReg 4 and
            // 10 elements gives 2.
            var nErrors = System.Math.Max(startAt + nReg - wElements, 0);
            // The whole array is marked only when the reference starts at element 0 and spans
            // every element.
            if (startAt == 0 && nReg >= wElements)
            {
                if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;
            }
            if (varObj.HasAddressPLC)
            {
                if (!Array_Elements_WithAddress(startAt, nReg - nErrors, varObj, transfer, expression,
                    accessCriteria, verbString, pouName, flag, messages))
                    return true;
            }
            else
            {
                if (!Array_Elements_WithOutAddress(startAt, nReg - nErrors, varObj, transfer, expression, accessCriteria, verbString, pouName, flag, messages))
                    return true;
            }
            if (nErrors > 0)
            {
                var fmt2 = string.Format("{0}, Data transfer will exceed size of Variable {1} by {2} {3}", verbString, varObj.Name.Value, nErrors, varObj.DataType.BaseType);
                messages.Add(MsgElement.Severity.Error, spName, fmt2);
                // Out-of-range elements are materialised only for addressed arrays. Unaddressed
                // ones just get the error message.
                if (varObj.HasAddressPLC)
                {
                    if (!Array_Elements_WithAddress(
                        varObj.DataType.BaseCount, nErrors,
                        varObj, transfer, expression,
                        accessCriteria, verbString, pouName,
                        flag, messages)) return true;
                }
            }
            return true;
        }
        private bool Type4(Variable varObj, SizedData transfer, string expression,
                        AccessCriteriaOpt accessCriteria, string verbString, string pouName,
                        MsgFlag flag, MsgList messages,
                        IndexType iD1, IndexType iD2, Constant cD1, Constant cD2)
        {
            //The strategy for these variables is to first see if they are dependent upon runtime program variables
            //First get the count of elements to set, and see if they can be accessed
            //Take care to modify the Access criteria to express a run-time dependency
            accessCriteria.ComputedRead = accessCriteria.Read;
            accessCriteria.Read = AccessCriteriaOpt.State.Ignore;

            accessCriteria.ComputedWrite = accessCriteria.Write;
            accessCriteria.Write = AccessCriteriaOpt.State.Ignore;

            if (!Access(varObj, accessCriteria, verbString, flag, messages)) return true;

            //We might be dependent upon some other variable as well
            Variable varObj2;

            if (iD1 == IndexType.Calculated)
            {
                // A calculated index is taken as a variable name and marked with the computed
                // access, as is any derived member it has.
                if ((varObj2 = GetVariable(cD1.ToString(), verbString, pouName, flag, messages)) == null) return true;
                if (!Access(varObj2, accessCriteria, verbString, flag, messages)) return true;
                if (varObj2.DataType.IsDerived &&
                    !Derived(varObj2, accessCriteria, verbString, pouName, flag, messages))
                    return true;
            }

            if (cD2 != null && iD2 == IndexType.Calculated)
            {
                if ((varObj2 = GetVariable(cD2.ToString(), verbString, pouName, flag, messages)) == null) return true;
                if (!Access(varObj2, accessCriteria, verbString, flag, messages)) return true;
                if (varObj2.DataType.IsDerived &&
                    !Derived(varObj2, accessCriteria, verbString, pouName, flag, messages))
                    return true;
            }
            return true;
        }

        private bool Derived(Variable varObj, AccessCriteriaOpt accessCriteria, string verbString, string pouName,
            MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            List<string> memberNames;
            Variable memberVariable;

            //We might be dependent upon some other variable as well, if its derived
            if (varObj.DataType.IsDerived)
            {
                // List returns the member variable names of the derived instance. Null means the
                // type is unknown, which is logged and returns false.
                memberNames = _data.DerivedTypeCache.List(varObj.DataType.BaseType, varObj.Name.Value);
                if (memberNames != null)
                    foreach (var memberName in memberNames)
                    {
                        memberVariable = _data.ByName(memberName);
                        // Members that are not found are skipped silently.
                        if (memberVariable != null &&
                            !Access(memberVariable, accessCriteria, verbString, flag, messages))
                            //Must exit on 1st error because later on we check for "Ignore" return values
                            return true;
                    }
                else
                {
                    var msg = string.Format("{0}, Variable {1} Has a derived type of {2}, that has not been defined",
                                            verbString,
                                            varObj.Name.Value,
                                            varObj.DataType.BaseType);
                    messages.Add(MsgElement.Severity.Error, spName, msg);
                    return false;
                }
            }

            return true;
        }
        public bool Access(Variable varr, AccessCriteriaOpt accessCriteria,
            string verbString, MsgFlag flag, MsgList messages)
        {
            const string spName = "";
            //Assumption is that the name has already been search for and exists in this namespace
            //Fetch all variables whose names are affected by this.

            if (accessCriteria == null || !accessCriteria.IsValid)
            {
                var msg = string.Format("{0}, Encountered invalid access criteria for variable {1}",
                                                verbString, varr.Name.Value);
                messages.Add(MsgElement.Severity.Error, spName, msg);

                return false;
            }

            List<Variable> retVars = null;

            // Every variable sharing the same address is marked, including aliases and arrays, so
            // overlapping names all get the access.
            if (varr.HasAddressPLC)
            {
                retVars = _data.ByAddr(varr.Address.Value);
            }
            else
            {
                retVars = new List<Variable> { varr };
            }

            if (retVars == null)
            {
                var msg = string.Format(
                    "{0}, Failed to get variable(s) {1} {2}",
                    verbString, varr.Name.Value,
                    varr.HasAddressPLC ? string.Format("{0}", varr.Address.Value) : "(without address)");
                messages.Add(MsgElement.Severity.Error, spName, msg);

                return false;
            }

            foreach (var eleVar in retVars)
            {
                eleVar.Access.Set(accessCriteria);
            }
            return true;
        }
        /// <summary>
        /// The lazy name group plus optional groups lets a name without brackets match as a whole.
        /// IgnoreCase accepts ".x[...]" too.
        /// </summary>
        private static readonly Regex _decompose =
            new Regex(@"^(?<variable>.+?)(\[(?<index>.+?)\])?(?<bitoffset>\.X\[.+?\])?$", RegexOptions.IgnoreCase);

    }
}
