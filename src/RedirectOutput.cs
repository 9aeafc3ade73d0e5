/*
 * Redirects Console.Out to files in nested fashion: Push saves the current writer with a label and
 * points Console.Out at a new file, and Pop closes that file's writer and restores the saved one.
 * The stack and _previousPath together hold the chain of earlier targets, with the [Console] label
 * on the first. Each Pop undoes the latest successful Push, so calls must pair up.
 */
namespace Lanvonor
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    internal class RedirectOutput
    {
        public const string _Console = "[Console]";
        /// <summary>
        /// Each entry pairs the label that was active before a Push with its writer. After
        /// Push("a.txt") then Push("b.txt") it holds ([Console], console writer) beneath (a.txt,
        /// a.txt writer).
        /// </summary>
        private Stack<Tuple<string, TextWriter>> _stack = new Stack<Tuple<string, TextWriter>>();
        private string _previousPath = _Console;

        public string StatusMsg { get; set; }
        public string ErrorMsg { get; set; }

        public RedirectOutput()
        {
        }
        public bool Push(string path, bool append = false)
        {
            // A null or blank path fails at once, leaving the stack, Console.Out and both messages
            // untouched.
            if (path == null || path.Trim().Length == 0)
            {
                return false;
            }

            var savedCount = this._stack.Count;
            var retVal = false;
            try
            {
                // Flushing before the switch makes pending text reach the old target rather than
                // sit in its buffer.
                Console.Out.Flush();
                
                this._stack.Push(new Tuple<string, TextWriter>(_previousPath, Console.Out));
                var stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
                var writer = new StreamWriter(stream);
                Console.SetOut(writer);
                _previousPath = path;

                retVal = true;
            }
            catch
            {
                // Only the entry this call pushed is undone. If the file failed to open,
                // Console.Out had not been changed yet, so restoring just sets the same writer
                // back.
                if (savedCount != this._stack.Count)
                {
                    Tuple<string, TextWriter> saved = this._stack.Pop();
                    Console.SetOut(saved.Item2);
                    this._previousPath = saved.Item1;
                }
                this.StatusMsg = String.Format("Failed to redirect output to: {0}", path);
            }
            finally
            {
                if (retVal)
                {
                    // The messages are cleared only on success; a failed Push sets StatusMsg and
                    // leaves ErrorMsg as it was.
                    this.StatusMsg = String.Empty;
                    this.ErrorMsg = String.Empty;
                }
            }
            return retVal;
        }
        public bool Pop()
        {
            if (this._stack.Count == 0) return false;
            var retVal = false;
            Tuple<string, TextWriter> saved = null;
            try
            {
                // The file writer buffers its text, so this flush and close are what commit it to
                // the file and release the file.
                Console.Out.Flush();
                Console.Out.Close();
                saved = this._stack.Pop();
                
                Console.SetOut(saved.Item2);
                this._previousPath = saved.Item1;

                retVal = true;
            }
            catch
            {
                // saved is still null if the flush or close threw, and then the stack entry stays
                // in place.
                this.StatusMsg = String.Format("Failed to restore output to: {0}", (saved != null) ? saved.Item1 : "???");
            }
            return retVal;
        }
    }
}
