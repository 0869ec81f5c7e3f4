/*
 * Builds, after loading, one row per notification setting of the user plus a block of general
 * limits, and writes the edited values back when OK is pressed. The constructor adds only the
 * empty scrolling body. The load work fetches the settings and returns ShowSettings, which creates
 * every row. Each row and the general block register a closure in apply that copies their controls
 * into the setting objects. Save runs all of them first, then saves the contact, per-provider and
 * global settings in turn, stopping at the first error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using fax.Classes.Misc;
using fax.Classes.User;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// Settings, Notifications: per provider (mail, Skype, SMS) when to notify and where, and the
    /// settings for all of them
    /// </summary>
    public class ucPanelSettingsNotifications : ucBasePanel
    {
        /// <summary>
        /// The keys are indexed by position: 0 is the row caption, 1 the test message text and 2
        /// the text shown after a successful test. Every provider among the user's settings needs
        /// an entry here, or AddProvider throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<NotificationProvider, string[]> providerKeys = new Dictionary<NotificationProvider, string[]>
        {
            // caption, test message, test sent
            { NotificationProvider.Mail, new[] { "TXT_EMAIL", "MSG_TESTEMAIL_BODY", "TXT_TESTEMAIL_SENT" } },
            { NotificationProvider.Skype, new[] { "TXT_SKYPECHAT", "MSG_TESTCHAT", "TXT_TESTCHAT_SENT" } },
            { NotificationProvider.SMS, new[] { "TXT_SMS", "MSG_TESTSMS", "TXT_TESTESMS_SENT" } }
        };
        private FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true, Padding = new Padding(10) };
        private NumericUpDown numLimit = new NumericUpDown { Name = "numLimit", Maximum = 1000 };
        private CheckBox chkAttachReport = new CheckBox { Name = "chkAttachReport", AutoSize = true };
        private NumericUpDown numMaxAttachment = new NumericUpDown { Name = "numMaxAttachment", Maximum = 100 };
        private Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = Color.Red };
        /// <summary>
        /// These are deferred writers, one per provider row and one for the general block, kept in
        /// the order the rows were built; ShowSettings fills the list and Save runs it.
        /// </summary>
        private List<Action> apply = new List<Action>();

        public ucPanelSettingsNotifications()
        {
            Controls.Add(body);
            Load += (o, e) => Run(() =>
            {
                DorroLorUser.CurrentUser.LoadNotificationSettings();
                return ShowSettings;
            });
        }

        void ShowSettings()
        {
            DorroLorUser user = DorroLorUser.CurrentUser;
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TITLE_NOTIFICATIONS"], AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            foreach (NotificationSetting setting in user.NotificationSettings)
                AddProvider(setting);

            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_GENERALNOTIFICATIONSETTINGS"], AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_NOTIFY_LIMIT_PREFIX"], AutoSize = true });
            body.Controls.Add(numLimit);
            chkAttachReport.Text = LanguageConstStrings.Current["TXT_ATTACH_TRANSMISSION_REPORT"];
            body.Controls.Add(chkAttachReport);
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_ATTACHMENT"] + " " + LanguageConstStrings.Current["TXT_COLUMNHEADER_SIZE"], AutoSize = true });
            body.Controls.Add(numMaxAttachment);
            // The stored values must lie within the boxes' ranges, 0 to 1000 and 0 to 100 with the
            // default minimum of 0. Otherwise assigning Value throws ArgumentOutOfRangeException.
            numLimit.Value = user.GeneralSettings.SingleNotificationLimit;
            chkAttachReport.Checked = user.GeneralSettings.AttachTransmissionReport;
            numMaxAttachment.Value = user.GeneralSettings.MaxAttachmentSizeMB;
            // The closure reads the controls when it runs, not now, so it picks up whatever the
            // user has edited by the time Save is pressed.
            apply.Add(() =>
            {
                user.GeneralSettings.SingleNotificationLimit = (int)numLimit.Value;
                user.GeneralSettings.AttachTransmissionReport = chkAttachReport.Checked;
                user.GeneralSettings.MaxAttachmentSizeMB = (int)numMaxAttachment.Value;
            });

            Button btnSave = new Button { Name = "btnSave", AutoSize = true, Text = LanguageConstStrings.Current["BTN_OK"] };
            btnSave.Click += (o, e) => Save();
            body.Controls.Add(btnSave);
            body.Controls.Add(lblError);
        }

        void AddProvider(NotificationSetting setting)
        {
            string name = setting.Provider.ToString();
            string[] keys = providerKeys[setting.Provider];
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current[keys[0]], AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true };
            CheckBox[] checks = new CheckBox[4];
            string[] checkKeys = { "TXT_NOTIFY_ONSENT", "TXT_NOTIFY_ONFAIL", "TXT_NOTIFY_ONFAXIN", "TXT_NOTIFY_ONGROUP" };
            // The values follow the same order as checkKeys and as the indexes the apply closure
            // reads back: success, failure, inbox, group.
            bool[] values = { setting.NotifiyOnSuccess, setting.NotifiyOnFailure, setting.NotifiyOnInbox, setting.NotifiyOnGroup };
            for (int i = 0; i < 4; i++)
            {
                // Substring(11) drops the 11-character TXT_NOTIFY_ prefix, so the Mail provider
                // with TXT_NOTIFY_ONSENT gives chkMailONSENT.
                checks[i] = new CheckBox { Name = "chk" + name + checkKeys[i].Substring(11), AutoSize = true, Text = LanguageConstStrings.Current[checkKeys[i]], Checked = values[i] };
                row.Controls.Add(checks[i]);
            }
            // the mail address is the user's own; Skype and SMS take theirs here
            TextBox txtRecipient = new TextBox { Name = "txt" + name, Width = 200, Text = setting.Recipient, ReadOnly = setting.Provider == NotificationProvider.Mail };
            row.Controls.Add(txtRecipient);
            Button btnTest = new Button { Name = "btnTest" + name, AutoSize = true, Text = LanguageConstStrings.Current["TXT_TEST"] };
            btnTest.Click += (o, e) =>
            {
                // The recipient is read at the click, so the test uses the text as typed, even if
                // it hasn't been saved.
                string recipient = txtRecipient.Text;
                Run(() =>
                {
                    // The provider is passed as its enum name in lower case, such as mail, skype
                    // or sms. An empty error means the test was sent, and the success text for
                    // that provider is shown.
                    string error = DorroLorUser.CurrentUser.TestNotificationContactsSettings(LanguageConstStrings.Current[keys[1]], name.ToLower(), recipient);
                    return () => lblError.Text = error == "" ? LanguageConstStrings.Current[keys[2]] : error;
                });
            };
            row.Controls.Add(btnTest);
            body.Controls.Add(row);
            apply.Add(() =>
            {
                setting.NotifiyOnSuccess = checks[0].Checked;
                setting.NotifiyOnFailure = checks[1].Checked;
                setting.NotifiyOnInbox = checks[2].Checked;
                setting.NotifiyOnGroup = checks[3].Checked;
                setting.Recipient = txtRecipient.Text;
            });
        }

        void Run(Func<Action> work)
        {
            RunThread(work, error => lblError.Text = error);
        }

        void Save()
        {
            // Every row's control values are copied into the setting objects first, because the
            // save calls below take no arguments and can only send what is already on the user.
            apply.ForEach(a => a());
            Run(() =>
            {
                DorroLorUser user = DorroLorUser.CurrentUser;
                // Each later save runs only while the ones before returned an empty string, so the
                // first failure is the one shown and the remaining saves are skipped.
                string error = user.SaveNotificationContactsSettings();
                if (error == "")
                    error = user.SaveNotificationSettings();
                if (error == "")
                    error = user.SaveGlobalNotificationSettings();
                if (error != "")
                    return () => lblError.Text = error;
                return () =>
                {
                    UcReturn = UcPanelResult.Update;
                    Dispose();
                };
            });
        }
    }
}
