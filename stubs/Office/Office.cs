// Stand-in for Microsoft Office (Word, Excel, PowerPoint, Visio, Project) and its interop types,
// a host program that can't be had here. Only the members the add-ins use. Each application
// holds one document made from a file; saving or exporting it as PDF writes a plain PDF of the
// file's text, and printing hands the file to the printer it is given (`lp -d PRINTER`). Members
// that the add-ins reach by late binding are public members with the argument counts they use;
// their optional parameters take Missing.Value, as COM's do.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoTriStateMixed = -2 }
}

namespace Microsoft.Office.Interop
{
    /// <summary>The document an application holds: a file, written as PDF or printed.</summary>
    public class OfficeDocument
    {
        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }
        public List<string> Printed { get; } = new List<string>();

        public OfficeDocument(string file) { FullName = file; }

        /// <summary>Writes a one-page PDF holding the file's text.</summary>
        public void WritePdf(string path)
        {
            StringBuilder text = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
            foreach (string line in File.ReadAllLines(FullName))
                text.Append("(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n");
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }

        /// <summary>Sends the file to the printer.</summary>
        public void Print(string printer)
        {
            Process lp = Process.Start(new ProcessStartInfo("lp", "-d \"" + printer + "\" \"" + FullName + "\"") { UseShellExecute = false });
            lp.WaitForExit();
            if (lp.ExitCode != 0)
                throw new IOException("lp failed for printer " + printer);
            Printed.Add(printer);
        }
    }

    /// <summary>What every host application has: its name, version, printer and document.</summary>
    public class OfficeApplication
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string ActivePrinter { get; set; } = "Default";
        public OfficeDocument Document { get; set; }

        /// <summary>Prints the document on the active printer.</summary>
        public void PrintOut() { Document.Print(ActivePrinter); }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatPDF = 17 }

    public class Document : OfficeDocument
    {
        public Document(string file) : base(file) { }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object a3, ref object a4, ref object a5, ref object a6, ref object a7, ref object a8,
            ref object a9, ref object a10, ref object a11, ref object a12, ref object a13, ref object a14, ref object a15, ref object a16)
        {
            // Formats other than PDF save nothing here; Word saves in the format asked for.
            if ((WdSaveFormat)FileFormat == WdSaveFormat.wdFormatPDF)
                WritePdf((string)FileName);
        }
    }

    public class Application : OfficeApplication
    {
        public Application() { Name = "Microsoft Word"; }
        public Document ActiveDocument { get { return (Document)Document; } }
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }
    public enum XlFixedFormatQuality { xlQualityStandard = 0 }

    public class Worksheet
    {
        private readonly Workbook workbook;
        public Worksheet(Workbook workbook, string name) { this.workbook = workbook; Name = name; }
        public string Name { get; set; }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, XlFixedFormatQuality Quality, bool IncludeDocProperties, bool IgnorePrintAreas,
            int From, int To, bool OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            // Every argument but the file name is ignored and the whole file is written; Excel
            // exports only this sheet, within the given type, quality and page range.
            workbook.WritePdf((string)Filename);
        }
    }

    public class Workbook : OfficeDocument
    {
        private readonly Application application;
        public Workbook(Application application, string file) : base(file)
        {
            this.application = application;
            Worksheets = new Dictionary<object, object> { { 1, new Worksheet(this, "Sheet1") } };
        }

        public Dictionary<object, object> Worksheets { get; private set; }
        /// <summary>
        /// Does nothing here; Excel makes the workbook active.
        /// </summary>
        public void Activate() { }

        /// <summary>
        /// Only the printer is used; the page range, copies, preview and print-to-file arguments,
        /// which Excel honors, are ignored.
        /// </summary>
        public void PrintOut(object From = null, object To = null, object Copies = null, object Preview = null, object ActivePrinter = null, object PrintToFile = null,
            object Collate = null, object PrToFileName = null)
        {
            application.ActivePrinter = (string)ActivePrinter;
            Print((string)ActivePrinter);
        }
    }

    public class Application : OfficeApplication
    {
        public Application() { Name = "Microsoft Excel"; }
        public object ActiveWorkbook { get { return Document; } }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPDF = 32 }

    public class PrintOptions
    {
        public string ActivePrinter { get; set; } = "Default";
    }

    public class Presentation : OfficeDocument
    {
        public Presentation(string file) : base(file) { }
        public PrintOptions PrintOptions { get; } = new PrintOptions();

        public void PrintOut(int From, int To, string PrintToFile, int Copies, Core.MsoTriState Collate) { Print(PrintOptions.ActivePrinter); }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, Core.MsoTriState EmbedTrueTypeFonts)
        {
            // Formats other than PDF save nothing, unlike PowerPoint, which saves in the format
            // asked for.
            if (FileFormat == PpSaveAsFileType.ppSaveAsPDF)
                WritePdf(FileName);
        }
    }

    public interface _Application
    {
        Presentation ActivePresentation { get; }
    }

    public class Application : OfficeApplication, _Application
    {
        public Application() { Name = "Microsoft PowerPoint"; }
        public Presentation ActivePresentation { get { return (Presentation)Document; } }
    }
}

namespace Microsoft.Office.Interop.Visio
{
    public enum VisPrintOutRange { visPrintAll = 0 }
    public enum VisFixedFormatTypes { visFixedFormatPDF = 1 }
    public enum VisDocExIntent { visDocExIntentScreen = 0 }

    public class Pages
    {
        /// <summary>
        /// Always 1 here; Visio counts the document's pages.
        /// </summary>
        public short Count { get { return 1; } }
    }

    public class Document : OfficeDocument
    {
        private readonly Application application;
        public Document(Application application, string file) : base(file) { this.application = application; }
        public Pages Pages { get; } = new Pages();

        public void PrintOut(VisPrintOutRange PrintRange, object FromPage = null, object ToPage = null, object ScaleCurrentViewToPaper = null, object PrinterName = null,
            object PrintToFile = null, object OutputFilename = null, object Copies = null, object Collate = null, object ColorAsBlack = null)
        {
            application.ActivePrinter = (string)PrinterName;
            Print((string)PrinterName);
        }

        public void ExportAsFixedFormat(VisFixedFormatTypes FixedFormat, string OutputFileName, VisDocExIntent Intent, VisPrintOutRange PrintRange,
            int FromPage, int ToPage, bool ColorAsBlack, bool IncludeBackground, bool IncludeDocumentProperties, bool IncludeStructureTags,
            bool UseISO19005_1, object FixedFormatExtClass)
        {
            // Every argument but the output name is ignored; Visio applies the range, intent and
            // options.
            WritePdf(OutputFileName);
        }
    }

    public interface IVApplication
    {
        Document ActiveDocument { get; }
    }

    public class Application : OfficeApplication, IVApplication
    {
        public Application() { Name = "Microsoft Visio"; }
        public Document ActiveDocument { get { return (Document)Document; } }
    }
}

namespace Microsoft.Office.Interop.MSProject
{
    public class Application : OfficeApplication
    {
        public Application() { Name = "Microsoft Project"; }

        public void FilePrintSetup(string Printer) { ActivePrinter = Printer; }

        public void FilePrint(object FromPage, object ToPage, object PageBreaks, object Draft, int Copies, object FromDate, object ToDate,
            object Preview, object Color, object ShowIEPrintDialog, bool PrintToFile)
        {
            // Every argument is ignored here; Project applies the range, copies and preview.
            PrintOut();
        }
    }
}
