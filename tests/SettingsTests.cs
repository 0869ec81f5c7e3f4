/*
 * Drives the main menu's settings pages against the shared service and checks that the
 * localization and notification choices are stored. Each test opens a new ucMainMenu through
 * OpenSettings, acts on controls by name with the Screens helpers, and waits for an error text or
 * for the menu's disposal before asserting. The constructor loads English strings and the user
 * constants, then creates a user with a fresh address so no test sees settings saved by another.
 */
using System;
using System.IO;
using System.Windows.Forms;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class SettingsTests
    {
        private readonly ServiceFixture service;

        public SettingsTests(ServiceFixture service)
        {
            this.service = service;
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
        }

        /// <summary>The main menu with one of its settings pages open, once the page has loaded.</summary>
        private static ucMainMenu OpenSettings(string button, string loaded)
        {
            ucMainMenu menu = new ucMainMenu();
            // The page is ready once the named control exists and, if it is a ComboBox, once it
            // has items; setting SelectedIndex on an empty combo would throw
            // ArgumentOutOfRangeException.
            Run(menu, m => { Click(m, "btnSettings"); Click(m, button); }, m => m.Controls.Find(loaded, true).Length > 0 && !(m.Controls.Find(loaded, true)[0] is ComboBox && ((ComboBox)m.Controls.Find(loaded, true)[0]).Items.Count == 0));
            return menu;
        }

        [Fact]
        public void AChangedLanguageAndCurrencyAreSavedAndTheProfileReloaded()
        {
            ucMainMenu menu = OpenSettings("btnSettingsLocalization", "cmbLanguage");
            try
            {
                // The tests expect index 1 of the language and currency lists to be the values
                // asserted below.
                Find<ComboBox>(menu, "cmbLanguage").SelectedIndex = 1;
                Find<ComboBox>(menu, "cmbCurrency").SelectedIndex = 1;
                Click(menu, "btnSave");
                // A successful save closes the menu with UcResult.Update, so disposal marks the
                // end of the save.
                WaitFor(() => menu.IsDisposed);
                Assert.Equal(UcResult.Update, menu.UcReturn);
                Assert.Equal("de", UserConstStrings.Current.Get("lastLang"));
                DorroLorUser.CurrentUser.LoadCultureInfo();
                Assert.Equal("de", DorroLorUser.CurrentUser.Culture.Name);
                Assert.Equal("USD", DorroLorUser.CurrentUser.CurrencyCode);
            }
            finally
            {
                // lastLang is persisted in the user constants, so it is removed even on failure;
                // otherwise later runs would start in the changed language.
                UserConstStrings.Current.Remove("lastLang");
            }
        }

        [Fact]
        public void NotificationsAreSavedTestedAndAWrongMobileIsRefused()
        {
            ucMainMenu menu = OpenSettings("btnSettingsNotifications", "chkMailONFAXIN");
            Click(menu, "btnTestMail");
            // Error returns "" until the page shows a message.
            WaitFor(() => Error(menu) != "");
            Assert.Equal("A test e-mail was sent.", Error(menu));
            // The service records each mail it sends in state.xml under the fixture's data folder.
            Assert.Contains("This is a test message from DorroLor.", File.ReadAllText(Path.Combine(service.DataDir, "state.xml")));

            Find<CheckBox>(menu, "chkMailONFAXIN").Checked = true;
            Type(menu, "txtSMS", "12ab");
            Click(menu, "btnSave");
            // The earlier mail message is still shown, so the wait is for a different text.
            WaitFor(() => Error(menu) != "A test e-mail was sent.");
            Assert.Equal("The mobile number is not valid.", Error(menu));

            Type(menu, "txtSMS", "+491701234567");
            Click(menu, "btnSave");
            WaitFor(() => menu.IsDisposed);
            Assert.Equal(UcResult.Update, menu.UcReturn);

            // A fresh menu reads the settings back, so these checks see what was saved, not what
            // was typed; chkMailONSENT was never ticked.
            menu = OpenSettings("btnSettingsNotifications", "chkMailONFAXIN");
            Assert.True(Find<CheckBox>(menu, "chkMailONFAXIN").Checked);
            Assert.False(Find<CheckBox>(menu, "chkMailONSENT").Checked);
            Assert.Equal("+491701234567", Find<TextBox>(menu, "txtSMS").Text);
            // This menu is never saved, so nothing else disposes it.
            menu.Dispose();
        }
    }
}
