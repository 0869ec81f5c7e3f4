/*
 * Adds one send button to Office hosts (a ribbon button, a command bar button and an Outlook
 * explorer bar button) and passes its clicks to a host-specific helper object. During
 * AddinInitialize it sets captions, wires click handlers, reads the host's major version and
 * creates one helper from either the Office2003 or Office2007 family, chosen by host name. That
 * choice is stored in `_currentAddin`, `_app` and `VersionOffice`, which every later click reads.
 * A click first records the version and application under the current user's registry hive, then
 * hands off to the Outlook helper, prints to a named printer, or saves to PDF. Shutdown disposes
 * the helper and the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;

namespace OfficeIntegrations
{
    [
        Guid("4CB916F0-BD7E-4DAB-B7FA-9D53ED9B023F"),
        ProgId("OfficeIntegrations.AddinModule")
    ]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Printer name passed to `Print` for non-Outlook hosts on the 2003 path, and for MSProject
        /// on the 2007 path.
        /// </summary>
        private const string _printerName = "DorroLor";
        private AddinExpress.MSO.ADXRibbonTab _adxRibbonDorroLor;
        private AddinExpress.MSO.ADXRibbonGroup _adxRibbonGroupDorroLor;
        private AddinExpress.MSO.ADXRibbonButton _adxRibbonButtonSendFax;
        private AddinExpress.MSO.ADXCommandBar _adxCmdBarDorroLor;
        private AddinExpress.MSO.ADXCommandBarButton _adxCmdBarButtonSendFax;
        private AddinExpress.MSO.ADXOlExplorerCommandBar _adxOlExplorerCommandBar;
        private AddinExpress.MSO.ADXCommandBarButton _adxOlExplorerCmdBarButton;
        /// <summary>
        /// Stays null until a host name matches during initialization; while null, clicks do
        /// nothing.
        /// </summary>
        private AddinBase _currentAddin = null;
        private System.Windows.Forms.ImageList _cmdBarButtonImages;
        private System.Windows.Forms.ImageList _addinIcons;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays empty when no host name matched, and `WriteToRegistry` then writes nothing.
        /// </summary>
        private string _app = "";

        public static Version Version
        {
            get { return Assembly.GetAssembly(typeof(AddinModule)).GetName().Version; }
        }

        public AddinModule()
        {
            RegisterForAllUsers = true;
            Application.EnableVisualStyles();
            // Must run before AddinInitialize fires, because that handler sets captions and
            // handlers on the controls created here.
            InitializeComponent();

            AddinInitialize += AddinModule_AddinInitialize;
            AddinStartupComplete += AddinModule_AddinStartupComplete;
            AddinBeginShutdown += AddinModule_AddinBeginShutdown;
        }

        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Set only by `GetVersion` during initialization. Both initialization and click handling
        /// branch on it, so the helper's family and the cast used on click always agree.
        /// </summary>
        private enumVersionOffice VersionOffice;

        private void GetVersion()
        {
            // The major version, the start of HostVersion, decides: "11.0.5614" is 2003. A
            // version that matches none becomes undefined, which the callers treat like 2003.
            if (HostVersion.StartsWith("15")) VersionOffice = enumVersionOffice.v2013;
            else
            if (HostVersion.StartsWith("14")) VersionOffice = enumVersionOffice.v2010;
            else
            if (HostVersion.StartsWith("12")) VersionOffice = enumVersionOffice.v2007;
            else
            if (HostVersion.StartsWith("11")) VersionOffice = enumVersionOffice.v2003;
            else VersionOffice = enumVersionOffice.undefined;
        }

        /// <summary>
        /// The checks are separate `if`s, not `else if`, so a host name containing several keywords
        /// ends up with the last matching helper.
        /// </summary>
        private void SetApplication2003()
        {
            if (HostName.ToLower().IndexOf("word") > -1)
            {
                _currentAddin = new Office2003.AddinWord(HostApplication);
                _app = "Word";
            }
            if (HostName.ToLower().IndexOf("excel") > -1)
            {
                _currentAddin = new Office2003.AddinExcel(HostApplication);
                _app = "Excel";
            }
            if (HostName.ToLower().IndexOf("visio") > -1)
            {
                _currentAddin = new Office2003.AddinVisio(HostApplication);
                _app = "Visio";
            }
            if (HostName.ToLower().IndexOf("outlook") > -1)
            {
                _currentAddin = new Office2003.AddinOutlook(HostApplication);
                _app = "Outlook";

                // When the Outlook helper reports 2010, the explorer bar and its only control, the
                // send button, are hidden.
                if (Office2003.AddinOutlook.IsOutlook2010)
                {
                    _adxOlExplorerCommandBar.Visible = false;
                    _adxOlExplorerCommandBar.Controls[0].Visible = false;
                }
            }
            if (HostName.ToLower().IndexOf("powerpoint") > -1)
            {
                _currentAddin = new Office2003.AddinPowerPoint(HostApplication);
                _app = "PowerPoint";
            }
            if (HostName.ToLower().IndexOf("msproject") > -1)
            {
                _currentAddin = new Office2003.AddinMSProject(HostApplication);
                _app = "MSProject";
            }
        }

        private void SetApplication2007()
        {
            if (HostName.ToLower().IndexOf("word") > -1)
            {
                _currentAddin = new Office2007.AddinWord(HostApplication);
                _app = "Word";
            }
            if (HostName.ToLower().IndexOf("excel") > -1)
            {
                _currentAddin = new Office2007.AddinExcel(HostApplication);
                _app = "Excel";
            }
            if (HostName.ToLower().IndexOf("visio") > -1)
            {
                _currentAddin = new Office2007.AddinVisio(HostApplication);
                _app = "Visio";
            }
            if (HostName.ToLower().IndexOf("outlook") > -1)
            {
                _currentAddin = new Office2007.AddinOutlook(HostApplication);
                _app = "Outlook";

                if (Office2007.AddinOutlook.IsOutlook2010)
                {
                    _adxOlExplorerCommandBar.Visible = false;
                    _adxOlExplorerCommandBar.Controls[0].Visible = false;
                }
            }
            if (HostName.ToLower().IndexOf("powerpoint") > -1)
            {
                _currentAddin = new Office2007.AddinPowerPoint(HostApplication);
                _app = "PowerPoint";
            }
            // Unlike the 2003 branch, this tests "project" rather than "msproject", so any host
            // name containing "project" selects the MSProject helper.
            if (HostName.ToLower().IndexOf("project") > -1)
            {
                _currentAddin = new Office2007.AddinMSProject(HostApplication);
                _app = "MSProject";
            }
        }

        /// <summary>
        /// `control` is null for command bar clicks. Only the Outlook helper receives it; every
        /// other helper is cast to `IPrint` and prints to `_printerName`.
        /// </summary>
        private void ButtonClick2003(IRibbonControl control = null)
        {
            if (_currentAddin is Office2003.AddinOutlook) ((Office2003.AddinOutlook)_currentAddin).HandleButtonClicked(control);
            else
                ((Office2003.IPrint)_currentAddin).Print(_printerName);
        }

        /// <summary>
        /// Outlook handles the click itself, MSProject prints to `_printerName`, and every other
        /// helper saves the document to PDF through `IPrint`.
        /// </summary>
        private void ButtonClick2007(IRibbonControl control = null)
        {
            if (_currentAddin is Office2007.AddinOutlook) ((Office2007.AddinOutlook)_currentAddin).HandleButtonClicked(control);
            else
            if (_currentAddin is Office2007.AddinMSProject) (_currentAddin as Office2007.AddinMSProject).Print(_printerName);
            else
                ((Office2007.IPrint)_currentAddin).SaveDocToPdf();
        }

        /// <summary>
        /// Replaces the designer's "Send Fax" captions with a shared constant, and points both
        /// command bar buttons at one click handler.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            string caption = AddinUtils.ConstStrings.BTN_SEND;

            _adxRibbonButtonSendFax.Caption = caption;
            _adxRibbonButtonSendFax.OnClick += _adxRibbonButtonSendFax_OnClick;

            _adxCmdBarButtonSendFax.Caption = caption;
            _adxCmdBarButtonSendFax.Click += _adxCmdBarButtonSendFax_Click;

            _adxOlExplorerCmdBarButton.Caption = caption;
            _adxOlExplorerCmdBarButton.Click += _adxCmdBarButtonSendFax_Click;

            // Must run before the 2013 caption check and before the helper family is chosen,
            // because both read `VersionOffice`.
            GetVersion();

            // The 2013 ribbon gets upper-case tab and group captions, replacing the designer's
            // "DorroLor".
            if (VersionOffice == enumVersionOffice.v2013)
            {
                _adxRibbonDorroLor.Caption = "DORROLOR";
                _adxRibbonGroupDorroLor.Caption = "DORROLOR";
            }

            // A thread's Name can be set only once, and setting it again throws, so a name is
            // assigned only when none exists.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "UI Thread";

            // Undefined versions share the 2003 path; 2007, 2010 and 2013 all use the Office2007
            // helpers.
            if (VersionOffice == enumVersionOffice.undefined || VersionOffice == enumVersionOffice.v2003)
            {
                SetApplication2003();
            }
            else
            {
                SetApplication2007();
            }
        }

        /// <summary>
        /// Controls are disposed here only when a helper was created; otherwise they are left to
        /// the component container.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            if (_currentAddin != null)
            {
                _currentAddin.Dispose();
                if (_adxCmdBarButtonSendFax != null) _adxCmdBarButtonSendFax.Dispose();
                if (_adxCmdBarDorroLor != null) _adxCmdBarDorroLor.Dispose();
                if (_adxOlExplorerCmdBarButton != null) _adxOlExplorerCmdBarButton.Dispose();
                if (_adxOlExplorerCommandBar != null) _adxOlExplorerCommandBar.Dispose();
                if (_adxRibbonGroupDorroLor != null) _adxRibbonGroupDorroLor.Dispose();
                if (_adxRibbonDorroLor != null) _adxRibbonDorroLor.Dispose();
                if (_addinIcons != null) _addinIcons.Dispose();
            }
        }

        /// <summary>
        /// Command bar buttons have no ribbon control, so `ProcessButtonClick` receives null.
        /// </summary>
        private void _adxCmdBarButtonSendFax_Click(object sender)
        {
            ProcessButtonClick();
        }

        private void _adxRibbonButtonSendFax_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ProcessButtonClick(control);
        }

        /// <summary>
        /// Records the host in the registry first, then dispatches using the same version rule as
        /// initialization.
        /// </summary>
        private void ProcessButtonClick(IRibbonControl control = null)
        {
            if (_currentAddin == null) return;
            WriteToRegistry();
            if (VersionOffice == enumVersionOffice.undefined || VersionOffice == enumVersionOffice.v2003)
            {
                ButtonClick2003(control);
            }
            else
            {
                ButtonClick2007(control);
            }
        }

        /// <summary>
        /// Keeps two string values under a fixed current-user key, opening the key or creating it
        /// if missing. Example: v2010 with Outlook writes Version "2010" and App "Outlook";
        /// undefined contains no "v" and is written as "undefined".
        /// </summary>
        private void WriteToRegistry()
        {
            if (_app == "") return;

            RegistryKey rkFax = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations", RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (rkFax == null)
                try
                {
                    rkFax = Registry.CurrentUser.CreateSubKey(@"Software\EvleBex\Fax\OfficeIntegrations", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // A null from CreateSubKey is turned into an exception, so it takes the same
                    // silent return as a failed create.
                    if (rkFax == null) throw new Exception();
                }
                catch { return; }

            // The key is opened with ReadWriteSubTree permission, which SetValue needs.
            rkFax.SetValue("Version", VersionOffice.ToString().Replace("v", ""), RegistryValueKind.String);
            rkFax.SetValue("App", _app, RegistryValueKind.String);

            rkFax.Close();
        }

        /// <summary>
        /// Builds the ribbon tab, group and button, the two command bars with their buttons, and
        /// two image lists loaded from resources. The ribbon button uses image 2 of `_addinIcons`;
        /// both command bar buttons use image 1 of `_cmdBarButtonImages`.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this._adxRibbonDorroLor = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this._adxRibbonGroupDorroLor = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this._adxRibbonButtonSendFax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this._addinIcons = new System.Windows.Forms.ImageList(this.components);
            this._adxCmdBarDorroLor = new AddinExpress.MSO.ADXCommandBar(this.components);
            this._adxCmdBarButtonSendFax = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this._cmdBarButtonImages = new System.Windows.Forms.ImageList(this.components);
            this._adxOlExplorerCommandBar = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
            this._adxOlExplorerCmdBarButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            // 
            // _adxRibbonDorroLor
            // 
            this._adxRibbonDorroLor.Caption = "DorroLor";
            this._adxRibbonDorroLor.Controls.Add(this._adxRibbonGroupDorroLor);
            this._adxRibbonDorroLor.Id = "adxRibbonTab_29604c48d70444d7a654c02f3c668a3e";
            this._adxRibbonDorroLor.Ribbons = ((AddinExpress.MSO.ADXRibbons)(25792348209L));
            // 
            // _adxRibbonGroupDorroLor
            // 
            this._adxRibbonGroupDorroLor.Caption = "DorroLor";
            this._adxRibbonGroupDorroLor.Controls.Add(this._adxRibbonButtonSendFax);
            this._adxRibbonGroupDorroLor.Id = "adxRibbonGroup_9c98514f9bbb47b7a65d643af99dbf66";
            this._adxRibbonGroupDorroLor.ImageTransparentColor = System.Drawing.Color.Transparent;
            this._adxRibbonGroupDorroLor.Ribbons = ((AddinExpress.MSO.ADXRibbons)(25792348193L));
            // 
            // _adxRibbonButtonSendFax
            // 
            this._adxRibbonButtonSendFax.Caption = "Send Fax";
            this._adxRibbonButtonSendFax.Id = "adxRibbonButton_4f4e62570aca449399b0b23a4f339ae7";
            this._adxRibbonButtonSendFax.Image = 2;
            this._adxRibbonButtonSendFax.ImageList = this._addinIcons;
            this._adxRibbonButtonSendFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this._adxRibbonButtonSendFax.Ribbons = ((AddinExpress.MSO.ADXRibbons)(25792348193L));
            this._adxRibbonButtonSendFax.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonXControlSizeLarge;
            // 
            // _addinIcons
            // 
            this._addinIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_addinIcons.ImageStream")));
            this._addinIcons.TransparentColor = System.Drawing.Color.Transparent;
            this._addinIcons.Images.SetKeyName(0, "fax.ico");
            this._addinIcons.Images.SetKeyName(1, "dorrolor_ico.bmp");
            this._addinIcons.Images.SetKeyName(2, "fax_2.ico");
            // 
            // _adxCmdBarDorroLor
            // 
            this._adxCmdBarDorroLor.CommandBarName = "Standard";
            this._adxCmdBarDorroLor.CommandBarTag = "4c7f2947-9db7-4a7c-9758-97287c9c9fd2";
            this._adxCmdBarDorroLor.Controls.Add(this._adxCmdBarButtonSendFax);
            this._adxCmdBarDorroLor.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(299));
            this._adxCmdBarDorroLor.Temporary = true;
            this._adxCmdBarDorroLor.UpdateCounter = 77;
            // 
            // _adxCmdBarButtonSendFax
            // 
            this._adxCmdBarButtonSendFax.Caption = "Send Fax";
            this._adxCmdBarButtonSendFax.ControlTag = "dbce1343-8e39-4fe1-8d2c-30df2e6ae4fd";
            this._adxCmdBarButtonSendFax.Image = 1;
            this._adxCmdBarButtonSendFax.ImageList = this._cmdBarButtonImages;
            this._adxCmdBarButtonSendFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this._adxCmdBarButtonSendFax.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(0));
            this._adxCmdBarButtonSendFax.Style = ((AddinExpress.MSO.ADXMsoButtonStyle)(3));
            this._adxCmdBarButtonSendFax.Temporary = true;
            this._adxCmdBarButtonSendFax.UpdateCounter = 55;
            // 
            // _cmdBarButtonImages
            // 
            this._cmdBarButtonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_cmdBarButtonImages.ImageStream")));
            this._cmdBarButtonImages.TransparentColor = System.Drawing.Color.Transparent;
            this._cmdBarButtonImages.Images.SetKeyName(0, "dorrolor_logo_16x416px.bmp");
            this._cmdBarButtonImages.Images.SetKeyName(1, "fax_2.ico");
            // 
            // _adxOlExplorerCommandBar
            // 
            this._adxOlExplorerCommandBar.CommandBarName = "Standard";
            this._adxOlExplorerCommandBar.CommandBarTag = "ae6d84e4-b0f6-41f6-967a-e3ae27edbb99";
            this._adxOlExplorerCommandBar.Controls.Add(this._adxOlExplorerCmdBarButton);
            this._adxOlExplorerCommandBar.ItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(5));
            this._adxOlExplorerCommandBar.Temporary = true;
            this._adxOlExplorerCommandBar.UpdateCounter = 20;
            // 
            // _adxOlExplorerCmdBarButton
            // 
            this._adxOlExplorerCmdBarButton.Caption = "Send Fax";
            this._adxOlExplorerCmdBarButton.ControlTag = "4a0d0f88-8405-4c0f-97a3-6af73ad85550";
            this._adxOlExplorerCmdBarButton.Image = 1;
            this._adxOlExplorerCmdBarButton.ImageList = this._cmdBarButtonImages;
            this._adxOlExplorerCmdBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this._adxOlExplorerCmdBarButton.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(5));
            this._adxOlExplorerCmdBarButton.OlInspectorItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(640));
            this._adxOlExplorerCmdBarButton.Style = ((AddinExpress.MSO.ADXMsoButtonStyle)(3));
            this._adxOlExplorerCmdBarButton.Temporary = true;
            this._adxOlExplorerCmdBarButton.UpdateCounter = 9;
            this.AddinName = "OfficeIntegrations";
            this.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(879));

        }
        /// <summary>
        /// Creates the container on first request if InitializeComponent has not yet done so, so
        /// callers never get null.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
            {
                components = new Container();
            }
            return components;
        }

        #region Add-in Express Automatic Code

        // Required by Add-in Express - do not modify
        // the methods within this region

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            // Runs when the assembly is registered for COM and hands the registration to the base
            // class.
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            // Reverses `AddinRegister` when the assembly is unregistered for COM.
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Uses `as`, so it returns null when the base instance is not an `AddinModule`.
        /// </summary>
        public static new AddinModule CurrentInstance
        {
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        #endregion Add-in Express Automatic Code

    }
}
