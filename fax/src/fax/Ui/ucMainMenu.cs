/*
 * Hosts the signed-in user's menu on the left and one page at a time in the content area. Each
 * menu button builds a new page, and ShowPanel swaps it in and disposes the old one. When a page
 * is disposed by any other path, Panel_Disposed reads its UcReturn and opens the next step of
 * sending a fax, or closes with Update. Recipients and files handed in go through TakeFax, which
 * fills FaxJob.Current on a worker thread and then opens the matching page. These come through the
 * static Incoming properties, FaxCmd.Current, or the hand-over event and method. Loading the
 * culture and credit, buying credit and signing out also run on worker threads.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using fax.Api;
using fax.Classes;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui.MainMenuPanels;
using WeltaLin;

namespace fax.Ui
{
    /// <summary>
    /// The main menu: the user's name and credit, the buttons of the pages, sign out; it hosts
    /// one ucBasePanel at a time and reads its UcReturn when it closes.
    /// </summary>
    public class ucMainMenu : ucBaseControl
    {
        /// <summary>
        /// This is the page now in the content area, or null; ShowPanel sets it, and Panel_Disposed
        /// compares against it to tell the current page from one that ShowPanel already replaced.
        /// </summary>
        public static ucBasePanel CurrentPage { get; private set; }
        /// <summary>
        /// These and the next property are read and cleared together by TakeFaxCmd, so a hand-over
        /// stored here is taken only once, on load or by the send button.
        /// </summary>
        public static RecipientCmd[] IncomingRecipientsCmd { get; set; }
        public static FileCmd[] IncomingFilesCmd { get; set; }

        private Label lblUser = new Label { Name = "lblUser", AutoSize = true };
        private Label lblCredit = new Label { Name = "lblCredit", AutoSize = true };
        private FlowLayoutPanel menu = new FlowLayoutPanel { Name = "menu", Dock = DockStyle.Left, Width = 180, FlowDirection = FlowDirection.TopDown };
        private FlowLayoutPanel settingsMenu = new FlowLayoutPanel { Name = "settingsMenu", AutoSize = true, FlowDirection = FlowDirection.TopDown, Visible = false };
        private System.Windows.Forms.Panel content = new System.Windows.Forms.Panel { Name = "content", Dock = DockStyle.Fill };

        public ucMainMenu()
        {
            DorroLorUser user = DorroLorUser.CurrentUser;
            menu.Controls.Add(lblUser);
            menu.Controls.Add(lblCredit);
            lblUser.Text = user.Name;
            // When TakeFaxCmd finds nothing handed in, it returns false and the recipients page
            // opens directly.
            AddButton("btnSendFax", "TXT_SEND_FAX", () => { FaxJob.StaticDispose(); if (!TakeFaxCmd()) ShowPanel(new ucPanelRecipients(ucPanelRecipientsAction.LoadRecipients)); });
            AddButton("btnInbox", "BTN_INBOX", () => ShowPanel(new ucPanelListInboxFaxes()));
            AddButton("btnOutbox", "BTN_OUTBOX", () => ShowPanel(new ucPanelListOutboxFaxes()));
            AddButton("btnSent", "BTN_SENT", () => ShowPanel(new ucPanelListSentFaxes()));
            AddButton("btnTrash", "BTN_TRASH", () => ShowPanel(new ucPanelListTrash()));
            // Settings only toggles the submenu; its buttons go into settingsMenu, which is added
            // to the menu right after this button and so appears below it.
            AddButton("btnSettings", "BTN_SETTINGS", () => settingsMenu.Visible = !settingsMenu.Visible);
            menu.Controls.Add(settingsMenu);
            AddButton("btnSettingsRecipients", "TXT_RECIPIENTS", () => ShowPanel(new ucPanelSettingsRecipients()), settingsMenu);
            AddButton("btnSettingsLocalization", "BTN_LOCALIZATION", () => ShowPanel(new ucPanelSettingsLocalization()), settingsMenu);
            AddButton("btnSettingsNotifications", "BTN_NOTIFICATIONS", () => ShowPanel(new ucPanelSettingsNotifications()), settingsMenu);
            AddButton("btnSettingsImport", "TITLE_IMPORT_CONTACTS", () => ShowPanel(new ucPanelSettingsImportContacts()), settingsMenu);
            AddButton("btnBuyCredit", "BTN_BUY_CREDIT", BuyCredit);
            AddButton("btnSignOut", "TXT_SIGNOUT", SignOut);
            // Content is added before menu because docking lays out the control added later first;
            // the left menu takes its 180 pixels and content fills the rest.
            Controls.Add(content);
            Controls.Add(menu);
            Load += ucMainMenu_Load;
            // The event is static, so Dispose unsubscribes; otherwise the event would keep calling
            // this control after it is gone.
            FaxCmd.OnUpdatePanel += FaxCmd_OnUpdatePanel;
        }

        void ucMainMenu_Load(object sender, EventArgs e)
        {
            // The culture is loaded before the credit is formatted; a failure in either shows its
            // message and still ends the loading state.
            LoadData();
            new Thread(() =>
            {
                try
                {
                    DorroLorUser.CurrentUser.LoadCultureInfo();
                    Invoke(new DelegateLoad(() => lblCredit.Text = NumberFormat.FormatCurrencyValue((decimal)DorroLorUser.CurrentUser.Credit)));
                }
                catch (Exception ex)
                {
                    AppUtility.DisplayError(ex.Message);
                }
                StopLoadData();
            }) { IsBackground = true }.Start();

            // Runs on the UI thread right after the worker starts, so anything already handed in
            // is taken as soon as the menu loads.
            TakeFaxCmd();
        }

        /// <summary>
        /// Takes what was handed in and not yet sent into a fax; false when there is nothing
        /// </summary>
        bool TakeFaxCmd()
        {
            // The static properties are copied and cleared first, so a hand-over is taken at most
            // once even if this runs again.
            RecipientCmd[] recipients = IncomingRecipientsCmd;
            FileCmd[] files = IncomingFilesCmd;
            IncomingRecipientsCmd = null;
            IncomingFilesCmd = null;
            // FaxCmd.Current is used only when nothing new was handed in; for example, when
            // incoming files are set but recipients are null, it is not consulted and TakeFax gets
            // null recipients.
            if (recipients == null && files == null && FaxCmd.Current != null)
            {
                recipients = FaxCmd.Current.Recipients == null ? null : FaxCmd.Current.Recipients.ToArray();
                files = FaxCmd.Current.Files == null ? null : FaxCmd.Current.Files.ToArray();
            }
            // If both lists are null there is nothing to take; if only one is null, TakeFax treats
            // it as empty.
            if (recipients == null && files == null)
                return false;
            TakeFax(recipients, files);
            return true;
        }

        /// <summary>
        /// Puts the recipients and files handed in into the fax in progress, or a new one, and
        /// opens its next step
        /// </summary>
        void TakeFax(RecipientCmd[] recipients, FileCmd[] files)
        {
            LoadData();
            new Thread(() =>
            {
                string errors = "";
                // A fax is created only when none is in progress, so handed-in items join the fax
                // being edited; the text Create returns starts the error list.
                if (FaxJob.Current == null)
                    errors = FaxJob.Create();
                // If no fax exists after the attempt to create one, nothing is added and only the
                // errors are shown.
                if (FaxJob.Current != null)
                {
                    // The texts returned by AddRecipient are appended, and any non-empty total is
                    // shown once at the end.
                    foreach (RecipientCmd recipient in recipients ?? new RecipientCmd[0])
                        errors += FaxJob.Current.AddRecipient(new FaxRecipient(recipient.Number, recipient.Name, enumRecipientType.cmd_line), VersionOS.Create());
                    // FaxCmd hands in again every file of earlier hand-overs: those the fax holds stay once
                    foreach (FileCmd file in (files ?? new FileCmd[0]).Where(f => !FaxJob.Current.Files.Exists(held => held.Path == f.File)))
                    {
                        // A file that throws is skipped and its message is appended, so the
                        // remaining files are still added.
                        try { FaxJob.Current.AddFile(Path.GetFileName(file.File), file.File, file.App, file.AppVersion); }
                        catch (Exception ex) { errors += ex.Message; }
                    }
                }
                // Loading ends on the worker thread; the errors and the next page are then shown
                // on the UI thread through Invoke.
                StopLoadData();
                // Invoke throws when this control has been disposed or has no handle by now; the
                // empty catch then drops the update.
                try
                {
                    Invoke(new DelegateLoad(() =>
                    {
                        if (errors != "")
                            AppUtility.DisplayError(errors);
                        // If the fax already has recipients, the files step opens, otherwise the
                        // recipients step; for example, a hand-over with only a file and no
                        // recipient yet opens the recipients page.
                        if (FaxJob.Current != null)
                            ShowPanel(FaxJob.Current.Recipients.Count > 0 ? (ucBasePanel)new ucPanelSendFaxSelectedFiles() : new ucPanelRecipients(ucPanelRecipientsAction.LoadRecipients));
                    }));
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        void FaxCmd_OnUpdatePanel(string file, string app, string appVersion)
        {
            // Invoke moves TakeFax to the UI thread with no recipients and this one file; a
            // failing Invoke, as on a disposed control, is swallowed.
            try { Invoke(new DelegateLoad(() => TakeFax(null, new[] { new FileCmd(file, app, appVersion) }))); } catch { }
        }

        /// <summary>
        /// Opens the service's shop in the browser
        /// </summary>
        public static void BuyCredit()
        {
            // Needs no control: the shop lookup and the browser start both run on a worker thread,
            // and errors go to AppUtility.DisplayError.
            new Thread(() =>
            {
                ApiResult link = ShoppingApi.GetShopLink("credit", "", false);
                // A null result shows a fixed hint about opening the browser, and a failed one
                // shows the service's message.
                if (link == null || link.State != ApiResultState.Success)
                    AppUtility.DisplayError(link == null ? LanguageConstStrings.Current["TXT_OPEN_BROWSER_FOR_BUY_CREDIT"] : link.ErrorMessage);
                else
                    BrowserProcess.Get(link["ShopLink", "url"], true).Start("");
            }) { IsBackground = true }.Start();
        }

        private Button AddButton(string name, string key, Action click, FlowLayoutPanel parent = null)
        {
            // Top-level buttons are 160 pixels wide and submenu buttons 140, inside the 180-pixel
            // menu.
            Button button = new Button { Name = name, Width = parent == null ? 160 : 140, Text = LanguageConstStrings.Current[key] };
            button.Click += (o, e) => click();
            (parent ?? menu).Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Shows the panel in place of the current one
        /// </summary>
        private void ShowPanel(ucBasePanel panel)
        {
            // CurrentPage is cleared before the old page is disposed, so Panel_Disposed sees that
            // page as no longer current and opens no follow-up page.
            ucBasePanel old = CurrentPage;
            CurrentPage = null;
            if (old != null)
                old.Dispose();
            // The page's load requests are forwarded to this control's loading state.
            panel.OnLoadData += type => LoadData(type);
            panel.OnStopLoadData += () => StopLoadData();
            panel.Disposed += Panel_Disposed;
            CurrentPage = panel;
            panel.Size = content.ClientSize;
            content.Controls.Add(panel);
        }

        /// <summary>
        /// Opens the step of sending a fax that the closed panel names; a saved setting reloads
        /// the profile
        /// </summary>
        void Panel_Disposed(object sender, EventArgs e)
        {
            // A page disposed by ShowPanel is no longer CurrentPage at this point, so it triggers
            // nothing.
            if (CurrentPage != sender)
                return;
            CurrentPage = null;
            // No follow-up page is opened on a menu that is itself being disposed.
            if (IsDisposed || Disposing)
                return;
            // Any UcReturn not listed, including the default value, leaves the content area empty;
            // Update closes the whole menu instead of opening a page.
            switch (((ucBasePanel)sender).UcReturn)
            {
                case UcPanelResult.SendFaxRecipients: ShowPanel(new ucPanelRecipients(ucPanelRecipientsAction.LoadRecipients)); break;
                case UcPanelResult.SendFaxSelectedFiles: ShowPanel(new ucPanelSendFaxSelectedFiles()); break;
                case UcPanelResult.SendFaxSelectedOnlineFiles: ShowPanel(new ucPanelSendFaxSelectedOnlineFiles()); break;
                case UcPanelResult.SendFaxCoverPages: ShowPanel(new ucPanelSendFaxCoverPages()); break;
                case UcPanelResult.SendFaxPreview: ShowPanel(new ucPanelSendFaxPreview()); break;
                case UcPanelResult.SendFaxFinal: ShowPanel(new ucPanelSendFaxFinal()); break;
                case UcPanelResult.SendFaxPostFinal: ShowPanel(new ucPanelSendFaxPostFinal()); break;
                case UcPanelResult.Update: Close(UcResult.Update); break;
            }
        }

        void SignOut()
        {
            // The logout runs on a worker thread, and the saved identifier is removed afterwards
            // so that the login screen's load does not log in again.
            LoadData();
            new Thread(() =>
            {
                DorroLorUser.CurrentUser.LogOut();
                UserConstStrings.Current.Remove(ucLogin.IdentifierKey);
                StopLoadData();
                Close(UcResult.Login);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Takes a fax handed in on the command line; called from the hand-over thread
        /// </summary>
        public void FaxCmd_OnAppendFax(RecipientCmd[] recipientsCmd, FileCmd[] filesCmd)
        {
            Invoke(new DelegateLoad(() => TakeFax(recipientsCmd, filesCmd)));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes first so the static event no longer reaches this control.
            FaxCmd.OnUpdatePanel -= FaxCmd_OnUpdatePanel;
            // The current page is disposed only on an explicit Dispose, not from a finalizer.
            if (disposing && CurrentPage != null)
                CurrentPage.Dispose();
            base.Dispose(disposing);
        }
    }
}
