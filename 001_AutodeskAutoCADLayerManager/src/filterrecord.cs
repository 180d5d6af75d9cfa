/*
 * Presents one layer filter as a single row whose property values summarize all layers the filter
 * matches, and pushes edits on that row down to those layers. Cache refreshes LayerFilterProxy's
 * layer list and merges each layer's values, so a property holds either the value all layers share
 * or DBNull.Value when they differ. When a property changes, OnPropertyChanged copies the new
 * value to each matched layer record. In modal mode the view's filter records are then
 * invalidated. In immediate mode the layer names and ids are gathered, and one CommandPiper
 * command is sent for the whole set. syncToLayerRecord_ stays true from Invalidate until the next
 * Cache and blocks that propagation in between.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Acdb = Autodesk.AutoCAD.DatabaseServices;
using Acgi = Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.LayerManager
{
    internal class FilterRecord : CachedRecord
    {
        private LayerFilterProxy layerFilterProxy_;
        /// <summary>
        /// True from Invalidate until the next Cache. While it is true, OnPropertyChanged only
        /// raises the base notification and writes nothing to layers.
        /// </summary>
        private bool syncToLayerRecord_ = false;

        public FilterRecord(LayerFilterProxy layerFilterProxy, LayerViewManager mgr)
            : base(mgr)
        {
            layerFilterProxy_ = layerFilterProxy;
        }

        public LayerFilterProxy LayerFilterProxy
        {
            get { return layerFilterProxy_; }
        }

        public bool SyncToLayerRecord
        {
            get { return syncToLayerRecord_; }
        }

        /// <summary>
        /// The flag is set before the null-named change is raised, so the override below returns
        /// right after notifying listeners. The row is rebuilt on the next Cache, which clears the
        /// flag again.
        /// </summary>
        public void Invalidate()
        {
            IsCacheValid = false;
            syncToLayerRecord_ = true;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// A null field means that no layer has been merged into it yet. MergeProperty fills such a
        /// field with the first value it sees.
        /// </summary>
        protected void ResetCache()
        {
            isOn_ = null;
            isFrozen_ = null;
            isLocked_ = null;
            color_ = null;
            linetypeName_ = null;
            lineWeight_ = null;
            transparency_ = null;
            plotStyleName_ = null;
            isPlottable_ = null;
            viewportVisibilityCurrent_ = null;
            viewportVisibilityDefault_ = null;
            viewportColor_ = null;
            viewportLinetypeName_ = null;
            viewportLineWeight_ = null;
            viewportTransparency_ = null;
            viewportPlotStyleName_ = null;
            description_ = null;
        }

        /// <summary>
        /// Null equals only null and DBNull.Value equals only DBNull.Value. Any other pair is
        /// compared with IComparable.CompareTo, so values must be comparable with each other's
        /// type. For example, true and true give 0 and count as equal.
        /// </summary>
        protected bool EqualValue(object a, object b)
        {
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            if (a == System.DBNull.Value && b == System.DBNull.Value)
                return true;
            if (a == System.DBNull.Value || b == System.DBNull.Value)
                return false;
            return ((IComparable)a).CompareTo(b) == 0;
        }

        /// <summary>
        /// Each field has three states: null for empty, a concrete value when all merged layers
        /// agree, and DBNull.Value when they differ. Trace for IsOn over layers true, true, false:
        /// null becomes true and returns true, then the second true is equal and returns false,
        /// then false differs and the field becomes DBNull.Value, returning true. Once the field is
        /// DBNull.Value, any later concrete value differs from it, so the field stays DBNull.Value.
        /// </summary>
        protected bool MergeProperty(ref object prop, object val)
        {
            if (!EqualValue(prop, val))
            {
                if (prop == null)
                    prop = val;
                else
                    prop = System.DBNull.Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Using the compound |= still evaluates every MergeProperty call after the first one
        /// reports a change, so all fields are merged for each layer.
        /// </summary>
        protected bool MergeIntoCache(LayerRecord lr)
        {
            bool dirty = false;
            dirty |= MergeProperty(ref isOn_, lr.IsOn);
            dirty |= MergeProperty(ref isFrozen_, lr.IsFrozen);
            dirty |= MergeProperty(ref isLocked_, lr.IsLocked);
            dirty |= MergeProperty(ref color_, lr.Color);
            dirty |= MergeProperty(ref linetypeName_, lr.LinetypeName);
            dirty |= MergeProperty(ref lineWeight_, lr.LineWeight);
            dirty |= MergeProperty(ref transparency_, lr.Transparency);
            dirty |= MergeProperty(ref plotStyleName_, lr.PlotStyleName);
            dirty |= MergeProperty(ref isPlottable_, lr.IsPlottable);
            dirty |= MergeProperty(ref viewportVisibilityCurrent_, lr.ViewportVisibilityCurrent);
            dirty |= MergeProperty(ref viewportVisibilityDefault_, lr.ViewportVisibilityDefault);
            dirty |= MergeProperty(ref viewportColor_, lr.ViewportColor);
            dirty |= MergeProperty(ref viewportLinetypeName_, lr.ViewportLinetypeName);
            dirty |= MergeProperty(ref viewportLineWeight_, lr.ViewportLineWeight);
            dirty |= MergeProperty(ref viewportTransparency_, lr.ViewportTransparency);
            dirty |= MergeProperty(ref viewportPlotStyleName_, lr.ViewportPlotStyleName);
            dirty |= MergeProperty(ref description_, lr.Description);
            return dirty;
        }

        /// <summary>
        /// The cache is cleared first so that values from an earlier layer set are not mixed into
        /// the new one. After that the matched layers are recomputed from the current view. If the
        /// filter matches no layers, every field stays null.
        /// </summary>
        protected override void Cache()
        {
            ResetCache();
            layerFilterProxy_.ResetLayers();
            for (int i = 0; i < layerFilterProxy_.Layers.Count; i++)
            {
                LayerRecord lr = layerFilterProxy_.Layers[i] as LayerRecord;
                MergeIntoCache(lr);
            }
            IsCacheValid = true;
            syncToLayerRecord_ = false;
        }

        private void ReportException(InvalidPropertyValueException e)
        {
            if (mgr_ != null)
                mgr_.ReportError(e);
        }

        /// <summary>
        /// The base notification always goes out first. Propagation is skipped for a Name change,
        /// since renaming the filter touches no layers, and while Invalidate is running.
        /// </summary>
        protected override void OnPropertyChanged(String propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Do nothing if we are in the middle of resetting
            // any of our properties.
            if (syncToLayerRecord_ ||
                String.Compare(propertyName, "Name") == 0)
                return;

            bool fix = false;
            String curLayerName = null;

            // Make sure list of layer names and object ids have
            // the same order (so indices are same).
            ArrayList layerNames = new ArrayList();
            ObjectIdCollection layerIds = new ObjectIdCollection();
            foreach (LayerRecord lr in layerFilterProxy_.Layers)
            {
                // Modal mode writes the value straight to each layer record. Nothing is sent here,
                // and the filter rows are invalidated after the loop instead.
                if (mgr_.Modal)
                {
                    try
                    {
                        lr.SyncToFilterRecord = true;  // In modal mode, the selection iterator does not get redone after layerChanged
                        if (String.Compare(propertyName, "IsOn") == 0)
                            lr.IsOn = this.IsOn;
                        else if (String.Compare(propertyName, "IsFrozen") == 0)
                            lr.IsFrozen = this.IsFrozen;
                        else if (String.Compare(propertyName, "IsLocked") == 0)
                            lr.IsLocked = this.IsLocked;
                        else if (String.Compare(propertyName, "Color") == 0)
                            lr.Color = this.Color;
                        else if (String.Compare(propertyName, "LinetypeName") == 0)
                            lr.LinetypeName = this.LinetypeName;
                        else if (String.Compare(propertyName, "LineWeight") == 0)
                            lr.LineWeight = this.LineWeight;
                        else if (String.Compare(propertyName, "Transparency") == 0)
                            lr.Transparency = this.Transparency;
                        else if (String.Compare(propertyName, "PlotStyleName") == 0)
                            lr.PlotStyleName = this.PlotStyleName;
                        else if (String.Compare(propertyName, "IsPlottable") == 0)
                            lr.IsPlottable = this.IsPlottable;
                        else if (String.Compare(propertyName, "ViewportVisibilityCurrent") == 0)
                            lr.ViewportVisibilityCurrent = this.ViewportVisibilityCurrent;
                        else if (String.Compare(propertyName, "ViewportVisibilityDefault") == 0)
                            lr.ViewportVisibilityDefault = this.ViewportVisibilityDefault;
                        else if (String.Compare(propertyName, "ViewportColor") == 0)
                            lr.ViewportColor = this.ViewportColor;
                        else if (String.Compare(propertyName, "ViewportLinetypeName") == 0)
                            lr.ViewportLinetypeName = this.ViewportLinetypeName;
                        else if (String.Compare(propertyName, "ViewportLineWeight") == 0)
                            lr.ViewportLineWeight = this.ViewportLineWeight;
                        else if (String.Compare(propertyName, "ViewportTransparency") == 0)
                            lr.ViewportTransparency = this.ViewportTransparency;
                        else if (String.Compare(propertyName, "ViewportPlotStyleName") == 0)
                            lr.ViewportPlotStyleName = this.ViewportPlotStyleName;
                        else if (String.Compare(propertyName, "Description") == 0)
                            lr.Description = this.Description;
                        lr.SyncToFilterRecord = false;
                    }
                    catch (InvalidPropertyValueException ipve)
                    {
                        ReportException(ipve);
                        fix = true;
                    }
                }
                else  // Immediate Mode
                {
                    // Immediate mode: SkipSend stops each record from sending its own command, so
                    // one combined command can go out after the loop. skipLayer keeps the
                    // Defpoints layer out of the name and id lists on an IsPlottable change.
                    bool skipLayer = false;
                    try
                    {
                        LayerRecordImmediate lri = (LayerRecordImmediate)lr;
                        if (lri != null)
                        {
                            lri.SyncToFilterRecord = true;
                            lri.SkipSend = true;
                            if (String.Compare(propertyName, "IsOn") == 0)
                                lri.IsOn = this.IsOn;
                            else if (String.Compare(propertyName, "IsFrozen") == 0)
                                lri.IsFrozen = this.IsFrozen;
                            else if (String.Compare(propertyName, "IsLocked") == 0)
                                lri.IsLocked = this.IsLocked;
                            else if (String.Compare(propertyName, "Color") == 0)
                                lri.Color = this.Color;
                            else if (String.Compare(propertyName, "LinetypeName") == 0)
                                lri.LinetypeName = this.LinetypeName;
                            else if (String.Compare(propertyName, "LineWeight") == 0)
                                lri.LineWeight = this.LineWeight;
                            else if (String.Compare(propertyName, "Transparency") == 0)
                                lri.Transparency = this.Transparency;
                            else if (String.Compare(propertyName, "PlotStyleName") == 0)
                                lri.PlotStyleName = this.PlotStyleName;
                            else if (String.Compare(propertyName, "IsPlottable") == 0)
                            {
                                //The Defpoints layer setting is handled in the command
                                if (SymbolUtilityServices.GetLayerDefpointsId(lri.Database) == lri.ObjectId)
                                    skipLayer = true;
                                else
                                    lri.IsPlottable = this.IsPlottable;
                            }
                            else if (String.Compare(propertyName, "ViewportVisibilityCurrent") == 0)
                                lri.ViewportVisibilityCurrent = this.ViewportVisibilityCurrent;
                            else if (String.Compare(propertyName, "ViewportVisibilityDefault") == 0)
                                lri.ViewportVisibilityDefault = this.ViewportVisibilityDefault;
                            else if (String.Compare(propertyName, "ViewportColor") == 0)
                                lri.ViewportColor = this.ViewportColor;
                            else if (String.Compare(propertyName, "ViewportLinetypeName") == 0)
                                lri.ViewportLinetypeName = this.ViewportLinetypeName;
                            else if (String.Compare(propertyName, "ViewportLineWeight") == 0)
                                lri.ViewportLineWeight = this.ViewportLineWeight;
                            else if (String.Compare(propertyName, "ViewportTransparency") == 0)
                                lri.ViewportTransparency = this.ViewportTransparency;
                            else if (String.Compare(propertyName, "ViewportPlotStyleName") == 0)
                                lri.ViewportPlotStyleName = this.ViewportPlotStyleName;
                            else if (String.Compare(propertyName, "Description") == 0)
                                lri.Description = this.Description;
                            lri.SkipSend = false;
                            lri.SyncToFilterRecord = false;
                        }
                    }
                    catch (CurrentLayerOffAbortedException clofea)
                    {
                        // In this immediate-mode branch the loop moves on to the next layer. The
                        // finally block still resets the flags, and the layer never reaches the
                        // name and id lists below.
                        if (!mgr_.Modal)
                            continue;
                        ReportException(clofea);
                        fix = true;
                    }
                    catch (InvalidPropertyValueException ipve)
                    {
                        ReportException(ipve);
                        fix = true;
                    }
                    finally
                    {
                        // Runs even when a setter throws, so SkipSend and SyncToFilterRecord are
                        // always lowered on a LayerRecordImmediate. The as-cast makes this a no-op
                        // for any other record type.
                        LayerRecordImmediate lriReset = lr as LayerRecordImmediate;
                        if (lriReset != null)
                        {
                            lriReset.SkipSend = false;
                            lriReset.SyncToFilterRecord = false;
                        }
                    }
                    if (!skipLayer)
                    {
                        // The current layer is found by reference identity with mgr_.CurrentLayer.
                        // Its name is remembered for the IsOn handling below.
                        if (((object)lr) == ((object)mgr_.CurrentLayer))
                            curLayerName = (String)lr.Name;
                        layerNames.Add((String)lr.Name);
                        layerIds.Add(lr.ObjectId);
                    }
                }
            }

            // Invalidate the layer filter records
            if (mgr_.Modal)
            {
                mgr_.CurrentView.InvalidateFilterRecords(this);
            }
            else
            {
                // Immediate mode: a single command carries the new value for every collected layer
                // name, and one Send at the end issues it.
                CommandPiper cp = mgr_.LayerMgrCtrl.CreateCommandPiperMgd();
                if (String.Compare(propertyName, "IsOn") == 0)
                {
                    if (curLayerName != null && !(bool)this.IsOn)
                    {
                        // Order of operations here is important because we can't
                        // turn off the current layer.  So switch the current
                        // layer and then turn off the previously current layer.
                        cp.LayerOffCurrent(curLayerName);
                        // Example: the filter matches A (current), B and C, and IsOn becomes
                        // false. LayerOffCurrent(A) is sent on its own, A is removed from both
                        // lists, and LayerOn(false, [B, C]) is queued. If A was the only layer,
                        // nothing more is queued.
                        cp.Send();
                        for (int i = 0; i < layerNames.Count; i++)
                        {
                            // Names and ids are removed at the same index so the two lists stay
                            // aligned.
                            if ((String)layerNames[i] == curLayerName)
                            {
                                layerNames.RemoveAt(i);
                                layerIds.RemoveAt(i);
                                break;
                            }
                        }
                        if (0 < layerNames.Count)
                            cp.LayerOn(false, layerNames);
                    }
                    else
                    {
                        cp.LayerOn((bool)this.IsOn, layerNames);
                    }
                }
                else if (String.Compare(propertyName, "IsFrozen") == 0)
                    cp.LayerFrozen((bool)this.IsFrozen, layerNames, layerIds);
                else if (String.Compare(propertyName, "IsLocked") == 0)
                    cp.LayerLocked((bool)this.IsLocked, layerNames);
                else if (String.Compare(propertyName, "Color") == 0)
                    cp.LayerColor((Color)this.Color, layerNames);
                else if (String.Compare(propertyName, "LinetypeName") == 0)
                    cp.LayerLinetype((String)this.LinetypeName, layerNames);
                else if (String.Compare(propertyName, "LineWeight") == 0)
                    cp.LayerLineWeight((LineWeight)this.LineWeight, layerNames);
                else if (String.Compare(propertyName, "Transparency") == 0)
                    cp.LayerTransparency((String)this.Transparency, layerNames);
                else if (String.Compare(propertyName, "PlotStyleName") == 0)
                    cp.LayerPlotStyle((String)this.PlotStyleName, layerNames);
                else if (String.Compare(propertyName, "IsPlottable") == 0)
                    cp.LayerPlot((bool)this.IsPlottable, layerNames);
                else if (String.Compare(propertyName, "ViewportVisibilityDefault") == 0)
                    cp.VplayerViewportVisibilityDefault((bool)this.ViewportVisibilityDefault, false, layerNames);
                else if (String.Compare(propertyName, "ViewportVisibilityCurrent") == 0)
                    cp.VplayerFrozen((bool)this.ViewportVisibilityCurrent, CommandPiper.VPType.kCUR, layerNames, layerIds);
                else if (String.Compare(propertyName, "ViewportColor") == 0)
                    cp.VplayerColor((Color)this.ViewportColor, false, layerNames);
                else if (String.Compare(propertyName, "ViewportLinetypeName") == 0)
                    cp.VplayerLinetype((String)this.ViewportLinetypeName, false, layerNames);
                else if (String.Compare(propertyName, "ViewportLineWeight") == 0)
                    cp.VplayerLineWeight((LineWeight)this.ViewportLineWeight, false, layerNames);
                else if (String.Compare(propertyName, "ViewportTransparency") == 0)
                    cp.VplayerTransparency((String)this.ViewportTransparency, false, layerNames);
                else if (String.Compare(propertyName, "ViewportPlotStyleName") == 0)
                    cp.VplayerPlotStyle((String)this.ViewportPlotStyleName, false, layerNames);
                else if (String.Compare(propertyName, "Description") == 0)
                    cp.LayerDescription((String)this.Description, false, layerNames);

                cp.Send();
            }

            // Rebuilding here makes the row show the layers' real, possibly mixed values after
            // some of them refused the change.
            if (fix)  // A layer was changed that's not in this filter's selection set
                Cache();

            // Outside tilemode, a change to these properties also invalidates the row so that it
            // re-caches. Invalidate calls back into this method with a null name, which returns
            // early because syncToLayerRecord_ is now set.
            if (!mgr_.CurrentDatabase.TileMode)
            {
                // Force refresh of viewport colors/etc
                if (String.Compare(propertyName, "Color") == 0
                    || String.Compare(propertyName, "LinetypeName") == 0
                    || String.Compare(propertyName, "LineWeight") == 0
                    || String.Compare(propertyName, "Transparency") == 0
                    || String.Compare(propertyName, "PlotStyleName") == 0)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The getter returns an empty string when there is no proxy. The setter trims the value
        /// and compares it case-sensitively, so it renames the filter and raises OnNameChanged only
        /// when the trimmed text differs from the current name.
        /// </summary>
        public override object Name
        {
            get
            {
                return layerFilterProxy_ == null ? "" : layerFilterProxy_.Name;
            }
            set
            {
                string strValue = ((string)value).Trim();
                if (string.Compare(layerFilterProxy_.Name, strValue, false) != 0)
                {
                    layerFilterProxy_.Name = strValue;
                    OnNameChanged();
                }
            }
        }
    }
}
