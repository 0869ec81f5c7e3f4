/*
 * Deletes the checked contact numbers on a background thread, in a settings-page form of the
 * recipients panel whose controls are laid out to fill it. The apply handler starts a worker that
 * deletes each number through Contacts.Current. After each deletion it uses Invoke to drop the
 * number's list row and record it in removedRecipients on the UI thread. Cancel sets a flag the
 * worker checks between deletions, then removes the recorded numbers from CheckedRecipients.
 * SetEnabledControls restores the buttons and list after completion or cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using fax.Classes.Contacts;
using System.Threading;
using System.Drawing;

namespace fax.Ui.MainMenuPanels
{
    public class ucPanelSettingsRecipients : ucPanelRecipients
    {
        /// <summary>
        /// Created in the load handler and never cleared in this class, so it holds numbers deleted
        /// across all apply runs.
        /// </summary>
        private List<string> removedRecipients;
        public ucPanelSettingsRecipients() : base(ucPanelRecipientsAction.RemoveRecipients)
        {
            this.SizeChanged += ucPanelSettingsRecipients_SizeChanged;
        }

        private void ucPanelSettingsRecipients_SizeChanged(object sender, EventArgs e)
        {
            // The two widths leave a 20-pixel gap: a width of 400 gives 215 and 165, totalling
            // 380.
            lvRecipients.Columns[0].Width = lvRecipients.Width / 2 + 15;
            lvRecipients.Columns[1].Width = lvRecipients.Width / 2 - 35;
        }

        protected override void ucRemoveRecipientsLoad_Load(object sender, EventArgs e)
        {
            base.ucRemoveRecipientsLoad_Load(sender, e);

            btnCancel.Size = new Size(150, 31);
            btnApply.Size = new Size(150, 31);

            panel.Location = new Point(10, 10);
            // Height leaves room below for the 31-pixel buttons plus 21 pixels of gaps, so a
            // 300-pixel control gives a 248-pixel panel.
            panel.Size = new Size(this.Width - 18, this.Height - btnApply.Height - 15 - 6);

            // Both buttons sit 6 pixels under the panel, apply at its left edge and cancel flush
            // with its right edge.
            btnApply.Location = new Point(panel.Location.X, panel.Height + panel.Location.Y + 6);
            btnCancel.Location = new Point(panel.Location.X + panel.Width - btnCancel.Width, panel.Height + panel.Location.Y + 6);

            progressBar.Size = new Size(panel.Width - 2, 17);

            lvRecipients.Location = new Point(0, progressBar.Height);
            lvRecipients.Size = new Size(panel.Width - 2, panel.Height - progressBar.Height);

            chBoxAll.Location = new Point(4, 3);

            // Column widths are set once here, because the size may not change after loading.
            ucPanelSettingsRecipients_SizeChanged(sender, new EventArgs());

            removedRecipients = new List<string>();

            // Cancel stays inactive until a removal is running.
            btnCancel.Active = false;
        }

        /// <summary>
        /// Left empty so the base class's mouse-hook handling does nothing in this panel.
        /// </summary>
        protected override void mouseHook_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            
        }

        protected override void ucRecipients_Paint(object sender, PaintEventArgs e)
        {
            
        }

        protected override void btnRemoveApply_Click(object sender, EventArgs e)
        {
            // The flag is reset first so a cancel from an earlier run does not stop this one.
            ThreadRemoveRecipientsAbort = false;
            // Nothing starts while the load or check threads run, or when no number is checked.
            if (ThreadLoad != null && ThreadLoad.ThreadState == ThreadState.Running)
                return;
            if (ThreadChecked != null && ThreadChecked.ThreadState == ThreadState.Running)
                return;
            if (CheckedRecipients == null || CheckedRecipients.Count == 0)
                return;

            EditEnabled(false);
            btnApply.Active = false;
            btnCancel.Active = true;

            ThreadRemoveRecipients = new Thread(new ThreadStart(() =>
                {
                    int k = 0;
                    // The bar advances one step per number, reaching its maximum when all are
                    // deleted.
                    progressBar.Maximum = CheckedRecipients.Count;
                    if (ThreadRemoveRecipientsAbort)
                        return;
                    try
                    {
                        foreach (KeyValuePair<string, string> item in CheckedRecipients)
                        {
                            // Checked once per number, so after a cancel the number being deleted
                            // still has its row removed.
                            if (ThreadRemoveRecipientsAbort)
                                return;

                            Contacts.Current.DeleteContactNumber(item.Key);

                            DelegateLoad d = new DelegateLoad(() =>
                                {
                                    // btnCancel_Click uses this list, on this UI thread, to drop
                                    // numbers that are already deleted from CheckedRecipients.
                                    removedRecipients.Add(item.Key);
                                    foreach (ListViewItem itemLv in lvRecipients.CheckedItems)
                                    {
                                        // Only the first checked row with this text is removed,
                                        // and return ends the delegate there.
                                        if (itemLv.Text == item.Key)
                                        {
                                            lvRecipients.Items.Remove(itemLv);
                                            return;
                                        }
                                    }
                                });
                            // Invoke waits for the UI thread, so the row is gone and the number
                            // recorded as removed before the next deletion.
                            Invoke(d);
                            
                            progressBar.Value = ++k;
                        }
                        // After the last number, the checked set is emptied and the controls
                        // restored on the UI thread.
                        DelegateLoad dEnd = new DelegateLoad(() =>
                            {
                                CheckedRecipients.Clear();
                                SetEnabledControls();
                            });
                        Invoke(dEnd);
                    }
                    catch (Exception ex)
                    {
                        // The error is reported and the controls come back, as after a cancel.
                        if (!(ex is ThreadAbortException) && !IsDisposed)
                            Invoke(new DelegateLoad(() =>
                                {
                                    fax.Classes.Misc.AppUtility.SendErrorMessage(ex.ToString(), "");
                                    btnCancel_Click(this, EventArgs.Empty);
                                }));
                    }
                }));
            ThreadRemoveRecipients.Start();
        }

        void SetEnabledControls()
        {
            lvRecipients.Enabled = true;
            btnCancel.Active =  progressBar.Visible = false;
            // The select-all box shows only while rows remain.
            chBoxAll.Visible = lvRecipients.Items.Count > 0 ? true : false; ;
            // Apply stays active when checks remain, as after a cancel part-way; otherwise
            // select-all is unchecked and apply disabled.
            if (CheckedRecipients.Count > 0)
                btnApply.Active = true;
            else
                chBoxAll.Checked = btnApply.Active = false;
        }

        protected override void btnCancel_Click(object sender, EventArgs e)
        {
            
            // Load and check threads are aborted outright, while the removal thread is only
            // flagged, so it stops between deletions.
            if (ThreadLoad != null && ThreadLoad.ThreadState == ThreadState.Running)
                ThreadLoad.Abort();

            if (ThreadChecked != null && ThreadChecked.ThreadState == ThreadState.Running)
                ThreadChecked.Abort();

            if (ThreadRemoveRecipients != null && ThreadRemoveRecipients.IsAlive)
                ThreadRemoveRecipientsAbort = true;

            // Numbers already deleted leave CheckedRecipients, so a later apply works only on
            // those left.
            foreach (string item in removedRecipients)
                CheckedRecipients.Remove(item);

            SetEnabledControls();
        }
    }
}
