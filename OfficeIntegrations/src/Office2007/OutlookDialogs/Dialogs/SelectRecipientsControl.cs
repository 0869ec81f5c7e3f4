/*
 * A WinForms user control that lets the user pick fax recipients from a checked list view and
 * filters that list as they type into a search box. Each key-up in the search box runs
 * SubmitSearch, which aborts any running search thread, waits until that thread clears _searcher,
 * and starts a new background STA thread running FindMatchingItems. That thread walks the shared
 * RecipientManager.Recipients dictionary under a lock on the dictionary. It sends every list
 * change (clear, add, begin or end update) back to the UI thread through Invoke. The search box
 * keeps a five-space prefix in front of the typed text, and the key handlers keep the caret and
 * Backspace out of it. AddFaxNumberContacts fills the list, first waiting on a pool thread when
 * the address-book scan is not finished, and GetFaxNumbersFromSelectedContacts reads the checked
 * rows back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AddinUtils;
using OfficeIntegrations;
using Office2007.OutlookDialogs.Helper;

namespace Office2007.OutlookDialogs.Dialogs
{
    /// <summary>
    /// Owners subscribe to its events to react to the Send and Cancel buttons, to search errors,
    /// and to the start and end of recipient loading.
    /// </summary>
    public class SelectRecipientsControl : UserControl
    {
        /// <summary>
        /// Static, so one flag is shared by every instance; the search thread sets it while it
        /// holds the lock on manager.Recipients and clears it after the lock is released.
        /// </summary>
        private static bool recipientListLockAquired = false;

        public static bool RecipientListLockAquired { get { return recipientListLockAquired; } set { recipientListLockAquired = value; } }

        /// <summary>
        /// Five spaces kept in front of the typed search text; text is trimmed before it is
        /// compared or searched, and the key handlers' literal 5 and 6 are built around this
        /// length.
        /// </summary>
        private const string _searchboxOffset = "     ";

        private Boolean _currentlyShown;

        public bool CurrentlyShown { get { return _currentlyShown; } set { _currentlyShown = value; } }

        private bool _terminateSearch = false;

        /// <summary>
        /// Its parity records the list's update state: CallBeginEndUpdate increments it and calls
        /// BeginUpdate on an odd result and EndUpdate on an even one, so 0 to 1 begins an update
        /// and 1 to 2 ends it.
        /// </summary>
        private int _beginEndUpdateCnt = 0;

        /// <summary>
        /// Holds the running search thread, or null when none runs; SubmitSearch waits for it to
        /// become null before starting another.
        /// </summary>
        private Thread _searcher = null;
        /// <summary>
        /// Written on the UI thread just before a search thread starts, and read by that thread as
        /// its search term.
        /// </summary>
        private static string _searchText = "";

        public event Action onSend;
        public event Action onCancel;
        public event Action OnShow;
        public event Action OnError;
        public event Action OnLoadingRecipients;
        public event Action OnFinishedLoadingRecipients;

        /// <summary>
        /// Recipients maps a search key to the ListViewItem shown for it; code in this control
        /// locks the dictionary itself around every pass over it.
        /// </summary>
        private RecipientManager manager = RecipientManager.GetInstance();

        /// <summary>
        /// Last trimmed text that started a search; a key-up that leaves it unchanged, such as an
        /// arrow key, starts no new search.
        /// </summary>
        private string _prevText = "";


        public SelectRecipientsControl()
        {
            InitializeComponent();

            this.lblHeader2.Text = ConstStrings.TXT_HEADER;
            tbSearch.Text = _searchboxOffset;
            lblSubText.Text = ConstStrings.TXT_SUBTEXT;
            // The localized subtext may hold "<br>" markers, which a Label does not render, so
            // they become real line breaks.
            if (lblSubText.Text.Contains("<br>"))
            {
                lblSubText.Text = lblSubText.Text.Replace("<br>", System.Environment.NewLine);
            }
            lblAlternativeNumber.Text = ConstStrings.TXT_ALTERNATIVENUMBER;
            lblSearch.Text = ConstStrings.TXT_SEARCH;
            lwFaxNumberContacts.Columns[0].Text = ConstStrings.TXT_CONTACTNAME;
            lwFaxNumberContacts.Columns[1].Text = ConstStrings.TXT_COMPANY_NAME;
            lwFaxNumberContacts.Columns[2].Text = ConstStrings.TXT_FAX_NUMBER;
            // With Sorting set, the ListView keeps items ordered by their first-column text as
            // they are added, so items need no sorting before insertion.
            lwFaxNumberContacts.Sorting = SortOrder.Ascending;
            btnCancel.Text = ConstStrings.BTN_CANCEL;
            btnSend.Text = ConstStrings.BTN_SEND;

            lwFaxNumberContacts.ShowItemToolTips = true;
            // Column widths are held at their designer values by cancelling every resize.
            lwFaxNumberContacts.ColumnWidthChanging += new ColumnWidthChangingEventHandler(lwFaxNumberContacts_ColumnWidthChanging);
        }

        /// <summary>
        /// Cancels the drag and resets the new width to the current one, so the columns stay at
        /// 175, 175 and 163 pixels.
        /// </summary>
        void lwFaxNumberContacts_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
            e.NewWidth = lwFaxNumberContacts.Columns[e.ColumnIndex].Width;
        }

        /// <summary>
        /// Returns fax number to contact name for every checked item in the whole recipient
        /// dictionary, not only the rows the current filter shows, and unchecks each one so the
        /// next call starts with nothing selected.
        /// </summary>
        public Dictionary<string, string> GetFaxNumbersFromSelectedContacts()
        {
            RecipientManager manager = RecipientManager.GetInstance();

            List<ListViewItem> selectedItems = new List<ListViewItem>();
            // The checked items are copied into a list while the dictionary is locked, so the loop
            // below runs without holding the lock.
            lock (manager.Recipients)
            {
                selectedItems = manager.Recipients.Where(kv => kv.Value.Checked).Select(kv => kv.Value).ToList();
            }
            int cnt = selectedItems.Count;
            Dictionary<string, string> recipients = new Dictionary<string, string>();
            if (cnt == 0)
            {
                return recipients;
            }

            try
            {
                selectedItems.ForEach(item =>
                                                   {
                                                       // SubItems[2] is the fax-number column and
                                                       // SubItems[0] the contact name, in the column order
                                                       // set in the constructor; on duplicate numbers the
                                                       // first name wins, so checked rows A and B both with
                                                       // "123" give {"123": A}.
                                                       string faxnumber = item.SubItems[2].Text;
                                                       if (!recipients.ContainsKey(faxnumber))
                                                           recipients.Add(faxnumber, item.SubItems[0].Text);
                                                       item.Checked = false;
                                                   }
                    );
            }
            catch (Exception ex)
            {
                // Errors are logged and the pairs collected before the failure are still returned.
                LogFile.LogException(ex);
            }

            return recipients;
        }


        /// <summary>
        /// Toggles the list in and out of update mode; a false result means the list is disposed or
        /// the Invoke failed, and the search then stops.
        /// </summary>
        private bool CallBeginEndUpdate()
        {
            if (InvokeRequired)
            {
                try
                {
                    // Runs itself again on the UI thread; the bool result comes back through
                    // Invoke.
                    return (bool)Invoke(new BeginEndUpdateDelegate(CallBeginEndUpdate));
                }
                catch (ThreadAbortException)
                {
                    LogFile.Log("ThreadAbortException caught at CallBeginEndUpdate", true);
                    return false;
                }
                catch (Exception exc)
                {
                    // ObjectDisposedException arises when the dialog closes while a search is
                    // still running, so it is not logged.
                    if (!(exc is ObjectDisposedException))
                    {
                        LogFile.LogException(exc);
                    }
                    return false;
                }
            }
            // The counter advances before the disposal check, so it moves even when false is
            // returned.
            _beginEndUpdateCnt++;

            LogFile.Log("Calling " + (_beginEndUpdateCnt % 2 == 0 ? "End Update" : "Begin Update"), true);

            if (!lwFaxNumberContacts.IsDisposed && !lwFaxNumberContacts.Disposing)
            {
                if (_beginEndUpdateCnt % 2 == 0)
                    lwFaxNumberContacts.EndUpdate();
                else
                    lwFaxNumberContacts.BeginUpdate();
            }
            else return false;

            return true;
        }

        /// <summary>
        /// Empties the list on the UI thread; it returns false when the list is already disposed or
        /// the marshalled call fails.
        /// </summary>
        private bool ClearList()
        {
            if (InvokeRequired)
            {
                var res = true;
                try
                {
                    res = (bool)Invoke(new ClearListDelegate(ClearList));
                }
                catch (ThreadAbortException)
                {
                    LogFile.Log("ThreadAbortException caught at ClearList", true);
                }
                catch (Exception exc)
                {
                    if (!(exc is ObjectDisposedException))
                    {
                        LogFile.LogException(exc);
                    }
                    return false;
                }

                return res;
            }
            if (!lwFaxNumberContacts.IsDisposed && !lwFaxNumberContacts.Disposing)
            {
                lwFaxNumberContacts.Items.Clear();
            }
            else return false;

            return true;
        }

        /// <summary>
        /// Runs on the searcher thread: it freezes the list, clears it, adds each recipient whose
        /// key contains the search text (or all recipients when the text is empty), and unfreezes
        /// it again. Every exit path tries to leave _beginEndUpdateCnt even so the list is not
        /// stuck in update mode.
        /// </summary>
        private void FindMatchingItems()
        {
            // Lowercases the term and removes all whitespace, so "Jo Smith" becomes "josmith";
            // keys are not changed here, so a match needs keys stored in that same form.
            var searchTxt = Regex.Replace(_searchText.ToLower(), @"[\s]", "");
            try
            {
                LogFile.Log("Searching for recipients matching: " + _searchText,true );                
                
                //search stuff
                if (manager.Recipients.Count == 0)
                {
                    LogFile.Log("No Recipients in the list, aborting search", true);       
                    return;
                }

                // This call makes the counter odd, which calls BeginUpdate, so redrawing is held
                // off while items are added one at a time.
                if (!CallBeginEndUpdate()) return;

                if (!ClearList()) return;


                // _searchText is already trimmed, so a box holding only the prefix shows every
                // recipient.
                if (!string.IsNullOrEmpty(_searchText))
                {
                    int matchesFound = 0;

                    DateTime start = DateTime.Now;
                    lock (manager.Recipients)
                    {
                        // Lets other code see that the search thread holds the recipient lock.
                        RecipientListLockAquired = true;
                        LogFile.Log("_searcher aquired recipientList lock", true);
                        foreach (KeyValuePair<string, ListViewItem> kv in manager.Recipients)
                        {
                            // Ends the loop early when _terminateSearch is set, keeping the items
                            // added so far.
                            if (_terminateSearch)
                            {
                                break;
                            }

                            // String.Contains is an ordinal, case-sensitive match against the key.
                            if (kv.Key.Contains(searchTxt))
                            {
                                // A false result means the control is gone, so the search stops at
                                // once.
                                if (!AddItemToList(kv.Value)) return;

                                matchesFound++;
                            }
                        }
                    }
                    LogFile.Log("_searcher released recpientList lock", true);
                    RecipientListLockAquired = false;
                    DateTime end = DateTime.Now;

                    LogFile.Log("Found " + matchesFound + " matches", true);
                    LogFile.Log("The filtering took: " + end.Subtract(start), true);
                }
                else
                {
                    lock (manager.Recipients)
                    {
                        if (ClearList())
                        {
                            AddRange(manager.Recipients.Values.ToArray());
                        }
                    }
                    LogFile.Log("All items added", true);
                }
                // This call makes the counter even again, which calls EndUpdate and lets the list
                // redraw.
                if (!CallBeginEndUpdate()) return;

                // If the count is still odd, one more toggle brings it back to even, for example
                // from 3 to 4, so the list leaves update mode.
                if (_beginEndUpdateCnt % 2 != 0)
                {
                    this.CallBeginEndUpdate();
                }
            }
            catch (ThreadAbortException)
            {
                // Closes any open update, then ResetAbort cancels the abort so the thread does not
                // re-raise it and leaves through the finally block.
                LogFile.Log("Thread abort exception thrown ( Function = FindMatchingItems)", true);
                if (_beginEndUpdateCnt % 2 != 0)
                {
                    this.CallBeginEndUpdate();
                }
                Thread.ResetAbort();
                return;
            }
            catch (Exception exc)
            {
                if (!(exc is ThreadAbortException))
                {
                    LogFile.LogException(exc);
                    // One toggle plus the parity check below always ends on an even count: odd
                    // goes to even (EndUpdate); even goes to odd and then back to even.
                    CallBeginEndUpdate();
                    OnError();
                }
                if (_beginEndUpdateCnt % 2 != 0)
                {
                    this.CallBeginEndUpdate();
                }
            }
            finally
            {
                // Clearing _searcher on every way out, an early return and an abort too, signals
                // SubmitSearch, whose wait loop may have aborted this thread, that a new search
                // may start.
                lock (_searcher) { this._searcher = null; }
            }
            // Reached only when the try block runs to its end or an exception is handled, not
            // after its early returns.
            LogFile.Log("Searcher terminated", true);
        }

        /// <summary>
        /// Sorts the list on the UI thread, marshalling the call when made from another thread.
        /// </summary>
        private void SortListView()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(SortListView));
                return;
            }
            lwFaxNumberContacts.Sort();
        }

        /// <summary>
        /// Adds many items in one batch on the UI thread, inside its own BeginUpdate/EndUpdate pair
        /// so the list redraws once; errors are logged and not passed on.
        /// </summary>
        private void AddRange(ListViewItem[] items)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new Action<ListViewItem[]>(AddRange), new object[] { items });
                    return;
                }
                lwFaxNumberContacts.BeginUpdate();
                lwFaxNumberContacts.Items.AddRange(items);
                lwFaxNumberContacts.EndUpdate();
            }
            catch (Exception exc)
            {
                LogFile.LogException(exc);
            }
        }

        /// <summary>
        /// Adds one item on the UI thread and returns false when the control or list is disposed or
        /// the Invoke fails, which tells the search loop to stop.
        /// </summary>
        private bool AddItemToList(ListViewItem item)
        {
            try
            {
                if (InvokeRequired)
                {
                    var result = true;
                    try
                    {
                        result = (bool)Invoke(new AddItemToListDelegate(AddItemToList), new object[] { item });
                    }
                    catch (ThreadAbortException)
                    {
                        LogFile.Log("ThreadAbortException caught at AddItemToList", true);
                        return false;
                    }
                    catch (Exception exc)
                    {
                        if (!(exc is ObjectDisposedException))
                        {
                            LogFile.LogException(exc);
                        }
                        return false;
                    }
                    return result;
                }
                // Both the control and the list are checked because the dialog can close while a
                // search is still adding items.
                if (!IsDisposed && !Disposing && !lwFaxNumberContacts.IsDisposed && !lwFaxNumberContacts.Disposing)
                {
                    lwFaxNumberContacts.Items.Add(item);
                }
                else
                    return false;
            }
            catch (ThreadAbortException)
            {
                LogFile.Log("Thread abort exception thrown ( Function = AddItemToList)", true);
                return false;
            }
            catch (Exception exc)
            {
                LogFile.LogException(exc);
                return false;
            }
            return true;
        }

        #region CallBeginEndUpdate delegate

        /// <summary>
        /// These typed delegates let Invoke return the marshalled methods' bool results.
        /// </summary>
        private delegate bool BeginEndUpdateDelegate();
        #endregion

        #region ClearList delegate

        private delegate bool ClearListDelegate();
        #endregion

        #region AddItem delegate

        private delegate bool AddItemToListDelegate(ListViewItem item);
        #endregion


        #region Searching
        
        /// <summary>
        /// Starts search for matching items and terminates before running search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitSearch(object sender, KeyEventArgs e)
        {
            // For keys other than Tab and Return, text under six characters has lost its prefix
            // and gets it back; for example, typing "a" over a fully selected box leaves "a",
            // which becomes the prefix plus "a".
            if (e.KeyCode != Keys.Tab && e.KeyCode != Keys.Return)
            {
                if (tbSearch.Text.Length < 6)
                {
                    tbSearch.Text = _searchboxOffset + tbSearch.Text.Trim();
                }
                else
                {
                    ValidatePressedKey(e);
                }
            }

            // A Space key-up runs the search again even when the trimmed text is unchanged.
            if (_prevText == tbSearch.Text.Trim() && e.KeyCode != Keys.Space)
            {
                return;
            }

            _prevText = tbSearch.Text.Trim();
            try
            {
                // No search thread starts while there are no recipients.
                if (manager.Recipients.Count > 0)
                {
                    if (_searcher != null)
                    {
                        try
                        {
                            LogFile.Log("Terminating prev search", true);

                            // Abort raises ThreadAbortException in the searcher. The wait loop
                            // pumps messages with DoEvents because the searcher may be blocked in
                            // an Invoke onto this UI thread, and it could not exit until that call
                            // is handled.
                            if (_searcher != null)
                                _searcher.Abort();
                            // This loop ends only when the searcher sets _searcher back to null on
                            // its way out, which the finally of FindMatchingItems does on every
                            // exit path.
                            while (_searcher != null)
                            {
                                LogFile.Log("Sleeping 10ms", true);
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }
                        catch (Exception exc)
                        {
                            LogFile.LogException(exc);
                        }
                    }
                    LogFile.Log("going to start", true);
                    // The term is stored before the thread starts, so the new thread reads the
                    // current text.
                    _searchText = tbSearch.Text.Trim();
                    _searcher = new Thread(FindMatchingItems);
                    _searcher.Name = "Searcher";
                    _searcher.IsBackground = true;
                    // The apartment state can only be set before Start.
                    _searcher.SetApartmentState(ApartmentState.STA);
                    if (_searcher != null) 
                    { 
                        _searcher.IsBackground = true;
                        _searcher.Start(); 
                    }
                    LogFile.Log("started", true);
                }
            }
            catch (Exception exc)
            {   LogFile.LogException(exc);
                OnError();
            }
        }

        /// <summary>
        /// Keeps the caret and deletions out of the prefix. Backspace is swallowed when only the
        /// prefix remains (length 5) or when the text no longer begins with it.
        /// </summary>
        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                if (tbSearch.Text.Length == 5)
                {
                    e.SuppressKeyPress = true;
                    return;
                }
                else if (tbSearch.Text.Length >= 6 && !tbSearch.Text.Substring(0, 5).Equals(_searchboxOffset))
                {
                    e.SuppressKeyPress = true;
                    return;
                }
            }
            else
            {
                // Left arrow at position 5 would enter the prefix, so it is swallowed.
                if (e.KeyCode == Keys.Left && tbSearch.SelectionStart == 5)
                {
                    e.SuppressKeyPress = true;
                }
                // Text of six or more characters whose trimmed length is under six and which has
                // lost its prefix is rebuilt as prefix plus trimmed text.
                if (tbSearch.Text.Trim().Length < 6 && tbSearch.Text.Length >= 6 && !tbSearch.Text.Substring(0, 5).Equals(_searchboxOffset))
                {
                    tbSearch.Text = _searchboxOffset + tbSearch.Text.Trim();
                }
                // A caret placed inside the prefix by a click or by Home is moved to just after
                // it.
                if (tbSearch.SelectionStart < 5)
                {
                    tbSearch.SelectionStart = 5;
                }
            }
        }

        /// <summary>
        /// Called on key-up when the box holds six or more characters. It rebuilds the prefix when
        /// spacing has grown, so seven spaces followed by "ab" become five spaces followed by "ab".
        /// </summary>
        private void ValidatePressedKey(KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Back)
            {
                if (tbSearch.Text.Length == 0)
                {
                    tbSearch.Text += _searchboxOffset;
                }

                // Backspace is marked suppressed while the trimmed text is six characters or
                // fewer.
                if(tbSearch.Text.Trim().Length <= 6)
                {
                    e.SuppressKeyPress = true;
                    return;
                }
            }
            else if (tbSearch.Text.Trim().Length < 6)
            {
                // Space is left alone, so a space just typed is not trimmed away.
                if (e.KeyCode != Keys.Space)
                {
                    tbSearch.Text = _searchboxOffset + tbSearch.Text.Trim();
                }
            }
        }



        #endregion


        /// <summary>
        /// Runs on a pool thread and polls every 50 ms until the folder scan finishes or is
        /// aborted, then fills the list; AddContactsToList moves the call onto the UI thread.
        /// </summary>
        private void WaitForScanningCompleting(Object state)
        {
            while (!AddressbookScanner.FoldersScanned)
            {
                if (AddressbookScanner.AbortScanning)
                {
                    break;
                }
                Thread.Sleep(50);
            }
            AddContactsToList(true);
        }

        /// <summary>
        /// When the scan is not finished, it raises OnLoadingRecipients and returns at once; the
        /// list is filled later by the pool thread.
        /// </summary>
        public void AddFaxNumberContacts()
        {
            RecipientManager manager = RecipientManager.GetInstance();
            if (!AddressbookScanner.FoldersScanned)
            {
                LogFile.Log("recipients not loaded", true);
                OnLoadingRecipients();
                ThreadPool.QueueUserWorkItem(this.WaitForScanningCompleting);
                return;
            }

            AddContactsToList();
        }

        /// <summary>
        /// Both paths refill the list with every recipient under the dictionary lock and raise
        /// OnShow; the loading path first raises OnFinishedLoadingRecipients.
        /// </summary>
        private void AddContactsToList(bool fromLoading = false)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(AddContactsToList),new object[]{fromLoading});
                return;
            }
            if (fromLoading)
            {
                LogFile.Log("Adding all loaded recipients to list", true);
                lock (manager.Recipients)
                {
                    if (ClearList())
                    {
                        AddRange(manager.Recipients.Values.ToArray());
                    }
                }

                OnFinishedLoadingRecipients();
                this.OnShow();
                return;
            }
            else
            {
                LogFile.Log("Adding all previously found recipients to the control", true);
                lock (manager.Recipients)
                {
                    if (ClearList())
                    {
                        AddRange(manager.Recipients.Values.ToArray());
                    }
                }
            }

            this.OnShow();
        }

        /// <summary>
        /// The Cancel and Send buttons only raise onCancel and onSend; subscribers do the actual
        /// work.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.onCancel();
        }


        private void btnSend_Click(object sender, EventArgs e)
        {
            this.onSend();
        }

        #region Designer Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectRecipientsControl));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.lblSubText = new System.Windows.Forms.Label();
            this.lblHeader2 = new System.Windows.Forms.Label();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lwFaxNumberContacts = new System.Windows.Forms.ListView();
            this.ContactName = new System.Windows.Forms.ColumnHeader();
            this.companyname = new System.Windows.Forms.ColumnHeader();
            this.FaxNumber = new System.Windows.Forms.ColumnHeader();
            this.lblSearch = new System.Windows.Forms.Label();
            this.lblAlternativeNumber = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
            this.pictureBox1.Location = new System.Drawing.Point(415, 64);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.TabIndex = 30;
            this.pictureBox1.TabStop = false;
            // 
            // tbSearch
            // 
            this.tbSearch.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.tbSearch.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSearch.Location = new System.Drawing.Point(414, 62);
            this.tbSearch.MinimumSize = new System.Drawing.Size(50, 4);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new System.Drawing.Size(140, 22);
            this.tbSearch.TabIndex = 29;
            this.tbSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSearch_KeyDown);
            this.tbSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SubmitSearch);
            // 
            // lblSubText
            // 
            this.lblSubText.AutoEllipsis = true;
            this.lblSubText.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubText.Location = new System.Drawing.Point(12, 35);
            this.lblSubText.Name = "lblSubText";
            this.lblSubText.Size = new System.Drawing.Size(535, 49);
            this.lblSubText.TabIndex = 28;
            this.lblSubText.Text = "Text";
            // 
            // lblHeader2
            // 
            this.lblHeader2.AutoEllipsis = true;
            this.lblHeader2.BackColor = System.Drawing.Color.White;
            this.lblHeader2.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader2.Location = new System.Drawing.Point(11, 11);
            this.lblHeader2.Name = "lblHeader2";
            this.lblHeader2.Size = new System.Drawing.Size(536, 21);
            this.lblHeader2.TabIndex = 27;
            this.lblHeader2.Text = "Title";
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSend.Location = new System.Drawing.Point(479, 272);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 26;
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(398, 272);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 25;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lwFaxNumberContacts
            // 
            this.lwFaxNumberContacts.CheckBoxes = true;
            this.lwFaxNumberContacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ContactName,
            this.companyname,
            this.FaxNumber});
            this.lwFaxNumberContacts.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lwFaxNumberContacts.FullRowSelect = true;
            this.lwFaxNumberContacts.GridLines = true;
            this.lwFaxNumberContacts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lwFaxNumberContacts.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lwFaxNumberContacts.Location = new System.Drawing.Point(15, 90);
            this.lwFaxNumberContacts.Name = "lwFaxNumberContacts";
            this.lwFaxNumberContacts.Size = new System.Drawing.Size(539, 114);
            this.lwFaxNumberContacts.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lwFaxNumberContacts.TabIndex = 24;
            this.lwFaxNumberContacts.UseCompatibleStateImageBehavior = false;
            this.lwFaxNumberContacts.View = System.Windows.Forms.View.Details;
            // 
            // ContactName
            // 
            this.ContactName.Text = "Contact Name";
            this.ContactName.Width = 175;
            // 
            // companyname
            // 
            this.companyname.Text = "Company Name";
            this.companyname.Width = 175;
            // 
            // FaxNumber
            // 
            this.FaxNumber.Text = "Fax Number";
            this.FaxNumber.Width = 163;
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSearch.Location = new System.Drawing.Point(368, 65);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(41, 13);
            this.lblSearch.TabIndex = 31;
            this.lblSearch.Text = "Search";
            // 
            // lblAlternativeNumber
            // 
            this.lblAlternativeNumber.AutoEllipsis = true;
            this.lblAlternativeNumber.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlternativeNumber.Location = new System.Drawing.Point(12, 229);
            this.lblAlternativeNumber.Name = "lblAlternativeNumber";
            this.lblAlternativeNumber.Size = new System.Drawing.Size(535, 40);
            this.lblAlternativeNumber.TabIndex = 32;
            this.lblAlternativeNumber.Text = "Alternative Number Text";
            // 
            // SelectRecipientsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.tbSearch);
            this.Controls.Add(this.lblAlternativeNumber);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblSubText);
            this.Controls.Add(this.lblHeader2);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lwFaxNumberContacts);
            this.Name = "SelectRecipientsControl";
            this.Size = new System.Drawing.Size(557, 298);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox tbSearch;
        private System.Windows.Forms.Label lblSubText;
        private System.Windows.Forms.Label lblHeader2;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListView lwFaxNumberContacts;
        private System.Windows.Forms.ColumnHeader ContactName;
        private System.Windows.Forms.ColumnHeader companyname;
        private System.Windows.Forms.ColumnHeader FaxNumber;
        
        #endregion

        /// <summary>
        /// These labels are declared outside the designer region but created and placed in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.Label lblAlternativeNumber;

    }
}
