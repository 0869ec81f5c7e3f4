/*
 * A full-size base panel that runs background work, raises events when loading starts and stops or
 * a browser closes, and records in UcReturn why it closed. Subclasses call RunThread: it raises
 * the load event, runs the work on a background thread kept in LstThreads, raises the stop event,
 * then invokes the returned action on the UI thread. Closing helpers set UcReturn before disposing
 * through Invoke, so a handler of Disposed can read the reason. Disposal aborts registered threads
 * that are still alive and raises the stop event.
 */
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace fax.Ui.MainMenuPanels
{
    public class ucBasePanel : UserControl
    {
        private DelegateBrowserClosed _onBrowserClosed;
        public event DelegateBrowserClosed OnBrowserClosed
        {
            add { _onBrowserClosed += value; }
            remove { _onBrowserClosed -= value; }
        }

        private DelegateUcLoad _onLoadData;
        public event DelegateUcLoad OnLoadData
        {
            add { _onLoadData += value; }
            remove { _onLoadData -= value; }
        }

        private DelegateLoad _onStopLoadData;
        public event DelegateLoad OnStopLoadData
        {
            add { _onStopLoadData += value; }
            remove { _onStopLoadData -= value; }
        }
        /// <summary>
        /// Threads started by RunThread; every add and abort in this class locks on the list
        /// itself.
        /// </summary>
        public List<Thread> LstThreads { get; private set; }
        public ucBasePanel()
        {
            this.Dock = DockStyle.Fill;
            LstThreads = new List<Thread>();
            Disposed += ucBasePanel_Disposed;
            // Cancel stays the result unless a closing helper sets another before disposal.
            UcReturn = UcPanelResult.Cancel;
        }

        protected void ToSendFaxRecipiens()
        {
            // Dispose is wrapped so Invoke can run it on the UI thread; an exception from Invoke,
            // such as one for a missing handle, is swallowed.
            DelegateLoad lbdload = () => Dispose();
            FaxJob.StaticDispose();
            if (FaxCmd.Current != null) { FaxCmd.Current.Remove(); }
            UcReturn = UcPanelResult.SendFaxRecipients;
            try { Invoke(lbdload); } catch { }
        }

        private void ucBasePanel_Disposed(object sender, EventArgs e)
        {
            StopThreads();
            StopLoadData();
            GC.Collect();
        }

        public void StopThreads()
        {
            lock (LstThreads)
            {
                foreach (Thread t in LstThreads)
                {
                    // Threads that are already aborted or stopped, or that have such a request
                    // pending, are skipped.
                    if (t != null && t.ThreadState != ThreadState.Aborted &&
                        t.ThreadState != ThreadState.AbortRequested && t.ThreadState != ThreadState.Stopped && t.ThreadState != ThreadState.StopRequested)
                    {
                        t.Abort();
                    }
                }
            }
        }

        protected void ErrorConnection()
        {
            AppUtility.DisplayErrorConnection();
            DisabledControls();
        }

        protected void DisabledControls()
        {
            UcReturn = UcPanelResult.Dispose;
            DelegateLoad lbdload = () => Dispose();
            try { Invoke(lbdload); } catch { }
        }

        public bool ControlFocused(Control.ControlCollection controls = null)
        {
            if (controls == null) { controls = Controls; }
            foreach (Control c in controls)
            {
                // A control that has children is judged only by its descendants; its own Focused
                // value is read only when it has no children.
                if (c.Controls != null && c.Controls.Count > 0 && ControlFocused(c.Controls)) { return true; }
                else { if (c.Focused) { return true; } }
            }
            return false;
        }

        #region methods
        protected void BrowserClosed(CallForEditData editdata)
        {
            if (_onBrowserClosed != null) { _onBrowserClosed(editdata); }
        }
        protected void LoadData(TypeUcLoading type = TypeUcLoading.Default)
        {
            // A handle is created here so that the later Invoke from the worker thread has a UI
            // thread to marshal to.
            try { if (!IsHandleCreated) { CreateHandle(); } } catch { }
            if (_onLoadData != null) { _onLoadData(type); }
        }
        protected void StopLoadData()
        {
            if (_onStopLoadData != null) { _onStopLoadData(); }
        }

        /// <summary>
        /// Runs the work on a thread while loading shows, then what it gives back on the UI
        /// thread; an exception's message goes to failed instead
        /// </summary>
        protected void RunThread(Func<Action> work, Action<string> failed)
        {
            LoadData();
            Thread thread = new Thread(() =>
            {
                Action done;
                try { done = work(); }
                catch (ThreadAbortException) { return; }
                catch (Exception ex) { string error = ex.Message; done = () => failed(error); }
                StopLoadData();
                // Once the panel is disposed this Invoke throws, and the result is dropped.
                try { Invoke(new DelegateLoad(() => done())); } catch { }
            }) { IsBackground = true };
            lock (LstThreads) { LstThreads.Add(thread); }
            thread.Start();
        }
        #endregion

        #region properties
        public UcPanelResult UcReturn { get; protected set; }
        #endregion

        #region virtual
        /// <summary>
        /// Hooks that do nothing here; subclasses override them to reload content or supply a page.
        /// </summary>
        public virtual void RefreshContent(Boolean silent) { }
        public virtual UserControl GetPageContent() { return null; }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.White;
            this.Name = "ucBasePanel";
            this.ResumeLayout(false);
        }
    }
}
