/*
 * Runs the splash form on its own background STA thread with its own message loop, so the main
 * thread can keep working while the form is shown. Show starts that thread only once, and
 * SetStatusInfo forwards progress to the form. Close runs the form's Close on the form's thread,
 * then clears the state so that a later Show can start again.
 */
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Reflection;
using System.IO;

using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.MessageBoxes;

namespace DRAVEVIO.ValneTix
{
    internal class Splasher
    {
        #region [Fields]

        private static SplashForm _form;
        private static Thread _thread;

        #endregion

        #region [Methods]

        public static void Show()
        {
            // A Show call before Close has run is ignored.
            if (_thread != null) return;

            _thread = new Thread(new ThreadStart(ThreadProc));
            _thread.IsBackground = true;
            _thread.ApartmentState = ApartmentState.STA;
            _thread.Start();
            // Waits until the form's window exists, so that status updates and Close reach it.
            while (_form == null || !_form.IsHandleCreated) Thread.Sleep(10);
        }

        public static void Close()
        {
            if (_form == null || _thread == null) return;

            try
            {
                // Invoke runs Close on the form's own thread; any error, such as the form already
                // being gone, is ignored.
                _form.Invoke(new MethodInvoker(_form.Close));
            }
            catch { }
            _form = null;
            _thread = null;
        }

        public static void SetStatusInfo(string stProfile, string stCurrentJob, int nCompletedJobs, int nTotalJobs)
        {
            if (_form == null) return;
            _form.SetStatusInfo(stProfile, stCurrentJob, nCompletedJobs, nTotalJobs);
        }

        private static void ThreadProc()
        {
            _form = new SplashForm();
            // The image path is the entry executable's path with its extension replaced by ".gif".
            _form.Initialize(Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".gif"));
            Application.Run(_form);
        }

        #endregion
    }
}
