/*
 * Resolves the file argument for one input category into the list of files to process, logging
 * errors and warnings to MsgList under the caller's flag. Each constructor splits every user entry
 * into a directory and a file-name pattern, records the absolute form in Targets, then asks
 * OrderedFileList when order matters or ExternalFiles otherwise for the matching files. An invalid
 * path leaves Files null; finding nothing leaves it null or empty and logs a warning, and HasFiles
 * is what callers test afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Program.CommandLine.Definition.SummaryFlags
{
    /// <summary>
    /// Common elements for all file arguments
    /// </summary>
    class FileData
    {
        public string Tag { get; set; }
        public List<string> Parameters { get; set; }
        public List<string> Targets { get; set; }
        public List<string> Files { get; set; }
        public bool IsOrdered { get; set; }

        public FileData()
        {
            Parameters = null; // list of file[path] names supplied by user 
            Files = null;      // List of merge macro files in processing order
            Targets = null;    // List of fully qualified file names
            IsOrdered = false; // Flag that order of processing is important
            Tag = null;        // string prepended to loaded LOG file names
        }

        /// <summary>
        /// True only when Files exists and holds at least one entry; a null list and an empty list
        /// both count as no files.
        /// </summary>
        public bool HasFiles
        {
            get 
            {
                if (Files != null)
                {
                    if (Files.Count > 0)
                        return (true);

                }
                return (false);
            }
        }

        /// <summary>
        /// Returns the trailing file name or pattern, or null for null or empty input, for a path
        /// ending in a backslash such as C:\logs\, and for text Path.GetFileName rejects with
        /// ArgumentException.
        /// </summary>
        private string GetFilePart(string path)
        {
            string file;
            if (!string.IsNullOrEmpty(path))
            {
                if (path[path.Length - 1] == '\\')
                    return (null);

                try
                {
                    file = System.IO.Path.GetFileName(path);
                }
                catch (ArgumentException)
                {
                    file = null;
                }
            }

            else
            {
                return (null);
            }

            return (file);
        }

        /// <summary>
        /// Returns the directory part, for example C:\logs from C:\logs\*.log; the result may still
        /// be relative, so callers pass it through Path.GetFullPath. Null or empty input and
        /// ArgumentException give null.
        /// </summary>
        private string GetPathPart(string path)
        {
            string pathOnly;
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    pathOnly = System.IO.Path.GetDirectoryName(path);
                    // A bare file name lies in the current folder, as ExternalFiles.List takes it.
                    if (pathOnly == string.Empty) pathOnly = System.IO.Directory.GetCurrentDirectory();
                }
                catch (ArgumentException)
                {
                    pathOnly = null;
                }
            }
            else
            {
                return (null);
            }

            return (pathOnly);
        }

        /// <summary>
        /// Single-value form: Parameters gets one entry, and when the argument was not set nothing
        /// is done, leaving every list null.
        /// </summary>
        public FileData(MsgFlag flag, ArgString fileParam, bool isOrdered, bool isFirst, string tagName)
        {
            Tag = tagName; //------------------

            //### common initialization
            Files = null;
            Parameters = null;
            Targets = null;

            if (fileParam.IsSet)
            {
                Parameters = new List<string>();
                Parameters.Add(fileParam.Value);

                //# verify parameter
                string path = GetPathPart(Parameters.First());
                string file = GetFilePart(Parameters.First());

                // An invalid path returns before Targets or Files are built, so HasFiles is false
                // and only Parameters holds the rejected value.
                if (path == null || file == null)
                {
                    MsgList.WriteLine(flag, MsgElement.Severity.Error, null, "{0} is not a valid windows path", Parameters.First());
                    return;
                }

                //# assure there are files to process
                Targets = new List<string>();
                // Rebuilds an absolute target from the validated parts; logs\*.log with current
                // folder C:\work becomes C:\work\logs\*.log.
                Targets.Add(string.Format("{0}\\{1}", System.IO.Path.GetFullPath(path), file));

                if (isOrdered)
                {
                    OrderedFileList ofl = new OrderedFileList();
                    // The raw parameter, not the absolute target, is passed to the lister along
                    // with the tag and message flag.
                    Files = ofl.List(Parameters.First(), Tag, flag);
                }
                else
                {
                    Files = ExternalFiles.List(Parameters.First(), Tag, flag, isFirst);
                }

                if (Files == null || Files.Count == 0)
                {
                    // isFirst switches the wording between one file and several, giving "the LOG
                    // file" versus "any LOG files" for tag LOG.
                    string which = (isFirst) ? "the" : "any";
                    string s = (isFirst) ? "" : "s";

                    MsgList.WriteLine(flag, MsgElement.Severity.Warning, null, "Could not find {0} {1} file{2} to process in {3}\\{4}",
                        which, Tag, s, System.IO.Path.GetFullPath(path), file);
                }
            }
        }

        /// <summary>
        /// List form: every non-empty entry is validated and its absolute form kept in Targets;
        /// null or empty entries are skipped here but stay in Parameters.
        /// </summary>
        public FileData(MsgFlag flag, ArgStringList fileParam, bool isOrdered, bool isFirst, string tagName)
        {
            Tag = tagName; //------------------
            
            //### common initialization
            Files = null;
            Parameters = null;
            Targets = null;

            List<string> fullPaths = new List<string>();

            if (fileParam.IsSet)
            {
                Parameters = fileParam.Value;
                bool errors = false;

                //# verify parameters

                Targets = new List<string>();

                string path;
                string file;

                foreach (string p in Parameters)
                {
                    if (p != null && p.Length > 0)
                    {
                        path = GetPathPart(p);
                        file = GetFilePart(p);

                        // A bad entry is reported and skipped, so every invalid entry gets its own
                        // error before the check below.
                        if (path == null || file == null)
                        {
                            MsgList.WriteLine(flag, MsgElement.Severity.Error, null, "{0} is not a valid windows path", p);
                            errors = true;
                            continue;    
                        }

                        fullPaths.Add(string.Format("{0}\\{1}", System.IO.Path.GetFullPath(path), file));
                        Targets.Add(fullPaths.Last());

                    }
                }

                // Any invalid entry cancels listing for the whole argument; Targets keeps the
                // valid entries already added, but Files stays null.
                if (errors)
                {
                    Files = null;
                    return;
                }

                if (isOrdered)
                {
                    OrderedFileList ofl = new OrderedFileList();
                    Files = ofl.List(Parameters, Tag, flag);
                }
                else
                {
                    Files = ExternalFiles.List(Parameters, Tag, flag, isFirst);
                }

                if (Files == null || Files.Count == 0)
                {
                    string which = (isFirst) ? "the" : "any";
                    string s = (isFirst) ? "" : "s";

                    string warn = string.Format("Could not find {0} {1} file{2} to process in",
                        which, Tag, s);

                    // One warning line is written per validated target, e.g. "Could not find any
                    // LOG files to process in C:\work\logs\*.log".
                    foreach (string i in fullPaths)
                    {
                         MsgList.WriteLine(flag, MsgElement.Severity.Warning, null, "{0} {1}", warn, i);
                    }

                }
            }
        }
    }
}
