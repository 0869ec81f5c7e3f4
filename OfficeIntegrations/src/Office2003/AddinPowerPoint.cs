/*
 * Prints the active PowerPoint presentation on a named printer through the typed PowerPoint
 * interop interface. It first runs the same empty-name and installed-printer checks as the other
 * print classes. It then switches the presentation's PrintOptions.ActivePrinter to printerName,
 * prints, and restores the saved printer in a finally block.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using OfficeIntegrations;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using System.Windows.Forms;


namespace Office2003
{
    public class AddinPowerPoint : AddinBase,IPrint
    {
        public AddinPowerPoint(object app) : base(app)
        {
        }


        public void Print(string printerName)
        {
            LogFile.Log("PowerPoint.Print..", true);
            if (String.IsNullOrEmpty(printerName))
            {
                LogFile.Log("No printerName specified", true);
                return;
            }
            if (!IsPrinterInstalled(printerName))
            {
                Common.DisplayMessage("The DorroLor printer seems not to be installed. Please download the DorroLor Client to install the printer.", MessageBoxIcon.Error);
                Debug("No Printer called: " + printerName + " is installed");
                return;
            }
            // A wrapped object that is not a PowerPoint _Application makes the cast null, and then
            // nothing is printed.
            var thisApp = app as _Application;
            string currentDefaultPrinter = "";
            if (thisApp != null)
            {
                try
                {
                    // If there is no active presentation, this throws and currentDefaultPrinter
                    // stays empty, so the short-circuit in the finally block skips reading
                    // ActivePresentation again.
                    currentDefaultPrinter = thisApp.ActivePresentation.PrintOptions.ActivePrinter;
                    thisApp.ActivePresentation.PrintOptions.ActivePrinter = printerName;
                    // Prints one copy; -1 for the from/to pages is the value passed here, and the
                    // catch below logs any error.
                    thisApp.ActivePresentation.PrintOut(-1, -1, "", 1, MsoTriState.msoTriStateMixed);
                }
                catch (Exception ex)
                {
                    LogFile.LogException(ex);
                }
                finally
                {
                    // The presentation's printer is restored to the one saved from it.
                    if (!string.IsNullOrEmpty(currentDefaultPrinter) && !thisApp.ActivePresentation.PrintOptions.ActivePrinter.Equals(currentDefaultPrinter))
                    {
                        thisApp.ActivePresentation.PrintOptions.ActivePrinter = currentDefaultPrinter;
                    }
                } 
                
            }
        }
    }
}
