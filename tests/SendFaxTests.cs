/*
 * Runs the send-fax wizard from the main menu against the test service, including arguments handed
 * over by a later program start. HandOver calls the private static fax.Program.srv_OnAppendArgs by
 * reflection with bare paths, "file=" paths, or "recipient=number;name" entries. MainMenu sets
 * frmContainer.CurrentPage so that handed-over arguments reach this screen. Dispose clears
 * CurrentPage, and both the constructor and Dispose remove FaxCmd.Current and dispose the FaxJob
 * statics, so no test starts with a fax left from another. ToFinal walks the cover, preview and
 * price steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using fax.Api;
using fax.Classes.Contacts;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using fax.Ui.MainMenuPanels;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class SendFaxTests : IDisposable
    {
        private readonly string pdf = Path.Combine(Path.GetTempPath(), "letter.pdf");
        private readonly string text = Path.Combine(Path.GetTempPath(), "note.txt");

        public SendFaxTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            if (FaxCmd.Current != null)
                FaxCmd.Current.Remove();
            FaxJob.StaticDispose();
            // A minimal PDF text with one page object, next to a plain text file as a second kind
            // of input.
            System.IO.File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Kids [2 0 R] >>\n2 0 obj << /Type /Page >>\n");
            System.IO.File.WriteAllText(text, "hello");
        }

        public void Dispose()
        {
            if (FaxCmd.Current != null)
                FaxCmd.Current.Remove();
            FaxJob.StaticDispose();
            typeof(frmContainer).GetProperty("CurrentPage").SetValue(null, null);
        }

        /// <summary>Hands arguments over as a later fax.exe does.</summary>
        private static void HandOver(params string[] args)
        {
            typeof(frmContainer).Assembly.GetType("fax.Program").GetMethod("srv_OnAppendArgs", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>The main menu, shown as the window's current screen.</summary>
        private static ucMainMenu MainMenu(Func<ucBaseControl, bool> until)
        {
            ucMainMenu menu = new ucMainMenu();
            typeof(frmContainer).GetProperty("CurrentPage").SetValue(null, menu);
            Run(menu, m => { }, until);
            return menu;
        }

        /// <summary>Cover page (the first cover, with a text), preview, then the final step.</summary>
        private static void ToFinal(ucMainMenu menu)
        {
            Click(menu, "btnNext");
            WaitFor(() => menu.Controls.Find("lstCovers", true).Length > 0 && Find<ListBox>(menu, "lstCovers").Items.Count == 2);
            // Picks index 1 of the two cover entries, then types the cover text.
            Find<ListBox>(menu, "lstCovers").SelectedIndex = 1;
            Type(menu, "txtCoverText", "Please call back");
            Click(menu, "btnNext");
            // The preview has one control per file, so the wait ends only when every file of the
            // fax is shown.
            WaitFor(() => menu.Controls.Find("pages", true).Length > 0 && Find<Control>(menu, "pages").Controls.Count == FaxJob.Current.Files.Count);
            Assert.Equal(FaxJob.Current.Files.Count, Find<Control>(menu, "pages").Controls.Count);
            Click(menu, "btnNext");
            // A filled price label marks the final step as loaded.
            WaitFor(() => menu.Controls.Find("lblPrice", true).Length > 0 && Find<Label>(menu, "lblPrice").Text != "");
        }

        /// <summary>Whether the recipients step still loads its list</summary>
        private static bool LoadingRecipients()
        {
            System.Threading.Thread load = (System.Threading.Thread)typeof(ucPanelRecipients).GetProperty("ThreadLoad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ucMainMenu.CurrentPage);
            // A null thread counts as still loading, so the wait ends only once a load was started
            // and has finished.
            return load == null || load.IsAlive;
        }

        private static void Send(ucMainMenu menu, string error)
        {
            Click(menu, "btnNext");
            WaitFor(() => menu.Controls.Find("lblFinished", true).Length > 0 || Error(menu) == error);
        }

        [Fact]
        public void TheWizardTakesAContactATypedNumberAndAHandedInFile()
        {
            Contact.Add("+49 30 1111111", "One");
            ucMainMenu menu = MainMenu(m => true);
            Click(menu, "btnSendFax");
            WaitFor(() => menu.Controls.Find("lvRecipients", true).Length > 0 && Find<ListView>(menu, "lvRecipients").Items.Count == 1);
            Type(menu, "txtNumber", "123");
            Click(menu, "btnAdd");
            // "123" is refused with this message and is not added.
            Assert.Equal("The fax number is not valid.", Error(menu));
            Type(menu, "txtNumber", "+44 20 7123 4567");
            Type(menu, "txtName", "London");
            Click(menu, "btnAdd");
            Assert.Equal("", Error(menu));
            Find<ListView>(menu, "lvRecipients").Items[0].Checked = true;
            Click(menu, "btnApply");
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0);
            // The typed number keeps its spaces, while the saved contact's number shows without
            // them; the typed one comes first.
            Assert.Equal(new[] { "+44 20 7123 4567", "+49301111111" }, FaxJob.Current.Recipients.Select(r => r.FaxNumber));

            HandOver(text);
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0 && Find<ListBox>(menu, "lstFiles").Items.Count == 1);
            // A bare path handed over is recorded with App "shell".
            Assert.Equal("shell", FaxJob.Current.Files.Single().App);
            // a later hand-over brings the earlier file again: the fax keeps it once
            HandOver("file=" + pdf);
            // The three-second wait is expected to time out, since the test asserts two files: the
            // text file handed again is kept only once, and the PDF is added.
            WaitFor(() => FaxJob.Current.Files.Count > 2, 3);
            Assert.Equal(new[] { text, pdf }, FaxJob.Current.Files.Select(f => f.Path));
            ToFinal(menu);
            Send(menu, "You have not enough credit to send this fax.");
            Assert.Equal("You have not enough credit to send this fax.", Error(menu));
            Click(menu, "btnCancel");
            // Cancel on the final step clears FaxJob.Current.
            Assert.Null(FaxJob.Current);
            menu.Dispose();
        }

        [Fact]
        public void AHandedInFaxIsSentWithCreditAndTheNextBatchArrivesOnce()
        {
            ucMainMenu menu = MainMenu(m => true);
            // A handed-over recipient is a number and a name separated by ";", here with no "+"
            // before the number.
            HandOver("file=" + pdf, "recipient=4930555000;Bob");
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0 && Find<ListBox>(menu, "lstFiles").Items.Count == 1);
            // Back shows Bob ticked; unticked, Next takes him out of the fax
            Click(menu, "btnBack");
            WaitFor(() => ucMainMenu.CurrentPage is ucPanelRecipients && !LoadingRecipients());
            ListViewItem bob = Find<ListView>(menu, "lvRecipients").Items.Cast<ListViewItem>().Single();
            Assert.True(bob.Checked);
            bob.Checked = false;
            Type(menu, "txtNumber", "+44 20 7123 4567");
            Click(menu, "btnAdd");
            Click(menu, "btnApply");
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0);
            Assert.Equal("+44 20 7123 4567", FaxJob.Current.Recipients.Single().FaxNumber);
            ToFinal(menu);
            Send(menu, "You have not enough credit to send this fax.");
            // One unit of credit is added to the sandbox user, so the second Send, expecting no
            // error, reaches the finished page.
            ShoppingApi.AddCreditToSandboxUser(1, "test");
            Send(menu, "");
            Assert.NotEmpty(menu.Controls.Find("lblFinished", true));
            // After sending, the handed-over recipients are no longer held by FaxCmd.Current.
            Assert.Null(FaxCmd.Current.Recipients);
            WeltaLin.ApiResponse sent = FaxHistoryApi.ListOutboxFaxes(1, 15).GetList("OutboxFaxes")[0];
            // The newest outbox fax has the typed number with its spaces removed.
            Assert.Equal("+442071234567", sent.Get("formatted_number", ""));

            HandOver("file=" + pdf, "recipient=4930555000;Bob");
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0 && Find<ListBox>(menu, "lstFiles").Items.Count > 0);
            Application.DoEvents();
            // Handing the same batch over again starts a new fax that holds the PDF once.
            Assert.Single(FaxJob.Current.Files);
            menu.Dispose();
        }
    }
}
