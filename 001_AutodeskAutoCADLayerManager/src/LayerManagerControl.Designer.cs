namespace Autodesk.AutoCAD.LayerManager {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using Autodesk.AutoCAD.Windows;
  using Autodesk.AutoCAD.Windows.Data;
  
  //
  // The purpose of this class is to provide a designer
  // interface which builds up the components needed for the 
  // LayerManagerControl.
  //
  public sealed partial class LayerManagerControl : System.Windows.Forms.UserControl {
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerManagerControl));
      this.ID_MENUITEM_LISTCTX_COLOR = new MenuItem();
      this.ID_MENUITEM_LISTCTX_LINETYPE = new MenuItem();
      this.ID_MENUITEM_LISTCTX_LINEWEIGHT = new MenuItem();
      this.ID_MENUITEM_LISTCTX_TRANSPARENCY = new MenuItem();
      this.ID_MENUITEM_LISTCTX_PLOTSTYLE = new MenuItem();
      this.menuItem20 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE = new MenuItem();
      this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST = new MenuItem();
      this.menuItem2 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_MAKECURRENT = new MenuItem();
      this.ID_MENUITEM_LISTCTX_NEWLAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RENAMELAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_DELETELAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RECONCILELAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION = new MenuItem();
      this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS = new MenuItem();
      this.menuItem23 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS = new MenuItem();
      this.menuItem22 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_VPFREEZELAYER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT = new MenuItem();
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP = new MenuItem();
      this.ID_MENUITEM_LISTCTX_ISOLATELAYERS = new MenuItem();
      this.ID_MENUITEM_LISTCTX_MERGELAYERS = new MenuItem();
      this.menuItem24 = new MenuItem();
      this.menuItem3 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_SELECTALL = new MenuItem();
      this.ID_MENUITEM_LISTCTX_CLEARALL = new MenuItem();
      this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT = new MenuItem();
      this.ID_MENUITEM_LISTCTX_INVERTSELECTION = new MenuItem();
      this.menuItem8 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER = new MenuItem();
      this.ID_MENUITEM_LISTCTX_LAYERFILTERS = new MenuItem();
      this.menuItem1 = new MenuItem();
      this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES = new MenuItem();
      this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE = new MenuItem();
      this.ID_MENUITEM_TREECTX_VISIBILITY = new MenuItem();
      this.ID_MENUITEM_TREECTX_VISIBILITY_ON = new MenuItem();
      this.ID_MENUITEM_TREECTX_VISIBILITY_OFF = new MenuItem();
      this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED = new MenuItem();
      this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN = new MenuItem();
      this.ID_MENUITEM_TREECTX_LOCK = new MenuItem();
      this.ID_MENUITEM_TREECTX_LOCK_LOCK = new MenuItem();
      this.ID_MENUITEM_TREECTX_LOCK_UNLOCK = new MenuItem();
      this.ID_MENUITEM_TREECTX_VIEWPORT = new MenuItem();
      this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE = new MenuItem();
      this.ID_MENUITEM_TREECTX_VIEWPORT_THAW = new MenuItem();
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP = new MenuItem();
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS = new MenuItem();
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY = new MenuItem();
      this.menuItem13 = new MenuItem();
      this.ID_MENUITEM_TREECTX_NEWFILTER = new MenuItem();
      this.ID_MENUITEM_TREECTX_NEWGROUP = new MenuItem();
      this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP = new MenuItem();
      this.menuItem11 = new MenuItem();
      this.ID_MENUITEM_TREECTX_RENAME = new MenuItem();
      this.ID_MENUITEM_TREECTX_DELETE = new MenuItem();
      this.menuItem12 = new MenuItem();
      this.ID_MENUITEM_TREECTX_PROPERTIES = new MenuItem();
      this.ID_MENUITEM_TREECTX_SELECTLAYERS = new MenuItem();
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD = new MenuItem();
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE = new MenuItem();
      this.ID_LISTHEADERCTX_STATUS = new MenuItem();
      this.ID_LISTHEADERCTX_NAME = new MenuItem();
      this.ID_LISTHEADERCTX_ON = new MenuItem();
      this.ID_LISTHEADERCTX_FREEZE = new MenuItem();
      this.ID_LISTHEADERCTX_LOCK = new MenuItem();
      this.ID_LISTHEADERCTX_COLOR = new MenuItem();
      this.ID_LISTHEADERCTX_LINETYPE = new MenuItem();
      this.ID_LISTHEADERCTX_LINEWEIGHT = new MenuItem();
      this.ID_LISTHEADERCTX_TRANSPARENCY = new MenuItem();
      this.ID_LISTHEADERCTX_PLOTSTYLE = new MenuItem();
      this.ID_LISTHEADERCTX_PLOT = new MenuItem();
      this.ID_LISTHEADERCTX_NEWVPFREEZE = new MenuItem();
      this.ID_LISTHEADERCTX_CURRENTVPFREEZE = new MenuItem();
      this.ID_LISTHEADERCTX_VPCOLOR = new MenuItem();
      this.ID_LISTHEADERCTX_VPLINETYPE = new MenuItem();
      this.ID_LISTHEADERCTX_VPLINEWEIGHT = new MenuItem();
      this.ID_LISTHEADERCTX_VPTRANSPARENCY = new MenuItem();
      this.ID_LISTHEADERCTX_VPPLOTSTYLE = new MenuItem();
      this.ID_LISTHEADERCTX_DESCRIPTION = new MenuItem();
      this.menuItem21 = new MenuItem();
      this.ID_LISTHEADERCTX_CUSTOMIZE = new MenuItem();
      this.menuItem18 = new MenuItem();
      this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS = new MenuItem();    
      this.ID_LISTHEADERCTX_MAXIMIZECOLUMN = new MenuItem();
      this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS = new MenuItem();
      this.ID_LISTHEADERCTX_OPTIMIZECOLUMN = new MenuItem();
      this.ID_LISTHEADERCTX_FREEZECOLUMN = new MenuItem();
      this.menuItem19 = new MenuItem();
      this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS = new MenuItem();
      this.statusBarOverall_ = new System.Windows.Forms.StatusStrip();
      this.statusBarPanelOverall_ = new System.Windows.Forms.ToolStripStatusLabel();
      this.tbList_ = new ToolBar();
      this.tbbtnNewLayer_ = new ToolBarButton();
      this.tbbtnNewLayerFrozenInAllVP_ = new ToolBarButton();
      this.tbbtnDeleteLayer_ = new ToolBarButton();
      this.tbbtnCurrentLayer_ = new ToolBarButton();
      this.tbbtnRefresh_ = new ToolBarButton();
      this.tbbtnSettings_ = new ToolBarButton();
      this.tbbtnRefresh_.Visible = false;
      this.tbbtnSettings_.Visible = false;
      this.panSplitArea_ = new System.Windows.Forms.Panel();
      this.gridLayers_ = new LayerGrid();     
      this.splitter_ = new System.Windows.Forms.Splitter();
      this.panelFilter_ = new System.Windows.Forms.Panel();
      this.tbFilterHeader_ = new System.Windows.Forms.ToolBar();
      this.tbbtnHeaderExpand_ = new System.Windows.Forms.ToolBarButton();
      this.tbbtnHeaderCollapse_ = new System.Windows.Forms.ToolBarButton();
      this.tbFilterFooter_ = new System.Windows.Forms.ToolBar();
      this.tbbtnFooterExpand_ = new System.Windows.Forms.ToolBarButton();
      this.tbbtnFooterCollapse_ = new System.Windows.Forms.ToolBarButton();
      this.btnFilterHeader_ = new System.Windows.Forms.Button();
      this.checkBoxInvert_ = new System.Windows.Forms.CheckBox();
      this.statusBar_ = new System.Windows.Forms.StatusStrip();
      this.statusBarPanelCurrent_ = new System.Windows.Forms.ToolStripStatusLabel();
      this.tbTree_ = new ToolBar();
      this.tbbtnNewFilter_ = new ToolBarButton();
      this.tbbtnNewGroup_ = new ToolBarButton();
      this.separator1_ = new ToolBarButton();
      this.tbbtnLayerStates_ = new ToolBarButton();
      this.menuItem10 = new MenuItem();
      this.imageList1_ = new System.Windows.Forms.ImageList(this.components);
      this.imageList2_ = new System.Windows.Forms.ImageList(this.components);
      this.imageList3_ = new System.Windows.Forms.ImageList(this.components);
      this.expandableFiltersTree_ = new FilterTree();
      this.cmTreeView_ = new ContextMenu();
      this.cmLayerView_ = new ContextMenu();
      this.cmGridHeader_ = new ContextMenu();
      this.panSplitArea_.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridLayers_)).BeginInit();
      this.panelFilter_.SuspendLayout();
      this.SuspendLayout();
      // 
      // cmLayerView_
      // 
      this.cmLayerView_.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_COLOR,
                              this.ID_MENUITEM_LISTCTX_LINETYPE,
                              this.ID_MENUITEM_LISTCTX_LINEWEIGHT,
                              this.ID_MENUITEM_LISTCTX_TRANSPARENCY,
                              this.ID_MENUITEM_LISTCTX_PLOTSTYLE,
                              this.menuItem20,
                              this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE,
                              this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST,
                              this.menuItem2,
                              this.ID_MENUITEM_LISTCTX_MAKECURRENT,
                              this.ID_MENUITEM_LISTCTX_NEWLAYER,
                              this.ID_MENUITEM_LISTCTX_RENAMELAYER,
                              this.ID_MENUITEM_LISTCTX_DELETELAYER,
                              this.ID_MENUITEM_LISTCTX_RECONCILELAYER,
                              this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION,
                              this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES,
                              this.menuItem22,
                              this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP,
                              this.ID_MENUITEM_LISTCTX_VPFREEZELAYER,
                              this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP,
                              this.menuItem3,
                              this.ID_MENUITEM_LISTCTX_ISOLATELAYERS,
                              this.ID_MENUITEM_LISTCTX_MERGELAYERS,
                              this.menuItem24,
                              this.ID_MENUITEM_LISTCTX_SELECTALL,
                              this.ID_MENUITEM_LISTCTX_CLEARALL,
                              this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT,
                              this.ID_MENUITEM_LISTCTX_INVERTSELECTION,
                              this.menuItem8,
                              this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER,
                              this.ID_MENUITEM_LISTCTX_LAYERFILTERS,
                              this.menuItem1,
                              this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES,
                              this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE});
      // 
      // ID_MENUITEM_LISTCTX_COLOR
      // 
      this.ID_MENUITEM_LISTCTX_COLOR.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_COLOR, "ID_MENUITEM_LISTCTX_COLOR");
      this.ID_MENUITEM_LISTCTX_COLOR.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_COLOR_Click);
      // 
      // ID_MENUITEM_LISTCTX_LINETYPE
      // 
      this.ID_MENUITEM_LISTCTX_LINETYPE.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_LINETYPE, "ID_MENUITEM_LISTCTX_LINETYPE");
      this.ID_MENUITEM_LISTCTX_LINETYPE.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_LINETYPE_Click);
      // 
      // ID_MENUITEM_LISTCTX_LINEWEIGHT
      // 
      this.ID_MENUITEM_LISTCTX_LINEWEIGHT.Index = 2;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_LINEWEIGHT, "ID_MENUITEM_LISTCTX_LINEWEIGHT");
      this.ID_MENUITEM_LISTCTX_LINEWEIGHT.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_LINEWEIGHT_Click);
      // 
      // ID_MENUITEM_LISTCTX_TRANSPARENCY
      // 
      this.ID_MENUITEM_LISTCTX_TRANSPARENCY.Index = 3;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_TRANSPARENCY, "ID_MENUITEM_LISTCTX_TRANSPARENCY");
      this.ID_MENUITEM_LISTCTX_TRANSPARENCY.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_TRANSPARENCY_Click);
      // 
      // ID_MENUITEM_LISTCTX_PLOTSTYLE
      // 
      this.ID_MENUITEM_LISTCTX_PLOTSTYLE.Index = 4;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_PLOTSTYLE, "ID_MENUITEM_LISTCTX_PLOTSTYLE");
      this.ID_MENUITEM_LISTCTX_PLOTSTYLE.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_PLOTSTYLE_Click);
      // 
      // menuItem20
      // 
      this.menuItem20.Index = 5;
      resources.ApplyResources(this.menuItem20, "menuItem20");
      // 
      // ID_MENUITEM_LISTCTX_SHOWFILTERTREE
      // 
      this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE.Index = 6;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE, "ID_MENUITEM_LISTCTX_SHOWFILTERTREE");
      this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE_Update);
      this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_SHOWFILTERTREE_Click);
      // 
      // ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST
      // 
      this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST.Index = 7;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST, "ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST");
      this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST_Update);
      this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 8;
      resources.ApplyResources(this.menuItem2, "menuItem2");
      // 
      // ID_MENUITEM_LISTCTX_MAKECURRENT
      // 
      this.ID_MENUITEM_LISTCTX_MAKECURRENT.Index = 9;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_MAKECURRENT, "ID_MENUITEM_LISTCTX_MAKECURRENT");
      this.ID_MENUITEM_LISTCTX_MAKECURRENT.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_MAKECURRENT_Update);
      this.ID_MENUITEM_LISTCTX_MAKECURRENT.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_MAKECURRENT_Click);
      // 
      // ID_MENUITEM_LISTCTX_NEWLAYER
      // 
      this.ID_MENUITEM_LISTCTX_NEWLAYER.Index = 10;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_NEWLAYER, "ID_MENUITEM_LISTCTX_NEWLAYER");
      this.ID_MENUITEM_LISTCTX_NEWLAYER.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_NEWLAYER_Update);
      this.ID_MENUITEM_LISTCTX_NEWLAYER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_NEWLAYER_Click);
      // 
      // ID_MENUITEM_LISTCTX_RENAMELAYER
      // 
      this.ID_MENUITEM_LISTCTX_RENAMELAYER.Index = 11;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RENAMELAYER, "ID_MENUITEM_LISTCTX_RENAMELAYER");
      this.ID_MENUITEM_LISTCTX_RENAMELAYER.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_RENAMELAYER_Update);
      this.ID_MENUITEM_LISTCTX_RENAMELAYER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RENAMELAYER_Click);
      // 
      // ID_MENUITEM_LISTCTX_DELETELAYER
      // 
      this.ID_MENUITEM_LISTCTX_DELETELAYER.Index = 12;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_DELETELAYER, "ID_MENUITEM_LISTCTX_DELETELAYER");
      this.ID_MENUITEM_LISTCTX_DELETELAYER.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_DELETELAYER_Update);
      this.ID_MENUITEM_LISTCTX_DELETELAYER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_DELETELAYER_Click);
      // 
      // ID_MENUITEM_LISTCTX_RECONCILELAYER
      // 
      this.ID_MENUITEM_LISTCTX_RECONCILELAYER.Index = 13;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RECONCILELAYER, "ID_MENUITEM_LISTCTX_RECONCILELAYER");
      this.ID_MENUITEM_LISTCTX_RECONCILELAYER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RECONCILELAYER_Click);
      // 
      // ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION
      // 
      this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION.Index = 14;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION, "ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION");
      this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION_Update);
      this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION_Click);
      // 
      // ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER
      // 
      this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER.Index = 15;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER, "ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER");
      this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER_Update);
      this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES.Index = 16;
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER,
                              this.menuItem23,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS});
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES");
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Index = 0;
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS});
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE");
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER.Index = 1;
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS});
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER");
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS_Click);
      // 
      // menuItem23
      // 
      this.menuItem23.Index = 2;
      resources.ApplyResources(this.menuItem23, "menuItem23");
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS.Index = 3;
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP,
                              this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS});
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS");
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS
      // 
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS, "ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS");
      this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS_Click);
      // 
      // menuItem22
      // 
      this.menuItem22.Index = 17;
      resources.ApplyResources(this.menuItem22, "menuItem22");
      // 
      // ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP
      // 
      this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP.Index = 18;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP, "ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP");
      this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_NEWLAYER_Update);
      this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP_Click);
      // 
      // ID_MENUITEM_LISTCTX_VPFREEZELAYER
      // 
      this.ID_MENUITEM_LISTCTX_VPFREEZELAYER.Index = 19;
      this.ID_MENUITEM_LISTCTX_VPFREEZELAYER.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT,
                              this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP});
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_VPFREEZELAYER, "ID_MENUITEM_LISTCTX_VPFREEZELAYER");
      // 
      // ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT
      // 
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT, "ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT");
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT_Update);
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT_Click);
      // 
      // ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP
      // 
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP, "ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP");
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP_Update);
      this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP_Click);
      // 
      // ID_MENUITEM_LISTCTX_THAWLAYERINALLVP
      // 
      this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP.Index = 20;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP, "ID_MENUITEM_LISTCTX_THAWLAYERINALLVP");
      this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP_Update);
      this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_THAWLAYERINALLVP_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 21;
      resources.ApplyResources(this.menuItem3, "menuItem3");
      // 
      // ID_MENUITEM_LISTCTX_ISOLATELAYERS
      // 
      this.ID_MENUITEM_LISTCTX_ISOLATELAYERS.Index = 22;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_ISOLATELAYERS, "ID_MENUITEM_LISTCTX_ISOLATELAYERS");
      this.ID_MENUITEM_LISTCTX_ISOLATELAYERS.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_ISOLATELAYERS_Update);
      this.ID_MENUITEM_LISTCTX_ISOLATELAYERS.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_ISOLATELAYERS_Click);
      // 
      // ID_MENUITEM_LISTCTX_MERGELAYERS
      // 
      this.ID_MENUITEM_LISTCTX_MERGELAYERS.Index = 23;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_MERGELAYERS, "ID_MENUITEM_LISTCTX_MERGELAYERS");
      this.ID_MENUITEM_LISTCTX_MERGELAYERS.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_MERGELAYERS_Update);
      this.ID_MENUITEM_LISTCTX_MERGELAYERS.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_MERGELAYERS_Click);
      // 
      // menuItem24
      // 
      this.menuItem24.Index = 24;
      resources.ApplyResources(this.menuItem24, "menuItem24");
      // 
      // ID_MENUITEM_LISTCTX_SELECTALL
      // 
      this.ID_MENUITEM_LISTCTX_SELECTALL.Index = 25;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_SELECTALL, "ID_MENUITEM_LISTCTX_SELECTALL");
      this.ID_MENUITEM_LISTCTX_SELECTALL.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_SELECTALL_Update);
      this.ID_MENUITEM_LISTCTX_SELECTALL.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_SELECTALL_Click);
      // 
      // ID_MENUITEM_LISTCTX_CLEARALL
      // 
      this.ID_MENUITEM_LISTCTX_CLEARALL.Index = 26;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_CLEARALL, "ID_MENUITEM_LISTCTX_CLEARALL");
      this.ID_MENUITEM_LISTCTX_CLEARALL.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_CLEARALL_Update);
      this.ID_MENUITEM_LISTCTX_CLEARALL.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_CLEARALL_Click);
      // 
      // ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT
      // 
      this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT.Index = 27;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT, "ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT");
      this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT_Update);
      this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT_Click);
      // 
      // ID_MENUITEM_LISTCTX_INVERTSELECTION
      // 
      this.ID_MENUITEM_LISTCTX_INVERTSELECTION.Index = 28;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_INVERTSELECTION, "ID_MENUITEM_LISTCTX_INVERTSELECTION");
      this.ID_MENUITEM_LISTCTX_INVERTSELECTION.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_INVERTSELECTION_Update);
      this.ID_MENUITEM_LISTCTX_INVERTSELECTION.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_INVERTSELECTION_Click);
      // 
      // menuItem8
      // 
      this.menuItem8.Index = 29;
      resources.ApplyResources(this.menuItem8, "menuItem8");
      // 
      // ID_MENUITEM_LISTCTX_INVERTLAYERFILTER
      // 
      this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER.Index = 30;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER, "ID_MENUITEM_LISTCTX_INVERTLAYERFILTER");
      this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER_Update);
      this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_INVERTLAYERFILTER_Click);
      // 
      // ID_MENUITEM_LISTCTX_LAYERFILTERS
      // 
      this.ID_MENUITEM_LISTCTX_LAYERFILTERS.Index = 31;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_LAYERFILTERS, "ID_MENUITEM_LISTCTX_LAYERFILTERS");
      this.ID_MENUITEM_LISTCTX_LAYERFILTERS.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_LAYERFILTERS_Update);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 32;
      resources.ApplyResources(this.menuItem1, "menuItem1");
      // 
      // ID_MENUITEM_LISTCTX_SAVELAYERSTATES
      // 
      this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES.Index = 33;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES, "ID_MENUITEM_LISTCTX_SAVELAYERSTATES");
      this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES_Update);
      this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_SAVELAYERSTATES_Click);
      // 
      // ID_MENUITEM_LISTCTX_RESTORELAYERSTATE
      // 
      this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE.Index = 34;
      resources.ApplyResources(this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE, "ID_MENUITEM_LISTCTX_RESTORELAYERSTATE");
      this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE.Update += new UpdateUIHandler(this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE_Update);
      this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE.Click += new System.EventHandler(this.ID_MENUITEM_LISTCTX_LAYERSTATEMANAGER_Click);
      // 
      // cmTreeView_
      // 
      this.cmTreeView_.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_VISIBILITY,
                              this.ID_MENUITEM_TREECTX_LOCK,
                              this.ID_MENUITEM_TREECTX_VIEWPORT,
                              this.ID_MENUITEM_TREECTX_ISOLATEGROUP,
                              this.menuItem13,
                              this.ID_MENUITEM_TREECTX_NEWFILTER,
                              this.ID_MENUITEM_TREECTX_NEWGROUP,
                              this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP,
                              this.menuItem11,
                              this.ID_MENUITEM_TREECTX_RENAME,
                              this.ID_MENUITEM_TREECTX_DELETE,
                              this.menuItem12,
                              this.ID_MENUITEM_TREECTX_PROPERTIES,
                              this.ID_MENUITEM_TREECTX_SELECTLAYERS});
      // 
      // ID_MENUITEM_TREECTX_VISIBILITY
      // 
      this.ID_MENUITEM_TREECTX_VISIBILITY.Index = 0;
      this.ID_MENUITEM_TREECTX_VISIBILITY.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_VISIBILITY_ON,
                              this.ID_MENUITEM_TREECTX_VISIBILITY_OFF,
                              this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED,
                              this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN});
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VISIBILITY, "ID_MENUITEM_TREECTX_VISIBILITY");
      this.ID_MENUITEM_TREECTX_VISIBILITY.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_VISIBILITY_Update);
      // 
      // ID_MENUITEM_TREECTX_VISIBILITY_ON
      // 
      this.ID_MENUITEM_TREECTX_VISIBILITY_ON.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VISIBILITY_ON, "ID_MENUITEM_TREECTX_VISIBILITY_ON");
      this.ID_MENUITEM_TREECTX_VISIBILITY_ON.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VISIBILITY_ON_Click);
      // 
      // ID_MENUITEM_TREECTX_VISIBILITY_OFF
      // 
      this.ID_MENUITEM_TREECTX_VISIBILITY_OFF.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VISIBILITY_OFF, "ID_MENUITEM_TREECTX_VISIBILITY_OFF");
      this.ID_MENUITEM_TREECTX_VISIBILITY_OFF.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VISIBILITY_OFF_Click);
      // 
      // ID_MENUITEM_TREECTX_VISIBILITY_THAWED
      // 
      this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED.Index = 2;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED, "ID_MENUITEM_TREECTX_VISIBILITY_THAWED");
      this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VISIBILITY_THAWED_Click);
      // 
      // ID_MENUITEM_TREECTX_VISIBILITY_FROZEN
      // 
      this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN.Index = 3;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN, "ID_MENUITEM_TREECTX_VISIBILITY_FROZEN");
      this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VISIBILITY_FROZEN_Click);
      // 
      // ID_MENUITEM_TREECTX_LOCK
      // 
      this.ID_MENUITEM_TREECTX_LOCK.Index = 1;
      this.ID_MENUITEM_TREECTX_LOCK.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_LOCK_LOCK,
                              this.ID_MENUITEM_TREECTX_LOCK_UNLOCK});
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_LOCK, "ID_MENUITEM_TREECTX_LOCK");
      this.ID_MENUITEM_TREECTX_LOCK.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_LOCK_Update);
      // 
      // ID_MENUITEM_TREECTX_LOCK_LOCK
      // 
      this.ID_MENUITEM_TREECTX_LOCK_LOCK.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_LOCK_LOCK, "ID_MENUITEM_TREECTX_LOCK_LOCK");
      this.ID_MENUITEM_TREECTX_LOCK_LOCK.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_LOCK_LOCK_Click);
      // 
      // ID_MENUITEM_TREECTX_LOCK_UNLOCK
      // 
      this.ID_MENUITEM_TREECTX_LOCK_UNLOCK.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_LOCK_UNLOCK, "ID_MENUITEM_TREECTX_LOCK_UNLOCK");
      this.ID_MENUITEM_TREECTX_LOCK_UNLOCK.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_LOCK_UNLOCK_Click);
      // 
      // ID_MENUITEM_TREECTX_VIEWPORT
      // 
      this.ID_MENUITEM_TREECTX_VIEWPORT.Index = 2;
      this.ID_MENUITEM_TREECTX_VIEWPORT.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE,
                              this.ID_MENUITEM_TREECTX_VIEWPORT_THAW});
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VIEWPORT, "ID_MENUITEM_TREECTX_VIEWPORT");
      this.ID_MENUITEM_TREECTX_VIEWPORT.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_VIEWPORT_Update);
      // 
      // ID_MENUITEM_TREECTX_VIEWPORT_FREEZE
      // 
      this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE, "ID_MENUITEM_TREECTX_VIEWPORT_FREEZE");
      this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VIEWPORT_FREEZE_Click);
      // 
      // ID_MENUITEM_TREECTX_VIEWPORT_THAW
      // 
      this.ID_MENUITEM_TREECTX_VIEWPORT_THAW.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_VIEWPORT_THAW, "ID_MENUITEM_TREECTX_VIEWPORT_THAW");
      this.ID_MENUITEM_TREECTX_VIEWPORT_THAW.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_VIEWPORT_THAW_Click);
      // 
      // ID_MENUITEM_TREECTX_ISOLATEGROUP
      // 
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP.Index = 3;
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS,
                              this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY});
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_ISOLATEGROUP, "ID_MENUITEM_TREECTX_ISOLATEGROUP");
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_Update);
      // 
      // ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS
      // 
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS, "ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS");
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS_Click);
      // 
      // ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY
      // 
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY, "ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY");
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY_Update);
      this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY_Click);
      // 
      // menuItem13
      // 
      this.menuItem13.Index = 4;
      resources.ApplyResources(this.menuItem13, "menuItem13");
      // 
      // ID_MENUITEM_TREECTX_NEWFILTER
      // 
      this.ID_MENUITEM_TREECTX_NEWFILTER.Index = 5;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_NEWFILTER, "ID_MENUITEM_TREECTX_NEWFILTER");
      this.ID_MENUITEM_TREECTX_NEWFILTER.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_NEWFILTER_Update);
      this.ID_MENUITEM_TREECTX_NEWFILTER.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_NEWFILTER_Click);
      // 
      // ID_MENUITEM_TREECTX_NEWGROUP
      // 
      this.ID_MENUITEM_TREECTX_NEWGROUP.Index = 6;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_NEWGROUP, "ID_MENUITEM_TREECTX_NEWGROUP");
      this.ID_MENUITEM_TREECTX_NEWGROUP.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_NEWGROUP_Update);
      this.ID_MENUITEM_TREECTX_NEWGROUP.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_NEWGROUP_Click);
      // 
      // ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP
      // 
      this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP.Index = 7;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP, "ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP");
      this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP_Update);
      this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP_Click);
      // 
      // menuItem11
      // 
      this.menuItem11.Index = 8;
      resources.ApplyResources(this.menuItem11, "menuItem11");
      // 
      // ID_MENUITEM_TREECTX_RENAME
      // 
      this.ID_MENUITEM_TREECTX_RENAME.Index = 9;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_RENAME, "ID_MENUITEM_TREECTX_RENAME");
      this.ID_MENUITEM_TREECTX_RENAME.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_RENAME_Update);
      this.ID_MENUITEM_TREECTX_RENAME.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_RENAME_Click);
      // 
      // ID_MENUITEM_TREECTX_DELETE
      // 
      this.ID_MENUITEM_TREECTX_DELETE.Index = 10;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_DELETE, "ID_MENUITEM_TREECTX_DELETE");
      this.ID_MENUITEM_TREECTX_DELETE.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_DELETE_Update);
      this.ID_MENUITEM_TREECTX_DELETE.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_DELETE_Click);
      // 
      // menuItem12
      // 
      this.menuItem12.Index = 11;
      resources.ApplyResources(this.menuItem12, "menuItem12");
      // 
      // ID_MENUITEM_TREECTX_PROPERTIES
      // 
      this.ID_MENUITEM_TREECTX_PROPERTIES.Index = 12;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_PROPERTIES, "ID_MENUITEM_TREECTX_PROPERTIES");
      this.ID_MENUITEM_TREECTX_PROPERTIES.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_PROPERTIES_Update);
      this.ID_MENUITEM_TREECTX_PROPERTIES.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_PROPERTIES_Click);
      // 
      // ID_MENUITEM_TREECTX_SELECTLAYERS
      // 
      this.ID_MENUITEM_TREECTX_SELECTLAYERS.Index = 13;
      this.ID_MENUITEM_TREECTX_SELECTLAYERS.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD,
                              this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE});
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_SELECTLAYERS, "ID_MENUITEM_TREECTX_SELECTLAYERS");
      this.ID_MENUITEM_TREECTX_SELECTLAYERS.Update += new UpdateUIHandler(this.ID_MENUITEM_TREECTX_SELECTLAYERS_Update);
      // 
      // ID_MENUITEM_TREECTX_SELECTLAYERS_ADD
      // 
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD.Index = 0;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD, "ID_MENUITEM_TREECTX_SELECTLAYERS_ADD");
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_SELECTLAYERS_ADD_Click);
      // 
      // ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE
      // 
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE.Index = 1;
      resources.ApplyResources(this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE, "ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE");
      this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE.Click += new System.EventHandler(this.ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE_Click);
      // 
      // cmGridHeader_
      // 
      this.cmGridHeader_.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[]{
                              this.ID_LISTHEADERCTX_STATUS,
                              this.ID_LISTHEADERCTX_NAME,
                              this.ID_LISTHEADERCTX_ON,
                              this.ID_LISTHEADERCTX_FREEZE,
                              this.ID_LISTHEADERCTX_LOCK,
                              this.ID_LISTHEADERCTX_COLOR,
                              this.ID_LISTHEADERCTX_LINETYPE,
                              this.ID_LISTHEADERCTX_LINEWEIGHT,
                              this.ID_LISTHEADERCTX_TRANSPARENCY,
                              this.ID_LISTHEADERCTX_PLOTSTYLE,
                              this.ID_LISTHEADERCTX_PLOT,
                              this.ID_LISTHEADERCTX_NEWVPFREEZE,
                              this.ID_LISTHEADERCTX_CURRENTVPFREEZE,
                              this.ID_LISTHEADERCTX_VPCOLOR,
                              this.ID_LISTHEADERCTX_VPLINETYPE,
                              this.ID_LISTHEADERCTX_VPLINEWEIGHT,
                              this.ID_LISTHEADERCTX_VPTRANSPARENCY,
                              this.ID_LISTHEADERCTX_VPPLOTSTYLE,
                              this.ID_LISTHEADERCTX_DESCRIPTION,
                              this.menuItem21,
                              this.ID_LISTHEADERCTX_CUSTOMIZE,
                              this.menuItem18,
                              this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS,
                              this.ID_LISTHEADERCTX_MAXIMIZECOLUMN,
                              this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS,                  
                              this.ID_LISTHEADERCTX_OPTIMIZECOLUMN,
                              this.ID_LISTHEADERCTX_FREEZECOLUMN,
                              this.menuItem19,
                              this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS});
      // 
      // ID_LISTHEADERCTX_STATUS
      // 
      this.ID_LISTHEADERCTX_STATUS.Index = 0;
      resources.ApplyResources(this.ID_LISTHEADERCTX_STATUS, "ID_LISTHEADERCTX_STATUS");
      this.ID_LISTHEADERCTX_STATUS.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_STATUS_Update);
      this.ID_LISTHEADERCTX_STATUS.Click += new System.EventHandler(this.ID_LISTHEADERCTX_STATUS_Click);
      // 
      // ID_LISTHEADERCTX_NAME
      // 
      this.ID_LISTHEADERCTX_NAME.Checked = true;
      resources.ApplyResources(this.ID_LISTHEADERCTX_NAME, "ID_LISTHEADERCTX_NAME");
      this.ID_LISTHEADERCTX_NAME.Index = 1;
      // 
      // ID_LISTHEADERCTX_ON
      // 
      this.ID_LISTHEADERCTX_ON.Index = 2;
      resources.ApplyResources(this.ID_LISTHEADERCTX_ON, "ID_LISTHEADERCTX_ON");
      this.ID_LISTHEADERCTX_ON.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_ON_Update);
      this.ID_LISTHEADERCTX_ON.Click += new System.EventHandler(this.ID_LISTHEADERCTX_ON_Click);
      // 
      // ID_LISTHEADERCTX_FREEZE
      // 
      this.ID_LISTHEADERCTX_FREEZE.Index = 3;
      resources.ApplyResources(this.ID_LISTHEADERCTX_FREEZE, "ID_LISTHEADERCTX_FREEZE");
      this.ID_LISTHEADERCTX_FREEZE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_FREEZE_Update);
      this.ID_LISTHEADERCTX_FREEZE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_FREEZE_Click);
      // 
      // ID_LISTHEADERCTX_LOCK
      // 
      this.ID_LISTHEADERCTX_LOCK.Index = 4;
      resources.ApplyResources(this.ID_LISTHEADERCTX_LOCK, "ID_LISTHEADERCTX_LOCK");
      this.ID_LISTHEADERCTX_LOCK.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_LOCK_Update);
      this.ID_LISTHEADERCTX_LOCK.Click += new System.EventHandler(this.ID_LISTHEADERCTX_LOCK_Click);
      // 
      // ID_LISTHEADERCTX_COLOR
      // 
      this.ID_LISTHEADERCTX_COLOR.Index = 5;
      resources.ApplyResources(this.ID_LISTHEADERCTX_COLOR, "ID_LISTHEADERCTX_COLOR");
      this.ID_LISTHEADERCTX_COLOR.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_COLOR_Update);
      this.ID_LISTHEADERCTX_COLOR.Click += new System.EventHandler(this.ID_LISTHEADERCTX_COLOR_Click);
      // 
      // ID_LISTHEADERCTX_LINETYPE
      // 
      this.ID_LISTHEADERCTX_LINETYPE.Index = 6;
      resources.ApplyResources(this.ID_LISTHEADERCTX_LINETYPE, "ID_LISTHEADERCTX_LINETYPE");
      this.ID_LISTHEADERCTX_LINETYPE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_LINETYPE_Update);
      this.ID_LISTHEADERCTX_LINETYPE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_LINETYPE_Click);
      // 
      // ID_LISTHEADERCTX_LINEWEIGHT
      // 
      this.ID_LISTHEADERCTX_LINEWEIGHT.Index = 7;
      resources.ApplyResources(this.ID_LISTHEADERCTX_LINEWEIGHT, "ID_LISTHEADERCTX_LINEWEIGHT");
      this.ID_LISTHEADERCTX_LINEWEIGHT.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_LINEWEIGHT_Update);
      this.ID_LISTHEADERCTX_LINEWEIGHT.Click += new System.EventHandler(this.ID_LISTHEADERCTX_LINEWEIGHT_Click);
      // 
      // ID_LISTHEADERCTX_TRANSPARENCY
      // 
      this.ID_LISTHEADERCTX_TRANSPARENCY.Index = 8;
      resources.ApplyResources(this.ID_LISTHEADERCTX_TRANSPARENCY, "ID_LISTHEADERCTX_TRANSPARENCY");
      this.ID_LISTHEADERCTX_TRANSPARENCY.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_TRANSPARENCY_Update);
      this.ID_LISTHEADERCTX_TRANSPARENCY.Click += new System.EventHandler(this.ID_LISTHEADERCTX_TRANSPARENCY_Click);
      // 
      // ID_LISTHEADERCTX_PLOTSTYLE
      // 
      this.ID_LISTHEADERCTX_PLOTSTYLE.Index = 9;
      resources.ApplyResources(this.ID_LISTHEADERCTX_PLOTSTYLE, "ID_LISTHEADERCTX_PLOTSTYLE");
      this.ID_LISTHEADERCTX_PLOTSTYLE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_PLOTSTYLE_Update);
      this.ID_LISTHEADERCTX_PLOTSTYLE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_PLOTSTYLE_Click);
      // 
      // ID_LISTHEADERCTX_PLOT
      // 
      this.ID_LISTHEADERCTX_PLOT.Index = 10;
      resources.ApplyResources(this.ID_LISTHEADERCTX_PLOT, "ID_LISTHEADERCTX_PLOT");
      this.ID_LISTHEADERCTX_PLOT.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_PLOT_Update);
      this.ID_LISTHEADERCTX_PLOT.Click += new System.EventHandler(this.ID_LISTHEADERCTX_PLOT_Click);
      // 
      // ID_LISTHEADERCTX_NEWVPFREEZE
      // 
      this.ID_LISTHEADERCTX_NEWVPFREEZE.Index = 11;
      resources.ApplyResources(this.ID_LISTHEADERCTX_NEWVPFREEZE, "ID_LISTHEADERCTX_NEWVPFREEZE");
      this.ID_LISTHEADERCTX_NEWVPFREEZE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_NEWVPFREEZE_Update);
      this.ID_LISTHEADERCTX_NEWVPFREEZE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_NEWVPFREEZE_Click);
      // 
      // ID_LISTHEADERCTX_CURRENTVPFREEZE
      // 
      this.ID_LISTHEADERCTX_CURRENTVPFREEZE.Index = 12;
      resources.ApplyResources(this.ID_LISTHEADERCTX_CURRENTVPFREEZE, "ID_LISTHEADERCTX_CURRENTVPFREEZE");
      this.ID_LISTHEADERCTX_CURRENTVPFREEZE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_CURRENTVPFREEZE_Update);
      this.ID_LISTHEADERCTX_CURRENTVPFREEZE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_CURRENTVPFREEZE_Click);
      // 
      // ID_LISTHEADERCTX_VPCOLOR
      // 
      this.ID_LISTHEADERCTX_VPCOLOR.Index = 13;
      resources.ApplyResources(this.ID_LISTHEADERCTX_VPCOLOR, "ID_LISTHEADERCTX_VPCOLOR");
      this.ID_LISTHEADERCTX_VPCOLOR.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_VPCOLOR_Update);
      this.ID_LISTHEADERCTX_VPCOLOR.Click += new System.EventHandler(this.ID_LISTHEADERCTX_VPCOLOR_Click);
      // 
      // ID_LISTHEADERCTX_VPLINETYPE
      // 
      this.ID_LISTHEADERCTX_VPLINETYPE.Index = 14;
      resources.ApplyResources(this.ID_LISTHEADERCTX_VPLINETYPE, "ID_LISTHEADERCTX_VPLINETYPE");
      this.ID_LISTHEADERCTX_VPLINETYPE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_VPLINETYPE_Update);
      this.ID_LISTHEADERCTX_VPLINETYPE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_VPLINETYPE_Click);
      // 
      // ID_LISTHEADERCTX_VPLINEWEIGHT
      // 
      this.ID_LISTHEADERCTX_VPLINEWEIGHT.Index = 15;
      resources.ApplyResources(this.ID_LISTHEADERCTX_VPLINEWEIGHT, "ID_LISTHEADERCTX_VPLINEWEIGHT");
      this.ID_LISTHEADERCTX_VPLINEWEIGHT.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_VPLINEWEIGHT_Update);
      this.ID_LISTHEADERCTX_VPLINEWEIGHT.Click += new System.EventHandler(this.ID_LISTHEADERCTX_VPLINEWEIGHT_Click);
      // 
      // ID_LISTHEADERCTX_VPTRANSPARENCY
      // 
      this.ID_LISTHEADERCTX_VPTRANSPARENCY.Index = 16;
      resources.ApplyResources(this.ID_LISTHEADERCTX_VPTRANSPARENCY, "ID_LISTHEADERCTX_VPTRANSPARENCY");
      this.ID_LISTHEADERCTX_VPTRANSPARENCY.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_VPTRANSPARENCY_Update);
      this.ID_LISTHEADERCTX_VPTRANSPARENCY.Click += new System.EventHandler(this.ID_LISTHEADERCTX_VPTRANSPARENCY_Click);
      // 
      // ID_LISTHEADERCTX_VPPLOTSTYLE
      // 
      this.ID_LISTHEADERCTX_VPPLOTSTYLE.Index = 17;
      resources.ApplyResources(this.ID_LISTHEADERCTX_VPPLOTSTYLE, "ID_LISTHEADERCTX_VPPLOTSTYLE");
      this.ID_LISTHEADERCTX_VPPLOTSTYLE.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_VPPLOTSTYLE_Update);
      this.ID_LISTHEADERCTX_VPPLOTSTYLE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_VPPLOTSTYLE_Click);
      // 
      // ID_LISTHEADERCTX_DESCRIPTION
      // 
      this.ID_LISTHEADERCTX_DESCRIPTION.Index = 18;
      resources.ApplyResources(this.ID_LISTHEADERCTX_DESCRIPTION, "ID_LISTHEADERCTX_DESCRIPTION");
      this.ID_LISTHEADERCTX_DESCRIPTION.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_DESCRIPTION_Update);
      this.ID_LISTHEADERCTX_DESCRIPTION.Click += new System.EventHandler(this.ID_LISTHEADERCTX_DESCRIPTION_Click);
      // 
      // menuItem21
      // 
      this.menuItem21.Index = 19;
      resources.ApplyResources(this.menuItem21, "menuItem21");
      // 
      // ID_LISTHEADERCTX_CUSTOMIZE
      // 
      this.ID_LISTHEADERCTX_CUSTOMIZE.Index = 20;
      resources.ApplyResources(this.ID_LISTHEADERCTX_CUSTOMIZE, "ID_LISTHEADERCTX_CUSTOMIZE");
      this.ID_LISTHEADERCTX_CUSTOMIZE.Click += new System.EventHandler(this.ID_LISTHEADERCTX_CUSTOMIZE_Click);
      // 
      // menuItem18
      // 
      this.menuItem18.Index = 21;
      resources.ApplyResources(this.menuItem18, "menuItem18");
      // 
      // ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS
      // 
      this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS.Index = 22;
      resources.ApplyResources(this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS, "ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS");
      this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS.Click += new System.EventHandler(this.ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS_Click);
      // 
      // ID_LISTHEADERCTX_MAXIMIZECOLUMN
      // 
      this.ID_LISTHEADERCTX_MAXIMIZECOLUMN.Index = 23;
      resources.ApplyResources(this.ID_LISTHEADERCTX_MAXIMIZECOLUMN, "ID_LISTHEADERCTX_MAXIMIZECOLUMN");
      this.ID_LISTHEADERCTX_MAXIMIZECOLUMN.Click += new System.EventHandler(this.ID_LISTHEADERCTX_MAXIMIZECOLUMN_Click);
      // 
      // ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS
      // 
      this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS.Index = 24;
      resources.ApplyResources(this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS, "ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS");
      this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS.Click += new System.EventHandler(this.ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS_Click);
      // 
      // ID_LISTHEADERCTX_OPTIMIZECOLUMN
      // 
      this.ID_LISTHEADERCTX_OPTIMIZECOLUMN.Index = 25;
      resources.ApplyResources(this.ID_LISTHEADERCTX_OPTIMIZECOLUMN, "ID_LISTHEADERCTX_OPTIMIZECOLUMN");
      this.ID_LISTHEADERCTX_OPTIMIZECOLUMN.Click += new System.EventHandler(this.ID_LISTHEADERCTX_OPTIMIZECOLUMN_Click);
      // 
      // ID_LISTHEADERCTX_FREEZECOLUMN
      // 
      this.ID_LISTHEADERCTX_FREEZECOLUMN.Index = 26;
      resources.ApplyResources(this.ID_LISTHEADERCTX_FREEZECOLUMN, "ID_LISTHEADERCTX_FREEZECOLUMN");
      this.ID_LISTHEADERCTX_FREEZECOLUMN.Update += new UpdateUIHandler(this.ID_LISTHEADERCTX_FREEZECOLUMN_Update);
      this.ID_LISTHEADERCTX_FREEZECOLUMN.Click += new System.EventHandler(this.ID_LISTHEADERCTX_FREEZECOLUMN_Click);
      // 
      // menuItem19
      // 
      this.menuItem19.Index = 27;
      resources.ApplyResources(this.menuItem19, "menuItem19");
      // 
      // ID_LISTHEADERCTX_RESETCOLUMNSETTINGS
      // 
      this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS.Index = 28;
      resources.ApplyResources(this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS, "ID_LISTHEADERCTX_RESETCOLUMNSETTINGS");
      this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS.Click += new System.EventHandler(this.ID_LISTHEADERCTX_RESETCOLUMNSETTINGS_Click);
      // 
      // statusBarOverall_
      // 
      resources.ApplyResources(this.statusBarOverall_, "statusBarOverall_");
      this.statusBarOverall_.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBarPanelOverall_});
      this.statusBarOverall_.Name = "statusBarOverall_";
      this.statusBarOverall_.ShowItemToolTips = true;
      this.statusBarOverall_.SizingGrip = false;
      this.statusBarOverall_.AutoSize = false;
      // 
      // statusBarPanelOverall_
      // 
      resources.ApplyResources(this.statusBarPanelOverall_, "statusBarPanelOverall_");
      this.statusBarPanelOverall_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tbList_
      // 
      this.tbList_.Buttons.AddRange(
        new System.Windows.Forms.ToolBarButton[]{
                              this.tbbtnNewLayer_,
                              this.tbbtnNewLayerFrozenInAllVP_,
                              this.tbbtnDeleteLayer_,
                              this.tbbtnCurrentLayer_});
      resources.ApplyResources(this.tbList_, "tbList_");
      this.tbList_.Divider = false;
      this.tbList_.Name = "tbList_";
      this.tbList_.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnToolbarButtonClick);
      // 
      // tbbtnNewLayer_
      // 
      this.tbbtnNewLayer_.Name = "tbbtnNewLayer_";
      this.tbbtnNewLayer_.Tag = this.ID_MENUITEM_LISTCTX_NEWLAYER;
      resources.ApplyResources(this.tbbtnNewLayer_, "tbbtnNewLayer_");
      // 
      // tbbtnNewLayerFrozenInAllVP_
      // 
      this.tbbtnNewLayerFrozenInAllVP_.Name = "tbbtnNewLayerFrozenInAllVP_";
      this.tbbtnNewLayerFrozenInAllVP_.Tag = this.ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP;
      resources.ApplyResources(this.tbbtnNewLayerFrozenInAllVP_, "tbbtnNewLayerFrozenInAllVP_");
      // 
      // tbbtnDeleteLayer_
      // 
      this.tbbtnDeleteLayer_.Name = "tbbtnDeleteLayer_";
      this.tbbtnDeleteLayer_.Tag = this.ID_MENUITEM_LISTCTX_DELETELAYER;
      resources.ApplyResources(this.tbbtnDeleteLayer_, "tbbtnDeleteLayer_");
      // 
      // tbbtnSettings_
      // 
      this.tbbtnSettings_.Name = "tbbtnSettings_";
      resources.ApplyResources(this.tbbtnSettings_, "tbbtnSettings_");
      // 
      // tbbtnRefresh_
      // 
      this.tbbtnRefresh_.Name = "tbbtnRefresh_";
      resources.ApplyResources(this.tbbtnRefresh_, "tbbtnRefresh_");
      // 
      // tbbtnCurrentLayer_
      // 
      this.tbbtnCurrentLayer_.Name = "tbbtnCurrentLayer_";
      this.tbbtnCurrentLayer_.Tag = this.ID_MENUITEM_LISTCTX_MAKECURRENT;
      resources.ApplyResources(this.tbbtnCurrentLayer_, "tbbtnCurrentLayer_");
      // 
      // panSplitArea_
      // 
      resources.ApplyResources(this.panSplitArea_, "panSplitArea_");
      this.panSplitArea_.Controls.Add(this.gridLayers_);
      this.panSplitArea_.Controls.Add(this.splitter_);
      this.panSplitArea_.Controls.Add(this.panelFilter_);
      this.panSplitArea_.Name = "panSplitArea_";
      // 
      // gridLayers_
      // 
      this.gridLayers_.BackgroundColor = System.Drawing.SystemColors.Window;
      this.gridLayers_.CurrentColumnIndex = -1;
      this.gridLayers_.CurrentRowIndex = -1;
      resources.ApplyResources(this.gridLayers_, "gridLayers_");
      this.gridLayers_.Name = "gridLayers_";
      this.gridLayers_.RowHeadersVisible = false;
      this.gridLayers_.Scroll += new System.Windows.Forms.ScrollEventHandler(this.gridLayers_Scroll);
      this.gridLayers_.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.gridLayers_GiveFeedback);
      this.gridLayers_.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.gridLayers_QueryContinueDrag);
      this.gridLayers_.ContextMenuPopping += new BaseGrid.ContextMenuPoppingHandler(this.gridLayers__ContextMenuPopping);
      // 
      // splitter_
      // 
      resources.ApplyResources(this.splitter_, "splitter_");
      this.splitter_.Name = "splitter_";
      this.splitter_.TabStop = false;
      this.splitter_.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Splitter_Moved);
      // 
      // panelFilter_
      // 
      this.panelFilter_.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.panelFilter_.Controls.Add(this.expandableFiltersTree_);
      this.panelFilter_.Controls.Add(this.tbFilterHeader_);
      this.panelFilter_.Controls.Add(this.tbFilterFooter_);
      this.panelFilter_.Controls.Add(this.btnFilterHeader_);
      this.panelFilter_.Controls.Add(this.checkBoxInvert_);
      resources.ApplyResources(this.panelFilter_, "panelFilter_");
      this.panelFilter_.Name = "panelFilter_";
      // 
      // expandableFiltersTree_
      // 
      this.expandableFiltersTree_.AllowDrop = true;
      resources.ApplyResources(this.expandableFiltersTree_, "expandableFiltersTree_");
      this.expandableFiltersTree_.ContextMenu = this.cmTreeView_;
      this.expandableFiltersTree_.HideSelection = false;
      this.expandableFiltersTree_.HighlightedNode = null;
      this.expandableFiltersTree_.ItemHeight = 16;
      this.expandableFiltersTree_.LabelEdit = true;
      this.expandableFiltersTree_.Name = "tvFilters_";
      this.expandableFiltersTree_.Sorted = true;
      this.expandableFiltersTree_.DoubleClick += new System.EventHandler(this.FilterTree_DoubleClick);
      // 
      // tbFilterHeader_
      // 
      resources.ApplyResources(this.tbFilterHeader_, "tbFilterHeader_");
      this.tbFilterHeader_.Buttons.AddRange(
        new System.Windows.Forms.ToolBarButton[]{
                              this.tbbtnHeaderExpand_,
                              this.tbbtnHeaderCollapse_});
      this.tbFilterHeader_.Divider = false;
      this.tbFilterHeader_.Name = "tbFilterHeader_";
      this.tbFilterHeader_.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbFilter__ButtonClick);
      // 
      // tbbtnHeaderExpand_
      // 
      this.tbbtnHeaderExpand_.Name = "tbbtnHeaderExpand_";
      resources.ApplyResources(this.tbbtnHeaderExpand_, "tbbtnHeaderExpand_");
      // 
      // tbbtnHeaderCollapse_
      // 
      this.tbbtnHeaderCollapse_.Name = "tbbtnHeaderCollapse_";
      resources.ApplyResources(this.tbbtnHeaderCollapse_, "tbbtnHeaderCollapse_");
      // 
      // tbFilterFooter_
      // 
      resources.ApplyResources(this.tbFilterFooter_, "tbFilterFooter_");
      this.tbFilterFooter_.Buttons.AddRange(
        new System.Windows.Forms.ToolBarButton[]{
                              this.tbbtnFooterExpand_,
                              this.tbbtnFooterCollapse_});
      this.tbFilterFooter_.Divider = false;
      this.tbFilterFooter_.Name = "tbFilterFooter_";
      this.tbFilterFooter_.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbFilter__ButtonClick);
      // 
      // tbbtnFooterExpand_
      // 
      
      this.tbbtnFooterExpand_.Name = "tbbtnFooterExpand_";
      resources.ApplyResources(this.tbbtnFooterExpand_, "tbbtnFooterExpand_");
      // 
      // tbbtnFooterCollapse_
      // 
      this.tbbtnFooterCollapse_.Name = "tbbtnFooterCollapse_";
      resources.ApplyResources(this.tbbtnFooterCollapse_, "tbbtnFooterCollapse_");
      // 
      // btnFilterHeader_
      // 
      this.btnFilterHeader_.FlatAppearance.BorderSize = 0;
      this.btnFilterHeader_.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
      this.btnFilterHeader_.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.btnFilterHeader_, "btnFilterHeader_");
      this.btnFilterHeader_.Name = "btnFilterHeader_";
      // 
      // checkBoxInvert_
      // 
      resources.ApplyResources(this.checkBoxInvert_, "checkBoxInvert_");
      this.checkBoxInvert_.Name = "checkBoxInvert_";
      this.checkBoxInvert_.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
      this.checkBoxInvert_.CheckedChanged += new System.EventHandler(this.CheckBoxInvert_CheckedChanged);
      // 
      // statusBar_
      // 
      resources.ApplyResources(this.statusBar_, "statusBar_");
      this.statusBar_.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBarPanelCurrent_});
      this.statusBar_.Name = "statusBar_";
      this.statusBar_.ShowItemToolTips = true;
      this.statusBar_.SizingGrip = false;
      this.statusBar_.AutoSize = false;
      // 
      // statusBarPanelCurrent_
      // 
      resources.ApplyResources(this.statusBarPanelCurrent_, "statusBarPanelCurrent_");
      this.statusBarPanelCurrent_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tbTree_
      // 
      this.tbTree_.Buttons.AddRange(
        new System.Windows.Forms.ToolBarButton[]{
                              this.tbbtnNewFilter_,
                              this.tbbtnNewGroup_,
                              this.separator1_,
                              this.tbbtnLayerStates_});
      resources.ApplyResources(this.tbTree_, "tbTree_");
      this.tbTree_.Divider = false;
      this.tbTree_.Name = "tbTree_";
      this.tbTree_.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnToolbarButtonClick);
      // 
      // tbbtnNewFilter_
      // 
      this.tbbtnNewFilter_.Name = "tbbtnNewFilter_";
      this.tbbtnNewFilter_.Tag = this.ID_MENUITEM_TREECTX_NEWFILTER;
      resources.ApplyResources(this.tbbtnNewFilter_, "tbbtnNewFilter_");
      // 
      // tbbtnNewGroup_
      // 
      this.tbbtnNewGroup_.Name = "tbbtnNewGroup_";
      this.tbbtnNewGroup_.Tag = this.ID_MENUITEM_TREECTX_NEWGROUP;
      resources.ApplyResources(this.tbbtnNewGroup_, "tbbtnNewGroup_");
      // 
      // separator1_
      // 
      this.separator1_.Name = "separator1_";
      this.separator1_.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbbtnLayerStates_
      // 
      this.tbbtnLayerStates_.Name = "tbbtnLayerStates_";
      this.tbbtnLayerStates_.Tag = this.ID_MENUITEM_LISTCTX_RESTORELAYERSTATE;
      resources.ApplyResources(this.tbbtnLayerStates_, "tbbtnLayerStates_");
      // 
      // menuItem10
      // 
      this.menuItem10.Index = -1;
      resources.ApplyResources(this.menuItem10, "menuItem10");
      // 
      // imageList1_
      // 
      this.imageList1_.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList1_, "imageList1_");
      // 
      // imageList2_
      // 
      this.imageList2_.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList2_, "imageList2_");
      // 
      // imageList3_
      // 
      this.imageList3_.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList3_, "imageList3_");
      // 
      // LayerManagerControl
      // 
      this.Controls.Add(this.statusBarOverall_);
      this.Controls.Add(this.tbList_);
      this.Controls.Add(this.panSplitArea_);
      this.Controls.Add(this.statusBar_);
      this.Controls.Add(this.tbTree_);
      resources.ApplyResources(this, "$this");
      this.Name = "LayerManagerControl";
      this.panSplitArea_.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gridLayers_)).EndInit();
      this.panelFilter_.ResumeLayout(false);
      this.ResumeLayout(false);
    }   
  }  
}
