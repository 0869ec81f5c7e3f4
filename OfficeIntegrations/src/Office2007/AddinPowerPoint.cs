/*
 * Saves PowerPoint's active presentation as a PDF in dirPath, named after the presentation and
 * given a free name by Common.FileExist. It then starts fax.exe from the install directory with a
 * file="…" argument. A missing application, presentation or dirPath returns quietly. Failures are
 * logged.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using OfficeIntegrations;
using _PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Office2007
{
    public class AddinPowerPoint : AddinBase, IPrint
    {
        public AddinPowerPoint(Object app) : base(app)
        {
        }

        public void SaveDocToPdf()
        {
            _PowerPoint._Application PPapp = app as _PowerPoint._Application;

            if (PPapp == null || PPapp.ActivePresentation == null || dirPath == null)
                return;

            string paramFileName = dirPath.ToString() + "\\" + PPapp.ActivePresentation.Name + ".pdf";
            paramFileName = Common.FileExist(paramFileName);
            try
            {
                // The third argument asks PowerPoint to embed TrueType fonts in the saved file.
                PPapp.ActivePresentation.SaveAs(paramFileName, 
                    PpSaveAsFileType.ppSaveAsPDF, MsoTriState.msoTrue);

                string path = Common.GetDorroLorInstallDirectory;
                // Without an install directory the PDF still exists, but nothing is launched.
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
