namespace Lanvonor.Analysis.Sections
{
    using System;                                   /* Base                                             */
    using System.Collections.Generic;               /* used for Lists and such                          */
    using System.Linq;                              /* LINQ                                             */
    using System.Text.RegularExpressions;           /* Regex stuff                                      */

    using Lanvonor.DataCache;                          /* Our data cache                                   */
    using Lanvonor.POU;                                /* POU handler                                      */
    using Lanvonor.Variables;                          /* Variables                                        */
    using Lanvonor.Utility.Messages;
    using Lanvonor.Utility;                            /* Useful bits and pieces                           */
    using static Lanvonor.Utility.Regexes;                   /* support Regexes                                  */

    /* <summary>
     * Process variables associated with Function Blocks and Functions
     * </summary>
     */
    internal class Interfaces
    {
        // Type name used for representing a Derived Variable identified by a CLSID
        private const string _derivedName = "Derived";
        private int _indent = 0;
        private System.Xml.Linq.XElement _iface = null;
        private DataCache.Data _data = null;                                     // Our Data Cache we use to work with Variables
        private POU.Pou _pou = null;
        private MsgFlag _flag = null; 

        /// <summary>
        /// A null flag is replaced with a new MsgFlag(false), so every logging call has a flag to
        /// use.
        /// </summary>
        public Interfaces(int indent, System.Xml.Linq.XElement iface, DataCache.Data data, POU.Pou pou, MsgFlag flag = null)
        {
            _indent = indent; _iface = iface; _data = data; _pou = pou;
            _flag = flag ?? new MsgFlag(false);
        }

        public bool Process()
        {
            string Caller = string.Empty;
            string ifcName;

            string caption = "Interface";
            Lanvonor.Utility.Separators.GenericSection(_flag, Lanvonor.Utility.Separators.Type.SubSection, _indent, 2, caption, true);

            /* Process each of the variable sections */
            IEnumerable<System.Xml.Linq.XElement> interfaces = from ifc in _iface.Elements() select ifc;
            // Processing stops at the first section that fails. Sections already handled stay in
            // the cache.
            foreach (System.Xml.Linq.XElement ifc in interfaces)
            {
                ifcName = ifc.Name.ToString();
                switch (ifcName)
                {
                    case "localVars":
                        if (IFVars(_indent + 2, ifc) == false) { return false; }
                        break;
                    case "inputVars":
                        if (IFVars(_indent + 2, ifc) == false) { return false; }
                        break;
                    case "outputVars":
                        if (IFVars(_indent + 2, ifc) == false) { return false; }
                        break;
                    case "inOutVariables":
                        if (IFVars(_indent + 2, ifc) == false) { return false; }
                        break;
                    case "globalVars":
                        if (IFVars(_indent + 2, ifc) == false) { return false; }
                        break;
                    // An unknown section is logged and skipped. It does not make Process return
                    // false.
                    default:
                        MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
                        MsgList.WriteLine(_flag, MsgElement.Severity.Error, Caller, "In POU {0}, encountered an unknown interface: {1}", _pou.Name, ifcName);
                        break;
                }
            }

            return true;
        }

        /* <summary>
         * Process all the variables local to a function or block
         * Uses std ST text "Var" as the prefix - Var = Locals, Var_Input, Var_Output, Inout, Global */
        private bool IFVars(int indent, System.Xml.Linq.XElement ifc)
        {
            const string _Caller = "";

            /* Name of the variables section - eg localVars, inputVars etc */
            string ifcName = ifc.Name.ToString();
            Lanvonor.Utility.Separators.GenericSection(_flag, Lanvonor.Utility.Separators.Type.SubSubSection, indent, 2, ifcName, true);

            /* Check what kind of variables these are in order to adorn the variables with a slightly different name */
            Variable.Class varClass = Variable.Class.Unknown;
            switch (ifcName)
            {
                case "localVars":           varClass = Variable.Class.Local;                break;
                case "inputVars":           varClass = Variable.Class.Input;                break;
                case "outputVars":          varClass = Variable.Class.Output;               break;
                case "inOutVariables":      varClass = Variable.Class.InputOutput;          break;
                case "globalVars":          varClass = Variable.Class.Global;               break;
                // An unknown section name is logged but processing does not stop. Process never
                // calls this with anything outside the five names it accepts.
                default:
                    MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
                    MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                        _Caller, "In POU {0}, Encountered unknown interface type: {1}", _pou.Name, ifcName);
                    break;
            }

