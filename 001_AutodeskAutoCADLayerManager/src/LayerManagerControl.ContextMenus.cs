/*
 * Handles the context menus of the layer manager's filter tree and layer grid. Most commands pair
 * a Click handler, which does the work, with an Update handler, which sets Enabled or Checked on
 * the UpdateUIEventArgs before the menu shows. When bModal_ is true, the handlers change
 * LayerRecord objects and the manager mgr_ directly. Otherwise they change LayerRecordImmediate
 * properties with SkipSend held true around the write, collect layer names, and send them together
 * through one CommandPiper, IsolateLayer or MergeLayer command. Selected grid rows are turned into
 * records by row index, through gridLayers_.ListManager.List or mgr_.CurrentView.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.PlottingServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.LayerManager
{
  public sealed partial class LayerManagerControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Reads the LayerFilterProxy stored in the selected tree node's Tag and writes false to
    /// IsLocked on that proxy's FilterRecord. A node whose Tag is another type fails the cast.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_LOCK_UNLOCK_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      LayerFilterProxy realFilter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      realFilter.FilterRecord.IsLocked = false;
    }

    /// <summary>
    /// The freeze and thaw tree handlers differ only in the value they write to
    /// ViewportVisibilityCurrent on the selected filter's FilterRecord: true here, false in the
    /// thaw handler.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_VIEWPORT_FREEZE_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      LayerFilterProxy realFilter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      realFilter.FilterRecord.ViewportVisibilityCurrent = true;
    }

    void
    ID_MENUITEM_TREECTX_VIEWPORT_THAW_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      LayerFilterProxy realFilter = (LayerFilterProxy)activeFiltersTree_.SelectedNode.Tag;
      realFilter.FilterRecord.ViewportVisibilityCurrent = false;
    }

    /// <summary>
    /// TileMode true (model space) disables the viewport item outright. Otherwise it needs exactly
    /// one selected node, because the Click handlers read only SelectedNode.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_VIEWPORT_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      if (mgr_.CurrentDatabase.TileMode == true)
      {
        e.Enabled = false;
        return;
      }
      e.Enabled = activeFiltersTree_.SelectedNodes.Count == 1;
    }

    void
    ID_MENUITEM_TREECTX_ISOLATEGROUP_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = activeFiltersTree_.SelectedNodes.Count == 1;
    }

    /// <summary>
    /// Uses the same model-space rule as the viewport item, but with no selection-count check.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      if (mgr_.CurrentDatabase.TileMode == true)
      {
        e.Enabled = false;
        return;
      }
      e.Enabled = true;
    }

    /// <summary>
    /// Walks every layer in the drawing against the current filter. Layers that pass are thawed
    /// globally and get ViewportVisibilityCurrent false. Layers that fail get
    /// ViewportVisibilityCurrent true. An InvalidPropertyValueException is reported for that layer
    /// and the loop goes on, so one bad layer does not stop the rest. ClearErrors resets earlier
    /// error state first.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_ISOLATEGROUP_ACTIVEVIEWPORTONLY_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      mgr_.ClearErrors();
      LayerFilterProxy realFilter = mgr_.CurrentFilterProxy;
      foreach (LayerRecord tr in mgr_.AllLayers)
      {
        try
        {
          if (realFilter.Filter(tr) == true)
          {
            // A matching layer is also thawed globally, not only in the current viewport.
            tr.IsFrozen = false;
            tr.ViewportVisibilityCurrent = false;
          }
          else
          {
            tr.ViewportVisibilityCurrent = true;
          }
        }
        catch (InvalidPropertyValueException badPropValException)
        {
          LayerViewManager.ReportError(badPropValException);
        }
      }
    }

    /// <summary>
    /// Only layers that fail the current filter are touched, and they are frozen. Matching layers
    /// are left as they are, so a matching layer that is already frozen stays frozen.
    /// </summary>
    void
    ID_MENUITEM_TREECTX_ISOLATEGROUP_ALLVIEWPORTS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      mgr_.ClearErrors();
      LayerFilterProxy realFilter = mgr_.CurrentFilterProxy;
      foreach (LayerRecord tr in mgr_.AllLayers)
      {
        try
        {
          if (realFilter.Filter(tr) == false)
          {
            tr.IsFrozen = true;
          }
        }
        catch (InvalidPropertyValueException badPropValException)
        {
          LayerViewManager.ReportError(badPropValException);
        }
      }
    }

    /// <summary>
    /// Starts disabled. It becomes enabled only in modeless mode with at least one selected row,
    /// and only if every in-range selected row is a LayerRecordImmediate. A row holding any other
    /// record returns with the item still disabled. Rows whose index is outside the list are
    /// skipped.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_ISOLATELAYERS_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      if (bModal_)
        return;
      if (gridLayers_.SelectedRows.Count <= 0)
        return;
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (gridRow.Index >= 0 && gridRow.Index < gridLayers_.ListManager.List.Count)
        {
          LayerRecordImmediate layer = gridLayers_.ListManager.List[gridRow.Index]
            as LayerRecordImmediate;
          if (layer == null)
            return;
        }
      }
      e.Enabled = true;
    }

    /// <summary>
    /// Builds one IsolateLayer command covering every layer. A layer is collected with keepLayerOn
    /// true when its name matches a selected row, and false otherwise; the batch is then sent once.
    /// The selection is rescanned for each layer, so the work grows with the layer count times the
    /// selected rows.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_ISOLATELAYERS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      IsolateLayer command = new IsolateLayer(layerMgrCtrlId_, IsFlavor(Flavor.Ribbon), mgr_.CurrentDatabase.TileMode);
      foreach (var item in mgr_.AllLayers)
      {
        LayerRecordImmediate layer = (LayerRecordImmediate)item;
        if (layer != null)
        {
          bool keepLayerOn = false;
          foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
          {
            if (gridRow.Index >= 0 && gridRow.Index < gridLayers_.ListManager.List.Count)
            {
              LayerRecordImmediate selLayer = gridLayers_.ListManager.List[gridRow.Index] as LayerRecordImmediate;
              if (selLayer != null && selLayer.Name == layer.Name)
              {
                keepLayerOn = true;
                break;
              }
            }
          }
          command.Collect(layer, keepLayerOn);
        }
      }
      command.Send();
    }

    /// <summary>
    /// Counts the selected layers that a merge cannot remove: Defpoints, layer 0, the current
    /// layer, and any locked layer. The item is enabled only if at least one selected row is
    /// outside that set. For example, layer 0 plus one unlocked ordinary layer gives 2 selected and
    /// 1 redundant, so the item is enabled. A selected row that is not a LayerRecordImmediate
    /// returns disabled.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_MERGELAYERS_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      if (bModal_)
        return;
      if (gridLayers_.SelectedRows.Count <= 0)
        return;
      int selLayersCount = gridLayers_.SelectedRows.Count;
      int redundLayersCount = 0;
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (gridRow.Index >= 0 && gridRow.Index < gridLayers_.ListManager.List.Count)
        {
          LayerRecordImmediate layer = gridLayers_.ListManager.List[gridRow.Index] as LayerRecordImmediate;
          if (layer == null)
            return;
          bool isLocked = (bool)layer.IsLocked;
          // The casts to Object make the current-layer test a reference comparison, so it matches
          // only the same record instance.
          if (SymbolUtilityServices.GetLayerDefpointsId(layer.Database) == layer.ObjectId ||
              SymbolUtilityServices.GetLayerZeroId(layer.Database) == layer.ObjectId ||
              (Object)layer == (Object)mgr_.CurrentLayer || isLocked)
          {
            redundLayersCount++;
          }
        }
      }
      if (selLayersCount != redundLayersCount)
        e.Enabled = true;
    }

    /// <summary>
    /// Unlike the isolate handler, only layers whose name matches a selected row are collected,
    /// each with true. Unselected layers are not passed to the MergeLayer command at all.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_MERGELAYERS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      MergeLayer command = new MergeLayer(layerMgrCtrlId_, IsFlavor(Flavor.Ribbon), mgr_.CurrentDatabase.TileMode);
      foreach (var item in mgr_.AllLayers)
      {
        LayerRecordImmediate layer = (LayerRecordImmediate)item;
        if (layer != null)
        {
          foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
          {
            if (gridRow.Index >= 0 && gridRow.Index < gridLayers_.ListManager.List.Count)
            {
              LayerRecordImmediate selLayer = gridLayers_.ListManager.List[gridRow.Index] as LayerRecordImmediate;
              if (selLayer != null && selLayer.Name == layer.Name)
              {
                command.Collect(layer, true);
                break;
              }
            }
          }
        }
      }
      command.Send();
    }

    /// <summary>
    /// Shared by several Update handlers. It enables the item when the grid has a current row, that
    /// is, when CurrentRowIndex is zero or more.
    /// </summary>
    private void
    EnableIfListNotEmpty
    (
      UpdateUIEventArgs e
    )
    {
      if (gridLayers_.CurrentRowIndex >= 0)
        e.Enabled = true;
      else
        e.Enabled = false;
    }

    private void
    ID_MENUITEM_LISTCTX_MAKECURRENT_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      gridLayers_.SetCurrentLayer();
    }

    /// <summary>
    /// Begins with the current-row check. An empty ListManager returns with that result. Otherwise
    /// the item also needs exactly one selected row, and the current list item must not be a
    /// FilterRecord. An IndexOutOfRangeException while reading the grid counts as disabled.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_MAKECURRENT_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      EnableIfListNotEmpty(e);
      if (gridLayers_.ListManager.Count <= 0) {
        return;
      }
      if (e.Enabled)
      {
        try
        {
          if (gridLayers_.Rows == null ||
              gridLayers_.Rows.Count == 0 ||
              gridLayers_.SelectedRows.Count != 1 ||
              gridLayers_.ListManager.Current is FilterRecord)
          {
            e.Enabled = false;
          }
        }
        catch (System.IndexOutOfRangeException)
        { 
          e.Enabled = false;
        }
      }
    }

    internal void BeginEditLayerName(int row)
    {
      // The Name column is looked up before the row check, so it must exist even when row is
      // negative; a negative row then does nothing.
      int nameColIndex = gridLayers_.Columns["Name"].Index;
      if (row >= 0)
      {
        gridLayers_.CurrentCell = gridLayers_[nameColIndex, row];
        gridLayers_.BeginEdit(false);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_NEWLAYER_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      // Creating a layer is blocked only in modeless mode while a filter-tree node label is being
      // edited.
      e.Enabled = true;
      if (!bModal_ && activeFiltersTree_.InLabelEdit)
      {
        e.Enabled = false;
      }
    }

    private void
    ID_MENUITEM_LISTCTX_NEWLAYER_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      // bCommaNewLayer is cleared before the new layer is made. The name comes from
      // GetNextUniqueLayerName(0). False selects the plain variant; the frozen-in-all-viewports
      // item passes true.
      bCommaNewLayer = false;
      MakeNewLayer(mgr_.GetNextUniqueLayerName(0), false);
    }

    private void
    ID_MENUITEM_LISTCTX_RENAMELAYER_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      // Starts editing the Name cell of the current row, not of each selected row.
      int nameColIndex = gridLayers_.Columns["Name"].Index;
      int selLayerIndex = gridLayers_.CurrentRowIndex;
      gridLayers_.CurrentCellNoClear(selLayerIndex, nameColIndex);
      gridLayers_.BeginEdit(false);
    }

    private void
    ID_MENUITEM_LISTCTX_RENAMELAYER_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      // Rename needs exactly one selected row. When the current item is a filter row, that
      // filter's AllowRename decides.
      e.Enabled = gridLayers_.SelectedRows.Count == 1;
      if (e.Enabled && gridLayers_.ListManager.Current is FilterRecord)
      {
        FilterRecord record = gridLayers_.ListManager.Current as FilterRecord;
        e.Enabled = record.LayerFilterProxy.RealFilter.AllowRename;
      }
    }


    /// <summary>
    /// Deletes or restores the selected layers. The usage data is regenerated with ShowLayerUsage
    /// forced on before AllowErase is read, then the user's setting is restored. Each selected
    /// layer that allows erasing has IsErased toggled. In modeless mode the newly erased names are
    /// removed from the manager and sent in one LayerDelete command. Afterwards the number of
    /// candidates is compared with the number deleted, to warn about layers that were kept.
    /// </summary>
    private void ID_MENUITEM_LISTCTX_DELETELAYER_Click(object sender, System.EventArgs e)
    {
      if (CheckIfBlockedAndShowUnableToModifyWarning(true))
        return;

      bool showUsage = mgr_.ShowLayerUsage;
      mgr_.ShowLayerUsage = true;
      GenerateLayerUsageData();
      mgr_.ShowLayerUsage = showUsage;

      DataGridViewSelectedRowCollection selRows = gridLayers_.SelectedRows;

      // numCandidateLayers counts selected layers that were not already erased. numRedundantLayers
      // counts the ones this call erased in modeless mode, or the ones erased after the toggle in
      // modal mode.
      int numRedundantLayers = 0;
      int numCandidateLayers = 0;

      ArrayList redundantLayers = new ArrayList();

      foreach (DataGridViewRow gridRow in selRows)
      {
        if (gridRow.Index >= 0 && gridRow.Index < gridLayers_.ListManager.List.Count)
        {
          LayerRecord layer = gridLayers_.ListManager.List[gridRow.Index] as LayerRecord;
          if (layer != null)
          {
            if (!layer.IsErased)
            {
              ++numCandidateLayers;
            }
            if (layer.AllowErase)
            {
              if (!bModal_ && !layer.IsErased)
              {
                redundantLayers.Add(layer.Name);
                ++numRedundantLayers;
              }
              // SkipSend is true only across the toggle; the deletion reaches the command piper
              // through the LayerDelete batch below.
              if (!bModal_)
                ((LayerRecordImmediate)layer).SkipSend = true;
              // Because this is a toggle, deleting a layer again in modal mode, once it is already
              // marked erased, restores it.
              layer.IsErased = !layer.IsErased;
              if (!bModal_)
                ((LayerRecordImmediate)layer).SkipSend = false;
            }
            // In modal mode the count is taken after the toggle, so a layer restored by the toggle
            // is not counted.
            if (bModal_ && layer.IsErased)
            {
              ++numRedundantLayers;
            }
          }
        }
      }

      foreach (string layer in redundantLayers)
      {
        mgr_.RemoveLayer(layer);
      }

      if (!bModal_)
      {
        CommandPiper command = CreateCommandPiperMgd();
        command.LayerDelete(redundantLayers);
        command.Send();
      }

      // Example: three candidates with two deleted gives numKeptLayers 1, and the warning gets (1,
      // 3). A single candidate that was not deleted shows the single-layer message instead. With
      // no candidates, both counts are 0 and nothing is shown.
      if (numCandidateLayers != numRedundantLayers)
      {
        int numKeptLayers = numCandidateLayers - numRedundantLayers;
        if (numKeptLayers == 1 && numCandidateLayers == 1)
        {
          mgr_.ShowMessage(LayerViewManager.LayerMessageType.kSingleLayerNotDeleted);
        }
        else if (numCandidateLayers > 1)
        {
          mgr_.ShowDeleteLayerWarning(numKeptLayers, numCandidateLayers);
        }
        this.Focus();
      }
    }

    private void
    ID_MENUITEM_LISTCTX_DELETELAYER_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      // Rows are matched to CurrentView items by position. The loop stops at the shorter of the
      // two, and the first selected LayerRecord enables the item.
      for (int rowIdx = 0; rowIdx < mgr_.CurrentView.Count && rowIdx < gridLayers_.Rows.Count; rowIdx++)
      {
        if (gridLayers_.Rows[rowIdx].Selected && (mgr_.CurrentView[rowIdx] is LayerRecord))
        {
          e.Enabled = true;
          return;
        }
      }
    }

    /// <summary>
    /// Marks each selected layer that is not yet reconciled as reconciled. Modal sets the flag
    /// directly. Modeless sets it with SkipSend held true and collects the names for one
    /// LayerReconcile command. ShowHideUnreconciledFilter then updates the unreconciled filter's
    /// presence.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_RECONCILELAYER_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      ArrayList reconciledLayers = new ArrayList();

      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        object layerRecObj = gridLayers_.ListManager.List[gridRow.Index];
        if ((layerRecObj is LayerRecord) && !((LayerRecord)layerRecObj).IsReconciled)
        {
          if (bModal_)
          {
            ((LayerRecord)layerRecObj).IsReconciled = true;
          }
          else
          {
            LayerRecordImmediate layer = layerRecObj as LayerRecordImmediate;
            if (layer != null)
            {
              layer.SkipSend = true;
              layer.IsReconciled = true;
              layer.SkipSend = false;
              reconciledLayers.Add(layer.Name);
            }
          }
        }
      }

      if (!bModal_)
      {
        CommandPiper command = CreateCommandPiperMgd();
        command.LayerReconcile(reconciledLayers);
        command.Send();
        ShowHideUnreconciledFilter();
      }
    }

    /// <summary>
    /// Scrolls the grid fully right so the Description column comes into view. DoEvents lets the
    /// scroll be processed before the current cell moves to that column and editing starts.
    /// </summary>
    private void ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION_Click(object sender, System.EventArgs e)
    {
      LayerGridTextColumn column = (LayerGridTextColumn)gridLayers_.Columns["Description"];
      gridLayers_.InvokeScroll(
        gridLayers_.HorizontalScrollBar,
        new ScrollEventArgs(ScrollEventType.Last, gridLayers_.HorizontalScrollBar.Maximum));
      System.Windows.Forms.Application.DoEvents();
      gridLayers_.CurrentCellNoClear(gridLayers_.CurrentRowIndex, column.Index);
      gridLayers_.BeginEdit(false);
    }

    private void
    ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      // Needs a current row and a visible Description column. The cast below assumes the item at
      // that index in CurrentView is an AbstractRecord.
      if (gridLayers_.CurrentRowIndex < 0 || !gridLayers_.Columns["Description"].Visible)
        return;
      if (gridLayers_.Rows[gridLayers_.CurrentRowIndex].Selected &&
          ((AbstractRecord)mgr_.CurrentView[gridLayers_.CurrentRowIndex]).Description != null)
      {
        e.Enabled = true;
      }
    }

    /// <summary>
    /// Scans rows from last to first and collects the selected LayerRecords. Removal from the
    /// current group filter happens in a second loop, after the scan. Then the filter record is
    /// invalidated and the view reset so the grid reloads. In modeless mode the names go out in one
    /// LayerFilterEditGroup command with false as its first argument.
    /// </summary>
    private void ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER_Click(object sender, System.EventArgs e)
    {
      ArrayList layersForCommand = new ArrayList();
      ArrayList recordsForRemove = new ArrayList();

      for (int i = gridLayers_.ListManager.Count - 1; i >= 0; --i)
      {
        if (gridLayers_.Rows[i].Selected)
        {
          LayerRecord record = gridLayers_.ListManager.List[i] as LayerRecord;
          if (record != null)
          {
            recordsForRemove.Add(record);
            if (!bModal_)
            {
              layersForCommand.Add(record.Name);
            }
          }
        }
      }
      foreach (LayerRecord record in recordsForRemove)
      {
        mgr_.CurrentView.RemoveLayer(mgr_.CurrentFilterProxy, record, false);
      }
      mgr_.CurrentFilterProxy.FilterRecord.Invalidate();
      mgr_.CurrentView.FireReset();

      if (!bModal_)
      {
        CommandPiper command = CreateCommandPiperMgd();
        command.LayerFilterEditGroup(false, mgr_.CurrentFilterProxy.Name, layersForCommand);
        command.Send();
      }
    }

    private void
    ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      EnableIfListNotEmpty(e);
      // On top of the current-row check, the current filter must be a LayerGroup and must not be
      // inverted.
      if ((mgr_.CurrentFilterProxy.RealFilter as LayerGroup) == null ||
           mgr_.InvertFilter == true)
      {
        e.Enabled = false;
      }
    }

    /// <summary>
    /// Resets overrides on the selected layers in modal mode. A null property clears every
    /// overridden property. Otherwise the single property name comes from the Tag of the OVERRIDE
    /// menu item. allViewports chooses between all viewports and only
    /// ViewportManager.RealViewportId. Each changed row is repainted, and ShowHideVPOverridesFilter
    /// refreshes the overrides filter.
    /// </summary>
    private void ResetVPOverrides(bool allViewports, bool allProperties)
    {
      if (mgr_.CurrentView == null)
        return;
      String property = null;
      if (!allProperties)
      {
        property = (String)ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag;
      }
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
        {
          LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
          if (allViewports)
          {
            mgr_.ViewportManager.SetIsOverridenInAllViewports(layer, property, false);
          }
          else
          {
            mgr_.ViewportManager.SetIsOverriden(mgr_.ViewportManager.RealViewportId, layer, property, false);
          }
          gridLayers_.InvalidateRow(gridRow.Index);
        }
      }
      ShowHideVPOverridesFilter();
    }

    /// <summary>
    /// Resets every property on every layer in the drawing in modal mode, not only the displayed
    /// rows. Each layer is made writable first, the whole grid is repainted, and IsSettingsChanged
    /// is set.
    /// </summary>
    private void ResetVPOverrides(bool allViewports)
    {
      foreach (LayerRecord layer in mgr_.AllLayers)
      {
        layer.AssureWriteEnabled();
        if (allViewports)
        {
          mgr_.ViewportManager.SetIsOverridenInAllViewports(layer, null, false);
        }
        else
        {
          mgr_.ViewportManager.SetIsOverriden(mgr_.ViewportManager.RealViewportId, layer, null, false);
        }
      }
      gridLayers_.Invalidate();
      ShowHideVPOverridesFilter();
      IsSettingsChanged = true;
    }

    /// <summary>
    /// Resets one layer locally through the ...Modeless calls of ViewportManager. SkipSend is held
    /// true meanwhile, because the caller sends one VplayerRemoveOverrides command for all the
    /// layers it handles.
    /// </summary>
    void setOverridden(bool allViewports, LayerRecord lr, String property)
    {
      LayerRecordImmediate layer = (LayerRecordImmediate)lr;
      if (layer != null)
      {
        layer.SkipSend = true;
        if (allViewports)
        {
          mgr_.ViewportManager.ResetIsOverridenInAllViewportsModeless(lr, property);
        }
        else
        {
          mgr_.ViewportManager.ResetIsOverridenModeless(mgr_.ViewportManager.RealViewportId, lr, property);
        }
        layer.SkipSend = false;
      }
    }

    /// <summary>
    /// Modeless counterpart of the reset. allLayers takes every grid row instead of the selected
    /// rows; allVPs and allProps act as in the modal version. Each layer is reset locally and its
    /// name collected. Then one command carries the property (null for all properties), allVPs and
    /// the names.
    /// </summary>
    private void ResetVPOverridesModeless(bool allLayers, bool allVPs, bool allProps)
    {
      if (mgr_.CurrentView == null)
        return;

      String property = null;
      if (!allProps)
      {
        property = (String)ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag;
      }

      ArrayList layersForCommand = new ArrayList();

      if (allLayers)
      {
        foreach (DataGridViewRow gridRow in gridLayers_.Rows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            layersForCommand.Add(layer.Name);

            setOverridden(allVPs, layer, property);
            gridLayers_.InvalidateRow(gridRow.Index);
          }
        }
      }
      else
      {
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            layersForCommand.Add(layer.Name);

            setOverridden(allVPs, layer, property);
            gridLayers_.InvalidateRow(gridRow.Index);
          }
        }
      }

      CommandPiper command = CreateCommandPiperMgd();
      command.VplayerRemoveOverrides(property, allVPs, layersForCommand);
      command.Send();
    }

    /// <summary>
    /// The six reset items map to flags. For example, OVERRIDE_CURRENTVP is selected layers,
    /// current viewport, one property, and LAYERS_ALLVPS is all layers, all viewports, all
    /// properties. Modal calls ResetVPOverrides; modeless calls ResetVPOverridesModeless.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_CURRENTVP_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(false, false);
      }
      else
      {
        ResetVPOverridesModeless(false, false, false);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE_ALLVPS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(true, false);
      }
      else
      {
        ResetVPOverridesModeless(false, true, false);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_CURRENTVP_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(false, true);
      }
      else
      {
        ResetVPOverridesModeless(false, false, true);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYER_ALLVPS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(true, true);
      }
      else
      {
        ResetVPOverridesModeless(false, true, true);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_CURRENTVP_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(false);
      }
      else
      {
        ResetVPOverridesModeless(true, false, true);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_LAYERS_ALLVPS_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        ResetVPOverrides(true);
      }
      else
      {
        ResetVPOverridesModeless(true, true, true);
      }
    }

    private void
    ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      // Same as the new-layer item, except MakeNewLayer receives true.
      bCommaNewLayer = false;
      MakeNewLayer(mgr_.GetNextUniqueLayerName(0), true);
    }

    /// <summary>
    /// In modal mode, each selected layer goes to FreezeLayerInAllViewports with true; then
    /// IsSettingsChanged and FreeVPCache are set. In modeless mode, names and ObjectIds are
    /// collected, each immediate layer gets ForceSyncOnce, and one VplayerFrozen command with
    /// FrozenVP is sent.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            mgr_.ViewportManager.FreezeLayerInAllViewports(layer, true);
          }
        }
        IsSettingsChanged = true;
        mgr_.FreeVPCache = true;
      }
      else
      {
        ArrayList layersArr = new ArrayList();
        ObjectIdCollection layerIds = new ObjectIdCollection();
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            layersArr.Add(layer.Name);
            layerIds.Add(layer.ObjectId);
            LayerRecordImmediate layerImmed = (LayerRecordImmediate)layer;
            if (layerImmed != null)
            {
              layerImmed.ForceSyncOnce = true;
            }
          }
        }
        CommandPiper command = CreateCommandPiperMgd();
        command.VplayerFrozen(true, CommandPiper.VPType.FrozenVP, layersArr, layerIds);
        command.Send();
      }
    }

    /// <summary>
    /// Enabled as soon as any selected row is a LayerRecord. The other freeze item and the thaw
    /// item use the same rule.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_FREEZELAYERINALLVPBUTCURRENT_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
        {
          e.Enabled = true;
          break;
        }
      }
    }

    /// <summary>
    /// Modal passes false to FreezeLayerInAllViewports and sets ViewportVisibilityDefault true for
    /// each layer; unlike the variant above, it does not set IsSettingsChanged. Modeless writes
    /// ViewportVisibilityCurrent true locally under SkipSend, then sends VplayerFrozen(true,
    /// FrozenAll) with the names and ids.
    /// </summary>
    private void
    ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      if (bModal_)
      {
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            mgr_.ViewportManager.FreezeLayerInAllViewports(layer, false);
            layer.ViewportVisibilityDefault = true;
          }
        }
        mgr_.FreeVPCache = true;
      }
      else
      {
        ArrayList layersArr = new ArrayList();
        ObjectIdCollection layerIds = new ObjectIdCollection();
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            layersArr.Add(layer.Name);
            layerIds.Add(layer.ObjectId);
            LayerRecordImmediate layerImmed = (LayerRecordImmediate)layer;
            if (layerImmed != null)
            {
              layerImmed.SkipSend = true;
              layerImmed.ViewportVisibilityCurrent = true;
              layerImmed.SkipSend = false;
            }
          }
        }
        CommandPiper command = CreateCommandPiperMgd();
        command.VplayerFrozen(true, CommandPiper.VPType.FrozenAll, layersArr, layerIds);
        command.Send();
      }
    }

    private void
    ID_MENUITEM_LISTCTX_FREEZELAYERINALLVP_Update(
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Enabled = false;
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
        {
          e.Enabled = true;
          break;
        }
      }
    }

    /// <summary>
    /// Mirrors the freeze-all item. Modal thaws each layer and sets ViewportVisibilityDefault
    /// false. Modeless writes ViewportVisibilityCurrent false locally and sends
    /// VplayerFrozen(false, FrozenAll).
    /// </summary>
    private void ID_MENUITEM_LISTCTX_THAWLAYERINALLVP_Click(object sender, System.EventArgs e)
    {
      if (bModal_)
      {
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            mgr_.ViewportManager.ThawLayerInAllViewports(layer);
            layer.ViewportVisibilityDefault = false;
          }
        }
        mgr_.FreeVPCache = true;
      }
      else
      {
        ArrayList layersArr = new ArrayList();
        ObjectIdCollection layerIds = new ObjectIdCollection();
        foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
        {
          if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
          {
            LayerRecord layer = mgr_.CurrentView[gridRow.Index] as LayerRecord;
            layersArr.Add(layer.Name);
            layerIds.Add(layer.ObjectId);
            LayerRecordImmediate layerImmed = (LayerRecordImmediate)layer;
            if (layerImmed != null)
            {
              layerImmed.SkipSend = true;
              layerImmed.ViewportVisibilityCurrent = false;
              layerImmed.SkipSend = false;
            }
          }
        }
        CommandPiper command = CreateCommandPiperMgd();
        command.VplayerFrozen(false, CommandPiper.VPType.FrozenAll, layersArr, layerIds);
        command.Send();
      }
    }

    private void ID_MENUITEM_LISTCTX_THAWLAYERINALLVP_Update(object sender, UpdateUIEventArgs e)
    {
      e.Enabled = false;
      foreach (DataGridViewRow gridRow in gridLayers_.SelectedRows)
      {
        if (mgr_.CurrentView[gridRow.Index] is LayerRecord)
        {
          e.Enabled = true;
          break;
        }
      }
    }

    private void ID_MENUITEM_LISTCTX_SELECTALL_Click(object sender, System.EventArgs e)
    {
      gridLayers_.SelectAll();
    }
    
    private void ID_MENUITEM_LISTCTX_SELECTALL_Update(object sender, UpdateUIEventArgs e)
    {
      EnableIfListNotEmpty(e);
    }

    private void ID_MENUITEM_LISTCTX_CLEARALL_Click(object sender, System.EventArgs e)
    {
      gridLayers_.ClearSelection();
    }

    private void ID_MENUITEM_LISTCTX_CLEARALL_Update(object sender, UpdateUIEventArgs e)
    {
      EnableIfListNotEmpty(e);
    }

    private void ID_MENUITEM_LISTCTX_INVERTSELECTION_Click(object sender, System.EventArgs e)
    {
      gridLayers_.InvertSelection();
    }

    private void ID_MENUITEM_LISTCTX_INVERTSELECTION_Update(object sender, UpdateUIEventArgs e)
    {
      EnableIfListNotEmpty(e);
    }

    private void
    ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      // Selects every row, then clears the current layer's row. If that row was also the grid's
      // current row, MoveSelectionAwayFromCurrent moves the current cell off it. FindItem has to
      // find the layer; the Update handler checks that first.
      gridLayers_.SelectAll();
      int currIndex = gridLayers_.FindItem(mgr_.CurrentLayer);
      gridLayers_.Rows[currIndex].Selected = false;
      if (currIndex == gridLayers_.CurrentRowIndex)
      {
        gridLayers_.MoveSelectionAwayFromCurrent();
      }
    }

    private void
    ID_MENUITEM_LISTCTX_SELECTALLBUTCURRENT_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      // Disabled when the current layer is not among the displayed rows, for example when the
      // active filter hides it.
      if (gridLayers_.FindItem(mgr_.CurrentLayer) < 0)
      {
        e.Enabled = false;
        return;
      }
      e.Enabled = true;
    }

    private void CheckBoxInvert_CheckedChanged(object sender, System.EventArgs e)
    {
      // The checkbox feeds InvertFilter. The menu item below only toggles the checkbox, so both
      // paths pass through this handler.
      mgr_.InvertFilter = activeInvertCheckbox_.Checked;
    }

    private void
    ID_MENUITEM_LISTCTX_INVERTLAYERFILTER_Click
    (
      object sender,
      System.EventArgs e
    )
    {
      activeInvertCheckbox_.Checked = !activeInvertCheckbox_.Checked;
    }

    private void
    ID_MENUITEM_LISTCTX_INVERTLAYERFILTER_Update
    (
      object sender,
      UpdateUIEventArgs e
    )
    {
      e.Checked = mgr_.InvertFilter;
    }

    /// <summary>
    /// Opens the settings dialog, which is created once and reused. In modeless mode it must first
    /// get a document lock. If that fails, including a NullReferenceException from the document
    /// lookup, it returns without showing anything. The lock is released in finally, even if the
    /// dialog throws. On OK, the layer usage choice is applied, modal mode marks its settings as
    /// changed, and the manager is updated and the grid repainted.
    /// </summary>
    public void Settings()
    {
      if (CheckIfBlockedAndShowUnableToModifyWarning(true))
        return;

      if (dlgSettings_ == null)
      {
        dlgSettings_ = new LayerSettingDialog();
      }
      DocumentLock docLock = null;
      if (!bModal_)
      {
        try
        {
          docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(mgr_.CurrentDatabase).LockDocument();
        }
        catch (System.NullReferenceException)
        {
        }
        if (docLock == null)
          return;
      }
      DialogResult dlgResult;
      try
      {
        dlgResult =
          Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this,
                                      dlgSettings_,
                                      true);
      }
      finally
      {
        if (docLock != null)
          docLock.Dispose();
      }
      if (dlgResult == DialogResult.OK)
      {
        ShowLayerUsage(dlgSettings_.checkBoxLayerUsage_.Checked);
        if (bModal_)
          IsSettingsChanged = true;
        UpdateLayerManager(RestoreType.kNone, false);
        gridLayers_.Invalidate();
      }
    }

    /// <summary>
    /// Reads a system variable cast to short. An AutoCAD runtime exception leaves defaultValue as
    /// the result and is handed back through re; other exception types propagate to the caller.
    /// </summary>
    static private short GetShortSysVar(string name, short defaultValue, ref Autodesk.AutoCAD.Runtime.Exception re)
    {
      short syslockfade = defaultValue;
      try
      {
        syslockfade = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(name);
      }
      catch (Autodesk.AutoCAD.Runtime.Exception e)
      {
        re = e;
      }
      return syslockfade;
    }
  }
}
