/*
 * Lets the user pick a CSV file, parses it whenever the path changes, and imports the parsed
 * entries into the contact list. Each parse replaces the contacts field and shows either the
 * parser's error text or the count found. The start button is enabled only while that count is
 * above zero. Import downloads the current contacts, adds each entry, saves once and reports how
 * many were added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using fax.Classes;
using fax.Classes.Contacts;
using fax.Classes.Misc;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// Settings, Import contacts: reads fax numbers and names from a CSV file and saves them as
    /// contacts.
    /// </summary>
    public class ucPanelSettingsImportContacts : ucBasePanel
    {
        private TextBox txtFile = new TextBox { Name = "txtFile", Width = 400 };
        private Label lblResult = new Label { Name = "lblResult", AutoSize = true };
        private Button btnStartImport = new Button { Name = "btnStartImport", AutoSize = true, Enabled = false };
        private Dictionary<string, string> contacts = new Dictionary<string, string>();

        public ucPanelSettingsImportContacts()
        {
            FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TITLE_IMPORT_CONTACTS"], AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            FlowLayoutPanel file = new FlowLayoutPanel { AutoSize = true };
            Button btnBrowse = new Button { Name = "btnBrowse", Text = "...", Width = 30 };
            file.Controls.Add(txtFile);
            file.Controls.Add(btnBrowse);
            body.Controls.Add(file);
            body.Controls.Add(lblResult);
            btnStartImport.Text = LanguageConstStrings.Current["BTN_START_IMPORT"];
            body.Controls.Add(btnStartImport);
            Controls.Add(body);

            btnBrowse.Click += (o, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv|*.*|*.*" };
                if (dialog.ShowDialog() == DialogResult.OK)
                    txtFile.Text = dialog.FileName;
            };
            // This fires on every keystroke as well as when the browse dialog sets the path, so a
            // partly typed path is parsed too; it usually gives zero entries and disables the
            // button.
            txtFile.TextChanged += (o, e) => ReadFile();
            btnStartImport.Click += (o, e) => Import();
        }

        void ReadFile()
        {
            contacts = ParserCSV.ReadCSV(txtFile.Text);
            lblResult.Text = contacts.Count == 0 ? ParserCSV.ErrMessage : string.Format(LanguageConstStrings.Current["MSG_IMPORT_CONTACTS"], contacts.Count);
            btnStartImport.Enabled = contacts.Count > 0;
        }

        void Import()
        {
            // The dictionary is held in a local so that a reparse during the import, which rebinds
            // the field, can't change the set being added. The button stays disabled until the
            // next successful parse.
            Dictionary<string, string> read = contacts;
            btnStartImport.Enabled = false;
            RunThread(() =>
            {
                int saved = 0;
                // The contacts are downloaded first so that new entries join the current list.
                // Only adds that return non-null are counted: with 10 entries and 8 accepted, the
                // message gets 8 and 10.
                Contacts.Current.DownloadContacts();
                foreach (KeyValuePair<string, string> contact in read)
                    if (Contacts.Current.AddContact(contact.Key, contact.Value) != null)
                        saved++;
                Contacts.Current.SaveContacts();
                return () => lblResult.Text = string.Format(LanguageConstStrings.Current["TXT_IMPORT"], saved, read.Count);
            }, error => lblResult.Text = error);
        }
    }
}
