/*
 * Opens a URL in the system's default browser and can watch the launched process until it ends.
 * The browser comes from the registry's http open command, or the bare name "iexplore" when none
 * is found. Get replaces the static Current instance, and Start asks for confirmation, then
 * launches the browser. When checkWorking was set, Start also starts a background thread that
 * polls the process every 15 seconds and raises OnStopping once the process is gone. Each instance
 * keeps at most one watcher thread, because a new watched Start aborts the previous one.
 */
#region

using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

#endregion

namespace fax.Classes
{
    public class BrowserProcess
    {
        #region Delegates and Events

        /// <summary>
        /// Raised on the watcher thread, not the UI thread, once the launched process can no longer
        /// be found or has exited.
        /// </summary>
        public event DelegateStoppingBrowserProcess OnStopping;

        #endregion

        #region Fields

        private string url;
        /// <summary>
        /// When true, Start passes the new process id to a polling thread after a successful
        /// launch.
        /// </summary>
        private bool checkWorking;

        /// <summary>
        /// Polling thread for the launched process; replaced on each watched Start and aborted by
        /// End.
        /// </summary>
        private Thread thread;

        #endregion

        #region Properties

        /// <summary>
        /// Last instance made by Get; earlier instances are not stopped when it is replaced.
        /// </summary>
        public static BrowserProcess Current { get; private set; }

        #endregion

        #region Methods

        public static BrowserProcess Get(string url, bool checkWorking)
        {
            Current = new BrowserProcess(url, checkWorking);
            return Current;
        }

        private BrowserProcess(string url, bool checkWorking)
        {
            this.url = url;
            this.checkWorking = checkWorking;
        }

        public void Start(string message)
        {
            // An empty message skips the dialog; otherwise any answer other than OK cancels the
            // launch.
            if (message != "" && MessageBox.Show(message, "Information", MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Asterisk) != DialogResult.OK)
                return;

            var browser = GetBrowserPath();
            // An empty path means no registry entry or a read error, so the bare name is left to
            // the system to resolve.
            if (browser == string.Empty)
                browser = "iexplore";

            var proc = new Process();
            proc.StartInfo = new ProcessStartInfo(browser);
            // The arguments ask for a new window; for a path containing "chrome" the URL becomes
            // -new-window "url".
            proc.StartInfo.Arguments = GetArguments(url, browser);
            try
            {
                // A failed launch is silent: no message is shown and no watcher is started.
                proc.Start();
            }
            catch
            {
                return;
            }
            if (checkWorking)
                CheckedState(proc.Id);
        }

        private void CheckedState(int processId)
        {
            // Aborting the earlier watcher keeps a single polling thread per instance.
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            thread = new Thread(_timer_Tick);
            thread.Start(processId);
        }

        /// <summary>
        /// Despite its name this is a thread loop, not a timer callback: it looks the id up, ends
        /// through End when the lookup throws ArgumentException or the process has exited, and
        /// otherwise sleeps.
        /// </summary>
        private void _timer_Tick(object processId)
        {
            while (true)
            {
                // The id arrives boxed as object because it is passed through Thread.Start.
                var pid = Convert.ToInt32(processId);
                Process proc = null;
                try
                {
                    proc = Process.GetProcessById(pid);
                }
                catch (ArgumentException)
                {
                    End();
                    break;
                }
                // Mono still finds a child that has exited, and says so in HasExited
                if (proc == null || proc.HasExited)
                {
                    End();
                    break;
                }
                // Waits 15000 ms between checks, so OnStopping may fire up to about 15 seconds
                // after the browser closes.
                Thread.Sleep(15000);
            }
        }

        /// <summary>
        /// Runs on the watcher thread itself; handlers of OnStopping run before the abort of that
        /// same thread.
        /// </summary>
        void End()
        {
            if (OnStopping != null)
                OnStopping();
            thread.Abort();
            thread = null;
        }

        /// <summary>
        /// Tries HKCR\HTTP\shell\open\command first, then the per-user UrlAssociations\http key,
        /// and reads the key's default value. The result is lowercased, has its quotes removed and
        /// is cut after ".exe". Any exception gives an empty string.
        /// </summary>
        string GetBrowserPath()
        {
            var browserPath = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http",
                        false);
                if (key != null)
                {
                    // GetValue(null) reads the key's default value, which usually holds the
                    // executable followed by its arguments.
                    browserPath = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                    if (!browserPath.EndsWith("exe"))
                    {
                        // Keeps the text through the last ".exe"; for "c:\b\app.exe -url %1" the
                        // index is 8, plus 4 gives 12, leaving "c:\b\app.exe".
                        var exeEnd = browserPath.LastIndexOf(".exe") + 4;
                        browserPath = browserPath.Substring(0, exeEnd);
                    }
                    key.Close();
                }
            }
            catch
            {
                if (key != null)
                    key.Close();
                return string.Empty;
            }
            return browserPath;
        }

        /// <summary>
        /// Matched by substring of the lowercased path, in the order iexplore, opera, chrome,
        /// firefox; any other browser gets only the quoted URL.
        /// </summary>
        string GetArguments(string url, string browser)
        {
            if (browser.ToLower().IndexOf("iexplore") > -1)
                return "-new \"" + url + "\"";
            if (browser.ToLower().IndexOf("opera") > -1)
                return "-newwindow \"" + url + "\"";
            if (browser.ToLower().IndexOf("chrome") > -1)
                return "-new-window \"" + url + "\"";
            if (browser.ToLower().IndexOf("firefox") > -1)
                return "-new-window \"" + url + "\"";
            return "\"" + url + "\"";
        }

        #endregion
    }
}
