/*
 * Base panel that lists faxes newest first and shows the selected one's details. A timer fires
 * once at Load and then every minute, calling LoadData on a timer thread. List updates are sent to
 * the UI thread with Invoke, and shownFaxes and the list items are replaced in the same call, so
 * each item's Index points into shownFaxes. On selection, the fax's GetDetailsEvent string picks
 * which subclass method fills the details, and EditValuesControls fetches the page preview on a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using fax.Api;
using fax.Classes;
using fax.Classes.Fax;
using fax.Classes.Fax.Base;
using fax.Classes.Misc;
using fax.Ui.Controls;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// Base of the fax lists: a timer reloads the list, a selected row shows its details, its
    /// newest note and the preview of its first page.
    /// </summary>
    public class ucPanelFaxListing : ucBasePanel
    {
        protected List<Fax> addedFaxesList = new List<Fax>();
        /// <summary>
        /// The fax whose details are shown: the portal button opens its file, and a finished
        /// preview is drawn only while this is still that fax.
        /// </summary>
        protected Fax _fax;
        protected Button _btnViewPortal = new Button { Name = "btnViewPortal", AutoSize = true, Visible = false };

        private System.Threading.Timer _updateTimer;
        /// <summary>
        /// Holds the faxes in the same order as lstFaxes' items; a FaxListBoxItem's Index is its
        /// position here.
        /// </summary>
        private Fax[] shownFaxes = new Fax[0];
        private ListBox lstFaxes = new ListBox { Name = "lstFaxes", Dock = DockStyle.Left, Width = 300, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 36 };
        private TableLayoutPanel details = new TableLayoutPanel { Name = "details", ColumnCount = 2, AutoSize = true };
        private TextBox txtNote = new TextBox { Name = "txtNote", ReadOnly = true, Multiline = true, Width = 300, Height = 40 };
        private PictureBox picPreview = new PictureBox { Name = "picPreview", Width = 210, Height = 297, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };

        public ucPanelFaxListing()
        {
            FlowLayoutPanel right = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
            right.Controls.Add(details);
            right.Controls.Add(_btnViewPortal);
            right.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_FAX_NOTE"], AutoSize = true });
            right.Controls.Add(txtNote);
            right.Controls.Add(picPreview);
            // right is added before lstFaxes because docking is laid out from the last-added
            // control, so lstFaxes takes its left strip first and right fills what remains.
            Controls.Add(right);
            Controls.Add(lstFaxes);
            lstFaxes.DrawItem += lstFaxes_DrawItem;
            lstFaxes.SelectedIndexChanged += lstFaxes_SelectedIndexChanged;
            _btnViewPortal.Click += (o, e) => BrowserProcess.Get(CommonApi.GetFileUrl(_fax.FileUuid), false).Start("");
            // With a due time of 0 and a period of 60000 ms, the first tick runs at once and then
            // every minute, on a thread-pool thread.
            Load += (o, e) => _updateTimer = new System.Threading.Timer(_updateTimer_Tick, null, 0, 60000);
            Disposed += (o, e) => { if (_updateTimer != null) _updateTimer.Dispose(); };
        }

        protected virtual void _updateTimer_Tick(object sender)
        {
            LoadData();
        }

        /// <summary>
        /// Sorts by Timestamp in descending order for List.Sort. With a at 5 and b at 9,
        /// 9.CompareTo(5) is positive, so a sorts after b and the newest fax comes first.
        /// </summary>
        protected int Comparison(Fax a, Fax b)
        {
            return b.Timestamp.CompareTo(a.Timestamp);
        }

        protected void FaxListingClear()
        {
            addedFaxesList.Clear();
            // Invoke throws once the panel's handle is gone, for example after disposal; that
            // exception is dropped.
            try { Invoke(new DelegateLoad(() => lstFaxes.Items.Clear())); } catch { }
        }

        protected void UpdateItems(List<Fax> faxes)
        {
            // Copied before the UI call, so the caller's list can change afterwards without
            // changing what is shown.
            Fax[] items = faxes.ToArray();
            try
            {
                Invoke(new DelegateLoad(() =>
                {
                    // Set in the same UI call as the items, so no selection can index the old
                    // array with a new item.
                    shownFaxes = items;
                    lstFaxes.Items.Clear();
                    for (int i = 0; i < items.Length; i++)
                        lstFaxes.Items.Add(new FaxListBoxItem(items[i].Title, items[i].FaxNumber, items[i].Date) { Index = i });
                }));
            }
            catch { }
        }

        void lstFaxes_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can arrive with index -1 when there is no item to draw.
            if (e.Index < 0) return;
            FaxListBoxItem item = (FaxListBoxItem)lstFaxes.Items[e.Index];
            item.Bounds = e.Bounds;
            e.DrawBackground();
            // Draws two lines in the 36-pixel row: the title 2 pixels from the top, and the number
            // and date at 18.
            e.Graphics.DrawString(item.Title, e.Font, Brushes.Black, e.Bounds.X + 2, e.Bounds.Y + 2);
            e.Graphics.DrawString(item.Number + "   " + item.DateTimeDo, e.Font, Brushes.Gray, e.Bounds.X + 2, e.Bounds.Y + 18);
        }

        void lstFaxes_SelectedIndexChanged(object sender, EventArgs e)
        {
            FaxListBoxItem item = lstFaxes.SelectedItem as FaxListBoxItem;
            if (item == null) return;
            // The item's Index maps back to the Fax object in shownFaxes.
            Fax fax = shownFaxes[item.Index];
            // Each case casts this panel to the matching subclass, so it must be that subclass; an
            // unknown string leaves the details unchanged.
            switch (fax.GetDetailsEvent())
            {
                case "inboxdetails": ((ucPanelListInboxFaxes)this).AddInboxDetails((InboxFaxes)fax); break;
                case "outboxdetails": ((ucPanelListOutboxFaxes)this).AddOutboxDetails((OutboxFaxes)fax); break;
                case "sentdetails": ((ucPanelListSentFaxes)this).AddSentDetails((SentFaxes)fax); break;
                case "trashdetails": ((ucPanelListTrash)this).AddTrashDetails((Trash)fax); break;
            }
            _btnViewPortal.Visible = _btnViewPortal.Text != "" && _fax.FileUuid != "";
        }

        protected void RemoveLbls()
        {
            details.Controls.Clear();
            txtNote.Text = "";
            picPreview.Image = null;
        }

        protected void AddDetail(string captionKey, string value)
        {
            details.Controls.Add(new Label { Text = LanguageConstStrings.Current[captionKey], AutoSize = true });
            details.Controls.Add(new Label { Text = value, AutoSize = true });
        }

        /// <summary>
        /// Shows the fax's newest note, and its first page once the preview is downloaded
        /// </summary>
        protected void EditValuesControls(ProcessedFax fax)
        {
            txtNote.Text = fax.NewestNote;
            // The size is read on the UI thread before the worker starts, because controls are
            // touched only there.
            Size size = picPreview.Size;
            Thread thread = new Thread(() =>
            {
                fax.GetPagePreview(size.Width, size.Height);
                if (fax.PreviewFile == null) return;
                // The image is loaded from a byte copy, so the Image does not hold the preview
                // file open. The _fax == fax check drops a preview that arrives after another fax
                // was selected.
                try { Invoke(new DelegateLoad(() => { if (_fax == fax) picPreview.Image = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fax.PreviewFile))); })); } catch { }
            }) { IsBackground = true };
            lock (LstThreads) { LstThreads.Add(thread); }
            thread.Start();
        }
    }
}
