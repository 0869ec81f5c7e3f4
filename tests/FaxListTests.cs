/*
 * Drives the fax client's main menu screen against the shared service fixture, logged in as the
 * demo account. Open clicks a list button, picks the first row, and reads the texts of the details
 * panel joined with |, followed by the note, so tests match on those pieces. Each test checks one
 * list: inbox, outbox, sent or trash.
 */
using System.Linq;
using System.Windows.Forms;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class FaxListTests
    {
        public FaxListTests(ServiceFixture service)
        {
            // xUnit builds a new instance for each test, so the strings and the demo login are set
            // again every time.
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
            DorroLorUser.LogIn("demo@example.com", "demo");
        }

        /// <summary>Opens a list from the main menu, selects its newest fax and gives the details shown.</summary>
        private static string Open(string button, bool withPreview = true)
        {
            ucMainMenu menu = new ucMainMenu();
            Run(menu, m => Click(m, button), m => Find<ListBox>(m, "lstFaxes").Items.Count > 0);
            Find<ListBox>(menu, "lstFaxes").SelectedIndex = 0;
            PictureBox preview = Find<PictureBox>(menu, "picPreview");
            if (withPreview)
                WaitFor(() => preview.Image != null);
            // With withPreview false nothing waits, so this asserts right away that no preview
            // image was loaded.
            Assert.Equal(withPreview, preview.Image != null);
            string shown = string.Join("|", Find<Control>(menu, "details").Controls.Cast<Control>().Select(c => c.Text)) + "|" + Find<TextBox>(menu, "txtNote").Text;
            menu.Dispose();
            return shown;
        }

        [Fact]
        public void TheInboxShowsTheSenderTheNoteAndThePreview()
        {
            // The date is written with DateTime's formatting for the current culture, so the
            // expected text follows that culture.
            Assert.Equal("Sender|+442071234567|Sender name|London Office|Recipient|+4930555200|Received|" + new System.DateTime(2026, 3, 2, 10, 15, 0) + "|Pages|2|Call back about the order", Open("btnInbox"));
        }

        [Fact]
        public void TheOutboxShowsAWaitingFaxWithItsPrice()
        {
            string shown = Open("btnOutbox", false);
            Assert.Contains("|New York Office|", shown);
            Assert.Contains("|waiting|", shown);
            Assert.Contains("0.15", shown);
        }

        [Fact]
        public void SentShowsTheRecipientAndTheNote()
        {
            string shown = Open("btnSent");
            Assert.Contains("|Office Berlin|", shown);
            Assert.EndsWith("|Signed contract", shown);
        }

        [Fact]
        public void TheTrashShowsADeletedFax()
        {
            string shown = Open("btnTrash");
            Assert.Contains("|+442071234567|", shown);
            Assert.EndsWith("|Old draft", shown);
        }
    }
}
