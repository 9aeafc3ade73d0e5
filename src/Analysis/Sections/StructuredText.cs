using Lanvonor.Analysis.Utility;
using Lanvonor.Instructions;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Lanvonor.Analysis.Sections
{
    internal class StructuredText
    {
        /// <summary>
        /// Number of spaces before the heading; statement lines use four more.
        /// </summary>
        private int _indent;
        private XElement _structText = null;
        private DataCache.Data _data = null;
        private Pou _pou = null;
        private StructTextFlags _flags;

        /// <summary>
        /// Splits a line into assignment target and expression; Process limits the split to the
        /// first ":=".
        /// </summary>
        private Regex _leftRightTokens = new Regex(":=");
        /// <summary>
        /// Splits on operators and spaces and keeps them as tokens because the pattern has a
        /// capture group. The two-character operators come first in the alternation, so "&lt;="
        /// stays one token.
        /// </summary>
        private Regex _structTextTokenize = new Regex("(\\*\\*|\\<\\=|\\>\\=|\\!\\=|:=|\\=\\>|[\\+\\-\\*\\(\\)\\^\\/\\<\\>\\&\\=\\,\\ ])");
        /// <summary>
        /// Operators and keywords that are echoed as they are and never looked up as variables;
        /// tokens are lowercased before the check, so "IF" and "if" both match.
        /// </summary>
        private List<string> _structTextKeys = new List<string>() {"+", "-", "*", "(", ")", "^", "/", "<", ">", "&", "=", ",", "**", "<=", ">=", "!=", ":=", "=>",
            "if", "then", "else", "elsif", "elseif", "end_if", "repeat", "end_repeat", "while", "do", "end_while", "exit", "return", "not", "and", "xor", "or",
            "case", "end_case"};
        /// <summary>
        /// Matches the ":=" or "=&gt;" that follows a named parameter in a call, and is used by
        /// ProcessRight's lookahead.
        /// </summary>
        private Regex _paramInOut = new Regex("\\:\\=|\\=\\>");
        /// <summary>
        /// Recognizes decimal literals and 16# or 2# based literals, which both token walks echo
        /// without any variable lookup.
        /// </summary>
        private Regex _numbers = new Regex("^\\-?[0-9]+\\.?[0-9]*|16#[0-9a-fA-F_]+|2#[01_]+$");

        public StructuredText(int indent, XElement structText, DataCache.Data data, Pou pou, StructTextFlags flags)
        {
            _indent = indent;
            _structText = structText;
            _data = data;
            _pou = pou;
            _flags = flags;

            _structTextKeys.Sort();
        }

        public bool Process()
        {
            string indent = new String(' ', _indent);
            string innerIndent = new String(' ', _indent + 4);

            MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal, null, "{0}{1}", indent, "Structured Text");

            // Replaces each br tag in the text, so continued lines of one statement print under
            // the inner indent.
            string lineBreak = Environment.NewLine + new string(' ', _indent + 4);

            string stStatement = _structText.Value.ToString();
            stStatement = stStatement?.Replace("<br/>", lineBreak) ?? "";
            stStatement = stStatement.Replace("&nbsp;", " ");
            // "&rt;" is mapped to ">" by hand before the general HTML decode of the remaining
            // entities.
            stStatement = stStatement.Replace("&rt;", ">");
            stStatement = WebUtility.HtmlDecode(stStatement);
            // Comments are stripped after decoding, so entity-encoded markers count too; without
            // Multiline, ".*" stops at the line end, so "'" and "//" drop only the rest of their
            // own line.
            stStatement = Regex.Replace(stStatement, "'.*", "");
            stStatement = Regex.Replace(stStatement, "//.*", "");
            // Block comments may span lines because of Singleline; the lazy match keeps "(* a *) x
            // (* b *)" from eating x.
            stStatement = Regex.Replace(stStatement, "\\(\\*.*?\\*\\)", "", RegexOptions.Singleline);
            // Drops lines that hold only whitespace, so they produce no empty output lines.
            stStatement = Regex.Replace(stStatement, "^\\s+$[\\r\\n]*", "", RegexOptions.Multiline);
            // Semicolons are removed so they never become tokens; each statement is then taken to
            // be its own line.
            stStatement = stStatement.Replace(";", "");

            MsgList messages = new MsgList();

            using (StringReader reader = new StringReader(stStatement))
            {
                string fullLine = null;
                while ((fullLine = reader.ReadLine()) != null)
                {
                    // A count of 2 splits only at the first ":=", so "x := FB(a := 1)" gives left
                    // "x" and right "FB(a := 1)".
                    string[] tokens = _leftRightTokens.Split(fullLine.Trim(), 2);
                    string leftSide = null; string rightSide = null;
                    switch (tokens.Length)
                    {
                        case 1:
                            leftSide = null; rightSide = tokens[0].Trim();
                            break;
                        case 2:
                            // A "(" before the first ":=" means the operator sat inside a call, as
                            // in "FB(IN := a)". The whole line then goes to ProcessRight, and
                            // nothing is treated as written by assignment.
                            if (!tokens[0].Contains('('))
                            {
                                leftSide = tokens[0].Trim(); rightSide = tokens[1].Trim();
                            }
                            else
                            {
                                leftSide = null; rightSide = fullLine.Trim();
                            }
                            break;
                        case 0:
                            continue;
                    }
                    bool ret = true;
                    if (leftSide != null)
                    {
                        ret &= ProcessLeft(innerIndent, leftSide, messages);
                    }
                    if (rightSide != null)
                    {
                        // With a target present, ProcessLeft has already written the indent and
                        // "target := " on the output line, so the expression continues it without
                        // another indent.
                        ret &= ProcessRight(leftSide == null ? innerIndent : string.Empty, rightSide, messages);
                    }
                    // Errors collected for this line are shown right after its echoed text.
                    messages.Display(0, _flags.MsgFlag);
                }
            }
            return true;
        }

        private string AutoDescription()
        {
            return _flags.AutoGenBlank ? string.Empty : String.Format("** Auto-generated variable from Structured Text processing in POU {0}", _pou.Name);
        }

        /// <summary>
        /// Formats one name for output: reads go in {}, writes in &lt;&gt;, and names that were
        /// just created are wrapped in ** on both sides, followed by a space and append. For
        /// example, a new written "y" gives "**&lt;y&gt;** ", and with Annotate off it gives just
        /// "y ".
        /// </summary>
        private string Annotate(string varName, string append, bool isRead, bool isNew)
        {
            string prepend = _flags.Annotate ? (isRead ? "{" : "<") : string.Empty;
            string postpend = _flags.Annotate ? (isRead ? "}" : ">") : string.Empty;
            string newAnnotate = _flags.Annotate ? (isNew ? "**" : string.Empty) : string.Empty;
            return String.Format("{0}{1}{2}{3}{4} {5}", newAnnotate, prepend, varName, postpend, newAnnotate, append);
        }

        private bool ProcessLeft(string indent, string token, MsgList messages)
        {
            string lineNum = "";
            bool ret = true;
            // Split keeps operators and spaces as tokens and yields empty strings between adjacent
            // separators, which the length check below skips.
            string[] tokenList = _structTextTokenize.Split(token);
            string annotatedTokens = "";
            bool isPreAssignment = false;
            // Walking from the right makes the first identifier met the written one, and
            // prepending each token to annotatedTokens restores source order in the output.
            foreach (string tokenEntry in tokenList.Reverse())
            {
                string tokenValue = tokenEntry.Trim();
                if (tokenValue.Length > 0)
                {
                    if (!_structTextKeys.Contains(tokenValue.ToLower()))
                    {
                        if (_numbers.IsMatch(tokenValue) == false)               // Do not process numbers
                        {
                            // isPreAssignment turns true after the first identifier, so only one
                            // name on the left is recorded as written.
                            if (isPreAssignment == false)
                            {
                                // Write
                                var tokenVar = _data.ByScopedName(_pou.Name, tokenValue, true);
                                if (tokenVar != null)
                                {
                                    // Variable Exists
                                    tokenVar.Access.IsWrite = true;
                                    annotatedTokens = Annotate(tokenValue, annotatedTokens, false, false);
                                }
                                else
                                {
                                    // Auto generate variable
                                    var tmpVar = new Variable(tokenValue, string.Empty, string.Empty, DataType.TypeClass.Unknown, AutoDescription(), Variable.Source.StructuredText, _pou.File, Variable.Class.Unknown, Variable.Generation.AutoGenerated);
                                    tmpVar.Access.IsWrite = true;
                                    // If AddVar fails, an error is queued and false is returned,
                                    // yet the name is still echoed as new.
                                    if (!_data.AddVar(tmpVar))
                                    {
                                        messages.Add(MsgElement.Severity.Error, lineNum, String.Format("In POU {0} Structured Text, Failed to create variable {1}", _pou.Name, tokenValue));
                                        ret = false;
                                    }
                                    annotatedTokens = Annotate(tokenValue, annotatedTokens, false, true);
                                }
                                isPreAssignment = true;
                            }
                            else
                            {
                                var tokenVar = _data.ByScopedName(_pou.Name, tokenValue, true);
                                if (tokenVar != null)
                                {
                                    tokenVar.Access.IsRead = true;
                                    annotatedTokens = Annotate(tokenValue, annotatedTokens, true, false);
                                }
                                else
                                {
                                    var tmpVar = new Variable(tokenValue, string.Empty, string.Empty, DataType.TypeClass.Unknown, AutoDescription(), Variable.Source.StructuredText, _pou.File, Variable.Class.Unknown, Variable.Generation.AutoGenerated);
                                    tmpVar.Access.IsRead = true;
                                    if (!_data.AddVar(tmpVar))
                                    {
                                        ret = false;
                                        messages.Add(MsgElement.Severity.Error, lineNum, String.Format("In POU {0} Structured Text, Failed to create variable {1}", _pou.Name, tokenValue));
                                    }
                                    annotatedTokens = Annotate(tokenValue, annotatedTokens, true, true);
                                }
                            }
                        }
                        else
                        {
                            annotatedTokens = String.Format("{0} {1}", tokenValue, annotatedTokens);
                        }
                    }
                    else
                    {
                        annotatedTokens = String.Format("{0} {1}", tokenValue, annotatedTokens);
                    }
                }
            }
            // No line end is written here; ProcessRight, which Process always calls after this,
            // finishes the line.
            MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, String.Format("{0}{1}:= ", indent, annotatedTokens));
            return ret;
        }

        private bool ProcessRight(string indent, string token, MsgList messages)
        {
            string lineNum = "";
            MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, indent);
            bool ret = true;
            string[] tokenList = _structTextTokenize.Split(token);
            bool assignmentFound = false;
            for (int tokenIndex = 0; tokenIndex < tokenList.Length; ++tokenIndex)
            {
                string tokenValue = tokenList[tokenIndex].Trim();
                if (tokenValue.Length > 0)
                {
                    if (_structTextKeys.Contains(tokenValue.ToLower()))  // Keyword
                    {
                        MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, null, "{0} ", tokenValue);
                        // Only "=>" sets this and any later keyword clears it, so just the
                        // identifier right after "=>", an output binding, is treated as written.
                        assignmentFound = tokenValue == "=>";
                    }
                    else if (_numbers.IsMatch(tokenValue))   // Do not process numbers
                    {
                        MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, String.Format("{0} ", tokenValue));
                    }
                    else
                    {
                        Block.Type type = Block.BlockType(tokenValue);
                        if (type != Block.Type.UNKNOWN && type != Block.Type.CUSTOMFB)           // Keyword or built-in function
                        {
                            MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, String.Format("{0} ", tokenValue));
                        }
                        else
                        {
                            // A CUSTOMFB name found in neither library falls through and is
                            // handled like any other identifier below.
                            if (type == Block.Type.CUSTOMFB)
                            {
                                // Custom FBs and PROGRAMS should already be in the library and should be processed.  They should not generate errors
                                if ((_data.BlockLibrary.Get(tokenValue) != null) || (_data.PouCache.Get(tokenValue) != null))
                                {
                                    MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, String.Format("{0} ", tokenValue));
                                    continue;
                                }
                            }

                            // DUT in/out var names should not be evaluated
                            string lookahead = tokenList.Skip(tokenIndex + 1).FirstOrDefault(t => t.Trim().Length > 0);
                            if (lookahead != null)
                            {
                                bool inOut = _paramInOut.IsMatch(lookahead);
                                if (inOut)
                                {
                                    MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, String.Format("{0} ", tokenValue));
                                    continue;
                                }
                            }

                            // Check if variable exists as a local variable or a global variable
                            var tokenVar = _data.ByScopedName(_pou.Name, tokenValue, true);
                            if (tokenVar != null)
                            {
                                // Variable Exists
                                if (assignmentFound == false)
                                {
                                    tokenVar.Access.IsRead = true;
                                    MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, Annotate(tokenValue, "", true, false));
                                }
                                else
                                {
                                    tokenVar.Access.IsWrite = true;
                                    MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, Annotate(tokenValue, "", false, false));
                                }
                            }
                            else
                            {
                                // Auto generate variable
                                var tmpVar = new Variable(tokenValue, string.Empty, string.Empty, DataType.TypeClass.Unknown, AutoDescription(), Variable.Source.StructuredText, _pou.File, Variable.Class.Unknown, Variable.Generation.AutoGenerated);
                                // A new variable after "=>" is recorded as written, else as read.
                                tmpVar.Access.IsRead = !assignmentFound;
                                tmpVar.Access.IsWrite = assignmentFound;
                                if (!_data.AddVar(tmpVar))
                                {
                                    messages.Add(MsgElement.Severity.Error, lineNum, String.Format("In POU {0} Structured Text, Failed to create variable {1}", _pou.Name, tokenValue));
                                    ret = false;
                                }
                                MsgList.Write(_flags.MsgFlag, MsgElement.Severity.Normal, Annotate(tokenValue, "", !assignmentFound, true));
                            }
                        }
                    }
                }
            }
            // Ends the line that ProcessLeft began, or the line this method began when there was
            // no target.
            MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal);
            return ret;
        }
    }
}
