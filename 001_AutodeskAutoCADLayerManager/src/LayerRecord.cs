/*
 * Adapts one AutoCAD layer table record to the layer manager's generic record interface, exposing
 * each grid column as an object-typed property. Reads pass through or convert values, such as
 * linetype ids to names via the manager's linetype cache and alpha to a percentage string. Writes
 * compare with the current value, call AssureWriteEnabled to open the record for write, assign,
 * then raise the matching On...Changed notification, so they need an active transaction. Viewport
 * override properties use a LayerViewportProperties object fetched lazily for the editing
 * viewport, or for the manager's real viewport, and cached until EditingViewportId changes.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.LayerManager;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Wraps one layer table record for the layer manager. The override properties take and return
    /// object so the base class can treat all columns alike, and callers must pass the boxed type
    /// each setter casts to: string, bool, Color or LineWeight.
    /// </summary>
    internal class LayerRecord : AbstractRecord
    {
        #region __Field

        /// <summary>
        /// The wrapped database record. It stays null only when the protected constructor is used.
        /// ObjectId, AssureWriteEnabled and the Description getter check for null, while the other
        /// members dereference it directly.
        /// </summary>
        protected LayerTableRecord  realLayer_ = null;
        /// <summary>
        /// Viewport whose overrides the Viewport* properties edit. A default (null) id means that
        /// each read falls back to the viewport manager's RealViewportId at that moment.
        /// </summary>
        protected ObjectId          editingViewportId_;
        /// <summary>
        /// Cached result of GetViewportOverrides for the resolved viewport. Null means it has not
        /// been fetched yet or no viewport was available.
        /// </summary>
        protected LayerViewportProperties editingViewportProperties_;

        protected bool syncToFilterRecord_ = false;

        #endregion

        #region __Constructor & Destructor

        /// <summary>
        /// Leaves realLayer_ null for derived records that have no layer table record of their own;
        /// only the inherited manager reference is set.
        /// </summary>
        protected
        LayerRecord(LayerViewManager mgr)
        {
            mgr_ = mgr;
        }


        /// <summary>
        /// Main constructor: binds the record to an existing layer table record and to the manager
        /// that supplies the current layer, viewport and linetype services.
        /// </summary>
        public
        LayerRecord(LayerTableRecord ltr, LayerViewManager mgr)
        {
            mgr_       = mgr;
            realLayer_ = ltr;
        }

        #endregion

        #region __Public methods

        /// <summary>
        /// Returns ObjectId.Null instead of failing when no layer is wrapped, so callers can
        /// compare ids without a null check.
        /// </summary>
        public virtual ObjectId ObjectId
        {
            get
            {
                if (null == realLayer_)
                {
                    return ObjectId.Null;
                }

                return realLayer_.ObjectId;
            }
        }


        public virtual bool IsDependent
        {
            get
            {
                return realLayer_.IsDependent;
            }
        }


        public virtual Database Database
        {
            get
            {
                return realLayer_.Database;
            }
        }


        public LayerTableRecord RealLayer
        {
            get
            {
                return realLayer_;
            }
        }


        /// <summary>
        /// Write-only. Setting it drops the cached viewport properties, so the next
        /// EditingViewportProperties read fetches overrides for the new viewport. Assigning
        /// ObjectId.Null switches back to the manager's real viewport.
        /// </summary>
        public ObjectId EditingViewportId
        {
            set
            {
                editingViewportId_         = value;
                editingViewportProperties_ = null;
            }
        }


        public virtual LayerViewportProperties EditingViewportProperties
        {
            get
            {
                // Cached properties are reused until EditingViewportId is set again.
                if (null != editingViewportProperties_)
                {
                    return editingViewportProperties_;
                }
                
                ObjectId vpTableRecordId = editingViewportId_;

                // No explicit editing viewport is set, so the manager's real viewport is used
                // instead.
                if (vpTableRecordId.IsNull)
                {
                    vpTableRecordId = mgr_.ViewportManager.RealViewportId;
                }

                // When neither id is available the field stays null. The Viewport* properties then
                // treat this as having no viewport: getters return false or null and setters
                // return without writing. Because null is never stored as a result, a later read
                // retries the lookup.
                if (!vpTableRecordId.IsNull)
                {
                    editingViewportProperties_ = realLayer_.GetViewportOverrides(vpTableRecordId);
                }

                return editingViewportProperties_;
            }
        }
        
        
        public bool SyncToFilterRecord 
        {
            get{ return syncToFilterRecord_; }
            set{ syncToFilterRecord_ = value; }
        }

        /// <summary>
        /// Upgrades the wrapped record to write mode through the database's transaction manager
        /// before any setter assigns to it, so an active transaction is needed. The returned object
        /// is not kept; later writes go through realLayer_ itself. A record already open for write,
        /// or a null realLayer_, is left as it is.
        /// </summary>
        public void AssureWriteEnabled()
        {
            if (null != realLayer_)
            {
                if (!realLayer_.IsWriteEnabled)
                {
                    realLayer_.Database.TransactionManager.GetObject(realLayer_.ObjectId, OpenMode.ForWrite, false);
                }
            }
        }
  

        /// <summary>
        /// The setter always throws, because usage status is derived and never assigned.
        /// </summary>
        public override object IsUsed
        {
            get 
            {
                // Erased takes precedence over every other status.
                if (realLayer_.IsErased)
                {
                    return StatusType.kErased;
                }

                StatusType statusType = StatusType.kNull;

                // Status combines two axes: the layer's standing (current in this manager, used by
                // entities, or unused) and whether it carries overrides for the resolved viewport.
                // For example, a layer that is not current but is referenced by entities and
                // overridden in the viewport yields kUsedOverride.
                bool isOverrode      = IsOverride;
                // Compared by reference, so this record must be the same instance the manager
                // holds as its current layer.
                bool isCurrentOfView = mgr_.CurrentLayer == this;
                bool isUsedOfReal    = realLayer_.IsUsed;

                if (isCurrentOfView)
                {
                    statusType = isOverrode ? StatusType.kCurrentOverride : StatusType.kCurrent;
                }
                else if (isUsedOfReal)
                {
                    statusType = isOverrode ? StatusType.kUsedOverride : StatusType.kUsed;
                }
                else
                {
                    statusType = isOverrode ? StatusType.kUnusedOverride : StatusType.kUnused;
                }

                return statusType;
            }

            set
            {
                throw new InvalidOperationException();
            }
        }


        public override object Name
        {

            get 
            {
                return realLayer_.Name;    
            }

            set
            {
                // Surrounding whitespace is stripped before comparing. The compare is
                // case-sensitive, so a rename that only changes letter case is still written and
                // raises OnNameChanged.
                string name = ((string)value).Trim();

                if (String.Compare(realLayer_.Name, name, false) != 0)
                {
                    // The write-mode upgrade must come before the assignment, because a record
                    // open only for read rejects property writes.
                    AssureWriteEnabled();

                    realLayer_.Name = name;

                    OnNameChanged();
                }
            }
        }


        public override object IsOn
        {

            get 
            {
                return (!realLayer_.IsOff);
            }

            set
            {
                // The local holds the requested off state. A value of true (on) gives false here,
                // and IsOff is compared with and set to that local.
                bool isOn = !(bool)value;

                if (realLayer_.IsOff != isOn)
                {
                    // Turning off the manager's current layer first asks via ShowMessage. A Yes
                    // answer throws CurrentLayerOffAbortedException carrying the requested value,
                    // so nothing is written. Any other answer continues and turns the layer off.
                    if (isOn)
                    {
                        if (this == mgr_.CurrentLayer) 
                        {
                            if (DialogResult.Yes == mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCurrentLayerOff))
                            {
                                throw new CurrentLayerOffAbortedException(value);
                            }                            
                        }
                    }

                    AssureWriteEnabled();
                    realLayer_.IsOff = isOn;

                    OnIsOnChanged();
                }
            }
        }


        public override object IsFrozen
        {
            get
            {
                return realLayer_.IsFrozen;
            }

            set
            {
                // Freezing the current layer is refused with a CurrentLayerFreezeException that
                // carries a localized message. The check runs even if the layer is already frozen.
                // Thawing is never blocked.
                if ((bool)value)
                {
                    if (this == mgr_.CurrentLayer)
                    {
                        throw new CurrentLayerFreezeException(LocalResources.GetString("IDS_NOM_LAYER_FREEZE_CURRENT"), value);
                    }
                }

                bool isFrozen = (bool)value;

                if (realLayer_.IsFrozen != isFrozen)
                {                   
                    AssureWriteEnabled();
                    realLayer_.IsFrozen = isFrozen;
                    OnIsFrozenChanged();
                }
            }
        }


        public override object IsLocked
        {
            get
            {
                return realLayer_.IsLocked;
            }

            set
            {
                bool isLocked = (bool)value;
 
                // Like the other setters, this writes and notifies only when the value differs, so
                // assigning the same value again raises no change event.
                if (realLayer_.IsLocked != isLocked)
                {
                    AssureWriteEnabled();
                    realLayer_.IsLocked = isLocked;
                    OnIsLockedChanged();
                }
            }
        }


        public override object Color
        {
            get
            {
                return realLayer_.Color;
            }

            set
            {
                Autodesk.AutoCAD.Colors.Color color = (Autodesk.AutoCAD.Colors.Color)value;

                if (realLayer_.Color != color)
                {
                    AssureWriteEnabled();
                    realLayer_.Color = color;
                    OnColorChanged();
                }
            }
        }


        public override object LinetypeName
        {
            get
            {
                // The record stores a linetype object id, and the manager's linetype cache turns
                // it into the name shown to the user.
                return mgr_.LinetypeCache.MapObjectIdToName(realLayer_.LinetypeObjectId);
            }

            set
            {
                string name = (string)value;

                // The compare is case-insensitive, so a name that differs only in case leaves the
                // record unchanged. The new id comes from the cache's reverse lookup of the name.
                if (String.Compare((string)LinetypeName, name, true) != 0)
                {
                    AssureWriteEnabled();
                    realLayer_.LinetypeObjectId = (ObjectId)mgr_.LinetypeCache.MapNameToObjectId(name);
                    OnLinetypeNameChanged();
                }
            }
        }


        public override object LineWeight
        {
            get
            {
                return realLayer_.LineWeight;
            }

            set
            {
                Autodesk.AutoCAD.DatabaseServices.LineWeight lineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)value;

                // The line weight enum is compared and stored directly, with no conversion.
                if (realLayer_.LineWeight != lineWeight)
                {
                    AssureWriteEnabled();
                    realLayer_.LineWeight = lineWeight;
                    OnLineWeightChanged();
                }        
            }
        }


        public override object Transparency
        {
            get
            {
                // Reports transparency as a percentage string using integer math that truncates:
                // alpha 255 gives "0", and alpha 128 gives 127*100/255 = 49. A transparency that
                // is not set by alpha, such as ByLayer or ByBlock, also reads as "0".
                Transparency tr = realLayer_.Transparency;
                int          vl = 0;
                
                if (tr.IsByAlpha)
                {
                    vl = (255 - tr.Alpha) * 100/255;
                }

                string s = System.Convert.ToString(vl);

                return s;
            }

            set
            {
                string str = (string)value;

                // Compares against the current percentage string, ignoring case, so assigning the
                // text already shown does nothing.
                if (String.Compare((string)Transparency, str, true) != 0)
                {
                    AssureWriteEnabled();

                    bool isSuccessful = true;
                    long num = 0;

                    // Text that does not parse, or a number outside 0 to 90, leaves the stored
                    // transparency untouched. Write mode is still requested and
                    // OnTransparencyChanged still fires.
                    try
                    {
                        isSuccessful = long.TryParse(str, out num);
                    }
                    catch
                    {
                        isSuccessful = false; 
                    }

                    if (isSuccessful && (num >= 0) && (num <= 90))
                    {
                        // Inverse conversion, also truncating: 50 percent gives (100-50)*255/100 =
                        // 127, which the getter reads back as 128*100/255 = 50. 90 percent gives
                        // alpha 25, and 0 percent gives 255.
                        int alpha = ( 100- (int)num ) * 255 /100; 
                        realLayer_.Transparency = new Transparency((byte)alpha);
                    }

                    OnTransparencyChanged();
                }            
            }
        }

        
        public override object PlotStyleName
        {
            get
            {
                return realLayer_.PlotStyleName;
            }

            set
            {
                string name = (string)value;

                // Plot style names are compared case-insensitively.
                if (String.Compare(realLayer_.PlotStyleName, name, true) != 0)
                {
                    AssureWriteEnabled();
                    realLayer_.PlotStyleName = name;
                    OnPlotStyleNameChanged();
                }
            }
        }


        public override object IsPlottable
        {
            get
            {
                return realLayer_.IsPlottable;
            }

            set
            {
                // The plot setting of the Defpoints layer cannot be changed. The user is shown a
                // message, and the setter returns without writing or throwing.
                if (SymbolUtilityServices.GetLayerDefpointsId(realLayer_.Database) == realLayer_.ObjectId)
                {
                    mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCannotAdjustPlotSetting);
                    return;
                }

                bool isPlottable = (bool)value;

                if (realLayer_.IsPlottable != isPlottable)
                {
                    AssureWriteEnabled();
                    realLayer_.IsPlottable = isPlottable;
                    OnIsPlottableChanged();
                }
            }
        }


        public override object ViewportVisibilityCurrent
        {

            get
            {
                // Reads from the viewport manager whether this layer is frozen in the current
                // viewport.
                return mgr_.ViewportManager.IsLayerFrozen(RealLayer);
            }

            set
            {
                bool isVisible = (bool)value;

                if ((bool)ViewportVisibilityCurrent != isVisible)
                {
                    // A value of true freezes the layer through the viewport manager and false
                    // thaws it, matching the frozen reading of the getter. There is no
                    // AssureWriteEnabled call here because the viewport manager makes the change.
                    if (isVisible)
                    {
                        mgr_.ViewportManager.FreezeLayer(RealLayer);
                    }
                    else
                    {
                        mgr_.ViewportManager.ThawLayer(RealLayer);
                    }

                    OnViewportVisibilityCurrentChanged();
                }
            }
        }


        public override object ViewportVisibilityDefault
        {
            get
            {
                return RealLayer.ViewportVisibilityDefault;
            }

            set
            {
                bool isDefaultVisible = (bool)value;

                // Default viewport visibility is stored on the layer record itself, so this is an
                // ordinary record write.
                if (RealLayer.ViewportVisibilityDefault != isDefaultVisible)
                {
                    AssureWriteEnabled();
                    RealLayer.ViewportVisibilityDefault = isDefaultVisible;
                    OnViewportVisibilityDefaultChanged();
                }
            }
        }


        public override bool ViewportColorIsOverride
        {
            get
            {
                // Without a resolved viewport there is nothing to override, so reads report false
                // and writes are ignored. The same guard opens every Viewport* property below.
                if (null == EditingViewportProperties)
                {
                    return false;
                }

                return EditingViewportProperties.IsColorOverridden;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                bool enabled = value;

                if (ViewportColorIsOverride != enabled)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.IsColorOverridden = enabled;
                    OnViewportColorChanged();
                }
            }
        }


        public override object ViewportColor
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return null;
                }

                return EditingViewportProperties.Color;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                Autodesk.AutoCAD.Colors.Color color = (Autodesk.AutoCAD.Colors.Color)value;

                // The write also happens when the color matches but no color override is active
                // yet. This way, assigning the layer's own color here still reaches the override
                // record.
                if ((Autodesk.AutoCAD.Colors.Color)ViewportColor != color
                    ||
                    !EditingViewportProperties.IsColorOverridden)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.Color = color;
                    OnViewportColorChanged();
                }
            }
        }


        public override bool ViewportLinetypeNameIsOverride
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return false;
                }

                return EditingViewportProperties.IsLinetypeOverridden;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                if (ViewportLinetypeNameIsOverride != value)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.IsLinetypeOverridden = value;
                    OnViewportLinetypeNameChanged();
                }
            }
        }


        public override object ViewportLinetypeName
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return null;
                }

                ObjectId objId = EditingViewportProperties.LinetypeObjectId;

                if (null == objId)
                {
                    return null;
                }

                // Maps the override's linetype id to a name through the same cache that
                // LinetypeName uses.
                return mgr_.LinetypeCache.MapObjectIdToName(objId);
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                string name = (string)value;

                // As with the viewport color, a matching name still writes when no linetype
                // override is active. The name compare ignores case.
                if (String.Compare((string)ViewportLinetypeName, name, true) != 0 || !EditingViewportProperties.IsLinetypeOverridden)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.LinetypeObjectId = (ObjectId)mgr_.LinetypeCache.MapNameToObjectId(name);
                    OnViewportLinetypeNameChanged();
                }
            }
        }


        public override bool ViewportLineWeightIsOverride
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return false;
                }

                return EditingViewportProperties.IsLineWeightOverridden;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                if (ViewportLineWeightIsOverride != value)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.IsLineWeightOverridden = value;
                    OnViewportLineWeightChanged();
                }
            }
        }


        public override object ViewportLineWeight
        {
            get
            {
                // Without a viewport this reports ByLineWeightDefault rather than null, unlike the
                // other viewport getters.
                return (null != EditingViewportProperties) ? EditingViewportProperties.LineWeight : Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLineWeightDefault;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                Autodesk.AutoCAD.DatabaseServices.LineWeight lineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)value;

                // The write runs when the weight differs or no line weight override is active yet.
                if ((Autodesk.AutoCAD.DatabaseServices.LineWeight)ViewportLineWeight != lineWeight
                    ||
                    !EditingViewportProperties.IsLineWeightOverridden)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.LineWeight = lineWeight;
                    OnViewportLineWeightChanged();
                }
            }
        }


        public override bool ViewportTransparencyIsOverride
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return false;
                }

                return EditingViewportProperties.IsTransparencyOverridden;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                if (ViewportTransparencyIsOverride != value)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.IsTransparencyOverridden = value;
                    OnViewportTransparencyChanged();
                }
            }
        }


        public override object ViewportTransparency
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return null;
                }
                
                Transparency tr = EditingViewportProperties.Transparency;
                int          vl = 0;
                
                // Uses the same alpha-to-percentage conversion as Transparency, applied to the
                // viewport override; for example, alpha 128 reads as "49".
                if (tr.IsByAlpha)
                {
                    vl = (255 -tr.Alpha) * 100/255;
                }

                string s = System.Convert.ToString(vl);

                return s;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                string str = (string)value;

               
                // Writes when the percentage text differs or no transparency override is active.
                // As in Transparency, unparsable or out-of-range input stores nothing but still
                // raises the change notification.
                if (String.Compare((string)ViewportTransparency, str, true) != 0 
                    ||
                    !EditingViewportProperties.IsTransparencyOverridden)
                {                   

                    AssureWriteEnabled();

                    bool isSuccessful = true;
                    long num = 0;

                    try
                    {
                        isSuccessful = long.TryParse(str, out num);
                    }
                    catch
                    {
                        isSuccessful = false; 
                    }

                    if (isSuccessful && (num >= 0) && (num <= 90))
                    {
                        int alpha = ( 100- (int)num ) * 255 /100; 
                        EditingViewportProperties.Transparency = new Transparency((byte)alpha); 
                    }

                    OnViewportTransparencyChanged();
                }
            }
        }


        public override bool ViewportPlotStyleNameIsOverride
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return false;
                }

                return EditingViewportProperties.IsPlotStyleOverridden;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                if (ViewportPlotStyleNameIsOverride != value)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.IsPlotStyleOverridden = value;
                    OnViewportPlotStyleNameChanged();
                }
            }
        }


        public override object ViewportPlotStyleName
        {
            get
            {
                if (null == EditingViewportProperties)
                {
                    return null;
                }

                return EditingViewportProperties.PlotStyleName;
            }

            set
            {
                if (null == EditingViewportProperties)
                {
                    return;
                }

                string name = (string)value;

                // Follows the same rule as the other overrides: a differing name (case ignored) or
                // no active plot style override triggers the write.
                if (String.Compare((string)ViewportPlotStyleName, name, true) != 0 || !EditingViewportProperties.IsPlotStyleOverridden)
                {
                    AssureWriteEnabled();
                    EditingViewportProperties.PlotStyleName = name;
                    OnViewportPlotStyleNameChanged();
                }
            }
        }


        public override object Description
        {
            get
            {
                // The layer's own description wins when it holds any non-whitespace text.
                // Otherwise the manager control may supply an alternative, and a null from it
                // becomes an empty string.
                if ( null != realLayer_ )
                {
                    string ds = realLayer_.Description;

                    if ( null != ds && ds.Trim().Length > 0 )
                    {
                        return ds;
                    }
                }

                string aldesc = mgr_.LayerMgrCtrl.GetAlternativeDescription(this);

                if ( null == aldesc )
                {
                    return string.Empty;
                }

                return aldesc;
            }

            set
            {
                string description = (string)value;

                // The compare is against the displayed value, which may be the alternative
                // description, so assigning that same text writes nothing. The compare is
                // case-sensitive.
                if (String.Compare((string)Description, description) != 0)
                {
                    AssureWriteEnabled();
                    realLayer_.Description = description;
                    OnDescriptionChanged();
                }
            }
        }


        public override bool AllowErase
        {
            get
            {
                // A layer may be erased only when none of these holds: it is referenced by
                // objects, it is xref-dependent, it is the manager's current layer, or it is layer
                // 0 or Defpoints.
                LayerTableRecord ltr = realLayer_;
                Database         dwg = realLayer_.Database;

                if (ltr.IsUsed)
                {
                    return false;
                }

                if (ltr.IsDependent)
                {
                    return false;
                }

                // Compares the underlying records rather than the wrapper instances, unlike the
                // check in IsUsed.
                if (mgr_.CurrentLayer.realLayer_ == ltr)
                {
                    return false;
                }

                if (SymbolUtilityServices.GetLayerZeroId(dwg) == ltr.ObjectId)
                {
                    return false;
                }

                if (SymbolUtilityServices.GetLayerDefpointsId(dwg) == ltr.ObjectId)
                {
                    return false;
                }

                return true;
            }
        }


        public override bool IsErased
        {
            get
            {
                return realLayer_.IsErased;
            }

            set
            {
                // Checked before the states are compared, so when erasing is not allowed any
                // assignment throws, including false on a layer that is not erased.
                if (!AllowErase)
                {
                    throw new InvalidOperationException();
                }

                bool isErased = value;

                if (realLayer_.IsErased != isErased)
                {

                    AssureWriteEnabled();
                    // Erase(false) restores a previously erased record, so this same path handles
                    // both directions.
                    realLayer_.Erase(isErased);
                    OnIsErasedChanged();
                }
            }
        }


        public override bool IsReconciled
        {
            get
            {
                return realLayer_.IsReconciled;
            }

            set
            {
                bool isReconciled = value;

                if (realLayer_.IsReconciled != isReconciled)
                {
                    AssureWriteEnabled();
                    realLayer_.IsReconciled = isReconciled;
                    OnIsReconciledChanged();
                }
            }
        }


        public virtual bool IsOverride
        {
            get
            {
                // Resolves the viewport the same way as EditingViewportProperties, but queries the
                // record on each read instead of using the cached properties. With no viewport id
                // available it reports no override.
                ObjectId vpTableRecordId = editingViewportId_;

                if (vpTableRecordId.IsNull)
                {
                    vpTableRecordId = mgr_.ViewportManager.RealViewportId;
                }

                if (vpTableRecordId.IsNull)
                {
                    return false;
                }

                return realLayer_.HasViewportOverrides(vpTableRecordId);
            }

            set
            {
                // Overrides are switched on and off through the Viewport*IsOverride properties, so
                // assigning here always throws.
                throw new InvalidOperationException();
            }
        }

        #endregion
    }
}
