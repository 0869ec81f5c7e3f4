/*
 * Connects an Outlook instance to the fax client started by Common.StartDorroLor: a ribbon click
 * turns the current selection or open item into command-line arguments for it. Contacts go
 * straight to the client as recipient arguments. Mails and meetings open a Dialog wizard where the
 * user picks attachments and recipients, and on submit FileHandler saves the chosen items as files
 * for the client. Recipients come from an AddressbookScanner over the default contacts folder,
 * whose hits feed the RecipientManager singleton. A shared waiting dialog, tracked with the static
 * WaitingControl.isLoading flag, is shown while that scan has not finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AddinUtils;
using Microsoft.Office.Interop.Outlook;
using OfficeIntegrations;
using Office2007.OutlookDialogs.Helper;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Office2007.OutlookDialogs.DialogControls;
using Office2007.OutlookDialogs.Dialogs;

namespace Office2003
{  
    public class AddinOutlook : AddinBase
    {
        /// <summary>
        /// Scans the contacts folder; each contact it reports is added to the RecipientManager
        /// singleton by the handler set in the constructor.
        /// </summary>
        private AddressbookScanner _scanner;
        private Inspectors _inspectors;
        private FileHandler _fileHandler;
        private List<object> _currentSelection;
        private Dialog _dialog;

        public AddinOutlook(object outlookApp) : base(outlookApp)
        {
            // Parsed from Outlook's Version string; a string that Version cannot parse throws
            // here, and the add-in is not created.
            OutlookVersion = new Version(GetProperty<string>(app, "Version"));
            _fileHandler = new FileHandler();
            _inspectors = GetProperty<Inspectors>(app, "Inspectors");
            _scanner = new AddressbookScanner(GetDefaultFolder(OlDefaultFolders.olFolderContacts));
            _scanner.RecipientFound += (name, company, faxNumber, contact) => RecipientManager.GetInstance().AddRecipientToList(contact);
            InitWaitingDialog();
            // The waiting dialog is built on the constructor's thread first; ConstStrings and
            // TypeFiles then load on a thread-pool thread so construction does not wait for them.
            ThreadPool.QueueUserWorkItem(ExecuteApiCalls);
        }

        /// <summary>
        /// Static, so it holds the version of the most recently constructed AddinOutlook and stays
        /// null until one exists; both checks below return false while it is null.
        /// </summary>
        public static Version OutlookVersion { get; private set; }

        public static bool IsOutlook2010
        {
            get
            {
                if (OutlookVersion != null)
                {
                    return OutlookVersion.Major.Equals(14);
                }
                return false;
            }
        }

        public static bool IsOutlook2007
        {
            get
            {
                if (OutlookVersion != null)
                {
                    return OutlookVersion.Major.Equals(12);
                }
                return false;
            }
        }

        private void ExecuteApiCalls(object state)
        {
            // A thread's Name can be set only once, so it is set only when the pool thread has
            // none yet.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name)) Thread.CurrentThread.Name = "API Caller";
            ConstStrings.Load();
            TypeFiles.Load();
        }

        /// <summary>
        /// The context is the VB type name of the ribbon control's Context, so an explorer gives
        /// "Explorer" and an open item window "Inspector". A null control is treated as an explorer
        /// click, and any other context does nothing.
        /// </summary>
        public void HandleButtonClicked(AddinExpress.MSO.IRibbonControl control=null)
        {
            var context = "";
            if (control != null)
            {
                context = Microsoft.VisualBasic.Information.TypeName(control.Context);
            }
            else
            {
                context = "Explorer";
            }

             switch (context)
             {
                case "Explorer":
                     HandleSelectedItems(GetCurrentSelection());
                    break;
                case "Inspector":
                    var inspector = control.Context as Inspector;
                    // An open contact is sent on its own, an open mail goes through the wizard,
                    // and other item types are only logged.
                    var cItem = inspector.CurrentItem as ContactItem;
                     if (cItem!=null)
                     {
                     Common.StartDorroLor(OutlookAddinHelper.HandleSingleSelectedContact(cItem));   
                     }
                     else
                     {
                         var mItem = inspector.CurrentItem as MailItem;
                         if (mItem != null)
                         {
                             HandleSelectedMailItem(mItem);
                         }
                         else
                         {
                             LogFile.Log("Unsupported Inspector type: " + Microsoft.VisualBasic.Information.TypeName(inspector.CurrentItem),true);
                         }
                     }
                    _fileHandler.ClearCurrentFilesList();
                    break;
                 default:
                     return;
             }

        }

        private void HandleSelectedMailItem(MailItem mail)
        {
            HandleSelection(new List<object>() { mail});
        }

        private void HandleSelectedItems(Selection selectedItems)
        {
            var selection = OutlookAddinHelper.GetCurrentSelectionAsList(selectedItems);
            HandleSelection(selection);
        }


        /// <summary>
        /// Handles a click in a fixed order: a running recipient load shows the waiting dialog, and
        /// an open wizard is brought to the front. Only after those checks is the selection stored
        /// and acted on. An empty selection starts the client with no arguments, a selection whose
        /// first item is a contact starts it with recipient arguments, and anything else opens a
        /// new wizard.
        /// </summary>
        private void HandleSelection(List<object> selection)
        {
            if (WaitingControl.isLoading)//if the recipients are loading, show waiting control
            {
                _dialog.SetDefaultLoadingText();
                if (_dialog.IsDisposed) InitWaitingDialog();
                if (!_dialog.Visible) _dialog.Show();
                _dialog.BringToFront();
                return;
            }
            // The static shown flags and Dialog.currentDialog are shared by all wizards; if the
            // recorded dialog is already disposed, the flags are reset and this click ends, so the
            // next click opens a new wizard.
            if (Dialog.selectRecipientsDialogShown || Dialog.selectAttachmentsDialogShown) //if dialog already opened
            {
                var openDialog = Dialog.currentDialog as Dialog;
                if (openDialog.IsDisposed)
                {
                    Dialog.selectRecipientsDialogShown = false;
                    Dialog.selectAttachmentsDialogShown = false;
                    return;
                }
                openDialog.BringToFront();
                return;
            }
            // Stored so the submit handler can later save the same mails; a click that only
            // brings an open dialog forward keeps that dialog's mails.
            _currentSelection = selection;
            if (selection.Count == 0)
            {
                Common.StartDorroLor("");
                return;
            }
            // Only the first item's type is tested; HandleSelectedContacts skips any later item
            // that is not a contact.
            if (selection[0] is ContactItem)
            {
                Common.StartDorroLor(HandleSelectedContacts(selection));
                _fileHandler.ClearCurrentFilesList();
                return;
            }
            
            // Each request gets its own wizard, whose submit, closing and loading events route
            // back to this instance.
            var sendFaxWizard = new Dialog();
            sendFaxWizard.OnSubmit += sendFaxWizard_onSubmit;
            sendFaxWizard.FormClosing += sendFaxWizard_FormClosing;
            sendFaxWizard.LoadingRecipients += sendFaxWizard_LoadingRecipients;
            sendFaxWizard.FinishedLoadingRecipients += sendFaxWizard_FinishedLoadingRecipients;

            var attachmentsList = new List<Attachment>();
            if(!OutlookAddinHelper.AddAttachmentsToList(attachmentsList,selection))
            {
                sendFaxWizard.Dispose();
                return;
            }
            if (attachmentsList.Count != 0)
            {
                //opens the dialog with the selectFilesControl
                sendFaxWizard.DisplaySelectFilesControl(attachmentsList);
                sendFaxWizard.Show();
            }
            else
            {
                //opens the dialog with the recipientsListControl
                sendFaxWizard.InitSelectRecipientsControl();
                sendFaxWizard.LoadRecipients();
            }
            


        }


        /// <summary>
        /// Replaces _dialog with a new dialog holding the waiting control. Failures are only
        /// logged: _dialog keeps its previous value if the Dialog constructor throws, or holds a
        /// dialog without that control if adding it fails.
        /// </summary>
        public void InitWaitingDialog()
        {
            LogFile.Log("Creating Waiting Dialog",true);
            try
            {
                _dialog = new Dialog();
                _dialog.AddWaitingDialogControl();
            }
            catch (System.Exception ex)
            {
                LogFile.LogException(ex);
            }
        }
        

        /// <summary>
        /// Option 1 saves both the selected mails and the chosen attachments, 2 only the mails, and
        /// 3 only the attachments; any other value returns without saving or clearing anything.
        /// Mails are appended before attachments, so their file arguments come first. The list is
        /// cleared after PrepareArguments so the next request starts empty.
        /// </summary>
        private void sendFaxWizard_onSubmit(Dictionary<string, string> recipients, Attachment[] attachments, int option)
        {
            var attachmentsSelected = false;
            var emailsSelected = false;
            switch (option)
            {
                case 1: // both
                    attachmentsSelected = true;
                    emailsSelected = true;
                    break;
                case 2: // e-mails only
                    emailsSelected = true;
                    break;
                case 3: //attachments only
                    attachmentsSelected = true;
                    break;
            }
            if (!emailsSelected && !attachmentsSelected) return;
            if (emailsSelected) _fileHandler.AppendEmails(_currentSelection);
            if (attachmentsSelected) _fileHandler.AppendAttachments(attachments);
            OutlookAddinHelper.PrepareArguments(recipients,_fileHandler.ItemListToCommandlineArgument());
            _fileHandler.ClearCurrentFilesList();
        }

        /// <summary>
        /// Both RecipientManager lists are emptied before the contacts folder is scanned again, so
        /// the new scan starts from empty lists.
        /// </summary>
        private void RescanFolders()
        {
            var rm = RecipientManager.GetInstance();
            LogFile.Log("The previously loading of the recipients was aborted, clearing recipient list and reload again", true);
            rm.Recipients.Clear();
            LogFile.Log("Cleared recipient list",true);
            rm.Contacts.Clear();
            LogFile.Log("Cleared contact item list", true);
            _scanner.StartScanningFolders(GetDefaultFolder(OlDefaultFolders.olFolderContacts)); //folderSelected is Contacts
            
        }

        /// <summary>
        /// Every wizard close resets shared state: selected recipients are unchecked, a flagged
        /// rescan is started, the loading flag is cleared and saved file paths are dropped.
        /// </summary>
        private void sendFaxWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            var closedDialog = sender as Dialog;
            LogFile.Log("FormClosingEventHandler", true);
            closedDialog.UncheckSelectedRecipients();   
            if (AddressbookScanner.RescanFolders) {RescanFolders();} 
            closedDialog.FreeResources();
            WaitingControl.isLoading = false;
            _fileHandler.ClearCurrentFilesList();
        }

        private void sendFaxWizard_LoadingRecipients()
        {
            try
            {
                // This runs only while the address book is not fully scanned: a scan starts unless
                // one is running, and the waiting dialog is shown with isLoading set so that later
                // clicks reach it.
                if (!AddressbookScanner.FoldersScanned)
                {
                    if (!_scanner.Scanning)
                    {
                        _scanner.StartScanningFolders(null);
                    }
                    // Null when creating it in the constructor failed and no later attempt
                    // succeeded.
                    if (_dialog != null)
                    {
                        LogFile.Log("Recipients are not loaded, showing waiting dialog", true);
                        WaitingControl.isLoading = true;
                        if (_dialog.IsDisposed)
                        {
                            InitWaitingDialog();
                        }
                        else
                        {
                            _dialog.SetDefaultLoadingText(); 
                        }
                        _dialog.Show();
                        _dialog.BringToFront();
                    }  
                }
            }
            catch (System.Exception ex)
            {
                LogFile.LogException(ex);
            }
        }

        /// <summary>
        /// Clears the loading flag. The waiting dialog is only hidden while folders are still
        /// unscanned, and it is closed once FoldersScanned is true; HandleSelection and
        /// LoadingRecipients recreate it if they find it disposed.
        /// </summary>
        private void sendFaxWizard_FinishedLoadingRecipients()
        {
            if (_dialog != null)
            {
                LogFile.Log("Recipients loaded, closing waiting dialog",true);
                WaitingControl.isLoading = false;
                              
                if (!AddressbookScanner.FoldersScanned)
                {
                    _dialog.HideForm();
                }
                else
                {
                    _dialog.CloseForm();
                }
            }
        }
        /// <summary>
        /// Builds one recipient argument per contact, as for a single contact, e.g.
        /// recipient="123";"Ann" recipient="456";"Bob".
        /// </summary>
        private string HandleSelectedContacts(List<object> selectedContacts)
        {
            if (selectedContacts == null || selectedContacts.Count == 0)
            {
                return "";
            }
            // A single contact goes to the same helper the inspector path uses; a failed cast is
            // logged but null is still passed on.
            if (selectedContacts.Count == 1)
            {
                LogFile.Log("handling single selected contact",true);
                var c = selectedContacts[0] as ContactItem;
                if ( c == null)
                {
                    LogFile.Log("ContactItem c is null!!",true);
                }
                return OutlookAddinHelper.HandleSingleSelectedContact(c);
            }
            string cmdArg = "";
            LogFile.Log("Sending a Fax to:",true);
            // Non-contact items and contacts whose sanitized fax number is empty are skipped, so
            // the result may be empty.
            foreach (var item in selectedContacts) //handle multiple selected contacts
            {
                var contact = item as ContactItem;
                if (contact == null) continue;
                var phonenumber = OutlookAddinHelper.SanitizeFaxNumber(OutlookAddinHelper.GetFaxNumber(contact));
                if (!String.IsNullOrEmpty(phonenumber))
                {
                    cmdArg += "recipient=\"" + phonenumber + "\";\"" + OutlookAddinHelper.EscapeQuotedArgumentPart(OutlookAddinHelper.GetDisplayName(contact)) + "\" ";
                    LogFile.Log(phonenumber,true);
                }
                
            }
            LogFile.Log(cmdArg,true);
            return cmdArg;
        }

        /// <summary>
        /// Returns the active explorer's Selection, or null when there is no explorer or reading
        /// Selection throws; DebuggerStepThrough keeps the debugger from stepping into it.
        /// </summary>
        [DebuggerStepThrough]
        public Selection GetCurrentSelection()
        {
            Explorer exp = InvokeMethod<Explorer>(app, "ActiveExplorer", null);
            try
            {
                if (exp != null)
                {
                    return  exp.Selection;
                }
            }
            catch (System.Exception e) //may be null if last explorer window has been closed previously
            {
               LogFile.Log(e.Message,true);
            }
            return null;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            NameSpace outlookNs = InvokeMethod<NameSpace>(app, "GetNamespace", "MAPI");
            if (outlookNs != null)
            {
                return outlookNs.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            }
            // With no MAPI namespace, an ArgumentException is thrown and caught at once only so
            // that LogException records it; the caller then gets null.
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
        /// The scanner and the Inspectors COM object are released only on an explicit dispose, but
        /// the fields are nulled on both paths before the base class runs.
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
