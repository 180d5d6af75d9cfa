/*
 * Shows the layer manager control in a dockable palette set, which is created on first show and
 * then reused through the static host_ and layerManager_ fields. ShowModeless restores saved
 * settings when showing the palette and saves them when hiding it. The state-change handler keeps
 * LAYERMANAGERSTATE at 1 or 0 and wires or unwires the control's view events. Clean-screen mode
 * hides the palette and reopens it afterward if it was visible. At quit the host saves its
 * settings, but only if it was ever created.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LayerManager
{
  public class PaletteHost : PaletteSet, ILayerManagerControlHost
  {
    public static event System.EventHandler FirstRunESW;

    /// <summary>
    /// ProcessConfiguration runs on the dialog section before the control persists into its own
    /// subsection, and runtime exceptions from the profile are swallowed.
    /// </summary>
    public void Persistence(bool bSave)
    {
      try
      {
        using (IConfigurationSection modelessRoot = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.
          OpenDialogSection(this))
        {
          ProcessConfiguration(modelessRoot, bSave);
          using (IConfigurationSection config = layerManager_.GetConfigSection(modelessRoot))
          {
            layerManager_.Persistence(bSave, config);
          }
        }
      }
      catch (Runtime.Exception)
      {
        // Can't load the profile, but die gracefully.
      }
    }

    const int setMinWidth = 325;
    const int setMinHeight = 300;

    const int DefaultWidth = 650;
    const int DefaultHeight = 350;

    const int DefaultLocXOffset = 17;
    const int DefaultLocYOffset = 50;

    /// <summary>
    /// Returns false only when prefs is null. On load ResetDefaults defaults to true, so the first
    /// load undocks the palette and sizes it 650x350. It places the palette 17 right and 50 below
    /// the main window's location, so a window at (100,80) gives (117,130). It then stores false so
    /// that later loads keep the user's settings.
    /// </summary>
    private bool ProcessConfiguration(IConfigurationSection prefs, bool bSave)
    {
      if (prefs == null)
      {
        return false;
      }
      if (!bSave)
      {
        if ((bool)prefs.ReadProperty("ResetDefaults", true))
        {
          Dock = DockSides.None;
          Size = new Size(DefaultWidth, DefaultHeight);
          Point palLoc = Autodesk.AutoCAD.Windows.WindowExtension.GetLocation(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
          Location = new Point(palLoc.X + DefaultLocXOffset, palLoc.Y + DefaultLocYOffset);
          prefs.WriteProperty("ResetDefaults", false);
        }
      }

      return true;
    }

    public PaletteHost() :
      base("Layer", new Guid("F1517EC6-62B7-4600-A00C-127FA2170291"))
    {
      Name = LocalResources.GetString("PaletteTitle");
      Style = PaletteSetStyles.ShowPropertiesMenu |
        PaletteSetStyles.ShowAutoHideButton |
        PaletteSetStyles.ShowCloseButton |
        PaletteSetStyles.PauseAutoRollupForChildModalDialog;

      MinimumSize = new Size(setMinWidth, setMinHeight);
      // The control must exist before InitHelpProvider, which returns early when it is null.
      // Because layerManager_ is static, each new host replaces the shared control.
      layerManager_ = new LayerManagerControl(this);
      layerManager_.Initialize(true);

      Icon lightTheme = GlobalResources.GetObject("layers_16") as Icon;
      Icon darkTheme = GlobalResources.GetObject("layers_16_dark") as Icon;

      SetThemedIcon(lightTheme, ColorThemeEnum.Light);
      SetThemedIcon(darkTheme, ColorThemeEnum.Dark);
      this.StateChanged += new PaletteSetStateEventHandler(OnStateChange);

      Add("Layer Palette", layerManager_);
      InitHelpProvider();
      layerManager_.SyncTheme();
    }

    private void OnStateChange(object sender, PaletteSetStateEventArgs e)
    {

      // Theme changes resync the control and then notify any ThemeModifiedESW listeners.
      if (e.NewState == StateEventIndex.Show)
      {
        // Ensure the sysvar is always 1 regardless of whether layer manager was
        // open when shut down or not.
        SetReadOnlySysvar.SetLayerManagerState(1);
        if (layerManager_ != null)
        {
          layerManager_.Visible = true;
          layerManager_.LayerViewManager.WireBolEvents();
        }
      }
      else if (e.NewState == StateEventIndex.Hide)
      {
        // Ensure the sysvar is always 0 regardless of whether layer manager was
        // open when shut down or not.
        SetReadOnlySysvar.SetLayerManagerState(0);
        if (layerManager_ != null)
        {
          layerManager_.Visible = false;
          layerManager_.LayerViewManager.UnwireBolEvents();
        }
      }
      else if (e.NewState == StateEventIndex.ThemeChange)
      {
        layerManager_.SyncTheme();
        if (ThemeModifiedESW != null)
        {
          ThemeModifiedESW(this, e);
        }
      }  
    }

    internal static void RunESW(LayerFilter filter)
    {
      // The filter is looked up by name after the palette is shown, and a null filter leaves the
      // current one selected.
      ShowModeless(true);
      if (null != filter)
      {
        layerManager_.LayerViewManager.CurrentFilterProxy =
          layerManager_.LayerViewManager.FindFilter(filter.Name);
      }
    }

    internal static void LayerClose()
    {
        ShowModeless(false);
        SetReadOnlySysvar.SetLayerManagerState(0);
    }

    internal static void UpdateModelessDlg(bool bSelectCurrent)
    {
      // Refreshes only while the palette exists and is visible.
      if ((null != host_) && host_.Visible)
      {
        layerManager_.UpdateLayerManagerRequest(LayerManagerControl.RestoreType.kTransient,
          bSelectCurrent);
      }
    }

    private static void ShowModeless(bool bShow)
    {
      if (bShow)
      {
        // The first show builds the host and raises FirstRunESW. Later shows first check filters
        // against the active document and refresh the layer list.
        if (host_ == null)
        {
          host_ = new PaletteHost();
          if (FirstRunESW != null)
          {
            FirstRunESW(host_, new System.EventArgs());
          }
        }
        else
        {
          layerManager_.CheckExcessiveFilters(false,
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
          UpdateLayerManager();
        }
      }
      else if (null == host_)
      {
        // Hiding before any host exists does nothing.
        return;
      }
      host_.Visible = bShow;
      // Showing loads the saved settings (bSave is false) and hiding saves them.
      host_.Persistence(!bShow);
      if (!bShow)
      {
        layerManager_.ClearQuickFilter();
      }
      // Rolling up or down the palette doesn't fire the StateChanged event so these need to be set
      // manually
      else if (layerManager_.IsFullyVisible && host_.RolledUp)
      {
        host_.RolledUp = false;
      }
      // This is set after the roll-up check so that the check sees the state from before this
      // call.
      layerManager_.IsFullyVisible = bShow;
    }

    static void UpdateLayerManager()
    {
      layerManager_.UpdateLayerManager(LayerManagerControl.RestoreType.kNone, true);
      layerManager_.SelectDefaultLayer();
      layerManager_.GenerateLayerUsageData();
    }

    public LayerManagerControl LayerManagerControl
    {
      get { return layerManager_; }
    }

    public static event System.EventHandler ThemeModifiedESW;

    public static void QuitWillStart(bool bModelSpace)
    {
      if (host_ != null)
      {
        // Only a host created during the session saves its settings at quit.
        host_.Persistence(true);
        layerManager_.QuitWillStart();
      }
    }
    public LayerManagerControl.Flavor Flavor
    {
      get { return LayerManagerControl.Flavor.Modeless; }
    }

    public string ConfigSectionName
    {
      get { return MODELESS_PREFS; }
    }
    private void InitHelpProvider()
    {
      if (layerManager_ == null)
      {
        return;
      }

      helpProvider_ = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
      helpProvider_.HelpFileName = MainForm.HelpFile;
      helpProvider_.HelpTopic = "LayerPropertiesManager";
      layerManager_.AddHelpsToProvider(helpProvider_);
    }

    /// <summary>
    /// implemented by proxy to base class
    /// </summary>
    bool ILayerManagerControlHost.KeepFocus { get { return KeepFocus; } set { KeepFocus = value; } }

    private const string MODELESS_PREFS = "ModelessPrefs";

    private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider_;

    private static LayerManagerControl layerManager_;
    private static PaletteHost host_;
    /// <summary>
    /// Records whether the palette was visible when clean-screen mode turned on.
    /// </summary>
    private static bool bVisibleBeforeCleanScreenOn = false;
    static internal void SendCleanScreen()
    {
      if (null != host_)
      {
        // When CLEANSCREENSTATE becomes 1, a visible palette is closed and remembered. When it
        // turns back, a remembered palette is shown again and the flag is cleared.
        if (int.Parse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLEANSCREENSTATE").ToString()) == 1)
        {
          bVisibleBeforeCleanScreenOn = host_.Visible;
          if (host_.Visible)
          {
            LayerClose();
            bVisibleBeforeCleanScreenOn = true;
          }
        }
        else if (bVisibleBeforeCleanScreenOn)
        {
          bVisibleBeforeCleanScreenOn = false;
          if (!host_.Visible)
          {
            ShowModeless(true);
          }
        }
      }
    }
  }
}
