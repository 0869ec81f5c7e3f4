/*
 * Shows four drop-down lists for display language, region, currency and time zone, preselects the
 * user's current values and saves the chosen set. On load, the work passed to RunThread fetches
 * the four lists and the current user and returns the action that fills the boxes. Saving sends
 * the four selected items in one update call. An empty error string counts as success; the
 * language's culture name is then stored as lastLang and the panel ends with the Update result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using fax.Classes.Common;
using fax.Classes.Misc;
using fax.Classes.User;
using Region = fax.Classes.Common.Region;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// Settings, Language and region: the user's language, region, currency and time zone
    /// </summary>
    public class ucPanelSettingsLocalization : ucBasePanel
    {
        /// <summary>
        /// DisplayMember names the property each list shows, while the items themselves stay the
        /// model objects that Save casts back from SelectedItem.
        /// </summary>
        private ComboBox cmbLanguage = new ComboBox { Name = "cmbLanguage", DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, DisplayMember = "NativeName" };
        private ComboBox cmbRegion = new ComboBox { Name = "cmbRegion", DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, DisplayMember = "Name" };
        private ComboBox cmbCurrency = new ComboBox { Name = "cmbCurrency", DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, DisplayMember = "Name" };
        private ComboBox cmbTimeZone = new ComboBox { Name = "cmbTimeZone", DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, DisplayMember = "Name" };
        private Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = Color.Red };

        public ucPanelSettingsLocalization()
        {
            FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TITLE_LOCALIZATION"], AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            // Each entry pairs a caption key with its box, so every caption label is added
            // directly above its list.
            foreach (KeyValuePair<string, ComboBox> row in new Dictionary<string, ComboBox> { { "TXT_LANGUAGE", cmbLanguage }, { "TXT_REGION", cmbRegion }, { "TXT_CURRENCY", cmbCurrency }, { "TXT_TIMEZONE", cmbTimeZone } })
            {
                body.Controls.Add(new Label { Text = LanguageConstStrings.Current[row.Key], AutoSize = true });
                body.Controls.Add(row.Value);
            }
            Button btnSave = new Button { Name = "btnSave", AutoSize = true, Text = LanguageConstStrings.Current["BTN_OK"] };
            btnSave.Click += (o, e) => Save();
            body.Controls.Add(btnSave);
            body.Controls.Add(lblError);
            Controls.Add(body);
            Load += (o, e) => Run(() =>
            {
                List<DisplayLanguage> languages = DisplayLanguage.GetAll(true);
                List<Region> regions = Classes.Common.Region.GetAll(true);
                List<Currency> currencies = Currency.GetAll(null, true);
                List<Classes.Common.TimeZone> timeZones = Classes.Common.TimeZone.GetAll(true);
                DorroLorUser user = DorroLorUser.CurrentUser;
                return () =>
                {
                    // Each language is tested on the full culture name or the two-letter language
                    // code. FindIndex returns the first item that passes either test, so an
                    // earlier item that only shares the code wins over a later exact culture
                    // match.
                    Fill(cmbLanguage, languages, languages.FindIndex(l => l.LangCulture.Name == user.Culture.Name || l.Code == user.Culture.TwoLetterISOLanguageName));
                    // A user without a region gives -1 here, which Fill turns into the first item.
                    Fill(cmbRegion, regions, regions.FindIndex(r => user.Region != null && r.Code == user.Region.TwoLetterISORegionName));
                    Fill(cmbCurrency, currencies, currencies.FindIndex(c => c.Code == user.CurrencyCode));
                    Fill(cmbTimeZone, timeZones, timeZones.FindIndex(t => t.IsUserTimeZone));
                };
            });
        }

        /// <summary>
        /// Adds the items in list order and selects the given index. A -1 from a FindIndex with no
        /// match is raised to 0 by Math.Max, so the first item is selected rather than none.
        /// </summary>
        static void Fill(ComboBox combo, IList items, int selected)
        {
            foreach (object item in items)
                combo.Items.Add(item);
            combo.SelectedIndex = Math.Max(selected, 0);
        }

        void Run(Func<Action> work)
        {
            RunThread(work, error => lblError.Text = error);
        }

        void Save()
        {
            // The selections are read before Run, so the work uses these captured items instead of
            // touching the boxes.
            DisplayLanguage language = (DisplayLanguage)cmbLanguage.SelectedItem;
            Region region = (Region)cmbRegion.SelectedItem;
            Currency currency = (Currency)cmbCurrency.SelectedItem;
            Classes.Common.TimeZone timeZone = (Classes.Common.TimeZone)cmbTimeZone.SelectedItem;
            Run(() =>
            {
                string error = DorroLorUser.CurrentUser.UpdateLocalization(language, region, currency, timeZone);
                // A nonempty string is shown in the red label, and the panel stays open for
                // another try.
                if (error != "")
                    return () => lblError.Text = error;
                UserConstStrings.Current.Edit("lastLang", language.LangCulture.Name);
                return () =>
                {
                    UcReturn = UcPanelResult.Update;
                    Dispose();
                };
            });
        }
    }
}
