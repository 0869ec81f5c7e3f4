/*
 * Sends a fax through a chain of step panels that share FaxJob.Current: recipients, files (with an
 * optional trip to online storage that returns to files), cover page, preview, and price with
 * Send, then a closing panel. Each step is built with its Back and Next targets and leaves by
 * setting UcReturn and disposing itself. Server calls run through Work, which takes an error
 * string from a background function, shows it in lblError, and then runs the success or failure
 * action. An empty string means success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using fax.Api;
using fax.Classes;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui.Controls;
using WeltaLin;

namespace fax.Ui.MainMenuPanels
{
    /// <summary>
    /// One step of sending a fax: its content, Back, Next and Cancel; the main menu opens the step
    /// that UcReturn names when the step closes.
    /// </summary>
    public class ucPanelSendFaxStep : ucBasePanel
    {
        /// <summary>
        /// Docked Fill and added before the bottom buttons, so the buttons dock first and the body
        /// takes what is left.
        /// </summary>
        protected FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true, Padding = new Padding(10) };
        protected FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
        protected Button btnNext;
        protected Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = Color.Red };
        /// <summary>
        /// Target of the default Next; Back's target is captured in its button's handler.
        /// </summary>
        private readonly UcPanelResult next;

        public ucPanelSendFaxStep(UcPanelResult back, UcPanelResult next)
        {
            this.next = next;
            Controls.Add(body);
            Controls.Add(buttons);
            AddButton(buttons, "btnBack", "BTN_BACK", () => Go(back));
            // Next is passed as a method group, which binds to the virtual method, so a subclass
            // override runs on click.
            btnNext = AddButton(buttons, "btnNext", "BTN_NEXT", Next);
            AddButton(buttons, "btnCancel", "BTN_CANCEL", CancelFax);
            buttons.Controls.Add(lblError);
        }

        protected Button AddButton(Control parent, string name, string key, Action click)
        {
            Button button = new Button { Name = name, AutoSize = true, Text = LanguageConstStrings.Current[key] };
            button.Click += (o, e) => click();
            parent.Controls.Add(button);
            // Returned so a step can retitle the button, as is done with the Next button.
            return button;
        }

        protected void Go(UcPanelResult step)
        {
            // UcReturn is set before Dispose, so the value is already there when disposal happens.
            UcReturn = step;
            Dispose();
        }

        protected virtual void Next()
        {
            Go(next);
        }

        /// <summary>
        /// Runs the work on a thread; its error, if any, is shown and failed runs, else done runs,
        /// on the UI thread
        /// </summary>
        protected void Work(Func<string> work, Action done, Action failed = null)
        {
            // lblError always takes the message, so a success clears an earlier error.
            Action<string> show = error =>
            {
                lblError.Text = error;
                if (error == "") done();
                else if (failed != null) failed();
            };
            // The background part captures its error and returns the UI action that shows it; show
            // is also passed to RunThread.
            RunThread(() => { string error = work(); return () => show(error); }, show);
        }

        /// <summary>
        /// Drops the fax and what was handed in for it
        /// </summary>
        protected void CancelFax()
        {
            // The null checks let Cancel run before any job or command exists.
            if (FaxJob.Current != null)
                FaxJob.Current.Cancel();
            FaxJob.StaticDispose();
            if (FaxCmd.Current != null)
                FaxCmd.Current.Remove();
            Go(UcPanelResult.Cancel);
        }
    }

    public class ucPanelSendFaxSelectedFiles : ucPanelSendFaxStep
    {
        private ListBox lstFiles = new ListBox { Name = "lstFiles", Width = 400, Height = 200, DisplayMember = "Name" };

        /// <summary>
        /// Back goes to recipients and Next goes to cover pages.
        /// </summary>
        public ucPanelSendFaxSelectedFiles() : base(UcPanelResult.SendFaxRecipients, UcPanelResult.SendFaxCoverPages)
        {
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_SELECT_FILES"], AutoSize = true });
            body.Controls.Add(lstFiles);
            AddButton(body, "btnAddFiles", "BTN_ADD_FILES", AddFiles);
            AddButton(body, "btnRemoveFile", "TXT_REMOVE", RemoveFile);
            AddButton(body, "btnOnlineStorage", "BTN_ONLINE_STORAGE", () => Go(UcPanelResult.SendFaxSelectedOnlineFiles));
            // Reads FaxJob.Current.Files, so a fax job must exist when this step is built.
            ShowFiles();
        }

        void ShowFiles()
        {
            lstFiles.Items.Clear();
            foreach (Classes.Fax.File file in FaxJob.Current.Files)
                lstFiles.Items.Add(file);
        }

        void AddFiles()
        {
            OpenFileDialog dialog = new OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            // Files are chosen on the UI thread; only the paths go to the worker.
            string[] paths = dialog.FileNames;
            Work(() =>
            {
                // Each file is added under its name without the folder: C:\docs\a.pdf is added as
                // a.pdf along with its full path.
                foreach (string path in paths)
                    FaxJob.Current.AddFile(Path.GetFileName(path), path);
                return "";
            }, ShowFiles);
        }

        void RemoveFile()
        {
            Classes.Fax.File file = lstFiles.SelectedItem as Classes.Fax.File;
            // RemoveFile's return value is the error that is shown; the list refreshes only on
            // success.
            if (file != null)
                Work(() => FaxJob.Current.RemoveFile(file), ShowFiles);
        }

        protected override void Next()
        {
            // With no files, Next does nothing and the step stays open.
            if (FaxJob.Current.Files.Count > 0)
                base.Next();
        }
    }

    /// <summary>
    /// Files from the user's online storage: its providers, then a provider's folders and files;
    /// the chosen file is added to the fax
    /// </summary>
    public class ucPanelSendFaxSelectedOnlineFiles : ucPanelSendFaxStep
    {
        private FlowLayoutPanel providers = new FlowLayoutPanel { Name = "providers", AutoSize = true };
        private Label lblInfo = new Label { Name = "lblInfo", AutoSize = true, MaximumSize = new Size(500, 0) };
        private FlowLayoutPanel login = new FlowLayoutPanel { Name = "login", AutoSize = true, Visible = false };
        private TextBox txtStorageUser = new TextBox { Name = "txtStorageUser", Width = 150 };
        private TextBox txtStoragePassword = new TextBox { Name = "txtStoragePassword", Width = 150, UseSystemPasswordChar = true };
        private ListView lvFiles = new ListView { Name = "lvFiles", View = View.SmallIcon, Width = 400, Height = 200, MultiSelect = false, SmallImageList = new ImageList() };
        /// <summary>
        /// Name of the opened provider, used by Authenticate, ListFolder and Next.
        /// </summary>
        private string provider;

        /// <summary>
        /// Back and Next both return to the local file step.
        /// </summary>
        public ucPanelSendFaxSelectedOnlineFiles() : base(UcPanelResult.SendFaxSelectedFiles, UcPanelResult.SendFaxSelectedFiles)
        {
            // On this step, Next adds the selected file.
            btnNext.Text = LanguageConstStrings.Current["BTN_ADD"];
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_SELECT_ONLINE_STORAGE_CAPTION"], AutoSize = true });
            body.Controls.Add(providers);
            body.Controls.Add(lblInfo);
            login.Controls.Add(txtStorageUser);
            login.Controls.Add(txtStoragePassword);
            AddButton(login, "btnAuthorize", "BTN_AUTHORIZE", Authenticate);
            body.Controls.Add(login);
            body.Controls.Add(lvFiles);
            lvFiles.ItemActivate += (o, e) =>
            {
                Classes.Fax.File entry = (Classes.Fax.File)lvFiles.SelectedItems[0].Tag;
                // Double-clicking or pressing Enter on a file adds it; on a folder or the ..
                // entry, it lists that entry's FileUuid.
                if (entry.Type == Classes.Fax.File.FileType.FILE)
                    Next();
                else
                    ListFolder(entry.FileUuid);
            };
            // null opens no provider; the providers are only listed.
            Load += (o, e) => ListProviders(null);
        }

        /// <summary>
        /// Shows the providers, and opens the one named
        /// </summary>
        void ListProviders(string open)
        {
            // Filled by the worker and read by the UI action, which runs after it.
            Dictionary<Provider, ApiResponse> list = new Dictionary<Provider, ApiResponse>();
            Work(() =>
            {
                ApiResult result = OnlineStorageApi.ListProviders();
                // A null result gets the generic message; a failed one gets the server's message.
                if (result == null || result.State != ApiResultState.Success)
                    return result == null ? LanguageConstStrings.Current["TXT_ERROR_LISTSTORAGES_INCORRECT_RESPONCE"] : result.ErrorMessage;
                foreach (ApiResponse item in result.GetList("Providers"))
                    list.Add(new Provider(item), item);
                return "";
            }, () =>
            {
                providers.Controls.Clear();
                foreach (KeyValuePair<Provider, ApiResponse> item in list)
                {
                    OnlineStoreButton button = new OnlineStoreButton { Name = "btn" + item.Key.Name, Text = item.Key.Title, Image = item.Key.ImageFile, Size = new Size(120, 70) };
                    // asked afresh, as its authorization may have been dropped since
                    button.Click += (o, e) => ListProviders(item.Key.Name);
                    providers.Controls.Add(button);
                    // Reopens the provider whose button was clicked, now with fresh settings and
                    // authorization state.
                    if (item.Key.Name == open)
                        Open(item.Key, item.Value);
                }
            });
        }

        /// <summary>
        /// Lists an authorized provider; else asks for its authorization, in the browser or with
        /// a user name and password
        /// </summary>
        void Open(Provider storage, ApiResponse settings)
        {
            // Set first, so later calls use this provider even when it still needs authorizing.
            provider = storage.Name;
            lvFiles.Items.Clear();
            login.Visible = false;
            if (storage.Authenticated)
            {
                // An empty id lists the top level, which gets no .. entry.
                ListFolder("");
                return;
            }
            lblInfo.Text = LanguageConstStrings.Current["TXT_ONLINESTORAFE_BEFORE_AUTORIZATION"];
            // An auth_type of password shows the user name and password row; any other value
            // authorizes in the browser at auth_url.
            if (settings.Get("auth_type", "") == "password")
            {
                login.Visible = true;
                return;
            }
            BrowserProcess browser = BrowserProcess.Get(settings.Get("auth_url", ""), true);
            // Runs through Invoke, and the error is dropped if the panel is gone. Relisting the
            // providers reopens this one, which lists its files once it is authorized.
            browser.OnStopping += () =>
            {
                try
                {
                    Invoke(new DelegateLoad(() =>
                    {
                        BrowserClosed(CallForEditData.OnlineStorageAuthorization);
                        ListProviders(storage.Name);
                    }));
                }
                catch { }
            };
            browser.Start("");
        }

        void Authenticate()
        {
            // Read on the UI thread before the worker starts.
            string user = txtStorageUser.Text, password = txtStoragePassword.Text;
            Work(() =>
            {
                ApiResult result = OnlineStorageApi.Authenticate(provider, user, password);
                // A null result gives the generic message, success gives an empty string, and
                // failure gives the server's message. On success, ListProviders(provider) reopens
                // the provider.
                return result == null ? LanguageConstStrings.Current["TXT_ERROR_LISTSTORAGES_INCORRECT_RESPONCE"] : result.State == ApiResultState.Success ? "" : result.ErrorMessage;
            }, () => ListProviders(provider));
        }

        void ListFolder(string folder)
        {
            List<Classes.Fax.File> entries = new List<Classes.Fax.File>();
            Work(() =>
            {
                ApiResult result = OnlineStorageApi.ListFolderContents(provider, folder, false);
                if (result == null || result.State != ApiResultState.Success)
                    return result == null ? LanguageConstStrings.Current["TXT_ERROR_LISTSTORAGES_INCORRECT_RESPONCE"] : result.ErrorMessage;
                // Below the top level, a .. entry comes first, typed HOME and with no uuid.
                if (folder != "")
                    entries.Add(new Classes.Fax.File(new Dictionary<string, string> { { "name", ".." } }, Classes.Fax.File.FileType.HOME));
                // Entries typed folder become FOLDER; any other type, including a missing one,
                // becomes FILE.
                foreach (ApiResponse entry in result.GetList("FolderContents"))
                    entries.Add(new Classes.Fax.File(new Dictionary<string, string> { { "name", entry.Get("name", "") }, { "uuid", entry.Get("uuid", "") } },
                        entry.Get("type", "") == "folder" ? Classes.Fax.File.FileType.FOLDER : Classes.Fax.File.FileType.FILE));
                return "";
            }, () =>
            {
                lblInfo.Text = "";
                lvFiles.Items.Clear();
                // Images are cleared with the items and added one per entry, so entry i uses image
                // i: Count - 1 is that index right after its image is added.
                lvFiles.SmallImageList.Images.Clear();
                foreach (Classes.Fax.File entry in entries)
                {
                    lvFiles.SmallImageList.Images.Add(entry.IconFile);
                    lvFiles.Items.Add(new ListViewItem(entry.Name, lvFiles.SmallImageList.Images.Count - 1) { Tag = entry });
                }
            });
        }

        protected override void Next()
        {
            Classes.Fax.File entry = lvFiles.SelectedItems.Count == 0 ? null : (Classes.Fax.File)lvFiles.SelectedItems[0].Tag;
            // Only a selected FILE is added; base.Next then returns to the local file step.
            if (entry != null && entry.Type == Classes.Fax.File.FileType.FILE)
                Work(() => { FaxJob.Current.AddFileFromOnlineStorage(provider, entry.FileUuid); return ""; }, base.Next);
        }
    }

    public class ucPanelSendFaxCoverPages : ucPanelSendFaxStep
    {
        private ListBox lstCovers = new ListBox { Name = "lstCovers", Width = 300, Height = 120, DisplayMember = "Title" };
        private PictureBox picCover = new PictureBox { Name = "picCover", Width = 210, Height = 297, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
        private TextBox txtCoverText = new TextBox { Name = "txtCoverText", Multiline = true, Width = 300, Height = 60 };

        /// <summary>
        /// Back goes to files and Next goes to the preview.
        /// </summary>
        public ucPanelSendFaxCoverPages() : base(UcPanelResult.SendFaxSelectedFiles, UcPanelResult.SendFaxPreview)
        {
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TITLE_SELECT_COVER"], AutoSize = true });
            body.Controls.Add(lstCovers);
            body.Controls.Add(new Label { Text = LanguageConstStrings.Current["TXT_COVERPAGE_TEXT"], AutoSize = true });
            body.Controls.Add(txtCoverText);
            body.Controls.Add(picCover);
            lstCovers.SelectedIndexChanged += (o, e) =>
            {
                Cover cover = lstCovers.SelectedItem as Cover;
                // The "-" entry is a string, not a Cover, so selecting it clears the picture. The
                // bytes are read first so the preview file is not held open.
                picCover.Image = cover == null ? null : Image.FromStream(new MemoryStream(System.IO.File.ReadAllBytes(cover.Preview)));
            };
            Load += (o, e) => Work(() =>
            {
                // After the first error, the remaining covers are skipped. With covers X, Y and Z
                // where Y fails, Z is not downloaded and Y's error is returned, so ShowCovers does
                // not run.
                string error = FaxJob.Current.GetCovers();
                foreach (Cover cover in FaxJob.Current.AvailableCovers)
                    if (error == "")
                        error = FaxJob.Current.DownloadCover(cover);
                return error;
            }, ShowCovers);
        }

        void ShowCovers()
        {
            lstCovers.Items.Clear();
            // "-" at index 0 stands for no cover and is selected at first.
            lstCovers.Items.Add("-");
            foreach (Cover cover in FaxJob.Current.AvailableCovers)
                lstCovers.Items.Add(cover);
            lstCovers.SelectedIndex = 0;
        }

        protected override void Next()
        {
            Cover cover = lstCovers.SelectedItem as Cover;
            string text = txtCoverText.Text;
            Work(() =>
            {
                if (cover != null)
                    FaxJob.Current.SetCover(cover, text);
                // With no cover, SetCover is not called and CoverID is null.
                FaxJob.Current.CoverID = cover == null ? null : cover.Id;
                return "";
            }, base.Next);
        }
    }

    /// <summary>
    /// The first page of each file, as the service renders it
    /// </summary>
    public class ucPanelSendFaxPreview : ucPanelSendFaxStep
    {
        private FlowLayoutPanel pages = new FlowLayoutPanel { Name = "pages", AutoSize = true };

        /// <summary>
        /// Back goes to cover pages and Next goes to the price.
        /// </summary>
        public ucPanelSendFaxPreview() : base(UcPanelResult.SendFaxCoverPages, UcPanelResult.SendFaxFinal)
        {
            body.Controls.Add(pages);
            Load += (o, e) => LoadPreviews();
        }

        void LoadPreviews()
        {
            List<Image> images = new List<Image>();
            Work(() =>
            {
                foreach (Classes.Fax.File file in FaxJob.Current.Files)
                {
                    // The first failed preview stops the loop and returns its message. Images are
                    // decoded on the worker and added to the page only on success.
                    DownloadedFile preview = CommonApi.GetPagePreview(file.FileUuid, 210, 297);
                    if (preview.State != ApiResultState.Success)
                        return preview.ErrorMessage;
                    images.Add(Image.FromStream(new MemoryStream(preview.FileData)));
                }
                return "";
            }, () =>
            {
                foreach (Image image in images)
                    pages.Controls.Add(new PictureBox { Image = image, Size = image.Size, BorderStyle = BorderStyle.FixedSingle });
            }, () =>
            {
                // On failure, if DisplayWarning returns true the whole load is retried from an
                // empty list; otherwise the fax is dropped.
                if (AppUtility.DisplayWarning(frmContainer.ErrServerIncorrectPreview))
                    LoadPreviews();
                else
                    CancelFax();
            });
        }
    }

    /// <summary>
    /// The price and the user's credit; Send
    /// </summary>
    public class ucPanelSendFaxFinal : ucPanelSendFaxStep
    {
        private Label lblPrice = new Label { Name = "lblPrice", AutoSize = true };
        private Label lblCredit = new Label { Name = "lblCredit", AutoSize = true };

        /// <summary>
        /// Next goes to the closing panel and is titled Send.
        /// </summary>
        public ucPanelSendFaxFinal() : base(UcPanelResult.SendFaxPreview, UcPanelResult.SendFaxPostFinal)
        {
            btnNext.Text = LanguageConstStrings.Current["BTN_SEND"];
            body.Controls.Add(lblPrice);
            body.Controls.Add(lblCredit);
            AddButton(body, "btnBuyCredit", "BTN_BUY_CREDIT", ucMainMenu.BuyCredit);
            Load += (o, e) => ShowPrice();
        }

        void ShowPrice()
        {
            // These stay 0 unless the work succeeds, because the UI action does not run otherwise.
            decimal price = 0, credit = 0;
            Work(() =>
            {
                ApiResult state = FaxJobApi.GetFaxState();
                if (state == null || state.State != ApiResultState.Success)
                    return state == null ? LanguageConstStrings.Current["TXT_ERROR_FAXJOBCREATE_INCORRECT_RESPONCE"] : state.ErrorMessage;
                // Parsed with the invariant culture, so 12.50 reads the same whatever the
                // machine's locale.
                price = decimal.Parse(state["FaxContainer", "price"], CultureInfo.InvariantCulture);
                credit = (decimal)DorroLorUser.ReloadUser().Credit;
                // The culture is loaded before the UI action formats both amounts.
                DorroLorUser.CurrentUser.LoadCultureInfo();
                return "";
            }, () =>
            {
                lblPrice.Text = LanguageConstStrings.Current["TXT_TOTAL_COST"] + " " + NumberFormat.FormatCurrencyValue(price);
                lblCredit.Text = NumberFormat.FormatCurrencyValue(credit);
            });
        }

        protected override void Next()
        {
            Work(() =>
            {
                // A send error is returned as is; otherwise the state is fetched again and
                // checked.
                string error = FaxJob.Current.Send();
                if (error != "")
                    return error;
                FaxJob.Current.GetFaxState();
                if (FaxJob.Current.State == FaxJobState.NotEnoughtCredit)
                    return LanguageConstStrings.Current["TXT_ANDROID_NO_CREDIT"];
                // Only InQueue, Sending and Delayed count as sent; NotEnoughtCredit gets its own
                // message, and anything else gets the delivery error.
                if (FaxJob.Current.State != FaxJobState.InQueue && FaxJob.Current.State != FaxJobState.Sending && FaxJob.Current.State != FaxJobState.Delayed)
                    return LanguageConstStrings.Current["TXT_STATE_DELIVERY_ERROR"];
                return "";
            }, () =>
            {
                // The job is disposed and the FaxCmd removed only on success. On failure the job
                // stays, so Send can be pressed again, for example after buying credit.
                FaxJob.StaticDispose();
                if (FaxCmd.Current != null)
                    FaxCmd.Current.Remove();
                base.Next();
            });
        }
    }

    /// <summary>
    /// The closing panel is not a step, so it has no Back or Cancel; its button starts another fax
    /// through ToSendFaxRecipiens.
    /// </summary>
    public class ucPanelSendFaxPostFinal : ucBasePanel
    {
        public ucPanelSendFaxPostFinal()
        {
            FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            body.Controls.Add(new Label { Name = "lblFinished", Text = LanguageConstStrings.Current["TITLE_FINISHED"], AutoSize = true });
            Button btnSendAnother = new Button { Name = "btnSendAnother", AutoSize = true, Text = LanguageConstStrings.Current["BTN_SEND_ANOTHER"] };
            btnSendAnother.Click += (o, e) => ToSendFaxRecipiens();
            body.Controls.Add(btnSendAnother);
            Controls.Add(body);
        }
    }
}
