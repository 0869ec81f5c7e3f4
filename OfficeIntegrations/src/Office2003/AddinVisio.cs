/*
 * Prints the active Visio document on a named printer through the late-bound helpers of AddinBase,
 * after the same empty-name and installed-printer checks as the other print classes. The
 * application's ActivePrinter is saved first and set back in a finally block.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using OfficeIntegrations;
using Application = Microsoft.Office.Interop.Visio.Application;

namespace Office2003
{
    public class AddinVisio : AddinBase,IPrint
    {
        public AddinVisio(object visioApp) : base(visioApp)
        {
        }


        public void Print(string printerName)
        {
            Debug("Visio.Print");
            if (String.IsNullOrEmpty(printerName))
            {
                Debug("No printername specified..");
                return;
            }
            if (!IsPrinterInstalled(printerName))
            {
                Common.DisplayMessage("The DorroLor printer seems not to be installed. Please download the DorroLor Client to install the printer.", MessageBoxIcon.Error);
                Debug("No Printer called: " + printerName + " is installed");
                return;
            }
            string currentDefaultPrinter = "";

            try
            {
                currentDefaultPrinter = GetProperty<string>(app, "ActivePrinter");
                Document document = GetProperty<Document>(app, "ActiveDocument");
                if (document!=null)
                {
                    Debug("Printing Active Document");
                    // Positional Document.PrintOut arguments: all pages, no scaling of the current
                    // view to paper, printer printerName, one copy, collated; the missing values
                    // keep the defaults.
                    InvokeMethod<object> (document, "PrintOut", VisPrintOutRange.visPrintAll, missing, missing,
                        false, printerName, missing, missing, 1, true, missing);
                }
            }
            catch (Exception exception)
            {
                LogExceptionInfo(exception);
            }
            finally 
            {
                // Unlike the other print classes, the saved printer is restored only when Visio's
                // ActivePrinter now equals printerName, not whenever it differs.
                if (!string.IsNullOrEmpty(currentDefaultPrinter) && GetProperty<string>(app, "ActivePrinter").Equals(printerName))
                {
                    SetProperty(app, "ActivePrinter", currentDefaultPrinter);
                }
            }
        }
    }
}
