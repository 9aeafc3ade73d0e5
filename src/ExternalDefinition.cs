/*
 * Reads function block interface definition files and records each block and its parameters in
 * data.BlockLibrary, reporting each block as it goes. Each file has its C and C++ style comments
 * and blank lines stripped, then is walked line by line. An unindented single-token line opens a
 * new block, and indented lines under it are parsed as that block's parameters. The current block
 * is reported when the next block name appears and again at the end of the file, so listings and
 * collected messages come out in file order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

using Lanvonor.Utility.Messages;
using Lanvonor.Utility;

namespace Lanvonor
{
    class ExternalDefinition: ExternalFiles
    {
        /// <summary>
        /// Returns false for null arguments, a failed group heading, or the first missing file,
        /// which stops the run before GroupFooting is written; otherwise returns true once every
        /// file has been read.
        /// </summary>
        public override bool Process(DataCache.Data data, List<string> files, MsgFlag flag)
        {
            string errSource = "";
            if ((data == null) || (files == null)) return (false);

            if (!GroupHeading(files.Count, "Function Block Interface Definition", files.Count > 0 ? Path.GetDirectoryName(Path.GetFullPath(files[0])) : "", flag)) return (false);

            int msgIndent = 2;            // Initial indent within sections. This is where messages by processes are displayed.
            foreach (string fileName in files)
            {
                if (File.Exists(fileName))
                {
                    SectionHeading("Processing", fileName, flag, msgIndent);

                    // Read all the lines in the file
                    string text = File.ReadAllText(fileName);

                    // Take them out C style comments
                    text = Regex.Replace(text, @"\/\*.*?\*\/", "", RegexOptions.Singleline);

                    // Take out the C++ style comments.
                    text = Regex.Replace(text, @"//.*", "");

                    // Take out empty lines
                    text = Regex.Replace(text, @"^\s*[\r\n]", "", RegexOptions.Multiline);
                    // Removes whitespace and line breaks trailing the whole text, so the reader
                    // does not yield a final empty line.
                    text = Regex.Replace(text, @"\s*[\r\n]*$", "", RegexOptions.Singleline);

                    // Walk the lines in the files
                    BlockDef block = null;          // Set if we have a function block to collect parameters into
                    using (StringReader reader = new StringReader(text))
                    {
                        string line;
                        string blockName = null;
                        // Once a block name is rejected as a repeat, every line up to the next
                        // block name is skipped rather than added to it.
                        bool blockNameRepeat = false;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only trailing whitespace is trimmed; leading whitespace is kept
                            // because _VarDef requires it and _BlockName refuses it, which is how
                            // parameter lines are told apart from block names.
                            string rmline = line.TrimEnd();

                            Match thisBlockName = _BlockName.Match(rmline);
                            // If we found a block name.
                            if (thisBlockName.Success)
                            {
                                // Report on a previously existing parameters
                                if (block != null)
                                {
                                    // The previous block has to be reported here, before block is
                                    // reassigned below and its listing and messages would be lost.
                                    SubSectionHeading(block.Name, flag, msgIndent + 2);
                                    MsgList.WriteLine(flag, MsgElement.Severity.Normal, block.ToString(msgIndent + 4));
                                    block.Messages.Display(0, flag);
                                    block.Messages.Clear();
                                }

                                blockName = thisBlockName.Groups["BlockName"].ToString();
                                block = new BlockDef(blockName);
                                // A false return from Add is treated as a repeated name; the new
                                // block still becomes current so that its parameter lines can be
                                // skipped.
                                blockNameRepeat = !data.BlockLibrary.Add(block);
                                if ( blockNameRepeat )
                                {
                                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errSource, "In Function Block Interface Definition {0},  Function Block name {1} has been repeated.  Skipping the repeated block.", Path.GetFileName(fileName), blockName);
                                }
                            }
                            else if ( ! blockNameRepeat && block != null)
                            {
                                // Otherwise use an RE to check the parameter.
                                // This has to find a defined class, a name and a type.  It leaves all remaining stuff in the Description.
                                Match parameter = _VarDef.Match(rmline);
                                // For example "  I Start BOOL Start request" gives Class I, Name
                                // Start, Type BOOL and Description "Start request", while a line
                                // with only a class and a name fails to match.
                                if (parameter.Success)
                                {
                                    string varClass = parameter.Groups["Class"].ToString();
                                    string varName = parameter.Groups["Name"].ToString();
                                    string varType = parameter.Groups["Type"].ToString();
                                    string varDescription = parameter.Groups["Description"].ToString();

                                    block.AddParam(varClass, varName, varType, varDescription, string.Format("In Function Block Interface Definition {0}", Path.GetFileName(fileName)));
                                }
                                else if (flag.Error)
                                {
                                    // Unreadable lines are kept with the block only when error
                                    // messages are enabled, and are shown when the block is
                                    // reported; lines before the first block name are dropped
                                    // without any message.
                                    block.Messages.Add(MsgElement.Severity.Error, errSource, "In Function Block Interface Definition {0}, Function Block name {1}, Did not understand: {2}", Path.GetFileName(fileName), blockName, rmline);
                                }
                            }
                        }
                    }

                    // If an outstanding block have is outstanding, report it.
                    if (block != null)
                    {
                        // The last block in a file has no following block name to trigger its
                        // report, so it is reported here.
                        SubSectionHeading(block.Name, flag, msgIndent + 2);
                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, block.ToString(msgIndent + 4));
                        block.Messages.Display(0, flag);
                        block.Messages.Clear();
                    }
 
                }
                else
                {
                    FailedToProcess(errSource, string.Format("In processing Function Block Interface Definitions, Can't find the file  {0}", Path.GetFileName(fileName)), flag);
                    return (false);
                }
            }
            GroupFooting(files.Count, "Function Block Interface Definition File", flag);
            return (true);
        }

        #region Members
        /// <summary>
        /// Matches a line that is one token with no leading whitespace; that token becomes the
        /// block name.
        /// </summary>
        Regex _BlockName = new Regex(@"^(?<BlockName>\S+)\s*$", RegexOptions.IgnoreCase);                          // Function Block definition found.
        /// <summary>
        /// Needs leading whitespace, a one-character class, a name and a type; everything after the
        /// type is kept whole as the description, and case is ignored.
        /// </summary>
        Regex _VarDef = new Regex(@"^\s+(?<Class>[I|O|X|M])\s+(?<Name>\S+)\s+(?<Type>\S+)(\s+(?<Description>.+))?$", RegexOptions.IgnoreCase); // Parameter definition
        #endregion
    }
}
