/*
 * Builds part of the layer manager user control: help topic keys, settings names, the child
 * controls, toolbar buttons and context menu items, plus the constructor and setup helpers that
 * wire them together. The constructor reads the host's flavor once, runs the designer setup, loads
 * unthemed images only for modal instances, makes the expandable filter tree and its invert
 * checkbox the active pair, and then adds the quick-filter search box. The cached modal flag later
 * decides which Idle event the control subscribes to, so wiring and unwiring always pick the same
 * source. AddHelpsToProvider attaches help topics and tooltips to controls that the constructor
 * has already created.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Publishing;
using Autodesk.AutoCAD.Internal;

using AdWindows = Autodesk.Internal.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.LayerManager
{
  public sealed partial class LayerManagerControl : System.Windows.Forms.UserControl
  {
    //-------------------------------------------------------------
    // Help ID definitions
    //
    const string HIDC_LAYERMANAGER_INVERTFILTER_CHECKBOX       = "HIDC_LAYERMANAGER_INVERTFILTER_CHECKBOX";
    /// <summary>
    /// Each help constant's value is its own name; AddHelpsToProvider passes these strings to the
    /// help provider as topic keys, so renaming a value changes which topic a control opens.
    /// </summary>
    const string HIDC_LAYERMANAGER_FILTER_TREE                 = "HIDC_LAYERMANAGER_FILTER_TREE";
    const string HIDC_LAYERMANAGER_CURRENTLAYER_STATUSBAR      = "HIDC_LAYERMANAGER_CURRENTLAYER_STATUSBAR";
    const string HIDC_LAYERMANAGER_TOTAL_STATUSBAR             = "HIDC_LAYERMANAGER_TOTAL_STATUSBAR";
    const string HIDC_LAYERMANAGER_LAYERS_LISTVIEW             = "HIDC_LAYERMANAGER_LAYERS_LISTVIEW";
    const string HIDC_LAYERMANAGER_SETCURRENT_TBBTN            = "HIDC_LAYERMANAGER_SETCURRENT_TBBTN";
    const string HIDC_LAYERMANAGER_NEWLAYER_TBBTN              = "HIDC_LAYERMANAGER_NEWLAYER_TBBTN";
    const string HIDC_LAYERMANAGER_NEWLAYERFROZENINALLVP_TBBTN = "HIDC_LAYERMANAGER_NEWLAYERFROZENINALLVP_TBBTN";
    const string HIDC_LAYERMANAGER_DELETELAYER_TBBTN           = "HIDC_LAYERMANAGER_DELETELAYER_TBBTN";
    const string HIDC_LAYERMANAGER_LAYERSTATEMANAGER_TBBTN     = "HIDC_LAYERMANAGER_LAYERSTATEMANAGER_TBBTN";
    const string HIDC_LAYERMANAGER_NEWFILTER_TBBTN             = "HIDC_LAYERMANAGER_NEWFILTER_TBBTN";
    const string HIDC_LAYERMANAGER_NEWGROUP_TBBTN              = "HIDC_LAYERMANAGER_NEWGROUP_TBBTN";
    const string HIDC_LAYERMANAGER_SETTINGS_BUTTON             = "HIDC_LAYERMANAGER_SETTINGS_BUTTON";
    const string HIDC_LAYERMANAGER_REFRESH_BUTTON              = "HIDC_LAYERMANAGER_REFRESH_BUTTON";
    const string HIDC_LAYERMANAGER_QUICKFILTER_TEXTBOX         = "HIDC_LAYERMANAGER_QUICKFILTER_TEXTBOX";

    //-------------------------------------------------------------
    // Registry Helpers
    //
    const string globalColumnSets_   = "GlobalColumnSets";
    const string viewportColumnSets_ = "ViewportColumnSets";
    const string modalPrefs          = "ModalPrefs";
    const string modelessPrefs       = "ModelessPrefs";

    const int MinPanelFilterWidth = 20;
    const int MinListWidth        = 200;
    /// <summary>
    /// Value reported by SplitPosition while the filter tree is collapsed; the SplitPosition setter
    /// writes only this field and never moves the splitter.
    /// </summary>
    int defaultSplitPosition_;

    RestoreType eRestore_ = RestoreType.kTransient;

    // Contribue à déterminer l'état du contrôle.
    TemporaryAppState eTempState_;

    /// <summary>
    /// Starts true, so SplitPosition reports the live splitter position until this is cleared.
    /// </summary>
    bool bExpandFilterTree_       = true;
    int layerMgrCtrlId_;
    List<string> newLayerNames_ = new List<string>();
    internal bool bCommaNewLayer = false;

    /// <summary>
    /// Host that supplies the flavor; the constructor reads its Flavor once, so later changes on
    /// the host do not reach bFlavor_ or bModal_.
    /// </summary>
    ILayerManagerControlHost parent_;
    LayerViewManager mgr_;
    /// <summary>
    /// Flag value tested bitwise by IsFlavor, so several flavors can be combined in it.
    /// </summary>
    Flavor bFlavor_;
    /// <summary>
    /// Cached from Flavor.Modal in the constructor; it selects image loading, layer usage
    /// generation and which Idle event Application_Idle is attached to.
    /// </summary>
    bool bModal_;
    PlotReactorManager prm_;
    CommandCatcher catcher_;
    bool enabled_;
    HybridDictionary DocHasBeenCheckedForExcess_;
    Document EdReactorActiveDoc_;
    Publisher mPublisher_;
    Restoration restorer_;
    string overallStatusTextFormat_;

    System.Windows.Forms.Panel panSplitArea_;
    System.Windows.Forms.StatusStrip statusBar_;
    System.Windows.Forms.Splitter splitter_;
    ToolBar tbTree_;
    ToolBar tbList_;
    ToolBar tbSettings_;
    LayerGrid gridLayers_;
    ContextMenu cmLayerView_;
    ContextMenu cmTreeView_;
    System.Windows.Forms.StatusStrip statusBarOverall_;
    ToolBarButton tbbtnNewFilter_;
    ToolBarButton tbbtnNewGroup_;
    ToolBarButton separator1_;
    ToolBarButton tbbtnNewLayer_;
    ToolBarButton tbbtnNewLayerFrozenInAllVP_;
    ToolBarButton tbbtnDeleteLayer_;
    ToolBarButton tbbtnCurrentLayer_;
    ToolBarButton tbbtnLayerStates_;
    ToolBarButton tbbtnSettings_;
    ToolBarButton tbbtnRefresh_;
    System.ComponentModel.IContainer components;
    System.Windows.Forms.ToolStripStatusLabel statusBarPanelOverall_;
    System.Windows.Forms.ToolStripStatusLabel statusBarPanelCurrent_;
    System.Windows.Forms.ImageList imageList1_;
    System.Windows.Forms.ImageList imageList2_;
    System.Windows.Forms.ImageList imageList3_;
    SearchBox editQuickFilter_;
    System.Windows.Forms.Panel panelFilter_;
    System.Windows.Forms.Button btnFilterHeader_;
    System.Windows.Forms.ToolBar tbFilterHeader_;
    System.Windows.Forms.ToolBar tbFilterFooter_;
    System.Windows.Forms.ToolBarButton tbbtnHeaderExpand_;
    System.Windows.Forms.ToolBarButton tbbtnHeaderCollapse_;
    System.Windows.Forms.ToolBarButton tbbtnFooterExpand_;
    System.Windows.Forms.ToolBarButton tbbtnFooterCollapse_;

    /// <summary>
    /// The host and dropdown are created only by InitializeDropdownFilter, not by the constructor,
    /// so they stay null until that method runs.
    /// </summary>
    ElementHost filterControlHost_;
    DropdownFilter dropdownFilter_;
    /// <summary>
    /// Tree and invert checkbox currently in use; the constructor points them at the expandable
    /// pair, and AddHelpsToProvider registers help on whatever they reference when it is called.
    /// </summary>
    FilterTree activeFiltersTree_;
    FilterTree expandableFiltersTree_;
    System.Windows.Forms.CheckBox activeInvertCheckbox_;
    System.Windows.Forms.CheckBox checkBoxInvert_;
    /// <summary>
    /// Set only as the last step of InitializeDropdownFilter, after the dropdown is hosted and
    /// themed.
    /// </summary>
    bool bIsDropdownInitialized_;
    bool isUpdating_;
    bool bTileMode_;
    bool toolBarClick_;
    internal bool isConfiguringFromRegistry_;
    bool bLayerAddedInGroup_;

    /// <summary>
    /// Identifier taken from a counter that the constructor post-increments, so it is fixed for the
    /// life of the instance.
    /// </summary>
    public int LayerMgrCtrlId
    {
      get
      {
        return layerMgrCtrlId_;
      }
    }

    //-------------------------------------------------------------
    //
    // vars & methodes liées à la barre d'outils
    //
    internal MenuItem ID_LISTHEADERCTX_NEWVPFREEZE;
    internal MenuItem ID_LISTHEADERCTX_CURRENTVPFREEZE;
    internal MenuItem ID_LISTHEADERCTX_VPCOLOR;
    internal MenuItem ID_LISTHEADERCTX_VPLINETYPE;
    internal MenuItem ID_LISTHEADERCTX_VPLINEWEIGHT;
    internal MenuItem ID_LISTHEADERCTX_VPTRANSPARENCY;
    internal MenuItem ID_LISTHEADERCTX_VPPLOTSTYLE;

    internal MenuItem ID_MENUITEM_LISTCTX_COLOR;
    internal MenuItem ID_MENUITEM_LISTCTX_LINETYPE;
    internal MenuItem ID_MENUITEM_LISTCTX_LINEWEIGHT;
    internal MenuItem ID_MENUITEM_LISTCTX_TRANSPARENCY;
    internal MenuItem ID_MENUITEM_LISTCTX_PLOTSTYLE;

    internal MenuItem ID_MENUITEM_LISTCTX_NEWLAYER;
    internal MenuItem ID_MENUITEM_LISTCTX_RENAMELAYER;
    internal MenuItem ID_MENUITEM_LISTCTX_DELETELAYER;
    internal MenuItem ID_MENUITEM_LISTCTX_RECONCILELAYER;

    internal MenuItem ID_MENUITEM_TREECTX_DELETE;

    public LayerSettingDialog dlgSettings_;

    internal MenuItem menuItem1;
    internal MenuItem menuItem18;
    internal MenuItem menuItem19;
    internal MenuItem menuItem20;
    internal MenuItem menuItem21;
    internal MenuItem menuItem22;
    internal MenuItem menuItem23;
    MenuItem menuItem10;

    //---------------------------------------- paramètres d'affichage du menu contextuel
    // affiché dans l'arborescence
    //
    //
    MenuItem ID_MENUITEM_TREECTX_VISIBILITY;
    MenuItem ID_MENUITEM_TREECTX_VISIBILITY_ON;
    MenuItem ID_MENUITEM_TREECTX_VISIBILITY_OFF;
    MenuItem ID_MENUITEM_TREECTX_VISIBILITY_THAWED;
    MenuItem ID_MENUITEM_TREECTX_VISIBILITY_FROZEN;
    MenuItem ID_MENUITEM_TREECTX_LOCK;
    MenuItem ID_MENUITEM_TREECTX_LOCK_LOCK;
    MenuItem ID_MENUITEM_TREECTX_LOCK_UNLOCK;
    MenuItem ID_MENUITEM_TREECTX_VIEWPORT;
    MenuItem ID_MENUITEM_TREECTX_VIEWPORT_FREEZE;
    MenuItem ID_MENUITEM_TREECTX_VIEWPORT_THAW;
    MenuItem ID_MENUITEM_TREECTX_ISOLATEGROUP;
    MenuItem ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS;
    MenuItem ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY;
    MenuItem menuItem13;
    MenuItem ID_MENUITEM_TREECTX_NEWFILTER;
    MenuItem ID_MENUITEM_TREECTX_NEWGROUP;
    MenuItem ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP;
    MenuItem menuItem11;
    MenuItem ID_MENUITEM_TREECTX_RENAME;
    MenuItem menuItem12;
    MenuItem ID_MENUITEM_TREECTX_PROPERTIES;
    MenuItem ID_MENUITEM_TREECTX_SELECTLAYERS;
    MenuItem ID_MENUITEM_TREECTX_SELECTLAYERS_ADD;
    MenuItem ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE;

    // affiché sur l'en-tête de la grille
    internal ContextMenu cmGridHeader_;

    MenuItem ID_LISTHEADERCTX_STATUS;
    MenuItem ID_LISTHEADERCTX_NAME;
    MenuItem ID_LISTHEADERCTX_ON;
    MenuItem ID_LISTHEADERCTX_FREEZE;
    MenuItem ID_LISTHEADERCTX_LOCK;
    MenuItem ID_LISTHEADERCTX_COLOR;
    MenuItem ID_LISTHEADERCTX_LINETYPE;
    MenuItem ID_LISTHEADERCTX_LINEWEIGHT;
    MenuItem ID_LISTHEADERCTX_TRANSPARENCY;
    MenuItem ID_LISTHEADERCTX_PLOTSTYLE;
    MenuItem ID_LISTHEADERCTX_PLOT;
    MenuItem ID_LISTHEADERCTX_DESCRIPTION;
    MenuItem ID_LISTHEADERCTX_RESETCOLUMNSETTINGS;
    MenuItem ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS;
    MenuItem ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS;
    MenuItem ID_LISTHEADERCTX_MAXIMIZECOLUMN;
    MenuItem ID_LISTHEADERCTX_OPTIMIZECOLUMN;
    MenuItem ID_LISTHEADERCTX_FREEZECOLUMN;
    MenuItem ID_LISTHEADERCTX_CUSTOMIZE;

    // Affiché si l'utilisateur fait un clic droit sur la liste de calques. Ces options de menu sont similaires 
    // à celles de la barre d'outils :
    MenuItem ID_MENUITEM_LISTCTX_SHOWFILTERTREE;
    MenuItem ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST;
    MenuItem menuItem2;
    MenuItem ID_MENUITEM_LISTCTX_MAKECURRENT;
    MenuItem ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION;
    MenuItem ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP;
    MenuItem ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS;
    MenuItem ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP;
    MenuItem ID_MENUITEM_LISTCTX_VPFREEZELAYER;
    MenuItem ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT;
    MenuItem ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP;
    MenuItem ID_MENUITEM_LISTCTX_THAWLAYERINALLVP;
    MenuItem ID_MENUITEM_LISTCTX_ISOLATELAYERS;
    MenuItem ID_MENUITEM_LISTCTX_MERGELAYERS;
    MenuItem menuItem24;
    MenuItem ID_MENUITEM_LISTCTX_SELECTALL;
    MenuItem ID_MENUITEM_LISTCTX_CLEARALL;
    MenuItem ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT;
    MenuItem ID_MENUITEM_LISTCTX_INVERTSELECTION;
    MenuItem menuItem3;
    MenuItem ID_MENUITEM_LISTCTX_INVERTLAYERFILTER;
    MenuItem ID_MENUITEM_LISTCTX_LAYERFILTERS;
    MenuItem menuItem8;
    MenuItem ID_MENUITEM_LISTCTX_SAVELAYERSTATES;
    MenuItem ID_MENUITEM_LISTCTX_RESTORELAYERSTATE;

    /// <summary>
    /// Clears and refills all three image lists, so it can be called again, for example with a
    /// different theme flag; the order of the Add calls defines the indices that the buttons use
    /// below.
    /// </summary>
    private void LoadAllImages(bool bThemed)
    {

      imageList1_.Images.Clear();
      imageList2_.Images.Clear();
      imageList3_.Images.Clear();

      // imageList2_ order: 0 property filter, 1 group filter, 2 layer states, 3 new layer, 4
      // frozen layer, 5 delete, 6 make current, 7 refresh, 8 settings; indices 7 and 8 are not
      // assigned to any button in this method.
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("new_property_filter", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("new_group_filter", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("layer_states_manager", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("new_layer", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("frozen_layer", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("delete_layer", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("make_current", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("layer_refresh", bThemed));
      imageList2_.Images.Add((Bitmap)GlobalResources.GetObject("layer_settings", bThemed));

      imageList3_.Images.Add((Bitmap)GlobalResources.GetObject("layer_expand", bThemed));
      imageList3_.Images.Add((Bitmap)GlobalResources.GetObject("layer_collapse", bThemed));

      // AddStrip cuts the bitmap into images as wide as the list's ImageSize; a strip whose width
      // is not a multiple of that size, or whose height differs, raises an exception.
      imageList1_.Images.AddStrip((Bitmap)GlobalResources.GetObject("ListView_Images", bThemed));

      // The toolbar lists and button indices are set only on the first call, while the header
      // toolbar has no list yet; later calls just swap bitmaps, so the Add order above must stay
      // the same or buttons show the wrong icons.
      if (tbFilterHeader_.ImageList != null) { return; }

      tbTree_.ImageList = imageList2_;
      tbList_.ImageList = imageList2_;
      tbFilterHeader_.ImageList = imageList3_;
      tbFilterFooter_.ImageList = imageList3_;

      // Spécifiez les images à utiliser pour chaque bouton.
      tbbtnNewFilter_.ImageIndex = 0;
      tbbtnNewGroup_.ImageIndex = 1;
      tbbtnLayerStates_.ImageIndex = 2;
      tbbtnNewLayer_.ImageIndex = 3;
      tbbtnNewLayerFrozenInAllVP_.ImageIndex = 4;
      tbbtnDeleteLayer_.ImageIndex = 5;
      tbbtnCurrentLayer_.ImageIndex = 6;

      // In imageList3_, index 0 is the expand bitmap and 1 the collapse bitmap, for both header
      // and footer toolbars.
      tbbtnHeaderExpand_.ImageIndex = 0;
      tbbtnHeaderCollapse_.ImageIndex = 1;
      tbbtnFooterExpand_.ImageIndex = 0;
      tbbtnFooterCollapse_.ImageIndex = 1;
      btnFilterHeader_.ImageIndex = 0;
    }

    /// <summary>
    /// True only when every bit of flavor is set in bFlavor_; with bFlavor_ = Modal alone,
    /// IsFlavor(Modal) is true but IsFlavor(Modal | Modeless) is false.
    /// </summary>
    private bool IsFlavor(Flavor flavor)
    {
      return (bFlavor_ & flavor) == flavor;
    }

    //-------------------------------------------------------------
    //
    // Vars & méthode liées à la boîte de dialogue des préférences
    private bool bIsSettingsChanged_;
    /// <summary>
    /// The setter raises LayerSettingsChanged only when the new value is true, and does so on every
    /// such assignment, even if the value was already true; assigning false raises nothing.
    /// </summary>
    public bool IsSettingsChanged
    {
      get
      {
        return bIsSettingsChanged_;
      }
      set
      {
        bIsSettingsChanged_ = value;
        if (bIsSettingsChanged_)
          if (LayerSettingsChanged != null)
            LayerSettingsChanged(this, new EventArgs());
      }
    }

    public event EventHandler<EventArgs> LayerSettingsChanged;

    /// <summary>
    /// Requires both the enabled_ flag, which the constructor sets to true, and IsFullyVisible.
    /// </summary>
    public bool CanUpdate
    {
      get
      {
        return enabled_ && IsFullyVisible;
      }
    }

    public event EventHandler<EventArgs> ShowLayerUsageChanged;

    /// <summary>
    /// Re-raises the manager's event, passing its original sender through instead of this control.
    /// </summary>
    private void LayerViewManager_ShowLayerUsageChanged(object sender, EventArgs e)
    {
      if (ShowLayerUsageChanged != null)
        ShowLayerUsageChanged(sender, e);
    }

    private bool bPersistenceDirty_;
    public bool PersistenceDirty
    {
      get
      {
        return bPersistenceDirty_;
      }
      set
      {
        bPersistenceDirty_ = value;
      }
    }

    /// <summary>
    /// Pass-through to the grid's current row; no range check happens here.
    /// </summary>
    internal int SelectedRowIndex
    {
      get
      {
        return gridLayers_.CurrentRowIndex;
      }
      set
      {
        gridLayers_.CurrentRowIndex = value;
      }
    }

    /// <summary>
    /// Asymmetric: while the tree is expanded the getter returns the live splitter position, but
    /// the setter only stores the default, so setting 150 and reading back can return the
    /// splitter's current value, say 220.
    /// </summary>
    public int SplitPosition
    {
      get
      {
        if (!bExpandFilterTree_)
          return defaultSplitPosition_;
        return splitter_.SplitPosition;
      }
      set
      {
        defaultSplitPosition_ = value;
      }
    }

    /// <summary>
    /// Creates a new ResourceManager on each call; callers that need it often should keep the
    /// returned instance.
    /// </summary>
    public static System.Resources.ResourceManager GetResourceManager()
    {
      return new System.Resources.ResourceManager(typeof(LayerManagerControl));
    }

    //-------------------------------------------------------------------
    // Initialisation
    //
    public LayerManagerControl(ILayerManagerControlHost parent)
    {
      // Avant l'initialisation du composant ...
      parent_ = parent;
      // The id is taken before InitializeComponent, so it is already set while designer code runs.
      layerMgrCtrlId_ = nextLayerMgrCtrlId_++;

      bFlavor_ = parent_.Flavor;
      bModal_ = IsFlavor(Flavor.Modal);

      eTempState_ = TemporaryAppState.kNormal;
      catcher_ = null;

      isUpdating_ = false;

      // Construison les chaînes
      overallStatusTextFormat_ = LocalResources.GetString("OverallStatusText");

      // Must run before LoadAllImages and the active-tree assignments below, because they read
      // fields that the designer code creates.
      InitializeComponent();
      // Only modal instances load images here, using the unthemed set (false).
      if (bModal_) { LoadAllImages(false); }

      activeFiltersTree_ = expandableFiltersTree_;
      activeInvertCheckbox_ = checkBoxInvert_;

      // Runs after InitializeComponent so the search box is added to an already populated Controls
      // collection.
      InitializeQuickFilter();

      restorer_ = new Restoration();  // restaurer pendant la mise à jour de LayerFilters
      isConfiguringFromRegistry_ = false;

      enabled_ = true;

      // Layer usage data is generated at construction only for modal instances.
      if (bModal_)
        GenerateLayerUsageData();

      // The border and separator lines are drawn by BorderPaint on every repaint of the filter
      // panel.
      panelFilter_.Paint += BorderPaint;
    }

    /// <summary>
    /// Draws a one-pixel border with the theme's tab border color, or with the column header
    /// background color under a dark theme. When the filter tree is visible, it also draws a line
    /// under the header button and one above the invert checkbox. The lower line sits as far above
    /// the checkbox as the checkbox sits above the panel's bottom: with a panel Bottom of 300 and a
    /// checkbox spanning 270 to 290, lineBottom = 270 - (300 - 290) = 260.
    /// </summary>
    private void BorderPaint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      var c = (System.Windows.Forms.Control)sender;
      var panelBounds = c.ClientRectangle;

      var theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
      var clr = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTabBorderColor);
      if (theme.IsDark)
      {
        clr = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteColumnHeaderBackgroundColor);
      }

      System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, panelBounds, clr, System.Windows.Forms.ButtonBorderStyle.Solid);

      if (IsFilterTreeVisible)
      {
        var lineTop = btnFilterHeader_.Height + btnFilterHeader_.Top;
        var lineBottom = checkBoxInvert_.Top - (panelFilter_.Bottom - checkBoxInvert_.Bottom);
        // The using block disposes the pen after both lines are drawn, on each paint.
        using (Pen p = new Pen(clr, 1))
        {
          e.Graphics.DrawLine(p, panelBounds.Left, panelBounds.Top + lineTop, panelBounds.Right, panelBounds.Top + lineTop);
          e.Graphics.DrawLine(p, panelBounds.Left, lineBottom, panelBounds.Right, lineBottom);
        }
      }
    }

    /// <summary>
    /// Creates the search box at run time and adds it to this control, applying the resources
    /// stored under "editQuickFilter_" before the properties set below.
    /// </summary>
    private void InitializeQuickFilter()
    {
      // Interface utilisateur
      editQuickFilter_ = new SearchBox();
      this.Controls.Add(editQuickFilter_);
      // some settings must be defaulted at runtime or under modeless they will revert to the original visualstudio settings.
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerManagerControl));
      resources.ApplyResources(editQuickFilter_, "editQuickFilter_");

      // Gray text together with the "*" default gives the box its prompt look until the user
      // types.
      editQuickFilter_.ForeColor = System.Drawing.SystemColors.GrayText;

      editQuickFilter_.Name = "editQuickFilter_";
      // The handler is attached before Notification and DefaultText are assigned.
      editQuickFilter_.TextChanged += editQuickFilter__TextChanged;
      editQuickFilter_.Notification = LocalResources.GetString("QuickFilterPrompt");
      editQuickFilter_.DefaultText = "*";
      editQuickFilter_.BorderStyle = System.Windows.Forms.BorderStyle.None;
    }

    /// <summary>
    /// Builds the hosted dropdown filter that offers an alternative to the expandable tree. Its
    /// tree reuses cmTreeView_ as its context menu and is wired to the same double-click and invert
    /// handlers named in this control. For modeless instances the host is placed at the overall
    /// status bar's Y position.
    /// </summary>
    private void InitializeDropdownFilter()
    {
      filterControlHost_ = new ElementHost();
      this.Controls.Add(filterControlHost_);
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerManagerControl));
      resources.ApplyResources(filterControlHost_, "filterControlHost_");
      filterControlHost_.Name = "filterControlHost_";
      if (IsFlavor(Flavor.Modeless))
        filterControlHost_.Location = new Point(0, statusBarOverall_.Location.Y);

      dropdownFilter_ = new DropdownFilter(filterControlHost_);
      dropdownFilter_.FiltersTree.ContextMenu = cmTreeView_;
      dropdownFilter_.FiltersTree.DoubleClick += FilterTree_DoubleClick;
      dropdownFilter_.InvertCheckBox.CheckedChanged += CheckBoxInvert_CheckedChanged;

      var toolTip = new AdWindows.ToolTip();
      dropdownFilter_.ToolTip = toolTip;
      toolTip.Content = LocalResources.GetString("dropdownFilter_.ToolTip");

      // The child is assigned before UpdateCurrentTheme so the theme is applied to the hosted
      // element.
      filterControlHost_.Child = dropdownFilter_;
      dropdownFilter_.UpdateCurrentTheme();
      bIsDropdownInitialized_ = true;
    }

    /// <summary>
    /// Modal instances listen to the Windows Forms Idle event, others to the AutoCAD application
    /// Idle; calling this twice subscribes the handler twice.
    /// </summary>
    private void WireApplicationIdleEvents()
    {
      if (bModal_)
        System.Windows.Forms.Application.Idle += new EventHandler(Application_Idle);
      else
        AcApp.Idle += new EventHandler(Application_Idle);
    }

    /// <summary>
    /// Removing a fresh delegate works because delegates compare by target and method; bModal_
    /// never changes after construction, so this detaches from the same event that
    /// WireApplicationIdleEvents used.
    /// </summary>
    private void UnwireApplicationIdleEvents()
    {
      if (bModal_)
        System.Windows.Forms.Application.Idle -= new EventHandler(Application_Idle);
      else
        AcApp.Idle -= new EventHandler(Application_Idle);
    }

    /// <summary>
    /// A null provider makes this a no-op. Help is registered on the controls referenced at call
    /// time, so if activeFiltersTree_ or activeInvertCheckbox_ is later pointed elsewhere, the new
    /// controls get no topic unless this runs again.
    /// </summary>
    public void AddHelpsToProvider(Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider)
    {
      if (null != helpProvider)
      {

        helpProvider.Add(tbbtnNewLayer_, HIDC_LAYERMANAGER_NEWLAYER_TBBTN);
        helpProvider.Add(tbbtnNewLayerFrozenInAllVP_, HIDC_LAYERMANAGER_NEWLAYERFROZENINALLVP_TBBTN);
        helpProvider.Add(tbbtnDeleteLayer_, HIDC_LAYERMANAGER_DELETELAYER_TBBTN);
        helpProvider.Add(tbbtnLayerStates_, HIDC_LAYERMANAGER_LAYERSTATEMANAGER_TBBTN);
        helpProvider.Add(tbbtnCurrentLayer_, HIDC_LAYERMANAGER_SETCURRENT_TBBTN);
        helpProvider.Add(tbbtnNewFilter_, HIDC_LAYERMANAGER_NEWFILTER_TBBTN);
        helpProvider.Add(tbbtnNewGroup_, HIDC_LAYERMANAGER_NEWGROUP_TBBTN);
        helpProvider.Add(activeInvertCheckbox_, HIDC_LAYERMANAGER_INVERTFILTER_CHECKBOX);
        helpProvider.Add(activeFiltersTree_, HIDC_LAYERMANAGER_FILTER_TREE);
        helpProvider.Add(gridLayers_, HIDC_LAYERMANAGER_LAYERS_LISTVIEW);
        helpProvider.Add(statusBar_, HIDC_LAYERMANAGER_CURRENTLAYER_STATUSBAR);
        helpProvider.Add(statusBarOverall_, HIDC_LAYERMANAGER_TOTAL_STATUSBAR);
        helpProvider.Add(editQuickFilter_, HIDC_LAYERMANAGER_QUICKFILTER_TEXTBOX);

        // Tooltips are set for the individual buttons and for their whole toolbars; the filter
        // header and footer toolbars get tooltips but no help topic.
        helpProvider.SetToolTip(tbbtnNewLayer_);
        helpProvider.SetToolTip(tbbtnNewLayerFrozenInAllVP_);
        helpProvider.SetToolTip(tbbtnDeleteLayer_);
        helpProvider.SetToolTip(tbbtnLayerStates_);
        helpProvider.SetToolTip(tbbtnCurrentLayer_);
        helpProvider.SetToolTip(tbbtnNewFilter_);
        helpProvider.SetToolTip(tbbtnNewGroup_);
        helpProvider.SetToolTip(tbTree_);
        helpProvider.SetToolTip(tbList_);
        // The settings toolbar and the settings and refresh buttons are null-checked here, while
        // the other controls are used without checks.
        if (null != tbSettings_)
        {
          helpProvider.SetToolTip(tbSettings_);
        }
        helpProvider.SetToolTip(tbFilterHeader_);
        helpProvider.SetToolTip(tbFilterFooter_);

        if (null != tbbtnSettings_)
        {
          helpProvider.Add(tbbtnSettings_, HIDC_LAYERMANAGER_SETTINGS_BUTTON);
          helpProvider.SetToolTip(tbbtnSettings_);
        }

        if (null != tbbtnRefresh_)
        {
          helpProvider.Add(tbbtnRefresh_, HIDC_LAYERMANAGER_REFRESH_BUTTON);
          helpProvider.SetToolTip(tbbtnRefresh_);
        }
      }
    }
  }
}
