/*
 * Tests the Recipients settings screen against the service. The constructor creates a new user and
 * three saved contacts for each test, and OpenRecipients waits until all three rows are shown.
 * Delete ticks the given rows, clicks Apply, and waits until the list is enabled again and the
 * progress bar is hidden, which the tests take as the end of a deletion run. Another test saves a
 * local contact to the per-user XML file and reads it back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using fax.Api;
using fax.Classes.Contacts;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class RecipientsTests
    {
        public RecipientsTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            Contact.Add("+49 30 1111111", "One");
            Contact.Add("+49 30 2222222", "Two");
            Contact.Add("+49 30 3333333", "Three");
        }

        /// <summary>Opens Settings, then Recipients, from the main menu and waits for the saved contacts.</summary>
        private static ucMainMenu OpenRecipients()
        {
            ucMainMenu menu = new ucMainMenu();
            // The rows load asynchronously, so Run waits until all three contacts are listed.
            Run(menu, m => { Click(m, "btnSettings"); Click(m, "btnSettingsRecipients"); }, m => Find<ListView>(m, "lvRecipients").Items.Count == 3);
            return menu;
        }

        private static void Delete(ucMainMenu menu, params int[] rows)
        {
            ListView list = Find<ListView>(menu, "lvRecipients");
            foreach (int row in rows)
                list.Items[row].Checked = true;
            Click(menu, "btnApply");
            // Clicking Apply with no rows ticked still waits on the same condition, as used after
            // ticking through chBoxAll.
            WaitFor(() => list.Enabled && !Find<ProgressBar>(menu, "progressBar").Visible);
        }

        [Fact]
        public void TickedContactsAreDeletedThenAll()
        {
            ucMainMenu menu = OpenRecipients();
            ListView list = Find<ListView>(menu, "lvRecipients");
            // Rows 0 and 2 remove "One" and "Three"; the list shows the remaining number without
            // spaces, "+49302222222".
            Delete(menu, 0, 2);
            Assert.Equal(new[] { "+49302222222" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(new[] { "Two" }, ContactsApi.ListContacts().Cast<WeltaLin.ApiResponse>().Select(c => c.Get("name", "")));

            // The test waits until the first row is ticked before deleting, then passes no rows
            // because chBoxAll has ticked them all.
            Find<CheckBox>(menu, "chBoxAll").Checked = true;
            WaitFor(() => list.Items[0].Checked);
            Delete(menu);
            Assert.Empty(list.Items);
            Assert.Empty(ContactsApi.ListContacts());
            Assert.True(list.Enabled);
            menu.Dispose();
        }

        [Fact]
        public void ALocalContactIsSavedAndLoadedAgain()
        {
            // The contact is added with an empty uuid, and the test expects it back with an empty
            // uuid after loading.
            Contacts.Current.ListSavedContacts.Add(new Contact("", "+49 30 4444444", "Local"));
            Contacts.Current.SaveContacts();
            string file = frmContainer.PathDir + "\\Contacts_" + DorroLorUser.CurrentUser.Username + ".xml";
            // The file may be locked or half written while it is saved, so an IOException counts
            // as not ready, and the closing </Options> tag marks a complete file.
            WaitFor(() => { try { return System.IO.File.ReadAllText(file).Contains("Local") && System.IO.File.ReadAllText(file).Contains("</Options>"); } catch (System.IO.IOException) { return false; } });
            Assert.True(Contacts.Current.GetSavedContacts());
            Assert.Contains(Contacts.Current.ListSavedContacts, c => c.Name == "Local" && c.Uuid == "");
        }

        [Fact]
        public void CancelStopsAfterTheDeletionInProgress()
        {
            ucMainMenu menu = OpenRecipients();
            ListView list = Find<ListView>(menu, "lvRecipients");
            foreach (ListViewItem item in list.Items)
                item.Checked = true;
            Click(menu, "btnApply");
            // Cancel comes right after Apply, so at most the deletion already running may finish:
            // three contacts, or two if one was deleted.
            Click(menu, "btnCancel");
            WaitFor(() => list.Enabled);
            // The pause and message pump let a deletion in flight finish before the contacts are
            // counted.
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            Assert.InRange(ContactsApi.ListContacts().Count, 2, 3);
            Assert.True(Find<Button>(menu, "btnApply").Enabled);
            menu.Dispose();
        }
    }
}
