using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using fax.Api;
using fax.Ui;

namespace fax.Classes.Misc
{
    /// <summary>
    /// Error reports and message boxes. A report that can't reach the server is kept in
    /// frmContainer.PathFileErrors and sent by SendErrorMessages at the next start.
    /// </summary>
    public static class AppUtility
    {
        private const string ReportEnd = "\n<<<end of report>>>\n";
        private static readonly object _fileLock = new object();

        public static void SendErrorMessage(string message, string subject = "")
        {
            if (WeltaLin.ApiClient.GetInstance() != null && new ErrorApi().LogError(subject, message, Environment.UserName) != null)
                return;
            lock (_fileLock)
            {
                System.IO.File.AppendAllText(frmContainer.PathFileErrors, subject + "\n" + message + ReportEnd);
            }
        }

        /// <summary>
        /// Sends the reports kept by earlier runs, once the api client is initialized
        /// </summary>
        public static void SendErrorMessages()
        {
            while (WeltaLin.ApiClient.GetInstance() == null)
                Thread.Sleep(500);
            string[] reports;
            lock (_fileLock)
            {
                if (!System.IO.File.Exists(frmContainer.PathFileErrors))
                    return;
                reports = System.IO.File.ReadAllText(frmContainer.PathFileErrors).Split(new[] { ReportEnd }, StringSplitOptions.RemoveEmptyEntries);
                System.IO.File.Delete(frmContainer.PathFileErrors);
            }
            foreach (string report in reports)
            {
                string[] parts = report.Split(new[] { '\n' }, 2);
                SendErrorMessage(parts.Length > 1 ? parts[1] : "", parts[0]);
            }
        }

        public static void DisplayError(string message)
        {
            MessageBox.Show(message, "DorroLor", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the warning and asks whether to try again; true means retry
        /// </summary>
        public static bool DisplayWarning(string message)
        {
            return MessageBox.Show(message, "DorroLor", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        public static void DisplayErrorConnection()
        {
            DisplayError(frmContainer.ErrServerIncorrect);
        }

        public static string Line([CallerLineNumber] int line = 0)
        {
            return "line: " + line + "\n";
        }

        public static string GetLocalIP()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? IPAddress.Loopback.ToString() : address.ToString();
        }
    }
}
