/*
 * Prints the active Excel workbook on a named printer through the late-bound property and method
 * helpers of AddinBase. Print returns without touching Excel when the name is empty or that
 * printer is not installed, and shows a message in the second case. Otherwise it saves the
 * application's ActivePrinter, prints one collated copy, and in a finally block sets the saved
 * printer back if it changed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using OfficeIntegrations;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Office2003
{  
    public class AddinExcel : AddinBase,IPrint
    {

        public AddinExcel(object excelApp) : base(excelApp)
        {
        }
        public void Print(string printerName)
        {
            Debug("Excel.Print");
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
            
             // Stays empty if reading ActivePrinter fails, which makes the finally block skip the
             // restore.
             string currentDefaultPrinter = "";
            try
            {
                currentDefaultPrinter = GetProperty<string>(app, "ActivePrinter");
                                   
                if (app != null)
                {
                    var document = GetProperty<Workbook>(app, "ActiveWorkbook");
                    InvokeMethod<object>(document, "Activate", null);
                    if (document != null)
                    {
                        Debug("Printing Active Workbook..");
                        // Positional PrintOut arguments: copies 1, ActivePrinter printerName and
                        // Collate true; the missing values keep Excel's defaults for the page
                        // range, preview and print-to-file.
                        InvokeMethod<object>(document, "PrintOut", missing, missing, 1, missing, printerName, missing, true, missing);
                    }
                    else
                    {
                        Debug("No Active Workobbok to print");
                    }
                }
                else
                {
                    Debug("No Excel App");
                }
            }
            catch (Exception exception)
            {
                LogExceptionInfo(exception);
            }
            finally
            {
                if (!string.IsNullOrEmpty(currentDefaultPrinter) && !GetProperty<string>(app, "ActivePrinter").Equals(currentDefaultPrinter))
                {
                   SetProperty(app, "ActivePrinter", currentDefaultPrinter);
                }
            } 


        }
    }
}
