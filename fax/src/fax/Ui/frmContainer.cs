/*
 * Hosts the main window as a container that shows one ucBaseControl page at a time. On load it
 * shows a loading screen and then, on a thread-pool thread, picks the API environment from marker
 * files and loads user settings and strings. It then checks the client and add-in versions and
 * either closes, shows an update page or shows login. Pages are swapped through AppendControl and
 * RemoveControl, which always marshal to the UI thread with Invoke, and a disposed page's UcReturn
 * value chooses the next page. Window size and location are stored in user settings, but only
 * after Launched has restored them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using fax.Properties;
using fax.Api;
using fax.Classes.Misc;
using WeltaLin;
using fax.Classes.User;
using fax.Classes;

namespace fax.Ui
{
    public class frmContainer : MyForm
    {
        public const int CountTryConnection = 50;	//кол-во попыток коннекта к серверу  
        public const string ErrNotExistLibNet = "";
        public const string ErrServerIncorrect = "Incorrect server response. Please try again later.";
        public const string ErrServerIncorrectPreview = "Incorrect server response. Would like to try to continue right now or drop fax and try later ? Please click Yes to try again and No to drop fax.";
        public const bool IsSendAllErrors = false; //send all error to server

        private static DelegateLoad jv;
        /// <summary>
        /// Language code handed to every ucLogin; it stays null until Launched has run.
        /// </summary>
        private string culture = null;
        /// <summary>
        /// Both flags stay false until Launched has restored the stored window size and location.
        /// While false, Resize and LocationChanged events, including those caused by the restore
        /// itself, are not written back, and the Set methods still apply the stored values.
        /// </summary>
        private bool windowSize = false;
        private bool windowLocation = false;
        
        /// <summary>
        /// Filled by CheckVersion with the add-in's version, link and release; CheckVersionOffice
        /// reads "version" and passes the whole dictionary to ucCheckVersion.
        /// </summary>
        private Dictionary<string, string> OfficeAddInVersion = new Dictionary<string, string>();

        /// <summary>
        /// Creates the folder under local application data on every read if it is missing, so
        /// callers can write into it without checking first.
        /// </summary>
        public static string PathDir
        {
            get
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DorroLorClient"))
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DorroLorClient");
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DorroLorClient";
            }
        }

        /// <summary>
        /// Unlike PathDir, this path is only built and never created.
        /// </summary>
        public static string PathDirView
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DorroLorClient";
            }
        }

        public static string PathFileErrors
        {
            get
            {
                return PathDir + @"\errors.txt";
            }
        }

        /// <summary>
        /// Reads the add-in install directory from the current user's registry, loads the assembly
        /// found there and returns its assembly version. It returns an empty string when the key is
        /// missing, the value is empty or the load fails.
        /// </summary>
        public static string OfficeIntegrationsVersion
        {
            get
            {
                try
                {
                    RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\EvleBex\\Fax",
                      RegistryKeyPermissionCheck.ReadSubTree);
                    // Throwing here just routes a missing key to the catch, which yields "".
                    if (regKey == null)
                        throw new Exception();
                    string pathOfficeInstallDir = regKey.GetValue("InstallDirOfficeIntegrations", "").ToString();
                    regKey.Close();
                    if (pathOfficeInstallDir == "")
                        return "";

                    var assembly = System.Reflection.Assembly.LoadFile(pathOfficeInstallDir + @"\OfficeIntegrations.dll");
                    return assembly.GetName().Version.ToString();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// A missing "Version" value makes GetValue return null, so ToString throws and the catch
        /// returns "".
        /// </summary>
        public static string OfficeParametrsVersion
        {
            get
            {
                try
                {
                    RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations",
                    RegistryKeyPermissionCheck.ReadSubTree);
                    if (regKey == null)
                        throw new Exception();
                    string version = regKey.GetValue("Version").ToString();
                    regKey.Close();

                    return version;
                }
                catch
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Same pattern as OfficeParametrsVersion, for the "App" value.
        /// </summary>
        public static string OfficeParametrsApp
        {
            get
            {
                try
                {
                    RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations",
                    RegistryKeyPermissionCheck.ReadSubTree);
                    if (regKey == null)
                        throw new Exception();
                    string app = regKey.GetValue("App").ToString();
                    regKey.Close();

                    return app;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Blanks both values instead of deleting them, so the two getters then return "". A
        /// missing key or any write failure is silently ignored.
        /// </summary>
        public static void ClearOfficeParametrs()
        {
            try
            {
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations",
                RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (regKey == null)
                    throw new Exception();
                regKey.SetValue("App", "");
                regKey.SetValue("Version", "");
                regKey.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Static so other code can reach the visible page; it is set and cleared only inside
        /// delegates that run on the UI thread.
        /// </summary>
        public static ucBaseControl CurrentPage { get; private set; }
        public frmContainer()
        {
            Name = "frmContainer";
            Text = "DorroLor";
            FormClosing += new FormClosingEventHandler(frmContainer_FormClosing);
            Load += new EventHandler(frmContainer_Load);
            Resize += new EventHandler(frmContainer_Resize);
            LocationChanged += new EventHandler(frmContainer_LocationChanged);
        }

        /// <summary>
        /// The loading screen is shown first, as a startup variant when default strings are
        /// available. All further work runs on a thread-pool thread so the network calls do not
        /// block the window, and every UI change from there goes through Invoke.
        /// </summary>
        void frmContainer_Load(object sender, EventArgs e)
        {
            var constantManager = ConstantManager.GetInstance();
            if (constantManager.GetDefaultStrings())
            {
                StartLoading(TypeUcLoading.Start);
            }
            else
            {
                StartLoading();
            }
            //получение необходимых параметров
            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
            {
                // Marker files are looked up relative to the current working directory, and the
                // first match wins. With none present, the last branch uses the same settings as
                // use_live.
                if (File.Exists("use_dev"))
                {
                    ApiClient.Init("YOUR_APP_ID", "YOUR_DEV_API_SECRET", "http://api-dev.service.example/");
                }
                else if (File.Exists("use_sandbox"))
                {
                    ApiClient.Init("YOUR_APP_ID", "YOUR_SANDBOX_API_SECRET", "https://sandbox-api.service.example/");
                }
                else if (File.Exists("use_beta"))
                {
                    ApiClient.Init("YOUR_APP_ID", "YOUR_BETA_API_SECRET", "https://beta-api.service.example/");
                }
                else if (File.Exists("use_live"))
                {
                    ApiClient.Init("YOUR_APP_ID", "YOUR_API_SECRET", "https://api.service.example/");
                }
                else
                {
                    ApiClient.Init("YOUR_APP_ID", "YOUR_API_SECRET", "https://api.service.example/");
                }
                // If settings or strings cannot be loaded, the loading screen is removed and the
                // window is left without a page.
                if (!Launched())
                {
                    StopLoading();
                    return;
                }
                var result = CheckVersion();
                // CheckVersion returns -1 to close the form, 1 to continue to the add-in check, or
                // 0 when it has already appended an update page. For the add-in check, -1 closes,
                // 1 shows login and 0 means an update page is already shown.
                switch (result)
                {
                    case -1:
                        DelegateLoad closeForm = delegate()
                        {
                            this.Close();
                        };
                        // Close must run on the UI thread, and this code runs on a pool thread.
                        Invoke(closeForm);
                        break;
                    case 1:
                        int officeResult = CheckVersionOffice();
                        if (officeResult == -1)
                        {
                            DelegateLoad closeOnOffice = delegate()
                            {
                                this.Close();
                            };
                            Invoke(closeOnOffice);
                        }
                        else if (officeResult == 1)
                        {
                            // StopLoading runs first so the loading overlay is gone before the
                            // login page is attached.
                            StopLoading();
                            AppendControl(new ucLogin(culture));
                            return;
                        }
                        break;
                }
                // Reached after a close, or when an update page was appended, so the loading
                // overlay never hides it.
                StopLoading();
            });
        }
        //0-true, -1-false, 1-not check
        sbyte CheckVersion()
        {
            // OS detection failures are swallowed and null is sent to the server instead.
            VersionOS os = null;
            try
            {
                os = VersionOS.Create();
            }
            catch
            {
            }
            var result = CommonApi.ListVersions(os);
            // A null result sends the diagnostic text to the server and returns 1, so startup
            // continues without a version check. A non-success state shows the server's error and
            // returns -1, which closes the form.
            if (result == null || result.State != ApiResultState.Success)
            {
                string msg = "file: fax.Ui.frmContainer.cs\nfunction: CommonApi.ListVersions(os);\ncause: result == " + ((result == null) ? "null\n" : result.State + "\n");
                if (os != null)
                    msg += "value: os.VersionMajor == " + os.VersionMajor + "\nvalue: os.VersionMinor == " + os.VersionMinor + "\nvalue: os.Build == " + os.Build + "\nvalue: os.ServicePack == " + os.ServicePack + "\nvalue: os.Bits == " + os.Bits + "\n";
                else
                    msg += "value: os == null";
                if (result != null)
                    msg += "xml: \"" + result.ResponseData.XmlResponse.InnerXml + "\"\n";
                msg += "line: 292\n";
                if (result == null)
                    AppUtility.SendErrorMessage(msg, "");
                if (result == null)
                    return 1;
                AppUtility.DisplayError(result.ErrorMessage);
                return -1;
            }
            ApiList list = result.GetList();
            // An empty version list returns -1 and closes the window.
            if (list == null || list.Count == 0)
                return -1;
            string version = "";
            string link = "";
            string release = "";
            // Application names are matched case-insensitively; if several WindowsClient entries
            // arrive, the last one's values win.
            foreach (ApiResponse entry in list)
            {
                if (entry.Get("Application", "").ToLower().Equals("WindowsClient".ToLower()))
                {
                    version = entry.Get("Version", "");
                    link = entry.Get("UpdateUrl", "");
                    release = entry.Get("ReleaseDate", "");
                }
                if (entry.Get("Application", "").ToLower().Equals("OfficeAddIn".ToLower()))
                {
                    // Kept for CheckVersionOffice, which runs afterwards on the same thread.
                    OfficeAddInVersion.Add("version", entry.Get("Version", ""));
                    OfficeAddInVersion.Add("link", entry.Get("UpdateUrl", ""));
                    OfficeAddInVersion.Add("release", entry.Get("ReleaseDate", ""));
                }
            }
            System.Version currentVersion = null;
            System.Version newVersion = null;
            // If no WindowsClient entry arrived, version stays "" and parsing it throws, which
            // returns -1.
            try
            {
                currentVersion = new System.Version(Application.ProductVersion);
                newVersion = new System.Version(version);
            }
            catch
            {
                return -1;
            }
            if (newVersion > currentVersion)
            {
                Dictionary<string, string> clientVersion = new Dictionary<string, string>();
                clientVersion.Add("version", version);
                clientVersion.Add("release", release);
                clientVersion.Add("link", link);
                AppendControl(new ucCheckVersion(clientVersion, enumCheckVersion.Client));
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns 1 when the server sent no add-in version or the add-in is not installed (empty
        /// version), -1 when either version fails to parse, and 0 after appending an update page
        /// when the server's version is newer.
        /// </summary>
        int CheckVersionOffice()
        {
            if (OfficeAddInVersion == null || (OfficeAddInVersion != null && !OfficeAddInVersion.ContainsKey("version")))
                return 1;
            System.Version currentVersion = null;
            System.Version newVersion = null;
            if (OfficeIntegrationsVersion == "")
                return 1;
            try
            {
                currentVersion = new System.Version(OfficeIntegrationsVersion);
                newVersion = new System.Version(OfficeAddInVersion["version"]);
            }
            catch
            {
                return -1;
            }
            if (newVersion > currentVersion)
            {
                AppendControl(new ucCheckVersion(OfficeAddInVersion, enumCheckVersion.Office));
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Settings are loaded on demand; if they cannot be loaded, nothing is stored. The new size
        /// is saved only once Launched has set windowSize.
        /// </summary>
        void frmContainer_Resize(object sender, EventArgs e)
        {
            if (UserConstStrings.Current == null && UserConstStrings.Load() == null)
                return;
            Dictionary<string, string> buf = new Dictionary<string, string>();
            buf.Add("width", this.Width.ToString());
            buf.Add("height", this.Height.ToString());
            if (windowSize)
                UserConstStrings.Current.Edit("windowSize", "", buf);
        }

        /// <summary>
        /// Same rule as Resize: the position is stored only after Launched has set windowLocation.
        /// </summary>
        void frmContainer_LocationChanged(object sender, EventArgs e)
        {
            if (UserConstStrings.Current == null && UserConstStrings.Load() == null)
                return;
            Dictionary<string, string> buf = new Dictionary<string, string>();
            buf.Add("X", this.Location.X.ToString());
            buf.Add("Y", this.Location.Y.ToString());
            if (windowLocation)
                UserConstStrings.Current.Edit("windowLocation", "", buf);
        }

        /// <summary>
        /// Called from the pool thread, so each assignment is wrapped in Invoke. Only the first
        /// stored windowSize record is used, and a missing width returns without applying height. A
        /// value that does not convert throws inside Invoke, and the empty catch swallows it.
        /// </summary>
        private void SetWindowSize()
        {
            if (!windowSize)
            {
                var param = UserConstStrings.Current["windowSize"].ToArray();
                if (param.Length == 0)
                {
                    return;
                }
                if (param[0].ContainsKey("width"))
                {
                    try
                    {
                        DelegateLoad setWidth = delegate()
                        {
                            this.Width = Convert.ToInt32(param[0]["width"]);
                        };
                        this.Invoke(setWidth);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    return;
                }
                if (param[0].ContainsKey("height"))
                {
                    try
                    {
                        DelegateLoad setHeight = delegate()
                        {
                            this.Height = Convert.ToInt32(param[0]["height"]);
                        };
                        this.Invoke(setHeight);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Both X and Y must be present in the first stored record; otherwise the window is not
        /// moved. The move itself is Invoked onto the UI thread.
        /// </summary>
        private void SetWindowLocation()
        {
            if (!windowLocation)
            {
                var param = UserConstStrings.Current["windowLocation"].ToArray();
                if (param.Length == 0)
                {
                    return;
                }
                int X;
                if (param[0].ContainsKey("X"))
                {
                    X = Convert.ToInt32(param[0]["X"]);
                }
                else
                    return;
                int Y;
                if (param[0].ContainsKey("Y"))
                {
                    Y = Convert.ToInt32(param[0]["Y"]);
                }
                else
                    return;
                try
                {
                    DelegateLoad setLocation = delegate()
                    {
                        this.Location = new Point(X, Y);
                    };
                    this.Invoke(setLocation);
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Returns false when user settings cannot be loaded. Location and size are restored before
        /// both flags are set, so the events raised by restoring are not saved back. The UI culture
        /// comes from the stored lastLang, or from the current culture if that is empty, and the
        /// result of loading the localized strings is returned.
        /// </summary>
        public bool Launched()
        {
            if (UserConstStrings.Load() == null)
                return false;
            SetWindowLocation();
            SetWindowSize();
            windowSize = true;
            windowLocation = true;
            string lastLang = UserConstStrings.Current.Get("lastLang", null);
            var constantManager = ConstantManager.GetInstance();
            System.Globalization.CultureInfo ci = null;
            if (!string.IsNullOrEmpty(lastLang))
            {
                ci = new System.Globalization.CultureInfo(lastLang);
            }
            else
            {
                ci = System.Globalization.CultureInfo.CurrentCulture;
            }
            ConstantManager.SetUICulture(ci);
            bool result = constantManager.GetStrings();
            // Chinese keeps the full name to tell variants apart: "zh-CN" stays "zh-CN", while
            // "de-DE" becomes "de".
            culture = ci.TwoLetterISOLanguageName == "zh" ? ci.Name : ci.TwoLetterISOLanguageName;
            return result;
        }

        /// <summary>
        /// Also wired as each page's OnLoadData handler. It hides the current page and starts the
        /// loading overlay on this form; any exception from Invoke is ignored.
        /// </summary>
        void StartLoading(TypeUcLoading type = TypeUcLoading.Default)
        {
            try
            {
                DelegateLoad showLoading = delegate()
                {
                    if (CurrentPage != null)
                        CurrentPage.Hide();
                    ucLoading.Start(this, type);
                };
                Invoke(showLoading);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reverse of StartLoading: it stops the overlay and shows the current page again, and is
        /// wired as each page's OnStopLoadData.
        /// </summary>
        void StopLoading()
        {
            try
            {

                Invoke(new DelegateLoad(() =>
                {
                    ucLoading.Stop();
                    if (CurrentPage != null)
                        CurrentPage.Show();
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pages end by disposing themselves, and their UcReturn value picks what comes next. Most
        /// cases simply replace the page; other values do nothing.
        /// </summary>
        void UcDisposed(object sender, EventArgs args)
        {
            var uc = sender as ucBaseControl;
            if (uc == null) return;
            switch (uc.UcReturn)
            {
                case UcResult.Login:
                    RemoveControl();
                    AppendControl(new ucLogin(culture));
                    break;
                case UcResult.MainMenu:
                    RemoveControl();
                    AppendControl(new ucMainMenu());
                    break;
                case UcResult.SignUp:
                    RemoveControl();
                    AppendControl(new ucSignUp());
                    break;
                // Update stops the mouse hook and removes the page, then reloads settings and the
                // profile on a pool thread before showing the main menu. Any failure leaves the
                // window without a page.
                case UcResult.Update:
                    StopMouseHook();
                    RemoveControl();
                    StartLoading();
                    System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        if (!Launched())
                        {
                            StopLoading();
                            return;
                        }
                        if (!ProfileDataUpdated())
                        {
                            StopLoading();
                            return;
                        }
                        StopLoading();
                        Invoke(new DelegateLoad(() =>
                        {
                            AppendControl(new ucMainMenu());
                        }));
                    });
                    break;
                case UcResult.CheckVersionOffice:
                    // Same outcome handling as at startup: -1 closes, 1 shows login, and 0 means
                    // AppendControl has already put up an add-in update page.
                    int result = CheckVersionOffice();
                    if (result == -1)
                    {
                        this.Close();
                        break;
                    }
                    else if (result == 1)
                    {
                        AppendControl(new ucLogin(culture));
                        break;
                    }
                    break;
                case UcResult.Close:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Reloads the user, culture and notification settings. On any exception the user is asked
        /// whether to retry; yes recurses, so each retry adds a stack frame, and no returns false.
        /// </summary>
        private bool ProfileDataUpdated()
        {
            try
            {
                DorroLorUser.ReloadUser();
                DorroLorUser.CurrentUser.LoadCultureInfo();
                DorroLorUser.CurrentUser.LoadNotificationSettings();
            }
            catch (Exception)
            {
                if (AppUtility.DisplayWarning(LanguageConstStrings.Current["TXT_ERROR_PROFILEUPDATE_INCORRECT_RESPONCE"]))
                {
                    return ProfileDataUpdated();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread. The previous page is only removed from Controls, not disposed, so
        /// its Disposed handler does not fire here. The new page's loading events and Disposed are
        /// hooked up so that disposing it drives the next navigation.
        /// </summary>
        void AppendControl(ucBaseControl uc)
        {
            try
            {
                DelegateLoad append = delegate()
                {
                    if (CurrentPage != null)
                    {
                        Controls.Remove(CurrentPage);
                        CurrentPage = null;
                    }
                    uc.Dock = DockStyle.Fill;
                    uc.OnLoadData += new DelegateLoading(StartLoading);
                    uc.OnStopLoadData += new DelegateLoad(StopLoading);
                    uc.Disposed += new EventHandler(UcDisposed);
                    CurrentPage = uc;
                    Controls.Add(uc);
                };
                Invoke(append);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Detaches the current page without disposing it; it does nothing if no page is shown.
        /// </summary>
        void RemoveControl()
        {
            try
            {
                DelegateLoad remove = delegate()
                {
                    if (CurrentPage == null)
                        return;
                    Controls.Remove(CurrentPage);
                    CurrentPage = null;
                };
                Invoke(remove);
            }
            catch
            {
            }
        }

        /// <summary>
        /// With no child controls, nothing is saved. Otherwise the user parameters are written,
        /// then each child control is disposed.
        /// </summary>
        void frmContainer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Controls.Count == 0) return;
            UserConstStrings.Current.SaveParams();
            foreach (Control c in Controls)
            {
                c.Dispose();
            }
        }
    }
}
