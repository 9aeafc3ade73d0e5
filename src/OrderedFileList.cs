/*
 * Orders POU XML files so that each file comes after the files defining the POUs it refers to. A
 * List overload announces the run, gathers files through ExternalFiles.List and hands them to
 * ProcessFiles, which calls processFile on each to read the POU name and the names it references.
 * Names, paths and dependencies collect in the instance fields, are topologically sorted with
 * TSort, and the sorted names are mapped back to paths and printed. The fields are never cleared,
 * so names from an earlier call on the same instance count as duplicates in a later one.
 */
namespace Lanvonor
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using Lanvonor.Extensions;
using Lanvonor.Utility.Messages;



internal class OrderedFileList
{
    private Dictionary<string, string> _pouToFilePath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, List<string>> _pouDependencies = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Type names that are never recorded as dependencies, compared ignoring case.
    /// </summary>
    private HashSet<string> _standardTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "BCD4", "BCD8", "BIT", "BOOL", "BYTE", "DINT", "DWORD", "ENUM", "INT", "LREAL", "REAL", "UINT", "TON", "TOF", "TP"
    };
    /// <summary>
    /// Keeps names in the order files were read, which is the input order given to TSort.
    /// </summary>
    private List<string> _pouNames = new List<string>();

    /// <summary>
    /// Supplies TSort with edges; a referenced name with no file of its own has no entry and gets
    /// an empty list, so it ends the chain.
    /// </summary>
    private List<string> GetDependencyList(string pouName)
    {
        if (_pouDependencies.ContainsKey(pouName))
        {
            return _pouDependencies[pouName];
        }
        return new List<string>();
    }

    private void Announce(string tag, MsgFlag flag)
    {
        var announceStr = string.Format("  {0} File Processing Order  ", tag);
        var hashes = new string('#', announceStr.Length);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, hashes);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, announceStr);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, hashes);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal);
    }


    private List<string> ProcessFiles(List<string> rawFileList, string tag, MsgFlag flag)
    {
        string errTag = "";
        foreach (string fileName in rawFileList)
        {
            var pouAttribs = processFile(fileName);
            // A file that cannot be parsed or has no pou element is logged and left out, but the
            // run continues.
            if (pouAttribs == null)
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag,
                    "In processing {0} file order, Failed to process file {1} for pou dependencies", tag, fileName);
            }
            else
            {
                var pouName = pouAttribs.Item1;
                var pouDependencyList = pouAttribs.Item2;

                // A file whose name or dependency list is blank or missing stops the whole run
                // with null, unlike an unparsable file above.
                if (pouName.IsNullOrBlank() || pouDependencyList == null)
                {
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag,
                        "In processing {0} file order, Failed to get pou name or dependency list from file {1}", tag, fileName);
                    return null;
                }

                // Both maps gain their keys together below, so the lookup of the first file's path
                // cannot miss.
                if (_pouToFilePath.ContainsKey(pouName) || _pouDependencies.ContainsKey(pouName))
                {
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag,
                        "In processing {0} file order, Encountered a duplicate pou name {1} when processing these files:", tag, pouName);
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag, "          First file:  {0}", _pouToFilePath[pouName]);
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errTag, "          Second file: {0}", fileName);
                    return null;
                }
                _pouNames.Add(pouName);
                _pouToFilePath.Add(pouName, fileName);
                _pouDependencies.Add(pouName, pouDependencyList);
            }
        }

        // sort them so that least dependent files come first
        // Referenced names with no file are sorted too, then dropped below, so only files that
        // were found end up in the result.
        var sortedPouList = _pouNames.TSort(GetDependencyList, StringComparer.OrdinalIgnoreCase).ToList();

        // Example: if A.xml defines A and references B, and B.xml defines B, the sorted names are
        // B then A and the result is B.xml, A.xml.
        var sortedFileList = new List<string>();
        foreach (var pouName in sortedPouList)
        {
            if (_pouToFilePath.ContainsKey(pouName))
            {
                sortedFileList.Add(_pouToFilePath[pouName]);
            }
        }

        MsgList.WriteLine(flag, MsgElement.Severity.Normal);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, "Files sorted from least to most dependent");
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, "-----------------------------------------");
        foreach (string fileName in sortedFileList)
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, Path.GetFullPath(fileName));
        }
        MsgList.WriteLine(flag, MsgElement.Severity.Normal);
        return sortedFileList;
    }

    public List<string> List(List<string> paths, string tag, MsgFlag flag)
    {
        Announce(tag, flag);

        var fileList = ExternalFiles.List(paths, tag, flag, false);
        if (fileList == null || fileList.Count == 0)
        {
            // With nothing found, the raw paths are echoed so the log shows where the search
            // looked.
            foreach (string path in paths) 
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "File path: {0}", path);
            }
            return null;
        }

        // Prints the directory of each input path.
        foreach (string path in paths)
        {
            // For a bare name such as "a.xml" the directory is empty, Combine gives ".", and
            // GetFullPath turns that into the current directory.
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "File path: {0}", 
                Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), ".")));

        }
        return ProcessFiles(fileList, tag, flag);
    }


    public List<string> List(string path, string tag, MsgFlag flag)
    {
        Announce(tag, flag);        

        List<string>fileList = ExternalFiles.List(path, tag, flag, false);
        if (fileList == null || fileList.Count == 0)
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "File path: {0}", path);
            return null;
        }

        // Only the directory of the first found file is printed, not the path argument itself.
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "File path: {0}", 
            Path.GetDirectoryName(Path.GetFullPath(fileList[0])));

        return ProcessFiles(fileList, tag, flag);
    }


    /// <summary>
    /// Returns the POU name and every referenced type name, or null when the XML is malformed or
    /// has no pou element. Only XmlException is caught, so errors opening the file reach the
    /// caller.
    /// </summary>
    private Tuple<string, List<string>> processFile(string fileName)
    {
        var refList = new List<string>();
        string pouName = null;

        XDocument xDoc;
        try
        {
            using (var reader = XmlReader.Create(fileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                xDoc = XDocument.Load(reader);
            }
        }
        catch (XmlException)
        {
            return null;
        }
        
        IEnumerable<XElement> childList = xDoc.Descendants("pou");
        // Descendants never returns null; the count test is what rejects files with no pou.
        if (childList == null || childList.Count() == 0)
        {
            return null;
        }

        // Extract the pou name from the attribute
        pouName = childList.First().Attribute("name")?.Value.ToString();

        // Every PouReference text is a dependency as is, without the standard type filter used for
        // variables.
        var pouReferences = xDoc.Descendants("PouReference");
        foreach (var elem in pouReferences)
        {
            refList.Add(elem.Value.ToString());
        }
        var interfaceVariables = xDoc.Descendants("interface").Descendants("variable");
        foreach (var elem in interfaceVariables)
        {
            ProcessXMLElement(elem, refList);
        }
        
        var dataTypeVariables = xDoc.Descendants("dataType").Descendants("variable");
        foreach (var elem in dataTypeVariables)
        {
            ProcessXMLElement(elem, refList);
        }

        return new Tuple<string, List<string>>(pouName, refList);
    }

    /// <summary>
    /// Adds at most one type name per variable, from the first child of its type element. A derived
    /// element gives its name attribute; any other element gives its own name, so &lt;INT/&gt;
    /// gives "INT", which the standard set then drops.
    /// </summary>
    private void ProcessXMLElement(XElement varr, List<string> references)
    {
        string pouRefTypeName = null;

        foreach (var element1 in varr.Elements())
        {
            var element1Name = element1.Name.ToString();
            if (element1Name.CompareTo("type") == 0)
            {
                foreach (var element2 in element1.Elements())
                {
                    var element2Name = element2.Name.ToString();

                    if (pouRefTypeName == null)
                    {
                        switch (element2Name)
                        {
                            case "derived":
                                pouRefTypeName = element2.Attribute("name").Value;
                                break;
                            case "array":
                                // Every descendant of the array overwrites the name except
                                // dimension, so the last one wins: dimension, baseType, derived
                                // name="MyFb" ends with "MyFb".
                                foreach (var element3 in element2.Descendants())
                                {
                                    var element3Name = element3.Name.ToString();
                                    switch (element3Name)
                                    {
                                        case "derived":
                                            pouRefTypeName = element3.Attribute("name").Value;
                                            break;
                                        case "dimension":
                                            var upperBound = element3.Attribute("upper").Value;
                                            break;
                                        default:
                                            pouRefTypeName = element3Name;
                                            break;
                                    }
                                }
                                break;
                            default:
                                pouRefTypeName = element2Name;
                                break;
                        }
                    }
                }
            }
        }
        // The standard set ignores case, so "int" is dropped like "INT".
        if ((pouRefTypeName != null) && (!_standardTypes.Contains(pouRefTypeName)))
        {
            references.Add(pouRefTypeName);
        }
    }

}
}
