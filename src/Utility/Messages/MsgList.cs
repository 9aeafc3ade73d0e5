/*
 * Collects messages that carry a severity and an optional function name, then prints them to
 * Console.Out, filtered by a MsgFlag. The instance Add overloads all feed the three-argument Add,
 * which stores the element and sets the Has flags. Display and the static Write and WriteLine
 * overloads all feed the private static Output, which decides whether a line is shown, formats and
 * writes it, and counts whole lines for the shared nag message. Because output goes through
 * Console.Out, it follows any redirection done with Console.SetOut.
 */
namespace Lanvonor.Utility.Messages
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal class MsgList
    {
        /// <summary>
        /// The nag fields are static, so every instance and every static WriteLine shares one
        /// counter and one setting.
        /// </summary>
        public static bool NagEnabled = false;

        /// <summary>
        /// With the default rate a nag line needs Int32.MaxValue written lines. A rate of 0 with
        /// NagEnabled set would throw DivideByZeroException in Output.
        /// </summary>
        public static int NagRate = Int32.MaxValue;

        public static int NagCounter = 0;

        public static string NagMessage = null;

        private List<MsgElement> _messages = new List<MsgElement>();
        public List<MsgElement> Messages
        {
            get
            {
                return this._messages;
            }
        }
        /// <summary>
        /// Only the list is emptied; HasMsg, HasError and HasNormal keep whatever values Add gave
        /// them.
        /// </summary>
        public void Clear()
        {
            this._messages.Clear();
        }
        public bool HasMsg { get; set; }
        public bool HasError { get; set; }
        public bool HasNormal { get; set; }

        public void Flush()
        {
            SFlush();
        }
        public static void SFlush()
        {
            Console.Out.Flush();
        }
        public void Add(MsgElement.Severity msgSeverity, string functionName, string message)
        {
            // Warning and Debug messages raise only HasMsg.
            this.HasMsg = true;
            if (msgSeverity == MsgElement.Severity.Normal) this.HasNormal = true;
            if (msgSeverity == MsgElement.Severity.Error) this.HasError = true;
            this._messages.Add(new MsgElement
            {
                Level = msgSeverity,
                FunctioName = functionName,
                Message = message
            });
        }
        /// <summary>
        /// Called with just a severity and a message, this overload beats the params one; a null
        /// message is stored as empty.
        /// </summary>
        public void Add(MsgElement.Severity msgSeverity, string message = null)
        {
            this.Add(msgSeverity, string.Empty, (message != null) ? message : string.Empty);
        }
        /// <summary>
        /// Chosen when items follow the format: Add(Error, "x={0}", 5) stores "x=5" with no
        /// function name. Three plain strings go to the first Add instead.
        /// </summary>
        public void Add(MsgElement.Severity msgSeverity, string format, params object[] items)
        {
            this.Add(msgSeverity, string.Empty, string.Format(format, items));
        }
        public void Add(MsgElement.Severity msgSeverity, string functionName, string format, params object[] items)
        {
            this.Add(msgSeverity, functionName, string.Format(format, items));
        }
        public void AddNorm(string msg)
        {
            this.Add(MsgElement.Severity.Normal, string.Empty, msg);
        }

        private bool Output(string indent, MsgFlag flag, MsgElement msg)
        {
            // The stored text is passed as an item to "{0}", so braces inside it print literally
            // instead of being read as format items.
            return (MsgList.Output(true, flag, msg.Level, indent, msg.FunctioName, "{0}", msg.Message));
        }
        private static bool Output(bool writeLine, MsgFlag flag, MsgElement.Severity msgSeverity, string indent, string functionName, string format, params object[] items)
        {
            string s = null;
            switch (msgSeverity)
            {
                case MsgElement.Severity.Error:
                case MsgElement.Severity.Warning:
                    if (flag.Error || flag.Normal)
                    {
                        // && binds tighter than ||, so errors always pass this test and only
                        // warnings are dropped by NoWarn.
                        if (msgSeverity == MsgElement.Severity.Error || msgSeverity == MsgElement.Severity.Warning && !flag.NoWarn)
                        {
                            string severityTag = (msgSeverity == MsgElement.Severity.Error) ? "** ERR  " : "++ Warn ";
                            string message = string.Format(format, items);
                            // If both the message and the function name are blank the tag is
                            // dropped, so an empty error call prints an empty line.
                            string tag = message.Trim().Length == 0 && (functionName == null || functionName.Trim().Length == 0) ? "" : severityTag;
                            string functionPrefix = functionName != null && functionName.Trim().Length > 0 ? string.Format("{0}(): ", functionName) : string.Empty;
                            // Errors and warnings ignore the indent and start at the left margin,
                            // e.g. "** ERR  Load(): bad file".
                            s = string.Format("{0}{1}{2}", tag, functionPrefix, message);

                            break;
                        }
                    }
                    break;
                case MsgElement.Severity.Normal:
                case MsgElement.Severity.Debug:
                    // Normal and Debug lines appear only when flag.Normal is set. Indent "  ",
                    // function name Load and message done give "  Load(): done".
                    if (flag.Normal)
                    {
                        s = string.Format("{0}{1}{2}", indent, functionName != null && functionName.Trim().Length > 0 ? string.Format("{0}(): ", functionName) : string.Empty, string.Format(format, items));
                    }
                    break;
            }
            if (s != null)
            {
                if (writeLine)
                {
                    Console.WriteLine(s);

                    // Put out nagging message AFTER every line of output!!
                    ++NagCounter;
                    // Only whole lines are counted; with NagRate 3 the nag message follows the
                    // 3rd, 6th and 9th lines.
                    if (NagEnabled && NagCounter % NagRate == 0)
                    {
                        Console.WriteLine(MsgList.NagMessage);
                    }
                }
                else
                {
                    Console.Write(s);
                }
            }
            return (s != null);
        }
        public bool Display(string indent = null, MsgFlag flag = null)
        {
            if (indent == null)
            {
                indent = string.Empty;
            }
            if (flag == null)
            {
                flag = new MsgFlag(true);
            }

            bool result = false;
            foreach (MsgElement e in this._messages)
            {
                // |= walks every message and reports whether any line was printed at all.
                result |= this.Output(indent, flag, e);
            }
            return result;
        }
        public bool Display(int indent, MsgFlag flag = null)
        {
            // Negative indents are clamped to zero because new string(' ', n) throws on a negative
            // count.
            if (indent < 0) indent = 0;
            return this.Display(new string(' ', indent), flag);
        }
        /// <summary>
        /// Prints one message straight away, without storing it in the list or touching the Has
        /// flags.
        /// </summary>
        public bool Display(string ident, MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string message)
        {
            return this.Output(ident, flag, new MsgElement
            {
                Level = msgSeverity,
                FunctioName = functionName,
                Message = message
            });
        }
        public bool Display(int indent, MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string message) 
        {
            if (indent < 0) indent = 0;
            return this.Output(new string(' ', indent), flag, new MsgElement
            {
                Level = msgSeverity,
                FunctioName = functionName,
                Message = message
            });
        }

        public static bool WriteLine(MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string format, params object[] items)
        {
            return MsgList.Output(true, flag, msgSeverity, string.Empty, functionName, format, items);
        }
        public static bool WriteLine(MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string item)
        {
            return MsgList.Output(true, flag, msgSeverity, string.Empty, functionName, "{0}", item);
        }
        public static bool WriteLine(MsgFlag flag, MsgElement.Severity msgSeverity, string item)
        {
            return MsgList.Output(true, flag, msgSeverity, string.Empty, null, "{0}", item);
        }
        public static bool WriteLine(MsgFlag flag, MsgElement.Severity msgSeverity)
        {
            return MsgList.Output(true, flag, msgSeverity, string.Empty, null, "{0}", string.Empty);
        }
        /// <summary>
        /// Write overloads leave the line open and do not advance the nag counter.
        /// </summary>
        public static bool Write(MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string format, params object[] items)
        {
            return MsgList.Output(false, flag, msgSeverity, string.Empty, functionName, format, items);
        }
        public static bool Write(MsgFlag flag, MsgElement.Severity msgSeverity, string functionName, string item)
        {
            return MsgList.Output(false, flag, msgSeverity, string.Empty, functionName, "{0}", item);
        }
        public static bool Write(MsgFlag flag, MsgElement.Severity msgSeverity, string item)
        {
            return MsgList.Output(false, flag, msgSeverity, string.Empty, null, "{0}", item);
        }
        public static bool Write(MsgFlag flag, MsgElement.Severity msgSeverity)
        {
            return MsgList.Output(false, flag, msgSeverity, string.Empty, null, "{0}", string.Empty);
        }
    }
}
