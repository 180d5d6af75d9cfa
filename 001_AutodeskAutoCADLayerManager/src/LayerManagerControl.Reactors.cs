/*
 * Connects the layer manager control to AutoCAD events: document activation, creation and
 * destruction, per-document command and database object events, TILEMODE changes, publishing and
 * plotting. Each event becomes either an update request sent to catcher_ or a switch into or out
 * of a temporary disabled state. Initialize subscribes to these events and builds the
 * LayerViewManager, while QuitWillStart and Dispose unsubscribe. UpdateLayerManager blocks
 * re-entry with isUpdating_, saves grid state through Restore(true, ...), rebuilds or refreshes
 * the manager, and then reapplies state through Restore(false, ...). Editor reactors are attached
 * to one document at a time, tracked in EdReactorActiveDoc_, and eTempState_ holds at most one
 * temporary state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Publishing;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using DataGridViewColumnCollection = System.Windows.Forms.DataGridViewColumnCollection;
using DataGridViewTextBoxColumn = System.Windows.Forms.DataGridViewTextBoxColumn;
using DataGridViewCellPaintingEventArgs = System.Windows.Forms.DataGridViewCellPaintingEventArgs;
using DataGridViewCellMouseEventArgs = System.Windows.Forms.DataGridViewCellMouseEventArgs;
using System.Windows.Interop;
using ComponentOwner.WPF;
using Autodesk.AutoCAD.LayerManager.Dialogs;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;


namespace Autodesk.AutoCAD.LayerManager
{
  public sealed partial class LayerManagerControl : UserControl
  {
    /// <summary>
    /// Subscriptions, the per-document filter-check table and catcher_ are only set up when bModal_
    /// is false, so in modal mode the event handlers below are never attached. Flavor
    /// initialization runs before InitializeLayerManager builds the LayerViewManager.
    /// </summary>
    public void Initialize(bool bCheckExcessFilters)
    { 
      gridLayers_.Flavorize( bModal_ );

      if (!bModal_)
      {
        DocHasBeenCheckedForExcess_ = new HybridDictionary();
        foreach (Document doc in Application.DocumentManager)
        {
          // Every open document starts as false (not yet checked). CheckExcessiveFilters sets the
          // entry to true once the check has run, so each document is checked at most once.
          DocHasBeenCheckedForExcess_.Add( doc, false );
        }

        Application.DocumentManager.DocumentActivated += DocumentActivated;
        Application.DocumentManager.DocumentToBeDestroyed += DocumentToBeDestroyed;
        Application.DocumentManager.DocumentCreated += DocumentCreated;

        // This is cleared first because addEditorReactors returns early when given the
        // already-tracked document, and the handlers must be attached to the active document.
        EdReactorActiveDoc_ = null;
        addEditorReactors(Application.DocumentManager.MdiActiveDocument);

        // The cached value lets LayoutSwitched compare old and new values and ignore notifications
        // that do not actually change TILEMODE.
        bTileMode_ = Convert.ToInt16(Application.UIBindings.SystemVariables["TILEMODE"].Value) == 1; // 1 => TRUE, 0 => FALSE
        Application.UIBindings.SystemVariables["TILEMODE"].PropertyChanged += LayoutSwitched;

        // The null checks on mPublisher_ and prm_ keep a repeated Initialize call from attaching
        // the publish and plot handlers twice.
        if (mPublisher_ == null)
        {
          mPublisher_ = Application.Publisher;
          mPublisher_.AboutToBeginPublishing += AboutToBeginPublishing;
          mPublisher_.EndPublish += EndPublish;
          mPublisher_.CancelledOrFailedPublishing += EndPublish;
        }

        if (prm_ == null)
        {
          prm_ = new PlotReactorManager();
          prm_.BeginPlot += BeginPlot;
          prm_.EndPlot += EndPlot;
          prm_.PlotCancelled += PlotCancelled;
        }
        catcher_ = new CommandCatcher( layerMgrCtrlId_ );
      }

      WireApplicationIdleEvents(); // Needed for null doc case

      if (IsFlavor(Flavor.Ribbon))
      {
        RibbonFlavorInit();
      }

      if (IsFlavor(Flavor.Modeless))
      {
        ModelessFlavorInit();
      }
      InitializeLayerManager( bCheckExcessFilters );
    }

    /// <summary>
    /// Detaches the TILEMODE, publisher and plot handlers. The publisher handlers are removed
    /// through Application.Publisher while mPublisher_ stays set, so Dispose removes them again
    /// from the same field later.
    /// </summary>
    public void QuitWillStart()
    { 
      Application.UIBindings.SystemVariables["TILEMODE"].PropertyChanged -= LayoutSwitched; // Needed for null doc case

      Publisher publ = Application.Publisher;
      publ.AboutToBeginPublishing -= AboutToBeginPublishing;
      publ.EndPublish -= EndPublish;
      publ.CancelledOrFailedPublishing -= EndPublish;

      if (null != prm_)
      {
        prm_.BeginPlot -= BeginPlot;
        prm_.EndPlot -= EndPlot;
        prm_.PlotCancelled-= PlotCancelled;
      }
    }

    /// <summary>
    /// On disposing, this detaches the publisher handlers, calls RecoverRegistry on the settings
    /// dialog if one exists, and disposes the quick filter box, the designer components and the
    /// LayerViewManager. It then unwires the idle events before the base class disposes.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (disposing)
      {
        if (mPublisher_ != null)
        {
          mPublisher_.AboutToBeginPublishing -= AboutToBeginPublishing;
          mPublisher_.EndPublish -= EndPublish;
          mPublisher_.CancelledOrFailedPublishing -= EndPublish;
          mPublisher_ = null;
        }
        if (dlgSettings_ != null)
        {
          dlgSettings_.RecoverRegistry();
		  }
        if (editQuickFilter_ != null)
        {
          editQuickFilter_.Dispose();
        }
        if (components != null)
        {
          components.Dispose();
        }
        if (mgr_ != null)
        {
          ((IDisposable)mgr_).Dispose();
        }
        UnwireApplicationIdleEvents();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// The getter is true only when both parent_ and this control are visible.
    /// </summary>
    internal bool IsFullyVisible
    { 
      get { return parent_.Visible && this.Visible; }
      set
      { 
        // The setter acts when either flag differs from value, so a mixed state is brought into
        // line. Example: parent visible, control hidden, value true: value != this.Visible is
        // true, so both become visible.
        if (value != parent_.Visible || value != this.Visible)
        { 
          if (!value)
          { 
            // Before hiding, catcher_ synchronization is cleared and the filter dropdown is
            // collapsed. PersistenceDirty then marks the change so it is saved.
            catcher_.ClearSynch();
            if (dropdownFilter_ != null && dropdownFilter_.IsExpanded)
              dropdownFilter_.IsExpanded = false;
          }
          this.Visible = value;
          parent_.Visible = value;
          PersistenceDirty = true;

        }
      }
    }

    public void UpdateLayerManagerRequest(RestoreType eRestore, bool bForce)
    { 
      // This does nothing when catcher_ is null, which is the case after Initialize in modal mode.
      if (null != catcher_)
      { 
        catcher_.UpdateLayerManagerRequest(eRestore, bForce);
      }
    }

    internal bool IsUpdating { get { return isUpdating_; } }
    internal bool IsUpdateScheduled 
    { 
      get
      {
      // Always false while an update is running. Otherwise it reports whether catcher_ has an idle
      // update pending.
      return isUpdating_ ? false : null != catcher_ && catcher_.IsUpdatingOnIdle;
      }
    }

    public RestoreType eRestore { get { return eRestore_; } }
    /// <summary>
    /// Uses the stored eRestore_. A full update resets it to kTransient, and DocumentActivated sets
    /// it to kNone so the next update after a document switch restores nothing.
    /// </summary>
    public void UpdateLayerManager(bool bForce)
    {
      UpdateLayerManager( eRestore_, bForce );
    }

    public void UpdateLayerManager( RestoreType eRestore, bool bForce )
    {
      // The re-entry guard covers nested calls triggered from inside the update. Unless bForce is
      // set, CanUpdate must also allow the update.
      if (isUpdating_)
        return;

      if (!bForce && !CanUpdate)
        return;

      isUpdating_ = true;

      // Resetting eRestore_ here means later calls that take no restore type default to a
      // transient restore.
      eRestore_ = RestoreType.kTransient;
      clearNewLayerNames();
      try
      {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        // bNewDb is true when the active document's database is not the one the manager shows, or
        // when the manager has no current view; in that case the manager is rebuilt.
        bool bNewDb = (Database)doc.Database != (Database)mgr_.CurrentDatabase || null == mgr_.CurrentView;
        panSplitArea_.SuspendLayout();
        panelFilter_.SuspendLayout();
        SuspendLayout();

        // Example: after switching drawings, bNewDb forces kPersistent. Restore(true, kPersistent)
        // saves nothing, the manager is rebuilt, and Restore(false, kPersistent) applies persisted
        // settings. With the same drawing and kTransient, the grid state is saved, the
        // configuration is refreshed and the state is reapplied.
        if (bNewDb)
          eRestore = RestoreType.kPersistent;
        Restore(true, eRestore);
        if (bNewDb)
        {
          InitializeLayerManager(false);
        }
        if ((Database) null != (Database)mgr_.CurrentDatabase)
        {
          if ( !bNewDb )
            UpdateLayerManager();
          Restore(false, eRestore);
          // The current layer is reselected only on forced updates that restore something.
          if (bForce && RestoreType.kNone != eRestore)
            SelectDefaultLayer();
          if ( catcher_ != null )
            catcher_.ClearUpdate();
        }
      }
      catch (Autodesk.AutoCAD.Runtime.Exception )
      {
        // On an AutoCAD runtime exception, any pending update is cleared and a new request is
        // queued, so the update is retried instead of lost.
        if (catcher_ != null)
        { 
          catcher_.ClearUpdate();
          catcher_.UpdateLayerManagerRequest(eRestore, bForce);
        }
      }
      finally
      {
        // The finally block always resumes layout and clears isUpdating_, even on exceptions this
        // method does not catch.
        panSplitArea_.ResumeLayout( false );
        panelFilter_.ResumeLayout( false );
        ResumeLayout(false);
        isUpdating_ = false;
      }
    }

    /// <summary>
    /// Only kTransient saves anything: it captures the grid state. On restore, kTransient reapplies
    /// that state and kPersistent calls parent_.Persistence(false). kNone does nothing in either
    /// direction.
    /// </summary>
    internal void Restore( bool bSave, RestoreType eRestore )
    {
      if (bSave)
      {
        switch (eRestore)
        {
          case RestoreType.kTransient :
            TransientRestore( bSave, eRestore );
            break;
          case RestoreType.kPersistent :
            break;
        }
      }
      else
      {
        switch (eRestore)
        {
          case RestoreType.kTransient :
            TransientRestore( bSave, eRestore );
            break;
          case RestoreType.kPersistent :
            parent_.Persistence( false );
            break;
        }
      }
    }

    /// <summary>
    /// Compares each row's record to the current layer by reference. Every row is visited, so all
    /// other rows are deselected. In the matching row, the first visible cell becomes current so
    /// the grid never lands on a hidden column.
    /// </summary>
    public void SelectDefaultLayer()
    {
      LayerRecord defaultRec = mgr_.CurrentLayer;
      foreach (DataGridViewRow row in gridLayers_.Rows)
      {
        AbstractRecord rec = (AbstractRecord)gridLayers_.ListManager.List[row.Index];
        row.Selected = (System.Object)rec == (System.Object)defaultRec;
        if (row.Selected)
        {
          for (int col = 0; col < row.Cells.Count; col++)
          {
            if (row.Cells[col].Visible)
            {
              gridLayers_.CurrentCell = row.Cells[col];
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Saves and reapplies the scroll position, current column and selected rows. Selection is
    /// recorded by layer name, not row index, so it survives rows being rebuilt or reordered.
    /// </summary>
    private void TransientRestore( bool bSave, RestoreType eRestore )
    {
      if (bSave)
      {
        restorer_.FirstDisplayScrollingColumnIndex_ = gridLayers_.FirstDisplayedScrollingColumnIndex;
        restorer_.FirstDisplayScrollingRowIndex_ = gridLayers_.FirstDisplayedScrollingRowIndex;
        restorer_.CurrentItem_ = null;
        restorer_.CurrentColX_ = gridLayers_.CurrentColumnIndex;
        restorer_.SelectedRows_.Clear();
        foreach (DataGridViewRow row in gridLayers_.SelectedRows)
        {
          // Rows past the end of ListManager.List, or whose record name is DBNull, are skipped, so
          // only named records are stored.
          if (row.Index < gridLayers_.ListManager.List.Count && System.DBNull.Value != ((AbstractRecord)gridLayers_.ListManager.List[row.Index]).Name)
          {
            string text = (string)((AbstractRecord)gridLayers_.ListManager.List[row.Index]).Name;
            restorer_.SelectedRows_.Add(text);
            if (row.Index == gridLayers_.CurrentRowIndex)
            {
              restorer_.CurrentItem_ = text;
              // For the current row, the column comes from CurrentCellAddress.X, replacing the
              // CurrentColumnIndex stored above.
              restorer_.CurrentColX_ = gridLayers_.CurrentCellAddress.X;
            }
          }
        }
      }
      else
      {
        // Saved scroll indices are applied only if they are still in range after the refresh.
        // Example: a saved row 40 with only 30 rows now leaves the scroll position unchanged.
        if (restorer_.FirstDisplayScrollingColumnIndex_ >= 0 && restorer_.FirstDisplayScrollingColumnIndex_ < gridLayers_.ColumnCount)
        {
          gridLayers_.FirstDisplayedScrollingColumnIndex = restorer_.FirstDisplayScrollingColumnIndex_;
        }
        if (restorer_.FirstDisplayScrollingRowIndex_ >= 0 && restorer_.FirstDisplayScrollingRowIndex_ < gridLayers_.RowCount)
        {
          gridLayers_.FirstDisplayedScrollingRowIndex = restorer_.FirstDisplayScrollingRowIndex_;
        }

        foreach (DataGridViewRow row in gridLayers_.Rows)
        {
          if (row.Index < gridLayers_.ListManager.List.Count && System.DBNull.Value != ((AbstractRecord)gridLayers_.ListManager.List[row.Index]).Name)
          {
            string text = (string)((AbstractRecord)gridLayers_.ListManager.List[row.Index]).Name;
            row.Selected = restorer_.SelectedRows_.Contains(text);
            if (null != restorer_.CurrentItem_ && string.Compare(restorer_.CurrentItem_, text) == 0)
            {
              int col = gridLayers_.CurrentColumnIndex;
              // The saved column is used only if it still exists and is visible; otherwise the
              // grid's current column is kept.
              if (restorer_.CurrentColX_ < row.Cells.Count && row.Cells[restorer_.CurrentColX_].Visible)
                col = restorer_.CurrentColX_;
              gridLayers_.CurrentCellNoClear(row.Index, col);
            }
          }
        }
        // If no saved name matched, the current row is selected, or else the first row, so a
        // non-empty grid always ends with a selection.
        if (gridLayers_.SelectedRows.Count == 0)
        {
          if (gridLayers_.CurrentRow != null)
          {
            gridLayers_.CurrentRow.Selected = true;
          }
          else if (gridLayers_.RowCount > 0)
          {
            gridLayers_.Rows[0].Selected = true;
          }
        }
      }
    }
        
    /// <summary>
    /// Any previous manager is disposed before a new one is built for the active document's
    /// database. The new manager is hooked up, its configuration loaded and the context menu
    /// refreshed. It is synced to the current view only while layer filters are active.
    /// </summary>
    private void InitializeLayerManager(bool bCheckExcessFilters)
    {
      if ( mgr_ != null )
      {
        ((IDisposable)mgr_).Dispose();
      }
      Database database = Application.DocumentManager.MdiActiveDocument.Database;
      mgr_ = new LayerViewManager( database, imageList1_, bModal_, this );
      mgr_.ShowLayerUsageChanged += new EventHandler<EventArgs>(LayerViewManager_ShowLayerUsageChanged);
      mgr_.CurrentFilterChanged += new LayerViewManager.CurrentFilterChangedEventHandler(mgr_CurrentFilterChanged);
      LoadConfiguration( bCheckExcessFilters );
      UpdateCTXMenu();
      if (Application.UIBindings.Collections.LayerFilters.Active)
      {
        mgr_.SyncCurrentView();
      }
    }

    /// <summary>
    /// This lighter refresh is used when the database has not changed, so the manager is kept.
    /// </summary>
    void UpdateLayerManager()
    {
      UpdateConfiguration();
      UpdateCTXMenu();
    }

    /// <summary>
    /// Requests a forced persistent update only when TILEMODE actually changes between 1 and
    /// another value.
    /// </summary>
    void LayoutSwitched(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    { 
      bool bWasTileMode = bTileMode_;
      bTileMode_ = Convert.ToInt16(Application.UIBindings.SystemVariables["TILEMODE"].Value) == 1; // 1 => TRUE, 0 => FALSE
      if (bWasTileMode != bTileMode_)
      { 
        catcher_.UpdateLayerManagerRequest(RestoreType.kPersistent, true);
      }
    }

    /// <summary>
    /// Handlers follow one document at a time. A null document or the already-tracked one is
    /// ignored, and the previous document is detached first, so handlers are never attached twice.
    /// </summary>
    internal void addEditorReactors(Document doc)
    {
      if (doc == null || doc == EdReactorActiveDoc_)
      {
        return;
      }
      if (null != EdReactorActiveDoc_)
      {
        removeEditorReactors(EdReactorActiveDoc_);
      }
      EdReactorActiveDoc_ = doc;
      doc.CommandEnded += CommandEnded;
      doc.CommandWillStart += CommandWillStart;
      // Cancelled and failed commands route to CommandEnded, so any temporary state entered at
      // command start is also left when the command does not finish normally.
      doc.CommandCancelled += CommandEnded;
      doc.CommandFailed += CommandEnded;
      doc.Database.ObjectAppended += Database_Object;
      doc.Database.ObjectModified += Database_Object;
      doc.Database.ObjectReappended += Database_Object;
      doc.Database.ObjectUnappended += Database_Object;
      doc.Database.ObjectErased += Database_ObjectErased;
      // The control's own DbObjectUpdated event is wired together with the document, so
      // LayerFilterUpdated is attached exactly once while a document is tracked.
      DbObjectUpdated += LayerFilterUpdated;
    }

    internal void removeEditorReactors(Document doc)
    {
      if (doc == null || doc != EdReactorActiveDoc_)
      {
        return;
      }
      // The document is untracked before detaching. Calls for any document other than the tracked
      // one return early.
      EdReactorActiveDoc_ = null;
      doc.CommandEnded -= CommandEnded;
      doc.CommandWillStart -= CommandWillStart;
      doc.CommandCancelled -= CommandEnded;
      doc.CommandFailed -= CommandEnded;
      doc.Database.ObjectAppended -= Database_Object;
      doc.Database.ObjectModified -= Database_Object;
      doc.Database.ObjectReappended -= Database_Object;
      doc.Database.ObjectUnappended -= Database_Object;
      doc.Database.ObjectErased -= Database_ObjectErased;
      DbObjectUpdated -= LayerFilterUpdated;
    }

    /// <summary>
    /// Runs only when updates are allowed, CommandPiper does not skip, and there are subscribers.
    /// Handlers are called one at a time with shared args, and the loop stops at the first one that
    /// sets UpdateLayerManager. That way at most one transient, non-forced request is made per
    /// object.
    /// </summary>
    void Database_Object_Common( DBObject obj )
    {
      if (CanUpdate && !CommandPiper.SkipUpdate() && dbObjectUpdated_ != null)
      { 
        Delegate[] delegs = dbObjectUpdated_.GetInvocationList();
        if ( delegs != null ) 
        { 
          DbObjectUpdatedEventArgs args = new DbObjectUpdatedEventArgs( obj );
          foreach( Delegate deleg in delegs )
          { 
            EventHandler < DbObjectUpdatedEventArgs > ehDelegate = (EventHandler < DbObjectUpdatedEventArgs >)deleg;
            ehDelegate( obj, args );
            if (args.UpdateLayerManager)
            { 
              catcher_.UpdateLayerManagerRequest(RestoreType.kTransient, false);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Flags an update for Xrecords whose data starts with a Bool followed by Text equal to
    /// "AcLyLayerGroup" or "AcLyLayerFilter". Any exception is swallowed, so a record that cannot
    /// be read leaves the flag unset and the event continues.
    /// </summary>
    private void LayerFilterUpdated(object sender, DbObjectUpdatedEventArgs e)
    {
      try
      {
        Xrecord xrec = e.DbObject as Xrecord;
        if (null != xrec && null != xrec.Data)
        {
          // The result buffer is disposed once its values have been copied into the array.
          using (ResultBuffer rb = xrec.Data)
          {
            TypedValue[] atv = rb.AsArray();
            if (atv.Length > 1 && (short)DxfCode.Bool == atv[0].TypeCode && (short)DxfCode.Text == atv[1].TypeCode)
            {
              if ((string)atv[1].Value == "AcLyLayerGroup" || (string)atv[1].Value == "AcLyLayerFilter")
              {
                e.UpdateLayerManager = true;
              }
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Appended, modified, reappended and unappended objects all go through the same common path.
    /// </summary>
    void Database_Object( object sender, ObjectEventArgs e )
    { 
      Database_Object_Common( e.DBObject );
    }

    /// <summary>
    /// Erased objects also use the common path; only the event args type differs.
    /// </summary>
    void Database_ObjectErased( object sender, ObjectErasedEventArgs e )
    { 
      Database_Object_Common( e.DBObject );
    }

    /// <summary>
    /// catcher_ is notified before the temporary-state check.
    /// </summary>
    void CommandWillStart( object sender, CommandEventArgs e )
    {
      catcher_.OnCommandWillStart(e);
      TemporaryHideCommands(e, true);
    }

    /// <summary>
    /// At start, a state is entered only from kNormal, and a null result from GetState means the
    /// command has none. At end, the state is left only if the ending command maps to the current
    /// state, so unrelated commands finishing in between change nothing.
    /// </summary>
    private void TemporaryHideCommands(CommandEventArgs e, bool bStart)
    {
      if (bStart)
      {
        if (eTempState_ == TemporaryAppState.kNormal)
        {
          TemporaryAppState eState = TemporaryAppState.GetState(e.GlobalCommandName);
          if (eState != null)
          {
            TemporaryUpdate(true, eState);
          }
        }
      }
      else
      {
        TemporaryAppState eState = TemporaryAppState.GetState(e.GlobalCommandName);
        if (eTempState_ == eState)
        {
          TemporaryUpdate(false, eState);
        }
      }
    }

    void CommandEnded( object sender, CommandEventArgs e )
    {
      catcher_.OnCommandEnded(e);
      TemporaryHideCommands(e, false);
    }

    void DocumentActivated( object sender, DocumentCollectionEventArgs e )
    {
      // For a real document, this resets the layer count and sets eRestore_ to kNone. It also
      // moves the editor reactors to the new document and checks its filters.
      if (e.Document != null)
      {
        CommandPiper.LayerCount = 0;
        eRestore_ = RestoreType.kNone;
        catcher_.ClearSynch();
        addEditorReactors(e.Document);
        // bOnlyIfVisible is false in the k0Doc state because the control is hidden then. This lets
        // the check run before the visibility restore below.
        CheckExcessiveFilters( TemporaryAppState.k0Doc != eTempState_, e.Document );
        LayerUtilities.UseCurrentLayerFilter = true;
      }
      // A null active document while visible enters the no-document state. A real document
      // arriving while in that state leaves it.
      if (Visible && e.Document == null)
      {
        TemporaryUpdate(true, TemporaryAppState.k0Doc);
      }
      else if (e.Document != null && eTempState_ == TemporaryAppState.k0Doc)
      {
        TemporaryUpdate(false, TemporaryAppState.k0Doc);
      } 
    }

    void DocumentCreated( object sender, DocumentCollectionEventArgs e )
    {
      catcher_.ClearSynch();
      if (DocHasBeenCheckedForExcess_ != null)
      { 
        // The HybridDictionary indexer returns null for a missing key. Checking first keeps Add
        // from throwing on a document already recorded.
        if (DocHasBeenCheckedForExcess_[e.Document] == null)
        {
          DocHasBeenCheckedForExcess_.Add( e.Document, false );
        }
      }
    }

    void DocumentToBeDestroyed( object sender, DocumentCollectionEventArgs e )
    {
      if (DocHasBeenCheckedForExcess_ != null)
      { 
        DocHasBeenCheckedForExcess_.Remove( e.Document );
      }
      removeEditorReactors(e.Document);

      // A count of one or less means the document being destroyed is the last, so the control
      // enters the no-document state.
      if (Visible && Application.DocumentManager.Count <= 1)
      { 
        TemporaryUpdate( true, TemporaryAppState.k0Doc );
      }
    }

    /// <summary>
    /// Needs a document, the check table (non-modal only) and a manager. If reading
    /// LAYERFILTERALERT fails, locking throws a NullReferenceException, or the value is not 1 or 2,
    /// the document stays unmarked and can be checked on a later activation.
    /// </summary>
    internal void CheckExcessiveFilters( bool bOnlyIfVisible, Document doc )
    {
      if ((doc != null) && (DocHasBeenCheckedForExcess_ != null) && ( mgr_ != null ))
      { 
        if (!bOnlyIfVisible || Visible)
        { 
          if (DocHasBeenCheckedForExcess_.Contains( doc ) && (! ((bool)DocHasBeenCheckedForExcess_[doc])))
          {
            int layerFilterAlert = 0;

            try
            {
              layerFilterAlert = Convert.ToInt16(Application.GetSystemVariable("LAYERFILTERALERT"));
            }
            catch (System.Exception)
            {
              return;
            }
            if ((layerFilterAlert == 1) || (layerFilterAlert == 2))
            {
              DocumentLock urlock = null;
              try
              {
                urlock = doc.LockDocument();
              }
              catch (System.NullReferenceException)
              {
              }
              if (urlock != null)
              {
                mgr_.CheckExecessiveFilterUsage( doc.Database, layerFilterAlert, false );
                // The document is marked as checked only after the check has run under the
                // document lock.
                DocHasBeenCheckedForExcess_[doc] = true;
                urlock.Dispose();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Publishing enters kPublish. EndPublish handles completion, cancellation and failure alike.
    /// </summary>
    void AboutToBeginPublishing(object sender, AboutToBeginPublishingEventArgs e)
    {
      TemporaryUpdate( true, TemporaryAppState.kPublish );
    }

    void EndPublish(object sender, PublishEventArgs e)
    {
      TemporaryUpdate( false, TemporaryAppState.kPublish );
    }

    /// <summary>
    /// Plot begin enters kPlot; both end and cancel leave it.
    /// </summary>
    void BeginPlot( object sender, BeginPlotEventArgs e )
    {
      TemporaryUpdate( true, TemporaryAppState.kPlot );
    }

    void EndPlot( object sender, EndPlotEventArgs e )
    {
      TemporaryUpdate( false, TemporaryAppState.kPlot );
    }

    void PlotCancelled(object sender, System.EventArgs e)
    {
      TemporaryUpdate( false, TemporaryAppState.kPlot );
    }

    internal bool InEdit()
    { 
      return gridLayers_.InEdit;
    }

    /// <summary>
    /// Entering a state requires the control to be visible, eTempState_ to be kNormal and the new
    /// state not to be kNormal. k0Doc also hides the control and cancels any grid edit, and every
    /// state clears enabled_. Leaving works only for the state currently held. Example: a plot
    /// during publishing is not entered, its EndPlot is ignored, and EndPublish re-enables the
    /// control.
    /// </summary>
    void TemporaryUpdate( bool bDuck, TemporaryAppState eState )
    { 
      if (bDuck)
      {
        if (this.Visible && eTempState_ == TemporaryAppState.kNormal && eState != TemporaryAppState.kNormal)
        {
          if (eState == TemporaryAppState.k0Doc)
          {
            IsFullyVisible = false;
            if (gridLayers_.InEdit)
            {
              gridLayers_.CancelEdit();
            }
          }
          enabled_ = false;
          eTempState_ = eState;
        }
      }
      else if (eState != TemporaryAppState.kNormal && eState == eTempState_)
      { 
        if (eState == TemporaryAppState.k0Doc)
        {
          IsFullyVisible = true;
        }
        enabled_ = true;
        eTempState_ = TemporaryAppState.kNormal;
      }
    }

    /// <summary>
    /// Copies the WPF color channels, alpha included, into a GDI+ color.
    /// </summary>
    System.Drawing.Color FromMediaColor(System.Windows.Media.Color color)
    {
      return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Blends foreColor over backColor using foreColor's alpha and returns an opaque color, with
    /// integer division truncating. Example: fore (255,0,0) at alpha 128 over white gives
    /// R=(255*128+255*127)/255=255, G=B=(255*127)/255=127, so the result is (255,127,127).
    /// </summary>
    public static System.Drawing.Color AlphaBlend(System.Drawing.Color foreColor, System.Drawing.Color backColor)
    {
      int newR = ((foreColor.R * foreColor.A) + (backColor.R * (255 - foreColor.A))) / 255;
      int newG = ((foreColor.G * foreColor.A) + (backColor.G * (255 - foreColor.A))) / 255;
      int newB = ((foreColor.B * foreColor.A) + (backColor.B * (255 - foreColor.A))) / 255;
      return System.Drawing.Color.FromArgb( newR, newG, newB );
    }

    /// <summary>
    /// Applies the current palette theme to the control, grid, filter tree and status bars. The
    /// dropdown is updated only if it has been initialized. The filter header's hover and pressed
    /// colors equal the background, so it shows no highlight.
    /// </summary>
    internal void SyncTheme()
    {
      PaletteTheme currentTheme = ThemeManager.PaletteSettings.CurrentTheme;
      BackColor = ThemedDataGridViewCellStyle.FromMediaColor( currentTheme.PaletteTabBackgroundColor );
      ForeColor = ThemedDataGridViewCellStyle.FromMediaColor( currentTheme.PaletteTextActiveColor );

      gridLayers_.UpdateCurrentTheme();
      expandableFiltersTree_.UpdateCurrentTheme();
      if (bIsDropdownInitialized_)
      {
        dropdownFilter_.UpdateCurrentTheme();
      }
      statusBar_.Font = Font;
      statusBarOverall_.Font = Font;
      statusBar_.BackColor = BackColor;
      statusBarOverall_.BackColor = BackColor;
      btnFilterHeader_.FlatAppearance.MouseDownBackColor = BackColor;
      btnFilterHeader_.FlatAppearance.MouseOverBackColor = BackColor;
      editQuickFilter_.BackColor = ThemedDataGridViewCellStyle.FromMediaColor( currentTheme.PaletteColumnHeaderBackgroundColor );
      editQuickFilter_.SetButtonBackgroundColorForThemeChange(editQuickFilter_.BackColor, currentTheme.IsDark);
      // The inactive text color is blended over the quick filter box's background so its
      // foreground is opaque. Images are then reloaded for the new theme.
      editQuickFilter_.ForeColor = AlphaBlend( ThemedDataGridViewCellStyle.FromMediaColor( currentTheme.PaletteTextInactiveColor ), editQuickFilter_.BackColor );
      LoadAllImages(true);
    }
  }
}
