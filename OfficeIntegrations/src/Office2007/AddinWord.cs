/*
 * Saves Word's active document as a PDF in dirPath, named after the document and passed through
 * Common.FileExist. It then starts fax.exe from the install directory with a file="…" argument.
 * Save and launch failures are logged.
 */
using System;
using OfficeIntegrations;
using _Word = Microsoft.Office.Interop.Word;

namespace Office2007
{
    public class AddinWord : AddinBase, IPrint
    {
        public AddinWord(Object wordApp) : base(wordApp)
        {
        }

        public void SaveDocToPdf()
        {
            _Word.Application wordApp = app as _Word.Application;
            // Boxed as Object because Word's interop SaveAs takes every parameter by ref.
            Object paramFileFormat = _Word.WdSaveFormat.wdFormatPDF;

            if (wordApp == null || dirPath == null)
                return;

            Object paramFileName = dirPath.ToString() + "\\" + wordApp.ActiveDocument.Name + ".pdf";
            paramFileName = Common.FileExist(paramFileName.ToString());

            try
            {
                // Only the file name and format are given. Every other ref parameter receives
                // missing so that Word uses its defaults.
                wordApp.ActiveDocument.SaveAs(ref paramFileName, ref paramFileFormat,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing);

                string path = Common.GetDorroLorInstallDirectory;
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
