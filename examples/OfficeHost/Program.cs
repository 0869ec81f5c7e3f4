// Example: does the Office host's part for the add-in, as Office and Add-in Express would.
// It records where fax.exe is installed, opens FILE in the stand-in host application, loads
// AddinModule with the host's name and version, and clicks "Send Fax".
// Usage: OfficeHost.exe HOST VERSION FILE
//   HOST: Word, Excel, PowerPoint, Visio or Project (or any other name: not Office)
//   VERSION: 11.0 (2003), 12.0 (2007), 14.0 (2010) or 15.0 (2013)
//   or:    OfficeHost.exe Outlook VERSION mail|contacts|contact
//   Outlook holds four contacts with fax numbers (the last has two) and selects a mail with two
//   PDF attachments, the first three contacts, or the last contact.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop;
using Microsoft.Win32;
using OfficeIntegrations;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // Office runs with Windows' environment, where APPDATA is always set
        Environment.SetEnvironmentVariable("APPDATA", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        string faxDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../fax/bin/Debug/net48"));
        Registry.CurrentUser.CreateSubKey(@"Software\EvleBex\Fax").SetValue("InstallDirClient", faxDir);

        AddinModule module = new AddinModule { HostName = args[0], HostVersion = args[1], HostApplication = Host(args[0], args[1], args[2]) };
        module.RaiseAddinInitialize();
        module.GetContainer().Components.OfType<ADXCommandBarButton>().First().PerformClick();
        // the Outlook add-in's windows run until they are closed
        DateTime start = DateTime.Now;
        while (Application.OpenForms.Count > 0 || DateTime.Now < start.AddSeconds(2))
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>Outlook with its contacts, and the items selected in its window.</summary>
    static object Outlook(string selection)
    {
        Microsoft.Office.Interop.Outlook.Application outlook = new Microsoft.Office.Interop.Outlook.Application();
        System.Collections.Generic.List<object> contacts = outlook.Session.Contacts.Contents;
        contacts.Add(new Microsoft.Office.Interop.Outlook.ContactItem { FullName = "Ann Berlin", CompanyName = "Office Berlin", BusinessFaxNumber = "+49 30 555100" });
        contacts.Add(new Microsoft.Office.Interop.Outlook.ContactItem { FullName = "Ben London", CompanyName = "London Office", HomeFaxNumber = "+44 20 71234567" });
        contacts.Add(new Microsoft.Office.Interop.Outlook.ContactItem { FullName = "Cy New York", CompanyName = "New York Office", OtherFaxNumber = "+1 212 5550100" });
        contacts.Add(new Microsoft.Office.Interop.Outlook.ContactItem { FullName = "Dee Two", BusinessFaxNumber = "+49 30 555200", HomeFaxNumber = "+49 30 555300" });
        byte[] pdf = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/FaxService/data/files/demo-fax-1"));
        if (selection == "mail")
            outlook.Explorer.Selected.Add(new Microsoft.Office.Interop.Outlook.MailItem("Order", "bob@example.com", "<p>Please fax the order.</p>",
                new Microsoft.Office.Interop.Outlook.Attachment("order.pdf", pdf), new Microsoft.Office.Interop.Outlook.Attachment("terms.pdf", pdf)));
        else
            outlook.Explorer.Selected.AddRange(selection == "contacts" ? contacts.Take(3) : contacts.Skip(3));
        return outlook;
    }

    /// <summary>The host application holding the file as its document.</summary>
    static object Host(string name, string version, string file)
    {
        if (name == "Outlook")
        {
            Microsoft.Office.Interop.Outlook.Application outlook = (Microsoft.Office.Interop.Outlook.Application)Outlook(file);
            outlook.Version = version;
            return outlook;
        }
        OfficeApplication application;
        switch (name)
        {
            case "Word": application = new Microsoft.Office.Interop.Word.Application(); application.Document = new Microsoft.Office.Interop.Word.Document(file); break;
            case "Excel":
                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Document = new Microsoft.Office.Interop.Excel.Workbook(excel, file);
                application = excel;
                break;
            case "PowerPoint": application = new Microsoft.Office.Interop.PowerPoint.Application(); application.Document = new Microsoft.Office.Interop.PowerPoint.Presentation(file); break;
            case "Visio":
                Microsoft.Office.Interop.Visio.Application visio = new Microsoft.Office.Interop.Visio.Application();
                visio.Document = new Microsoft.Office.Interop.Visio.Document(visio, file);
                application = visio;
                break;
            case "Project": application = new Microsoft.Office.Interop.MSProject.Application(); application.Document = new OfficeDocument(file); break;
            default: application = new OfficeApplication { Name = name, Document = new OfficeDocument(file) }; break;
        }
        application.Version = version;
        return application;
    }
}
