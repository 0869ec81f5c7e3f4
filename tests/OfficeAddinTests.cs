/*
 * Exercises the Office add-in module against in-process Outlook, Word, PowerPoint, Project and
 * Visio application objects. Each test builds a host application, loads an AddinModule through
 * Load, and presses its first command bar button through SendFax. The constructor points the
 * InstallDirClient registry value at a temp folder holding a shell script named fax.exe, which
 * writes each argument it is started with to args.txt, so ClientArgs can read back what the add-in
 * launched. The constructor deletes args.txt, so a file left by an earlier test is never read as a
 * launch. Private fields of the module are read by reflection to check which wrapper was chosen.
 */
extern alias office;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using Microsoft.Office.Interop;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;
using static DorroLor.Tests.Screens;
using AddinModule = office::OfficeIntegrations.AddinModule;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class OfficeAddinTests
    {
        /// <summary>
        /// One folder for every test; xUnit builds a new instance per test, so the constructor
        /// below runs again each time.
        /// </summary>
        private readonly string client = Path.Combine(Path.GetTempPath(), "dorrolor-test-client");

        public OfficeAddinTests()
        {
            // Office runs with Windows' environment, where APPDATA is always set
            Environment.SetEnvironmentVariable("APPDATA", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // a client that records what it is started with
            Directory.CreateDirectory(client);
            // The for loop's output is redirected once, so each argument becomes one line and an
            // argument that contains spaces stays on a single line.
            File.WriteAllText(Path.Combine(client, "fax.exe"), "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$(dirname \"$0\")/args.txt\"\n");
            // The execute bit lets the file be started as a process; WaitForExit makes sure it is
            // set before any test clicks.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(client, "fax.exe")).WaitForExit();
            File.Delete(Path.Combine(client, "args.txt"));
            // The add-in looks up the client's folder through this value.
            Registry.CurrentUser.CreateSubKey(@"Software\EvleBex\Fax").SetValue("InstallDirClient", client);
        }

        /// <summary>Loads the add-in into a host as Office would, and gives the module.</summary>
        private static AddinModule Load(string host, string version, object application)
        {
            AddinModule module = new AddinModule { HostName = host, HostVersion = version, HostApplication = application };
            // Initialize picks the wrapper from HostName and HostVersion, so both must be set
            // before it is raised.
            module.RaiseAddinInitialize();
            return module;
        }

        private static object Field(AddinModule module, string name)
        {
            // Throws if the named private field does not exist, so a renamed field fails the test
            // at this point.
            return typeof(AddinModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
        }

        private static void SendFax(AddinModule module)
        {
            // The tests treat the first ADXCommandBarButton in the module's container as the
            // send-fax button.
            module.GetContainer().Components.OfType<ADXCommandBarButton>().First().PerformClick();
        }

        /// <summary>The arguments the client was started with, once it was.</summary>
        private string[] ClientArgs()
        {
            // WaitFor stops after ten seconds without throwing; if the client never started,
            // ReadAllLines then throws for the missing file.
            WaitFor(() => File.Exists(Path.Combine(client, "args.txt")));
            // The shell creates args.txt when the redirection opens, before the loop writes its
            // lines, so a short pause lets the lines be written.
            System.Threading.Thread.Sleep(200);
            return File.ReadAllLines(Path.Combine(client, "args.txt"));
        }

        /// <summary>Outlook 2010 with four contacts with fax numbers, the last with two, and the given items selected.</summary>
        private static Microsoft.Office.Interop.Outlook.Application Outlook(Func<System.Collections.Generic.List<object>, object[]> selection)
        {
            Microsoft.Office.Interop.Outlook.Application outlook = new Microsoft.Office.Interop.Outlook.Application { Version = "14.0.0.0" };
            System.Collections.Generic.List<object> contacts = outlook.Session.Contacts.Contents;
            // Contacts are added only when the session's list is empty, so repeated calls do not
            // add the four entries twice.
            if (contacts.Count == 0)
            {
                contacts.Add(new ContactItem { FullName = "Ann Berlin", CompanyName = "Office Berlin", BusinessFaxNumber = "+49 30 555100" });
                contacts.Add(new ContactItem { FullName = "Ben London", CompanyName = "London Office", HomeFaxNumber = "+44 20 71234567" });
                contacts.Add(new ContactItem { FullName = "Cy New York", CompanyName = "New York Office", OtherFaxNumber = "+1 212 5550100" });
                contacts.Add(new ContactItem { FullName = "Dee Two", BusinessFaxNumber = "+49 30 555200", HomeFaxNumber = "+49 30 555300" });
            }
            // The callback receives the contact list and returns what to select; for example,
            // Take(3) selects Ann, Ben and Cy, and Skip(3) selects only Dee.
            outlook.Explorer.Selected.AddRange(selection(contacts));
            return outlook;
        }

        /// <summary>Outlook 2003 and 2010: two mails of one subject, then another mail selected while the wizard is open.</summary>
        [Theory]
        [InlineData("11.0")]
        [InlineData("14.0")]
        public void AMailWithOneOfItsAttachmentsGoesToTwoTickedRecipients(string version)
        {
            byte[] pdf = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/FaxService/data/files/demo-fax-1"));
            MailItem mail = new MailItem("Order " + Guid.NewGuid().ToString("N"), "bob@example.com", "<p>Please fax the order.</p>", new Attachment("order.pdf", pdf), new Attachment("terms.pdf", pdf));
            MailItem reply = new MailItem(mail.Subject, "ann@example.com", "<p>Done.</p>");
            Microsoft.Office.Interop.Outlook.Application outlook = Outlook(c => new object[] { mail, reply });
            AddinModule module = Load("Outlook", version, outlook);
            SendFax(module);
            // The wizard is taken as the last open form right after the first click.
            Form wizard = System.Windows.Forms.Application.OpenForms.Cast<Form>().Last();
            outlook.Explorer.Selected.Clear();
            // A different mail is selected and the button is pressed again while the wizard is
            // open; the test then keeps using the first wizard, whose attachments must still be
            // those of the first mails.
            outlook.Explorer.Selected.Add(new MailItem("Other", "cy@example.com", "<p>Other.</p>"));
            SendFax(module);
            // Unticks the second row, which holds terms.pdf, so only order.pdf should be sent.
            Find<ListView>(wizard, "lwAttachments").Items[1].Checked = false;
            Assert.True(Find<RadioButton>(wizard, "rbAttachments").Checked);
            // Mail and attachment together make the mail bodies go as HTML files next to the
            // ticked attachment.
            Find<RadioButton>(wizard, "rbEmailAndAttachment").Checked = true;
            Click(wizard, "btnNext");
            // The list exists only after the page changes, so it is looked up first; Find would
            // otherwise index past an empty result. Four rows hold the four Outlook contacts, with
            // Dee's two numbers shown as one row.
            WaitFor(() => wizard.Controls.Find("lwFaxNumberContacts", true).Length > 0 && Find<ListView>(wizard, "lwFaxNumberContacts").Items.Count == 4);
            ListView recipients = Find<ListView>(wizard, "lwFaxNumberContacts");
            foreach (ListViewItem item in recipients.Items.Cast<ListViewItem>().Where(i => i.Text == "Ann Berlin" || i.Text == "Ben London"))
                item.Checked = true;
            Click(wizard, "btnSend");
            string[] args = ClientArgs();
            // Numbers from the wizard keep their spaces, unlike contacts sent directly; the
            // arguments are sorted because their order is not asserted.
            Assert.Equal(new[] { "recipient=+44 20 71234567;Ben London", "recipient=+49 30 555100;Ann Berlin" }, args.Where(a => a.StartsWith("recipient=")).OrderBy(a => a));
            string[] files = args.Where(a => a.StartsWith("file=")).Select(a => Path.GetFileName(a.Replace('\\', '/'))).ToArray();
            // Both mails share a subject, and the expected names show a 0 suffix on the second
            // mail's HTML file; terms.pdf is absent because it was unticked.
            Assert.Equal(new[] { mail.Subject + ".html", mail.Subject + "0.html", "order.pdf" }, files.OrderBy(f => f));
        }

        [Fact]
        public void SelectedContactsGoToTheClientEachAsNumberAndName()
        {
            SendFax(Load("Outlook", "14.0", Outlook(c => c.Take(3).ToArray())));
            // Selected contacts go straight to the client without the wizard, with spaces removed
            // from the numbers ("+49 30 555100" becomes "+4930555100") and in selection order.
            Assert.Equal(new[] { "recipient=+4930555100;Ann Berlin", "recipient=+442071234567;Ben London", "recipient=+12125550100;Cy New York" }, ClientArgs());
        }

        [Fact]
        public void AContactWithTwoNumbersAsksWhichAndCancelStartsNothing()
        {
            // A WinForms timer ticks on the UI thread while the number picker is shown, polling
            // every 500 ms until a visible form exists.
            Timer cancel = new Timer { Interval = 500 };
            string asked = null;
            cancel.Tick += (o, e) =>
            {
                Form picker = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (picker == null) return;
                cancel.Stop();
                // Records the labels of both number choices joined by "|", to compare after the
                // picker is closed.
                asked = string.Join("|", picker.Controls.Find("rbFaxNumberOne", true).Concat(picker.Controls.Find("rbFaxNumberTwo", true)).Select(c => c.Text));
                Click(picker, "btnCancel");
            };
            cancel.Start();
            SendFax(Load("Outlook", "14.0", Outlook(c => c.Skip(3).ToArray())));
            // Each choice names the fax type and gives its number without spaces.
            Assert.Equal("Business Fax (+4930555200)|Home Fax (+4930555300)", asked);
            // The half-second pause gives a launched client time to write args.txt, so its absence
            // shows that Cancel started nothing.
            System.Threading.Thread.Sleep(500);
            Assert.False(File.Exists(Path.Combine(client, "args.txt")));
        }

        private static string Text(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "Dear Bob,\nthe order.\n");
            return path;
        }

        [Fact]
        public void TheHostAndItsVersionPickTheWrapper()
        {
            // "14.0.4760" picks the 2007 wrapper, while "11.0" and "11.0.5614" pick the 2003 one;
            // Project 12.0 and PowerPoint 15.0 also pick 2007 wrappers.
            Assert.IsType<office::Office2007.AddinWord>(Field(Load("Word", "14.0.4760", new Microsoft.Office.Interop.Word.Application()), "_currentAddin"));
            Assert.IsType<office::Office2003.AddinWord>(Field(Load("Word", "11.0", new Microsoft.Office.Interop.Word.Application()), "_currentAddin"));
            Assert.IsType<office::Office2003.AddinWord>(Field(Load("Word", "11.0.5614", new Microsoft.Office.Interop.Word.Application()), "_currentAddin"));
            Assert.IsType<office::Office2007.AddinMSProject>(Field(Load("Microsoft Project", "12.0", new Microsoft.Office.Interop.MSProject.Application()), "_currentAddin"));
            AddinModule powerPoint = Load("PowerPoint", "15.0", new Microsoft.Office.Interop.PowerPoint.Application());
            Assert.IsType<office::Office2007.AddinPowerPoint>(Field(powerPoint, "_currentAddin"));
            Assert.Equal("DORROLOR", ((ADXRibbonTab)Field(powerPoint, "_adxRibbonDorroLor")).Caption);
            AddinModule visio = Load("Visio", "9.0", new Microsoft.Office.Interop.Visio.Application());
            // Visio 9.0 leaves VersionOffice as "undefined", yet the 2003 Visio wrapper is still
            // chosen.
            Assert.Equal("undefined", Field(visio, "VersionOffice").ToString());
            Assert.IsType<office::Office2003.AddinVisio>(Field(visio, "_currentAddin"));

            // The key is removed first, with false meaning no error if it is absent, so the null
            // check below shows that an unknown host wrote nothing.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\EvleBex\Fax\OfficeIntegrations", false);
            AddinModule notepad = Load("Notepad", "14.0", new OfficeApplication { Name = "Notepad" });
            Assert.Null(Field(notepad, "_currentAddin"));
            // With no wrapper, the click must neither throw nor write the OfficeIntegrations key.
            SendFax(notepad);
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations"));
        }

        [Fact]
        public void Word2010SavesAPdfAndHandsItToTheClientAsOneArgument()
        {
            string name = "my letter " + Guid.NewGuid().ToString("N") + ".txt";
            Microsoft.Office.Interop.Word.Application word = new Microsoft.Office.Interop.Word.Application { Document = new Microsoft.Office.Interop.Word.Document(Text(name)) };
            SendFax(Load("Word", "14.0", word));
            // Exactly one argument is expected, and the file name contains spaces, so one line
            // shows the path arrived as a single argument.
            string pdf = Assert.Single(ClientArgs()).Substring("file=".Length);
            // The PDF is named after the document's file name with ".pdf" appended, e.g. "my
            // letter <guid>.txt.pdf".
            Assert.EndsWith("/" + name + ".pdf", pdf.Replace('\\', '/'));
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations");
            Assert.Equal("Word", key.GetValue("App"));
            // The add-in records the host name and the Office year, with version 14.0 written as
            // "2010".
            Assert.Equal("2010", key.GetValue("Version"));
        }

        [Fact]
        public void Word2003AndPowerPoint2003PrintToTheFaxPrinterAndRestoreThePrinter()
        {
            Microsoft.Office.Interop.Word.Application word = new Microsoft.Office.Interop.Word.Application { Document = new Microsoft.Office.Interop.Word.Document(Text("letter 2003.txt")) };
            SendFax(Load("Word", "11.0", word));
            // Printed lists the printer used, which is DorroLor, and ActivePrinter must be back to
            // "Default" after printing.
            Assert.Equal(new[] { "DorroLor" }, word.Document.Printed);
            Assert.Equal("Default", word.ActivePrinter);

            Microsoft.Office.Interop.PowerPoint.Application powerPoint = new Microsoft.Office.Interop.PowerPoint.Application { Document = new Microsoft.Office.Interop.PowerPoint.Presentation(Text("slides 2003.txt")) };
            SendFax(Load("PowerPoint", "11.0", powerPoint));
            Assert.Equal(new[] { "DorroLor" }, powerPoint.ActivePresentation.Printed);
            // PowerPoint keeps its printer in the presentation's PrintOptions, so the restore is
            // checked there.
            Assert.Equal("Default", powerPoint.ActivePresentation.PrintOptions.ActivePrinter);
        }
    }
}
