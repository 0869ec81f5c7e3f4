/*
 * Exports the first worksheet of Excel's active workbook as a PDF into dirPath and then starts
 * fax.exe from the install directory that Common reports, passing file="…" with the PDF path.
 * Failures while finding the sheet end the call silently. Failures while exporting or launching
 * are logged.
 */
using System;
using Microsoft.Office.Interop.Excel;
using OfficeIntegrations;
using _Excel = Microsoft.Office.Interop.Excel;

namespace Office2007
{
    public class AddinExcel : AddinBase, IPrint
    {
        public AddinExcel(Object excelApp)
            : base(excelApp)
        {
        }

        public void SaveDocToPdf()
        {
            _Excel.Worksheet worksheet = null;
            try
            {
                _Excel.Application excelApp = app as _Excel.Application;
                _Excel.Workbook workbook = excelApp.ActiveWorkbook as _Excel.Workbook;
                worksheet = workbook.Worksheets[1] as _Excel.Worksheet;

                // A null dirPath is turned into an exception so that it leaves through the same
                // silent return as a missing workbook or sheet.
                if (dirPath == null)
                    throw new Exception();
            }
            catch (Exception)
            {
                return;
            }

            Object paramFileName = dirPath.ToString() + "\\" + worksheet.Name + ".pdf";
            paramFileName = Common.FileExist(paramFileName.ToString());

            try
            {
                // Exports pages 1 through 10 at standard quality and does not open the result
                // afterwards.
                worksheet.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF,
                    paramFileName,
                    XlFixedFormatQuality.xlQualityStandard, true, true, 1, 10, false, Type.Missing);

                string path = Common.GetDorroLorInstallDirectory;
                // Without an install directory the PDF is still written, but nothing is launched.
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
