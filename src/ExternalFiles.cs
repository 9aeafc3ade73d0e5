/*
 * Base for importers of external files: it finds files by path pattern, checks that a file exists,
 * and writes the shared group, section and error output through MsgList. Subclasses override
 * Process. They call GroupHeading first, which returns false when there is nothing to do, then a
 * section heading per file, and GroupFooting on success. Each helper flushes MsgList itself, so
 * output appears as soon as it is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvonor.DataCache;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;
using Ionic.Zip;
using System.IO;
using Lanvonor.Extensions;

namespace Lanvonor
{
    abstract class ExternalFiles : IExternalFiles
    {
        /// <summary>
        /// The default does nothing and reports failure; concrete importers override it.
        /// </summary>
        public virtual bool Process(Data data, List<String> files, MsgFlag flag)
        {
            return false;
        }
        /// <summary>
        /// Null or empty input gives null, and any path whose directory is missing makes the whole
        /// result null. Otherwise the matches are concatenated in path order. With firstOnly, each
        /// path is trimmed to its first match and then only the first overall is kept.
        /// </summary>
        public static List<String> List(List<String> paths, String tag, MsgFlag flag, bool firstOnly = false)
        {
            if (paths == null || paths.Count == 0)
            {
                return null;
            }
            List<String> found = new List<String>();
            List<String> temp = null;
            foreach(String path in paths)
            {
                if ((temp = List(path, tag, flag, firstOnly)) == null)
                {
                    return null;
                }
                found.AddRange(temp);
            }
            if (firstOnly && found.Count > 1)
            {
                return new List<String> {found.First()};
            }
            return found;
        }
        /// <summary>
        /// The directory part of the path is searched, or the current directory if there is none.
        /// The file-name part, which may contain wildcards, is the search pattern, for example
        /// "cfg\*.zip" for zip files directly in cfg. No match gives an empty list, not null.
        /// </summary>
        public static List<String> List(String path, String tag, MsgFlag flag, bool firstOnly = false)
        {
            String func = "";
            String dir = Path.GetDirectoryName(path);
            if (dir == null || dir.Length == 0)
            {
                dir = Directory.GetCurrentDirectory();
            }
            if (!Directory.Exists(dir))
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "When looking for {0} files, could not find the directory {1} of the file path {2}", tag, dir, path);
                MsgList.SFlush();
                return null;
            }
            List<String> found = Directory.GetFiles(dir, Path.GetFileName(path), SearchOption.TopDirectoryOnly).ToList();
            if (firstOnly && found.Count > 1)
            {
                return new List<String> { found.First() };
            }
            return found;
        }
        /// <summary>
        /// Gives a single-item list for an existing file, or null after writing an error with the
        /// full path.
        /// </summary>
        public static List<String> Check(String fileName, String tag, MsgFlag flag)
        {
            String func = "";

            if (!File.Exists(fileName))
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Error, func, "When looking for {0} files, could not find the file {1} ", tag, Path.GetFullPath(fileName));
                MsgList.SFlush();
                return null;
            }
            else
            {
                return new List<String> { fileName };
            }
        }
        /// <summary>
        /// Writes the group banner and a count line, for example "Processing 3 files from
        /// &lt;dir&gt;\". With zero files it adds a note and returns false so callers stop early.
        /// </summary>
        public bool GroupHeading(int numFiles, String tag, String source, MsgFlag flag)
        {
            Separators.GenericSection(flag, Separators.Type.Group, 0, 2, String.Format("{0} File{1}", tag, numFiles > 1 ? "s" : "", source), true);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "Processing {0} file{1} from {2}\\", numFiles, numFiles > 1 ? "s" : "", source);
            if (numFiles == 0)
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Normal, "(No files found to Process)");
                MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            }
            MsgList.SFlush();
            return (numFiles > 0);
        }
        public void SectionHeading(String tag, String fileName, MsgFlag flag, int indent = 0)
        {
            Separators.GenericSection(flag, Separators.Type.Section, indent, 2, String.Format("{0} {1}", tag, Path.GetFullPath(fileName)), true);
        }
        public void SubSectionHeading(String tag, MsgFlag flag, int indent = 0)
        {
            Separators.GenericSection(flag, Separators.Type.SubSection, indent, 2, tag, true);
        }
        /// <summary>
        /// The tag fills the first placeholder, giving lines such as "Finished processing EGD
        /// Configuration files"; the "s" is added only when there is more than one file.
        /// </summary>
        public void GroupFooting(int numFiles, String tag, MsgFlag flag)
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "Finished processing {0} file{1}", tag, numFiles > 1 ? "s" : "");
            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.SFlush();
        }
        /// <summary>
        /// Surrounds the error with blank lines and flushes at once, so it is visible even if the
        /// caller stops right after.
        /// </summary>
        public void FailedToProcess(String functionName, String msg, MsgFlag flag)
        {
            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.WriteLine(flag, MsgElement.Severity.Error, functionName, msg);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            MsgList.SFlush();
        }
    }
}
