using System;
using System.Threading;
using System.Windows.Forms;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui.MainMenuPanels;

namespace fax.Ui
{
    /// <summary>
    /// The main menu: the user's name and credit, the buttons of the pages, sign out; it hosts
    /// one ucBasePanel at a time and reads its UcReturn when it closes.
    /// </summary>
    public class ucMainMenu : ucBaseControl
    {
        public static ucBasePanel CurrentPage { get; private set; }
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
            AddButton("btnInbox", "BTN_INBOX", () => ShowPanel(new ucPanelListInboxFaxes()));
            AddButton("btnOutbox", "BTN_OUTBOX", () => ShowPanel(new ucPanelListOutboxFaxes()));
            AddButton("btnSent", "BTN_SENT", () => ShowPanel(new ucPanelListSentFaxes()));
            AddButton("btnTrash", "BTN_TRASH", () => ShowPanel(new ucPanelListTrash()));
            AddButton("btnSettings", "BTN_SETTINGS", () => settingsMenu.Visible = !settingsMenu.Visible);
            menu.Controls.Add(settingsMenu);
            AddButton("btnSettingsRecipients", "TXT_RECIPIENTS", () => ShowPanel(new ucPanelSettingsRecipients()), settingsMenu);
            AddButton("btnSignOut", "TXT_SIGNOUT", SignOut);
            Controls.Add(content);
            Controls.Add(menu);
            Load += ucMainMenu_Load;
        }

        void ucMainMenu_Load(object sender, EventArgs e)
        {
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
        }

        private Button AddButton(string name, string key, Action click, FlowLayoutPanel parent = null)
        {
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
            if (CurrentPage != null)
                CurrentPage.Dispose();
            panel.OnLoadData += type => LoadData(type);
            panel.OnStopLoadData += () => StopLoadData();
            panel.Disposed += Panel_Disposed;
            CurrentPage = panel;
            panel.Size = content.ClientSize;
            content.Controls.Add(panel);
        }

        void Panel_Disposed(object sender, EventArgs e)
        {
            if (CurrentPage == sender)
                CurrentPage = null;
        }

        void SignOut()
        {
            LoadData();
            new Thread(() =>
            {
                DorroLorUser.CurrentUser.LogOut();
                UserConstStrings.Current.Remove("loginIdentifier");
                StopLoadData();
                Close(UcResult.Login);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Takes a fax handed in on the command line; called from the hand-over thread
        /// </summary>
        public void FaxCmd_OnAppendFax(RecipientCmd[] recipientsCmd, FileCmd[] filesCmd)
        {
            Invoke(new DelegateLoad(() =>
            {
                IncomingRecipientsCmd = recipientsCmd;
                IncomingFilesCmd = filesCmd;
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && CurrentPage != null)
                CurrentPage.Dispose();
            base.Dispose(disposing);
        }
    }
}
