/*
 * Exports Visio's active document as a PDF in dirPath and then starts fax.exe from the install
 * directory, passing file="…" with the PDF path. A missing application, document or dirPath
 * returns before anything is written. Export and launch failures are logged.
 */
using System;
using Microsoft.Office.Interop.Visio;
using OfficeIntegrations;
using _Visio = Microsoft.Office.Interop.Visio;

namespace Office2007
{
    public class AddinVisio : AddinBase, IPrint
    {
        public AddinVisio(Object visioApp) : base(visioApp)
        {
        }

        public void SaveDocToPdf()
        {
            _Visio.IVApplication visApp = app as _Visio.IVApplication;
            if (visApp == null || visApp.ActiveDocument == null || dirPath == null)
                return;

            string paramFileName = dirPath.ToString() + "\\" + visApp.ActiveDocument.Name + ".pdf";
            paramFileName = Common.FileExist(paramFileName);
            try
            {
                // Exports every page, from 1 up to the document's page count, with screen intent.
                visApp.ActiveDocument.ExportAsFixedFormat(
                    _Visio.VisFixedFormatTypes.visFixedFormatPDF,
                    paramFileName,
                    _Visio.VisDocExIntent.visDocExIntentScreen,
                    _Visio.VisPrintOutRange.visPrintAll,
                    1, (int)visApp.ActiveDocument.Pages.Count, false, true, true, true, true, Type.Missing);

                string path = Common.GetDorroLorInstallDirectory;
                // An empty install directory stops the call after the PDF has been written.
                if (path == null || path == "")
                    return;

                OfficeIntegrations.Common.ExecuteFile(System.IO.Path.Combine(path, "fax.exe"), "file=\"" + paramFileName + "\"");
            }
            catch (Exception ex)
            {
                OfficeIntegrations.LogFile.LogException(ex);
            }
        }
    }
}
