/*
 * Reads variable force files and applies each listed force either to a variable named directly or
 * to the variables found across a run of addresses. Each file is stripped of comments and blank
 * lines, then every remaining line must parse as a forcing token, a reference and an optional
 * length. The first line that fails to parse or validate ends the whole run with an error, as does
 * a missing file. Name references are checked through data.VarRef.Set and address runs through
 * data.VarRef.Access for each address, with each check's messages shown beneath the line that
 * caused it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

using Lanvonor.Utility.Messages;
using Lanvonor.Utility;
using Lanvonor.Variables;
using Lanvonor.Reporting.Access;

namespace Lanvonor
{
    class ExternalForces : ExternalFiles
    {
        public override bool Process(DataCache.Data data, List<string> files, MsgFlag flag)
        {
            string errSource = "";

            if ((data == null) || (files == null)) return (false);

            if (!GroupHeading(files.Count, "Variable Force", files.Count > 0 ? Path.GetDirectoryName(Path.GetFullPath(files[0])) : "", flag)) return (false);

            // One message list is reused for every check and cleared before each one, so a display
            // shows only the messages of that check.
            MsgList msgs = new MsgList();
            int msgIndent = 2;            // Initial indent within sections. This is where messages by processes are displayed.
            string pad = new String(' ', msgIndent + 2);        // Extra padding
 
            foreach (string fileName in files)
            {
                if (File.Exists(fileName))
                {
                    string shortFileName = Path.GetFileName(fileName);
                    SectionHeading("Processing", fileName, flag, msgIndent);

                    // Read all the lines in the file
                    string text = File.ReadAllText(fileName);

                    // Take them out C style comments
                    text = Regex.Replace(text, @"\/\*.*?\*\/", "", RegexOptions.Singleline);

                    // Take out the C++ style comments.
                    text = Regex.Replace(text, @"//.*", "");

                    // Take out empty lines
                    text = Regex.Replace(text, @"^\s*[\r\n]", "", RegexOptions.Multiline);
                    text = Regex.Replace(text, @"\s*[\r\n]*$", "", RegexOptions.Singleline);

                    using (StringReader reader = new StringReader(text))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Collect values for a cell definition
                            MatchCollection matches = Regex.Matches(line, @"^\s*(?<forces>\S+)\s+(?<reference>\S+)\s*(?<length>\S*)\s*$");

                            // If we found something.
                            if (matches.Count == 1)
                            {
                                // The pattern is anchored, so a line has at most one match: "A B
                                // 4" gives forces A, reference B and length 4, "A B" leaves length
                                // empty, and a fourth token makes the line fail with format[2].
                                string forcing = matches[0].Groups["forces"].ToString();
                                string reference = matches[0].Groups["reference"].ToString();
                                string length = matches[0].Groups["length"].ToString();

                                int iLength = 0;
                                bool good = true;
                                // A reference that passes Address.CheckIfNumeric is treated as an
                                // address run and must carry a length; any other reference is
                                // taken as a variable name, and its length token, if any, is
                                // ignored.
                                bool isRef = Address.CheckIfNumeric(reference);
                                bool isArray = false;
                                // The length must both contain a digit and parse as a whole int:
                                // "4" gives iLength 4, while a missing length or "4x" marks the
                                // line bad.
                                if (isRef && length.Length > 0) isArray = Regex.IsMatch(length, @"\d+");
                                if (isRef && ! isArray) good = false;
                                if ( isRef && ! int.TryParse(length, out iLength)) good = false;
                                // Forced is set on the criteria parsed from the forcing token, and
                                // a token that does not give valid criteria marks the line bad
                                // even when the reference is fine.
                                AccessCriteriaOpt opts = new AccessCriteriaOpt(forcing) { Forced = true };
                                if (!opts.IsValid) good = false;

                                if (good)
                                {
                                    if ( !isRef)
                                    {
                                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1} => {2}", pad, opts.Dump1(), reference);
                                        // When no variable has this name, nothing is set and no
                                        // message is written for it.
                                        Variable var = data.ByName(reference);                        // Get the ByName all names entered as legal - no transparency
                                        msgs.Clear();
                                        if (var != null) data.VarRef.Set(opts, reference, var.DataType.SizedData,  shortFileName, flag, msgs);  // Check for any access errors.
                                        // A blank line follows only when Display returns true,
                                        // keeping each check's messages set apart from the next
                                        // listing.
                                        if (msgs.Display(pad, flag)) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
                                    }
                                    else
                                    {
                                        msgs.Clear();
                                        Address refArea = new Address(reference);
                                        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1} => {2}, {3}", pad, forcing, refArea.Value, iLength);
                                        // Walks iLength consecutive addresses from the start
                                        // address; a length of 0 lists the run but checks nothing.
                                        for (int i = 0; i < iLength; i++)
                                        {
                                            string address = refArea.GetOffset(i, 1);
                                            List<Variable> vars = data.ByAddr(address);
                                            if ((vars != null) && (vars.Count > 0))
                                            {
                                                List<string> names = new List<string>();
                                                foreach (Variable v in vars) names.Add(v.Name.Value);
                                                MsgList.WriteLine(flag,  MsgElement.Severity.Normal, null, "{0}{1} => {2} {3} ", pad, opts.Dump1(), address, string.Join(", ", names));
                                                // Every name at the address is listed, but only the
                                                // first variable there is checked for access.
                                                Variable var = vars.First();
                                                msgs.Clear();
                                                data.VarRef.Access(var, opts, shortFileName, flag, msgs);     // Check for access violations on the variable.
                                                if (msgs.Display(pad, flag)) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A bad line aborts all remaining lines and files; SFlush is
                                    // called before each early return in this method.
                                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errSource, "In Variable Force File {0} invalid line format[1]: >>{1}<<", Path.GetFileName(fileName), line);
                                    MsgList.SFlush();
                                    return (false);
                                }
                            }
                            else
                            {
                                MsgList.WriteLine(flag, MsgElement.Severity.Error, errSource, "In Variable Force File {0} invalid line format[2]: >>{1}<<", Path.GetFileName(fileName), line);
                                MsgList.SFlush();
                                return (false);
                            }
                        }
                    }
                }
                else
                {
                    // A missing file ends the run as well, so GroupFooting is not written.
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, errSource, "In Variable Force File, Can't find the file {0}",  fileName);
                    MsgList.SFlush();
                    return (false);
                }
            }
            GroupFooting(files.Count, "Variable Force", flag);
            return (true);
        }
    }
}
