/*
 * Keeps a layer row's values in a local cache built from a layer data item, and serves them
 * whenever no real layer record is attached (realLayer_ is null); once one is attached, most
 * members defer to the base class. The constructor fills the cache with SynchCachedProperties and
 * subscribes to the item's PropertyChanged event. The event handler decides whether to resync from
 * the static CommandPiper.LayerCount counter and the ForceSyncOnce flag. Property setters go
 * through SetProperty, which checks the change, sends it as a command through a CommandPiper
 * unless SkipSend is set, and then updates the cache and raises the matching change notification.
 * UnwireEvent detaches the handler again.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.LayerManager {
  internal class LayerRecordImmediate : LayerRecord {
    /// <summary>
    /// The data item is cast to ICustomTypeDescriptor and to INotifyPropertyChanged, so an item
    /// that lacks either interface makes the constructor throw InvalidCastException. Leaving
    /// realLayer_ null puts the record in cache mode.
    /// </summary>
    public LayerRecordImmediate(Autodesk.AutoCAD.Windows.Data.IDataItem ltr,
                                LayerViewManager mgr)
      : base(mgr) {
      id_ = ltr.ObjectId;
      realLayer_ = null;
      cache_ = new CachedLayer();
      // The cache is filled before the handler is attached, so the first PropertyChanged event
      // always finds populated cached values to compare and overwrite.
      SynchCachedProperties((System.ComponentModel.ICustomTypeDescriptor)(object)ltr);
      layerNotify_ = (System.ComponentModel.INotifyPropertyChanged)(object)ltr;
      layerNotify_.PropertyChanged += LayerRecordImmediate_PropertyChanged;
      skipSend_ = false;
    }

    /// <summary>
    /// The data item's event holds a reference to this record through the handler, so until this is
    /// called the record stays reachable and keeps reacting to the item's changes.
    /// </summary>
    public void UnwireEvent() {
      layerNotify_.PropertyChanged -= LayerRecordImmediate_PropertyChanged;
    }

    /// <summary>
    /// When set, the next PropertyChanged event resyncs the cache even if the shared counter is
    /// nonzero; the handler then clears the flag, so it covers exactly one event.
    /// </summary>
    internal bool ForceSyncOnce {
      get { return forceSyncOnce_; }
      set { forceSyncOnce_ = value; }
    }

    private void LayerRecordImmediate_PropertyChanged(object sender,
      System.ComponentModel.PropertyChangedEventArgs e) {
      // Trace: with a count of 0, the cache is resynced. With a count of 3 and no flag, the count
      // only drops to 2. With a count of 1 and no flag, nothing changes. With the flag set and a
      // count of 3, the cache is resynced, the count drops to 2 and the flag is cleared.
      if (0 == CommandPiper.LayerCount || ForceSyncOnce) {
        SynchCachedProperties((System.ComponentModel.ICustomTypeDescriptor)sender);
        // ItemChanged is only fired while the view is not already marked for sorting;
        // SynchCachedProperties may have just set NeedSort if the sort column's value changed.
        if (!mgr_.CurrentView.NeedSort) {
          mgr_.CurrentView.FireItemChanged(this);
        }
        if (ForceSyncOnce) {
          // The counter is never lowered below 1 here, so a forced sync at a count of 1 leaves it
          // at 1.
          if (CommandPiper.LayerCount > 1) {
            --CommandPiper.LayerCount;
          }
          ForceSyncOnce = false;
        }
      }
      else if (CommandPiper.LayerCount > 1) {
        --CommandPiper.LayerCount;
      }
    }

    /// <summary>
    /// A record is "future" when it has neither a real layer nor a database id. Such rows never
    /// open a database object in IsUsed, AllowErase or IsErased.
    /// </summary>
    public bool IsFuture {
      get {
        return null == realLayer_ && id_.IsNull;
      }
    }

    /// <summary>
    /// While true, SetProperty creates no CommandPiper, so changes only update the cache and raise
    /// notifications. The IsOn setter also skips the current-layer prompt.
    /// </summary>
    public bool SkipSend {
      get {
        return skipSend_;
      }
      set {
        skipSend_ = value;
      }
    }
    public override ObjectId ObjectId {
      get {
        if (null != realLayer_)
          return base.ObjectId;
        // In cache mode the id captured from the data item is returned; it is null for future
        // layers.
        return id_;
      }
    }

    public override bool IsDependent {
      get {
        if (null != realLayer_)
          return base.IsDependent;
        return cache_.IsDependent;
      }
    }

    public override Database Database {
      get {
        if (null != realLayer_)
          return base.Database;
        // For a future layer id_ is null, so this returns whatever a null ObjectId reports as its
        // database.
        return id_.Database;
      }
    }
   
    public override LayerViewportProperties EditingViewportProperties {
      get {
        if (null != realLayer_)
          return base.EditingViewportProperties;
        // No viewport property set exists without a real layer.
        return null;
      }
    }
   


    /// <summary>
    /// Returns a boxed AbstractRecord.StatusType, or null when the layer record cannot be opened.
    /// The status comes from the erased flag, whether this is the manager's current layer, the
    /// database's IsUsed flag and whether viewport overrides exist.
    /// </summary>
    public override object IsUsed {
      get {
        if (null != realLayer_)
          return base.IsUsed;
        AbstractRecord.StatusType ret;
        // Future layers have no database object, so their usage is inferred. Trace: if current,
        // the result is kCurrent, or kVPCurrent with overrides. Otherwise, with usage display on,
        // it is kNull, or kVPUnused with overrides. With usage display off, it is kUsed, or
        // kVPUsed with overrides.
        if (IsFuture) {
          ret = AbstractRecord.StatusType.kUsed;
          if (!(mgr_.CurrentLayer != this)) {
            ret = IsOverride ? AbstractRecord.StatusType.kVPCurrent : AbstractRecord.StatusType.kCurrent;
          } else if (mgr_.ShowLayerUsage) {
            if (IsOverride) {
              ret = AbstractRecord.StatusType.kVPUnused;
            } else {
              ret = AbstractRecord.StatusType.kNull;
            }
          } else if (IsOverride) {
            ret = AbstractRecord.StatusType.kVPUsed;
          }
          return ret;
        }
        LayerTableRecord ltr = null;
        //This works if it is during Layer manager session. There may be no
        //ending transaction when the session is ended. So only LayerTableRecord
        //defined
        Transaction trans = id_.Database.TransactionManager.TopTransaction;
        if (null == trans) {
          try {
            // Any failure to open, for example an erased or invalid id, makes the getter return
            // null rather than a status.
            ltr = (LayerTableRecord)id_.Open(OpenMode.ForRead);
          }
          catch (System.Exception) {
            return null;
          }
        }
        else {
          ltr = (LayerTableRecord)trans.GetObject(id_, OpenMode.ForRead);
        }
        if (null == ltr) {
          return null;
        }

        //has to view the override layer as used. Otherwise the color change
        //can not be sent for undo'ing.
        AbstractRecord.StatusType status = AbstractRecord.StatusType.kNull;
        // An erased record reports kErased whatever its current or override state is.
        if (ltr.IsErased) {
          status = AbstractRecord.StatusType.kErased;
        }
        else {
          bool isOverride = IsOverride;
          bool isCurrent = (mgr_.CurrentLayer == this);
          bool isUsed = ltr.IsUsed;
          // Current takes precedence over used, and used over unused. Each of the three picks its
          // viewport-override variant when IsOverride is true.
          if (isCurrent)
            status = isOverride ? AbstractRecord.StatusType.kVPCurrent : AbstractRecord.StatusType.kCurrent;
          else if (isUsed)
            status = isOverride ? AbstractRecord.StatusType.kVPUsed : AbstractRecord.StatusType.kUsed;
          else
            status = isOverride ? AbstractRecord.StatusType.kVPUnused : AbstractRecord.StatusType.kNull;
        }

        // The record is closed only when it was opened directly; an object obtained from the
        // transaction is left for the transaction to close.
        if (null == trans) {
          ltr.Close();
        }
        return status;
      }
      set {
        // Usage is derived from the database and the manager, so assigning it always throws.
        throw new System.InvalidOperationException();
      }
    }

    //the Clone() is not for Undo support; it prevents problems caused by two names
    //being the same item
    public override object Name {
      get {
        if (null != realLayer_)
          return base.Name;
        return ((string)cache_.Name).Clone();
      }
      set {
        if (null != realLayer_) {
          base.Name = value;
        }
        else {
          SetProperty(LTRProperty.kName, value);
        }
      }
    }

    public override object IsOn {
      get {
        if (null != realLayer_)
          return base.IsOn;
        return cache_.IsOn;
      }
      set {
        if (null != realLayer_) {
          base.IsOn = value;
        }
        else {
          // Turning the current layer off asks the user first, unless SkipSend is set. A Yes
          // answer aborts by throwing CurrentLayerOffAbortedException and carries the requested
          // value; any other answer lets the change proceed.
          if (!(bool)value && this == mgr_.CurrentLayer && !skipSend_) {
            DialogResult ret = mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCurrentLayerOff);
            if (ret == DialogResult.Yes)
              throw new CurrentLayerOffAbortedException(value);
          }
          SetProperty(LTRProperty.kIsOn, value);
        }
      }
    }

    public override object IsFrozen {
      get {
        if (null != realLayer_)
          return base.IsFrozen;
        return cache_.IsFrozen;
      }
      set {
        if (null != realLayer_) {
          base.IsFrozen = value;
        }
        else {
          SetProperty(LTRProperty.kIsFrozen, value);
        }
      }
    }

    public override object IsLocked {
      get {
        if (null != realLayer_)
          return base.IsLocked;
        return cache_.IsLocked;
      }
      set {
        if (null != realLayer_) {
          base.IsLocked = value;
        }
        else {
          SetProperty(LTRProperty.kIsLocked, value);
        }
      }
    }

    public override object Color {
      get {
        if (null != realLayer_)
          return base.Color;
        return cache_.Color;
      }
      set {
        if (null != realLayer_) {
          base.Color = value;
        }
        else {
          SetProperty(LTRProperty.kColor, value);
          // After a color change in cache mode, the static counter that the PropertyChanged
          // handler reads is lowered by one.
          --CommandPiper.LayerCount;
        }
      }
    }

    public override object LinetypeName {
      get {
        if (null != realLayer_)
          return base.LinetypeName;
        // Returns a clone of the cached string, as Name does.
        return ((string)cache_.LinetypeName).Clone();
      }
      set {
        if (null != realLayer_) {
          base.LinetypeName = value;
        }
        else {
          SetProperty(LTRProperty.kLinetypeName, value);
        }
      }
    }
    public override object LineWeight {
      get {
        if (null != realLayer_)
          return base.LineWeight;
        return cache_.LineWeight;
      }
      set {
        if (null != realLayer_) {
          base.LineWeight = value;
        }
        else {
          SetProperty(LTRProperty.kLineWeight, value);
        }
      }
    }
    public override object Transparency {
      get {
        if (null != realLayer_)
          return base.Transparency;
        return cache_.Transparency;
      }
      set {
        if (null != realLayer_) {
          base.Transparency = value;
        }
        else {
          SetProperty(LTRProperty.kTransparency, value);
        }
      }
    }

    public override object PlotStyleName {
      get {
        if (null != realLayer_)
          return base.PlotStyleName;
        return ((string)cache_.PlotStyleName).Clone();
      }
      set {
        if (null != realLayer_) {
          base.PlotStyleName = value;
        }
        else {
          SetProperty(LTRProperty.kPlotStyleName, value);
        }
      }
    }

    public override object IsPlottable {
      get {
        if (null != realLayer_)
          return base.IsPlottable;
        return cache_.IsPlottable;
      }
      set {
        if (null != realLayer_) {
          base.IsPlottable = value;
        }
        else {
          SetProperty(LTRProperty.kIsPlottable, value);
        }
      }
    }
    public override object ViewportVisibilityCurrent {
      get {
        if (null != realLayer_)
          return base.ViewportVisibilityCurrent;
        return cache_.ViewportVisibilityCurrent;
      }
      set {
        if (null != realLayer_) {
          base.ViewportVisibilityCurrent = value;
        }
        else {
          SetProperty(LTRProperty.kViewportVisibilityCurrent, value);
        }
      }
    }

    public override object ViewportVisibilityDefault {
      get {
        if (null != realLayer_)
          return base.ViewportVisibilityDefault;
        return cache_.ViewportVisibilityDefault;
      }
      set {
        if (null != realLayer_) {
          base.ViewportVisibilityDefault = value;
        }
        else {
          SetProperty(LTRProperty.kViewportVisibilityDefault, value);
        }
      }
    }

    public override bool ViewportColorIsOverride {
      get {
        if (null != realLayer_)
          return base.ViewportColorIsOverride;
        return cache_.ViewportColorIsOverride;
      }
      set {
        if (null != realLayer_) {
          base.ViewportColorIsOverride = value;
        }
        else {
          // Only false is handled locally. True goes to SetProperty, whose checking switch has no
          // case for the IsOverride keys and throws InvalidOperationException. The override flag
          // is instead set to true by assigning ViewportColor, which does so in SetProperty.
          if (value) {
            SetProperty(LTRProperty.kViewportColorIsOverride, value);
          }
          else {
            // Clearing the override sends no command. It only drops the flag and copies the
            // layer's own color back, so reads show the non-override value.
            cache_.ViewportColorIsOverride = false;
            cache_.ViewportColor = cache_.Color;
          }
        }
      }
    }

    public override object ViewportColor {
      get {
        if (null != realLayer_)
          return base.ViewportColor;
        return cache_.ViewportColor;
      }
      set {
        if (null != realLayer_) {
          base.ViewportColor = value;
        }
        else {
          SetProperty(LTRProperty.kViewportColor, value);
          // Like the Color setter, this lowers the shared counter after the viewport color change.
          --CommandPiper.LayerCount;
        }
      }
    }
    public override bool ViewportLinetypeNameIsOverride {
      get {
        if (null != realLayer_)
          return base.ViewportLinetypeNameIsOverride;
        return cache_.ViewportLinetypeNameIsOverride;
      }
      set {
        if (null != realLayer_) {
          base.ViewportLinetypeNameIsOverride = value;
        }
        else {
          if (value) {
            SetProperty(LTRProperty.kViewportLinetypeNameIsOverride, value);
          }
          else {
            cache_.ViewportLinetypeNameIsOverride = false;
            // The override linetype falls back to a clone of the layer's linetype name.
            cache_.ViewportLinetypeName = ((string)cache_.LinetypeName).Clone();
          }
        }
      }
    }
    public override object ViewportLinetypeName {
      get {
        if (null != realLayer_)
          return base.ViewportLinetypeName;
        return cache_.ViewportLinetypeName;
      }
      set {
        if (null != realLayer_) {
          base.ViewportLinetypeName = value;
        }
        else {
          SetProperty(LTRProperty.kViewportLinetypeName, value);
        }
      }
    }

    public override bool ViewportLineWeightIsOverride {
      get {
        if (null != realLayer_)
          return base.ViewportLineWeightIsOverride;
        return cache_.ViewportLineWeightIsOverride;
      }
      set {
        if (null != realLayer_) {
          base.ViewportLineWeightIsOverride = value;
        }
        else {
          if (value) {
            SetProperty(LTRProperty.kViewportLineWeightIsOverride, value);
          }
          else {
            cache_.ViewportLineWeightIsOverride = false;
            // Reverting copies the cached base line weight into the viewport value without sending
            // a command.
            cache_.ViewportLineWeight = cache_.LineWeight;
          }
        }
      }
    }
    public override object ViewportLineWeight {
      get {
        if (null != realLayer_)
          return base.ViewportLineWeight;
        return cache_.ViewportLineWeight;
      }
      set {
        if (null != realLayer_) {
          base.ViewportLineWeight = value;
        }
        else {
          SetProperty(LTRProperty.kViewportLineWeight, value);
        }
      }
    }

    public override bool ViewportTransparencyIsOverride {
      get {
        if (null != realLayer_)
          return base.ViewportTransparencyIsOverride;
        return cache_.ViewportTransparencyIsOverride;
      }
      set {
        if (null != realLayer_) {
          base.ViewportTransparencyIsOverride = value;
        }
        else {
          if (value) {
            SetProperty(LTRProperty.kViewportTransparencyIsOverride, value);
          }
          else {
            cache_.ViewportTransparencyIsOverride = false;
            // Reverting copies the cached base transparency string into the viewport value.
            cache_.ViewportTransparency = cache_.Transparency;
          }
        }
      }
    }
    public override object ViewportTransparency {
      get {
        if (null != realLayer_)
          return base.ViewportTransparency;
        return cache_.ViewportTransparency;
      }
      set {
        if (null != realLayer_) {
          base.ViewportTransparency = value;
        }
        else {
          SetProperty(LTRProperty.kViewportTransparency, value);
        }
      }
    }

    public override bool ViewportPlotStyleNameIsOverride {
      get {
        if (null != realLayer_)
          return base.ViewportPlotStyleNameIsOverride;
        return cache_.ViewportPlotStyleNameIsOverride;
      }
      set {
        if (null != realLayer_) {
          base.ViewportPlotStyleNameIsOverride = value;
        }
        else {
          if (value) {
            SetProperty(LTRProperty.kViewportPlotStyleNameIsOverride, value);
          }
          else {
            cache_.ViewportPlotStyleNameIsOverride = false;
            // Reverting copies a clone of the cached plot style name into the viewport value.
            cache_.ViewportPlotStyleName = ((string)cache_.PlotStyleName).Clone();
          }
        }
      }
    }
    public override object ViewportPlotStyleName {
      get {
        if (null != realLayer_)
          return base.ViewportPlotStyleName;
        return cache_.ViewportPlotStyleName;
      }
      set {
        if (null != realLayer_) {
          base.ViewportPlotStyleName = value;
        }
        else {
          SetProperty(LTRProperty.kViewportPlotStyleName, value);
        }
      }
    }

    public override object Description {
      get {
        // Unlike the other getters, this one checks the cache first even when a real layer is
        // attached, and falls back to the base value only when the cached description is null,
        // empty or whitespace.
        string desc = (string)cache_.Description;
        if (null != desc && desc.Trim().Length > 0)
          return desc;
        return base.Description;
      }
      set {
        if (null != realLayer_) {
          base.Description = value;
        }
        else {
          SetProperty(LTRProperty.kDescription, value);
        }
      }
    }

    /// <summary>
    /// Future layers can always be erased. Otherwise the record is opened and checked against the
    /// rules below. A runtime exception while opening yields false.
    /// </summary>
    public override bool AllowErase {
      get {
        if (null != realLayer_)
          return base.AllowErase;
        if (IsFuture)
          return true;
        {
          bool eraseable = true;
          LayerTableRecord ltr = null;
          Database db = null;
          Transaction t = null;
          if (null == realLayer_) {
            db = id_.Database;
            if (null != db) { t = db.TransactionManager.TopTransaction; }
            try {
              if (null == t) {
                ltr = (LayerTableRecord)id_.Open(OpenMode.ForRead);
              }
              else {
                ltr = t.GetObject(id_, OpenMode.ForRead) as LayerTableRecord;
              }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception) {
              //in case the object is being deleted but has not been closed.
              return false;
            }
          }
          else {
            db = realLayer_.Database;
            ltr = realLayer_;
          }
          if (null != ltr) {
            // The layer is not erasable if it is used, dependent, the manager's current layer,
            // layer 0 or the Defpoints layer; any one of these is enough.
            if (ltr.IsUsed ||
              ltr.IsDependent ||
              mgr_.CurrentLayer.RealLayer == ltr ||
              SymbolUtilityServices.GetLayerZeroId(db) == ltr.ObjectId ||
              SymbolUtilityServices.GetLayerDefpointsId(db) == ltr.ObjectId) {
              eraseable = false;
            }
            // The record is closed only if it was opened with Open rather than through the top
            // transaction.
            if ((null == realLayer_) && (null == t)) {
              ltr.Close();
            }
          }
          return eraseable;
        }
      }
    }

    public override bool IsErased {
      get {
        if (null != realLayer_)
          return base.IsErased;
        // A future layer has nothing in the database to be erased, so it reports false without
        // consulting the cache.
        if (IsFuture)
          return false;
        return cache_.IsErased;
      }
      set {
        if (null != realLayer_) {
          base.IsErased = value;
        }
        else {
          // SetProperty checks AllowErase first. Only a true value marks the layer erased and
          // sends a delete; false passes through with no effect.
          SetProperty(LTRProperty.kIsErased, value);
        }
      }
    }

    public override bool IsReconciled {
      get {
        if (null != realLayer_)
          return base.IsReconciled;
        return cache_.IsReconciled;
      }
      set {
        if (null != realLayer_) {
          base.IsReconciled = value;
        }
        else {
          // SetProperty throws InvalidOperationException for false, so reconciliation can only be
          // turned on.
          SetProperty(LTRProperty.kIsReconciled, value);
        }
      }
    }

    public override bool IsOverride {
      get {
        if (null != realLayer_)
          return base.IsOverride;
        return cache_.IsOverride;
      }
      set {
        if (null != realLayer_) {
          // With a real layer attached the assignment is ignored; in cache mode only the cached
          // flag changes, and no command is sent.
          return;
        }
        cache_.IsOverride = value;
      }
    }

    //All data is cached. SynchCachedProperties syncs the cached data
    //with the properties of the layer data item.
    public void SynchCachedProperties(System.ComponentModel.ICustomTypeDescriptor ltr) {
      // The data item exposes its values only through property descriptors looked up by name, and
      // a missing name gives a null descriptor and a NullReferenceException. The linetype is a
      // nested descriptor object whose Name gives the linetype name.
      System.ComponentModel.PropertyDescriptorCollection col = ltr.GetProperties();
      System.ComponentModel.ICustomTypeDescriptor ctd = (System.ComponentModel.ICustomTypeDescriptor)col["LinetypeObjectId"].GetValue(ltr);
      //sort
      System.ComponentModel.PropertyDescriptor currProp = mgr_.SortProperty;
      // Before the cache is overwritten, the sort column's old and new text are compared so the
      // view can be marked for re-sorting. This is skipped when there is no view, a sort is
      // already pending, there is no sort property, or the cached name is still DBNull.Value.
      if (null != mgr_.CurrentView && (!mgr_.CurrentView.NeedSort)
        && (null != currProp) && (cache_.Name != DBNull.Value)) {
        // The old text is read through the sort descriptor from this record, which in cache mode
        // means from the cached values.
        string oldStr = currProp.GetValue(this).ToString();
        string newStr = null;
        string propName = currProp.DisplayName;
        switch (propName) {
          case "IsOn":
            // The data item stores IsOff, while the record exposes IsOn, so the value is inverted.
            // For example, IsOff true compares as "False".
            newStr = (!(bool)col["IsOff"].GetValue(ltr)).ToString();
            break;
          case "LinetypeName":
            newStr = ctd.GetProperties()["Name"].GetValue(ctd).ToString();
            break;
          case "ViewportColor":
            newStr = cache_.Color.ToString();
            // Viewport columns compare the override value when the item has one, and otherwise the
            // layer's own value.
            if ((bool)col["HasColorOverride"].GetValue(ltr)) {
              newStr = col["ColorOverride"].GetValue(ltr).ToString();
            }
            break;
          case "ViewportLinetypeName":
            newStr = cache_.LinetypeName.ToString();
            if ((bool)col["HasLinetypeObjectIdOverride"].GetValue(ltr)) {
              System.ComponentModel.PropertyDescriptor ovrPd = col["LinetypeObjectIdOverride"];
              if (null != ovrPd) {
                ObjectId id = new ObjectId();
                object val = ovrPd.GetValue(ltr);
                if (null != val && (val is ObjectId)) {
                  id = (ObjectId)val;
                }
                else if (null != val && (val is Windows.Data.IDataItem)) {
                  Windows.Data.IDataItem ltrEntry = (Windows.Data.IDataItem)val;
                  id = ltrEntry.ObjectId;
                }
                if (!id.IsNull) {
                  // An override given either as an ObjectId or as a data item is mapped to a
                  // linetype name; a null id keeps the base name.
                  newStr = (string)mgr_.LinetypeCache.MapObjectIdToName(id);
                }
              }
            }
            break;
          case "ViewportLineWeight":
            // LineWeight and Transparency here are read through this record's properties, so they
            // are the values before this sync.
            newStr = LineWeight.ToString();
            if ((bool)col["HasLineWeightOverride"].GetValue(ltr)) {
              newStr = col["LineWeightOverride"].GetValue(ltr).ToString();
            }
            break;
          case "ViewportTransparency":
            newStr = Transparency.ToString();
            if ((bool)col["HasTransparencyOverride"].GetValue(ltr)) {
              newStr = col["TransparencyOverride"].GetValue(ltr).ToString();
            }
            break;
          case "ViewportPlotStyleName":
            newStr = col["PlotStyleNameOverride"].GetValue(ltr).ToString();
            break;
          case "ViewportVisibilityCurrent":
            // newStr stays null in this case, so any non-null old text counts as a change.
            break;
          default: newStr =
            col[propName].GetValue(ltr).ToString();
            break;
        }
        if (oldStr != newStr)
          mgr_.CurrentView.NeedSort = true;
      }
      // From here every cached value is overwritten from the data item. Base values are cached
      // before their viewport counterparts, because the viewport fallbacks copy from them.
      cache_.Name = col["Name"].GetValue(ltr).ToString();
      cache_.IsOn = !(bool)col["IsOff"].GetValue(ltr);
      cache_.IsFrozen = col["IsFrozen"].GetValue(ltr);
      cache_.IsLocked = col["IsLocked"].GetValue(ltr);
      cache_.Color = col["Color"].GetValue(ltr);
      // The linetype is cached by name, mapped from the nested linetype item's ObjectId through
      // the manager's linetype cache.
      cache_.LinetypeName = (string)mgr_.LinetypeCache.MapObjectIdToName(((Windows.Data.IDataItem)(object)ctd).ObjectId);
      cache_.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)col["LineWeight"].GetValue(ltr);
      Autodesk.AutoCAD.Colors.Transparency trans = (Autodesk.AutoCAD.Colors.Transparency)col["Transparency"].GetValue(ltr);
      Int32 iTrans = 0;
      if (trans.IsByAlpha) {
        // Transparency is cached as a percentage string. With integer division, alpha 255 gives
        // "0", alpha 0 gives "100", and alpha 127 gives (128*100)/255 = 50. A non-alpha
        // transparency gives "0".
        iTrans = (255 - trans.Alpha) * 100 / 255;
      }
      string strTrans = System.Convert.ToString(iTrans);
      cache_.Transparency = strTrans;
      cache_.PlotStyleName = col["PlotStyleName"].GetValue(ltr).ToString();
      cache_.IsPlottable = col["IsPlottable"].GetValue(ltr);
      cache_.ViewportVisibilityCurrent = col["IsFrozenInCurrentViewport"].GetValue(ltr);
      cache_.ViewportVisibilityDefault = col["ViewportVisibilityDefault"].GetValue(ltr);
      cache_.Description = col["Description"].GetValue(ltr).ToString();
      cache_.IsErased = (bool)col["IsErased"].GetValue(ltr);
      cache_.IsReconciled = (bool)col["IsReconciled"].GetValue(ltr);
      cache_.IsOverride = (bool)col["HasViewportOverrides"].GetValue(ltr);
      cache_.ViewportColorIsOverride = (bool)col["HasColorOverride"].GetValue(ltr);
      if (cache_.ViewportColorIsOverride) {
        cache_.ViewportColor = col["ColorOverride"].GetValue(ltr);
      }
      else {
        // Without an override, the viewport color mirrors the base color just cached.
        cache_.ViewportColor = cache_.Color;
      }
      cache_.ViewportLinetypeNameIsOverride = (bool)col["HasLinetypeObjectIdOverride"].GetValue(ltr);
      if (cache_.ViewportLinetypeNameIsOverride) {
        System.ComponentModel.PropertyDescriptor ovrPd = col["LinetypeObjectIdOverride"];
        if (null != ovrPd) {
          ObjectId id = new ObjectId();
          object val = ovrPd.GetValue(ltr);
          if (null != val && (val is ObjectId)) {
            id = (ObjectId)val;
          }
          else if (null != val && (val is Windows.Data.IDataItem)) {
            Windows.Data.IDataItem ltrEntry = (Windows.Data.IDataItem)val;
            id = ltrEntry.ObjectId;
          }
          // If the override resolves to a null id, the cached viewport linetype is left as it was.
          if (!id.IsNull) {
            cache_.ViewportLinetypeName = mgr_.LinetypeCache.MapObjectIdToName(id) as string;
          }
        }
      }
      else {
        cache_.ViewportLinetypeName = ((string)cache_.LinetypeName).Clone();
      }

      cache_.ViewportLineWeightIsOverride = (bool)col["HasLineWeightOverride"].GetValue(ltr);
      if (cache_.ViewportLineWeightIsOverride) {
        cache_.ViewportLineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)col["LineWeightOverride"].GetValue(ltr);
      }
      else {
        // Reads the LineWeight property, which in cache mode returns the value cached just above.
        cache_.ViewportLineWeight = LineWeight;
      }
      cache_.ViewportTransparencyIsOverride = (bool)col["HasTransparencyOverride"].GetValue(ltr);
      if (cache_.ViewportTransparencyIsOverride) {
        trans = (Autodesk.AutoCAD.Colors.Transparency)col["TransparencyOverride"].GetValue(ltr);
        iTrans = 0;
        if (trans.IsByAlpha) {
          iTrans = (255 - trans.Alpha) * 100 / 255;
        }
        strTrans = System.Convert.ToString(iTrans);
        cache_.ViewportTransparency = strTrans;
      }
      else {
        // In cache mode this is the transparency string computed above for the base layer.
        cache_.ViewportTransparency = Transparency;
      }
      // When the database's plot style mode is true, the plot style override flag is forced off
      // regardless of the item.
      if (id_.Database.PlotStyleMode) {
        cache_.ViewportPlotStyleNameIsOverride = false;
      }
      else {
        cache_.ViewportPlotStyleNameIsOverride = (bool)col["HasPlotStyleNameOverride"].GetValue(ltr);
      }
      // The override name is stored even when the override flag is false.
      cache_.ViewportPlotStyleName = col["PlotStyleNameOverride"].GetValue(ltr);
      cache_.IsDependent = (bool)col["IsDependent"].GetValue(ltr);
    }

    /// <summary>
    /// Keys passed to SetProperty. Its first switch has no case for kIsUsed, kIsOverride,
    /// kIsDependent or any of the IsOverride keys, so those keys throw InvalidOperationException.
    /// </summary>
    private enum LTRProperty {
      kIsUsed,
      kName,
      kIsOn,
      kIsFrozen,
      kIsLocked,
      kColor,
      kLinetypeName,
      kLineWeight,
      kTransparency,
      kPlotStyleName,
      kIsPlottable,
      kViewportVisibilityCurrent,
      kViewportVisibilityDefault,
      kDescription,
      kIsErased,
      kIsReconciled,
      kIsOverride,
      kIsDependent,

      kViewportColorIsOverride,
      kViewportColor,
      kViewportLinetypeNameIsOverride,
      kViewportLinetypeName,
      kViewportLineWeightIsOverride,
      kViewportLineWeight,
      kViewportTransparencyIsOverride,
      kViewportTransparency,
      kViewportPlotStyleNameIsOverride,
      kViewportPlotStyleName,
    }

    /// <summary>
    /// Works in two passes. The first switch validates and throws on disallowed changes. The second
    /// switch optionally queues a command on a CommandPiper, updates the cache and raises the
    /// matching On...Changed event. The piper is sent only once, at the end.
    /// </summary>
    void SetProperty(LTRProperty p, object val) {
      switch (p) {
        case LTRProperty.kIsFrozen:
          // The current layer cannot be frozen. The exception carries a localized message and the
          // rejected value.
          if ((bool)val && (mgr_.CurrentLayer == this)) {
            throw new CurrentLayerFreezeException(LocalResources.GetString("IDS_NOM_LAYER_FREEZE_CURRENT"), val);
          }
          break;
        case LTRProperty.kIsReconciled:
          if (!(bool)val) {

            throw new System.InvalidOperationException();
          }
          break;
        case LTRProperty.kIsErased:
          // Erasing consults AllowErase, so a used, dependent, current, 0 or Defpoints layer
          // throws InvalidOperationException.
          if (AllowErase) {
            break;
          }
          throw new System.InvalidOperationException();
        case LTRProperty.kViewportColor:
        case LTRProperty.kViewportLinetypeName:
        case LTRProperty.kViewportLineWeight:
        case LTRProperty.kViewportTransparency:
        case LTRProperty.kViewportPlotStyleName:
          // Viewport override values require either an editing viewport id on this record or a
          // real viewport id from the viewport manager. Otherwise they throw
          // InvalidOperationException.
          if (!editingViewportId_.IsNull || !mgr_.ViewportManager.RealViewportId.IsNull) {
            break;
          }
          throw new System.InvalidOperationException();
        case LTRProperty.kName:
        case LTRProperty.kIsOn:
        case LTRProperty.kIsLocked:
        case LTRProperty.kColor:
        case LTRProperty.kLinetypeName:
        case LTRProperty.kLineWeight:
        case LTRProperty.kTransparency:
        case LTRProperty.kPlotStyleName:
        case LTRProperty.kIsPlottable:
        case LTRProperty.kViewportVisibilityCurrent:
        case LTRProperty.kViewportVisibilityDefault:
        case LTRProperty.kDescription:
          break;
        default:
          throw new System.InvalidOperationException();
      }
      CommandPiper cp = null;
      // With SkipSend set, cp stays null, and every branch below then updates only the cache.
      if (!skipSend_) {
        cp = mgr_.LayerMgrCtrl.CreateCommandPiperMgd();
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(Database);
      }
      // The name is captured before any rename, so every command identifies the layer by the name
      // it had when the call started.
      string oldName = (string)cache_.Name;
      long lTrans = 0;
      switch (p) {
        case LTRProperty.kName:
          // The comparison is case-sensitive, so "Wall" to "WALL" counts as a rename, while an
          // identical name sends nothing and raises no event.
          if (String.Compare((string)cache_.Name, (string)val, false) != 0) {
            if (null != cp) { cp.LayerRename((string)val, (string)cache_.Name); }
            cache_.Name = (string)((string)val).Clone();
            OnNameChanged();
          }
          break;
        case LTRProperty.kIsOn:
          if (null != cp) {
            if (!(bool)val && (this == mgr_.CurrentLayer)) {
              cp.LayerOffCurrent(oldName);
            }
            else {
              cp.LayerOn((bool)val, oldName);
            }
          }
          cache_.IsOn = (bool)val;
          OnIsOnChanged();
          break;
        case LTRProperty.kIsFrozen:
          if (null != cp) {
            cp.LayerFrozen((bool)val, oldName, id_);
          }
          cache_.IsFrozen = (bool)val;
          OnIsFrozenChanged();
          break;
        case LTRProperty.kIsLocked:
          if (null != cp) {
            cp.LayerLocked((bool)val, oldName);
          }
          cache_.IsLocked = (bool)val;
          OnIsLockedChanged();
          break;
        case LTRProperty.kColor:
          if (null != cp) {
            // When a command is sent, the cache is updated only if LayerColor reports success.
            bool ret = cp.LayerColor((Autodesk.AutoCAD.Colors.Color)val, oldName);
            if (ret) {
              cache_.Color = (Autodesk.AutoCAD.Colors.Color)val;
              OnColorChanged();
            }
          }
          else {//also support skipSend.
            cache_.Color = (Autodesk.AutoCAD.Colors.Color)val;
            OnColorChanged();
          }
          break;
        case LTRProperty.kLinetypeName:
          if (null != cp) {
            cp.LayerLinetype((string)val, oldName);
          }
          cache_.LinetypeName = (string)val;
          OnLinetypeNameChanged();
          break;
        case LTRProperty.kLineWeight:
          if (null != cp) {
            cp.LayerLineWeight((Autodesk.AutoCAD.DatabaseServices.LineWeight)val, oldName);
          }
          cache_.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)val;
          OnLineWeightChanged();
          break;
        case LTRProperty.kTransparency:
          // Transparency must parse as an integer from 0 to 90. Non-numeric input, such as "abc",
          // or out-of-range input, such as "95", is dropped silently, with no command, cache
          // change or event.
          try {
            lTrans = Convert.ToInt64(val);
          }
          catch {
            break;
          }
          if (lTrans >= 0 && lTrans <= 90) {
            if (null != cp) {
              cp.LayerTransparency((string)val, oldName);
            }
            cache_.Transparency = (string)val;
            OnTransparencyChanged();
          }
          break;
        case LTRProperty.kPlotStyleName:
          if (null != cp) {
            cp.LayerPlotStyle((string)val, oldName);
          }
          cache_.PlotStyleName = (string)val;
          OnPlotStyleNameChanged();
          break;
        case LTRProperty.kIsPlottable:
          if (null != cp) {
            cp.LayerPlot((bool)val, oldName);
          }
          cache_.IsPlottable = (bool)val;
          OnIsPlottableChanged();
          break;
        case LTRProperty.kViewportVisibilityCurrent:
          if (null != cp) {
            cp.VplayerFrozen((bool)val, CommandPiper.VPType.kCUR, oldName, id_);
          }
          cache_.ViewportVisibilityCurrent = (bool)val;
          OnViewportVisibilityCurrentChanged();
          break;
        case LTRProperty.kDescription:
          if (null != cp) {
            // The second argument tells the command whether the layer's current description is
            // empty before the change.
            cp.LayerDescription((string)val, 0 == ((string)cache_.Description).Length, oldName);
          }
          cache_.Description = ((string)val).Clone();
          OnDescriptionChanged();
          break;
        case LTRProperty.kIsErased:
          // Only true erases. Erasing sends a delete and marks the cache; false does nothing.
          if ((bool)val) {
            if (null != cp) {
              cp.LayerDelete(oldName);
            }
            cache_.IsErased = true;
            OnIsErasedChanged();
          }
          break;
        case LTRProperty.kIsReconciled:
          if ((bool)val) {
            if (null != cp) {
              cp.LayerReconcile(oldName);
            }
            cache_.IsReconciled = (bool)val;
            OnIsReconciledChanged();
          }
          break;
        //end of normal layer states, start of viewport override states
        case LTRProperty.kViewportColor:
          if (null != cp) {
            // Each viewport value change also sets both its own override flag and the layer-wide
            // IsOverride flag in the cache.
            cp.VplayerColor((Autodesk.AutoCAD.Colors.Color)val, false, oldName);
          }
          cache_.ViewportColor = (Autodesk.AutoCAD.Colors.Color)val;
          cache_.ViewportColorIsOverride = true;
          cache_.IsOverride = true;
          OnViewportColorChanged();
          break;
        case LTRProperty.kViewportLinetypeName:
          if (null != cp) {
            cp.VplayerLinetype((string)val, false, oldName);
          }
          cache_.ViewportLinetypeName = (string)val;
          cache_.ViewportLinetypeNameIsOverride = true;
          cache_.IsOverride = true;
          OnViewportLinetypeNameChanged();
          break;
        case LTRProperty.kViewportLineWeight:
          if (null != cp) {
            cp.VplayerLineWeight((Autodesk.AutoCAD.DatabaseServices.LineWeight)val, false, oldName);
          }
          cache_.ViewportLineWeight = val;
          cache_.ViewportLineWeightIsOverride = true;
          cache_.IsOverride = true;
          OnViewportLineWeightChanged();
          break;
        case LTRProperty.kViewportTransparency:
          try {
            lTrans = Convert.ToInt64(val);
          }
          catch {
            break;
          }
          if (lTrans >= 0 && lTrans <= 90) {
            if (null != cp) {
              cp.VplayerTransparency((string)val, false, oldName);
            }
            cache_.ViewportTransparency = (string)val;
            cache_.ViewportTransparencyIsOverride = true;
            cache_.IsOverride = true;
            OnViewportTransparencyChanged();
          }
          break;
        case LTRProperty.kViewportPlotStyleName:
          if (null != cp) {
            cp.VplayerPlotStyle((string)val, false, oldName);
          }
          cache_.ViewportPlotStyleName = (string)val;
          cache_.ViewportPlotStyleNameIsOverride = true;
          cache_.IsOverride = true;
          OnViewportPlotStyleNameChanged();
          break;
        case LTRProperty.kViewportVisibilityDefault:
          if (null != cp) {
            cp.VplayerViewportVisibilityDefault((bool)val, false, oldName);
          }
          cache_.ViewportVisibilityDefault = (bool)val;
          OnViewportVisibilityDefaultChanged();
          break;
        default:
          break;
      }
      if (null != cp) {
        // All commands queued above go out in a single Send, and only when a piper was created.
        cp.Send();
      }
    }

    /// <summary>
    /// Holds every value served while realLayer_ is null; it is filled by SynchCachedProperties and
    /// updated by SetProperty.
    /// </summary>
    CachedLayer cache_;
    /// <summary>
    /// The layer's database id taken from the data item; it is null for future layers.
    /// </summary>
    ObjectId id_;
    /// <summary>
    /// The data item viewed as its change notifier; it is kept so that UnwireEvent can remove the
    /// handler.
    /// </summary>
    System.ComponentModel.INotifyPropertyChanged layerNotify_;
    bool forceSyncOnce_;
    bool skipSend_;
  }
}