            /* Build a prefix for the variables - globals have no prefix, all others are prefixed with the POU name and a dot */
            string prefix = (varClass != Variable.Class.Global) ? _pou.Name + "." : string.Empty;

            /* Process each of the Variable elements - varr = individual variable */
            IEnumerable<System.Xml.Linq.XElement> variables = from varr in ifc.Elements() select varr;
            foreach (System.Xml.Linq.XElement varr in variables)
            {
                /* pull apart the parts of the VariableElement into name, address, comment and addData */
                System.Xml.Linq.XAttribute varrName = varr.Attribute("name");
                // Only the name attribute is mandatory. A missing address or documentation becomes
                // an empty string.
                if (varrName == null)
                {
                    MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                        _Caller, "In POU {0} Interface, Encountered {1} Variable that did not have all the expected XML parts", _pou.Name, ifcName);
                    return false;
                }

                System.Xml.Linq.XAttribute varrAddress = varr.Attribute("address");
                System.Xml.Linq.XElement varrComment = varr.Element("documentation");
                System.Xml.Linq.XElement varrType = varr.Element("type");

                /* perhaps always use 1 addData in 2.0 - I Think it is redundant in 2.0 - easier to ignore it too */
                System.Xml.Linq.XElement varrAddData = varr.Element("addData");

                /* Collect up the various elements into a local variable summary - we can use to work out what to do */
                VarSummary varSummary = new VarSummary
                {
                    VariableClass = varClass,
                    Generation = Variable.Generation.Explicit,
                    Prefix = prefix,
                    Name = varrName.Value.ToString(),
                    Address = (varrAddress != null) ? varrAddress.Value.ToString() : string.Empty,
                    Documentation = (varrComment != null) ? varrComment.Value.ToString() : string.Empty,
                    File = _pou.Name,
                    Source = Variable.Source.Interface
                };

                /* Begin by reducing the data type of the variable down to a single type - considering that */
                /* the data may contain a first level type, or a Derived type, or a single array definition */
                string lanvonorType = string.Empty;
                int varNumberElements = 0;
                if (varrType != null)
                {
                    varNumberElements = varrType.Elements().Count();
                    // Only one type child is allowed, so the concatenation below yields a single
                    // element name. If the type element is missing, the name is empty.
                    if (varNumberElements > 1)
                    {
                        MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                            _Caller, "In POU {0} Interface, Encountered {1} Variable that has too many types", _pou.Name, ifcName);
                        return false;
                    }
                    foreach (System.Xml.Linq.XElement varType in varrType.Elements())
                    {
                        lanvonorType += varType.Name.ToString();
                    }
                }

                /* in Function Blocks and Parameterized Block the variable may be a member of the class */
                /* we therefore need to make sure we retain it - as opposed to producing a label for it */
                /* which later come into the instruction space */
                if (_pou.Type == Pou.PouType.FunctionBlock || _pou.Type == Pou.PouType.ParameterizedBlock)
                {
                    if (varSummary.VariableClass == Variable.Class.Local || varSummary.VariableClass == Variable.Class.Global)
                    {
                        // A variable without an addData element has nothing to check here.
                        IEnumerable<System.Xml.Linq.XElement> varrAddDatas = from ad in (varrAddData?.Elements() ?? Enumerable.Empty<System.Xml.Linq.XElement>()) select ad;
                        foreach (System.Xml.Linq.XElement addDataChild in varrAddDatas)
                        {
                            string varrAD = addDataChild.Name.ToString().ToLower();
                            if (varrAD == "variabledata")
                            {
                                /* If the name of the variable starts with a # then we have an internal variable - it does not need to be a member */
                                if (!varSummary.Name.StartsWith("#"))
                                {
                                    MsgList.WriteLine(_flag, MsgElement.Severity.Warning,
                                        _Caller, "In POU {0} Interface, {1} Variable {2} is not a member of the {3} and will be shared with all {4} instances",
                                        _pou.Name, varSummary.VariableClass == Variable.Class.Local ? "Local" : "Global", varSummary.Name, _pou.Type == Pou.PouType.FunctionBlock ? "Function Block" : "Parameterized Block", _pou.Name);
                                }

                            }
                            /* If the variableData is decared as ParamData then we have a Parameterized Block Type - we need to output the variable as a Member and not a React Label */
                            if (_pou.Type == Pou.PouType.FunctionBlock)
                            {
                                if (varrAD == "paramdata")
                                {
                                    varSummary.VariableClass = Variable.Class.Member;
                                }
                            }
                        }
                    }
                }

