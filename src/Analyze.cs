/*
 * Reads each program XML file, then walks every pou element in it and runs a fixed sequence for
 * each pou. It filters the pou by type, chooses message flags from the body language and the name
 * filter, and adds the pou to the shared cache. It then analyses the pou's interface, derived data
 * and body, and rejects any unknown child section. Process must run first, because it builds the
 * name regex that POUs reads. Any step that returns false stops the whole run at once. Only after
 * every file succeeds does PouCache.SetCallStatus run, so it sees the pous from all files
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;

using Lanvonor.Program.CommandLine.Definition;
using SummaryFlags = Lanvonor.Program.CommandLine.Definition.SummaryFlags;
using Lanvonor.Instructions;
using Lanvonor.POU;
using Lanvonor.Analysis.Sections;
using Lanvonor.Analysis.Utility;
using Lanvonor.DataCache;
using Lanvonor.Utility.Messages;
using Lanvonor.Utility;
using Lanvonor.Extensions;

namespace Lanvonor
{
    class Analyze
    {
        /// <summary>
        /// Shared data store, given by the caller. It holds PouCache and is passed on to every
        /// analysis section; Process returns false if it is null.
        /// </summary>
        Data _data;
        /// <summary>
        /// Built again on each Process call and read by POUs for every pou, so calling POUs before
        /// Process would fail on a null regex.
        /// </summary>
        Regex _pouNameRegex;

        public Analyze(Data data)
        {
            _data = data;
        }


        public bool Process(List<string> files, SummaryFlags.ProcessFlags procFlags, SummaryFlags.MessageFlags msgFlags)
        {
            string strNull = "";

            if (_data == null || files == null) return false;

            // The match is case-insensitive. Without a user pattern, "^.*$" lets any name through
            // that has no line break.
            _pouNameRegex = new Regex(msgFlags.IsNameRegex ? msgFlags.NameRegex : "^.*$", RegexOptions.IgnoreCase);

            // This union of the six per-language flags controls file-level messages, so those
            // print if any of the six is enabled.
            MsgFlag flagSum = MsgFlag.OR(msgFlags.LadderBody,
                                         msgFlags.LadderInterface,
                                         msgFlags.LadderDerived,
                                         msgFlags.StructTextBody,
                                         msgFlags.StructTextInterface,
                                         msgFlags.StructTextDerived
                                        );
            // The directory comes from the first file only; an empty list gives an empty string
            // and the count line is not written.
            string dir = (files.Count > 0) ? Path.GetDirectoryName(Path.GetFullPath(files[0])) : "";

            Separators.GenericSection(flagSum, Separators.Type.Group, 0, 2, "Program File Processing", true);

            // Plural suffix: 3 files gives "Processing 3 files from <dir>\", and 1 file gives
            // "file".
            string plu = (files.Count > 1) ? "s" : "";
            if (files.Count > 0)
            {
                MsgList.WriteLine(flagSum, MsgElement.Severity.Normal, null, "Processing {0} file{1} from {2}\\", files.Count, plu, dir);
            }

            int indent = 2;

            // DTDs are skipped and no resolver is set, so external resources named in a file are
            // not fetched; whitespace-only text nodes are dropped before parsing.
            var readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null,
                IgnoreWhitespace = true
            };

            foreach (string fileName in files)
            {
                XDocument xDoc;
                // A missing file or malformed XML throws from here instead of making Process
                // return false.
                using (var reader = XmlReader.Create(fileName, readerSettings))
                {
                    xDoc = XDocument.Load(reader);
                }
                string name = Path.GetFileName(fileName);

                // The first file that fails ends the run, so later files are not read and call
                // status is not set.
                if (!ProgramXDoc(indent, xDoc, name, procFlags, msgFlags, flagSum))
                {
                    MsgList.WriteLine(flagSum, MsgElement.Severity.Normal);
                    MsgList.WriteLine(flagSum, MsgElement.Severity.Error, strNull, "In processing files, Failed to process file {0}",
                                    Path.GetFullPath(fileName));
                    return false;
                }
            }

            // Runs once, after the pous of every file are cached, so calls can be resolved between
            // pous in different files.
            _data.PouCache.SetCallStatus();

            MsgList.WriteLine(flagSum, MsgElement.Severity.Normal);
            MsgList.WriteLine(flagSum, MsgElement.Severity.Normal, (files.Count > 0) ?
                    $"Finished processing the Program file{plu}" : "(No files to process)");

            return true;
        }


        /// <summary>
        /// Returns false on the first pou with an unsupported type or a failed analysis, and true
        /// when every pou in the document passed or was skipped.
        /// </summary>
        private bool ProgramXDoc(int indent, XDocument xDoc, string fileName, 
                                 SummaryFlags.ProcessFlags procFlags, SummaryFlags.MessageFlags msgFlags,
                                 MsgFlag flagSummary)
        {
            string strNull = "";

            string strIndent = new string(' ', indent);

            IEnumerable<XElement> pous = 
	            from    pou
	            in      xDoc.Descendants("pou")
	            select  pou;

            foreach(var pou in pous)
            {
                // A pou without a name or pouType attribute throws here, because Attribute returns
                // null.
                string name = pou.Attribute("name").Value.ToString();
                string type = pou.Attribute("pouType").Value.ToString();

                switch (type)
                {
                    case ("function"):
                        break;
                    case ("functionBlock"):

                        if (procFlags.SkipFBs)
                        {
                            // The continue moves on to the next pou, so skipped function blocks
                            // are neither cached nor analysed.
                            continue;
                        }
                        break;
                    default:
                        {
                            // The flags are built from the quiet setting alone, so this error
                            // prints even when every per-language flag is off, unless output is
                            // quiet.
                            var flagMsg = new MsgFlag(false)
                            {
                                Quiet = flagSummary.Quiet,
                                Error = !flagSummary.Quiet,
                                Normal = !flagSummary.Quiet,
                                NoWarn = false
                            };
                            MsgList.WriteLine(flagMsg, MsgElement.Severity.Error, strNull, "In processing files, encountered POU named {0} of unknown type: {1}", name, type);
                            return false;
                        }
                }

                if (!POUs(indent, pou, xDoc, fileName, procFlags, msgFlags, flagSummary))
                {
                    return false;
                }
            }

            return true;
        }



        /// <summary>
        /// Runs the steps for one pou in order: block type, body language, message flags, header,
        /// cache, interface, derived data, body, and the section check. Unsupported languages and a
        /// missing body return true so the file carries on; failures in the later steps return
        /// false.
        /// </summary>
        private bool POUs(int indent, XElement pouXEl, XDocument xDoc, string fileName,
                          SummaryFlags.ProcessFlags procFlags, SummaryFlags.MessageFlags msgFlags,
                          MsgFlag flagSummary)
        {

            string strNull = "";

            string name = pouXEl.Attribute("name").Value.ToString();
            string pType = pouXEl.Attribute("pouType").Value.ToString();

            // The block type comes from addData/blockType and stays null when either element is
            // absent.
            string bktName = null;
            var addDataEl = pouXEl.Element(XMLNames.AddData_El);
            if (addDataEl != null)
            {
                var blockTypeEl = addDataEl.Element(XMLNames.BlockType_El);
                if (blockTypeEl != null)
                {
                    bktName = blockTypeEl.Value.ToString();
                }
            }

            string bodyTypeName = null;
            var bodyEl = pouXEl.Element(XMLNames.Body_El);
            XElement bodyLangEl = null;
            bool hasBodyLanguage = false;


            if (bodyEl != null)
            {
                var langEnum = from    lang
                                in     bodyEl.Elements()
                                select lang;

                // Only the first child of body is taken as the language element; any later
                // siblings are ignored.
                bodyLangEl = langEnum.FirstOrDefault();
                if (bodyLangEl != null)
                {
                    bodyTypeName = bodyLangEl.Name.ToString();
                    // When no body language element is found, the
                    // pou is cached and then reported as having no body.
                    hasBodyLanguage = true;
                }
            }

            bool nameMatch = _pouNameRegex.IsMatch(name);


            Pou pou = new Pou(pType, bktName, bodyTypeName, name, fileName);

            MsgFlag flagBody = null;
            MsgFlag flagInterface = null;
            MsgFlag flagDerived = null;
            MsgFlag flagMessages = null;
            // Pous whose name fails the filter still run, but only errors are printed for them,
            // and nothing when quiet.
            var flagDenied = new MsgFlag(false)
            {
                Quiet = flagSummary.Quiet,
                Error = !flagSummary.Quiet,
                Normal = false,
                NoWarn = true
            };
            // Only ladder and structured-text bodies set flagBody, flagInterface and flagDerived.
            // For other bodies these stay null, and only flagMessages is set.
            if (pou.Body == Pou.BodyType.LadderLogic)
            {
                if (nameMatch)
                {
                    flagBody = msgFlags.LadderBody;
                    flagInterface = msgFlags.LadderInterface;
                    flagDerived = msgFlags.LadderDerived;

                    // The combined flag is used for the pou header and the errors of this method,
                    // so the header shows if any one of the three parts is enabled.
                    flagMessages = MsgFlag.OR(flagBody, flagInterface, flagDerived);
                }
                else
                {
                    flagBody = flagDenied;
                    flagInterface = flagDenied;
                    flagDerived = flagDenied;
                    flagMessages = flagDenied;
                }
            }
            else if (pou.Body == Pou.BodyType.StructuredText)
            {
                if (nameMatch)
                {
                    flagBody = msgFlags.StructTextBody;
                    flagInterface = msgFlags.StructTextInterface;
                    flagDerived = msgFlags.StructTextDerived;

                    flagMessages = MsgFlag.OR(flagBody, flagInterface, flagDerived);
                }
                else
                {
                    flagBody = flagDenied;
                    flagInterface = flagDenied;
                    flagDerived = flagDenied;
                    flagMessages = flagDenied;
                }
            }
            else
            {
                if (nameMatch)
                    flagMessages = flagSummary;
                else
                    flagMessages = flagDenied;
            }

            // The header holds the pou name, its block-type name and the body enum name, e.g.
            // "Main  [ <block type>,  StructuredText ]".
            string buffer = $"{pou.Name}  [ {Pou.BlockTypeName(pou.Type)},  {pou.Body.ToString()} ]";
            Separators.GenericSection(flagMessages, Separators.Type.Section, indent, 2, buffer, true);

            // An FBD or unknown body language is reported and the pou is dropped before it is
            // cached; returning true lets the next pou run.
            if (hasBodyLanguage)
            {
                switch (pou.Body)
                {
                    case Pou.BodyType.FunctionBlockDiagram:
                        MsgList.WriteLine(flagMessages, MsgElement.Severity.Error, strNull, "In POU {0} Body, Encountered an unsupported language: {1}",
                                        pou.Name, Pou.BodyTypeName(pou.Body));
                        return true;
                    case Pou.BodyType.Unknown:
                        MsgList.WriteLine(flagMessages, MsgElement.Severity.Error, strNull, "In POU {0} Body, Encountered an unknown language {1}",
                                        pou.Name, pou.RawBodyType);
                        return true;
                }
            }

            // A failed cache add is only reported; analysis of the pou goes on.
            if (!_data.PouCache.Add(pou))
            {
                MsgList.WriteLine(flagMessages, MsgElement.Severity.Error, strNull, "In POU {0}, Failed to add the POU to cache", pou.Name);
            }

            // The true result skips interface, derived data and body analysis without failing the
            // file.
            if (hasBodyLanguage == false)
            {
                MsgList.WriteLine(flagMessages, MsgElement.Severity.Error, strNull, "In POU {0},  Failed to find the body of the pou", name);
                return true;
            }


            // #################################################################
            // ##### interface #####
            var interfaceEl = pouXEl.Element(XMLNames.Interface_El);

            // The Interfaces object is built even without an interface element, but Process runs
            // only when the element exists.
            var interf = new Interfaces(indent + 2, interfaceEl, _data, pou, flagInterface);
            if (interfaceEl != null)
            {
                if (!interf.Process()) 
                    return false;
            }


            // #################################################################
            // ##### derived data #####
            var derivedFlags = new DerivedFlags(procFlags, msgFlags, flagDerived);
                                                                                               
            // Derived data runs for every cached pou that has a body, whether or not it has an
            // interface; a failure here stops the run.
            var derived = new DerivedData(indent + 2, xDoc, _data, pou, derivedFlags);
            if (!derived.Process())
            {
                return false;
            }


            // #################################################################
            // ##### pou body #####
            // The body follows flagBody, so a pou outside the name filter shows only its errors.
            var ladderFlags = new Lanvonor.Analysis.Utility.LadderFlags(procFlags, msgFlags) { MsgFlag = flagBody };
            var structTextFlags = new Lanvonor.Analysis.Utility.StructTextFlags(procFlags, msgFlags) { MsgFlag = flagBody };

            if (bodyLangEl != null)
            {
                if (!Bodies(indent + 2, bodyLangEl, pou, "Body", ladderFlags, structTextFlags)) return false;
            }

            // #################################################################
            // ##### Non-Standard Element Data ##### 
            // Find the list of all elements under pou
            var pouSections = from    sec
                              in      pouXEl.Elements()
                              select  sec;

            // Find any unknown sections
            foreach (var sec in pouSections)
            {
                // Unknown sections are checked only after the body is analysed, so a pou with an
                // extra child section gets its full analysis output and then fails the file.
                string secName = sec.Name.ToString();
                switch (secName)
                {
                    case ("addData"):
                    case ("documentation"):
                    case ("interface"):
                    case ("body"):
                        break;
                    default:
                        {
                            var flagMsg = new MsgFlag(false)
                            {
                                Quiet = flagSummary.Quiet,
                                Error = !flagSummary.Quiet,
                                Normal = !flagSummary.Quiet,
                                NoWarn = false
                            };
                            MsgList.WriteLine(flagMsg, MsgElement.Severity.Error, strNull, "In POU {0}, Encountered unknown section: {1}",
                                    pou.Name, secName);
                            return false;
                        }
                }

            }

            return true;
        }


        /// <summary>
        /// Adds a subsection header and runs the analyser for the pou's body language. Structured
        /// text is indented two columns more than ladder, and any other body type returns false.
        /// </summary>
        private bool Bodies(int indent, XElement bodyLangEl, Pou pou, string sectionName,
                            LadderFlags ladderFlags, StructTextFlags structTextFlags)
        {
            string strIndent = new string(' ', indent);
            string strLine = new string('-', sectionName.Length + 4);

            switch (pou.Body)
            {
                case Pou.BodyType.LadderLogic:
                    Separators.GenericSection(ladderFlags.MsgFlag, Separators.Type.SubSection, indent, 2, sectionName, true);
                    var ladder = new Analysis.Sections.LadderLogic(indent + 2, bodyLangEl, _data, pou, ladderFlags);
                    if (!ladder.Process()) return false;
                    break;

                case Pou.BodyType.StructuredText:
                    Separators.GenericSection(structTextFlags.MsgFlag, Separators.Type.SubSection, indent, 2, sectionName, true);
                    var structtext = new Analysis.Sections.StructuredText(indent + 4, bodyLangEl, _data, pou, structTextFlags);
                    if (!structtext.Process()) return false;
                    break;

                default:
                    return false;
            }

            return true;
        }

    }
}
