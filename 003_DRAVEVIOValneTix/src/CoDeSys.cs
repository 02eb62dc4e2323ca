/*
 * Starts the application and handles crashes. Main calls Run, which registers a process-wide
 * unhandled-exception handler and shows a please-wait window while the component manager
 * initializes on a worker thread. Run then applies the startup UI culture and takes a profile from
 * the "profile" command-line option or from a selection dialog. Next it builds the system
 * instances behind a splash screen and runs the main frame's message loop. Any unhandled exception
 * ends in OnUnhandledException, which offers to mail a bug report and to restart, then exits with
 * code 1.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Windows.Forms;

using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.MessageBoxes;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using static _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.PInvoke;
using _3S.CoDeSys.Utilities;
using DRAVEVIO.ValneTix.Properties;

namespace DRAVEVIO.ValneTix
{
    internal class CoDeSys
    {
        #region [Fields]

        /// <summary>
        /// Type identifier passed to the component manager to create the main frame.
        /// </summary>
        private static readonly Guid GUID_FRAME = new Guid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}");

        private static readonly string CMDLINE_OPTION_PROFILE = "profile";

        private ResourceManager _resourceMgr = new ResourceManager(typeof(CoDeSys));

        /// <summary>
        /// Assigned on the initialization thread and read by the main thread only after that thread
        /// has ended; the crash handler also reads it.
        /// </summary>
        private ComponentManager4 _componentMgr;

        private string _stProfile;

        #endregion

        #region [Methods]

        private void Run(string[] args)
        {
            // Registered before any other step so that failures during startup are reported too.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

            PleaseWaitForm pleaseWait = null;

            try
            {
                pleaseWait = new PleaseWaitForm();
                pleaseWait.Show();

                Thread initCompileMgr = new Thread(new ThreadStart(InitializeComponentManager));
                initCompileMgr.Name = "Initialize Component Manager";
                initCompileMgr.Start();

                // Pumping messages while the worker runs keeps the please-wait window painting and
                // its animation timer ticking. The loop ends when the worker thread ends.
                while (initCompileMgr.IsAlive)
                {
                    Application.DoEvents();
                }
            }
            finally
            {
                if (pleaseWait != null) pleaseWait.Close();
            }

            // The startup culture is only known once the component manager exists, so it is
            // applied here, before any later window is created.
            if (!_componentMgr.SameStartupCultureAsOS)
                Thread.CurrentThread.CurrentUICulture = _componentMgr.SpecificStartupCulture;

            CommandLine cmdLine = new CommandLine();
            _stProfile = (string)cmdLine.GetOptionValue(CMDLINE_OPTION_PROFILE);

            // Without the option the user picks a profile. Cancelling returns from Run, and Main
            // then exits with code 0.
            if (_stProfile == null)
            {
                SelectProfileDialog dialogSelectProfile = new SelectProfileDialog();

                if (dialogSelectProfile.ShowDialog() == DialogResult.OK)
                    _stProfile = dialogSelectProfile.Profile;
                else
                    return;
            }

            // The setter throws for a profile it rejects; the error message names the profile and
            // startup stops.
            try
            {
                _componentMgr.ActiveProfileName = _stProfile;
            }
            catch
            {
                string stMessage = string.Format(_resourceMgr.GetString("InvalidProfile"), _stProfile);
                DisplayMessage.Error(stMessage);
                return;
            }

            Debug.Assert(_componentMgr.ActiveProfile != null);

            Splasher.Show();

            // The callback runs for each created type and updates the splash screen's progress.
            _componentMgr.CreateSystemInstances(new CreateSystemInstancesCallback(OnCreateSystemInstances));

            try
            {
                Form frm = null;
                try
                {
                    Engine.Initialize();
                    Engine.Frame = (IFrame)_componentMgr.CreateInstance(GUID_FRAME);
                    Splasher.Close();
                    frm = Engine.Frame.Form;
                    frm.Activate();
                    frm.Focus();
                    frm.BringToFront();
                }
                catch (Exception ex)
                {
                    string stError = _resourceMgr.GetString("FrameInstantiationFailed");
                    DisplayMessage.Error(string.Format(stError, ex.Message));
                    Engine.Shutdown();
                    return;
                }

                // Application.Run blocks until the frame closes, after which the finally block
                // shuts the engine down.
                if (frm != null) Application.Run(frm);
            }
            finally
            {
                Engine.Shutdown();
            }
        }

        /// <summary>
        /// Runs on the worker thread started by Run. If plug-in cache initialization reports that
        /// activation is needed, the process relaunches itself with the same command line and exits
        /// at once.
        /// </summary>
        private void InitializeComponentManager()
        { 
            _componentMgr = new ComponentManager5();


            bool bActivationNeeded = false;

            _componentMgr.InitializePlugInCache(null, out bActivationNeeded);

            if (bActivationNeeded)
            {
                StringBuilder sb = new StringBuilder();

                try
                {
                    CommandLine cmdLine = new CommandLine();

                    if (cmdLine.Options != null)
                    {
                        foreach (string stOption in cmdLine.Options)
                        {
                            // Options are rebuilt as --name="value", switches as --name and
                            // subjects in quotes; for example, option profile with value P becomes
                            // --profile="P". If reading the command line fails, the relaunch uses
                            // whatever was collected so far.
                            sb.AppendFormat(" --{0}=\"{1}\"", stOption, cmdLine.GetOptionValue(stOption));
                        }
                    }

                    if (cmdLine.Switches != null)
                    {
                        foreach (string stSwitch in cmdLine.Switches)
                        {
                            sb.AppendFormat(" --{0}", stSwitch);
                        }
                    }

                    if (cmdLine.Subjects != null)
                    {
                        foreach (string stSubject in cmdLine.Subjects)
                        {
                            sb.AppendFormat(" \"{0}\"", stSubject);
                        }
                    }
                }
                catch { }

                Process.Start(Application.ExecutablePath, sb.ToString());
                // Exit ends the whole process from this worker thread, so Run never gets past its
                // wait loop.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// A null plug-in name leaves the job text empty, and the counters pass straight to the
        /// splash screen.
        /// </summary>
        private void OnCreateSystemInstances(PlugInName name, Guid typeGuid, int nCurrentType, int nTotalTypes)
        {
            Debug.Assert(_componentMgr != null);

            string stCurrentJob = string.Empty;

            if (name != null)
            {
                PlugInInformation plugInInformation = _componentMgr.PlugInCache.GetPlugInInformation(name);
                stCurrentJob = plugInInformation.Title;
            }

            string stProfile = _stProfile;

            Splasher.SetStatusInfo(stProfile, stCurrentJob, nCurrentType, nTotalTypes);
        }

        /// <summary>
        /// Runs for an unhandled exception on any thread. The report needs _componentMgr, so an
        /// exception raised before initialization has assigned it makes the BugReport constructor
        /// throw ArgumentNullException. Failures while sending or restarting each show an error
        /// box, and the temporary report files are deleted before the exit.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ComponentManager.Singleton.NotifyUnhandledException(e);

            Exception ex = (Exception)e.ExceptionObject;

            // collect all relevant information
            BugReport bugReport = new BugReport(ex, _componentMgr);

            CrashDialog dialogCrash = new CrashDialog();
            dialogCrash.SetBugReport(bugReport);

            if (dialogCrash.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    bugReport.SendTo("Example Vendor - Technical Support", "support@vendor.example");
                }
                catch (Exception ex2)
                {
                    MessageBox.Show(ex2.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The new process is started from this assembly's location before the current one
            // exits.
            if (dialogCrash.Restart)
            {
                try
                {
                    string exePath = Assembly.GetExecutingAssembly().Location;
                    ProcessStartInfo psi = new ProcessStartInfo(exePath);
                    psi.WindowStyle = ProcessWindowStyle.Normal;
                    Process.Start(psi);
                }
                catch (Exception ex2)
                {
                    MessageBox.Show(ex2.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // clean up
            bugReport.Dispose();

            Environment.Exit(1);
        }

        /// <summary>
        /// Windows Forms and the dialogs need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            CoDeSys app = new CoDeSys();
            app.Run(args);
            // Exit ends the process even if other threads are still running.
            Environment.Exit(0);
        }

        #endregion
    }
}
