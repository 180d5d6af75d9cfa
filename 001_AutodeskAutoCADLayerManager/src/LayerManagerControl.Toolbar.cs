/*
 * Part of the layer manager control that handles drag feedback, idle-time refresh of the toolbar
 * and status bar, loading and syncing of the layer and filter configuration, applying settings,
 * and the filter-tree context menu. Most work goes through the view manager mgr_, the filter tree
 * activeFiltersTree_ and the layer grid gridLayers_. bModal_ splits nearly every edit into two
 * paths: in modal mode the manager's objects are changed directly, otherwise the change is sent as
 * a command through a CommandPiper. Tree rebuilds and filter additions set
 * SuppressSetCurrentFilter first and clear it afterwards, so tree selection changes don't switch
 * the current filter partway through. Each menu command has an Update handler that sets Enabled or
 * Visible and a Click handler that does the work; toolbar buttons run the same Click handlers,
 * with toolBarClick_ set for the duration.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.LayerManager
{

  /// <summary>
  /// Encapsulates a layer manager user control that is usually hosted by
  /// an ActiveX control.
  /// </summary>
  public sealed partial class LayerManagerControl : UserControl
  {
    /// <summary>
    /// Works with gridLayers_GiveFeedback: once that handler has set the No cursor because the
    /// mouse left the control, the next query cancels the drag.
    /// </summary>
    private void gridLayers_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
    {
      if (System.Windows.Forms.Cursor.Current == System.Windows.Forms.Cursors.No)
      {
        e.Action = System.Windows.Forms.DragAction.Cancel;
      }
    }

    private void gridLayers_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
    {
      // The screen mouse position is turned into client coordinates so it can be compared with
      // Width and Height; a point exactly on the right or bottom edge still counts as inside.
      System.Drawing.Point pt = PointToClient(System.Windows.Forms.Control.MousePosition);
      if (pt.X < 0 || pt.Y < 0 || pt.X > Width || pt.Y > Height)
      {
        e.UseDefaultCursors = false;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.No;
      }
      else
      {
        e.UseDefaultCursors = true;
      }
    }

    /// <summary>
    /// False when there is no active document; otherwise the active editor's own drag state.
    /// </summary>
    private bool Dragging
    {
      get
      {
        if (Application.DocumentManager.MdiActiveDocument == null) return false;
        return Application.DocumentManager.MdiActiveDocument.Editor.IsDragging;
      }
    }

    #region 'IdleTimer'
    /// <summary>
    /// Returns at once when there is no manager or current view, which also skips the persistence
    /// flush at the end.
    /// </summary>
    private void Application_Idle(object sender, EventArgs e)
    {
      if (mgr_ == null || mgr_.CurrentView == null)
      {
        return;
      }

      // Toolbar and status refresh is skipped while the control can't update or the editor is
      // dragging, but the persistence flush below still runs.
      if (CanUpdate && !Dragging)
      {
        if (activeInvertCheckbox_.Checked != mgr_.InvertFilter)
        {
          activeInvertCheckbox_.Checked = mgr_.InvertFilter;
        }

        // While view syncing is delayed, the whole method returns here, so toolbars, status text,
        // the catcher and persistence all wait for a later idle.
        if (mgr_.CurrentView.IsSyncingDelayed) return;

        foreach (ToolBarButton tbb in tbList_.Buttons)
        {
          tbb.UpdateItem();
        }

        foreach (ToolBarButton tbb in tbTree_.Buttons)
        {
          tbb.UpdateItem();
        }

        // Don't include Header and Footer rows.
        if (mgr_.CurrentFilterProxy != null)
        {
          const int cAlwaysVisibleRows = 0;
          // Rows before IndexOfFirstLayer are not layers, so they are subtracted; when that index
          // is negative, the whole Count is subtracted and the result is 0. Example: Count 12,
          // first layer at index 3, giving 12 - 3 - 0 = 9 layers shown.
          int Count = mgr_.CurrentView.Count - (mgr_.CurrentView.IndexOfFirstLayer >= 0 ? mgr_.CurrentView.IndexOfFirstLayer : mgr_.CurrentView.Count) - cAlwaysVisibleRows;
          // Format arguments are the current filter's name, the total number of layers, and the
          // number of layer rows in the view.
          statusBarPanelOverall_.Text = string.Format(overallStatusTextFormat_, mgr_.CurrentFilterProxy.Name, mgr_.AllLayers.Count, Count);
        }

        if (catcher_ != null)
        {
          catcher_.OnIdle(this);
        }
      }

      // The dirty flag is cleared after the parent persists, so each change is written once.
      if (PersistenceDirty)
      {
        parent_.Persistence(true);
        PersistenceDirty = false;
      }
    }
    #endregion

    /// <summary>
    /// Does nothing when there is no current layer. Without a description the shorter format string
    /// is used; otherwise both name and description are shown.
    /// </summary>
    internal void UpdateStatusBarPanelCurrent()
    {
      if (mgr_.CurrentLayer != null)
      {
        string name = mgr_.CurrentLayer.Name as string;
        string description = mgr_.CurrentLayer.Description as string;
        // CurrentLayerPanel is using tool tip to disable the client window so it is required to replace & with &&
        // in order to prevent the & chars from being interpreted as a hot-keys signal.
        name = name.Replace("&", "&&");
        if ((null == description) || (0 == description.Length))
        {
          statusBarPanelCurrent_.Text = string.Format(LocalResources.GetString("CurrentLayerStatusText"), name);
        }
        else
        {
          description = description.Replace("&", "&&");
          statusBarPanelCurrent_.Text = string.Format(LocalResources.GetString("CurrentLayerStatusTextWithDescription"), name, description);
        }
      }
    }

    /// <summary>
    /// Selects which of the two built-in filters ShowHideBuiltInFilterProxy handles.
    /// </summary>
    enum DisplayFilter
    {
      Unreconciled,
      ViewportOverrides
    }

    /// <summary>
    /// Makes a built-in filter's tree node match whether that filter should currently be shown. The
    /// filter is found by its localized name, and nothing happens if the manager has no such
    /// filter.
    /// </summary>
    private void ShowHideBuiltInFilterProxy(DisplayFilter type)
    {
      string filterName = null;

      if (type == DisplayFilter.Unreconciled)
        filterName = LocalResources.GetString("FilterProxy_UnreconcileNew");
      else
        filterName = LocalResources.GetString("FilterProxy_ViewportOverrides");

      LayerFilterProxy filter = mgr_.FindFilter(filterName);
      if (filter == null)
      {
        return;
      }
      // Visibility comes from ShowUnreconciledLayersFilter for the unreconciled filter and from
      // ViewportOverridesExist for the viewport-overrides filter.
      bool newBuiltInFilterProxyVisible = false;
      if (type == DisplayFilter.Unreconciled)
      {
        newBuiltInFilterProxyVisible = ShowUnreconciledLayersFilter();
      }
      else if (type == DisplayFilter.ViewportOverrides)
      {
        newBuiltInFilterProxyVisible = ViewportOverridesExist();
      }

      // If it wasn't visible but should be or vice versa, do the right thing
      bool changed = false;
      // Built-in filter nodes live directly under the root filter's node, so the search and the
      // add or remove are scoped to that node.
      TreeNode node = activeFiltersTree_.FindNode(null, mgr_.RootFilterProxy);
      TreeNode existingNode = activeFiltersTree_.FindNode(node, filter);
      if (newBuiltInFilterProxyVisible && existingNode == null)
      {
        activeFiltersTree_.AddNode(node.Nodes, filter);
        if (mgr_.DisplayFiltersInLayerList)
          changed = true;
      }
      if (!newBuiltInFilterProxyVisible && existingNode != null)
      {
        // Selection moves to the parent before the node is removed, so the tree never keeps a
        // removed node selected.
        if (existingNode == activeFiltersTree_.SelectedNode)
        {
          activeFiltersTree_.SelectedNode = existingNode.Parent;
        }
        activeFiltersTree_.Remove(node.Nodes, existingNode);
        // The layer list is rebuilt only when DisplayFiltersInLayerList is set; otherwise only the
        // tree changes.
        if (mgr_.DisplayFiltersInLayerList)
          changed = true;
      }

      if (changed)
      {
        // The view is reset to the selected node's filter, or to the root filter when nothing is
        // selected.
        existingNode = activeFiltersTree_.SelectedNode != null ? activeFiltersTree_.SelectedNode : node;
        if (mgr_.CurrentView != null)
        {
          // Update the layer list as the filtering options have changed
          mgr_.CurrentView.SetView(
              (LayerFilterProxy)existingNode.Tag,
              mgr_.DisplayFiltersInLayerList,
              mgr_.InvertFilter);
        }
      }
    }

    public void ShowHideUnreconciledFilter()
    {
      ShowHideBuiltInFilterProxy(DisplayFilter.Unreconciled);
    }

    public void ShowHideVPOverridesFilter()
    {
      ShowHideBuiltInFilterProxy(DisplayFilter.ViewportOverrides);
    }

    /// <summary>
    /// Checks both built-in filters in turn; each call may add, remove or leave its own node
    /// unchanged.
    /// </summary>
    public void ShowHideBuiltInFilterProxy()
    {
      ShowHideBuiltInFilterProxy(DisplayFilter.Unreconciled);
      ShowHideBuiltInFilterProxy(DisplayFilter.ViewportOverrides);
    }

    // bCheckExcessFilters decides if we need to display the
    // warning message for Excessive filters or not
    private void LoadConfiguration(bool bCheckExcessFilters)
    {
      //Disable handling event while building the filters tree since the build loop is
      //changing the current filter.
      activeFiltersTree_.SuppressSetCurrentFilter = true;
      // Order matters: layers are cleared and tree events wired before Initialize, layers are
      // reloaded before filters, built-in filters are shown or hidden before the current filter is
      // mapped to a proxy, and the grid columns are set before the tree selects the current
      // filter. The finally block re-enables the current-filter handling even if a step throws.
      try
      {
        // Clear out previous layer proxy objects
        mgr_.ClearLayers();
        activeFiltersTree_.WireEvents(this, mgr_, imageList1_);

        // Ensure all states are up to date
        mgr_.Initialize();

        if (!bModal_)
        {
          if (bCheckExcessFilters)
          {
            // The excessive-filter check runs only in modeless mode and only when the caller asks
            // for it.
            CheckExcessiveFilters(true, Application.DocumentManager.MdiActiveDocument);
          }
        }

        // Load the layers first, because that can remove some filter references.
        mgr_.ReloadLayers();
        // The returned filter is kept until the built-in filters have been updated, then mapped to
        // its proxy to become the current filter.
        LayerFilter currentFilter = mgr_.ReloadFilters2(null, false);

        ShowHideBuiltInFilterProxy();

        mgr_.CurrentFilterProxy = mgr_.MapFilterToProxy(currentFilter);
        mgr_.UpdateCurrentLayer();

        // Load settings and populate the initial layer filter list
        gridLayers_.InitializeColumns(this, mgr_, mgr_.CurrentView, imageList1_, false);

        gridLayers_.EditingControlVisibleChanged += new EventHandler<LayerGrid.VisibleChangedEventArgs>(gridLayers_EditingControlVisibleChanged);
        activeFiltersTree_.SelectCurrentFilter();

        // When the current layer filter setting is off, the first root node is selected instead of
        // the stored current filter.
        if (!LayerUtilities.UseCurrentLayerFilter)
        {
          activeFiltersTree_.SelectedNode = activeFiltersTree_.Nodes[0];
        }

        if (bModal_)
        {
          // In modal mode a fresh load counts as unchanged, so Apply has nothing to commit until
          // the user edits something.
          bIsSettingsChanged_ = false;
        }
       
        // Instead of the EditorChecked polling routine in CUI, 
        // we sync the UI state with the Current Layer Filter settings
        activeInvertCheckbox_.Checked = mgr_.InvertFilter;

        // The view is made current before the ListChanged handler is attached.
        mgr_.CurrentView.SetCurrentView();
        mgr_.CurrentView.ListChanged += new ListChangedEventHandler(CurrentView_ListChanged);
      }
      finally
      {
        activeFiltersTree_.SuppressSetCurrentFilter = false;
      }
    }

    /// <summary>
    /// While the grid's editing control is visible, the parent is told to keep focus.
    /// </summary>
    private void gridLayers_EditingControlVisibleChanged(object sender, LayerGrid.VisibleChangedEventArgs e)
    {
      parent_.KeepFocus = e.CurrentVisible;
    }
    
    // 'Used to sync-up the columns and filters on startup
    private void UpdateConfiguration()
    {
      // Unlike LoadConfiguration, this keeps the existing layer proxies and refreshes them. The
      // tree is rebuilt from the filters only in modeless mode.
      activeFiltersTree_.SuppressSetCurrentFilter = true;
      try
      {
        mgr_.ReloadLayers();

        if (!bModal_)
        {
          mgr_.UpdateFiltersAndTreeView(activeFiltersTree_);
        }
        mgr_.UpdateCurrentLayerAndView();
        gridLayers_.UpdateColumns(mgr_, imageList1_, false);
        ShowHideBuiltInFilterProxy();
        activeInvertCheckbox_.Checked = mgr_.InvertFilter;
        mgr_.CurrentView.updateConfig();
      }
      finally
      {
        activeFiltersTree_.SuppressSetCurrentFilter = false;
      }
    }

    public LayerViewManager LayerViewManager { get { return mgr_; } }

    /// <summary>
    /// Write-only; used to disable the whole control during long operations and to enable it again
    /// afterwards.
    /// </summary>
    private bool NativeEnabled
    {
      set
      {
        Enabled = value;
        if (value)
        {
          // Fix for:  1724 - Layer Props Mgr Frozen after Layer Filters Properties Window Closed without hitting OK
          //   To prevent the grid from not painting.
          gridLayers_.PerformLayout();
        }
      }
    }

    /// <summary>
    /// Backing delegate for LayerSettingsApplied; Apply raises it after a successful commit.
    /// </summary>
    private EventHandler<EventArgs> layerSettingsApplied_;

    public event EventHandler<EventArgs> LayerSettingsApplied
    {
      add { layerSettingsApplied_ += value; }
      remove { layerSettingsApplied_ -= value; }
    }

    /// <summary>
    /// Notifies any subscribers that our dialog settings were 
    /// not cancelled.
    /// </summary>
    /// <remarks>
    /// This must be called when the settings are applied via the 'Apply'
    /// button or when the user chooses 'OK'.  That way, we can notify the
    /// host control, so that we can continue to emit the correct commands
    /// for the autolisp layer filters.
    /// </remarks>
    public void Apply()
    {
      // Returns without doing anything when no settings changed. Otherwise the control is disabled
      // and the wait cursor shown, and the finally block restores both even if committing throws.
      if (!bIsSettingsChanged_)
        return;

      NativeEnabled = false;
      Cursor old = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Grid selection is saved before the commit and restored after the screen update, so the
        // user's selected rows survive the reload.
        gridLayers_.SaveSelection();
        mgr_.Commit(true);

        // The commit can change whether unreconciled layers or viewport overrides exist, so the
        // built-in filters are rechecked.
        ShowHideBuiltInFilterProxy();
        // Uses the active document without a null check, so Apply expects a document to be open.
        Application.DocumentManager.MdiActiveDocument.TransactionManager.FlushGraphics();
        Application.UpdateScreen();
        gridLayers_.RestoreSelection();

        // Clear out the backup info, since the ActiveX control works on a transactional basis.
        if (dlgSettings_ != null)
        {
          dlgSettings_.ClearRegistryBackup();
        }

        if (mgr_.CurrentView != null)
        {
          // The filtering options may have changed
          mgr_.CurrentView.SetCurrentView();
        }

        // The flag is cleared before subscribers are notified, so a handler that calls Apply again
        // finds nothing pending.
        bIsSettingsChanged_ = false;

        // They were persisted, so let's go notify our host
        if (layerSettingsApplied_ != null)
        {
          layerSettingsApplied_(this, new EventArgs());
        }
      }
      finally
      {
        Cursor.Current = old;
        NativeEnabled = true;
      }
    }

    // Sync-points when the layers, filters, and layer columns are needed.
    // Usually called when a new document is bound to the CAD editor.
    public void Commit()
    {
      // Commits with false where Apply passes true, and doesn't restore the cursor or raise
      // LayerSettingsApplied.
      NativeEnabled = false;
      mgr_.Commit(false);
    }

    internal CommandPiper CreateCommandPiperMgd()
    {
      // Each piper is created with this control's id and whether the control is the Ribbon flavor.
      return new CommandPiper(layerMgrCtrlId_, IsFlavor(Flavor.Ribbon));
    }

    #region 'LayerManagerToolbarEvents'
    private void OnToolbarButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
      // Buttons on the list and tree toolbars carry their MenuItem in Tag, so a click runs the
      // same handler as the context menu.
      if (sender == tbList_ ||
          sender == tbTree_)
      {
        try
        {
          // A blocked document shows the warning and returns; the finally block still clears
          // toolBarClick_.
          if (CheckIfBlockedAndShowUnableToModifyWarning(true))
            return;

          // Set while the menu handler runs so that new filters and groups are added at the root
          // instead of under the selection.
          toolBarClick_ = true;
          Autodesk.AutoCAD.LayerManager.MenuItem mi = (Autodesk.AutoCAD.LayerManager.MenuItem)e.Button.Tag;
          mi.PerformClick();
        }
        finally
        {
          toolBarClick_ = false;
        }
      }
      else if (sender == tbSettings_)
      {
        // The settings toolbar's buttons are handled directly, not through menu items.
        if (e.Button == tbbtnRefresh_)
        {
          RefreshList();
        }
        else if (e.Button == tbbtnSettings_)
        {
          Settings();
        }
      }
    }
    #endregion

    /// <summary>
    /// Shows the dialog that let's the user modify the filter that
    /// is currently selected in the layer tree.
    /// </summary>
    /// <remarks>
    /// We'll need to plumb in applying it back to the control, since
    /// we don't host the filter editor.
    /// </remarks>
    public System.Windows.Forms.DialogResult ShowFilterPropertiesDialog()
    {
      if (mgr_.CurrentFilter is LayerGroup || mgr_.CurrentFilter.DynamicallyGenerated)
      {
        // In this case, we want to simply assume it's successful, since
        // we don't show any UI for layer groups.  A selection change is probably
        // the only thing that can happen to them.
        return System.Windows.Forms.DialogResult.OK;
      }

      try
      {
        NativeEnabled = false;
        // A filter may show its own editor; UseDefault means the built-in FilterEditor is shown
        // instead and its result replaces res.
        LayerFilter.DialogResult res = mgr_.CurrentFilter.ShowEditor();
        if (res == LayerFilter.DialogResult.UseDefault)
        {
          // The grid header's description item is removed and the filter dropdown collapsed before
          // the editor opens, and the header menu is then given to the editor.
          cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_DESCRIPTION);

          if (dropdownFilter_ != null && dropdownFilter_.IsExpanded)
          {
            dropdownFilter_.IsExpanded = false;
          }
          System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
          imageList.ColorDepth = ColorDepth.Depth32Bit;
          // The editor's icons are cut from the "ListView_Images" strip at 32-bit color depth.
          imageList.Images.AddStrip(((Bitmap)GlobalResources.GetObject("ListView_Images", false)));
          using (FilterEditor filterEditor = new FilterEditor(this, mgr_, mgr_.CurrentFilterProxy, imageList, cmGridHeader_, bModal_))
          {
            if (mgr_.CurrentView != null)
            {
              mgr_.CurrentView.SetCurrentView();
            }
            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(
                  this,
                  filterEditor) == System.Windows.Forms.DialogResult.OK)
            {
              res = LayerFilter.DialogResult.Ok;
            }
            else
            {
              res = LayerFilter.DialogResult.Cancel;
            }
          }
        }

        // Only an OK result rebuilds the view and shows the tree; any other result returns Cancel.
        // The finally block re-enables the control on every path, including the early return
        // below.
        if (res == LayerFilter.DialogResult.Ok)
        {
          LayerFilterProxy proxy = mgr_.CurrentFilterProxy;
          if (mgr_.CurrentView != null)
          {
            // Update the layer list as the filtering options may have changed
            mgr_.CurrentView.SetView(
                proxy,
                mgr_.DisplayFiltersInLayerList,
                mgr_.InvertFilter);
          }
          ShowFilterTree();
          return System.Windows.Forms.DialogResult.OK;
        }

        return System.Windows.Forms.DialogResult.Cancel;
      }
      finally
      {
        NativeEnabled = true;
      }
    }

    /// <summary>
    /// Now that the DocumentAfterViewChanged notification
    /// comes into here, we can't count on the currentfilterproxy
    /// being up to date and may be in a state where there is no
    /// current filterproxy yet.
    /// </summary>
    public bool RefreshUsageForFilter()
    {
      // Usage data is regenerated only when usage display is on and the current filter's
      // expression contains "USED". Each link in the chain is checked for null first. Returns true
      // only when the data was regenerated.
      if (mgr_.ShowLayerUsage &&
          mgr_.CurrentFilterProxy != null &&
          mgr_.CurrentFilterProxy.RealFilter != null &&
          mgr_.CurrentFilterProxy.RealFilter.FilterExpression != null &&
          mgr_.CurrentFilterProxy.RealFilter.FilterExpression.Contains("USED"))
      {
        GenerateLayerUsageData();
        return true;
      }
      return false;
    }

    public void RefreshFilterNode(LayerFilter filter)
    {
      if (filter == null || mgr_ == null)
        return;

      // The selected proxy is used when it wraps this filter; otherwise the manager is asked for
      // an existing proxy.
      LayerFilterProxy proxy = GetSelectedFilter();
      if (proxy == null || proxy.RealFilter != filter)
      {
        proxy = mgr_.GetExistingFilterProxy(filter);
      }

      if (proxy == null || proxy.RealFilter != filter)
      {
        // If no proxy is found, modal mode gives up and modeless mode rebuilds the whole tree
        // instead.
        if (bModal_)
        {
          return;
        }
        else
        {
          // If we *still* can't find it, just redo the entire tree
          mgr_.UpdateFiltersAndTreeView(activeFiltersTree_);
          return;
        }
      }

      TreeNode node = proxy.TreeNode;
      LayerFilterProxy parentProxy = mgr_.MapFilterToProxy(filter.Parent);
      // A filter with no mapped parent proxy passes null as the node collection.
      TreeNodeCollection rootNodes = parentProxy != null ? parentProxy.TreeNode.Nodes : null;
      activeFiltersTree_.UpdateNode(node, proxy, rootNodes);
    }

    private LayerFilterProxy GetSelectedFilter()
    {
      // Returns null unless exactly one node is selected and its Tag is a LayerFilterProxy.
      if (activeFiltersTree_ == null || activeFiltersTree_.SelectedNodes == null ||
          activeFiltersTree_.SelectedNodes.Count != 1)
      {
        return null;
      }
      LayerFilterProxy proxy = activeFiltersTree_.SelectedNode.Tag as LayerFilterProxy;

      if (proxy == null)
      {
        return null;
      }
      return proxy;
    }

    public void RefreshLayerList()
    {
      // The reload replaces the grid rows, so the selection is saved before it and restored after
      // it.
      gridLayers_.SaveSelection();
      mgr_.ReloadLayers();
      mgr_.UpdateCurrentLayerAndView();
      gridLayers_.RestoreSelection();
    }

    #region 'LayerManagerTreeContextMenu'
    private void ID_MENUITEM_TREECTX_NEWFILTER_Click(object sender, System.EventArgs e)
    {
      // find a unique filter name
      LayerFilterProxy proxy = mgr_.MapFilterToProxy(new LayerFilter());
      // The name is made unique from the localized "PropertiesFilter" base.
      proxy.Name = mgr_.GetNextUniqueFilterName(LocalResources.GetString("PropertiesFilter"));

      activeFiltersTree_.SuppressSetCurrentFilter = true;

      // find the parent node - it may be the currently selected one
      // or if we're using a toolbar button, at the top level
      if (toolBarClick_)
      {
        mgr_.AddFilterProxy(null, proxy);
      }
      else
      {
        mgr_.AddFilterProxy(mgr_.CurrentFilterProxy, proxy);
      }

      // The dialog and the cancel path below both act on mgr_.CurrentFilterProxy, so they rely on
      // AddFilterProxy having made the new proxy current. Current-filter handling stays suppressed
      // until the dialog closes.
      System.Windows.Forms.DialogResult result = ShowFilterPropertiesDialog();
      activeFiltersTree_.SuppressSetCurrentFilter = false;

      // Cancelling removes the filter just added. On OK in modeless mode, a new-property-filter
      // command carries the name, the expression and the parent's name, which is null at the top
      // level.
      if (result == System.Windows.Forms.DialogResult.Cancel)
      {
        mgr_.RemoveFilterProxy(mgr_.CurrentFilterProxy);
      }
      else if (result == System.Windows.Forms.DialogResult.OK)
      {
        if (!bModal_)
        {
          CommandPiper piper = CreateCommandPiperMgd();
          string parentName = null;
          if (null != mgr_.CurrentFilterProxy.RealFilter.Parent)
          {
            parentName = mgr_.CurrentFilterProxy.RealFilter.Parent.Name;
          }
          piper.LayerFilterNewProperty(mgr_.CurrentFilterProxy.Name, mgr_.CurrentFilterProxy.RealFilter.FilterExpression, parentName);
          piper.Send();
        }
      }
    }

    private void ID_MENUITEM_TREECTX_NEWFILTER_Update(object sender, UpdateUIEventArgs e)
    {
      // Toolbar buttons are always enabled because they add at the root. The menu item needs
      // exactly one selected filter that allows nesting.
      if (e.ToolbarUpdate)
      {
        e.Enabled = true;
        return;
      }
      if (activeFiltersTree_.SelectedNodes.Count == 1 &&
          ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter.AllowNested)
      {
        e.Enabled = true;
      }
      else
      {
        e.Enabled = false;
      }
    }

    private void ID_MENUITEM_TREECTX_NEWGROUP_Click(object sender, System.EventArgs e)
    {
      // The tree is shown first so the new node can be edited in place at the end.
      ShowFilterTree();

      // find a unique filter name
      LayerFilterProxy proxy = mgr_.MapFilterToProxy(new LayerGroup());
      proxy.Name = mgr_.GetNextUniqueFilterName(LocalResources.GetString("GroupFilter"));

      // Stays empty for a toolbar add; in that case the command is sent with a null parent
      // instead.
      string parentName = "";

      activeFiltersTree_.SuppressSetCurrentFilter = true;

      // find the parent node - either the currently selected one
      // or if we're using the toolbar, add it to the root
      if (toolBarClick_)
      {
        mgr_.AddFilterProxy(null, proxy);
      }
      else
      {
        parentName = mgr_.CurrentFilterProxy.Name;
        mgr_.AddFilterProxy(mgr_.CurrentFilterProxy, proxy);
      }

      activeFiltersTree_.SuppressSetCurrentFilter = false;

      if (!bModal_)
      {
        CommandPiper piper = CreateCommandPiperMgd();
        if (toolBarClick_)
        {
          piper.LayerFilterNewGroup(proxy.Name, null);
        }
        else
        {
          piper.LayerFilterNewGroup(proxy.Name, parentName);
        }
        piper.Send();
      }

      // Label editing starts on the selected node so the user can rename the new group right away.
      activeFiltersTree_.SelectedNode.BeginEdit();
    }

    private void ID_MENUITEM_TREECTX_NEWGROUP_Update(object sender, UpdateUIEventArgs e)
    {
      if (e.ToolbarUpdate)
      {
        e.Enabled = true;
        return;
      }

      // they should only be able to add groups or nest them at the top level
      if (activeFiltersTree_.SelectedNodes.Count == 1)
      {
        if (((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter is LayerGroup ||
            ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter.Parent == null)
        {
          e.Enabled = true;
          return;
        }
      }
      e.Enabled = false;
    }

    private void ID_MENUITEM_TREECTX_RENAME_Click(object sender, System.EventArgs e)
    {
      activeFiltersTree_.SelectedNode.BeginEdit();
    }

    private void ID_MENUITEM_TREECTX_RENAME_Update(object sender, UpdateUIEventArgs e)
    {
      // Requires exactly one selected node whose filter allows renaming.
      if (activeFiltersTree_.SelectedNodes.Count == 1 &&
          ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter.AllowRename)
      {
        e.Enabled = true;
      }
      else
      {
        e.Enabled = false;
      }
    }

    private void ID_MENUITEM_TREECTX_DELETE_Click(object sender, System.EventArgs e)
    {
      ArrayList arr = new ArrayList();
      // IterateSelectedNodes should be used but it doesn't work as expected...
      TreeNode[] selectedNodes = new TreeNode[activeFiltersTree_.SelectedNodes.Count];
      activeFiltersTree_.SelectedNodes.CopyTo(selectedNodes, 0);
      for (int i = 0; i < selectedNodes.Length; i++)
      {
        // NOTE - We need this because the tree control doesn't properly
        //        update the sibling clones of this selected node.
        //        The following delete call will also remove its clone in the secondary treeview area...
        if (activeFiltersTree_.Contains(selectedNodes[i]))
        {
          LayerFilterProxy filter = (LayerFilterProxy)selectedNodes[i].Tag;
          // Filters that don't allow deletion are skipped without notice. Names are collected only
          // for the modeless command, and every deleted filter is removed from the manager and
          // disposed.
          if (filter.RealFilter.AllowDelete)
          {
            if (!bModal_)
            {
              arr.Add(filter.RealFilter.Name);
            }
            mgr_.RemoveFilterProxy(filter);
            filter.RealFilter.Dispose();
          }
        }
      }
      // In modeless mode one command covers all deleted filters, and it is sent even when the list
      // is empty.
      if (!bModal_)
      {
        CommandPiper piper = this.CreateCommandPiperMgd();
        piper.LayerFilterDelete(arr);
        piper.Send();
      }
    }

    private void ID_MENUITEM_TREECTX_DELETE_Update(object sender, UpdateUIEventArgs e)
    {
      // Enabled if at least one selected filter allows deletion.
      e.Enabled = false;
      foreach (TreeNode node in activeFiltersTree_.SelectedNodes)
      {
        if (((LayerFilterProxy)node.Tag).RealFilter.AllowDelete)
        {
          e.Enabled = true;
          break;
        }
      }
    }

    private void ID_MENUITEM_TREECTX_PROPERTIES_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      // The name is saved before the dialog so a rename in the dialog can be detected.
      string prevName = filter.Name;

      System.Windows.Forms.DialogResult result = ShowFilterPropertiesDialog();
      if (result == System.Windows.Forms.DialogResult.OK)
      {
        if (!bModal_)
        {
          CommandPiper piper = CreateCommandPiperMgd();
          // The rename command goes out first, so the definition edit that follows can refer to
          // the filter's new name.
          if (prevName != filter.Name)
          {
            piper.LayerFilterRename(filter.Name, prevName);
            piper.Send();
          }
          piper.LayerFilterEditPropertyDef(filter.Name, filter.RealFilter.FilterExpression);
          piper.Send();
        }
      }
    }

    private void ID_MENUITEM_TREECTX_PROPERTIES_Update(object sender, UpdateUIEventArgs e)
    {
      // The selected node's Tag is read before the selection count is checked. The item is shown
      // only for one selected filter that is neither a group nor dynamically generated.
      LayerFilter filter = ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter;
      if (activeFiltersTree_.SelectedNodes.Count == 1 &&
          !filter.DynamicallyGenerated &&
          !(filter is LayerGroup))
      {
        e.Visible = true;
        e.Enabled = true;
      }
      else
      {
        e.Enabled = false;
        e.Visible = false;
      }
    }

    private void ID_MENUITEM_TREECTX_SELECTLAYERS_Update(object sender, UpdateUIEventArgs e)
    {
      e.Visible = false;
      e.Enabled = false;

      // Layer selection is offered only for exactly one selected group while the filter is not
      // inverted.
      if (activeFiltersTree_.SelectedNodes.Count == 1 &&
          ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter is LayerGroup && !mgr_.InvertFilter)
      {
        e.Visible = true;
        e.Enabled = true;
      }
    }

    /// <summary>
    /// Prompts the user to select objects and adds the layers of those objects to the current
    /// group; with replace set, the group's contents are replaced. Returns at once when there is no
    /// current view, and does nothing if the selection prompt is not OK.
    /// </summary>
    private void AddOrReplaceLayers(bool replace, string prompt)
    {
      if (mgr_.CurrentView == null) return;
      ArrayList arr = new ArrayList();
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;

      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
      PromptSelectionOptions opts = new PromptSelectionOptions();
      opts.MessageForAdding = prompt;
      PromptSelectionResult results = ed.GetSelection(opts);
      if (results.Status == PromptStatus.OK)
      {
        // If we're replacing the contents of the layer group,
        // remove the existing entries first...
        if (replace && bModal_)
        {
          LayerView view = mgr_.CurrentView;
          // Rows are removed from the last down to the first layer row, so the indexes still to be
          // visited stay valid. The loop stops when the view no longer has a first layer.
          for (int i = view.Count - 1; view.IndexOfFirstLayer >= 0 && i >= view.IndexOfFirstLayer; i--)
          {
            view.RemoveLayer(mgr_.CurrentFilterProxy, (LayerRecord)view[i], false);
          }
        }

        Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
        Transaction tr = null;
        // Only modeless mode opens a transaction; modal mode reads the objects through the
        // transaction manager directly.
        if (!bModal_)
        {
          tr = tm.StartTransaction();
        }

        foreach (ObjectId id in results.Value.GetObjectIds())
        {
          using (Entity ent = (Entity)tm.GetObject(id, OpenMode.ForRead))
          {
            LayerRecord layer = mgr_.MapLayerIdToLayerRecord(ent.LayerId);
            // Layers already in the view are skipped, so modal mode never adds the same layer
            // twice.
            if (mgr_.CurrentView.IndexOf(layer) < 0)
            {
              if (bModal_)
              {
                mgr_.CurrentView.AddLayer(mgr_.CurrentFilterProxy, layer, false);
              }
              else
              {
                arr.Add(layer.Name);
              }
            }
          }
        }

        // In modal mode the filter's cached layer count is invalidated and the view reset so the
        // grid shows the new contents. In modeless mode the transaction is committed and a command
        // is sent only when at least one layer name was collected.
        if (bModal_)
        {
          // invalidate the layer count...
          mgr_.CurrentFilterProxy.FilterRecord.Invalidate();
          mgr_.CurrentView.FireReset();
        }
        else
        {
          tr.Commit();
          if (arr.Count != 0)
          {
            CommandPiper piper = CreateCommandPiperMgd();
            if (replace)
            {
              // A replace command names the group's parent, so it expects the group to have a
              // parent filter.
              piper.LayerFilterEditGroupReplace(
                  mgr_.CurrentFilterProxy.Name,
                  mgr_.CurrentFilterProxy.RealFilter.Parent.Name,
                  arr);
            }
            else
            {
              piper.LayerFilterEditGroup(true, mgr_.CurrentFilterProxy.Name, arr);
            }
            piper.Send();
            // A transient update request follows the command so the manager shows the group's new
            // contents.
            UpdateLayerManagerRequest(RestoreType.kTransient, false);
          }
        }
      }
    }

    private void ID_MENUITEM_TREECTX_SELECTLAYERS_ADD_Click(object sender, System.EventArgs e)
    {
      AddOrReplaceLayers(false, LocalResources.GetString("SelectObjectsForAdd"));
    }

    private void ID_MENUITEM_TREECTX_SELECTLAYERS_REPLACE_Click(object sender, System.EventArgs e)
    {
      AddOrReplaceLayers(true, LocalResources.GetString("SelectObjectsForReplace"));
    }

    private void ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      // In modal mode the filter is replaced by a group holding every layer row in the current
      // view; in modeless mode a single convert command is sent instead.
      if (bModal_)
      {
        LayerGroup group = new LayerGroup();

        foreach (object o in mgr_.CurrentView)
        {
          LayerRecord lr = o as LayerRecord;
          if (lr != null)
          {
            group.LayerIds.Add(lr.ObjectId);
          }
        }

        // remove from the old parent
        // insert to the new parent
        // rename
        // update maps

        LayerFilter oldFilter = filter.RealFilter;
        try
        {
          LayerFilter oldParent = oldFilter.Parent;
          // The old filter is detached from its parent before its children are moved and the group
          // is attached in the same place.
          oldParent.NestedFilters.Remove(oldFilter);

          LayerFilterCollection prevFilters = oldFilter.NestedFilters;
          LayerFilterCollection newFilters = group.NestedFilters;
          // ToList takes a snapshot, because prevFilters is changed inside the loop.
          foreach (LayerFilter item in prevFilters.Cast<LayerFilter>().ToList())
          {
            prevFilters.Remove(item);
            newFilters.Add(item);
          }

          oldParent.NestedFilters.Add(group);
          group.Name = oldFilter.Name;

          // The proxy is pointed at the new group, and its tree node's icons are reset to the
          // group images.
          filter = mgr_.ReplaceFilterForProxy(oldFilter, group);
          // Reset the icons
          if (filter != null)
          {
            int index, selectedIndex;
            mgr_.GetImages(group, filter.TreeNode.TreeView.ImageList, out index, out selectedIndex);
            filter.TreeNode.ImageIndex = index;
            filter.TreeNode.SelectedImageIndex = selectedIndex;
          }
        }
        finally
        {
          // The old filter is disposed even if the swap throws partway through.
          if (oldFilter != null)
          {
            oldFilter.Dispose();
          }
        }
      }
      else
      {
        CommandPiper piper = CreateCommandPiperMgd();
        piper.LayerFilterEditPropertyConvert(filter.Name);
        piper.Send();
      }
    }

    private void ID_MENUITEM_TREECTX_CONVERTFILTERTOGROUP_Update(object sender, UpdateUIEventArgs e)
    {
      // Enabled only for one selected filter that is neither an id filter nor dynamically
      // generated, allows deletion, has a parent that is dynamically generated or an id filter,
      // and has no dynamically generated child.
      e.Enabled = false;
      if (activeFiltersTree_.SelectedNodes.Count != 1)
        return;

      LayerFilter filter = ((LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag).RealFilter;
      if (filter.IsIdFilter || filter.DynamicallyGenerated)
      {
        e.Enabled = false;
        return;
      }

      if (!filter.AllowDelete)
      {
        e.Enabled = false;
        return;
      }

      if (!filter.Parent.DynamicallyGenerated && !filter.Parent.IsIdFilter)
      {
        e.Enabled = false;
        return;
      }

      foreach (LayerFilter child in filter.NestedFilters)
      {
        if (child.DynamicallyGenerated)
        {
          e.Enabled = false;
          return;
        }
      }

      e.Enabled = true;
    }

    private void ID_MENUITEM_TREECTX_VISIBILITY_Update(object sender, UpdateUIEventArgs e)
    {
      // Enabled only when exactly one filter node is selected; the matching Click handlers read
      // SelectedNode.
      e.Enabled = activeFiltersTree_.SelectedNodes.Count == 1;
    }

    private void ID_MENUITEM_TREECTX_VISIBILITY_ON_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      // Sets IsOn to true on the filter's record; the other visibility and lock handlers set their
      // own single flag the same way.
      filter.FilterRecord.IsOn = true;
    }

    private void ID_MENUITEM_TREECTX_VISIBILITY_OFF_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      filter.FilterRecord.IsOn = false;
    }

    private void ID_MENUITEM_TREECTX_VISIBILITY_FROZEN_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      filter.FilterRecord.IsFrozen = true;
    }

    private void ID_MENUITEM_TREECTX_VISIBILITY_THAWED_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      filter.FilterRecord.IsFrozen = false;
    }

    private void ID_MENUITEM_TREECTX_LOCK_Update(object sender, UpdateUIEventArgs e)
    {
      // Like the visibility submenu, this needs exactly one selected filter node.
      e.Enabled = activeFiltersTree_.SelectedNodes.Count == 1;
    }

    private void ID_MENUITEM_TREECTX_LOCK_LOCK_Click(object sender, System.EventArgs e)
    {
      LayerFilterProxy filter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      filter.FilterRecord.IsLocked = true;
    }
    #endregion 'LayerManagerTreeContextMenu'
  }
}
