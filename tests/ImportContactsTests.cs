/*
 * Tests the contacts import from start to finish. A CSV file is written to the temp folder, picked
 * on the Settings import screen, read, imported through the service and then counted on the
 * Recipients screen. A second test calls the parser directly, once on a UTF-16 big-endian copy of
 * the same rows and once on plain text. The constructor loads English strings and the user
 * settings before any screen is built.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using fax.Api;
using fax.Classes;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class ImportContactsTests
    {
        /// <summary>
        /// Three rows that mix comma and semicolon separators and both column orders, number then
        /// name and name then number, with one non-ASCII name; the tests expect all three rows to
        /// be read either way.
        /// </summary>
        private const string Csv = "+49 30 1234567,Anna\r\nBen;+44 20 71234567\r\n+1 212 5550199,Jürgen\r\n";

        public ImportContactsTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
        }

        private static string Write(string name, string text, Encoding encoding)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            System.IO.File.WriteAllText(path, text, encoding);
            return path;
        }

        [Fact]
        public void ThreeContactsAreImportedAndShownInRecipients()
        {
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            string path = Write("contacts.csv", Csv, new UTF8Encoding(false));
            ucMainMenu menu = new ucMainMenu();
            // The until callback returns true at once, so Run returns as soon as the clicks and
            // the typed path are done, and the read count is asserted afterwards.
            Run(menu, m => { Click(m, "btnSettings"); Click(m, "btnSettingsImport"); Type(m, "txtFile", path); }, m => true);
            Assert.Equal("3 contacts were read from the file.", Find<Label>(menu, "lblResult").Text);
            Click(menu, "btnStartImport");
            WaitFor(() => Find<Label>(menu, "lblResult").Text == "3 of 3 contacts were imported.");
            // The names are sorted before comparing because the order of the service's listing is
            // not asserted.
            Assert.Equal(new[] { "Anna", "Ben", "Jürgen" }, ContactsApi.ListContacts().Cast<WeltaLin.ApiResponse>().Select(c => c.Get("name", "")).OrderBy(n => n));

            Click(menu, "btnSettingsRecipients");
            WaitFor(() => Find<ListView>(menu, "lvRecipients").Items.Count == 3);
            Assert.Equal(3, Find<ListView>(menu, "lvRecipients").Items.Count);
            menu.Dispose();
        }

        [Fact]
        public void ABigEndianFileIsReadAndAFileThatIsNotCsvIsRefused()
        {
            string big = Write("contacts-be.csv", Csv, new UnicodeEncoding(true, true));
            // The parsed dictionary is keyed by the number as written, so a row in name;number
            // order ("Ben") and one in number,name order ("Jürgen") both map from number to name.
            Assert.Equal("Jürgen", ParserCSV.ReadCSV(big)["+1 212 5550199"]);
            Assert.Equal("Ben", ParserCSV.ReadCSV(big)["+44 20 71234567"]);

            string notCsv = Write("notes.txt", "just some words\r\nand more words\r\n", new UTF8Encoding(false));
            // Text with no numbers yields an empty result and leaves the reason in the static
            // ErrMessage, which is read next.
            Assert.Empty(ParserCSV.ReadCSV(notCsv));
            Assert.Equal("The file holds no fax numbers and names in CSV form.", ParserCSV.ErrMessage);
        }
    }
}
