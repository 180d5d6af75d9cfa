/*
 * Shows the layer manager control in a modal dialog with OK, Cancel, Apply, Settings and Help
 * buttons. RunForm builds the form, and Initialize wires the control's change and apply events to
 * the Apply button. The form is then shown modally and disposed when it closes. On load, the saved
 * size and location are read back and the location is pulled onto the current screens. OK saves
 * them before applying the control's changes, and a static field holds the open form until Dispose
 * clears it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal.Forms;
using Autodesk.AutoCAD.Internal;
using Runtime = Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.LayerManager
{
  [ConfigurationSectionName("LayerManager")]
  public class MainForm : System.Windows.Forms.Form, ILayerManagerControlHost
  {
    public LayerManagerControl LayerManagerControl
    {
      get { return layerManagerControl_; }
    }

    public static ResourceManager GetResourceManager()
    {
      return new ResourceManager(typeof(MainForm));
    }

    internal MainForm()
    {
      // The control is built first and the help provider last, because InitHelpProvider registers
      // both the buttons that InitializeComponent creates and the control's own help items.
      InitializeLayerMgrCtrl();
      InitializeComponent();
      InitHelpProvider();
    }

    private void InitializeLayerMgrCtrl()
    {
      layerManagerControl_ = new LayerManagerControl(this);
      ComponentResourceManager resources =
          new ComponentResourceManager(typeof(MainForm));
      resources.ApplyResources(layerManagerControl_, "ctrlLayMgr_");
      layerManagerControl_.Name = "ctrlLayMgr_";
      Controls.Add(layerManagerControl_);
    }

    // const strings for help items customized to MainForm:
    private const string HIDC_LAYERMANAGER_SETTINGS_BUTTON = "HIDC_LAYERMANAGER_SETTINGS_BUTTON";
    private const string HIDC_APPLY = "HIDC_APPLY";

    private void InitHelpProvider()
    {
      helpProvider_ = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
      helpProvider_.HelpFileName = HelpFile;
      helpProvider_.HelpTopic = "LayerPropertiesManager";
      layerManagerControl_.AddHelpsToProvider(helpProvider_);
      helpProvider_.Add(settings_, HIDC_LAYERMANAGER_SETTINGS_BUTTON);
      helpProvider_.Add(btnHelp_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDHELP);
      helpProvider_.Add(btnOK_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDOK);
      helpProvider_.Add(btnCancel_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDCANCEL);
      helpProvider_.Add(btnApply_, HIDC_APPLY);
      helpProvider_.HelpTopic = "LayerPropertiesManager";
    }

    #region Windows Forms Designer generated code

    protected override void Dispose(bool disposing)
    {
      currentForm_ = null;
      base.Dispose(disposing);
    }

    public static event System.EventHandler LoadForm;
    /// <summary>
    /// Saving writes location and size into the control's config subsection of the dialog section,
    /// and loading reads them back with the current values as defaults. In both cases the control
    /// then persists its own settings into the same subsection.
    /// </summary>
    public void Persistence(bool bSave)
    {
      using (IConfigurationSection modalRoot = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenDialogSection(this))
      {
        using (IConfigurationSection config = layerManagerControl_.GetConfigSection(modalRoot))
        {
          if (bSave)
          {
            config.WriteProperty("Location", Location);
            config.WriteProperty("Size", Size);
          }
          else
          {
            Point location = new Point();
            location = (Point)(config.ReadProperty("Location", Location));
            // Size is restored before the location is checked, because the on-screen check uses
            // the current Size.
            Size = (Size)(config.ReadProperty("Size", Size));
            // UpdateLocationForCurrentScreen also assigns Location, so the form moves here.
            location = UpdateLocationForCurrentScreen(location);
          }
          LayerManagerControl.Persistence(bSave, config);
        }
      }
    }

    /// <summary>
    /// Takes the bounding box of every screen's working area, with all bounds starting at zero so
    /// the origin always lies inside. For working areas (0,0,1920,1040) and (1920,0,1280,984) the
    /// result is (0,0,3200,1040). Any gaps between screens count as inside.
    /// </summary>
    private Rectangle GetVirtualScreen()
    {
      int left = 0;
      int right = 0;
      int top = 0;
      int bottom = 0;
      foreach (Screen screen in Screen.AllScreens)
      {
        Rectangle rect = screen.WorkingArea;
        if (left > rect.Left)
        {
          left = rect.Left;
        }
        if (top > rect.Top)
        {
          top = rect.Top;
        }
        if (bottom < rect.Bottom)
        {
          bottom = rect.Bottom;
        }
        if (right < rect.Right)
        {
          right = rect.Right;
        }
      }
      return new Rectangle(left, top, right - left, bottom - top);
    }

    private Point UpdateLocationForCurrentScreen(Point storedLocation)
    {
      Rectangle vsRect = GetVirtualScreen();
      Rectangle frmRect = new Rectangle(storedLocation, this.Size);
      // A form that sticks out of the bounding box is shifted on each axis separately. With a
      // 3200x1040 box, an 800x600 form and a stored location of (3000,100), 3000+800 exceeds 3200,
      // so x becomes 2400 while y stays 100.
      if (!vsRect.Contains(frmRect))
      {
        int x = storedLocation.X;
        int y = storedLocation.Y;
        if (storedLocation.X < vsRect.Location.X)
        {
          x = vsRect.Location.X;
        }
        else if (storedLocation.X + this.Size.Width > vsRect.Location.X + vsRect.Width)
        {
          // move it left until there is room
          x = vsRect.Location.X + vsRect.Width - this.Size.Width;
        }
        if (storedLocation.Y < vsRect.Location.Y)
        {
          y = vsRect.Location.Y;
        }
        else if (y + this.Size.Height > vsRect.Location.Y + vsRect.Height)
        {
          // move it up until there is room
          y = vsRect.Location.Y + vsRect.Height - this.Size.Height;
        }
        storedLocation.X = x;
        storedLocation.Y = y;
      }
      this.Location = storedLocation;
      return storedLocation;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // The list width is left alone while the form is minimized.
      if (FormWindowState.Minimized != WindowState)
      {
        layerManagerControl_.EnsureMinListWidth();
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      // Listeners run before the form is centered and before the base Load event fires.
      if (LoadForm != null)
      {
        LoadForm(this, new System.EventArgs());
      }

      CenterToParent();

      base.OnLoad(e);

      // calc min width
      Size minSize = this.MinimumSize;
      // The minimum width is the current width less the gap between the Settings button's right
      // edge and the OK button's left edge, plus 8. For example, a width of 900 with OK at 600 and
      // Settings ending at 200 gives 900-400+8 = 508.
      minSize.Width = this.Width -
        (btnOK_.Left - settings_.Right) + 8; // 8 is padding between button and border
      this.MinimumSize = minSize;

      // This runs last so the stored location overrides the centering above.
      Persistence(false);
    }

    internal static void RunForm(IntPtr owner, LayerFilter filter)
    {
      // The using block disposes the form once ShowModalDialog returns, which clears currentForm_.
      using (MainForm form = new MainForm())
      {
        form.Initialize();
        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(owner, form);
      }
    }

    private void Initialize()
    {
      currentForm_ = this;
      layerManagerControl_.Initialize(false);
      this.HelpButton = false;
      this.MinimizeBox = false;
      // Apply starts enabled only if the control already holds unapplied changes; the two handlers
      // below then toggle it.
      btnApply_.Enabled = layerManagerControl_.IsSettingsChanged;
      layerManagerControl_.LayerSettingsChanged +=
        new EventHandler<EventArgs>(LayerSettingsChanged);
      layerManagerControl_.LayerSettingsApplied +=
        new EventHandler<EventArgs>(LayerSettingsApplied);
    }

    void LayerSettingsChanged(object sender, EventArgs e)
    {
      btnApply_.Enabled = true;
    }

    void LayerSettingsApplied(object sender, EventArgs e)
    {
      btnApply_.Enabled = false;
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources =
        new ComponentResourceManager(typeof(MainForm));
      this.btnOK_ = new Button();
      this.btnCancel_ = new Button();
      this.btnApply_ = new Button();
      this.btnHelp_ = new Button();
      this.settings_ = new Button();
      this.SuspendLayout();
      resources.ApplyResources(btnOK_, "btnOK_");
      this.btnOK_.DialogResult = DialogResult.OK;
      this.btnOK_.Name = "btnOK_";
      btnOK_.Click += new EventHandler(btnOK__Click);
      resources.ApplyResources(this.btnCancel_, "btnCancel_");
      this.btnCancel_.CausesValidation = false;
      this.btnCancel_.DialogResult = DialogResult.Cancel;
      this.btnCancel_.Name = "btnCancel_";
      resources.ApplyResources(btnApply_, "btnApply_");
      this.btnApply_.Name = "btnApply_";
      this.btnApply_.Click += new EventHandler(this.btnApply__Click);
      resources.ApplyResources(btnHelp_, "btnHelp_");
      this.btnHelp_.Name = "btnHelp_";
      this.btnHelp_.Click += new EventHandler(this.btnHelp__Click);
      resources.ApplyResources(settings_, "settings_");
      settings_.Name = "settings_";
      settings_.Click += new EventHandler(this.settings__Click);
      this.AcceptButton = btnOK_;
      resources.ApplyResources(this, "$this");
      this.CancelButton = btnCancel_;
      this.Controls.Add(btnOK_);
      this.Controls.Add(btnCancel_);
      this.Controls.Add(btnApply_);
      this.Controls.Add(settings_);
      this.Controls.Add(btnHelp_);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MainForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.ResumeLayout(false);
    }

    #endregion

    private void btnApply__Click(object sender, EventArgs e)
    {
      layerManagerControl_.Apply();
    }

    private void btnOK__Click(object sender, EventArgs e)
    {
      // Location and size are saved only on OK, and the button's DialogResult then closes the
      // dialog. Cancel has no handler, so it saves nothing.
      Persistence(true);
      layerManagerControl_.Apply();
    }

    private void settings__Click(object sender, EventArgs e)
    {
      layerManagerControl_.Settings();
    }

    private void btnHelp__Click(object sender, EventArgs e)
    {
      helpProvider_.InvokeHelp();
    }

    public static string HelpFile
    {
      get { return helpFile_; }
      set { helpFile_ = value; }
    }

    bool ILayerManagerControlHost.Visible
    {
      get
      {
        // The host reports itself hidden while minimized, even though the form's Visible is still
        // true.
        return this.Visible && !(WindowState == FormWindowState.Minimized);
      }
      set { Visible = value; }
    }

    public LayerManagerControl.Flavor Flavor
    {
      get { return LayerManagerControl.Flavor.Modal; }
    }

    public string ConfigSectionName
    {
      get { return MODAL_PREFS; }
    }

    public bool KeepFocus
    {
      // This is always true, and assignments are ignored.
      get { return true; }
      set { }
    }

    private const string MODAL_PREFS = "ModalPrefs";

    private LayerManagerControl layerManagerControl_;
    private Button btnOK_;
    private Button btnCancel_;
    private Button btnApply_;
    private Button btnHelp_;
    private Button settings_;
    private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider_;
    private const string globalColumnSets_ = "GlobalColumnSets";
    private const string viewportColumnSets_ = "ViewportColumnSets";

    /// <summary>
    /// Set by Initialize and cleared by Dispose.
    /// </summary>
    private static MainForm currentForm_;
    private static string helpFile_;
  }
}
