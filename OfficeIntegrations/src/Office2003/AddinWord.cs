/*
 * Prints Word's active document on a named printer by switching the application's ActivePrinter
 * for the duration of the call, through AddinBase's late-bound helpers. An empty or uninstalled
 * printer name ends the call before Word is touched, and the uninstalled case shows a message.
 */
using System;
using System.Windows.Forms;
using OfficeIntegrations;

namespace Office2003
{
    public class AddinWord : AddinBase, IPrint
    {
        public AddinWord(object wordApp) : base(wordApp)
        {
        }
        public void Print(string printerName)
        {
            var currentDefaultPrinter = "";
            Debug("Word.Print");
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
            try
            {
                currentDefaultPrinter = GetProperty<string>(app, "ActivePrinter");
                // Word prints to its ActivePrinter, so it is switched before PrintOut, which gets
                // no arguments and so uses Word's defaults.
                SetProperty(app, "ActivePrinter", printerName);
                Debug("Printing Active Document");
                    InvokeMethod<object>(app ,"PrintOut", null);
                
            }
            catch (Exception exception)
            {
                LogExceptionInfo(exception);
            }
            finally
            {
                // Restores the saved printer only if one was read and the current one differs; an
                // empty saved value means reading failed, and nothing is reset.
                if (!String.IsNullOrEmpty(currentDefaultPrinter) && !GetProperty<string>(app, "ActivePrinter").Equals(currentDefaultPrinter))
                {
                    SetProperty(app, "ActivePrinter", currentDefaultPrinter);
                }
            }
        }
    }
}
