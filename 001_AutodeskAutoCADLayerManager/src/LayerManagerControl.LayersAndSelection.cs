/*
 * Handles saving and restoring the layer grid's layout, creating new layers, checking whether
 * layer edits are blocked, and two events that host code subscribes to. Persistence writes or
 * reads the split position, the filter tree's visibility and each column's width, visibility,
 * order and freeze state. These go under a column subsection chosen by tile mode, and reading
 * falls back to resource defaults. MakeNewLayer first runs the blocking check; it then edits the
 * layer manager directly when modal, or pipes template and group commands to the host otherwise.
 * TemporaryAppState keeps a static sorted registry of states keyed by command name.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.LayerManager
{

  public sealed partial class LayerManagerControl : UserControl
  {
    /// <summary>
    /// This is used to distinguish various instances of the
    /// LayerManagerControl, and to give each a unique Id
    /// </summary>
    private static int nextLayerMgrCtrlId_ = 1;
    private static int MinTreeViewWidth = 100;

    /// <summary>
    /// Members are distinct bits, so they can be combined; for example Modeless | Ribbon has the
    /// value 6.
    /// </summary>
    [Flags]
    public enum Flavor
    {
      Modal = 1,
      Modeless = 2,
      Ribbon = 4
    }
    public enum RestoreType
    {
      kNone,
      kTransient,
      kPersistent
    }

    public class TemporaryAppState
    {
      /// <summary>
      /// Only states built with a command name are registered, so the unnamed states such as
      /// kNormal are never returned; an unknown name gives null.
      /// </summary>
      internal static LayerManagerControl.TemporaryAppState GetState(string str)
      {
        LayerManagerControl.TemporaryAppState aPPState = null;
        if (commands_.TryGetValue(str, out aPPState))
          return aPPState;
        return null;
      }

      /// <summary>
      /// Returns the registered state for cmd when there is one, otherwise builds a new state,
      /// which registers itself in its constructor; a repeated name yields the same instance.
      /// </summary>
      internal static LayerManagerControl.TemporaryAppState AddHideCommnad(string cmd)
      {
        LayerManagerControl.TemporaryAppState wpfPanelHelper = null;

        if (commands_.TryGetValue(cmd, out wpfPanelHelper))
          return wpfPanelHelper;

        return new LayerManagerControl.TemporaryAppState(cmd);
      }

      private TemporaryAppState()
      { }

      /// <summary>
      /// SortedList.Add throws on a duplicate key, so a second construction with the same command
      /// would fail; AddHideCommnad checks the list first for that reason.
      /// </summary>
      private TemporaryAppState(string cmd) 
      {
        command_ = cmd;
        commands_.Add(command_, this);
      }

      private string command_;
      /// <summary>
      /// Static initializers run in textual order, so this list exists before the named instances
      /// below register themselves in it. The capacity of 16 is only an initial size.
      /// </summary>
      private static System.Collections.Generic.SortedList
         <string, LayerManagerControl.TemporaryAppState> commands_ =
            new System.Collections.Generic.SortedList
               <string, LayerManagerControl.TemporaryAppState>(16);

      internal static TemporaryAppState kNormal = new TemporaryAppState();
      internal static TemporaryAppState k0Doc = new TemporaryAppState();
      internal static TemporaryAppState kPlot = new TemporaryAppState();
      internal static TemporaryAppState kPublish = new TemporaryAppState();

      /// <summary>
      /// Each of these is added to commands_ during type initialization, so GetState can find it by
      /// its command string.
      /// </summary>
      internal static TemporaryAppState kRenderExposure = new TemporaryAppState("RENDER");
      internal static TemporaryAppState kRender = new TemporaryAppState("RENDEREXPOSURE");
      internal static TemporaryAppState k3dOrbit = new TemporaryAppState("3DORBIT");
      internal static TemporaryAppState k3dWalk = new TemporaryAppState("3DWALK");
      internal static TemporaryAppState k3dFly = new TemporaryAppState("3DFLY");
      internal static TemporaryAppState k3dSwivel = new TemporaryAppState("3DSWIVEL");
      internal static TemporaryAppState k3dCorbit = new TemporaryAppState("3DCORBIT");
      internal static TemporaryAppState k3dForbit = new TemporaryAppState("3DFORBIT");
      internal static TemporaryAppState k3dDistance = new TemporaryAppState("3DDISTANCE");
      internal static TemporaryAppState k3dZoom = new TemporaryAppState("3DZOOM");
      internal static TemporaryAppState k3dPan = new TemporaryAppState("3DPAN");
      internal static TemporaryAppState kNavswheel = new TemporaryAppState("NAVSWHEEL");
    }

    // Event-related code

    public class DbObjectUpdatedEventArgs : EventArgs
    {
      /// <summary>
      /// UpdateLayerManager starts false; a handler sets it to ask for a refresh of the layer
      /// manager.
      /// </summary>
      public DbObjectUpdatedEventArgs(DBObject obj)
      {
        obj_ = obj;
        bUpdateLayerManager_ = false;
      }
      private bool bUpdateLayerManager_;
      private DBObject obj_;

      public DBObject DbObject
      {
        get { return obj_; }
        set { obj_ = value; }
      }

      public bool UpdateLayerManager
      {
        get { return bUpdateLayerManager_; }
        set { bUpdateLayerManager_ = value; }
      }
    }
    private EventHandler<DbObjectUpdatedEventArgs> dbObjectUpdated_;

    public event EventHandler<DbObjectUpdatedEventArgs>
      DbObjectUpdated
    {
      // Lock-free subscribe: it combines the handler with a snapshot of the field and stores the
      // result only if the field still holds that snapshot, retrying otherwise, so concurrent
      // subscribers are not lost.
      add
      {
        EventHandler<DbObjectUpdatedEventArgs> handler = dbObjectUpdated_;
        EventHandler<DbObjectUpdatedEventArgs> handler2;
        do
        {
          handler2 = handler;
          EventHandler<DbObjectUpdatedEventArgs> tmp =
            (EventHandler<DbObjectUpdatedEventArgs>)Delegate.Combine(handler2, value);
          handler =
            Interlocked.CompareExchange(ref dbObjectUpdated_, tmp, handler2);
        }
        while (handler != handler2);
      }
      // Same compare-and-swap loop as add; removing a handler that is not subscribed leaves the
      // delegate unchanged.
      remove
      {
        EventHandler<DbObjectUpdatedEventArgs> handler = dbObjectUpdated_;
        EventHandler<DbObjectUpdatedEventArgs> handler2;
        do
        {
          handler2 = handler;
          EventHandler<DbObjectUpdatedEventArgs> tmp =
            (EventHandler<DbObjectUpdatedEventArgs>)Delegate.Remove(handler2, value);
          handler =
            Interlocked.CompareExchange(ref dbObjectUpdated_, tmp, handler2);
        }
        while (handler != handler2);
      }
    }

    /// <summary>
    /// Row index -1 addresses the column header cells, so each header is repainted after a
    /// small-increment scroll.
    /// </summary>
    private void gridLayers_Scroll(object sender, ScrollEventArgs args)
    {
      if (args.Type == ScrollEventType.SmallIncrement)
      {
        for (int ix = 0; ix < gridLayers_.Columns.Count; ix++)
          gridLayers_.InvalidateCell(ix, -1);
      }
    }

    /// <summary>
    /// Opens the subsection named by the parent's ConfigSectionName, creating it first when pref
    /// does not contain it.
    /// </summary>
    internal IConfigurationSection GetConfigSection(IConfigurationSection pref)
    {
      if (!pref.Contains(parent_.ConfigSectionName))
        return pref.CreateSubsection(parent_.ConfigSectionName);

      return pref.OpenSubsection(parent_.ConfigSectionName);
    }

    /// <summary>
    /// True only while Persistence is loading settings, so other code can tell a restore apart from
    /// a user change.
    /// </summary>
    internal bool IsConfiguringFromRegistry { get { return isConfiguringFromRegistry_; } }

    // persistence section

    internal void
      Persistence(bool bSave, IConfigurationSection pref)
    {
      // Property keys are the column's DataPropertyName plus a suffix; for example, a column bound
      // to "Name" is stored as NameWidth, NameVisible, NameIndex and NameFrozen.
      if (bSave)
      {
        pref.WriteProperty("SplitPosition", SplitPosition);
        pref.WriteProperty("ShowFilterTree", IsFilterTreeVisible);

        // Layer column section: this defines the look
        // of the switch columns

        string columnSetName =
          bTileMode_ ? globalColumnSets_ : viewportColumnSets_;

        // Tile mode uses globalColumnSets_ and other modes use viewportColumnSets_, so each mode
        // keeps its own column layout.
        using (IConfigurationSection lmcCols =
          pref.CreateSubsection(columnSetName))
        {
          foreach (DataGridViewColumn col in gridLayers_.Columns)
          {
            string s = col.DataPropertyName;
            lmcCols.WriteProperty(s + "Width", col.Width);
            lmcCols.WriteProperty(s + "Visible", col.Visible);
            lmcCols.WriteProperty(s + "Index", col.DisplayIndex);
            lmcCols.WriteProperty(s + "Frozen", col.Frozen);
          }
        }
      }
      else
      {
        isConfiguringFromRegistry_ = true;

        // When the tree is shown, the split position is applied before expanding; when it is
        // hidden, the tree is collapsed first and the position applied afterwards.
        if ((bool)pref.ReadProperty(
              "ShowFilterTree", IsFilterTreeVisible))
        {
          SplitPosition =
            (int)pref.ReadProperty("SplitPosition", SplitPosition);

          ExpandFiltersTree(true);
        }
        else
        {
          ExpandFiltersTree(false);
          SplitPosition =
            (int)pref.ReadProperty("SplitPosition", SplitPosition);
        }

        // switch column section: this defines the visibility,
        // ordering, of the switch columns

        string columnSection =
          bTileMode_ ? globalColumnSets_ : viewportColumnSets_;

        // Checked before CreateSubsection, which would make the section exist; the result decides
        // whether the Name column is frozen by default.
        bool bAltSubEntryPresent = pref.ContainsSubsection(columnSection);
        using (IConfigurationSection lmcCols = pref.CreateSubsection(columnSection))
        {
          string defWidthRes = "LayerDefaultColumnWidth_";
          string defVisRes = "LayerDefaultColumnVisible_";
          string defIndexRes = "LayerDefaultColumnIndex_";
          // Column adjustment is suppressed and any existing freeze is cleared, so at most one
          // column ends up frozen once the loop finishes.
          gridLayers_.DisableAdjustColumn = true;
          gridLayers_.UnfreezeColumn();
          int iColumns = gridLayers_.ColumnCount;
          DataGridViewColumn toFreeze = null;
          int iLastIndex = -1;
          foreach (DataGridViewColumn col in gridLayers_.Columns)
          {
            string s = col.DataPropertyName;
            // Fill columns ignore stored values and are made visible and placed last.
            if (col.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
            {
              try
              {
                // Defaults come from resources keyed by prefix plus property name, such as
                // LayerDefaultColumnWidth_Name; a missing or unparsable resource throws and falls
                // into the catch below.
                int iDef = int.Parse(LocalResources.GetString(defWidthRes + s));
                col.Width = (int)lmcCols.ReadProperty(s + "Width", iDef);
                bool bDef = bool.Parse(LocalResources.GetString(defVisRes + s));
                col.Visible = (bool)lmcCols.ReadProperty(s + "Visible", bDef);

                int iPos = int.Parse(LocalResources.GetString(defIndexRes + s));
                iPos = (int)lmcCols.ReadProperty(s + "Index", iPos);
                // An out-of-range index is clamped; with 10 columns, a stored index of 12 becomes
                // 8.
                col.DisplayIndex = iPos < iColumns ? iPos : iColumns - 2;

                bool bfree = false;
                if (!bAltSubEntryPresent && s == "Name")
                  bfree = true;

                // A stored Frozen value overrides the default; the Name column defaults to frozen
                // only when no saved column section existed.
                bfree = (bool)lmcCols.ReadProperty(s + "Frozen", bfree);
                if (bfree)
                {
                  // Among frozen columns whose default visibility is true, the one with the
                  // highest position wins; for example, candidates at positions 1 and 3 leave the
                  // column at 3 frozen.
                  if (bDef && iPos > iLastIndex)
                  {
                    toFreeze = col;
                    iLastIndex = iPos;
                  }
                }
              }
              catch (System.Exception)
              {
                // When any default or stored value fails, the column falls back to being visible
                // and placed last.
                col.Visible = true;
                col.DisplayIndex = iColumns - 1;
              }
            }
            else
            {
              col.Visible = true;
              col.DisplayIndex = iColumns - 1;
            }
          }
          if (toFreeze != null)
            gridLayers_.FreezeColumn(toFreeze);
          gridLayers_.DisableAdjustColumn = false;
          // Runs after adjustment is re-enabled, so the grid can recompute its width from the
          // restored columns.
          gridLayers_.EnsureFullWidth();
        }

        isConfiguringFromRegistry_ = false;
        gridLayers_.Invalidate();
      }
    }

    internal bool bLayerAddedInGroup
    {
      get
      {
        return bLayerAddedInGroup_;
      }
      set
      {
        bLayerAddedInGroup_ = value;
      }
    }

    /// <summary>
    /// Empties the list of names already requested through piped commands, which MakeNewLayer uses
    /// to avoid repeating a name.
    /// </summary>
    internal void clearNewLayerNames()
    {
      newLayerNames_.Clear();
    }

    internal void MakeNewLayer(string layerName, bool bMakeFrozen)
    {
      if (mgr_.CurrentView == null)
        return;

      if (CheckIfBlockedAndShowUnableToModifyWarning(true))
        return;

      LayerRecord parentLayer = null;

      // The current row's record acts as parent or template for the new layer; with no current row
      // it stays null.
      if (gridLayers_.CurrentRowIndex >= 0)
      {
        parentLayer =
          mgr_.CurrentView[gridLayers_.CurrentRowIndex] as LayerRecord;
      }

      if (bModal_)
      {
        // In modal use the layer is added directly and parentLayer is reassigned to the new
        // record.
        parentLayer = mgr_.AddNewLayer(parentLayer);

        ShowHideBuiltInFilterProxy(DisplayFilter.Unreconciled);

        mgr_.CurrentView.InvalidateFilterRecords(null);

        // A frozen new layer is frozen in every viewport and marked visible by default in new
        // viewports.
        if (bMakeFrozen)
        {
          mgr_.ViewportManager.FreezeLayerInAllViewports(parentLayer, false);
          parentLayer.ViewportVisibilityDefault = true;
        }

        // Start editing the name column
        int ix = mgr_.CurrentView.IndexOf(parentLayer);
        // Starts editing the name cell at the new layer's position in the current view.
        BeginEditLayerName(ix);
      }
      else
      {
        CommandPiper cp = CreateCommandPiperMgd();

        string existingParentName = null;

        if (parentLayer != null)
          existingParentName = (string)parentLayer.Name;

        // A requested name equal to the parent's name is replaced by the next unique name.
        if (existingParentName == layerName)
          layerName = mgr_.GetNextUniqueLayerName(0);

        // Piped commands may not have run yet, so a name already requested is replaced; the
        // pending count is passed, for example 2 after two earlier requests.
        if (newLayerNames_.Contains(layerName))
          layerName = mgr_.GetNextUniqueLayerName(newLayerNames_.Count);

        cp.LayerTemplate(existingParentName, layerName,
                         (LayerUsage == false), bMakeFrozen);

        cp.Send();

        // The name is recorded only after its command is sent, so later calls avoid it.
        newLayerNames_.Add(layerName);

        LayerGroup group = mgr_.CurrentFilterProxy.RealFilter as LayerGroup;

        // When the current filter is a layer group, a second piped command adds the new layer to
        // it and the flag records that.
        if (group != null)
        {
          cp.LayerFilterEditGroup(true, group.Name, layerName);
          cp.Send();
          bLayerAddedInGroup_ = true;
        }
      }
    }

    /// <summary>
    /// Ensures that the Database's cached values for layer
    /// usage are up to date, following a model space edit session.
    /// </summary>
    internal void GenerateLayerUsageData()
    {
      Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      LayerTable ltable = null;
      // With no top transaction the table is opened directly, and it must be closed here;
      // otherwise the transaction owns it.
      Transaction transaction = db.TransactionManager.TopTransaction;

      // Transaction returned could be the pending database
      // transaction opened by the database constructor (not
      // the models quiescent transaction).
      if (transaction == null)
        ltable = db.LayerTableId.Open(OpenMode.ForRead, false) as LayerTable;
      else
        ltable = transaction.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

      if (ltable != null)
      {
        // A system variable value of 1 computes real usage data; any other value marks every layer
        // as used.
        if (GetShowLayerUsageSysVar() == 1)
          ltable.GenerateUsageData();
        else
          LayerUtilities.SetAllLayersUsed(ltable);

        if (transaction == null)
          ltable.Close();
      }
    }

    /// <summary>
    /// Check to see if visual modification of layers should be enabled
    /// </summary>
    /// <param name="bShowWarning">True if a warning dialog should be shown if access is blocked due to table locking/blocking states</param>
    /// <returns>True if LayerManager should return without doing anything, false if operation should proceed</returns>
    public bool CheckIfBlockedAndShowUnableToModifyWarning(bool bShowWarning)
    {
      // Edits are blocked when there is no working database, when piped commands are still
      // blocking, or, in non-modal use only, when the editor cannot accept a transparent command.
      if (HostApplicationServices.WorkingDatabase == null ||
        CommandPiper.BlockingCommands > 0 ||
        (!bModal_ && !Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.IsQuiescentForTransparentCommand)
      )
      {
        if (bShowWarning)
          mgr_.ShowMessage(LayerViewManager.LayerMessageType.kUnableToModifyLayers);
        return true;
      }

      return false;
    }

    internal void SaveSelection()
    {
      gridLayers_.SaveSelection();
    }

    internal void RestoreSelection()
    {
      gridLayers_.RestoreSelection();
    }

    private LayerDescriptionMissingHandler layerDescriptionMissing_;

    public event LayerDescriptionMissingHandler LayerDescriptionMissing
    {
      add
      {
        LayerDescriptionMissingHandler handler = layerDescriptionMissing_;
        LayerDescriptionMissingHandler handler2;
        do
        {
          handler2 = handler;
          LayerDescriptionMissingHandler tmp =
            (LayerDescriptionMissingHandler)
              Delegate.Combine(handler2, value);
          handler =
            Interlocked.CompareExchange(ref layerDescriptionMissing_, tmp, handler2);
        }
        while (handler != handler2);
      }
      remove
      {
        LayerDescriptionMissingHandler handler = layerDescriptionMissing_;
        LayerDescriptionMissingHandler handler2;
        do
        {
          handler2 = handler;
          LayerDescriptionMissingHandler tmp =
            (LayerDescriptionMissingHandler)
              Delegate.Remove(handler2, value);
          handler =
            Interlocked.CompareExchange(ref layerDescriptionMissing_, tmp, handler2);
        }
        while (handler != handler2);
      }
    }

    /// <summary>
    /// Prompt the user for a description when there is not one existing
    /// on a layer.  This will call into the host app to give it an
    /// opportunity to fill one in.
    /// </summary>
    /// <param name="lr">The given layer for which we need a description.</param>
    /// <returns>A description for the layer, either the empty string,
    /// something the user typed in, or a name from a library of names.</returns>
    internal string GetAlternativeDescription(LayerRecord lr)
    {
      // With no subscribers nothing is opened and null is returned.
      if (layerDescriptionMissing_ == null)
        return null;

      LayerDescriptionMissingEventArgs ldmea =
        new LayerDescriptionMissingEventArgs();

      LayerTableRecord ltr = lr.RealLayer;

      // A record without a loaded layer is opened by its ObjectId; an erased id returns null.
      if (ltr == null)
      {
        ObjectId id = lr.ObjectId;

        if (id.IsErased)
          return null;

        ltr = lr.ObjectId.Open(OpenMode.ForRead)
                  as LayerTableRecord;
      }

      if (ltr == null)
        return null;

      // The layer table record is passed as the sender; handlers supply text through
      // SetDescription, and null comes back if none do.
      layerDescriptionMissing_(ltr, ldmea);

      // Only a record opened in this method is closed here.
      if (lr.RealLayer == null)
        ltr.Close();

      return ldmea.desc_;
    }
  }

  public class LayerDescriptionMissingEventArgs
    : EventArgs
  {
    /// <summary>
    /// Each call overwrites the stored text, so with several handlers the last call wins.
    /// </summary>
    public void SetDescription(string description)
    {
      desc_ = description;
    }
    internal string desc_;
  }
}
