/*
 * Gathers shared helpers for the add-ins. They find the installed client through the current
 * user's registry and build the per-user folders for files and language data. They also launch the
 * client executable with a command-line argument, pick an unused file name, read display strings
 * from the registry and show error boxes. StartDorroLor ties several of these together: it reads
 * the install folder, appends fax.exe and hands the argument to ExecuteFile, which logs any launch
 * failure through LogFile instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using fax.Classes.Misc;
using System.Security.Permissions;
using System.Security;
using System.Diagnostics;

namespace OfficeIntegrations
{
   public static class Common
    {
       public static string errorReportType = ""; 
       /// <summary>
       /// Returns the InstallDirClient value of the registry key, or an empty string when the key
       /// or that value is absent; the using block disposes the key before the value is returned.
       /// </summary>
       public static string GetDorroLorInstallDirectory
        {
            get
            {
                //HKEY_CURRENT_USER\Software\EvleBex\Fax

                RegistryKey regKey;
                regKey = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax");

                if (regKey != null)
                {
                    //default value
                    using (regKey)
                        return (string)regKey.GetValue("InstallDirClient", "");
                }
                return "";
            }
        }

        /// <summary>
        /// Creates the client folder under the Personal (My Documents) folder and its Office
        /// subfolder on demand, returning an empty string if either cannot be created, so callers
        /// must handle an empty result.
        /// </summary>
        static public string FilesDirectory
        {
            get
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient"))
                    try
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient");
                    }
                    catch
                    {
                        return "";
                    }

                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient\Office"))
                    try
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient\Office");
                    }
                    catch
                    {
                        return "";
                    }

                return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient\Office";
            }
        }

        /// <summary>
        /// Only builds the path under local application data; it neither checks for nor creates the
        /// folder.
        /// </summary>
        static public string LanguageFiles
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DorroLorClient";
            }
        }

        /// <summary>
        /// Arguments are appended with nothing inserted between them and cut to their first 16000
        /// characters. Any failure, including a missing executable, is logged and swallowed.
        /// Disposing the Process object releases its handle without ending the started program.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand)]
        public static void ExecuteFile(string filename, params string[] args)
        {
            try
            {
                using (Process p = new Process())
                {
                    foreach (string arg in args) p.StartInfo.Arguments += arg;

                    p.StartInfo.FileName = filename;
                    if (p.StartInfo.Arguments.Length > 16000)
                        p.StartInfo.Arguments = p.StartInfo.Arguments.Substring(0, 16000);
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogException(ex);
            }
        }

        /// <summary>
        /// Starts the fax.exe with the command line argument
        /// </summary>
        public static void StartDorroLor(string arg)
        {
            //no need to run command since the interaction was cancelled
            if (arg.Equals("cancel") || arg.Equals("error")) return;

            //get the fax client path
            string filename = GetDorroLorInstallDirectory;
            // An empty path means the registry value was not found, so the user is told and
            // nothing is started.
            if (!String.IsNullOrEmpty(filename))
                filename = Path.Combine(filename, "fax.exe");
            else
            {
                Common.DisplayMessage("Please make sure you have installed the DorroLor Client.", MessageBoxIcon.Error);
                LogFile.Log("No Client seems to be installed, cancelling action", true);
                return;
            }

            LogFile.Log("Passing Following CommandLine Arguments to the DorroLor Client:", true);

            ExecuteFile(filename, new string[] { arg });
        }

        /// <summary>
        /// If path exists and is a .pdf name such as C:\out\a.pdf, the extension is stripped once
        /// and numbers are put before it, trying a0.pdf, then a1.pdf, until a name is free. A path
        /// that does not exist comes back unchanged. Other extensions get the number after the
        /// whole name, as in a.doc0.
        /// </summary>
        public static string FileExist(string path)
        {
            int i = -1;
            string ext = "";

            //an file is saved as html, to detect the extension different from pdf
            if (path.LastIndexOf(".pdf") > 0)
                ext = ".pdf";
            else if (path.LastIndexOf(".html") > 0)
                ext = ".html";

            // Only the last occurrence of the extension text, the extension itself, is taken off.
            string sPath = ext.Length > 0 ? path.Remove(path.LastIndexOf(ext), ext.Length) : path;
            String filePath = path;
            while (File.Exists(filePath))
            {
                filePath = sPath;
                filePath += ++i;
                filePath += ext;
            }
            return filePath;
        }

        /// <summary>
        /// Gets a string or a default
        /// </summary>
        public static string GetString(string constant, string def)
        {
            string tmp = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Galvira Software\OutlookAddIn\Strings", constant, def);

            //no string found?

            if (tmp == null) return def;
            // When def comes back it is returned as is. A value made only of constant plus ?, such
            // as TXT? for constant TXT, becomes empty under the next Replace and also yields def.
            if(tmp.Equals(def))return tmp;

            //is the given value just <value>? than we don't have a value here 
            if (String.IsNullOrEmpty(tmp.Replace(constant + "?", ""))) return def;

            // Both HTML line-break spellings become Environment.NewLine.
            return tmp.Replace("<br/>", Environment.NewLine).Replace("<br>", Environment.NewLine);
        }

        /// <summary>
        /// Always shows a single OK button under a fixed error caption, whatever icon is passed.
        /// </summary>
        public static void DisplayMessage(string msg, MessageBoxIcon icon)
        {
            MessageBox.Show(msg, "DorroLor Add-In Error", MessageBoxButtons.OK, icon);
        }
	    }
}
