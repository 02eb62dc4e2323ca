/*
 * Packs the top-level files of one directory into a zip on a caller's stream, and extracts a zip
 * stream's entries into a directory. Entry names are reduced to ASCII when packing, and each
 * extracted name is checked to resolve inside the target directory. Failures are reported through
 * ReportExcept rather than thrown, so an archive or extraction may be left partial.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;

using ErrorLogging;

namespace PELTELOR.ElreVia.LegacyHelper
{
    class ZipUtil
    {
        public static readonly int BUFFERSIZE = 1024 * 64;

        private static readonly byte[] s_buffer = new byte[ZipUtil.BUFFERSIZE];

        /// <summary>
        /// Subdirectories are skipped, as GetFiles lists only direct children; each file is read
        /// whole into memory and written at compression level 9.
        /// </summary>
        public static void ZipDir(string stDirectory, Stream archiveStream)
        {
            ZipOutputStream oZipStream = new ZipOutputStream(archiveStream);

            List<string> listAllFilenames = new List<string>();

            DirectoryInfo dir = new DirectoryInfo(stDirectory);
            // Runs outside the try, so a missing directory throws to the caller instead of being
            // reported.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                listAllFilenames.Add(file.FullName);
            }


            try
            {
                oZipStream.SetLevel(9);
                foreach (string filePath in listAllFilenames)
                {
                    ZipEntry oEntry = new ZipEntry(MakeValidEntryName(Path.GetFileName(filePath)));
                    oZipStream.PutNextEntry(oEntry);
                    FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    BinaryReader fileReader = new BinaryReader(fileStream);
                    oZipStream.Write(fileReader.ReadBytes((int)fileStream.Length), 0, (int)fileStream.Length);
                    fileStream.Close();
                }
            }
            catch (Exception exc)
            {
                ReportExcept.ReportException(exc, "Error in ZipUtil-ZipDir", false);
            }
            finally
            {
                // Runs even after an error, so the central directory is written for the entries
                // already added.
                oZipStream.Finish();
                oZipStream.Flush();
            }
        }

        public static void UnzipDir(string stDirectory, Stream archiveStream)
        {
            try
            {
                ZipFile zf = new ZipFile(archiveStream);
                foreach (ZipEntry entry in zf)
                {
                    BinaryReader fileReader = new BinaryReader(zf.GetInputStream(entry));
                    // Create overwrites existing files; an IOException from the path check ends
                    // the loop, so later entries are not extracted.
                    FileStream fileStream = new FileStream(GetEntryTargetPath(stDirectory, entry.Name), FileMode.Create);
                    fileStream.Write(fileReader.ReadBytes((int)entry.Size), 0, (int)entry.Size);
                    fileStream.Close();
                }
            }
            catch (Exception exc)
            {
                ReportExcept.ReportException(exc, "Error in ZipUtil-UnzipDir", false);
            }
        }
        /// <summary>
        /// Resolves the name under stDirectory's full path (the current directory when null or
        /// empty) and throws if the result does not start with that base plus a separator, ignoring
        /// case: with base C:\out, "a.txt" gives C:\out\a.txt, while "..\a.txt" gives C:\a.txt and
        /// throws.
        /// </summary>
        private static string GetEntryTargetPath(string stDirectory, string stEntryName)
        {
            string stBase = Path.GetFullPath(string.IsNullOrEmpty(stDirectory) ? "." : stDirectory);
            string stTarget = Path.GetFullPath(Path.Combine(stBase, stEntryName));
            string stPrefix = stBase.EndsWith(Path.DirectorySeparatorChar.ToString()) ? stBase : stBase + Path.DirectorySeparatorChar;
            if (!stTarget.StartsWith(stPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Archive entry '" + stEntryName + "' lies outside of the target directory.");
            }
            return stTarget;
        }

        private static string MakeValidEntryName(string stEntryName)
        {
            // Non-ASCII characters become '?' in this round trip; e.g. "Ä.txt" turns into "?.txt",
            // then "_.txt" below.
            string stValid = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(stEntryName));
            // some characters from the strange extended ASCII table are replaced with '?' which is not allowed in file names
            // exchange this characters with '_' 
            stValid = stValid.Replace('?', '_');
            return stValid;
        }


    }
}
