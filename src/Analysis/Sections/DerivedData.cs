/*
 * Reads the document's dataTypes/dataType XML into the derived-type cache in Data, prints each
 * cached type with its elements, then turns each derived-type variable of the POU into child
 * variables in Data. Expansion is recursive. It follows derived types, library blocks and function
 * blocks, and each array element gets its own child. Expansion messages are collected in the
 * parent variable's MsgList and shown through DisplayParentMsg. The Processed and Displayed flags
 * on types, and ProcessedDerived and DerivedDisplayed on parents, let work already done through
 * the same Data be labelled "previously processed" instead of being repeated. Process must be
 * called to do any of this, because the other methods are only reached through it.
 */
namespace Lanvonor.Analysis.Sections
{
  using System;
  using System.Linq;
  using System.Xml.Linq;
  using System.Text.RegularExpressions;

  using POU;
  using Utility;
  using DataCache;
  using DataCache.Sections;
  using Variables;
  using Instructions.Utility;
  using Lanvonor.Utility.Messages;

  class DerivedData
  {
    /// <summary>
    /// Kinds of source a type name can resolve to; Unknown stops expansion without an error.
    /// </summary>
    enum DerivedSrc
    {
      Derived,
      Library,
      FunctionBlock,
      Unknown,
    }

    /// <summary>
    /// Base column count that all output prefixes in Process are built from.
    /// </summary>
    int _indent;
    XDocument _xdoc;
    /// <summary>
    /// Shared type cache and variable store; every stage reads it and the expansion stage writes
    /// child variables into it.
    /// </summary>
    Data _data;
    Pou _pou;
    DerivedFlags _flags;

    public DerivedData(int indent, XDocument xDoc, Data data, Pou pou, DerivedFlags flags)
    {
      _indent = indent;
      _xdoc = xDoc;
      _data = data;
      _pou = pou;
      _flags = flags;
    }

    /// <summary>
    /// Returns false only when a variable in the type XML is invalid or when expanding a parent
    /// fails; duplicate elements and unresolved type names are reported but do not stop the pass.
    /// </summary>
    public bool Process()
    {
      var NullIndent = string.Empty;

      // With _indent 4, expPfx is 6 spaces, dataPfx 8 spaces and dataTypePfx 12 spaces.
      int iDataPrefix = _indent + 8;
      int iExpPrefix = _indent + 2;
      var expPfx = new string(' ', iExpPrefix);
      var dataPfx = new string(' ', _indent + 4);
      var dataTypePfx = new string(' ', iDataPrefix);

      // ---- DERIVED TYPE XML TO CACHE

      var sTitle = "Derived Type To Variable Mappings";
      Lanvonor.Utility.Separators.GenericSection(_flags.MsgFlag, Lanvonor.Utility.Separators.Type.SubSection, _indent, 2, sTitle);

      // Scans every dataTypes element anywhere in the document, but only the direct dataType
      // children of each.
      var sDataTypes = _xdoc.Descendants("dataTypes").Select(dtsl => dtsl);
      foreach (var sDataType in sDataTypes)
      {
        var dataType = sDataType.Elements("dataType").Select(dt => dt);
        foreach (XElement adt in dataType)
        {
          var sUDTName = adt.Attribute("name").Value.ToString();

          // A name already in the cache is reused as it is and its XML is not read again, so the
          // first definition seen wins.
          DerivedType derivedType = null;

          // Read the derivedType xml
          if (_data.DerivedTypeCache.Types.ContainsKey(sUDTName))
          {
            derivedType = _data.DerivedTypeCache.Types[sUDTName];
          }
          else
          {
            derivedType = new DerivedType(sUDTName);
            // The type is cached before its elements are read, so it is already present if reading
            // stops part way through.
            _data.DerivedTypeCache.Types.Add(sUDTName, derivedType);

            var variables = adt.Descendants("variable").Select(varr => varr);
            foreach (var variable in variables)
            {
              // Each variable descendant becomes one element, named by the DataType parsed from
              // it.
              var udtVar = new DataType(variable);

              if (!udtVar.IsValid)
              {
                MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, NullIndent, "In POU {0} Derived Data Types, Trying to process {1} but had a problem with {2}", _pou.Name, sUDTName, udtVar.Name);
                // Stops the whole pass, so later dataType elements are not read.
                return false;
              }

              var ec = new ElementComents(variable);
              var udtElementInfo = new UDTElementInfo(variable);

              // Element info is passed only when the XML has it; a null info later sorts at byte
              // offset 0. A duplicate name is logged and the loop moves on.
              if (!derivedType.AddElement(udtVar.Name, udtVar, ec, udtElementInfo.HasElement ? udtElementInfo : null))
              {
                MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, NullIndent, "In POU {0} Derived Data Types, Trying to process {1} but had a problem with {2} being duplicated", _pou.Name, sUDTName, udtVar.Name);
              }
            }
          }
        }
      }

