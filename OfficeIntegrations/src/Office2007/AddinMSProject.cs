/*
 * Prints the active Microsoft Project file to the named printer. It first checks that a name was
 * given and that IsPrinterInstalled finds it, then selects that printer through FilePrintSetup and
 * calls FilePrint. A missing name is only logged. An absent printer produces an error message for
 * the user. Printing failures are logged.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.MSProject;
using OfficeIntegrations;
using _MSProject = Microsoft.Office.Interop.MSProject;

namespace Office2007
{
    public class AddinMSProject : AddinBase
    {
        public AddinMSProject(Object app) : base(app)
        {
        }

        public void Print(string printerName)
        {
            LogFile.Log("MSProject.Print..",true);
            if (string.IsNullOrEmpty(printerName))
            {
               LogFile.Log("No Printername specified",true);
                return;
            }
            if (!IsPrinterInstalled(printerName))
            {
                Common.DisplayMessage("The DorroLor printer seems not to be installed. Please download the DorroLor Client to install the printer.", MessageBoxIcon.Error);
                Debug("No Printer called: " + printerName + " is installed");
                return;
            }

            _MSProject.Application msProject = app as _MSProject.Application;
            if (app != null)
            {
                try
                {
                    LogFile.Log("Setting Active Printer to:" + printerName,true);
                    // This must run before FilePrint, because FilePrint sends the job to whichever
                    // printer is currently active.
                    msProject.FilePrintSetup(printerName);
                    LogFile.Log("Printing document..",true);
                    msProject.FilePrint(missing, missing, missing, missing, 1, missing, missing, missing, missing, missing, false);
                }
                catch (System.Exception ex)
                {
                    OfficeIntegrations.LogFile.LogException(ex);
                }
            }
        }
    }
}