                /* From the variable summary, deduce the full type */
                DataType.TypeClass varrTypeClass = DataType.TypeClass.Unknown;
                string derivedTypeName = null;
                string varrTxtType = lanvonorType;
                // Any single child element other than "derived" is treated as a Standard type,
                // including "array". ArrayVar below replaces the TypeName with the full array
                // type. When there is no type element, lanvonorType is empty and the variable still
                // takes the Standard branch.
                switch (lanvonorType.ToLower())
                {
                    case "derived":
                        {
                            /* The derived type name is held in the name attribute of the derived element */
                            System.Xml.Linq.XAttribute derivedName = varrType.Element("derived").Attribute("name");
                            // If the derived element has no name attribute, TypeClass stays
                            // Unknown and derivedTypeName stays null. DerivedVar then throws when
                            // it lowercases the name.
                            if (derivedName != null)
                            {
                                string derivedValue = derivedName.Value.ToString();
                                derivedTypeName = derivedValue;
                                // A derived name that starts with '{' is handled as a CLSID. It is
                                // stored under the fixed _derivedName type name, and the raw value
                                // is kept in derivedTypeName. Any other name is a UDT named by
                                // itself.
                                if (derivedValue.StartsWith("{"))
                                {
                                    varrTxtType = _derivedName;
                                    varrTypeClass = DataType.TypeClass.CLSID;
                                }
                                else
                                {
                                    varrTxtType = derivedValue;
                                    varrTypeClass = DataType.TypeClass.UDT;
                                }
                            }
                        }
                        break;
                    default:
                        varrTypeClass = DataType.TypeClass.Standard;
                        break;
                }

                varSummary.TypeName = varrTxtType;
                varSummary.TypeClass = varrTypeClass;

