/*
 * Adds zip-archive helpers, built on Ionic.Zip, to the file importers. ExtractFile copies a named
 * entry into a caller's memory stream for parsing. ZipTOC renders an archive's contents as a text
 * table. Process is left returning false, so concrete importers must override it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lanvonor.DataCache;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;
using Ionic.Zip;
using System.IO;

namespace Lanvonor
{
    abstract class ExternalZipFile : ExternalFiles
    {
        /// <summary>
        /// The default reports failure; subclasses supply the real processing.
        /// </summary>
        public override bool Process(Data data, List<String> files, MsgFlag flag)
        {
            return false;
        }
        /// <summary>
        /// Returns false when the archive has no such entry; any problem opening the archive or
        /// extracting the entry surfaces as an exception. The stream is left positioned after the
        /// data, so callers must seek back to the start before reading it.
        /// </summary>
        public bool ExtractFile(String zipName, String fileName, MemoryStream stream)
        {
            using (ZipFile zip = ZipFile.Read(zipName))
            {
                ZipEntry entry = zip[fileName];
                if (entry == null) return false;
                entry.Extract(stream);
            }
            return true;
        }
        /// <summary>
        /// Builds a fixed-width listing with the time modified, uncompressed size, whole-percent
        /// compression ratio, packed size, an encryption Y/N flag and the entry name. The header is
        /// written on the first entry, so an archive with no entries returns an empty string.
        /// </summary>
        public static String ZipTOC(String file, int indent = 0)
        {
            String pad = new String(' ', indent);
            StringBuilder sb = new StringBuilder();
            using (ZipFile zip = ZipFile.Read(file))
            {
                bool first = true;
                foreach (ZipEntry e in zip)
                {
                    if (first)
                    {
                        sb.AppendLine(String.Format("{0}Zipfile: {1}", pad, zip.Name));
                        // The archive comment line appears only when the comment is non-blank.
                        if (zip.Comment != null && zip.Comment.Trim() != "")
                        {
                            sb.AppendLine(String.Format("{0}Comment {1}", pad, zip.Comment));
                        }
                        sb.AppendLine();
                        sb.AppendLine(String.Format("{0}{1,-22} {2,8}  {3,5} {4,8} {5,3} {6}",
                            pad, "Modified", "Size", "Ratio", "Packed", "pw?", "Filename"));
                        sb.AppendLine(String.Format("{0}{1}", pad, new String('-', 77)));
                        first = false;
                    }
                    sb.AppendLine(String.Format("{0}{1,-22} {2,8} {3,5:F0}% {4,8} {5,3} {6}",
                        pad, e.LastModified.ToString("yyyy-MM-dd HH:mm:ss"), e.UncompressedSize, e.CompressionRatio, e.CompressedSize,
                        e.UsesEncryption ? "Y" : "N",
                        e.FileName));
                }
            }
            return sb.ToString();
        }
    }
}
