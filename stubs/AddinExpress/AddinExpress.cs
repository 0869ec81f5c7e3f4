// Stand-in for Add-in Express (AddinExpress.MSO), the library through which Office loads the
// add-ins; it can't be had here. Only the members the add-in uses: the module with its host
// (name, version, application object), its events, and the ribbon and command bar controls.
// The host program's part (HostName, HostVersion, HostApplication, RaiseAddinInitialize,
// RaiseAddinBeginShutdown, the controls' PerformClick) is done by whoever loads the module:
// the example or a test.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public enum ADXRibbons : long { }
    public enum ADXOfficeHostApp { }
    public enum ADXOlExplorerItemTypes { }
    public enum ADXOlInspectorItemTypes { }
    public enum ADXMsoButtonStyle { }
    public enum ADXRibbonXControlSize { RibbonXControlSizeRegular, RibbonXControlSizeLarge }

    /// <summary>The ribbon control a click comes from; its Context is the window it was clicked in.</summary>
    public interface IRibbonControl
    {
        object Context { get; }
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXClick_EventHandler(object sender);

    public class ADXAddinModule : Component
    {
        public static ADXAddinModule CurrentInstance { get; private set; }
        public bool RegisterForAllUsers { get; set; }
        public string AddinName { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public string HostName { get; set; }
        public string HostVersion { get; set; }
        public object HostApplication { get; set; }
        public event EventHandler AddinInitialize;
        public event EventHandler AddinStartupComplete;
        public event EventHandler AddinBeginShutdown;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public virtual IContainer GetContainer() { return null; }
        public virtual void UninstallControls() { }
        public static void ADXRegister(Type t) { }
        public static void ADXUnregister(Type t) { }

        /// <summary>The host has loaded the add-in.</summary>
        public void RaiseAddinInitialize()
        {
            if (AddinInitialize != null) AddinInitialize(this, EventArgs.Empty);
            if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty);
        }

        /// <summary>The host is closing.</summary>
        public void RaiseAddinBeginShutdown()
        {
            if (AddinBeginShutdown != null) AddinBeginShutdown(this, EventArgs.Empty);
        }
    }

    public class ADXControl : Component
    {
        public ADXControl(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class ADXRibbonControl : ADXControl
    {
        public ADXRibbonControl(IContainer container) : base(container) { }
        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public Color ImageTransparentColor { get; set; }
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonTab : ADXRibbonControl { public ADXRibbonTab(IContainer container) : base(container) { } }

    public class ADXRibbonGroup : ADXRibbonControl { public ADXRibbonGroup(IContainer container) : base(container) { } }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container) { }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>The user clicks the button in the window that control.Context names.</summary>
        public void PerformClick(IRibbonControl control)
        {
            if (OnClick != null) OnClick(this, control, false);
        }
    }

    public class ADXCommandBarControl : ADXControl
    {
        public ADXCommandBarControl(IContainer container) : base(container) { }
        public int UpdateCounter { get; set; }
        public bool Temporary { get; set; }
    }

    public class ADXCommandBar : ADXCommandBarControl
    {
        public ADXCommandBar(IContainer container) : base(container) { }
        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
    }

    public class ADXOlExplorerCommandBar : ADXCommandBar
    {
        public ADXOlExplorerCommandBar(IContainer container) : base(container) { }
        public ADXOlExplorerItemTypes ItemTypes { get; set; }
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }
        public string ControlTag { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXOlExplorerItemTypes OlExplorerItemTypes { get; set; }
        public ADXOlInspectorItemTypes OlInspectorItemTypes { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public event ADXClick_EventHandler Click;

        /// <summary>The user clicks the button.</summary>
        public void PerformClick()
        {
            if (Click != null) Click(this);
        }
    }
}