                switch(lanvonorType.ToLower())
                {
                    case "array":       if (ArrayVar(indent + 4, varr, varSummary) == false)            { return false; }  break;
                    case "derived":     if (DerivedVar(indent + 4, varr, derivedTypeName, varSummary) == false)  { return false; }  break;
                    default:            if (GeneralVar(indent + 4, varSummary) == null)                 { return false; }  break;
                }
            }
            return true;
        }

        /* <summary>
         * We handle all the variables that we encounter in the various variable lists that
         * we find - we don't resolve types at this level - if we are an array, and we only
         * can record the base type at this level. We technically try and add the variable
         * and if it exists, we simply return the existing variable - we do not complain
         * since, we know this can happen becuase the source may include MAST and PACK variables
         * which are simply duplicate references declared within the interface and also declared
         * externally. We try not to be zealous about this within the interface since external
         * variables are encountered once, and once we encounter one from an interface, we'll have
         * a Lanvonor record.</summary>
         */
        private Variable GeneralVar(int indent, VarSummary varSummary)
        {
            // Lookup comes before creation, so a name declared twice yields one shared Variable.
            // Only a newly created variable goes into _data and the POU's ParameterCache. The
            // original declaration's address, type and documentation are kept.
            string indentSpace = new string(' ', indent);

            /* Build the full name from the prefix and the name */
            string name = string.Format("{0}{1}", varSummary.Prefix, varSummary.Name);

            // Allocate a new typed variable and add it to the cache - for variables we can let the class allocate their own NameCanon etc
            Variable var = _data.ByName(name);
            if (var == null)
            {
                var = new Variable(name, varSummary.Address, varSummary.TypeName, varSummary.TypeClass, varSummary.Documentation, varSummary.Source, varSummary.File, varSummary.VariableClass, varSummary.Generation);
                _data.AddVar(var);

                _pou.ParameterCache.Add(var);
            }

            /* Pick up Parameter Variables and set them to write enabled */
            if (varSummary.VariableClass == Variable.Class.Input || varSummary.VariableClass == Variable.Class.InputOutput)
            {
                var.Access.IsWrite = true;
            }
            MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}{1}", indentSpace, var.Dump());

            return var;
        }

        private bool ArrayVar(int indent, System.Xml.Linq.XElement varr, VarSummary arraySummary)
        {
            const String Caller = "";

            DataType varrType = new DataType(varr);
            if (varrType == null || !varrType.IsValid || !varrType.IsArray)
            {
                MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                    Caller, "In POU {0} Interface, Encountered N Array Variable that did not have all the expected XML parts", _pou.Name);
                return false;
            }

            ElementComents varrComments = new ElementComents(varr);
            if (varrComments == null || !varrComments.IsValid)
            {
                MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                    Caller, "In POU {0} Interface, Encountered an Array Variable and failed to build the list of element comments", _pou.Name);
                return false;
            }

            /* Update the array summary to reflect the type of the array variable */
            arraySummary.TypeName = varrType.FullType;

            /* Allocate a new typed variable and add it to the cache - if the variable already exists we can cope with this too */
            Variable varrVar = null;
            // GeneralVar returns an existing cache entry when the name is already present. In that
            // case the address checked below is the cached one, which may have come from an
            // external declaration rather than from this element.
            if ((varrVar = GeneralVar(indent, arraySummary)) == null)
            {
                MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                    Caller, "In POU {0} Interface, Couldn't get back an Array base name {1}{2} object",
                    _pou.Name, arraySummary.Prefix, arraySummary.Name);

                return false;
            }

            /* We have a name and we either have a new variable, or access to an old variable. If the variable is bond to an address,
             * then the array being declared will be offset by the size of the unit it is being declared within. For instance,
             * let's take the case of '%MW100 Y25 REAL ARRAY [0..1] OF REAL', the size of the element is a REAL, and the size of the
             * area being allocated 16bit Word, consquently we have to adjust the address of the array elements within the array.
             * if the array base is unbound, then the offsets will be zero, so we need only be concerned in cases where the array
             * is bound - either declared, or inherited from an external source
             */
            bool useAddressOffsets = varrVar.Address.IsNumeric;             // If the address is bound we need to adjust offsets
            bool isBitAddress = varrVar.Address.IsBitAddress;               // isBitAddress - means bit aligned, otherwise byte aligned
            Instructions.Utility.SizedData.DataType varrBoundType = Instructions.Utility.SizedData.TypeForName(varrVar.DataType.BaseType);
            // The element size follows the address alignment. Bit addresses step by the base
            // type's bit size, and other addresses step by its register size. This value is passed
            // into every Address.GetOffset call below.
            int varrELSizeInBits = isBitAddress ? Instructions.Utility.SizedData.BitSizeFor(varrBoundType) : Instructions.Utility.SizedData.RegSizeFor(varrBoundType);

            // memberSummary is copied from arraySummary and then reused for every element. Name,
            // Address and Documentation are overwritten on each pass. The prefix is cleared
            // because varrVar.Name already carries it. TypeClass is reset to Unknown so the
            // element type gets resolved later.
            VarSummary memberSummary = new VarSummary(arraySummary);
            memberSummary.Prefix = string.Empty;
            memberSummary.TypeName = varrType.BaseType;
            memberSummary.TypeClass = DataType.TypeClass.Unknown;                   // Let the DataTypeCache resolve this later, the PASS might be lazy

            // Any array that does not have exactly one dimension is treated as two-dimensional.
            // Dim1 is the outer loop and Dim2 the inner one.
            if (varrType.Dimensions == 1)
            {
                for (int i = 0; i < varrType.Dim1; i++)
                {
                    memberSummary.Name = varrVar.Name.GetOffset(i);
                    memberSummary.Address = useAddressOffsets ? varrVar.Address.GetOffset(i, varrELSizeInBits) : string.Empty;
                    memberSummary.Documentation = varrComments.Comment(i);
                    if (GeneralVar(indent, memberSummary) == null) { return false; }
                }
            }
            else
            {
                for (int i = 0; i < varrType.Dim1; i++)
                {
                    for (int j = 0; j < varrType.Dim2; j++)
                    {
                        memberSummary.Name = varrVar.Name.GetOffset(i, j);
                        // The flat offset is j + i * Dim2, row by row. With Dim1 = 2 and Dim2
                        // = 3, element (1,2) maps to offset 2 + 1 * 3 = 5, and element (0,2) to
                        // offset 2. Each offset is then scaled by varrELSizeInBits.
                        memberSummary.Address = useAddressOffsets ? varrVar.Address.GetOffset(j + (i * varrType.Dim2), varrELSizeInBits) : string.Empty;
                        memberSummary.Documentation = varrComments.Comment(i, j);
                        if (GeneralVar(indent, memberSummary) == null) { return false; }
                    }
                }
            }
            return true;
        }

        private bool DerivedVar(int indent, System.Xml.Linq.XElement varr, string derivedTypeName, VarSummary varSummary)
        {
            const String Caller = "";
            bool isTimer = false;

            /* Check to see if we have a timer - special case, if we do, widen out the variable and set the sized variables but don't adjust the derivedTypeNames */
            switch (derivedTypeName.ToLower())
            {
                // TON, TOF and TP are matched case-insensitively and marked Standard. That stops
                // the UDT expansion below from running, and the timer path returns before the
                // DerivedVars bookkeeping.
                case "ton": case "tof": case "tp": isTimer = true; varSummary.TypeClass = DataType.TypeClass.Standard; break;
            }

            /* Allocate a new typed variable and add it to the cache - if the variable already exists we can cope with this too */
            Variable varrVar = null;
            if ((varrVar = GeneralVar(indent, varSummary)) == null)
            {
                return false;
            }

            if (isTimer)
            {
                /* Get a collection of any timer derived values */
                Dictionary<string, Tuple<Instructions.Utility.SizedData.DataType, string>> timerVars = Instructions.Timer.DerivedVars;
                VarSummary timerVar = new VarSummary(varSummary);

                // One field "Name.Key" is added per entry in Instructions.Timer.DerivedVars, typed
                // and documented from the entry. The prefix comes from varSummary, so fields end
                // up as "Pou.Timer.Key".
                foreach (KeyValuePair<string, Tuple<Instructions.Utility.SizedData.DataType, string>> timerField in timerVars)
                {
                    timerVar.Name = String.Format("{0}.{1}", varSummary.Name, timerField.Key.ToString());
                    timerVar.TypeName = timerField.Value.Item1.ToString();
                    timerVar.Documentation = timerField.Value.Item2.ToString();
                    if ((varrVar = GeneralVar(indent, timerVar)) == null) { return false; }
                }
                return true;
            }

            /* Expand derived User Data Types out into their components */
            if (varSummary.TypeClass == DataType.TypeClass.UDT)
            {
                // The regex matches every cached name that begins with the UDT's type name
                // followed by a dot, i.e. the variables already registered for that block type.
                // The type name goes in unescaped, so regex metacharacters in it take effect.
                string derivedInstance = string.Format("^{0}\\..*$", varSummary.TypeName);

                /* Derived Variables are already created, so we should be able to fetch a list of all those variables */
                List<Variable> derived;
                // If no such variables are cached yet, execution falls through to the DerivedVars
                // and addData handling that follows, in the same way as for CLSID types.
                if ( (derived = _data.ByNameRegex(derivedInstance)).Count > 0 )
                {
                    /* Expand name match */
                    string varNamePrefix = string.Format("{0}.", varrVar.Name.Value);
                    bool foundY0 = false;

                    /* Check the outputs of the Derived Type as they need to be added to our new UDT Variable */
                    foreach (Variable derivedVar in derived)
                    {
                        // Only the input, in-out, output and member fields of the block type are
                        // copied onto the instance. Its locals are left out.
                        if (derivedVar.ClassType == Variable.Class.Input || derivedVar.ClassType == Variable.Class.InputOutput || derivedVar.ClassType == Variable.Class.Output || derivedVar.ClassType == Variable.Class.Member)
                        {
                            Match fieldMatch = FieldSelect.Match(derivedVar.Name.Value);
                            if (fieldMatch.Success)
                            {
                                string fieldName = fieldMatch.Groups["fieldName"].Value;

                                VarSummary newVar = new VarSummary();
                                newVar.Address = string.Empty;
                                newVar.Documentation = derivedVar.Comment;
                                newVar.File = varSummary.File;
                                newVar.Generation = varSummary.Generation;
                                newVar.Name = fieldName;
                                newVar.Prefix = varNamePrefix;
                                newVar.Source = varSummary.Source;
                                newVar.TypeName = derivedVar.DataType.FullType;
                                newVar.TypeClass = DataType.TypeClass.Standard;
                                newVar.VariableClass = derivedVar.ClassType;
                                if (GeneralVar(indent, newVar) == null)
                                {
                                    return false;
                                }

                                // Fields are compared to "y0" without regard to case. If none
                                // matches, a BOOL output Y0 is added below, so every expanded
                                // instance has one.
                                if (string.Compare(fieldName, "y0", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    foundY0 = true;
                                }
                            }
                        }
                    }

                    if (!foundY0)
                    {
                        VarSummary newVar = new VarSummary();
                        newVar.Address = string.Empty;
                        newVar.Documentation = string.Empty;
                        newVar.File = varSummary.File;
                        newVar.Generation = varSummary.Generation;
                        newVar.Name = "Y0";
                        newVar.Prefix = varNamePrefix;
                        newVar.Source = varSummary.Source;
                        newVar.TypeName = "BOOL";
                        newVar.TypeClass = DataType.TypeClass.Standard;
                        newVar.VariableClass = Variable.Class.Output;

                        if (GeneralVar(indent, newVar) == null)
                        {
                            return false;
                        }
                    }

                    /* Job done */
                    return true;
                }
            }

            /* keep track of derived types */
            string varrName = varrVar.Name.Value;
            // The first type recorded for a name wins. A later conflicting type is logged as an
            // error but replaces nothing and does not fail the call.
            if (!_pou.DerivedVars.ContainsKey(varrName))
            {
                _pou.DerivedVars.Add(varrName, derivedTypeName);
            }
            else
            {
                string extantTypeName = _pou.DerivedVars[varrName];
                if (!string.Equals(extantTypeName, derivedTypeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                        Caller, "In POU {0} Interface, Derived Variable {1} was repeated but with a different type: {2} vs {3}",
                        _pou.Name, varrName, extantTypeName, derivedTypeName);
                }
            }

            /* Ensure that we handle the Address and Descriptions */
            IEnumerable<System.Xml.Linq.XElement> varrAddDatas = from ad in (varr.Element("addData")?.Elements() ?? Enumerable.Empty<System.Xml.Linq.XElement>()) select ad;
            foreach (System.Xml.Linq.XElement varrAddData in varrAddDatas)
            {
                switch (varrAddData.Name.ToString().ToLower())
                {
                    case "descriptionmap":
                        {
                            VarSummary summary = new VarSummary(varSummary);

                            IEnumerable<System.Xml.Linq.XElement> varrDescriptions = from desc in varrAddData.Elements() select desc;
                            foreach (System.Xml.Linq.XElement varrDescription in varrDescriptions)
                            {
                                summary.Documentation = varrDescription.Value.ToString();
                                // A descriptionmap entry creates or reuses "Name.element" with the
                                // given text. Because GeneralVar keeps existing entries, the
                                // documentation only takes effect on a new variable.
                                summary.Name = string.Format("{0}.{1}", varSummary.Name, varrDescription.Attribute("element").Value.ToString());
                                if (GeneralVar(indent, summary) == null)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case "addressmap":
                        {
                            IEnumerable<System.Xml.Linq.XElement> varrAddresses = from adrs in varrAddData.Elements() select adrs;
                            foreach (System.Xml.Linq.XElement varrAddress in varrAddresses)
                            {
                                /*
                                 * Update the address and check the return code - if it succeeds we can carry on, otherwise
                                 * we'll allow the exision add it to the error list and then carry on.
                                 */
                                string thisOne = varrAddress.Attribute("value").Value.ToString();
                                string thisLabel = string.Format("{0}{1}.{2}", varSummary.Prefix, varSummary.Name, varrAddress.Attribute("element").Value.ToString());

                                Variable thisVar = _data.ByName(thisLabel);
                                if (thisVar != null)
                                {
                                    if (!_data.UpdateAddress(thisVar.Name.Value, thisOne))
                                    {
                                        MsgList.WriteLine(_flag, MsgElement.Severity.Error,
                                            Caller, "In Pou {0} Interface, Address change of {1} to {2} was rejected", _pou.Name, thisVar.Name.Value, thisOne);
                                    }
                                }
                            }
                       }
                        break;
                }
            }

            /* Indicate success */
            return true;
        }
    }
}
