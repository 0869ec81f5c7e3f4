/*
 * Hosts one page control at a time in a single form and drives the Outlook fax wizard. When the
 * attachments page is shown, its Next hands the chosen files and option to a new recipients page.
 * That page's send action raises OnSubmit with the selected contacts' fax numbers, the attachments
 * and the option, then closes the form. Static flags record which wizard page is up and which
 * dialog is current, and closing the form clears both page flags. The recipients page's loading
 * events are forwarded through LoadingRecipients and FinishedLoadingRecipients, and its OnShow
 * makes the form visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AddinUtils;
using Microsoft.Office.Interop.Outlook;
using Office2007.OutlookDialogs.DialogControls;

namespace Office2007.OutlookDialogs.Dialogs
{
    /// <summary>
    /// The Outlook add-in's window: the wizard (attachments, then recipients), the choice of a
    /// contact's fax number, or the waiting page, one page at a time.
    /// </summary>
    public class Dialog : Form
    {
        public static bool selectRecipientsDialogShown { get; set; }
        public static bool selectAttachmentsDialogShown { get; set; }
        /// <summary>
        /// Set to this form whenever a wizard page is shown; nothing here resets it.
        /// </summary>
        public static object currentDialog { get; set; }

        public event Action<Dictionary<string, string>, Attachment[], int> OnSubmit;
        public event Action LoadingRecipients;
        public event Action FinishedLoadingRecipients;

        public Control CurrentControl { get; private set; }

        private SelectRecipientsControl recipients;
        private Attachment[] attachments;
        // without an attachments page only the mails are sent
        private int option = 2;

        public Dialog()
        {
            Text = ConstStrings.TXT_TITLE;
            StartPosition = FormStartPosition.CenterScreen;
            FormClosed += (o, e) => selectRecipientsDialogShown = selectAttachmentsDialogShown = false;
        }

        /// <summary>
        /// Swaps the page: the old control is removed but not disposed here. The client area takes
        /// the new control's own Size before it is docked to fill, so that size is read first.
        /// </summary>
        private void ShowControl(Control control)
        {
            if (CurrentControl != null)
                Controls.Remove(CurrentControl);
            Controls.Add(control);
            ClientSize = control.Size;
            control.Dock = DockStyle.Fill;
            CurrentControl = control;
        }

        public void DisplaySelectFilesControl(List<Attachment> items)
        {
            SelectFilesControl files = new SelectFilesControl();
            files.AddAttachments(items);
            // Next stores the chosen attachments and option before the recipients page is built,
            // so its send handler later submits these values.
            files.onNext = () =>
            {
                files.GetAttachments(out attachments);
                option = files.Option;
                InitSelectRecipientsControl();
                LoadRecipients();
            };
            Text = ConstStrings.TXT_WIZARD_TITLE_FILES;
            ShowControl(files);
            currentDialog = this;
            selectAttachmentsDialogShown = true;
        }

        public void InitSelectRecipientsControl()
        {
            recipients = new SelectRecipientsControl();
            // its handle lets the contacts read on a pool thread come back to this thread
            IntPtr handle = recipients.Handle;
            recipients.onSend += () =>
            {
                // When no attachments page was used, attachments is null, so an empty array is
                // sent and option keeps its value of 2.
                if (OnSubmit != null)
                    OnSubmit(recipients.GetFaxNumbersFromSelectedContacts(), attachments ?? new Attachment[0], option);
                Close();
            };
            recipients.onCancel += Close;
            recipients.OnError += Close;
            // A hidden form is shown again and brought to the front; the attachments flag is
            // dropped because the wizard has moved on to recipients.
            recipients.OnShow += () =>
            {
                Text = ConstStrings.TXT_TITLE;
                ShowControl(recipients);
                currentDialog = this;
                selectAttachmentsDialogShown = false;
                selectRecipientsDialogShown = true;
                if (!Visible)
                    Show();
                BringToFront();
            };
            recipients.OnLoadingRecipients += () => { if (LoadingRecipients != null) LoadingRecipients(); };
            recipients.OnFinishedLoadingRecipients += () => { if (FinishedLoadingRecipients != null) FinishedLoadingRecipients(); };
        }

        /// <summary>
        /// Needs InitSelectRecipientsControl first, which creates the recipients page this reads
        /// from.
        /// </summary>
        public void LoadRecipients()
        {
            recipients.AddFaxNumberContacts();
        }

        public void DisplaySelectNumbersControl(string business, string home, string other, string name)
        {
            Text = ConstStrings.TXT_SELECT_FAXNUMBER;
            ShowControl(new SelectFaxNumber(business, home, other, name));
        }

        public void AddWaitingDialogControl()
        {
            Text = ConstStrings.TITLE_LOADING;
            ShowControl(new WaitingControl());
        }

        /// <summary>
        /// Acts only while the waiting page is current; on any other page it does nothing.
        /// </summary>
        public void SetDefaultLoadingText()
        {
            if (CurrentControl is WaitingControl)
                ((WaitingControl)CurrentControl).SetDefaultText();
        }

        public void HideForm()
        {
            Hide();
        }

        public void CloseForm()
        {
            Close();
        }

        /// <summary>
        /// Reading the ticked recipients unticks them
        /// </summary>
        public void UncheckSelectedRecipients()
        {
            // Does nothing before InitSelectRecipientsControl or after FreeResources. The returned
            // numbers are discarded, since only the unticking is wanted.
            if (recipients != null)
                recipients.GetFaxNumbersFromSelectedContacts();
        }

        /// <summary>
        /// After this, LoadRecipients needs a new InitSelectRecipientsControl, because the
        /// recipients page reference is gone.
        /// </summary>
        public void FreeResources()
        {
            recipients = null;
            attachments = null;
        }
    }
}
