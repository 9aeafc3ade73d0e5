/*
 * Loads preload variable definitions from XML files into a Data cache. Process frames the run with
 * a group heading and footing, and loads each file with DTDs ignored and no resolver.
 * ProcessVarXDoc walks the Variables root, and ProcessVarDef turns each definition into a
 * Variable, adds it to the cache, logs it and recurses into nested Variable elements. Any failure
 * stops the run, and Process returns false.
 */
namespace Lanvonor
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;


internal class ExternalPreload : ExternalFiles
{
    public override bool Process(Data data, List<string> files, MsgFlag flag)
    {
        string errTag = "";
        if (data == null || files == null)
        {
            return false;
        }

        // The heading directory comes from the first file only, so all files are reported under
        // that one folder.
        if (!GroupHeading(files.Count, "Preload Variables", Path.GetDirectoryName(Path.GetFullPath(files[0])), flag))
        {
            return false;
        }

        foreach (var fileName in files)
        {
            XDocument xDoc;
            using (var reader = XmlReader.Create(fileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                xDoc = XDocument.Load(reader);
            }
            // The first file that fails stops the loop; files after it are never read and the
            // footing is not written.
            if (!ProcessVarXDoc(0, data, xDoc, fileName, flag))
            {
                FailedToProcess(errTag, "Failed to process a Preload Variable file", flag);
                return false;
            }
        }
        GroupFooting(files.Count, "Preload Variable", flag);
        return true;
    }


    private bool ProcessVarXDoc(int indent, Data data, XDocument xDoc, string docName, MsgFlag flag)
    {
        int secDent = 2;
        var subDent = new string(' ', secDent + 2);
        SectionHeading("Processing", docName, flag, secDent);

        // Elements on a document yields only the root, so this matches only when the root element
        // is named Variables.
        var varsList = from aVariables in xDoc.Elements("Variables") select aVariables;

        bool allPassed = true;
        foreach (var vars in varsList)
        {
            // Every child of Variables is treated as a definition, whatever its element name.
            var varDefList =
                from aVar in vars.Elements()
                select aVar;
            foreach (var varDef in varDefList)
            {
                // The &= operator still evaluates the call after a failure, so every definition is
                // processed and logged; the result is false if any one failed.
                allPassed &= ProcessVarDef(data, varDef, docName, flag, subDent);
            }
        }
        return allPassed;
    }

    /// <summary>
    /// Returns a positive dimension or null: "8" gives 8, while null, empty, "0", "-3" or "abc" all
    /// give null.
    /// </summary>
    private int? GetArraySize(string arraySizeStr)
    {
        int? arraySize = null;
        bool tryParse = false;
        if (arraySizeStr != null && arraySizeStr.Length > 0)
        {
            int val;
            tryParse = int.TryParse(arraySizeStr, out val);
            if (tryParse && val > 0)
            {
                arraySize = val;
            }
        }
        return arraySize;
    }
    

    private bool ProcessVarDef(Data data, XElement varDef, string fileName, MsgFlag flag, string sdent)
    {
        string errTag = "";
        string varName = varDef.Element("Name").Value;
        string varDataType = varDef.Element("DataType").Value;
        string varAddress = varDef.Element("IOAddress").Value;
        string varDesc = varDef.Element("Description").Value;
        int? varArraySize1 = GetArraySize(varDef.Element("ArrayDimension1").Value);
        int? varArraySize2 = GetArraySize(varDef.Element("ArrayDimension2").Value);            
        string varPublish = varDef.Element("Publish").Value;

        // Make sure there's nothing dumb in the address
        varAddress = Regex.Replace(varAddress, @"<Symbolic>", "", RegexOptions.IgnoreCase);

        var type = new DataType(varDataType, varArraySize1, varArraySize2);
        if (!type.IsValid)
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag,
                "In Preload Variables from {0},  Encountered a Variable {1} that did not have all the expected datatype parts", fileName, varName);
            return false;
        }

        var varClass = Variable.Class.Unknown;
            // A dotted name makes the variable Local, e.g. "Blk.Count"; "Count" alone is Global.
            if (varName.Contains('.'))
        {
            varClass = Variable.Class.Local;
        }
        else
        {
            varClass = Variable.Class.Global;
        }

        var var = new Variable(varName,
            varAddress,
            type.FullType,
            DataType.TypeClass.Standard,
            varDesc,
            Variable.Source.Preload,
            fileName,
            varClass,
            Variable.Generation.Explicit);

        // When the cache rejects the variable, nothing is logged for it and its nested definitions
        // are skipped.
        if (!data.AddVar(var))
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag,
                "In Preload Variables from {0}, Failed to add {1} to list of variables", fileName, varName);
            return false;
        }

        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1}", sdent, var.Dump());
        var subVarDefList =
                from subVar in varDef.Elements("Variable")
                select subVar;
        // Nested definitions use the same indent and file; the first failing one stops the rest,
        // though the parent stays in the cache.
        foreach (var subVarDef in subVarDefList)
        {
            if (!ProcessVarDef(data, subVarDef, fileName, flag, sdent))
            {
                return false;
            }
        }
        return true;
    }
   
}
}
