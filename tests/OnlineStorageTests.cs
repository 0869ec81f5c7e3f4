/*
 * Drives the online storage step of the send-fax wizard against the test service. OpenStorage
 * starts a fax to one typed number, applies it, and opens the storage page, waiting until its two
 * provider buttons exist. The constructor creates a new user for each test, puts the Browser
 * folder at the front of PATH, points BROWSER_LOG at a temp file and deletes that file, so the log
 * holds only the pages opened during that test. Dispose removes any current FaxCmd and disposes
 * the FaxJob statics so the next test starts with no current fax.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using fax.Api;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class OnlineStorageTests : IDisposable
    {
        private readonly string browserLog = Path.Combine(Path.GetTempPath(), "dorrolor-test-browser.log");

        public OnlineStorageTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            // the browser stand-in opens the pages it is given
            string browser = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Browser"));
            // The check keeps the folder from being prepended again for each test instance in the
            // same process; ":" is the Unix PATH separator.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(browser))
                Environment.SetEnvironmentVariable("PATH", browser + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("BROWSER_LOG", browserLog);
            System.IO.File.Delete(browserLog);
        }

        public void Dispose()
        {
            if (FaxCmd.Current != null)
                FaxCmd.Current.Remove();
            FaxJob.StaticDispose();
        }

        /// <summary>A new fax to one typed number, at the online storage of its files step.</summary>
        private static ucMainMenu OpenStorage()
        {
            ucMainMenu menu = new ucMainMenu();
            // Run returns once clicking Send Fax has created FaxJob.Current.
            Run(menu, m => Click(m, "btnSendFax"), m => FaxJob.Current != null);
            Type(menu, "txtNumber", "+49 30 555000");
            Click(menu, "btnAdd");
            Click(menu, "btnApply");
            WaitFor(() => menu.Controls.Find("btnOnlineStorage", true).Length > 0);
            Click(menu, "btnOnlineStorage");
            // The panel is looked up before its children are counted, because Find would fail
            // while the page is still being built.
            WaitFor(() => menu.Controls.Find("providers", true).Length > 0 && Find<Control>(menu, "providers").Controls.Count == 2);
            return menu;
        }

        private static string[] Entries(ucMainMenu menu)
        {
            return Find<ListView>(menu, "lvFiles").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private static void Activate(ucMainMenu menu, string entry)
        {
            ListView list = Find<ListView>(menu, "lvFiles");
            list.Items.Cast<ListViewItem>().First(i => i.Text == entry).Selected = true;
            // Selecting the row and then raising OnItemActivate acts like a double click; First
            // throws if the entry is not listed.
            Raise(list, "OnItemActivate");
        }

        [Fact]
        public void AFileFromAnAuthorizedStorageIsAddedToTheFaxAndItsPreview()
        {
            ucMainMenu menu = OpenStorage();
            // Provider tiles are not Button controls, so Press raises mouse-down and click instead
            // of PerformClick.
            Press(Find<Control>(menu, "btndropbox"));
            // Forty seconds are allowed because authorization goes through a browser page before
            // the listing arrives.
            WaitFor(() => Entries(menu).Contains("Documents"), 40);
            // The log shows that the authorization page was opened for the dropbox provider.
            Assert.Contains("OnlineStorage/Authorize?provider=dropbox", System.IO.File.ReadAllText(browserLog));
            Activate(menu, "Documents");
            WaitFor(() => Entries(menu).Contains("Invoice.pdf"));
            // Inside a folder, ".." comes first for going back up.
            Assert.Equal(new[] { "..", "Invoice.pdf" }, Entries(menu));
            Activate(menu, "Invoice.pdf");
            WaitFor(() => menu.Controls.Find("lstFiles", true).Length > 0);
            // Activating a file adds it to the fax and moves to the files page.
            Assert.Equal("Invoice.pdf", FaxJob.Current.Files.Single().Name);

            Click(menu, "btnNext");
            WaitFor(() => menu.Controls.Find("lstCovers", true).Length > 0 && Find<ListBox>(menu, "lstCovers").Items.Count > 0);
            Click(menu, "btnNext");
            // The preview shows one control per page, and this single file is expected to give one
            // page.
            WaitFor(() => menu.Controls.Find("pages", true).Length > 0 && Find<Control>(menu, "pages").Controls.Count == 1);
            Assert.Single(Find<Control>(menu, "pages").Controls);
            menu.Dispose();
        }

        [Fact]
        public void ADroppedAuthorizationAsksAgainAndAPasswordIsChecked()
        {
            ucMainMenu menu = OpenStorage();
            Press(Find<Control>(menu, "btnbox"));
            WaitFor(() => Find<Control>(menu, "login").Visible);
            Type(menu, "txtStorageUser", "demo");
            Type(menu, "txtStoragePassword", "wrong");
            Click(menu, "btnAuthorize");
            // lblError starts empty, so the wait ends when any message appears.
            WaitFor(() => Error(menu) != "");
            Assert.Equal("Wrong user name or password.", Error(menu));
            Type(menu, "txtStoragePassword", "demo");
            Click(menu, "btnAuthorize");
            WaitFor(() => Entries(menu).Contains("Letter.pdf"));
            Assert.Equal(new[] { "Letter.pdf" }, Entries(menu));

            // Dropping the service-side authorization must make the next press show the login
            // again, with the file list cleared.
            OnlineStorageApi.DropAuthentication("box");
            Press(Find<Control>(menu, "btnbox"));
            WaitFor(() => Find<Control>(menu, "login").Visible);
            Assert.True(Find<Control>(menu, "login").Visible);
            Assert.Empty(Entries(menu));
            menu.Dispose();
        }
    }
}
