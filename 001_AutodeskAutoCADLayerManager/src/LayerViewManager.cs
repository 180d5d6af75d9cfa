/*
 * Keeps an in-memory list of layer records and a name-keyed map of filter proxies, and feeds them
 * into a LayerView and a filter tree for the layer manager UI. It works in one of two modes. In
 * modal mode, Initialize opens a transaction, ReloadLayers reads the layer table through it, and
 * Commit writes the filter tree back, regenerates modified layers and commits. In modeless mode,
 * the constructor subscribes to the shared UI-binding collections of layers and filters. Their
 * add, remove, reset and current-item events then update allLayers_ and the view, and
 * CommandPiper.LayerCount tells changes started by the manager's own queued commands apart from
 * outside ones. Commit with reacquire replays Initialize, ReloadLayers and
 * UpdateCurrentLayerAndView in that order; ReloadLayers in modal mode depends on the transaction
 * that Initialize opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;

using Autodesk.Windows;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AcColor = Autodesk.AutoCAD.Colors.Color;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Publishing;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.LayerManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace Autodesk.AutoCAD.LayerManager
{
	/// <summary>
	/// The configuration section opened by LoadPersistentProperties, SavePersistentProperties and
	/// DisplayFiltersInLayerList is requested by passing this instance, and this attribute supplies
	/// its name.
	/// </summary>
	[ConfigurationSectionName("LayerManager")]
	public class LayerViewManager : IDisposable
	{
		/// <summary>
		/// Matches index 1 of the descriptor array built in CreateLayerProperties, which holds
		/// NamePropertyDescriptor.
		/// </summary>
		internal const int NameColumn = 1;
		internal const int PreferredRowHeight = 16;
		/// <summary>
		/// Flag value handed to ImageList_GetIcon when GetImages copies filter icons.
		/// </summary>
		private const int ILD_NORMAL = 0;

		/// <summary>
		/// Shared binding collections; this instance listens to them only when the events are
		/// wired, which the constructor does in modeless mode.
		/// </summary>
		private DataItemCollection layers_ = Application.UIBindings.Collections.Layers;
		private DataItemCollection layerFilters_ = Application.UIBindings.Collections.LayerFilters;
		private LayerFilterProxy currentFilter_;
		private LayerFilterProxy rootFilter_;
		private LayerView currentView_;
		/// <summary>
		/// Exception types already shown by ReportError, so that each type produces one dialog
		/// until ClearErrors empties the list.
		/// </summary>
		private ArrayList reportedErrorTypes_ = new ArrayList();
		/// <summary>
		/// Holds every layer record, whatever the current filter shows: LayerRecord objects in
		/// modal mode and LayerRecordImmediate objects in modeless mode.
		/// </summary>
		private ArrayList allLayers_;
		private Database currentDb_;
		private ViewportProxy viewportProxy_;
		private LayerTable layerTable_;
		private LayerRecord currentLayer_;
		/// <summary>
		/// Exists only in modal mode, from Initialize until Commit or Dispose; ReloadLayers reads
		/// the layer table through it.
		/// </summary>
		private Transaction transaction_;
		private LayerManagerControl lmc_;

		private bool bBolEventsWired_ = false;

		// remember where we were
		private bool bAfterResetWithSameDB_ = false;

		private PropertyDescriptor sortProperty_;
		private ListSortDirection direction_;
		/// <summary>
		/// Handshake between layer events and filter ItemsChanged: a layer add clears it, so the
		/// next filter ItemsChanged skips one redundant resync and re-arms the flag.
		/// </summary>
		bool bNeedUpdateFilter_ = true;
		bool bModal_;
		/// <summary>
		/// Captured in Initialize and passed back unchanged to every RegenLayers call.
		/// </summary>
		int regenPending_;
		int regenRequired_;
		bool freeVPCache_;
		/// <summary>
		/// Set just before the modal transaction commits so that IsInvalidated reports true; only
		/// Initialize clears it again.
		/// </summary>
		bool duringCommit_;
		/// <summary>
		/// Cache of ImageMapEntry objects, so that each foreign icon is copied into the tree's
		/// image list only once.
		/// </summary>
		ArrayList imageMap_ = new ArrayList();
		/// <summary>
		/// Keyed by filter name; one entry can hold several proxies of the same name
		/// (IsSingleFilter false), which is why lookups also pass the filter object.
		/// </summary>
		FilterProxyMap filterProxyMap_;
		/// <summary>
		/// Index just after the last match in MapLayerIdToLayerRecord, used as the start of the
		/// next search.
		/// </summary>
		int layerIndexCache_;
		bool invertFilter_;
		bool displayFiltersInLayerList_;
		public event EventHandler<EventArgs> ShowLayerUsageChanged;
		bool showLayerUsage_;
		LinetypeCache linetypeCache_;
		/// <summary>
		/// Links an icon (image-list handle plus original index) to the index of its copy in the
		/// local image list.
		/// </summary>
		class ImageMapEntry
		{
			public IntPtr handle;
			public int originalIndex;
			public int newIndex;
		}
		/// <summary>
		/// Only a modeless manager tracks the database's destruction and listens to the binding
		/// collections; a modal one works from its own transaction instead.
		/// </summary>
		internal LayerViewManager(Database db, ImageList imageList, bool bModal, LayerManagerControl lmc)
		{
			lmc_ = lmc;
			bModal_ = bModal;
			viewportProxy_ = new ViewportProxy(this);
			currentDb_ = db;
			allLayers_ = new ArrayList();
			currentView_ = new LayerView(this);

			if (!bModal)
			{
				db.DatabaseToBeDestroyed += new EventHandler(DatabaseToBeDestroyed);
				WireBolEvents();
			}
		}
		/// <summary>
		/// Subscribes to layer add/remove/reset, item and current-item changes, to filter changes
		/// and to the SHOWLAYERUSAGE system variable; the flag makes repeated calls harmless.
		/// </summary>
		internal void WireBolEvents()
		{
			// don't wire twice!
			if (bBolEventsWired_)
				return;

			this.layers_.CollectionChanged +=new NotifyCollectionChangedEventHandler(layers_CollectionChanged);
			this.layers_.ItemsChanged += new NotifyCollectionItemsChangedEventHandler(layers_ItemsChanged);
			this.layers_.PropertyChanged += new PropertyChangedEventHandler(layers_PropertyChanged);

			this.layerFilters_.ItemsChanged += new NotifyCollectionItemsChangedEventHandler(layerFilters__ItemsChanged);
			this.layerFilters_.PropertyChanged += new PropertyChangedEventHandler(layerFilters__PropertyChanged);

			Application.UIBindings.SystemVariables["SHOWLAYERUSAGE"].PropertyChanged += new PropertyChangedEventHandler(LayerUsageChanged);

			bBolEventsWired_ = true;
		}

		/// <summary>
		/// Removal works with freshly created delegates because delegates compare equal when their
		/// target and method match.
		/// </summary>
		internal void UnwireBolEvents()
		{
			// don't wire twice!
			if (bBolEventsWired_)
			{
				this.layers_.CollectionChanged -= new NotifyCollectionChangedEventHandler(layers_CollectionChanged);
				this.layers_.ItemsChanged -= new NotifyCollectionItemsChangedEventHandler(layers_ItemsChanged);
				this.layers_.PropertyChanged -= new PropertyChangedEventHandler(layers_PropertyChanged);

				this.layerFilters_.ItemsChanged -= new NotifyCollectionItemsChangedEventHandler(layerFilters__ItemsChanged);
				this.layerFilters_.PropertyChanged -= new PropertyChangedEventHandler(layerFilters__PropertyChanged);

				Application.UIBindings.SystemVariables["SHOWLAYERUSAGE"].PropertyChanged -= new PropertyChangedEventHandler(LayerUsageChanged);

				bBolEventsWired_ = false;
			}
		}

		/// <summary>
		/// Reacts only to a CurrentItem change while the layer collection is active. Two one-shot
		/// suppressions are consumed first, in order: the one armed by a transient Reset, then one
		/// pending own command (for example, LayerCount 2 swallows two such events).
		/// </summary>
		void layers_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentItem" && layers_.Active)
			{
				if (bAfterResetWithSameDB_)
				{
					bAfterResetWithSameDB_ = false;
					return;
				}

				if (CommandPiper.LayerCount > 0)
				{
					CommandPiper.LayerCount--;
					return;
				}

				// Any other current-layer change reloads the current layer, rebuilds the view and
				// reselects.
				UpdateCurrentLayerAndView();
			}
		}

		/// <summary>
		/// Resyncs the view when the current filter has a non-empty expression and is not the "All
		/// Used Layers" filter, because changed layer properties can move layers in or out of it. A
		/// view that needs sorting is resynced as well.
		/// </summary>
		void layers_ItemsChanged(object sender, NotifyCollectionItemsChangedEventArgs e)
		{
			bool bSelectNew = !CurrentFilterProxy.Name.Equals("All Used Layers");
			bSelectNew &= (CurrentFilterProxy.RealFilter.FilterExpression.Length > 0);

			if (bSelectNew || CurrentView.NeedSort)
				SyncCurrentView();

			if (displayFiltersInLayerList_)
			{
				CurrentView.InvalidateFilterRecords(null);
			}

			// Viewport data is refreshed before the VP-overrides filter is shown or hidden, since
			// that decision depends on the current viewport.
			viewportProxy_.getCurrViewport(currentDb_);
			lmc_.ShowHideVPOverridesFilter();	

			// let the first CollectionChanged event handle the update.
			bNeedUpdateFilter_ = true;
			// An ItemsChanged ends all pending own-command suppression.
			CommandPiper.LayerCount = 0;	

		}

		/// <summary>
		/// Translates collection events into changes of allLayers_ and the view, using
		/// CommandPiper.LayerCount to recognise events caused by commands the manager queued
		/// itself.
		/// </summary>
		void layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:                    
				{
					// if this is the very first, we need to save the selection since we are going to
					// call Sync and rebuild the UI.  Otherwise we'll lose it all.
					if (CommandPiper.LayerCount == 0)
						lmc_.SaveSelection();

					// True when this add was triggered by a layer command the manager queued, such
					// as inline creation of a new layer.
					bool bCommandSent = CommandPiper.LayerCount > 0;

					// find the index of any added layer we show.  We will use this in the loop
					int iShownIndex = -1;
					// Each new item is wrapped and stored, then shown if it was added in a group
					// or if passing the current filter and quick filter, XORed with InvertFilter,
					// is true. Because ^ binds tighter than ||, with inversion on, a layer that
					// passes the filter is hidden; the warning below is shown only for
					// command-added layers.
					foreach(IDataItem item in e.NewItems)
					{
						LayerRecord lr = null;
						lr = new LayerRecordImmediate(item, this);

						// add this to our complete list first
						allLayers_.Add(lr);

						// get the index of the newly added layer while processing the last layer 
						if (lmc_.bLayerAddedInGroup || (currentFilter_.Filter(lr) && currentView_.DoQuickFilter(lr)) ^ InvertFilter)
						{
							// With inversion on, the layer is placed under the root proxy.
							// iShownIndex is overwritten each time, so the last shown new layer is
							// the one edited inline.
							iShownIndex = currentView_.AddLayer(InvertFilter?rootFilter_ : currentFilter_, lr, true, bCommandSent);
							// allow clabel to be set after this event
							lmc_.bLayerAddedInGroup = false;
							continue;
						}
						// show a warning if this layer is not shown in current filter
						if (bCommandSent)
							ShowMessage(LayerMessageType.kNewLayerFilteredWarning);
					}

					// On the command path, name editing starts on the shown new layer unless the
					// comma-new flag is set, in which case the flag is just cleared.
					if (bCommandSent)
					{
						// if we are inline-editing a command by command line.
						if (iShownIndex != -1 && !lmc_.bCommaNewLayer)
						{
							this.lmc_.BeginEditLayerName(iShownIndex);
						}
						else
							lmc_.bCommaNewLayer = false;

						// leave something for the next event
						CommandPiper.LayerCount -= e.NewItems.Count;

						lmc_.clearNewLayerNames();
					}
					else
					{
						// we need to call SyncCurrentView() here because in the case where we have one layer
						// grouped. The layer is added via kernel, so that layer count is not set. We 
						// have to call SyncCurrentView of the UI
						SyncCurrentView();
						// Pairs with the SaveSelection above: both run only when LayerCount was
						// zero at entry, so the selection survives the rebuild.
						lmc_.RestoreSelection();
					}

					// DisplayFiltersInLayerList_ is off the UpdateFromLayerAdd can't 
					// invalidate the filter records. We invlaidate it here.
					if (displayFiltersInLayerList_)
					{
						CurrentView.InvalidateFilterRecords(null);
					}

					// If built-in filters are now used, need to update state of Built-In propertyDescriptor
					lmc_.ShowHideBuiltInFilterProxy();

					// Lets the next filter ItemsChanged, raised by the same add, skip its resync.
					bNeedUpdateFilter_ = false;	

					break;
				}//end add
				// A removal caused by an own command only consumes one count. Any other removal
				// drops the record from allLayers_ and from the view.
				case NotifyCollectionChangedAction.Remove:
				{
					bNeedUpdateFilter_ = true;
					// SyncCurrentView can timeout from a tall stack frame
					// this command does not actually need the effect of SyncCurrentView because only
					// the UI knows the layer is being removed. We'll update the parallel data model here.

					if (CommandPiper.LayerCount > 0)
					{
						// leave something for the next event
						CommandPiper.LayerCount--;

						// If built-in filters are now used, need to update state of Built-In propertyDescriptor
						lmc_.ShowHideBuiltInFilterProxy();

						// On this path allLayers_ and the view are left as they are.
						break;
					}

					// Each removed item is found by ObjectId with a linear scan of allLayers_, so
					// the cost grows with removed items times layers.
					foreach(IDataItem item in e.OldItems)
					{
						// remove this to our complete list first
						// find the item in allLayers_
						foreach(object o in allLayers_)
						{
							if (!(o is LayerRecordImmediate))
								continue;

							LayerRecordImmediate lr = o as LayerRecordImmediate;
							if ( lr != null && lr.ObjectId == item.ObjectId) 
							{
								// Every path after this Remove ends in break, so the ArrayList
								// enumerator is never advanced over the modified list, which would
								// throw.
								allLayers_.Remove(o);
								
								// remove it from the filter proxies and the display.
								int iindex = currentView_.IndexOf(lr);
								// A layer the current filter hid is not in the view, so only the
								// master list changes.
								if (iindex == -1)
									break;

								currentView_.RemoveLayer(CurrentFilterProxy, lr, true);

								if (lmc_.SelectedRowIndex < allLayers_.Count)
									break;

								// Clamps the selection to the last row; for example, with 5 layers
								// left and row 5 selected, the selection becomes row 4.
								lmc_.SelectedRowIndex = allLayers_.Count - 1;						
								
								break;
							}
						}
					}
					// DisplayFiltersInLayerList_ is off the UpdateFromLayerRemove can't 
					// invalidate the filter records. We invlaidate it here.
					if (displayFiltersInLayerList_)
					{
						CurrentView.InvalidateFilterRecords(null);
					}

					// If built-in filters are now used, need to update state of Built-In propertyDescriptor
					lmc_.ShowHideBuiltInFilterProxy();
					break;
				}//end remove
				// A reset replaces the whole collection, so pending command counts are dropped
				// before the manager is rebuilt.
				case NotifyCollectionChangedAction.Reset:
				{
					// ensure we don't get behind
					CommandPiper.LayerCount = 0;

					// a database is being morphed from one to another but the add/removes are supressed
					if (lmc_.eRestore == LayerManagerControl.RestoreType.kTransient)
					{
						// A transient restore keeps the same database, so the CurrentItem change
						// that follows is swallowed once and a deferred update is requested. An
						// empty collection requests nothing.
						bAfterResetWithSameDB_ = true;

						if (layers_.Count > 0)
							lmc_.UpdateLayerManagerRequest(lmc_.eRestore, false);
					}
					else
					{
						bAfterResetWithSameDB_ = false;
					
						if (layers_.Count > 0)
							lmc_.UpdateLayerManager(true);
					}

					break;
				}// end reset
				default:
					break;
			}//endSwitch
		}

		/// <summary>
		/// Any change of current or active filter resyncs the view and clears pending command
		/// counts.
		/// </summary>
		void layerFilters__PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentItem" || e.PropertyName == "Active")
			{
				SyncCurrentView();

				// notes: Currently CurrentItemChanged does not just mean a new filter is selected.
				// It may also mean a filter is newly added at runtime. Therefore we cannot escape
				// triggering a filter change and a consequent view change. If there are no changes
				// between the new and old filters, SetView will still be called but the expense of
				// it will be minimized since no refresh will actually occur.        
				CommandPiper.LayerCount = 0;
			}
		}

		/// <summary>
		/// When a layer add has just handled the update, the flag is false and this call only
		/// re-arms it. Otherwise the view is resynced and the flag stays true.
		/// </summary>
		void layerFilters__ItemsChanged(object sender, NotifyCollectionItemsChangedEventArgs e)
		{
			// Datacontext represents the layer filter collection
			// CurrentItemChanged event is not always triggered
			// Sync the current view if we dont trigger it.
			if (bNeedUpdateFilter_)
			{
				SyncCurrentView();

				// ensure we don't get behind
				CommandPiper.LayerCount = 0;	
				return;
			} 
			else
			{
				// set the flag so we can call updatefilter() next time.
				bNeedUpdateFilter_ = true;
			}
		}

		/// <summary>
		/// Only schedules a deferred sync. Calls made while a sync is already delayed, or while the
		/// control has an update scheduled, are dropped, so bursts of events collapse into one
		/// sync.
		/// </summary>
		internal void SyncCurrentView()
		{
			// Don't sync if we are during a syncing cycle
			// Note that three cases when calling synccurrentview
			// 1. The most case that we need to sync the view with
			// that of the TreeView
			// 2. Switch database. We recreate and preload all layers.
			// 3. Data bindings for layerview comes invalidated after 
			// group modification (parentfilter switching). So after
			// building the tree, we go back to the layerview and restore
			// the previous filter
			if (currentView_ != null && !currentView_.IsSyncingDelayed &&
				!lmc_.IsUpdateScheduled)
				currentView_.DelaySyncing();
		}

		/// <summary>
		/// After this the manager has no view and currentDb_ is null, so members that use the
		/// database must not run again on this instance.
		/// </summary>
		void DatabaseToBeDestroyed(object sender, EventArgs e)
		{
			ClearCurrentView();
			currentDb_.DatabaseToBeDestroyed -= new EventHandler(DatabaseToBeDestroyed);
			currentDb_ = null;
		}

		public LayerManagerControl LayerMgrCtrl
		{
			get
			{
				return lmc_;
			}
		}

		public PropertyDescriptor SortProperty
		{
			get 
			{ 
				return sortProperty_;
			}
			set 
			{ 
				sortProperty_ = value;
			}
		}

		public ListSortDirection SortDirection
		{
			get 
			{ 
				return direction_;
			}
			set
			{ 
				direction_ = value;
			}
		}

		void LayerUsageChanged(object sender, PropertyChangedEventArgs e)
		{
			// The system variable is a short; only the value 1 counts as on. The settings dialog's
			// checkbox and listeners are updated to match.
			showLayerUsage_ = (short)Application.UIBindings.SystemVariables["SHOWLAYERUSAGE"].Value == 1;
			if (lmc_.dlgSettings_ != null) lmc_.dlgSettings_.checkBoxLayerUsage_.Checked = showLayerUsage_;
			if (ShowLayerUsageChanged != null)
				ShowLayerUsageChanged(this, new EventArgs());
		}

		public bool Modal
		{
			get
			{
				return bModal_;
			}
		}

		public int RegenRequired
		{
			get 
			{ 
				return regenRequired_;
			}
			set 
			{ 
				regenRequired_ = value;
			}
		}

		public bool FreeVPCache
		{
			get 
			{ 
				return freeVPCache_;
			}
			set
			{ 
				freeVPCache_ = value;
			}
		}

		/// <summary>
		/// True while the control is updating, a deferred sync is pending, or a modal commit has
		/// started; the view's data is stale in each case.
		/// </summary>
		public bool IsInvalidated
		{
			get
			{
				return (lmc_.IsUpdating || (currentView_ != null && currentView_.IsSyncingDelayed))
					|| (duringCommit_);
			}
		}

		/// <summary>
		/// Resets regen bookkeeping and reloads persisted settings. In modal mode it may first
		/// offer to erase excessive filters, then opens the transaction the rest of the session
		/// uses.
		/// </summary>
		internal void Initialize()
		{
			regenPending_ = LayerUtilities.RegenPending;
			regenRequired_ = 0;
			freeVPCache_ = false;

			LoadPersistentProperties();

			if (bModal_)
			{
				// Values 1 and 2 both enable the check; 2 also asks the user before erasing.
				int lframeAlert = (short)Core.Application.GetSystemVariable("LAYERFILTERALERT");
				if (lframeAlert == 1 || lframeAlert == 2)
					CheckExecessiveFilterUsage(currentDb_, lframeAlert, true);
				
				TransactionManager tm = currentDb_.TransactionManager;
				transaction_ = tm.StartTransaction();
			}
			duringCommit_ = false;
		}

		/// <summary>
		/// In modeless mode, each record's event subscription is removed before the list is dropped
		/// so that discarded records stop reacting; the cast assumes every entry is a
		/// LayerRecordImmediate.
		/// </summary>
		internal void ClearLayers()
		{
			if (!bModal_)
			{
				foreach (LayerRecordImmediate lr in allLayers_)
					lr.UnwireEvent();
			}

			allLayers_.Clear();
		}

		/// <summary>
		/// Rebuilds allLayers_ from scratch: from the layer table through transaction_ in modal
		/// mode, or from the binding collection otherwise. The viewport proxy is reinitialised for
		/// the current database first.
		/// </summary>
		internal void ReloadLayers()
		{
			ClearLayers();
			viewportProxy_.Initialize(currentDb_);

			if (bModal_)
			{
				// Kept in layerTable_ so that _AddLayer can later upgrade it to write and append
				// new layers.
				layerTable_ = (LayerTable)transaction_.GetObject(currentDb_.LayerTableId, OpenMode.ForRead, false);
				foreach (ObjectId id in (SymbolTable)layerTable_)
					allLayers_.Add(new LayerRecord((LayerTableRecord)transaction_.GetObject(id, OpenMode.ForRead, false), this));
			}
			else
			{
				foreach (IDataItem item in layers_)
				{
					allLayers_.Add(new LayerRecordImmediate(item, this));
				}
			}
		}

		public void ReloadFilters(LayerFilter filter)
		{
			ReloadFilters2(filter, true);
		}

		/// <summary>
		/// Disposes the old root proxy and starts an empty map, then registers a proxy for the
		/// database's root filter. Passing a null parent to AddFilterProxy while rootFilter_ is
		/// null makes that proxy the root without touching any nested list. The filter to make
		/// current is then resolved and, in legacy mode, becomes CurrentFilterProxy; the resolved
		/// filter is returned either way.
		/// </summary>
		internal LayerFilter ReloadFilters2(LayerFilter filter, bool bLegacy)
		{
			if (rootFilter_ != null)
			{
				rootFilter_.Dispose();
				rootFilter_ = null;
			}
			currentFilter_ = null;

			// there are no items on the filter tree, but the filterProxymap_ is non-empty from a tree delete with multiple selects
			filterProxyMap_ = new FilterProxyMap();

			LayerFilterTree filterTree = currentDb_.LayerFilters;
			LayerFilterProxy root = MapFilterToProxy(filterTree.Root);
			AddFilterProxy(null, root, bLegacy);

			if (filter != null)
				filter = FindFilterWorker(filter.Name, rootFilter_.RealFilter);
			else
				filter = filterTree.Current != null ? filterTree.Current : filterTree.Root;

			if (bLegacy)
				CurrentFilterProxy = MapFilterToProxy(filter);
			return filter;
		}

		/// <summary>
		/// Returns the layer count when the named filter dictionary was removed and 0 otherwise.
		/// Removal needs more than 100 filters, more filters than layers, and assent when
		/// prompting; for example, 150 filters and 40 layers qualify, while 150 filters and 200
		/// layers do not.
		/// </summary>
		int EraseExcessiveFilters(Transaction t, LayerTable layerTable, int layerCount, DBDictionary extDict, string filterDictionaryName, bool prompt)
		{
			if (extDict.Contains(filterDictionaryName))
			{
				ObjectId filterId = extDict.GetAt(filterDictionaryName);
				if (!filterId.IsNull && !filterId.IsErased && filterId.IsValid)
				{
					DBDictionary filterDictionary = null;
					if (null == t)
					{
						// Without a transaction the dictionary is opened directly and has to be
						// closed on every exit path; an open failure simply counts as nothing
						// erased.
						try { filterDictionary = (DBDictionary)filterId.Open(OpenMode.ForRead); }
						catch (System.Exception) { return 0; }
					}
					else
						filterDictionary = (DBDictionary)t.GetObject(filterId, OpenMode.ForRead);

					int iFiltersCount = filterDictionary.Count;

					if (iFiltersCount > 100)
					{
						// A negative count means the layers have not been counted yet. They are
						// counted once here and returned, so the caller can pass the number to the
						// second dictionary.
						if (layerCount < 0)
						{
							layerCount = 0;
							foreach (ObjectId id in (SymbolTable)layerTable)
								layerCount++;
						}

						if (iFiltersCount > layerCount)
						{
							bool bAssent = true;
							if (prompt)
							{
								if (DialogResult.No == ShowMessage(LayerMessageType.kExcessLayerFilters))
									bAssent = false;
							}
							if (bAssent)
							{
								if (null == t)
									filterDictionary.Close();
								// Removes the whole dictionary entry from the extension
								// dictionary, which is why the dictionary was opened for write.
								extDict.Remove(filterId);
								return layerCount;
							}
						}
					}
					// close it!
					if (null == t)
						filterDictionary.Close();
				}	
			}
			return 0;
		}

		// Prompt to erase all if the count of layer filters are large than 100
		internal void CheckExecessiveFilterUsage(Database db, int iAlert, bool bTransaction)
		{
			using(Transaction t = bTransaction ? db.TransactionManager.StartTransaction() : null)
			{
				LayerTable layerTable = null;
				if (null == t)
				{
					try { layerTable = (LayerTable)db.LayerTableId.Open(OpenMode.ForRead); }
					catch (System.Exception) { return; }
				}
				else
					layerTable = (LayerTable)t.GetObject(db.LayerTableId, OpenMode.ForRead);

				ObjectId extDictId = layerTable.ExtensionDictionary;
				if (!extDictId.IsNull && extDictId.IsErased == false && extDictId.IsValid)
				{
					DBDictionary extDict = null;
					if (null == t)
					{
						// Opened for write because EraseExcessiveFilters may remove entries from
						// it.
						try { extDict = (DBDictionary)extDictId.Open(OpenMode.ForWrite); }
						catch (System.Exception) { layerTable.Close(); return; }
					}
					else
						extDict = (DBDictionary)t.GetObject(extDictId, OpenMode.ForWrite);

					// start a modal transaction only
					bool prompt = (iAlert == 2);
					int layerCount = EraseExcessiveFilters(t, layerTable, -1, extDict, "ACAD_LAYERFILTERS", prompt);
					if (layerCount > 0)
						EraseExcessiveFilters(t, layerTable, layerCount, extDict, "ACLYDICTIONARY", false);
					else
						EraseExcessiveFilters(t, layerTable, -1, extDict, "ACLYDICTIONARY", prompt);

					if (null == t)
						extDict.Close();
				}

				if (null == t)
					layerTable.Close();
				else
					t.Commit();
			}
		}

		/// <summary>
		/// Maps the database's current-layer id to its record through the cached search, so the
		/// record must already be in allLayers_.
		/// </summary>
		internal void UpdateCurrentLayer()
		{
			CurrentLayer = MapLayerIdToLayerRecord(currentDb_.Clayer);
		}

		internal void UpdateCurrentLayerAndView()
		{
			UpdateCurrentLayer();
			// The view is rebuilt before the UI sync and before selection so that the default
			// layer selected is one the new view contains.
			currentView_.SetView(CurrentFilterProxy, displayFiltersInLayerList_, InvertFilter);

			// trigger the UI to update
			if (!bModal_)
				SyncCurrentView();

			// select the current layer
			lmc_.SelectDefaultLayer();
		}

		/// <summary>
		/// Any failure is swallowed, so fields keep their previous values. InvertFilter is read
		/// only in modal mode; modeless mode reads the global setting through the InvertFilter
		/// property each time.
		/// </summary>
		void LoadPersistentProperties()
		{
			try
			{
				if (bModal_)
					invertFilter_ = LayerUtilities.InvertLayerFilter;

				showLayerUsage_ = ((short)Core.Application.GetSystemVariable("SHOWLAYERUSAGE") == 1);

				using (IConfigurationSection cfg = Core.Application.UserConfigurationManager.OpenDialogSection(this))
				using (IConfigurationSection cfg2 = lmc_.GetConfigSection(cfg))
					displayFiltersInLayerList_ = (bool)cfg2.ReadProperty("DisplayFiltersInLayerList", displayFiltersInLayerList_);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Modal sessions write the invert flag and the usage variable back only here, at commit
		/// time.
		/// </summary>
		void SavePersistentProperties()
		{
			using (IConfigurationSection cfg = Core.Application.UserConfigurationManager.OpenDialogSection(this))
			using(IConfigurationSection cfg2 = lmc_.GetConfigSection(cfg))
				cfg2.WriteProperty("DisplayFiltersInLayerList", displayFiltersInLayerList_);

			if (bModal_)
				LayerUtilities.InvertLayerFilter = invertFilter_;

			Core.Application.SetSystemVariable("SHOWLAYERUSAGE", (short)(showLayerUsage_ ? 1 : 0));
		}

		/// <summary>
		/// Re-keys a renamed filter's proxy: the proxy is found under its old name, and if it now
		/// reports a different name it is moved to that key.
		/// </summary>
		internal void MapFilterNameUpdate(string oldName, LayerFilter filter)
		{
			if (!filterProxyMap_.ContainsKey(oldName))
				return;

			LayerFilterProxy proxy = filterProxyMap_.GetFilterProxy(oldName, filter);
			if (proxy.Name == oldName)
				return;

			filterProxyMap_.Remove(oldName, proxy);
			filterProxyMap_.Add(proxy.Name, proxy);
		}

		/// <summary>
		/// Rebuilds the filter-to-proxy map from the database's filter tree while reusing the
		/// existing tree nodes. Proxies left in the old map afterwards belong to filters that no
		/// longer exist, and their nodes are removed from the tree. The new map then replaces the
		/// old one, and root and current are re-resolved.
		/// </summary>
		internal void UpdateFiltersAndTreeView(FilterTree filterTree)
		{
			if (bModal_)
				return;

			// remove the filter record here
			if (currentView_ != null)
				currentView_.RemoveFilterRecord();

			// there are not filters 
			if (currentFilter_ == null && rootFilter_ == null)
				return;

			FilterProxyMap proxyMap = new FilterProxyMap();
			LayerFilterTree filterDataTree = currentDb_.LayerFilters;

			// UpdateFiltersAndTreeNode removes every matched proxy from filterProxyMap_, so after
			// this call that map holds only the stale ones.
			UpdateFiltersAndTreeNode(proxyMap, filterDataTree.Root, filterTree.Nodes, filterTree);

			foreach (KeyValuePair<string, FilterProxyEx> mapEntry in filterProxyMap_)
			{
				FilterProxyEx entry = mapEntry.Value;
				if (entry.IsSingleFilter)
				{
					LayerFilterProxy proxy = entry.Proxy;
					if (proxy.TreeNode != null)
					{
						proxy.TreeNode.Remove();
					}
				}
				else
				{
					foreach (LayerFilterProxy p in entry)
					{
						if (p.TreeNode != null)
							p.TreeNode.Remove();
					}
				}
			}

			if (rootFilter_ != null)
			{
				rootFilter_.Dispose();
				rootFilter_ = null;
				currentFilter_ = null;
			}
			filterProxyMap_ = proxyMap;
			rootFilter_ = MapFilterToProxy(filterDataTree.Root);
			// A database tree without a current filter falls back to the root as current.
			currentFilter_ = filterDataTree.Current != null ? MapFilterToProxy(filterDataTree.Current) : rootFilter_;

			filterTree.SelectCurrentFilter();

			if (currentView_ != null)
				currentView_.AddFilterRecord();
		}

		/// <summary>
		/// Walks one filter and its nested filters depth-first, creating a proxy for each in the
		/// new map. A filter whose name is already in the new map raises ArgumentException, and
		/// that filter and its whole subtree are skipped.
		/// </summary>
		void UpdateFiltersAndTreeNode(FilterProxyMap proxyMap, LayerFilter layerFilter, TreeNodeCollection nodes, FilterTree filterTree)
		{
			TreeNodeCollection nested_nodes = null;
			LayerFilterProxy filterProxy = new LayerFilterProxy(layerFilter, this);
			try
			{
				proxyMap.Add(layerFilter.Name, filterProxy);
			}
			catch (ArgumentException)
			{
				return;
			}

			LayerFilterProxy oldProxy = null;
			try
			{
				// there maybe two identical filters (not same object id or same address)
				// this is because there can be two filters
				// 1), one is created in the current layer manager, but is invalidated
				// after any GroupChange call. And a recreated one from _db _r
				//
				// 2), the other case is that a new filter is added thru ui, but 
				// is not yet committed to the db (e.g. a new layer is added). 
				// After re-ordering, we can simply _r `reset` the uitree here
				// and pick the same filter, but with a different address

				if (filterProxyMap_.Contains(layerFilter.Name, layerFilter))
					oldProxy = filterProxyMap_.GetFilterProxy(layerFilter.Name, layerFilter);
			}
			catch (KeyNotFoundException)
			{
			}
			catch (System.Exception)
			{
				System.Diagnostics.Debug.Assert(false);
			}

			// A matching old proxy hands over its tree node. The node is redrawn when the filter's
			// content changed, or moved under this parent when only its position changed.
			if (oldProxy != null && oldProxy.TreeNode != null)
			{
				filterProxy.TreeNode = oldProxy.TreeNode;
				filterProxy.TreeNode.Tag = filterProxy;

				if (!LayerFilterCompareTool.CompareTo(oldProxy.RealFilter, layerFilter))
					filterTree.UpdateNode(filterProxy.TreeNode, filterProxy, nodes);
				// nodes == null iff The node is root
				else if (nodes != null && !nodes.Contains(filterProxy.TreeNode))
				{
					filterProxy.TreeNode.Remove();
					nodes.Add(filterProxy.TreeNode);
				}
				nested_nodes = filterProxy.TreeNode.Nodes;
				// Taken out of the old map so the cleanup in UpdateFiltersAndTreeView does not
				// delete the reused node.
				filterProxyMap_.Remove(layerFilter.Name, oldProxy);
			}
			else
			{
				try
				{
					// A filter with no previous node gets a new node, expanded so that its
					// children are visible.
					TreeNode node = filterTree.AddNode(nodes, filterProxy);
					node.Expand();
					nested_nodes = node.Nodes;
				}
				catch (System.Exception)
				{
					System.Diagnostics.Debug.Assert(false);
				}
			}

			foreach (LayerFilter nestedLayerFilter in layerFilter.NestedFilters)
			{
				UpdateFiltersAndTreeNode(proxyMap, nestedLayerFilter, nested_nodes, filterTree);
			}
		}

		/// <summary>
		/// Finds a proxy by reference to its filter without creating one; returns null when the
		/// filter is not mapped.
		/// </summary>
		internal LayerFilterProxy GetExistingFilterProxy(LayerFilter filter)
		{
			foreach (KeyValuePair<string, FilterProxyEx> proxyMapEntry in filterProxyMap_)
			{
				FilterProxyEx entry = proxyMapEntry.Value;
				if (entry.IsSingleFilter)
				{
					LayerFilterProxy proxy = entry.Proxy;
					if (proxy.RealFilter == filter)
						return proxy;
					continue;
				}
				else
				{
					foreach (LayerFilterProxy p in entry)
					{
						if (p.RealFilter == filter)
							return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the proxy for the filter, creating and registering one on first use. A null
		/// filter, or a lookup that throws, gives null.
		/// </summary>
		internal LayerFilterProxy MapFilterToProxy(LayerFilter filter)
		{
			if (filter == null)
				return null;

			if (!filterProxyMap_.Contains(filter.Name, filter))
				filterProxyMap_.Add(filter.Name, new LayerFilterProxy(filter, this));

			try
			{
				return filterProxyMap_.GetFilterProxy(filter.Name, filter);
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Moves the old filter's tree node and, when it was current, the current status to a proxy
		/// for the new filter. Returns null when there is no map or the old filter is not mapped.
		/// </summary>
		internal LayerFilterProxy ReplaceFilterForProxy(LayerFilter oldVal, LayerFilter newVal)
		{
			if (filterProxyMap_ == null)
				return null;

			if (!filterProxyMap_.Contains(oldVal.Name, oldVal))
				return null;

			LayerFilterProxy oldFilter = filterProxyMap_.GetFilterProxy(oldVal.Name, oldVal);
			filterProxyMap_.Remove(oldVal.Name, oldFilter);

			LayerFilterProxy newFilter = MapFilterToProxy(newVal);
			newFilter.TreeNode = oldFilter.TreeNode;
			newFilter.TreeNode.Tag = newFilter;

			if (object.ReferenceEquals(currentFilter_, oldFilter))
				CurrentFilterProxy = newFilter;

			return newFilter;
		}

		/// <summary>
		/// On a match, the cache points one past the hit, so the next lookup starts at the
		/// following layer.
		/// </summary>
		bool MatchLayerId(int i, ObjectId id)
		{
			if (((LayerRecord)allLayers_[i]).ObjectId == id)
			{
				layerIndexCache_ = i + 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Circular search starting at the cached index. For example, with 10 layers and a cache of
		/// 7, indices 7 to 9 are tried, then 0 to 6, so lookups in table order hit on the first
		/// try. An id that is not found returns the first record.
		/// </summary>
		internal LayerRecord MapLayerIdToLayerRecord(ObjectId id)
		{
			if (allLayers_.Count == 0)
				return null;

			if (layerIndexCache_ >= allLayers_.Count)
				layerIndexCache_ = 0;

			for (int i = layerIndexCache_; i < allLayers_.Count; i++)
			{
				if (MatchLayerId(i, id))
					return (LayerRecord)allLayers_[i];
			}

			for (int i = 0; i < layerIndexCache_; i++)
			{
				if (MatchLayerId(i, id))
					return (LayerRecord)allLayers_[i];
			}

			// must be layer0
			System.Diagnostics.Debug.Assert(false);
			return (LayerRecord)allLayers_[0];
		}

		/// <summary>
		/// Clears root and current references to the filter, unmaps its proxy and, if asked, its
		/// nested filters. The proxy is disposed only after the recursion finishes.
		/// </summary>
		internal void RemoveFilterFromMap(LayerFilter filter, bool recurse)
		{
			if (rootFilter_ != null && RootFilter == filter)
				rootFilter_ = null;

			if (currentFilter_ != null && CurrentFilter == filter)
				currentFilter_ = null;

			LayerFilterProxy cachedProxy = filterProxyMap_.GetFilterProxy(filter.Name, filter);
			if (cachedProxy != null)
				filterProxyMap_.Remove(filter.Name, cachedProxy);

			if (recurse)
			{
				foreach (LayerFilter nestedFilter in filter.NestedFilters)
					RemoveFilterFromMap(nestedFilter, true);
			}
			if (cachedProxy != null)
				cachedProxy.Dispose();
		}

		/// <summary>
		/// Filters are unmapped node by node without recursion, because the loop over child nodes
		/// visits nested filters itself. Filter records, proxy links and node tags are then
		/// cleared.
		/// </summary>
		internal void RemoveNodeFromMap(TreeNode node)
		{
			LayerFilterProxy proxy = (LayerFilterProxy)node.Tag;

			RemoveFilterFromMap(proxy.RealFilter, false);
			foreach (TreeNode nested in node.Nodes)
				RemoveNodeFromMap(nested);

			currentView_.RemoveFilterRecord(proxy.FilterRecord);
			proxy.TreeNode = null;
			node.Tag = null;
		}

		[DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
		public static extern IntPtr GetActiveWindow();

		#region IDisposable Members

		/// <summary>
		/// Disposes any remaining modal transaction without committing it, releases the filter tree
		/// and view, and unwires events in modeless mode.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (transaction_ != null)
			{
				transaction_.Dispose();
				transaction_ = null;
			}
			if (rootFilter_ != null)
			{
				rootFilter_.RealFilter.Dispose();
				rootFilter_ = null;
				currentFilter_ = null;
			}
			if (currentView_ != null)
			{
				currentView_.Clear();
				currentView_ = null;
			}
			allLayers_ = null;
			if (!bModal_)
				UnwireBolEvents();
		}

		#endregion

		/// <summary>
		/// In modal mode, writes the filter tree back, regenerates layers whose records were
		/// modified, persists settings and commits. In modeless mode there is no transaction, so
		/// only the optional reacquire step runs.
		/// </summary>
		internal void Commit(bool reacquire)
		{
			if (transaction_ != null)
			{
				currentDb_.LayerFilters = new LayerFilterTree(RootFilter, CurrentFilter);

				ArrayList regenList = new ArrayList();

				foreach (LayerRecord lr in allLayers_)
				{
					if (lr.RealLayer.IsModified)
						regenList.Add(lr.RealLayer.ObjectId);
				}

				int realRegenRequired = regenRequired_;
				// The extra 0x1000 bit is ORed into the regen flags only when FreeVPCache was set.
				if (freeVPCache_)
					realRegenRequired |= 0x1000;
				if (regenList.Count > 0)
				{
					LayerUtilities.RegenLayers((ObjectId[])regenList.ToArray(typeof(ObjectId)),
						regenPending_, realRegenRequired);
				}

				SavePersistentProperties();

				// Set before Commit so that handlers triggered during the commit see IsInvalidated
				// as true.
				duringCommit_ = true;
				transaction_.Commit();
				transaction_ = null;
			}

			if (reacquire)
			{
				Initialize();
				ReloadLayers();
				UpdateCurrentLayerAndView();
			}
		}

		public void ClearCurrentView()
		{
			if (currentView_ != null)
			{
				currentView_.Clear();
				currentView_ = null;
			}
		}

		/// <summary>
		/// Modal mode keeps the flag locally until SavePersistentProperties; modeless mode writes
		/// the global setting at once. Either way the view is rebuilt with the new value.
		/// </summary>
		internal bool InvertFilter
		{
			get
			{
				if (bModal_)
					return invertFilter_;
				return LayerUtilities.InvertLayerFilter;
			}
			set
			{
				if (bModal_)
					invertFilter_ = value;
				else
					LayerUtilities.InvertLayerFilter = value;

				currentView_.SetView(CurrentFilterProxy, displayFiltersInLayerList_, value);
			}
		}

		internal bool DisplayFiltersInLayerList
		{
			get
			{
				return displayFiltersInLayerList_;
			}
			// Modeless mode persists the setting immediately; modal mode waits for
			// SavePersistentProperties at commit.
			set
			{
				displayFiltersInLayerList_ = value;
				if (!bModal_)
				{
					using (IConfigurationSection cfg = Core.Application.UserConfigurationManager.OpenDialogSection(this))
					using(IConfigurationSection cfg2 = lmc_.GetConfigSection(cfg))
						cfg2.WriteProperty("DisplayFiltersInLayerList", displayFiltersInLayerList_);
				}
			}
		}

		internal bool ShowLayerUsage
		{
			get
			{
				return showLayerUsage_;
			}
			set
			{
				// Setting the same value returns early, so the system variable is not written
				// again and no event is raised.
				if (showLayerUsage_ == value)
					return;
				showLayerUsage_ = value;
				Core.Application.SetSystemVariable("SHOWLAYERUSAGE", (short)(showLayerUsage_ ? 1 : 0));
				if (ShowLayerUsageChanged != null)
					ShowLayerUsageChanged(this, new EventArgs());
			}
		}

		internal ViewportProxy ViewportManager
		{
			get
			{
				return viewportProxy_;
			}
		}

		internal LayerView CurrentView
		{
			get
			{
				return currentView_;
			}
		}

		internal ArrayList AllLayers
		{
			get
			{
				return allLayers_;
			}
		}

		public Database CurrentDatabase
		{
			get
			{
				return currentDb_;
			}
		}

		internal LinetypeCache LinetypeCache
		{
			get
			{
				// Created on first use.
				if (linetypeCache_ == null)
					linetypeCache_ = new LinetypeCache();
				return linetypeCache_;
			}
		}
		internal delegate void CurrentItemChangedHandler(object sender, CurrentItemChangedEventArgs e);

		internal class CurrentItemChangedEventArgs : EventArgs
		{
			object oldValue_;
			object newValue_;

			public CurrentItemChangedEventArgs(object oldValue, object newValue)
			{
				oldValue_ = oldValue;
				newValue_ = newValue;
			}

			public object OldValue { get { return oldValue_; } }
			public object NewValue { get { return newValue_; } }
		}

		internal event CurrentItemChangedHandler CurrentLayerChanged;

		internal LayerRecord CurrentLayer
		{
			get
			{ 
				return currentLayer_;
			}
			// Assigning the same record does nothing. In modal mode the database's current layer
			// changes at once inside the open transaction and the settings are marked changed; the
			// status bar and listeners are updated in both modes.
			set
			{
				if (!ReferenceEquals(currentLayer_, value))
				{
					LayerRecord oldCurrentLayer = currentLayer_;
					currentLayer_ = value;
					if (bModal_)
					{
						currentDb_.Clayer = currentLayer_.ObjectId;
						lmc_.IsSettingsChanged = true;
					}
					lmc_.UpdateStatusBarPanelCurrent();					
					
					if (CurrentLayerChanged != null)
						CurrentLayerChanged(this, new CurrentItemChangedEventArgs(oldCurrentLayer, value));
				}
			}
		}
	
		/// <summary>
		/// Linear scan with a case-insensitive name comparison; returns the first match or null.
		/// </summary>
		internal LayerRecord FindLayer(string name)
		{
			foreach (LayerRecord lr in allLayers_)
			{
				if (string.Compare((string)lr.Name, name, true) == 0)
					return lr;
			}

			return null;
		}

		/// <summary>
		/// Removes only the first case-insensitive match from allLayers_; the view and the database
		/// are not touched.
		/// </summary>
		internal void RemoveLayer(string name)
		{
			for (int i = 0; i < allLayers_.Count; i++)
			{
				LayerRecord lr = (LayerRecord)allLayers_[i];
				if (string.Compare((string)lr.Name, name, true) == 0)
				{
					allLayers_.RemoveAt(i);
					return;
				}
			}
		}


		/// <summary>
		/// Shared by every instance: the next number tried for a generated layer name, and whether
		/// a cleanup handler for unsent commands is subscribed.
		/// </summary>
		static int nextUniqueLayer_ = 1;
		static bool bIsWatchingUnsentCommands = false;
		/// <summary>
		/// Once queued commands are cleared, numbering restarts at 1 and the handler unsubscribes
		/// itself.
		/// </summary>
		static void CommandInfo_CommandsUnsentCleared(object sender, EventArgs e)
		{
			nextUniqueLayer_ = 1;
			CommandInfo.CommandsUnsentCleared -= new EventHandler(CommandInfo_CommandsUnsentCleared);
			bIsWatchingUnsentCommands = false;
		}

		/// <summary>
		/// Tries the resource prefix plus a counter until a free name is found, then also skips
		/// skipCount further free names for names already promised to queued commands. For example,
		/// with Layer1 and Layer2 present and skipCount 0, the result is Layer3 and the counter
		/// ends at 4; with skipCount 1, Layer3 is skipped and Layer4 is returned. An empty command
		/// queue restarts the counter at 1.
		/// </summary>
		public string GetNextUniqueLayerName(int skipCount=0)
		{
			if (CommandPiper.QueueCount == 0)
				nextUniqueLayer_ = 1;

			string ret;
			int n = 0;
			while (FindLayer(ret = string.Format(LocalResources.GetString("Layer") + nextUniqueLayer_.ToString())) != null
				|| n < skipCount)
			{
				if (FindLayer(ret = string.Format(LocalResources.GetString("Layer") + nextUniqueLayer_.ToString())) == null)
					n++;
				nextUniqueLayer_++;
			}
			nextUniqueLayer_++;

			// While commands are queued the counter must keep climbing across calls, so the reset
			// is tied to the queue clearing instead, and the handler is subscribed only once.
			if (CommandPiper.QueueCount != 0 && !bIsWatchingUnsentCommands)
			{
				CommandInfo.CommandsUnsentCleared += new EventHandler(CommandInfo_CommandsUnsentCleared);
				bIsWatchingUnsentCommands = true;
			}

			return ret;
		}

		/// <summary>
		/// Appends 1, 2, … to the seed until no filter in the tree has that name
		/// (case-insensitive); for example, the seed plus 1 taken gives the seed plus 2.
		/// </summary>
		public string GetNextUniqueFilterName(string seed)
		{
			int n = 1;
			string ret;
			while (FindFilter(ret = string.Format(seed + n.ToString())) != null)
			{
				n++;
			}
			return ret;
		}

		/// <summary>
		/// Creates a uniquely named layer, adds it to the table and view, then copies the
		/// prototype's properties. The prototype defaults to the current layer.
		/// </summary>
		internal LayerRecord AddNewLayer(LayerRecord proto)
		{
			if (proto == null)
				proto = currentLayer_;

			LayerTableRecord realLayer = new LayerTableRecord();
			try
			{
				realLayer.Name = GetNextUniqueLayerName();
				LayerRecord newLayer = new LayerRecord(realLayer, this);
				// Added to the table before its properties are copied. From here the database owns
				// the record, which is why realLayer is cleared before returning.
				_AddLayer(newLayer);

				LayerTableRecord realProto = proto.RealLayer;
				realLayer.IsFrozen = realProto.IsFrozen;
				realLayer.IsLocked = realProto.IsLocked;
				realLayer.IsOff = realProto.IsOff;
				realLayer.Color = realProto.Color;

				// Figure out if the database is set to dependent, and if so do not do the PlotStyleName we now
				// store the ID on the layer instead. The PlotStyleName can be figured out from this at any time.
				if (!currentDb_.PlotStyleMode)
					realLayer.PlotStyleNameId = realProto.PlotStyleNameId;

				realLayer.LinetypeObjectId = realProto.LinetypeObjectId;
				realLayer.LineWeight = realProto.LineWeight;
				realLayer.Transparency = realProto.Transparency;
				realLayer.Description = realProto.Description;
				realLayer.IsPlottable = realProto.IsPlottable;
				realLayer.ViewportVisibilityDefault = realProto.ViewportVisibilityDefault;

				// Per-viewport overrides are copied only when TileMode is off, and each override
				// value only when the prototype actually overrides it.
				if (!CurrentDatabase.TileMode)
				{
					newLayer.ViewportVisibilityCurrent = proto.ViewportVisibilityCurrent;
					newLayer.ViewportColorIsOverride = proto.ViewportColorIsOverride;
					if (newLayer.ViewportColorIsOverride)
						newLayer.ViewportColor = proto.ViewportColor;
					newLayer.ViewportLinetypeNameIsOverride = proto.ViewportLinetypeNameIsOverride;
					if (newLayer.ViewportLinetypeNameIsOverride)
						newLayer.ViewportLinetypeName = proto.ViewportLinetypeName;
					newLayer.ViewportLineWeightIsOverride = proto.ViewportLineWeightIsOverride;
					if (newLayer.ViewportLineWeightIsOverride)
						newLayer.ViewportLineWeight = proto.ViewportLineWeight;
					newLayer.ViewportTransparencyIsOverride = proto.ViewportTransparencyIsOverride;
					if (newLayer.ViewportTransparencyIsOverride)
						newLayer.ViewportTransparency = proto.ViewportTransparency;
					newLayer.ViewportPlotStyleNameIsOverride = proto.ViewportPlotStyleNameIsOverride;
					if (newLayer.ViewportPlotStyleNameIsOverride)
						newLayer.ViewportPlotStyleName = proto.ViewportPlotStyleName;
				}

				// set proper inuse with layerutilities to save performance overhead. This is added
				// here because we are sure that we are not replacing the database
				if (!ShowLayerUsage)
					LayerUtilities.SetLayerUsed(realLayer);

				// Cleared so that the finally block disposes the new record only when an exception
				// stopped the method before this point.
				realLayer = null;
				return newLayer;
			}
			finally
			{
				if (realLayer != null)
					realLayer.Dispose();
			}
		}

		/// <summary>
		/// Relies on layerTable_ from a modal ReloadLayers, upgrading it to write when needed.
		/// Returns the view index that _AddExistingLayer reports for the new layer.
		/// </summary>
		internal int _AddLayer(LayerRecord lr)
		{
			using (TransactionManager tm = currentDb_.TransactionManager)
			{
				if (!layerTable_.IsWriteEnabled)
					tm.GetObject(layerTable_.ObjectId, OpenMode.ForWrite, false);
				layerTable_.Add(lr.RealLayer);
				tm.AddNewlyCreatedDBObject(lr.RealLayer, true);
				return _AddExistingLayer(lr);
			}
		}
		/// <summary>
		/// Puts the record in the master list and in the view, under the root proxy when the filter
		/// is inverted, matching the add event handler.
		/// </summary>
		internal int _AddExistingLayer(LayerRecord lr)
		{

			allLayers_.Add(lr);
			return currentView_.AddLayer(InvertFilter ? rootFilter_ : currentFilter_, lr, true);
		}

		public void AddLayer(LayerTableRecord newLayer)
		{
			_AddLayer(new LayerRecord(newLayer, this));
		}

		public void AddExistingLayer(ObjectId id)
		{
			using (TransactionManager tm = currentDb_.TransactionManager)
			{
				LayerTableRecord lt = (LayerTableRecord)tm.GetObject(id, OpenMode.ForRead, false);


				_AddExistingLayer(new LayerRecord(lt, this));
			}
		}

		internal LayerFilterProxy RootFilterProxy
		{
			get
			{
				return rootFilter_;
			}
		}

		public LayerFilter RootFilter
		{
			get
			{
				if (rootFilter_ != null)
					return rootFilter_.RealFilter;
				return null;
			}
		}

		internal delegate void CurrentFilterChangedEventHandler(object sender, CurrentFilterChangedEventArgs e);

		internal class CurrentFilterChangedEventArgs : EventArgs
		{
			LayerFilterProxy current_;

			public CurrentFilterChangedEventArgs(LayerFilterProxy current)
			{
				current_ = current;
			}

			public LayerFilterProxy Current { get { return current_; } }
		}

		internal event CurrentFilterChangedEventHandler CurrentFilterChanged;
		/// <summary>
		/// Storing a proxy with the same name and equal filter content replaces the reference but
		/// skips the view rebuild and the event; any other change rebuilds the view and notifies
		/// listeners.
		/// </summary>
		internal LayerFilterProxy CurrentFilterProxy
		{
			get
			{
				return currentFilter_;
			}
			set
			{
				if (!ReferenceEquals(currentFilter_, value))
				{
					LayerFilterProxy oldCurrentFilter = currentFilter_;
					currentFilter_ = value;
					// don't update UI if the filter doesn't change
					if (oldCurrentFilter != null && value != null
						&& oldCurrentFilter.Name == value.Name
						&& LayerFilterCompareTool.CompareTo(oldCurrentFilter.RealFilter, value.RealFilter))
						return;

					currentView_.SetView(value, displayFiltersInLayerList_, InvertFilter);

					if (CurrentFilterChanged != null)
						CurrentFilterChanged(this, new CurrentFilterChangedEventArgs(currentFilter_));
				}
			}
		}

		/// <summary>
		/// Reads through currentFilter_ without a null check, so a current filter has to exist when
		/// this is called.
		/// </summary>
		public LayerFilter CurrentFilter
		{
			get
			{
				return currentFilter_.RealFilter;
			}
		}

		internal delegate void AddFilterEventHandler(object sender, FilterOperationEventArgs e);
		internal delegate void RemoveFilterEventHandler(object sender, FilterOperationEventArgs e);

		internal class FilterOperationEventArgs : EventArgs
		{
			LayerFilterProxy parent_;
			LayerFilterProxy child_;

			public FilterOperationEventArgs(LayerFilterProxy parent, LayerFilterProxy child)
			{
				parent_ = parent;
				child_ = child;
			}

			public LayerFilterProxy Parent { get { return parent_; } }
			public LayerFilterProxy Child { get { return child_; } }
		}

		internal event AddFilterEventHandler FilterAdded;

		internal void AddFilterProxy(LayerFilterProxy parent, LayerFilterProxy child)
		{
			AddFilterProxy(parent, child, true);
		}

		/// <summary>
		/// A null parent means the root; if there is no root either, the child is not nested
		/// anywhere and AddExistingFilterProxy makes it the root.
		/// </summary>
		internal void AddFilterProxy(LayerFilterProxy parent, LayerFilterProxy child, bool bSetChildCurrent)
		{
			if (parent == null)
				parent = rootFilter_;
			if (parent != null)
				parent.RealFilter.NestedFilters.Add(child.RealFilter);
			AddExistingFilterProxy(parent, child, bSetChildCurrent);
		}

		/// <summary>
		/// Listeners hear about the new filter before it is made current. A filter that is not made
		/// current still gets its record in the layer list when filters are shown there.
		/// </summary>
		internal void AddExistingFilterProxy(LayerFilterProxy parent, LayerFilterProxy child, bool bSetChildCurrent)
		{
			if (parent == null)
				rootFilter_ = child;

			if (FilterAdded != null)
				FilterAdded(this, new FilterOperationEventArgs(parent, child));

			if (bSetChildCurrent)
				CurrentFilterProxy = child;
			else
			{
				if (displayFiltersInLayerList_)
					CurrentView.AddFilterRecord(child.FilterRecord);
			}
		}

		/// <summary>
		/// Nests the filter under the current filter and makes it current.
		/// </summary>
		public void AddFilter(LayerFilter filter)
		{
			AddFilterProxy(CurrentFilterProxy, MapFilterToProxy(filter));
		}

		public void RemoveCurrentFilter()
		{
			RemoveFilterProxy(CurrentFilterProxy);
		}

		internal event RemoveFilterEventHandler FilterRemoved;

		/// <summary>
		/// Detaches the filter from its parent, notifies listeners, makes the parent current if the
		/// removed filter was current, unmaps the whole subtree and finally disposes the filter. A
		/// filter without a parent was the root, so the root is cleared.
		/// </summary>
		internal void RemoveFilterProxy(LayerFilterProxy filter)
		{
			LayerFilterProxy parent = MapFilterToProxy(filter.RealFilter.Parent);

			if (parent != null)
			{
				parent.RealFilter.NestedFilters.Remove(filter.RealFilter);
				currentView_.RemoveFilterRecord(filter.FilterRecord);
			}
			else
				rootFilter_ = null;

			if (FilterRemoved != null)
				FilterRemoved(this, new FilterOperationEventArgs(parent, filter));

			if (object.ReferenceEquals(filter, currentFilter_))
				CurrentFilterProxy = parent;

			RemoveFilterFromMap(filter.RealFilter, true);

			// dispose directly here, since we take an object when creating the filter proxy
			filter.RealFilter.Dispose();
		}

		/// <summary>
		/// Depth-first, parent before children, with a case-insensitive name match; the first match
		/// is returned.
		/// </summary>
		internal static LayerFilter FindFilterWorker(string name, LayerFilter parent)
		{
			LayerFilter filter;
			if (parent == null)
				return null;

			if (string.Compare(parent.Name, name, true) == 0)
				return parent;

			foreach (LayerFilter nested in parent.NestedFilters)
			{
				if ((filter = FindFilterWorker(name, nested)) != null)
					return filter;
			}
			return null;
		}

		internal LayerFilterProxy FindFilter(string name)
		{
			LayerFilter filter = FindFilterWorker(name, RootFilter);
			if (filter != null)
				return MapFilterToProxy(filter);
			return null;
		}

		/// <summary>
		/// Fills the title, instruction and content placeholders of the generic close-only task
		/// dialog.
		/// </summary>
		public void ShowMessage(string title, string mainInstruction, string content)
		{
			Dictionary<string, string> replace = new Dictionary<string, string>();
			replace.Add("Title", title);
			replace.Add("MainInstruction", mainInstruction);
			replace.Add("Content", content);

			TaskDialog td = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), AcadTaskDialogs.LayerManagerShowMessageClose, replace);
			td.Show(TaskDialogParent);
		}

		/// <summary>
		/// Gets the handle of the parent window for task dialogs. 
		/// 
		/// For the modeless Layer Manager with multi-document activation enabled, 
		/// we use the application main window; otherwise the active window.
		/// </summary>
		public IntPtr TaskDialogParent
		{
			get
			{
				if (!bModal_ && LayerUtilities.IsMultiDocumentActivationEnabled)
					return Core.Application.MainWindow.Handle;
				return GetActiveWindow();
			}
		}

		/// <summary>
		/// This method is used to show various messages specific to Layer Manager.
		/// </summary>
		/// 
		/// <param name="layerMessageType">
		/// The special type of message to be shown.
		/// </param>
		/// 
		/// <returns>
		/// <c>DialogResult.Yes</c> or <c>DialogResult.No</c> for the matching dialog buttons;
		/// in all other cases returns <c>DialogResult.OK</c>.
		/// </returns>
		public DialogResult ShowMessage(LayerMessageType layerMessageType)
		{
			Dictionary<string, string> replace = null;
			// Message types without a case below fall back to the generic close-only dialog. Only
			// the cannot-make-current messages fill a placeholder: the modal one adds a reason
			// line and the modeless one leaves it empty.
			string sTaskDlgType = AcadTaskDialogs.LayerManagerShowMessageClose;
			switch (layerMessageType)
			{
				case LayerMessageType.kSingleLayerNotDeleted:
					sTaskDlgType = AcadTaskDialogs.LayerManagerSingleLayerNotDeleted;
					break;

				case LayerMessageType.kExcessLayerFilters:
					sTaskDlgType = AcadTaskDialogs.LayerManagerExcessLayerFilters;
					break;

				case LayerMessageType.kCannotMakeCurrentModal:
					sTaskDlgType = AcadTaskDialogs.LayerManagerCannotMakeCurrent;
					replace = new Dictionary<string, string>();
					replace.Add("bModal", "• Layers marked for deletion");
					break;

				case LayerMessageType.kCannotMakeCurrentModalless:
					sTaskDlgType = AcadTaskDialogs.LayerManagerCannotMakeCurrent;
					replace = new Dictionary<string, string>();
					replace.Add("bModal", "");
					break;

				case LayerMessageType.kCurrentLayerOff:
					sTaskDlgType = AcadTaskDialogs.LayerManagerCurrentLayerOff;
					break;

				case LayerMessageType.kLayerRename:
					sTaskDlgType = AcadTaskDialogs.LayerManagerLayerRename;
					break;

				case LayerMessageType.kLayerCannotFreeze:
					sTaskDlgType = AcadTaskDialogs.LayerManagerLayerCannotFreeze;
					break;

				case LayerMessageType.kCannotAdjustPlotSetting:
					sTaskDlgType = AcadTaskDialogs.LayerManagerCannotAdjustPlotSetting;
					break;

				case LayerMessageType.kNewLayerFilteredWarning:
					sTaskDlgType = AcadTaskDialogs.LayerManagerNewLayerFilteredWarning;
					break;

				case LayerMessageType.kUnableToModifyLayers:
					sTaskDlgType = AcadTaskDialogs.LayerManagerUnableToModifyLayersWarning;
					break;
			}

			TaskDialog td = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), sTaskDlgType, replace);
			int ret = td.Show(TaskDialogParent);

			if (ret == 1001)
				return DialogResult.Yes;
			else if (ret == 1002)
				return DialogResult.No;
			return DialogResult.OK;
		}

		/// <summary>
		/// Fills two placeholders with the not-deleted and selected counts. The returned button ids
		/// map to Yes or No in the same way as in ShowMessage.
		/// </summary>
		public DialogResult ShowDeleteLayerWarning(int notDeleted, int selected)
		{
			Dictionary<string, string> replace = new Dictionary<string, string>();
			replace.Add("N", notDeleted.ToString());
			replace.Add("Number", selected.ToString());

			TaskDialog td = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), AcadTaskDialogs.LayerManagerMutipleLayerNotDeleted, replace);
			int ret = td.Show(TaskDialogParent);

			if (ret == 1001)
				return DialogResult.Yes;
			if (ret == 1002)
				return DialogResult.No;
			return DialogResult.OK;
		}

		internal void ClearErrors()
		{
			reportedErrorTypes_.Clear();
		}

		/// <summary>
		/// Errors marked for the UI are shown once per exception type until ClearErrors. Every such
		/// error shows the cannot-freeze message.
		/// </summary>
		internal void ReportError(InvalidPropertyValueException e)
		{
			if (e.ReportOnUI)
			{
				Type errorType = e.GetType();

				if (!reportedErrorTypes_.Contains(errorType))
				{
					reportedErrorTypes_.Add(errorType);

					ShowMessage(LayerMessageType.kLayerCannotFreeze);
				}
			}
		}

		internal PropertyDescriptorCollection CreateLayerProperties()
		{
			// The array order sets the column order, so index 1 must stay the name column to match
			// NameColumn.
			PropertyDescriptor[] descriptors = new PropertyDescriptor[20];
			descriptors[0] = new IsUsedPropertyDescriptor();
			descriptors[1] = new NamePropertyDescriptor();
			descriptors[2] = new IsFrozenPropertyDescriptor();
			descriptors[3] = new IsOnPropertyDescriptor();
			descriptors[4] = new IsLockedPropertyDescriptor();
			descriptors[5] = new ColorPropertyDescriptor();
			descriptors[6] = new LinetypeNamePropertyDescriptor();
			descriptors[7] = new LineWeightPropertyDescriptor();
			descriptors[8] = new TransparencyPropertyDescriptor();
			descriptors[9] = new PlotStyleNamePropertyDescriptor(this);
			descriptors[10] = new IsPlottablePropertyDescriptor();
			descriptors[11] = new DescriptionPropertyDescriptor();
			descriptors[12] = new ViewportVisibilityCurrentPropertyDescriptor();
			descriptors[13] = new ViewportVisibilityDefaultPropertyDescriptor();
			descriptors[14] = new ViewportColorPropertyDescriptor();
			descriptors[15] = new ViewportLinetypeNamePropertyDescriptor();
			descriptors[16] = new ViewportLineWeightPropertyDescriptor();
			descriptors[17] = new ViewportTransparencyPropertyDescriptor();
			descriptors[18] = new ViewportPlotStyleNamePropertyDescriptor(this);
			descriptors[19] = new FillColumnPropertyDescriptor();

			return new PropertyDescriptorCollection(descriptors);
		}

		[DllImport("comctl32")]
		extern static IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

		[DllImport("user32.dll")]
		extern static bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// Linear search of the icon cache by image-list handle and original index.
		/// </summary>
		ImageMapEntry GetMappedImage(IntPtr handle, int index)
		{
			for (int i = 0; i < imageMap_.Count; i++)
			{
				ImageMapEntry mapEntry = (ImageMapEntry)imageMap_[i];
				if (mapEntry.handle == handle && mapEntry.originalIndex == index)
					return mapEntry;
			}
			return null;
		}

		/// <summary>
		/// Filters can carry icons from a different image list. Each such icon is copied once into
		/// imageList, and the out indices are translated to the copies. For example, icons 3 and 4
		/// copied into a list of 10 images become 10 and 11, and later calls reuse them. With no
		/// foreign list, the indices are returned as given.
		/// </summary>
		internal void GetImages(LayerFilter filter, ImageList imageList, out int normal, out int selected)
		{
			LayerFilterDisplayImages images = filter.DisplayImages;
			normal = images.ImageIndex;
			selected = images.SelectedImageIndex;
			if (images.ImageListHandle != IntPtr.Zero)
			{
				for (int i = 0; i < 2; i++)
				{
					int originalIndex;
					if (i == 0)
						originalIndex = images.ImageIndex;
					else
						originalIndex = images.SelectedImageIndex;

					ImageMapEntry entry = GetMappedImage(images.ImageListHandle, originalIndex);
					if (entry == null)
					{
						entry = new ImageMapEntry();
						entry.handle = images.ImageListHandle;
						entry.originalIndex = originalIndex;
						IntPtr hIcon = ImageList_GetIcon(images.ImageListHandle, originalIndex, ILD_NORMAL);
						using (Icon icon = Icon.FromHandle(hIcon))
							imageList.Images.Add(icon);
						// The icon handle from ImageList_GetIcon has to be destroyed separately,
						// because an Icon created with Icon.FromHandle does not own its handle.
						DestroyIcon(hIcon);
						entry.newIndex = imageList.Images.Count - 1;
						imageMap_.Add(entry);
					}
					else
						originalIndex = entry.newIndex;

					if (i == 0)
						normal = originalIndex;
					else
						selected = originalIndex;
				}
			}
		}

		/// <summary>
		/// Regenerates a single layer right away with regen flag 1.
		/// </summary>
		internal void RegenLayer(LayerRecord lr)
		{
			// in modal mode, we need to call this here instead of Commit b/c
			// we don't generate a sequence end when the dialog is dismissed.
			ArrayList regenList = new ArrayList();
			regenList.Add(lr.ObjectId);
			LayerUtilities.RegenLayers((ObjectId[])regenList.ToArray(typeof(ObjectId)),
				regenPending_, 1);
		}

		/// <summary>
		/// The values ShowMessage switches on to pick a task dialog.
		/// </summary>
		public enum LayerMessageType
		{
			kSingleLayerNotDeleted = 0,
			kExcessLayerFilters = 1,
			kCannotMakeCurrentModal = 2,
			kCannotMakeCurrentModalless = 3,
			kCurrentLayerOff = 4,
			kLayerRename = 5,
			kLayerCannotFreeze = 6,
			kCannotAdjustPlotSetting = 7,
			kNewLayerFilteredWarning = 8,
			kUnableToModifyLayers = 9,
		}
	}
}
