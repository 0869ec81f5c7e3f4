/*
 * Panel listing the saved contacts with check boxes, shared by two modes chosen by the action
 * argument. On Load, a background thread shows the cached contacts, downloads and saves them, and
 * shows them again. ShowContacts rebuilds the rows on the UI thread and, when sending a fax, ticks
 * the fax's current recipients. CheckedRecipients mirrors the ticked rows through ItemChecked,
 * keyed by fax number. Apply works from a copy of it on a background thread and reports back
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using fax.Classes.Contacts;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// A button that the panels turn on and off while their work runs.
    /// </summary>
    public class ActiveButton : Button
    {
        /// <summary>
        /// Another name for Enabled.
        /// </summary>
        public bool Active { get { return Enabled; } set { Enabled = value; } }
    }

    /// <summary>
    /// The saved contacts, checkable. RemoveRecipients: the settings page deletes the ticked ones.
    /// LoadRecipients: the first step of sending a fax takes the ticked ones and typed numbers.
    /// </summary>
    public class ucPanelRecipients : ucBasePanel
    {
        /// <summary>
        /// Decides the Apply caption, whether the typed-number row shows, whether Apply starts
        /// enabled, and whether Cancel drops the fax.
        /// </summary>
        private readonly ucPanelRecipientsAction action;
        protected ListView lvRecipients = new ListView { Name = "lvRecipients", CheckBoxes = true, View = View.Details, FullRowSelect = true };
        protected ActiveButton btnApply = new ActiveButton { Name = "btnApply", Active = false };
        protected ActiveButton btnCancel = new ActiveButton { Name = "btnCancel" };
        protected System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel { Name = "panel" };
        protected ProgressBar progressBar = new ProgressBar { Name = "progressBar", Visible = false };
        protected CheckBox chBoxAll = new CheckBox { Name = "chBoxAll", AutoSize = true, Visible = false };
        private FlowLayoutPanel typed = new FlowLayoutPanel { Name = "typed", Location = new Point(10, 10), Size = new Size(600, 60), Visible = false };
        private TextBox txtNumber = new TextBox { Name = "txtNumber", Width = 150 };
        private TextBox txtName = new TextBox { Name = "txtName", Width = 150 };
        private Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = Color.Red };

        protected Thread ThreadLoad { get; private set; }
        protected Thread ThreadChecked { get; private set; }
        protected Thread ThreadRemoveRecipients { get; set; }
        protected bool ThreadRemoveRecipientsAbort { get; set; }
        /// <summary>
        /// Maps the fax number of each ticked row to its name; rows that share a number share one
        /// entry.
        /// </summary>
        protected Dictionary<string, string> CheckedRecipients { get; private set; }

        public ucPanelRecipients(ucPanelRecipientsAction action)
        {
            this.action = action;
            CheckedRecipients = new Dictionary<string, string>();
            lvRecipients.Columns.Add(LanguageConstStrings.Current["TXT_FAX_NUMBER"], 200);
            lvRecipients.Columns.Add(LanguageConstStrings.Current["TXT_NAME"], 200);
            chBoxAll.Text = LanguageConstStrings.Current["TXT_RECIPIENTS"];
            btnApply.Text = LanguageConstStrings.Current[action == ucPanelRecipientsAction.RemoveRecipients ? "BTN_DELETE" : "BTN_NEXT"];
            btnCancel.Text = LanguageConstStrings.Current["BTN_CANCEL"];
            // When sending, Apply starts enabled; when deleting, it stays disabled until a row is
            // ticked (see lvRecipients_ItemChecked).
            btnApply.Active = action == ucPanelRecipientsAction.LoadRecipients;
            Button btnAdd = new Button { Name = "btnAdd", Text = LanguageConstStrings.Current["BTN_ADD"] };
            typed.Controls.AddRange(new Control[] { txtNumber, txtName, btnAdd, lblError });
            panel.Controls.Add(chBoxAll);
            panel.Controls.Add(progressBar);
            panel.Controls.Add(lvRecipients);
            Controls.AddRange(new Control[] { typed, panel, btnApply, btnCancel });

            Load += ucRemoveRecipientsLoad_Load;
            Paint += ucRecipients_Paint;
            MyForm.MouseHookDown += mouseHook_MouseDown;
            // Unsubscribed on disposal so the hook stops calling into a disposed panel.
            Disposed += (o, e) => MyForm.MouseHookDown -= mouseHook_MouseDown;
            btnApply.Click += btnRemoveApply_Click;
            btnCancel.Click += btnCancel_Click;
            btnAdd.Click += (o, e) => AddTyped();
            chBoxAll.CheckedChanged += chBoxAll_CheckedChanged;
            lvRecipients.ItemChecked += lvRecipients_ItemChecked;
        }

        protected virtual void ucRemoveRecipientsLoad_Load(object sender, EventArgs e)
        {
            btnApply.Size = btnCancel.Size = new Size(150, 31);
            int top = 10;
            if (action == ucPanelRecipientsAction.LoadRecipients)
            {
                typed.Visible = true;
                top = typed.Bottom;
            }
            panel.Location = new Point(10, top);
            // The panel fills the space above the buttons: with Height 400 and top 10, its height
            // is 400 - 10 - 31 - 15 = 344.
            panel.Size = new Size(Width - 18, Height - top - btnApply.Height - 15);
            progressBar.Size = new Size(panel.Width - 2, 17);
            // Inside panel, the progress bar sits on top and the list sits below it.
            lvRecipients.Location = new Point(0, progressBar.Height);
            lvRecipients.Size = new Size(panel.Width - 2, panel.Height - progressBar.Height);
            btnApply.Location = new Point(panel.Left, panel.Bottom + 6);
            btnCancel.Location = new Point(panel.Right - btnCancel.Width, panel.Bottom + 6);

            ThreadLoad = new Thread(() =>
            {
                // The sending mode needs a fax job before ShowContacts can tick its recipients and
                // before typed numbers can be added.
                if (action == ucPanelRecipientsAction.LoadRecipients && FaxJob.Current == null)
                    FaxJob.Create();
                // Cached contacts show first if any are stored; the list is rebuilt once the
                // downloaded contacts are saved.
                if (Contacts.Current.GetSavedContacts())
                    ShowContacts();
                Contacts.Current.DownloadContacts();
                Contacts.Current.SaveContacts();
                ShowContacts();
            }) { IsBackground = true };
            // not aborted with the panel: an abort inside Contacts would keep its lock taken
            ThreadLoad.Start();
        }

        void ShowContacts()
        {
            // Copied on the worker, so the UI call works on a fixed list.
            List<Contact> contacts = new List<Contact>(Contacts.Current.ListSavedContacts);
            try
            {
                Invoke(new DelegateLoad(() =>
                {
                    lvRecipients.Items.Clear();
                    // Cleared along with the rows. Setting Checked below raises ItemChecked, which
                    // adds the ticked rows back.
                    CheckedRecipients.Clear();
                    foreach (Contact contact in contacts)
                        lvRecipients.Items.Add(new ListViewItem(new[] { contact.FaxNumber, contact.Name }));
                    // the fax's recipients ticked; those that are not saved contacts as rows of their own
                    if (action == ucPanelRecipientsAction.LoadRecipients && FaxJob.Current != null)
                        foreach (FaxRecipient recipient in FaxJob.Current.Recipients)
                            (lvRecipients.Items.Cast<ListViewItem>().FirstOrDefault(item => item.Text == recipient.FaxNumber)
                                ?? lvRecipients.Items.Add(new ListViewItem(new[] { recipient.FaxNumber, recipient.Name }))).Checked = true;
                    // The tick-all box is offered only when there is at least one saved contact.
                    chBoxAll.Visible = contacts.Count > 0;
                }));
            }
            catch { }
        }

        void lvRecipients_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Text is the number column and SubItems[1] is the name.
            if (e.Item.Checked)
                CheckedRecipients[e.Item.Text] = e.Item.SubItems[1].Text;
            else
                CheckedRecipients.Remove(e.Item.Text);
            // In delete mode, Apply is enabled exactly while at least one row is ticked.
            if (action == ucPanelRecipientsAction.RemoveRecipients)
                btnApply.Active = CheckedRecipients.Count > 0;
        }

        void chBoxAll_CheckedChanged(object sender, EventArgs e)
        {
            // Read here, because the worker only calls back to the UI thread to tick or untick
            // every row.
            bool check = chBoxAll.Checked;
            ThreadChecked = new Thread(() =>
            {
                // Invoke blocks the worker until all rows are set; each change raises ItemChecked,
                // which updates CheckedRecipients.
                try { Invoke(new DelegateLoad(() => { foreach (ListViewItem item in lvRecipients.Items) item.Checked = check; })); } catch { }
            }) { IsBackground = true };
            lock (LstThreads) { LstThreads.Add(ThreadChecked); }
            ThreadChecked.Start();
        }

        /// <summary>
        /// Turns the list and "all" off while the work runs, and shows its progress
        /// </summary>
        protected void EditEnabled(bool enabled)
        {
            lvRecipients.Enabled = enabled;
            // The tick-all box comes back only when the list is re-enabled and has rows.
            chBoxAll.Visible = enabled && lvRecipients.Items.Count > 0;
            progressBar.Visible = !enabled;
            progressBar.Value = 0;
        }

        void AddTyped()
        {
            // AddRecipient returns an error message, which is empty on success; without a fax job,
            // the job-creation error text is shown instead.
            lblError.Text = FaxJob.Current == null ? LanguageConstStrings.Current["TXT_ERROR_FAXJOBCREATE_INCORRECT_RESPONCE"]
                : FaxJob.Current.AddRecipient(new FaxRecipient(txtNumber.Text, txtName.Text, enumRecipientType.entered), VersionOS.Create());
            if (lblError.Text == "")
            {
                // Added ticked, so ItemChecked records it in CheckedRecipients.
                lvRecipients.Items.Add(new ListViewItem(new[] { txtNumber.Text, txtName.Text })).Checked = true;
                txtNumber.Text = txtName.Text = "";
            }
        }

        protected virtual void mouseHook_MouseDown(object sender, MouseEventArgs e)
        {
        }

        protected virtual void ucRecipients_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Takes the unticked recipients out of the fax, adds the ticked contacts and goes on to
        /// its files
        /// </summary>
        protected virtual void btnRemoveApply_Click(object sender, EventArgs e)
        {
            EditEnabled(false);
            btnApply.Active = false;
            // A copy, so the worker reads a fixed set while the UI thread owns the original.
            Dictionary<string, string> checkedRecipients = new Dictionary<string, string>(CheckedRecipients);
            new Thread(() =>
            {
                string errors = "";
                // FindAll makes a new list, so removing recipients from the fax does not disturb
                // this loop. For example, with A and B in the fax and B and C ticked: A is
                // removed, B is kept and C is added.
                foreach (FaxRecipient recipient in FaxJob.Current.Recipients.FindAll(r => !checkedRecipients.ContainsKey(r.FaxNumber)))
                {
                    string error = FaxJob.Current.RemoveRecipient(recipient);
                    if (error != "")
                        errors += recipient.FaxNumber + ": " + error + "\n";
                }
                foreach (KeyValuePair<string, string> item in checkedRecipients)
                {
                    // Skipped because it is already in the fax, so it is not added twice.
                    if (FaxJob.Current.Recipients.Exists(r => r.FaxNumber == item.Key))
                        continue;
                    // Ticked rows are added as address-book recipients; typed numbers were already
                    // added by AddTyped.
                    string error = FaxJob.Current.AddRecipient(new FaxRecipient(item.Key, item.Value, enumRecipientType.local_address_book), VersionOS.Create());
                    if (error != "")
                        errors += item.Key + ": " + error + "\n";
                }
                Invoke(new DelegateLoad(() =>
                {
                    EditEnabled(true);
                    lblError.Text = errors;
                    btnApply.Active = true;
                    // Moves on only when every change succeeded and the fax has a recipient;
                    // otherwise the errors stay shown and Apply can be pressed again.
                    if (errors == "" && FaxJob.Current.Recipients.Count > 0)
                    {
                        UcReturn = UcPanelResult.SendFaxSelectedFiles;
                        Dispose();
                    }
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops the loading; when sending a fax, drops the fax
        /// </summary>
        protected virtual void btnCancel_Click(object sender, EventArgs e)
        {
            // In delete mode, Cancel only stops the panel's threads.
            StopThreads();
            if (action != ucPanelRecipientsAction.LoadRecipients)
                return;
            if (FaxJob.Current != null)
                FaxJob.Current.Cancel();
            // Runs in order: cancel the job, StaticDispose, then remove the FaxCmd. The null
            // checks allow cancelling before a job or command exists.
            FaxJob.StaticDispose();
            if (FaxCmd.Current != null)
                FaxCmd.Current.Remove();
            UcReturn = UcPanelResult.Cancel;
            Dispose();
        }
    }
}
