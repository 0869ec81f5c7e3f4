/*
 * Connects Outlook's ribbon button to a fax workflow. The constructor records the Outlook version,
 * starts an address-book scanner that feeds RecipientManager, prepares a waiting dialog, and loads
 * string and type tables on a pool thread. A click routes either the explorer selection or the
 * open inspector item into HandleSelection. Contacts become recipient arguments for
 * Common.StartDorroLor directly, while mails open a wizard Dialog. That wizard's submit handler
 * turns the stored selection and the chosen attachments into file arguments through FileHandler.
 * The FileHandler's file list is shared state, so every finished or abandoned path clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinUtils;
using Microsoft.Office.Interop.Outlook;
using Office2007.OutlookDialogs.DialogControls;
using Office2007.OutlookDialogs.Dialogs;
using Office2007.OutlookDialogs.Helper;
using OfficeIntegrations;

namespace Office2007
{
    public class AddinOutlook : AddinBase
    {
        /// <summary>
        /// Static, so it is shared by every instance and reflects the most recently constructed
        /// add-in.
        /// </summary>
        public static Version OutlookVersion { get; private set; }

        public static bool IsOutlook2010 => OutlookVersion != null && OutlookVersion.Major.Equals(14);

        public static bool IsOutlook2007 => OutlookVersion != null ? OutlookVersion.Major.Equals(12) : false;

        private AddressbookScanner _scanner;
        private Inspectors _inspectors;
        private List<object> _currentSelection;
        private FileHandler _fileHandler;
        private Dialog _waitingDialog;

        public AddinOutlook(object outlookApp) : base(outlookApp)
        {
            // Outlook is reached by late binding, so the version string is read as a property and
            // parsed into a Version.
            OutlookVersion = new Version(GetProperty<string>(app, "Version"));
            _fileHandler = new FileHandler();
            _inspectors = GetProperty<Inspectors>(app, "Inspectors");
            _scanner = new AddressbookScanner(GetDefaultFolder(OlDefaultFolders.olFolderContacts));
            // Every contact the scanner reports is added to the RecipientManager singleton, so
            // recipients accumulate across scans until RescanFolders clears them.
            _scanner.RecipientFound += (name, company, faxNumber, contact) => RecipientManager.GetInstance().AddRecipientToList(contact);
            InitWaitingDialog();
            // Runs on a pool thread so that loading the tables does not block add-in startup.
            ThreadPool.QueueUserWorkItem(ExecuteApiCalls);
        }

        private void ExecuteApiCalls(object state)
        {
            // Pool threads are reused and a thread's name can be set only once, so the name is
            // assigned only while it is still empty.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
                Thread.CurrentThread.Name = "API Caller";
       
            ConstStrings.Load();
            TypeFiles.Load();
        }

        /// <summary>
        /// A null control is treated as a click in the explorer. Context type names other than
        /// "Explorer" and "Inspector" do nothing.
        /// </summary>
        public void HandleButtonClicked(IRibbonControl control = null)
        {
            string type = "";
            if (control != null)
                type = Microsoft.VisualBasic.Information.TypeName(control.Context);
            else
                type = "Explorer";

            switch (type)
            {
                case "Explorer":
                    HandleSelectedItems(GetCurrentSelection());
                    break;
                case "Inspector":
                    // In an inspector, a contact goes straight to StartDorroLor and a mail goes
                    // through the wizard. Any other item type is only logged.
                    Inspector currentInspector = control.Context as Inspector;
                    ContactItem currentContact = currentInspector.CurrentItem as ContactItem;
                    if (currentContact != null)
                        Common.StartDorroLor(OutlookAddinHelper.HandleSingleSelectedContact(currentContact));
                    else
                    {
                        MailItem mail = currentInspector.CurrentItem as MailItem;
                        if (mail != null)
                            HandleSelectedMailItem(mail);
                        else
                            LogFile.Log("Unsupported Inspector type: " + Microsoft.VisualBasic.Information.TypeName(currentInspector.CurrentItem), true);
                    }
                    // Clears the file list after every inspector click, including after a mail's
                    // wizard has only been opened.
                    _fileHandler.ClearCurrentFilesList();
                    break;
            }
        }

        private void HandleSelectedMailItem(MailItem mail)
        {
            HandleSelection(new List<object>() { mail});
        }

        private void HandleSelectedItems(Selection selectedItems)
        {
            var items = OutlookAddinHelper.GetCurrentSelectionAsList(selectedItems);
            
            HandleSelection(items);
        }

        /// <summary>
        /// Only one workflow runs at a time. While recipients are loading, a click re-shows the
        /// waiting dialog. While a wizard is open, a click brings that wizard forward. Otherwise
        /// the selection starts a new workflow.
        /// </summary>
        private void HandleSelection(List<object> selection)
        {
            if (WaitingControl.isLoading)
            {
                _waitingDialog.SetDefaultLoadingText();
                if (_waitingDialog.IsDisposed)
                    InitWaitingDialog();
                if (!_waitingDialog.Visible)
                    _waitingDialog.Show();
                _waitingDialog.BringToFront();
                return;
            }
            else if (Dialog.selectRecipientsDialogShown || Dialog.selectAttachmentsDialogShown)
            {
                // If the remembered dialog was already disposed, the flags are stale: they are
                // reset, and this click still starts nothing.
                Dialog openDialog = Dialog.currentDialog as Dialog;
                if (openDialog.IsDisposed)
                {
                    Dialog.selectRecipientsDialogShown = false;
                    Dialog.selectAttachmentsDialogShown = false;
                    return;
                }
                openDialog.BringToFront();
                return;
            }


            // Kept for the submit handler; a click that only brings an open dialog forward keeps
            // that dialog's mails.
            _currentSelection = selection;
            // An empty selection starts the external program with no arguments.
            if (selection.Count == 0)
            {
                Common.StartDorroLor("");
                return;
            }

            // Only the first item is checked, so a selection that begins with a contact takes the
            // contact path, and non-contact items in it are skipped there.
            if (selection[0] is ContactItem)
            {
                Common.StartDorroLor(HandleSelectedContacts(selection));
                _fileHandler.ClearCurrentFilesList();
                return;
            }


            Dialog dialog = new Dialog();


            dialog.OnSubmit += sendFaxWizard_onSubmit;
            dialog.FormClosing += sendFaxWizard_FormClosing;
            dialog.LoadingRecipients += sendFaxWizard_LoadingRecipients;
            dialog.FinishedLoadingRecipients += sendFaxWizard_FinishedLoadingRecipients;

            var attachmentsList = new List<Attachment>();

            // A false result disposes of the wizard, whose handlers are already attached.
            if (!OutlookAddinHelper.AddAttachmentsToList(attachmentsList, selection))
            {
                dialog.Dispose();
                return;
            }

            // If there are attachments, the user picks files first. Otherwise the wizard goes
            // straight to recipient selection, which may raise LoadingRecipients and show the
            // waiting dialog.
            if (attachmentsList.Count != 0)
            {
                dialog.DisplaySelectFilesControl(attachmentsList);
                dialog.Show();
            }
            else
            {
                dialog.InitSelectRecipientsControl();
                dialog.LoadRecipients();
            }
        }

        /// <summary>
        /// Waiting-dialog creation errors are logged rather than thrown, so _waitingDialog can stay
        /// null, and the loading handlers check for that.
        /// </summary>
        public void InitWaitingDialog()
        {
            LogFile.Log("Creating Waiting Dialog", true);
            try
            {
                _waitingDialog = new Dialog();
                _waitingDialog.AddWaitingDialogControl();
            }
            catch (System.Exception e)
            {
                LogFile.LogException(e);
            }
        }

        private void sendFaxWizard_onSubmit(Dictionary<string, string> recipients, Attachment[] attachments, int option)
        {
            bool addAttachments = false;
            bool addMails = false;

            // Option 1 sends mails and attachments, 2 sends mails only, and 3 sends attachments
            // only. Any other value returns without preparing arguments.
            switch (option)
            {
                case 1:
                    addAttachments = true;
                    addMails = true;
                    break;
                case 2:
                    addMails = true;
                    break;
                case 3:
                    addAttachments = true;
                    break;
            }

            if (!addMails && !addAttachments)
                return;

            // Mails are appended before attachments, so their file arguments come first on the
            // command line.
            if (addMails)
                _fileHandler.AppendEmails(_currentSelection);

            if (addAttachments)
                _fileHandler.AppendAttachments(attachments);

            OutlookAddinHelper.PrepareArguments(recipients, _fileHandler.ItemListToCommandlineArgument());
            // Emptied after PrepareArguments so that the next submit starts from an empty list.
            _fileHandler.ClearCurrentFilesList();
        }

        /// <summary>
        /// Both RecipientManager lists are cleared before scanning the contacts folder again;
        /// otherwise contacts found by the aborted load would be added a second time.
        /// </summary>
        private void RescanFolders()
        {
            var rm = RecipientManager.GetInstance();

            LogFile.Log("The previously loading of the recipients was aborted, clearing recipient list and reload again", true);
            rm.Recipients.Clear();
            LogFile.Log("Cleared recipient list", true);
            rm.Contacts.Clear();
            LogFile.Log("Cleared contact item list", true);

            _scanner.StartScanningFolders(GetDefaultFolder(OlDefaultFolders.olFolderContacts));
        }

        /// <summary>
        /// Closing the wizard always resets the shared state: selected recipients, the loading flag
        /// and the file list. It rescans only when the scanner requested it.
        /// </summary>
        private void sendFaxWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            var closedDialog = sender as Dialog;
            LogFile.Log("FormClosingEventHandler", true);

            closedDialog.UncheckSelectedRecipients();

            if (AddressbookScanner.RescanFolders)
                RescanFolders();

            closedDialog.FreeResources();
            WaitingControl.isLoading = false;

            _fileHandler.ClearCurrentFilesList();
        }

        /// <summary>
        /// If the folders are not scanned yet, this starts a scan unless one is already running. It
        /// then raises the waiting dialog, rebuilding it first if it was disposed.
        /// </summary>
        private void sendFaxWizard_LoadingRecipients()
        {
            try
            {
                if (!AddressbookScanner.FoldersScanned)
                {
                    if (!_scanner.Scanning)
                        _scanner.StartScanningFolders(null);

                    if (_waitingDialog != null)
                    {
                        LogFile.Log("Recipients are not loaded, showing waiting dialog",true);
                        WaitingControl.isLoading = true;
                        if (_waitingDialog.IsDisposed)
                            InitWaitingDialog();
                        else
                            _waitingDialog.SetDefaultLoadingText();

                        _waitingDialog.Show();
                        _waitingDialog.BringToFront();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogFile.LogException(ex);
            }
        }

        /// <summary>
        /// If scanning is still incomplete, the waiting dialog is hidden so it can be shown again.
        /// Once the folders are scanned, it is closed for good.
        /// </summary>
        private void sendFaxWizard_FinishedLoadingRecipients()
        {
            if (_waitingDialog != null)
            {
                LogFile.Log("Recipients loaded, closing waiting dialog",true);
                WaitingControl.isLoading = false;

                if (!AddressbookScanner.FoldersScanned)
                    _waitingDialog.HideForm();
                else
                    _waitingDialog.CloseForm();
            }
        }

        /// <summary>
        /// Builds one recipient="n";"name" argument per contact, as for a single contact; contacts
        /// without a number are skipped.
        /// </summary>
        private string HandleSelectedContacts(List<object> selectedContacts)
        {
            if (selectedContacts == null || selectedContacts.Count == 0)
                return "";

            if (selectedContacts.Count == 1)
            {
                LogFile.Log("handling single selected contact",true);
                var contact = selectedContacts[0] as ContactItem;
                if (contact == null)
                    LogFile.Log("ContactItem c is null!!",true);
                return OutlookAddinHelper.HandleSingleSelectedContact(contact);
            }

            string cmdArg = "";
            LogFile.Log("Sending a Fax to:",true);

            // For example, two contacts with numbers yield recipient="111";"A"
            // recipient="222";"B", each followed by a space. Items that are not ContactItem are
            // skipped.
            selectedContacts.ForEach(c =>
            {
                var item = c as ContactItem;
                if (item == null)
                    return;

                string fax = OutlookAddinHelper.SanitizeFaxNumber(OutlookAddinHelper.GetFaxNumber(item));
                if (!string.IsNullOrEmpty(fax))
                {
                    cmdArg += "recipient=\"" + fax + "\";\"" + OutlookAddinHelper.EscapeQuotedArgumentPart(OutlookAddinHelper.GetDisplayName(item)) + "\" ";
                    LogFile.Log(fax,true);
                }
            });

            LogFile.Log(cmdArg,true);

            return cmdArg;
        }

        /// <summary>
        /// Returns null when there is no active explorer or when reading its Selection throws; the
        /// exception message is logged.
        /// </summary>
        [DebuggerStepThrough]
        public Selection GetCurrentSelection()
        {
            Explorer activeExplorer = InvokeMethod<Explorer>(app, "ActiveExplorer", null);

            try
            {
                if (activeExplorer != null)
                    return activeExplorer.Selection;
            }
            catch (System.Exception e)
            {
                LogFile.Log(e.Message,true);
            }

            return null;
        }

        public Microsoft.Office.Interop.Outlook.MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            Microsoft.Office.Interop.Outlook.NameSpace nameSpace = InvokeMethod<NameSpace>(app, "GetNamespace", "MAPI");

            // Without a MAPI namespace, an ArgumentException is raised and caught only so that it
            // is logged, and the method returns null.
            if (nameSpace != null) 
                return nameSpace.GetDefaultFolder(folder);
            try
            {
                throw new ArgumentException();
            }
            catch (System.Exception e)
            { 
                LogFile.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// The scanner and the COM Inspectors object are released only on an explicit dispose, but
        /// the fields are nulled in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _scanner.Dispose();
                Marshal.ReleaseComObject(_inspectors);
            }

            _fileHandler = null;
            _inspectors = null;
            _scanner = null;
            base.Dispose(disposing);
        }
    }
}
