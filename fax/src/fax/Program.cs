/*
 * Runs a WinForms app with one instance per user. At startup it looks for another process with the
 * same name whose owner, read through WMI, matches the current user. If one exists, the
 * command-line arguments are handed over through a Client, or a message is shown, and this process
 * exits. Otherwise its own arguments are processed and a per-user Server is started whose
 * OnAppendArgs event feeds srv_OnAppendArgs. That handler turns arguments into entries on a FaxCmd
 * object and raises its events, which FaxCmd_OnAppendFax passes to the main menu page or stores
 * for later.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;


using fax.Classes.ThreadArgs;
using fax.Classes.Misc;
using fax.Classes.FaxCmd;
using fax.Ui;
using fax.Ui.MainMenuPanels;

using System.Diagnostics;
using System.Management;


namespace fax
{
    static class Program
    {
        private static Server srv = null;

        private static frmContainer fContainer;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// 
        [STAThread]
        static void Main(string[] args)
        {            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // UI-thread exceptions go to the crash handler;
            // SetUnhandledExceptionMode(CatchException) below makes WinForms route them here
            // instead of showing its own dialog.
            Application.ThreadException +=
                new ThreadExceptionEventHandler(new ThreadExceptionHandler().ApplicationThreadException);                    

            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);            
            // Exceptions on non-UI threads reach the same handler through
            // CurrentDomain_UnhandledException.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            
            SendErrorMessages();

            Process proc = Process.GetCurrentProcess();
            string userName = GetProcessOwner(proc.Id);
            

            // CheckRunning returns false when another instance of this user is running, so no
            // server or form is created.
            if (CheckRunning(args, proc, userName))
            {                         
                CreateServer( userName );
                Application.Run(fContainer = new frmContainer());
                // The server is disposed only after the main form's message loop ends.
                srv.Dispose();
            }
        }

        static void SendErrorMessages()
        {
            Thread thErrors = new Thread(
                () =>
                {                    
                    AppUtility.SendErrorMessages();                    
                });
            thErrors.Name = "SendErrorMessagesThread";
            // A background thread does not keep the process alive after the form closes.
            thErrors.IsBackground = true;
            thErrors.Start();
        }

        /// <summary>
        /// Gets the owner of the process with specified Id
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        private static string GetProcessOwner(int processId)
        {
            string query = "Select * From Win32_Process Where ProcessID = " + processId;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection processList = searcher.Get();

            foreach (ManagementObject obj in processList)
            {
                string[] argList = new string[] { string.Empty, string.Empty };
                // GetOwner fills the array with the user name first and the domain second, so a
                // domain CORP and user u1 give "CORP_u1".
                int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                if (returnVal == 0)
                {
                    // return DOMAIN_user
                    return argList[1] + "_" + argList[0];
                }
            }

            // An empty string means no owner could be read, and two such processes compare as
            // equal in CheckRunning.
            return "";
        }

        private static bool CheckRunning(String[] args, Process currentProc, String userName)
        {
            Process[] procs = Process.GetProcessesByName(currentProc.ProcessName);
            foreach (Process otherProc in procs)
            {
                if (otherProc.Id != currentProc.Id)
                {
                    String processOwner = GetProcessOwner(otherProc.Id);
                    if (processOwner == userName)
                    {
                        if (args.Length <= 0)
                        {
                            MessageBox.Show("Another one instance of DorroLor is already running.");
                        }
                        else
                        {
                            SendArgs(args, userName);
                        }
                        return false;
                    }
                }
            }
            // The first instance handles its own arguments through the same handler, before the
            // server and main form exist.
            if (args != null && args.Length > 0)
                srv_OnAppendArgs(args);
            return true;
        }

        private static void CreateServer(string userName)
        {
            srv = Server.Create( userName );
            srv.OnAppendArgs += new AppendArgs(srv_OnAppendArgs);
            srv.Start();
        }        

        /// <summary>
        /// Runs both for the first instance's own arguments and for arguments delivered through the
        /// server.
        /// </summary>
        private static void srv_OnAppendArgs(string[] args)
        {
            Type type = null;

            FaxCmd faxCmd = FaxCmd.Create();

            if (ucMainMenu.CurrentPage != null)
            {
                type = ucMainMenu.CurrentPage.GetType();
            }
            
            // Any pending recipients reject the whole new set of arguments.
            if (faxCmd.Recipients != null)
            {
                MessageBox.Show("You have got an unsent fax, please complete and send it, then please start a new fax.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }            

            // Pending files only block new arguments when the current page is one of the three
            // send-fax preview or final panels.
            if (faxCmd.Files != null)
            {
                if (type == typeof(ucPanelSendFaxPreview) || type == typeof(ucPanelSendFaxPostFinal) || type == typeof(ucPanelSendFaxFinal))
                {
                    MessageBox.Show("You have got an unsent fax, please complete and send it, then please start a new fax.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            lock (faxCmd)
            {
                args.ToList().ForEach(item =>
                {
                    //file=
                    if (item.IndexOf("file=") == 0)
                    {
                        item = item.Replace("file=", "");
                        // The office parameters are read and then cleared, so they apply only to
                        // this one file; an empty app name falls back to the "pdf_printer" marker.
                        string appName = frmContainer.OfficeParametrsApp;
                        string appVersion = frmContainer.OfficeParametrsVersion;
                        frmContainer.ClearOfficeParametrs();

                        if (File.Exists(item))
                        {
                            if (appName != "")
                            {
                                faxCmd.Add(item, appName, appVersion);
                            }
                            else
                            {
                                faxCmd.Add(item, "pdf_printer", "");
                            }
                        }

                    }//recipient=
                    else if (item.IndexOf("recipient=") == 0)
                    {
                        item = item.Replace("recipient=", "");
                        // "recipient=123;Ann" gives Add("123", "Ann"), while "recipient=123" gives
                        // Add("123", "").
                        string[] tmpItem = item.Split(new char[] { ';' });
                        if (tmpItem != null && tmpItem.Length>0)
                        {
                            if (tmpItem.Length == 1)
                            {
                                faxCmd.Add(tmpItem[0], "");
                            }
                            else
                            {
                                faxCmd.Add(tmpItem[0], tmpItem[1]);
                            }
                        }
                    }
                    else if (item.IndexOf("stop") == 0)
                    {

                        // A stop request that arrives before the main form exists is ignored.
                        if (fContainer == null) return;
                        fContainer.Close();                        
                        Application.Exit();
                    }
                    else
                    {
                        // Any other argument is taken as a bare path and added with the "shell"
                        // marker only if that file exists.
                        if (File.Exists(item))
                        {
                            faxCmd.Add(item, "shell", "");
                        }
                    }
                });
            }

            // The event is static, so removing the handler before adding it keeps repeated calls
            // from subscribing it more than once.
            FaxCmd.OnAppendFax -= new AppendFax(FaxCmd_OnAppendFax);
            FaxCmd.OnAppendFax += new AppendFax(FaxCmd_OnAppendFax);
            faxCmd.EventsGenerate();
        }

        private static void FaxCmd_OnAppendFax(RecipientCmd[] recipientsCmd, FileCmd[] filesCmd)
        {            
            // When the main menu is not the page on display, the commands are parked on static
            // ucMainMenu properties instead of being applied.
            if (frmContainer.CurrentPage == null || frmContainer.CurrentPage.GetType() != typeof(ucMainMenu))
            {
                //store it for future use
                ucMainMenu.IncomingRecipientsCmd = recipientsCmd;
                ucMainMenu.IncomingFilesCmd = filesCmd;
            }
            else
            {
                ucMainMenu mainMenu = frmContainer.CurrentPage as ucMainMenu;
                mainMenu.FaxCmd_OnAppendFax(recipientsCmd, filesCmd);
            }

        }

        private static void SendArgs(String[] args, string userName)
        {
            Client client = new Client( userName );
            client.Send(args);
        }        

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            // The exception is null when ExceptionObject is not an Exception.
            new ThreadExceptionHandler().ApplicationThreadException(sender, new ThreadExceptionEventArgs(exception));
        }               
    }
}
