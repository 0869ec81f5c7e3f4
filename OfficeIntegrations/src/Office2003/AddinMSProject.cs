/*
 * Prints the active Microsoft Project document on a named printer through the typed Project
 * interop interface. It first runs the same empty-name and installed-printer checks as the other
 * print classes. It then sets the printer with FilePrintSetup and prints one copy with FilePrint.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Interop.MSProject;
using OfficeIntegrations;


namespace Office2003
{




    
    public class AddinMSProject : AddinBase, IPrint
    {


        public AddinMSProject(object app) : base(app)
        {
        }

        public void Print(string printerName)
        {
            LogFile.Log("MSProject.Print..", true);
            if (String.IsNullOrEmpty(printerName))
            {
                LogFile.Log("No Printername specified", true);
                return;
            }
            if (!IsPrinterInstalled(printerName))
            {
                Common.DisplayMessage("The DorroLor printer seems not to be installed. Please download the DorroLor Client to install the printer.", MessageBoxIcon.Error);
                Debug("No Printer called: " + printerName + " is installed");
                return;
            }
            // The as-cast yields null when the wrapped application object is not a Project
            // Application.
            Microsoft.Office.Interop.MSProject.Application thisApp = app as Microsoft.Office.Interop.MSProject.Application;
            if (app != null)
            {
                try
                {
                    LogFile.Log("Setting Active Printer to:" + printerName, true);
                    // No previous printer is saved here, so Project keeps printerName as its
                    // printer after printing.
                    thisApp.FilePrintSetup(printerName);
                    LogFile.Log("Printing document..", true);
                    // Prints one copy; any failure in setup or printing is logged.
                    thisApp.FilePrint(missing, missing, missing, missing, 1, missing, missing, missing, missing, missing, false);
                }
                catch (System.Exception ex)
                {
                    LogFile.LogException(ex);
                }
            }
        }
    }
}
