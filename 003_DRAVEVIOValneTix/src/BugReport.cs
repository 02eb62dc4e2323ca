/*
 * Collects crash diagnostics into three temporary files and mails them as one zip attachment
 * through Simple MAPI. The constructor writes all three at once: a text dump of the exception
 * chain, a list of environment and plug-in versions, and a capture of the screen.
 * SetUserDescription may be called before SendTo to supply the mail body. SendTo packs the files
 * into a temporary zip, opens the mail client's compose window, and then releases every native
 * block and the zip. Dispose, or the finalizer if Dispose is never called, deletes the three
 * files.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;

using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Compression;
using _3S.CoDeSys.PInvoke;

namespace DRAVEVIO.ValneTix
{
    public class BugReport : IDisposable
    {
        #region [Fields]

        string _stExceptionFile;
        string _stVersionsFile;
        string _stScreenshotFile;

        /// <summary>
        /// Set once the files are deleted, so repeated Dispose calls or a Dispose followed by
        /// finalization delete nothing twice.
        /// </summary>
        bool _bDisposed;

        /// <summary>
        /// Starts empty so that a report sent without a description still has a non-null body text.
        /// </summary>
        string _stUserDescription = string.Empty;

        #endregion

        #region [Constructor, destructor]

        /// <summary>
        /// Both arguments are checked before any file is written, so a null argument leaves no
        /// temporary files behind.
        /// </summary>
        public BugReport(Exception ex, ComponentManager componentMgr)
        {
            if (ex == null) throw new ArgumentNullException("ex");
            if (componentMgr == null) throw new ArgumentNullException("componentMgr");

            _stExceptionFile = CreateExceptionFile(ex);
            _stVersionsFile = CreateVersionsFile(componentMgr);
            _stScreenshotFile = CreateScreenshotFile();
        }

        ~BugReport()
        {
            Dispose(false);
        }

        #endregion

        #region [IDisposable Members]

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region [Methods]

        /// <summary>
        /// The files are deleted on both the explicit and the finalizer path, because file paths
        /// are the only resources held.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (File.Exists(_stExceptionFile)) File.Delete(_stExceptionFile);
                if (File.Exists(_stVersionsFile)) File.Delete(_stVersionsFile);
                if (File.Exists(_stScreenshotFile)) File.Delete(_stScreenshotFile);
                _bDisposed = true;
            }
        }

        /// <summary>
        /// A null description is rejected, which keeps the mail body non-null; an empty string is
        /// allowed.
        /// </summary>
        public void SetUserDescription(string stUserDescription)
        {
            if (stUserDescription == null) throw new ArgumentNullException("stUserDescription");
            _stUserDescription = stUserDescription;
        }

        /// <summary>
        /// Builds a message with one recipient and one attachment and hands it to the default mail
        /// client. Every native block is allocated inside try and released in finally whatever the
        /// outcome. The zip is deleted only after MAPISendMail has returned, because the client
        /// reads the attachment from disk during that call.
        /// </summary>
        public void SendTo(string stName, string stAddress)
        {
            string stFile = Path.ChangeExtension(Path.GetTempFileName(), ".zip");
            string[] fileNames = new string[] { _stExceptionFile, _stVersionsFile, _stScreenshotFile };
            // Entry names pair with fileNames by position: the exception dump becomes "Exception",
            // the version list "Versions" and the capture "Screenshot.bmp".
            string[] entryNames = new string[] { "Exception", "Versions", "Screenshot.bmp" }; 

            ZipHelper.Pack(stFile, fileNames, entryNames,9 );

            // Records whether MAPIInitialize succeeded, so that the finally block calls
            // MAPIUninitialize only after a successful initialize.
            bool bMapiInitialized = false;

            IntPtr ptrOriginator = IntPtr.Zero;
            IntPtr ptrRecipients = IntPtr.Zero;
            IntPtr ptrFileDescriptions = IntPtr.Zero;
            IntPtr ptrMessage = IntPtr.Zero;

            try
            {
                uint hr = 0;

                hr = Mapi32.MAPIInitialize(IntPtr.Zero);
                if (hr != 0) throw new ApplicationException(string.Format("Could not initialize the MAPI subsystem. (Reason: {0})", hr));
                bMapiInitialized = true;

                MapiRecipDesc recipOriginator = new MapiRecipDesc();
                recipOriginator.ulRecipClass = (uint)MapiRecipClass.MAPI_ORIG;
                ptrOriginator = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiRecipDesc)));
                Marshal.StructureToPtr(recipOriginator, ptrOriginator, false);

                MapiRecipDesc recipTo = new MapiRecipDesc();
                recipTo.ulRecipClass = (uint)MapiRecipClass.MAPI_TO;
                recipTo.lpszName = stName;
                // The "SMTP:" prefix marks the address type for MAPI.
                recipTo.lpszAddress = "SMTP:" + stAddress;

                ptrRecipients = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiRecipDesc)));
                Marshal.StructureToPtr(recipTo, ptrRecipients, false);

                MapiFileDesc fd = new MapiFileDesc();
                // All bits set is read by MAPI as -1, which means the attachment is not placed at
                // a position inside the note text.
                fd.nPosition = uint.MaxValue;
                fd.lpszFileName = "BugReport.zip";
                // GetTempFileName may return a short 8.3 path, so the path is expanded before the
                // mail client reads the file.
                fd.lpszPathName = GetLongPathName(stFile);

                ptrFileDescriptions = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDesc)));
                Marshal.StructureToPtr(fd, ptrFileDescriptions, false);

                MapiMessage msg = new MapiMessage();
                msg.lpszSubject = "CoDeSys Bug Report";
                msg.lpszNoteText = _stUserDescription;
                msg.lpOriginator = ptrOriginator;
                msg.nRecipCount = 1;
                msg.lpRecips = ptrRecipients;
                msg.nFileCount = 1;
                msg.lpFiles = ptrFileDescriptions;

                ptrMessage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiMessage)));
                Marshal.StructureToPtr(msg, ptrMessage, false);

                // MAPI_LOGON_UI allows a logon prompt if one is needed, and MAPI_DIALOG shows the
                // compose window instead of sending silently.
                hr = Mapi32.MAPISendMail(0, 0, ptrMessage, (uint)(MapiFlags.MAPI_LOGON_UI | MapiFlags.MAPI_DIALOG), 0);
                // A result of 1 is MAPI_USER_ABORT, so closing the compose window without sending
                // is not treated as an error. Any other nonzero code becomes an
                // ApplicationException after the finally block has cleaned up.
                if (hr != 0 && hr != 1) throw new ApplicationException(string.Format("Could not send the mail using MAPI. (Reason: {0})", hr));
            }
            finally
            {
                // DestroyStructure frees the strings that StructureToPtr marshaled into a block,
                // and FreeHGlobal then frees the block. The message block holds only pointers to
                // the other blocks, so those blocks are freed separately.
                if (ptrFileDescriptions != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(ptrFileDescriptions, typeof(MapiFileDesc));
                    Marshal.FreeHGlobal(ptrFileDescriptions);
                }
                if (ptrRecipients != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(ptrRecipients, typeof(MapiRecipDesc));
                    Marshal.FreeHGlobal(ptrRecipients);
                }
                if (ptrOriginator != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(ptrOriginator, typeof(MapiRecipDesc));
                    Marshal.FreeHGlobal(ptrOriginator);
                }
                if (ptrMessage != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(ptrMessage, typeof(MapiMessage));
                    Marshal.FreeHGlobal(ptrMessage);
                }
                if (bMapiInitialized) Mapi32.MAPIUninitialize();
                if (File.Exists(stFile)) File.Delete(stFile);
            }
        }

        /// <summary>
        /// Writes a header with the creation date, then one block per exception from the outermost
        /// to the innermost, each followed by a dashed separator. An exception with one inner
        /// exception therefore yields two blocks. The writer is closed in finally even if a write
        /// throws.
        /// </summary>
        private static string CreateExceptionFile(Exception ex)
        {
            Debug.Assert(ex != null);
            StreamWriter sw = null;

            try
            {
                string stFile = Path.GetTempFileName();

                sw = File.CreateText(stFile);

                sw.WriteLine("--------------------------------------------------------------------------------");
                sw.WriteLine(" CoDeSys Exception File ");
                sw.WriteLine(" Created at: {0} ", DateTime.Now.ToLongDateString());
                sw.WriteLine("--------------------------------------------------------------------------------");

                while (ex != null)
                {
                    sw.Write(GetExceptionInfo(ex));
                    sw.WriteLine("- - - - - - - - - -");
                    ex = ex.InnerException;
                }

                return stFile;
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }

        /// <summary>
        /// Trim strips whitespace around the whole trace before the three-space prefix is added. As
        /// a result only the first trace line gets that prefix, while the other lines keep their
        /// own indentation. An exception that was never thrown has a null trace and yields an empty
        /// trace line.
        /// </summary>
        private static string GetExceptionInfo(Exception ex)
        {
            Debug.Assert(ex != null);

            string stStackTrace = string.Empty;

            if (ex.StackTrace != null)
                stStackTrace = "   " + ex.StackTrace.Trim();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Type:       {0}" + Environment.NewLine, ex.GetType().AssemblyQualifiedName);
            sb.AppendFormat("Message:    {0}" + Environment.NewLine, ex.Message);
            sb.AppendFormat("Source:     {0}" + Environment.NewLine, ex.Source);
            sb.AppendFormat("Stack trace:" + Environment.NewLine + "{0}" + Environment.NewLine, stStackTrace);

            return sb.ToString();
        }

        /// <summary>
        /// Writes the active profile name and the OS and runtime versions. It then writes one
        /// dotted line per plug-in, giving its title and the version that the active profile's
        /// constraint selects from the installed versions.
        /// </summary>
        private static string CreateVersionsFile(ComponentManager componentMgr)
        {
            Debug.Assert(componentMgr != null);
            StreamWriter sw = null;

            try
            {
                string stFile = Path.GetTempFileName();

                sw = File.CreateText(stFile);

                sw.WriteLine("--------------------------------------------------------------------------------");
                sw.WriteLine(" CoDeSys Versions File ");
                sw.WriteLine(" Created at: {0} ", DateTime.Now.ToLongDateString());
                sw.WriteLine("--------------------------------------------------------------------------------");

                sw.WriteLine(TabbedOutput("Startup profile:", componentMgr.ActiveProfileName));
                sw.WriteLine(TabbedOutput("OS version:", Environment.OSVersion.ToString()));
                sw.WriteLine(TabbedOutput(".NET version:", Environment.Version.ToString()));

                sw.WriteLine("- - - - - - - - - -");

                foreach (Guid typeGuid in componentMgr.PlugInCache.GetPlugInsFast())
                {
                    // A failure for one plug-in is swallowed, so it drops only that plug-in's line
                    // and the rest of the list is still written.
                    try
                    {
                        System.Collections.Generic.IEnumerable<Version> versions = componentMgr.PlugInCache.GetPlugInVersionsFast(typeGuid);
                        VersionConstraint vc = componentMgr.ActiveProfile.GetVersionConstraint(typeGuid);
                        // Plug-ins with no installed versions, or with no constraint in the active
                        // profile, are left out.
                        if (versions == null || vc == null) continue;

                        Version version = vc.FindVersionFast(versions);
                        if (version == null) continue;

                        PlugInName name = new PlugInName(typeGuid, version);
                        PlugInInformation plugInInfo = componentMgr.PlugInCache.GetPlugInInformation(name);

                        sw.WriteLine(TabbedOutput(plugInInfo.Title, version.ToString()));
                    }
                    catch { }
                }

                return stFile;
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }

        /// <summary>
        /// Copies a rectangle the size of the primary screen, starting at the display origin, into
        /// a bitmap through a display device context and BitBlt with SRCCOPY. The bitmap is then
        /// saved to a new temporary file.
        /// </summary>
        private static string CreateScreenshotFile()
        {
            IntPtr hdc = Gdi32.CreateDC("DISPLAY", null, null, IntPtr.Zero);
            Graphics g = Graphics.FromHdc(hdc);
            Bitmap bmp = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, g);
            Graphics gDst = Graphics.FromImage(bmp);

            IntPtr hdcDst = gDst.GetHdc();
            hdc = g.GetHdc();

            Gdi32.BitBlt(hdcDst, 0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, hdc, 0, 0, (uint)TernaryRasterOperations.SRCCOPY);

            gDst.ReleaseHdc(hdcDst);
            g.ReleaseHdc(hdc);

            string stFile = Path.GetTempFileName();
            bmp.Save(stFile);

            return stFile;
        }

        /// <summary>
        /// Pads the label with dots to 40 characters so that all values start in one column. For
        /// example, "OS version:" is 11 characters; with its space that makes 12, and 28 dots bring
        /// the length to 40, so the value begins after one more space. A label of 40 or more
        /// characters gets no dots.
        /// </summary>
        private static string TabbedOutput(string st1, string st2)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(st1);
            sb.Append(' ');
            while (sb.Length < 40) sb.Append('.');
            sb.Append(' ');
            sb.Append(st2);

            return sb.ToString();
        }

        /// <summary>
        /// Expands a short 8.3 path to its long form through the Windows GetLongPathName call,
        /// using a buffer of 1024 characters.
        /// </summary>
        private static string GetLongPathName(string stShortPath)
        {
            Debug.Assert(stShortPath != null);

            StringBuilder sb = new StringBuilder(1024);
            Kernel32.GetLongPathName(stShortPath, sb, (uint)sb.Capacity);

            return sb.ToString();
        }

        #endregion
    }
}
