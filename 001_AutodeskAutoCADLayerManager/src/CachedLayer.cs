/*
 * Holds an in-memory copy of one layer's properties as loosely typed objects. It is filled either
 * with DBNull placeholders or from a LayerRecord snapshot. Each property simply reads or writes
 * its own field. The five viewport properties pair a stored viewport value with a boolean override
 * flag. Their getter returns the stored value only while the flag is set, and otherwise falls back
 * to the matching layer-wide value. IsCacheValid, IsOverride and IsDependent are plain markers
 * that callers set and read; no other member here changes them.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    internal class CachedLayer : AbstractRecord
    {
        /// <summary>
        /// Builds an empty record: every object-typed property reads back as DBNull.Value, so a
        /// reader can tell "no value" apart from a real false, zero or empty string.
        /// </summary>
        public CachedLayer()
        {
            name_ = System.DBNull.Value;
            isOn_ = System.DBNull.Value;
            isFrozen_ = System.DBNull.Value;
            isLocked_ = System.DBNull.Value;
            color_ = System.DBNull.Value;
            linetypeName_ = System.DBNull.Value;
            lineWeight_ = System.DBNull.Value;
            transparency_ = System.DBNull.Value;
            plotStyleName_ = System.DBNull.Value;
            isPlottable_ = System.DBNull.Value;
            viewportVisibilityCurrent_ = System.DBNull.Value;
            viewportVisibilityDefault_ = System.DBNull.Value;
            viewportColor_ = System.DBNull.Value;
            viewportLinetypeName_ = System.DBNull.Value;
            viewportLineWeight_ = System.DBNull.Value;
            viewportTransparency_ = System.DBNull.Value;
            viewportPlotStyleName_ = System.DBNull.Value;
            description_ = System.DBNull.Value;
            // The empty record starts not erased and reconciled. All override flags start false,
            // so the viewport getters fall back to the layer-wide fields, which are DBNull here
            // too.
            isErased_ = false;
            isReconciled_ = true;
            viewportColorIsOverride_ = false;
            viewportLinetypeNameIsOverride_ = false;
            // These two go through the property setters rather than the fields, but those setters
            // only assign the backing field, so the effect is the same as the neighbouring lines.
            ViewportLineWeightIsOverride = false;
            ViewportTransparencyIsOverride = false;
            viewportPlotStyleNameIsOverride_ = false;

        }

        /// <summary>
        /// Snapshots every property of the given record at construction time; later changes to lr
        /// are not seen here. The viewport values come from lr's viewport getters, so a
        /// non-overridden viewport value is stored as whatever lr returned for it. IsOverride and
        /// IsDependent are not copied and stay false.
        /// </summary>
        public CachedLayer(LayerRecord lr)
        {
            name_ = lr.Name;
            isOn_ = lr.IsOn;
            isFrozen_ = lr.IsFrozen;
            isLocked_ = lr.IsLocked;
            color_ = lr.Color;
            linetypeName_ = lr.LinetypeName;
            lineWeight_ = lr.LineWeight;
            transparency_ = lr.Transparency;
            plotStyleName_ = lr.PlotStyleName;
            isPlottable_ = lr.IsPlottable;
            viewportVisibilityCurrent_ = lr.ViewportVisibilityCurrent;
            viewportVisibilityDefault_ = lr.ViewportVisibilityDefault;
            viewportColor_ = lr.ViewportColor;
            viewportLinetypeName_ = lr.ViewportLinetypeName;
            viewportLineWeight_ = lr.ViewportLineWeight;
            viewportTransparency_ = lr.ViewportTransparency;
            viewportPlotStyleName_ = lr.ViewportPlotStyleName;
            description_ = lr.Description;
            isErased_ = lr.IsErased;
            isReconciled_ = lr.IsReconciled;
            viewportColorIsOverride_ = lr.ViewportColorIsOverride;
            viewportLinetypeNameIsOverride_ = lr.ViewportLinetypeNameIsOverride;
            ViewportLineWeightIsOverride = lr.ViewportLineWeightIsOverride;
            ViewportTransparencyIsOverride = lr.ViewportTransparencyIsOverride;
            viewportPlotStyleNameIsOverride_ = lr.ViewportPlotStyleNameIsOverride;
        }

        /// <summary>
        /// Defaults to true through its field initializer, and neither constructor touches it; only
        /// callers change it.
        /// </summary>
        public bool IsCacheValid { get { return isCacheValid_; } set { isCacheValid_ = value; } }

        #region Getters/Setters
        /// <summary>
        /// Usage state is not kept by this record, so both reading and writing IsUsed throw
        /// InvalidOperationException.
        /// </summary>
        public override object IsUsed { get { throw new System.InvalidOperationException(); } set { throw new System.InvalidOperationException(); } }
        /// <summary>
        /// The != test compares object references, so the guard only skips the store when the same
        /// instance is passed back; in every case the field ends up holding value.
        /// </summary>
        public override object Name { get { return name_; } set { if (name_ != value) { name_ = value; } } }
        public override object IsOn { get { return isOn_; } set { if (isOn_ != value) { isOn_ = value; } } }
        public override object IsFrozen { get { return isFrozen_; } set { if (isFrozen_ != value) { isFrozen_ = value; } } }
        public override object IsLocked { get { return isLocked_; } set { if (isLocked_ != value) { isLocked_ = value; } } }
        public override object Color { get { return color_; } set { if (color_ != value) { color_ = value; } } }
        public override object LinetypeName { get { return linetypeName_; } set { if (linetypeName_ != value) { linetypeName_ = value; } } }
        public override object LineWeight { get { return lineWeight_; } set { if (lineWeight_ != value) { lineWeight_ = value; } } }
        public override object Transparency { get { return transparency_; } set { if (transparency_ != value) { transparency_ = value; } } }
        public override object PlotStyleName { get { return plotStyleName_; } set { if (plotStyleName_ != value) { plotStyleName_ = value; } } }
        public override object IsPlottable { get { return isPlottable_; } set { if (isPlottable_ != value) { isPlottable_ = value; } } }
        public override object ViewportVisibilityCurrent { get { return viewportVisibilityCurrent_; } set { if (viewportVisibilityCurrent_ != value) { viewportVisibilityCurrent_ = value; } } }
        public override object ViewportVisibilityDefault { get { return viewportVisibilityDefault_; } set { if (viewportVisibilityDefault_ != value) { viewportVisibilityDefault_ = value; } } }
        /// <summary>
        /// Setting this flag does not touch viewportColor_; it only decides which field the
        /// ViewportColor getter returns.
        /// </summary>
        public override bool ViewportColorIsOverride { get { return viewportColorIsOverride_; } set { viewportColorIsOverride_ = value; } }
        public override object ViewportColor
        {
            // Example: with color_ red, viewportColor_ blue and the flag false, this returns red;
            // set the flag to true and it returns blue.
            get
            {
                if (viewportColorIsOverride_)
                    return viewportColor_;
                return color_;
            }
            // Writes the viewport field regardless of the override flag, so assigning a value
            // while the flag is false has no visible effect until the flag is turned on.
            set
            {
                if (viewportColor_ != value)
                {
                    viewportColor_ = value;
                }
            }
        }

        public override bool ViewportLinetypeNameIsOverride { get { return viewportLinetypeNameIsOverride_; } set { viewportLinetypeNameIsOverride_ = value; } }
        /// <summary>
        /// Same rule as ViewportColor: the getter returns viewportLinetypeName_ only while its flag
        /// is set, otherwise linetypeName_.
        /// </summary>
        public override object ViewportLinetypeName
        {
            get
            {
                if (viewportLinetypeNameIsOverride_)
                    return viewportLinetypeName_;
                return linetypeName_;
            }
            set
            {
                if (viewportLinetypeName_ != value)
                {
                    viewportLinetypeName_ = value;
                }
            }
        }

        public override bool ViewportLineWeightIsOverride { get { return viewportLineWeightIsOverride_; } set { viewportLineWeightIsOverride_ = value; } }
        /// <summary>
        /// The getter returns viewportLineWeight_ only while its override flag is set, otherwise
        /// lineWeight_; the setter always stores into viewportLineWeight_.
        /// </summary>
        public override object ViewportLineWeight
        {
            get
            {
                if (viewportLineWeightIsOverride_)
                    return viewportLineWeight_;
                return lineWeight_;
            }
            set
            {
                if (viewportLineWeight_ != value)
                {
                    viewportLineWeight_ = value;
                }
            }
        }

        public override bool ViewportTransparencyIsOverride { get { return viewportTransparencyIsOverride_; } set { viewportTransparencyIsOverride_ = value; } }
        /// <summary>
        /// Falls back to transparency_ unless the transparency override flag is set; the setter
        /// writes only the viewport field.
        /// </summary>
        public override object ViewportTransparency
        {
            get
            {
                if (viewportTransparencyIsOverride_)
                    return viewportTransparency_;
                return transparency_;
            }
            set
            {
                if (viewportTransparency_ != value)
                {
                    viewportTransparency_ = value;
                }
            }
        }

        public override bool ViewportPlotStyleNameIsOverride { get { return viewportPlotStyleNameIsOverride_; } set { viewportPlotStyleNameIsOverride_ = value; } }
        /// <summary>
        /// Falls back to plotStyleName_ unless its override flag is set; the setter stores the
        /// viewport value without touching the flag.
        /// </summary>
        public override object ViewportPlotStyleName
        {
            get
            {
                if (viewportPlotStyleNameIsOverride_)
                    return viewportPlotStyleName_;
                return plotStyleName_;
            }
            set
            {
                if (viewportPlotStyleName_ != value)
                {
                    viewportPlotStyleName_ = value;
                }
            }
        }

        public override object Description { get { return description_; } set { if (description_ != value) { description_ = value; } } }

        /// <summary>
        /// Always true for this class, so the IsErased setter below never throws here; the guard
        /// only matters for a subclass that returns false.
        /// </summary>
        public override bool AllowErase { get { return true; } }
        public override bool IsErased
        {
            get { return isErased_; }
            set
            {
                // Checked before assigning so a record that disallows erasing keeps its current
                // erased state unchanged.
                if (!AllowErase)
                    throw new System.InvalidOperationException();
                isErased_ = value;
            }
        }

        public override bool IsReconciled { get { return isReconciled_; } set { isReconciled_ = value; } }
        /// <summary>
        /// Not set by either constructor, so this reads false until a caller assigns it.
        /// </summary>
        public bool IsOverride { get { return isOverride_; } set { isOverride_ = value; } }
        public bool IsDependent { get { return isDependent_; } set { isDependent_ = value; } }
        #endregion

        #region Instance Fields
        /// <summary>
        /// Object-typed so each property can hold either a real value or DBNull.Value for "unset".
        /// </summary>
        protected object name_;
        protected object isOn_;
        protected object isFrozen_;
        protected object isLocked_;
        protected object color_;
        protected object linetypeName_;
        protected object lineWeight_;
        protected object transparency_;
        protected object plotStyleName_;
        protected object isPlottable_;
        protected object viewportVisibilityCurrent_;
        protected object viewportVisibilityDefault_;
        /// <summary>
        /// The override flags are plain bools and are never DBNull; each one pairs with the
        /// viewport field declared just after it.
        /// </summary>
        protected bool viewportColorIsOverride_;
        protected object viewportColor_;
        protected bool viewportLinetypeNameIsOverride_;
        protected object viewportLinetypeName_;
        protected bool viewportLineWeightIsOverride_;
        protected object viewportLineWeight_;
        protected bool viewportTransparencyIsOverride_;
        protected object viewportTransparency_;
        protected bool viewportPlotStyleNameIsOverride_;
        protected object viewportPlotStyleName_;
        protected object description_;
        /// <summary>
        /// isErased_ and isReconciled_ are plain bools, unlike the object-typed layer properties,
        /// so they always hold a concrete true or false.
        /// </summary>
        protected bool isErased_;
        protected bool isReconciled_;
        protected bool isOverride_;
        protected bool isDependent_;
        /// <summary>
        /// The only private field; it starts true and changes only through the IsCacheValid setter.
        /// </summary>
        private bool isCacheValid_ = true;
        #endregion
    }
}