      // ---- DISPLAY DERIVED TYPES

      Lanvonor.Utility.Separators.GenericSection(_flags.MsgFlag, Lanvonor.Utility.Separators.Type.SubSubSection, _indent + 2, 2, "Derived Types");

      // Puts a blank line between type entries but not before the first one.
      var blankLine = false;
      foreach (var dt in _data.DerivedTypeCache.Types)
      {
        // A type is skipped only when it has been both used by a POU variable (Processed, set in
        // the variable stage) and fully printed (Displayed).
        var alreadyProcessed = dt.Value.Processed && dt.Value.Displayed;

        if (blankLine)
        {
          MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal);
        }

        // A null or zero Size omits the byte count; a Size of 12 gives ", 12 Bytes".
        var lenStr = (dt.Value.Size != null && dt.Value.Size > 0)
                   ? string.Format(", {0} Bytes", dt.Value.Size)
                   : string.Empty;

        var text = string.Format("{0}{1}{2}{3}",
                                 dataPfx,
                                 dt.Value.Name,
                                 lenStr,
                                 alreadyProcessed ? " (previously processed)" : "");

        MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal, text);

        if (alreadyProcessed)
        {
          blankLine = true;
          continue;
        }

        // Elements are ordered by byte offset, with elements lacking info treated as offset 0, and
        // ties broken by element name.
        var sortedDict = from itm in dt.Value.Elements
                         orderby ((itm.Value.UDTElementInfo != null) ? itm.Value.UDTElementInfo.ByteOffset : 0)
                         ascending, itm.Key
                         select itm;

        var retval = true;
        foreach (var vt in sortedDict)
        {
          var text2 = string.Format("{0}{1} {2}",
                                    dataTypePfx,
                                    vt.Value.DataType.Dump(),
                                    (vt.Value.UDTElementInfo != null) ? vt.Value.UDTElementInfo.ToString() : "");

          // Displayed becomes true only if every element line was written successfully.
          retval &= MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal, text2);
        }

        if (retval == true)
        {
          dt.Value.Displayed = true;
        }

        blankLine = true;
      }

      // ---- GENERATE PARENT VARIABLES AND CHILD (MEMBER/ARRAY) VARIABLES

      Lanvonor.Utility.Separators.GenericSection(_flags.MsgFlag, Lanvonor.Utility.Separators.Type.SubSubSection, _indent + 2, 2, "Derived Variables");

      blankLine = false;
      var hasDerivedType = false;
      // Each entry pairs a variable name (Key) with its type name (Value).
      foreach (var derivedVar in _pou.DerivedVars)
      {
        if (_data.DerivedTypeCache.Types.ContainsKey(derivedVar.Value))
        {
          var DT = _data.DerivedTypeCache.Types[derivedVar.Value];
          // Marking the type here is what lets the display stage of a later pass over the same
          // cache show it as previously processed.
          DT.Processed = true;
          hasDerivedType = true;

          var derivedParent = _data.ByName(derivedVar.Key);
          // A parent that ByName does not find is listed as failed and is not expanded.
          if (derivedParent != null && !derivedParent.DataType.ProcessedDerived)
          {
            // A fresh message list is created only for a parent that is not yet expanded.
            derivedParent.DerivedMsgs = new MsgList();
          }

          var derivedSize = string.Empty;
          if (derivedParent != null)
          {
            // A type with no known size gives UDTSize 0, which leaves the byte count out of the
            // line.
            derivedParent.DataType.UDTSize = DT.Size == null ? 0 : (int)DT.Size;
            var size = derivedParent.DataType.UDTSize > 0
                     ? string.Format(" {0,3} Bytes", derivedParent.DataType.UDTSize)
                     : string.Empty;
            derivedSize = string.Format("{0}{1}", derivedParent.DataType.TClass.ToString(), size);
          }
          else
          {
            derivedSize = "(Failed to get type class)";
          }
          // Pads the variable name to 32 columns and the type name to 10 columns. A newline is
          // added before every entry except the first.
          MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal,
                               null,
                               "{0}{1}{2,-32} {3,-10} {4}{5}",
                               blankLine ? System.Environment.NewLine : string.Empty,
                               dataPfx,
                               derivedVar.Key,
                               derivedVar.Value,
                               derivedSize,
                               (derivedParent != null && derivedParent.DataType.ProcessedDerived && derivedParent.DerivedDisplayed) ? " (previously processed)" : "");

          if (derivedParent != null && !derivedParent.DataType.ProcessedDerived)
          {
            // Set before expanding, so each parent is expanded at most once even if it is listed
            // again.
            derivedParent.DataType.ProcessedDerived = true;

            var messages = derivedParent.DerivedMsgs ?? new MsgList();
            if (!ExpandData(iExpPrefix, derivedVar.Key, derivedVar.Value, messages))
            {
              messages.Add(MsgElement.Severity.Error, NullIndent, "In POU {0} Derived Data Types, Trying to expand {1} but had a problem with {2}", _pou.Name, derivedVar.Key, derivedVar.Value);
              // On failure the collected messages are shown at the shallower expPfx, and the pass
              // stops.
              DisplayParentMsg(derivedParent, expPfx);
              return false;
            }
          }

          // For a parent whose messages were already shown and released, DerivedMsgs is null, so
          // nothing is printed here.
          DisplayParentMsg(derivedParent, dataTypePfx);

          blankLine = true;
          continue;
        }

        // Names found in the POU cache or the block library are accepted here without expansion;
        // only names found nowhere are reported.
        if (!_data.PouCache.Contains(derivedVar.Value) &&
            !_data.BlockLibrary.Contains(derivedVar.Value))
        {
          MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, null,
                            "In POU {0} Derived Data Types, Trying to expand {1} but could not find {2} in POU, Type or Library cache",
                            _pou.Name, derivedVar.Key, derivedVar.Value);
        }
      }

      if (!hasDerivedType)
      {
        MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal, null, "{0}(No derived type variables were referenced in this POU)", dataPfx);
      }

      return true;
    }

    /// <summary>If parent has pending derived messages, display them
    /// with the given prefix for each line and release them once shown.</summary>
    void DisplayParentMsg(Variable parent, string prefix)
    {
      if (parent == null || parent.DerivedMsgs == null)
      {
        return;
      }

      // If Display does not succeed, the messages are kept so that a later call can show them.
      parent.DerivedDisplayed = parent.DerivedMsgs.Display(prefix, _flags.MsgFlag);
      if (parent.DerivedDisplayed)
      {
        parent.DerivedMsgs.Clear();
        parent.DerivedMsgs = null;
      }
    }

    /// <summary>
    /// The lookups run in a fixed order, so a name that is in both the derived cache and the POU
    /// cache counts as Derived.
    /// </summary>
    DerivedSrc DataTypeSrc(string parentTypeName)
    {
      if (_data.DerivedTypeCache.Types.ContainsKey(parentTypeName))
      {
        return DerivedSrc.Derived;
      }

      if (_data.PouCache.Get(parentTypeName) != null)
      {
        return DerivedSrc.FunctionBlock;
      }

      if (_data.BlockLibrary.Get(parentTypeName) != null)
      {
        return DerivedSrc.Library;
      }

      return DerivedSrc.Unknown;
    }

    /// <summary>
    /// Sends each type to its expander. An Unknown type (a plain type) returns true, which is how
    /// the recursion ends.
    /// </summary>
    bool ExpandData(int indent, string parentName, string parentTypeName, MsgList messages)
    {
      var dts = DataTypeSrc(parentTypeName);
      switch (dts)
      {
      case DerivedSrc.Derived:
        return ExpandData_Derived(indent, parentName, parentTypeName, messages);

      case DerivedSrc.Library:
        return ExpandData_Library(indent, parentName, parentTypeName, messages);

      case DerivedSrc.FunctionBlock:
        return ExpandData_FunctionBlock(indent, parentName, parentTypeName, messages);

      default:
        return true;
      }
    }

    /// <summary>
    /// Finds variables named "&lt;type&gt;.&lt;anything&gt;" and copies each Input, Output,
    /// InputOutput or Member one under the parent as parentName.fieldName, with the same data type
    /// and class. Returns false only if creating a child fails; no matches returns true.
    /// </summary>
    bool ExpandData_FunctionBlock(int indent, string parentName, string parentTypeName, MsgList messages)
    {
      // Look for any variables which have the same block part as this variable in order to find
      // the members of the parent variable

      string pattern = string.Format(@"^{0}\..*$", parentTypeName);
      var sameBlockVars = _data.ByNameRegex(pattern);

      if (sameBlockVars.Count > 0)
      {
        foreach (var childVar in sameBlockVars)
        {
          if (childVar.ClassType == Variable.Class.Input ||
              childVar.ClassType == Variable.Class.Output ||
              childVar.ClassType == Variable.Class.InputOutput ||
              childVar.ClassType == Variable.Class.Member)
          {
            // The actual field name, excluding the common block part is stored within the variable name in a special form

            var fieldMatch = Lanvonor.Utility.Regexes.FieldSelect.Match(childVar.Name.Value);
            // Names that FieldSelect does not match are skipped without a message.
            if (fieldMatch.Success)
            {
              var fieldName = fieldMatch.Groups["fieldName"].Value;

              var varName = string.Format("{0}.{1}", parentName, fieldName);
              messages.Add(MsgElement.Severity.Normal, null,
                           "{0}{1,-30} {2,-16} {3}",
                           string.Empty, varName, childVar.DataType.FullType, childVar.ClassType);
              if (UpdateChild(varName, null, childVar.DataType, null, childVar.ClassType, messages) == null)
              {
                return false;
              }
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Each library parameter becomes parentName.paramKey. Parameters whose type resolves to a
    /// derived type or a block are expanded first, and then the parameter itself is added with the
    /// parameter's VClass.
    /// </summary>
    bool ExpandData_Library(int indent, string parentName, string parentTypeName, MsgList messages)
    {
      BlockDef def = null;
      if ((def = _data.BlockLibrary.Get(parentTypeName)) == null)
      {
        return true;
      }

      foreach (var param in def.Dict)
      {
        var varName = string.Format("{0}.{1}", parentName, param.Key);

        var paramType = param.Value.Type.ToString();
        var paramClass = param.Value.Class;
        var paramVClass = param.Value.VClass;

        var dataType = DataTypeSrc(paramType); // sames as param.Value.DataType
        var dataTypeSrc = "";

        switch (dataType)
        {
        case DerivedSrc.Derived:
          dataTypeSrc = " Derived";
          break;

        case DerivedSrc.Library:
          dataTypeSrc = " Library Block";
          break;

        case DerivedSrc.FunctionBlock:
          dataTypeSrc = " Function Block";
          break;

        default:
          dataTypeSrc = "";
          break;
        }

        var byClassStr = "";
        // The variable class is shown only for types that resolve nowhere; resolved types show
        // their source label instead.
        if (dataType == DerivedSrc.Unknown)
        {
          byClassStr = string.Format(" {0}", paramVClass.ToString());
        }

        messages.Add(MsgElement.Severity.Normal, null, "{0}{1,-30} {2,-16} {3}{4}",
                     string.Empty, varName, paramType, byClassStr, dataTypeSrc);

        switch (dataType)
        {
        case DerivedSrc.Derived:
        case DerivedSrc.FunctionBlock:
        case DerivedSrc.Library:
          // Recursing before ExpandChild creates nested children first; for example,
          // "Tank1.Cfg.Level" is handled before "Tank1.Cfg".
          if (!ExpandData(indent, varName, paramType, messages))
          {
            return false;
          }

          break;

        }

        // The child type is rebuilt from the parameter type name with an Unknown type class.
        var childType = new DataType(paramType, DataType.TypeClass.Unknown);
        if (!ExpandChild(parentName, varName, childType, null, messages, paramVClass))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Walks elements in the order Elements enumerates them, not in the byte-offset order used for
    /// display. Each element becomes parentName.elementName.
    /// </summary>
    bool ExpandData_Derived(int indent, string parentName, string parentTypeName, MsgList messages)
    {
      if (!_data.DerivedTypeCache.Types.ContainsKey(parentTypeName))
      {
        return true;
      }

      DerivedType derivedType = _data.DerivedTypeCache.Types[parentTypeName];

      foreach (var element in derivedType.Elements)
      {
        var varName = string.Format("{0}.{1}", parentName, element.Value.DataType.Name);

        var childType = element.Value.DataType;

        var primitveStr = string.Empty;

        // For a UDT member the label is either the block kind or "UDT n Bytes", where n is the
        // base size times BaseCount; a size of 4 with BaseCount 10 gives "40 Bytes".
        if (childType.TClass == DataType.TypeClass.UDT)
        {
          var dataType = DataTypeSrc(childType.BaseType);
          if ((dataType == DerivedSrc.FunctionBlock) ||
              (dataType == DerivedSrc.Library))
          {
            primitveStr = dataType == DerivedSrc.FunctionBlock ? "Function Block" : "Library Block";
          }
          else
          {
            var baseSize = string.Empty;
            if (_data.DerivedTypeCache.Types.ContainsKey(childType.BaseType))
            {
              var baseChild = _data.DerivedTypeCache.Types[childType.BaseType];
              baseSize = string.Format("{0} Bytes", baseChild.Size * childType.BaseCount);
            }

            primitveStr = string.Format("{0} {1}", childType.TClass.ToString(), baseSize);
          }
        }

        messages.Add(MsgElement.Severity.Normal, null,
                     "{0}{1,-30} {2,-16} {3}",
                     string.Empty, varName, childType.FullType, primitveStr);

        if (childType.IsDerived)
        {
          // Derived members recurse using FullType, so their own members are created before the
          // member itself.
          if (!ExpandData(indent, varName, childType.FullType, messages))
          {
            return false;
          }
        }

        // The element comments are passed on so that each array index can get its own comment.
        if (!ExpandChild(parentName, varName, childType, element.Value.ElementComments, messages))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>Add child variables for parent.child, including for array variables.</summary>
    /// <param name="parentName">The name of the parent variable</param>
    /// <param name="childName">The name of the child member for the parent</param>
    /// <param name="childType">Data type of the member</param>
    /// <param name="childComments">Any included element comments</param>
    /// <param name="messages">Warnings and problems found during processing</param>
    bool ExpandChild(string parentName, string childName, DataType childType, ElementComents childComments, MsgList messages, Variable.Class childClass = Variable.Class.Unknown)
    {
      // An explicit childClass wins. Otherwise the child takes the parent's class, or Unknown if
      // the parent is not in Data.
      var sParent = _data.ByName(parentName);

      var pc = sParent != null ? sParent.ClassType : Variable.Class.Unknown;

      var variableClass = childClass == Variable.Class.Unknown ? pc : childClass;
      var sChild = UpdateChild(childName, null, childType, null, variableClass, messages);
      if (sChild == null)
      {
        return false;
      }

      // A non-array member needs only the single child created above.
      if (!childType.IsArray)
      {
        return true;
      }

      // A copy with the array part removed serves as the type of every element child.
      var indexType = new DataType(childType);
      indexType.ClearArray();

      // Element addresses are computed only when the child has a numeric address. The step size is
      // the base type's bit size for bit addresses and its register size otherwise.
      bool hasRegisters = sChild.Address.IsNumeric;
      bool isBitAddress = sChild.Address.IsBitAddress;
      var baseDataType = SizedData.TypeForName(childType.BaseType);
      int size = isBitAddress ? SizedData.BitSizeFor(baseDataType) : SizedData.RegSizeFor(baseDataType);

      if (childType.Dimensions == 1)
      {
        // One child per index; comments are looked up as (i, 0).
        for (var i = 0; i < childType.Dim1; ++i)
        {
          var arrayName = sChild.Name.GetOffset(i, null);
          var arrayAddr = hasRegisters ? sChild.Address.GetOffset(i, size) : null;
          var arrayComment = childComments != null ? childComments.Comment(i, 0) : null;

          var ach = UpdateChild(arrayName, arrayAddr, indexType, arrayComment, variableClass, messages);
          if (ach == null)
          {
            return false;
          }
        }
      }
      else
      {
        // Outer index i and inner index j give Dim1 × Dim2 children; for example, 2 × 3 gives 6
        // children.
        for (var i = 0; i < childType.Dim1; ++i)
        {
          for (var j = 0; j < childType.Dim2; ++j)
          {
            var arrayName = sChild.Name.GetOffset(i, j);
            // Row-major offset uses Dim2 as the row stride, for example i = 1, j = 2 with Dim2
            // = 3 gives offset 5 elements.
            var arrayAddr = hasRegisters ? sChild.Address.GetOffset(j + i * childType.Dim2, size) : null;
            var arrayComment = childComments != null ? childComments.Comment(i, j) : null;

            var ach = UpdateChild(arrayName, arrayAddr, indexType, arrayComment, variableClass, messages);
            if (ach == null)
            {
              return false;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Supplies the description for newly generated children; it is currently the empty string.
    /// </summary>
    string AutoDescription()
    {
      return string.Empty;
    }

    /// <summary>Checks var database to update child variable, or if it doesn't exist, creates it.</summary>
    Variable UpdateChild(string name, string address, DataType type, string comment, Variable.Class parentClass, MsgList messages)
    {
      var NullIndent = string.Empty;

      // An existing variable gets the new type, and its address changes only when one is given.
      // Its class is overwritten, and the comment is appended after a space; for example, "Pump
      // speed" plus "rpm" becomes "Pump speed rpm".
      var childVar = _data.ByName(name);
      if (childVar != null)
      {
        childVar.SetDataType(type);

        if (address != null)
        {
          if (!_data.UpdateAddress(name, address))
          {
            messages.Add(MsgElement.Severity.Error, NullIndent, "In POU {0} Derived Data Types, Couldn't update address of derived child {1} to {2}", _pou.Name, name, address);
            // A null return is passed up by every caller as false, which ends the expansion.
            return null;
          }
        }

        childVar.SetClassType(parentClass);

        if (comment != null)
        {
          var hasComment = childVar.Comment.Trim().Length > 0;
          childVar.Comment = string.Format("{0}{1}{2}", childVar.Comment.Trim(), hasComment ? " " : "", comment).TrimEnd();
        }
      }
      else
      {
        childVar = new Variable(name, address, type.FullType, DataType.TypeClass.Unknown, AutoDescription(), Variable.Source.Derived, _pou.File, parentClass, Variable.Generation.AutoGenerated);
        if (!_data.AddVar(childVar))
        {
          messages.Add(MsgElement.Severity.Error, NullIndent, "In POU {0} Derived Data Types, Can't add derived child {1} to variables", _pou.Name, name);
          return null;
        }
      }

      // Member-class children are marked for block access, whether they are new or already
      // existed.
      if (parentClass == Variable.Class.Member)
      {
        childVar.Access.IsBlock = true;
      }

      return childVar;
    }

  };
}
