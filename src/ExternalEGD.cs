using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lanvonor.DataCache;
using Lanvonor.EGD.Xml;
using Lanvonor.Extensions;
using Lanvonor.Instructions.Utility;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using static Lanvonor.Variables.Access;

namespace Lanvonor
{
    class ExternalEGD : ExternalZipFile
    {
        /// <summary>
        /// Name of the entry looked up inside every archive passed to Process.
        /// </summary>
        private const String EGDFileName = "EGD.xml";
        /// <summary>
        /// Compared against the lower-cased entry name, so "Not Used" in any casing skips the
        /// entry.
        /// </summary>
        private const String NotUsed = "not used";
        /// <summary>
        /// Used in the group heading and footing, and passed as the verb to every VarRef.Access
        /// call.
        /// </summary>
        private const String verbString = "EGD Configuration";

        /// <summary>
        /// When true, AutoDescription returns an empty string, so auto-created variables get no
        /// comment.
        /// </summary>
        public bool AutoGenBlank
        {
            get;
            set;
        }
        /// <summary>
        /// Only blanks the comment column of the listing lines; the stored variable comment is
        /// unchanged.
        /// </summary>
        public bool IsSuppressDescription
        {
            get;
            set;
        }
        
        public ExternalEGD()
        {
            this.AutoGenBlank = false;
            this.IsSuppressDescription = false;
        }
        /// <summary>
        /// Returns false for null data or files. It also returns false for an empty list, because
        /// GroupHeading reports zero files as false. GroupFooting is written only when every
        /// archive succeeds.
        /// </summary>
        public override bool Process(Data data, List<String> files, MsgFlag flag)
        {
            String func = "";

            if (data == null || files == null)
            {
                return false;
            }
            // The heading's source directory comes from the first path only; it is empty when
            // there are no files.
            String source = files.Count > 0 ? Path.GetDirectoryName(Path.GetFullPath(files[0])) : String.Empty;
            if (!this.GroupHeading(files.Count, verbString, source, flag))
            {
                return false;
            }

            // One serializer is built once and reused for every archive in the loop.
            XmlSerializer serializer = new XmlSerializer(typeof(EGDExchanges));
            if (serializer == null)
            {
                this.FailedToProcess(func, "Failed to prepare for reading an EGD Configuration file", flag);
                return false;
            }

            // Section headings sit at indent 2, and each exchange's output is indented two
            // further.
            int indent = 2;
            String fileName;
            EGDExchanges egdExchg;
            foreach (String egdFileName in files)
            {
                fileName = Path.GetFileName(egdFileName);
                this.SectionHeading("Processing", egdFileName, flag, indent);

                egdExchg = null;
                // Null means the entry was missing or failed to deserialize; DeserializeXML has
                // already written the error.
                if ((egdExchg = this.DeserializeXML(serializer, egdFileName, flag, indent)) == null)
                {
                    return false;
                }
                if (!this.ProcessEGD(data, egdExchg, fileName, flag, indent + 2))
                {
                    return false;
                }
            }
            this.GroupFooting(files.Count, verbString, flag);
            return true;
        }
        /// <summary>
        /// Extracts the EGD.xml entry into a memory stream, rewinds it and deserializes it. A
        /// missing entry or any deserialization exception becomes null with a generic message.
        /// Exceptions thrown by ExtractFile itself are not caught here and propagate to the caller.
        /// </summary>
        private EGDExchanges DeserializeXML(XmlSerializer srlzr, String egdFileName, MsgFlag flag, int indent = 0)
        {
            String func = "";

            MemoryStream stream = new MemoryStream();
            if (!this.ExtractFile(egdFileName, EGDFileName, stream))
            {
                this.FailedToProcess(func, String.Format("Failed to read the EGD Configuration file {0}", egdFileName), flag);
                return null;
            }
            // Extraction leaves the stream at its end; without rewinding, Deserialize would see no
            // data and fail.
            stream.Seek(0, SeekOrigin.Begin);
            EGDExchanges egdExchg = null;
            try
            {
                egdExchg = (EGDExchanges)srlzr.Deserialize(stream);
            }
            catch
            {
                this.FailedToProcess(func, String.Format("Failed to process the EGD Configuration file {0}", egdFileName), flag);
                return null;
            }
            return egdExchg;
        }
        /// <summary>
        /// Prints a banner per exchange, then handles its transfer-table entries in order. Any
        /// entry failure, or any exception while walking the table, such as a missing
        /// TransferDefinition, aborts the whole archive with false.
        /// </summary>
        private bool ProcessEGD(Data data, EGDExchanges egdExchg, String fileName, MsgFlag flag, int baseIndent = 0)
        {
            String func = "";

            int indent;
            String title;
            String divider;
            foreach (Exchange exchg in egdExchg.Exchanges)
            {
                indent = 2;
                // For example, a consumed exchange "Ex1" from producer "P1" gives "Ex1 [ Consumed
                // <= P1 ]". Any other mode shows "=>" followed by the Destination.
                title = String.Format("{0} [ {1} {2} {3} ]", exchg.Name, exchg.ModeType, exchg.ModeType == Exchange.EModeType.Consumed ? "<=" : "=>", exchg.ModeType == Exchange.EModeType.Consumed ? exchg.ProducerID : exchg.Destination);
                // The divider is sized to the title length so the banner lines up above and below
                // it.
                divider = Separators.MatchedLength(baseIndent, title.Length, indent, Separators.Type.SubSection);
                MsgList.WriteLine(flag, MsgElement.Severity.Normal);
                MsgList.WriteLine(flag, MsgElement.Severity.Normal, divider);
                MsgList.WriteLine(flag, MsgElement.Severity.Normal, Separators.MatchMessage(baseIndent, indent, title));
                MsgList.WriteLine(flag, MsgElement.Severity.Normal, divider);
                try
                {
                    foreach (VariableOrBlockDefinition varr in exchg.TransferDefinition.IOTransferTable)
                    {
                        // A null name is treated as empty, so it never matches the skip marker.
                        if ((varr.Name != null ? varr.Name : "").ToLower() == NotUsed)
                        {
                            continue;
                        }
                        // The continue keeps a named entry from also being handled as an address
                        // range.
                        if (varr.DisplayVarName != null)
                        {
                            if (!this.NamedReference(data, exchg, varr, fileName, flag, baseIndent + 2))
                            {
                                return false;
                            }
                            continue;
                        }
                        if (!this.AddressReference(data, exchg, varr, fileName, flag, baseIndent + 2))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.FailedToProcess(func, String.Format("Failed to process the EGD Exchange, {0}", ex.Message), flag);
                    return false;
                }
                MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            }
            MsgList.SFlush();
            return true;
        }
        private String AutoDescription(Exchange exchg, VariableOrBlockDefinition varr, int tag = 0)
        {
            if (this.AutoGenBlank)
            {
                return String.Empty;
            }
            return String.Format("** Auto-generated{0} variable from reference in EGD {1} exchange {2}: {3}", tag > 0 ? String.Format("({0})", tag) : "", exchg.ModeType, exchg.Name, varr.Description);
        }
        /// <summary>
        /// Resolves the display name to a variable and creates it from the entry's Name, Address,
        /// type and array size if it is absent. For arrays it also ensures each element variable
        /// exists. Access is then set on the whole variable and on each element. Returns false on
        /// the first add or access failure.
        /// </summary>
        private bool NamedReference(Data data, Exchange exchg, VariableOrBlockDefinition varr, String fileName, MsgFlag flag, int baseIndent = 0)
        {
            String func = "";

            String name = varr.DisplayVarName;
            String indent4 = new String(' ', baseIndent + 7);

            AccessCriteriaOpt acc = new AccessCriteriaOpt();
            // Consumed exchanges set InputScan and ignore OutputScan; every other mode does the
            // reverse.
            acc.InputScan = exchg.ModeType == Exchange.EModeType.Consumed ? AccessCriteriaOpt.State.Set : AccessCriteriaOpt.State.Ignore;
            acc.OutputScan = exchg.ModeType == Exchange.EModeType.Consumed ? AccessCriteriaOpt.State.Ignore : AccessCriteriaOpt.State.Set;
            // A dotted name is classed Local, any other Global; this class is applied to the
            // variable and all its elements.
            Variable.Class cls = name.Contains('.') ? Variable.Class.Local : Variable.Class.Global;

            List<Variable> vars = new List<Variable>();
            // A variable found by name is used as it stands; its address and type come from Data,
            // not from this entry.
            Variable var = data.ByName(varr.DisplayVarName);
            if (var == null)
            {
                // For example, VarDataType "INT" with ArraySize 4 gives "INT[4]"; a size of zero
                // or less leaves the plain type.
                String sizedType = varr.ArraySize > 0 ? String.Format("{0}[{1}]", varr.VarDataType, varr.ArraySize) : varr.VarDataType;
                // The entry's Name and Address are concatenated, then normalised by
                // Address.Proper.
                String fullAddress = Address.Proper(String.Format("{0}{1}", varr.Name, varr.Address));
                var = new Variable(name, fullAddress, sizedType, DataType.TypeClass.Standard, this.AutoDescription(exchg, varr), Variable.Source.EGD, fileName, cls, Variable.Generation.AutoGenerated);
                if(!data.AddVar(var))
                {
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "In EGD {0}, Failed to add {1} to list of variables", fileName, var.Name.Value);
                    MsgList.SFlush();
                    return false;
                }
            }
            // The address column is filled only when the variable has a PLC address.
            String pfx = String.Format("{0}{1,10}      {2,-12}  {3,-24}  {4}", indent4, var.HasAddressPLC ? var.Address.Value : "", var.DataType.FullType, var.Name.Value, this.IsSuppressDescription ? String.Empty : var.Comment);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, pfx);
            vars.Add(var);
            // Each element from 0 to BaseCount-1 is looked up by its element name. A missing
            // element is created at the offset GetOffset gives for its index and the element size.
            if (var.DataType.IsArray)
            {
                // Elements step by the element type's size, in bits on a bit address, else in registers.
                var elType = SizedData.TypeForName(var.DataType.BaseType);
                int elSize = var.Address.IsBitAddress ? SizedData.BitSizeFor(elType) : SizedData.RegSizeFor(elType);
                for (int i = 0, max = var.DataType.BaseCount; i < max; i++)
                {
                    String elem = var.GetElement(i);
                    Variable v = data.ByName(elem);
                    if (v == null)
                    {
                        v = new Variable(var.GetElement(i),
                            var.Address.GetOffset(i, elSize), var.DataType.BaseType, DataType.TypeClass.Standard, this.AutoDescription(exchg, varr), Variable.Source.EGD, fileName, cls, Variable.Generation.AutoGenerated);
                        if(!data.AddVar(v))                        
                        {
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "In EGD {0}, Failed to add {1} to list of variables", fileName, v.Name.Value);
                            MsgList.SFlush();
                            return false;
                        }
                    }
                    vars.Add(v);
                }
            }
            // A single message list is cleared before each variable, so each variable's messages
            // are shown on their own.
            MsgList msgs = new MsgList();
            foreach (Variable v in vars)
            {
                msgs.Clear();
                bool good = data.VarRef.Access(v, acc, verbString, flag, msgs);
                if (!good)
                {
                    // The error is appended to the collected messages, so it is displayed together
                    // with them before returning.
                    String msg = String.Format("In EGD {0}, Failed to set {1} access on {2}", fileName, acc.Dump2(true), var.Name.Value);
                    msgs.Add(MsgElement.Severity.Error, func, msg);
                }
                // A blank separator line follows only when Display reports that it showed
                // something.
                if (msgs.Display(0, flag)) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
                if (!good)
                {
                    MsgList.SFlush();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Walks LengthInUnits consecutive unit addresses from the entry's base address. Where no
        /// variable sits at a unit, it creates one, unless the unit is covered by a wider variable
        /// found earlier. Where variables exist, it sets access on the non-array ones and works out
        /// how many following units the widest of them spans. Returns false on an invalid address
        /// or on any add or access failure.
        /// </summary>
        private bool AddressReference(Data data, Exchange exchg, VariableOrBlockDefinition varr, String fileName, MsgFlag flag, int baseIndent = 0)
        {
            String func = "";

            String indent2 = new String(' ', baseIndent);
            // "bit" in any casing is mapped to BOOL for created variables; any other type is kept
            // as written.
            String dataType = varr.DataType.ToLower() == "bit" ? "BOOL" : varr.DataType;
            Address addr = new Address(String.Format("{0}{1}", varr.Name, varr.Address), false);
            // An address that cannot be parsed fails the entry before any variable is created or
            // marked.
            if (!addr.IsValid)
            {
                String msg2 = String.Format("In EGD {0}, Did not understand {1}{2} as an address", fileName, varr.Name, varr.Address);
                MsgList.WriteLine(flag, MsgElement.Severity.Error, func, msg2);
                MsgList.SFlush();
                return false;
            }

            Variable.Class cls = Variable.Class.Global;
            // The width of one unit in bits comes from the entry's unmapped DataType; this is the
            // divisor used for skipUnits.
            SizedData sd = new SizedData("", varr.DataType, 1);
            int bitsPerWord = sd.BitSize;

            // Only used to name the access in error messages; the access actually applied comes
            // from acc.
            AccessType acType = exchg.ModeType == Exchange.EModeType.Consumed ? AccessType.Read : AccessType.Write;
            AccessCriteriaOpt acc = new AccessCriteriaOpt();
            acc.InputScan = exchg.ModeType == Exchange.EModeType.Consumed ? AccessCriteriaOpt.State.Set : AccessCriteriaOpt.State.Ignore;
            acc.OutputScan = exchg.ModeType == Exchange.EModeType.Consumed ? AccessCriteriaOpt.State.Ignore : AccessCriteriaOpt.State.Set;

            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null,
                                    "{0}Address: {1,8} {2,3}  {3}", indent2, addr.Display, varr.LengthInUnits, dataType);

            MsgList msgs = new MsgList();
            // Counts the upcoming units that belong to a wider variable found at an earlier unit;
            // nothing is created for them.
            int skipUnits = 0;
            for (int offset = 0; offset < varr.LengthInUnits; offset++)
            {
                // Steps one unit per iteration from the base address.
                String actAddr = addr.GetOffset(offset, 1);
                List<Variable> vars = data.ByAddr(actAddr);
                if (vars == null || vars.Count == 0)
                {
                    if (skipUnits == 0)
                    {
                        // A new variable is named after its address with any leading '%' removed.
                        String varName = actAddr.TrimStart('%');
                        Variable added = data.ByName(varName);
                        // The name is already taken by a variable at another address, because none
                        // was found at this one.
                        if (added != null)
                        {
                            // The first try appends "**". Each further try appends one more
                            // shuffled symbol to the growing name, for example "R1**" then
                            // "R1**#". The symbol order differs between runs. The loop stops at a
                            // free name, or after all 12 suffixes, even if that last name is still
                            // taken.
                            List<String> duplicators = new List<string> { "!", "@", "#", "$", "%", "&", "+", "-", "=", "~", ":" };
                            duplicators.Shuffle();
                            duplicators.Insert(0, "**");
                            String newVarName = varName;
                            do
                            {
                                newVarName = String.Format("{0}{1}", newVarName, duplicators[0]);
                                duplicators.RemoveAt(0);
                            } while (data.ByName(newVarName) != null && duplicators.Count > 0);
                            String msg2 = String.Format("In EGD {0}, Wanted to create new variable {1} at address {2}, but found the pre-existing variable {3} at address {4}.  So changing the new variables name to {5} to avoid conflict", fileName, varName, actAddr, varName, added.Address.Value, newVarName);
                            // The rename is reported at Error severity, but processing continues
                            // with the new name.
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, msg2);
                            varName = newVarName;
                        }
                        Variable v = new Variable(varName,
                            actAddr, dataType, DataType.TypeClass.Standard, this.AutoDescription(exchg, varr), Variable.Source.EGD, fileName, cls, Variable.Generation.AutoGenerated);
                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null,
                                                "{0}         {1,8}      {2,-12}  {3,-24}  {4}", indent2, actAddr, dataType, v.Name.Value, this.IsSuppressDescription ? String.Empty : v.Comment);
                        if (!data.AddVar(v))
                        {
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "In EGD {0}, Failed to add {1} at address {2} to list of variables", fileName, v.Name.Value, actAddr);
                            MsgList.SFlush();
                            return false;
                        }

                        msgs.Clear();
                        // Access is set right after the add, so a failure leaves the variable
                        // already registered.
                        bool good = data.VarRef.Access(v, acc, verbString, flag, msgs);
                        msgs.Display(0, flag);
                        if (!good)
                        {
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "In EGD {0}, Failed to set {1} access on {2}", fileName, acType, v.Name.Value);
                        }
                        if (!good)
                        {
                            MsgList.SFlush();
                            return false;
                        }
                    }
                    else
                    {
                        // A covered unit is listed with its address and type only.
                        skipUnits--;
                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null,
                                                "{0}         {1,8}      {2,-12}", indent2, actAddr, dataType);
                    }
                }
                else
                {
                    // Tracks the widest non-array variable at this address in bits.
                    int mxBitsPerWord = 0;
                    List<String> sameAddrVar = new List<String>();
                    int numNonArray = 0;

                    foreach (Variable varInRange in vars)
                    {
                        // Arrays at this address are neither marked for access nor counted toward
                        // the width.
                        if (varInRange.DataType.IsArray)
                        {
                            continue;
                        }
                        mxBitsPerWord = Math.Max(mxBitsPerWord, varInRange.DataType.SizedData.BitSize);

                        msgs.Clear();
                        bool good = data.VarRef.Access(varInRange, acc, verbString, flag, msgs);
                        msgs.Display(0, flag);
                        if (!good)
                        {
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "In EGD {0}, Failed to set {1} access on {2}", fileName, acType, varInRange.Name.Value);
                        }
                        if (!good)
                        {
                            MsgList.SFlush();
                            return false;
                        }
                        sameAddrVar.Add(String.Format("{0} {1}", varInRange.Name.Value, varInRange.DataType.FullType));

                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null,
                                                "{0}         {1,8}      {2,-12}  {3,-24}  {4}", indent2, actAddr, varInRange.DataType.FullType, varInRange.Name.Value, this.IsSuppressDescription ? String.Empty : varInRange.Comment);
                        numNonArray++;
                    }
                    // A blank line sets off an address shared by more than one non-array variable.
                    if (numNonArray > 1) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
                    // For example, 16-bit units with a 32-bit variable found give 32/16-1 = 1, so
                    // the next unit is skipped. This branch replaces any remaining skip count
                    // instead of adding to it.
                    skipUnits = Math.Max((mxBitsPerWord / bitsPerWord) - 1, 0);
                }
            }
            return true;
        }

    }
}
