/*
 * Gives a row its values from fields held in the object rather than from a layer. Each getter
 * checks IsCacheValid and runs Cache() when it is false, then returns the field. Each setter
 * stores the value and raises PropertyChanged with the property's name. Only IsUsed has its field
 * here; the other fields (name_, color_ and so on) and the IsCacheValid flag are inherited from
 * CachedLayer. A setter never touches IsCacheValid, so a read after a set still runs Cache() first
 * if the cache was invalid, and that read returns whatever Cache() writes.
 */
using System;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// A row whose values are kept in the record itself rather than read from a layer:
    /// a filter shown as a row (FilterRecord) or a criterion of the filter editor
    /// (FilterComponent). A derived class fills the cache in Cache(), which runs the
    /// first time a value is read after the cache has been marked invalid. Setting a
    /// value keeps it and raises the change notice that the derived class acts on.
    /// </summary>
    internal class CachedRecord : CachedLayer
    {
        #region Instance Fields
        /// <summary>
        /// Held as object so it can carry a StatusType value or DBNull like the other columns. The
        /// constructor sets it to null, so IsUsed returns null if Cache() leaves it unset.
        /// </summary>
        protected object isUsed_;
        #endregion

        #region Constructor
        /// <summary>
        /// AbstractRecord.ValidateName uses this manager to look up clashing layer or filter names
        /// and to show its message. A null manager skips both the name-in-use check and the report.
        /// </summary>
        public CachedRecord(LayerViewManager mgr)
        {
            mgr_ = mgr;
            isUsed_ = null;
        }
        #endregion

        #region Cache
        /// <summary>
        /// The base refill loads nothing and only marks the cache valid. An override that neither
        /// calls this nor sets IsCacheValid leaves the cache invalid, so every getter call runs
        /// Cache() again.
        /// </summary>
        protected virtual void Cache()
        {
            IsCacheValid = true;
        }
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Every property below uses this getter pattern. A read on an invalid cache costs one
        /// Cache() call, which then serves every other property until the cache is marked invalid
        /// again.
        /// </summary>
        public override object IsUsed
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return isUsed_;
            }
            set
            {
                isUsed_ = value;
                // AbstractRecord has no OnIsUsedChanged helper, so the name is passed directly. It
                // has to match the property name for listeners that compare PropertyName.
                OnPropertyChanged("IsUsed");
            }
        }

        public override object Name
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return name_;
            }
            set
            {
                // Stored as given. ValidateName is a separate call and is not run here.
                name_ = value;
                OnNameChanged();
            }
        }

        public override object IsOn
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return isOn_;
            }
            set
            {
                isOn_ = value;
                OnIsOnChanged();
            }
        }

        public override object IsFrozen
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return isFrozen_;
            }
            set
            {
                isFrozen_ = value;
                OnIsFrozenChanged();
            }
        }

        public override object IsLocked
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return isLocked_;
            }
            set
            {
                isLocked_ = value;
                OnIsLockedChanged();
            }
        }

        /// <summary>
        /// Holds whatever object it is given, such as an AutoCAD Color or DBNull for a value that
        /// varies. Nothing converts or checks it here.
        /// </summary>
        public override object Color
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return color_;
            }
            set
            {
                color_ = value;
                OnColorChanged();
            }
        }

        public override object LinetypeName
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return linetypeName_;
            }
            set
            {
                linetypeName_ = value;
                OnLinetypeNameChanged();
            }
        }

        public override object LineWeight
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return lineWeight_;
            }
            set
            {
                lineWeight_ = value;
                OnLineWeightChanged();
            }
        }

        public override object Transparency
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return transparency_;
            }
            set
            {
                transparency_ = value;
                OnTransparencyChanged();
            }
        }

        public override object PlotStyleName
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return plotStyleName_;
            }
            set
            {
                plotStyleName_ = value;
                OnPlotStyleNameChanged();
            }
        }

        public override object IsPlottable
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return isPlottable_;
            }
            set
            {
                isPlottable_ = value;
                OnIsPlottableChanged();
            }
        }

        public override object ViewportVisibilityCurrent
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportVisibilityCurrent_;
            }
            set
            {
                // Nothing compares the new value with the old one, so the notice is raised even
                // when they are equal.
                viewportVisibilityCurrent_ = value;
                OnViewportVisibilityCurrentChanged();
            }
        }

        public override object ViewportVisibilityDefault
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportVisibilityDefault_;
            }
            set
            {
                viewportVisibilityDefault_ = value;
                OnViewportVisibilityDefaultChanged();
            }
        }

        public override object ViewportColor
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportColor_;
            }
            set
            {
                viewportColor_ = value;
                OnViewportColorChanged();
            }
        }

        public override object ViewportLinetypeName
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportLinetypeName_;
            }
            set
            {
                viewportLinetypeName_ = value;
                OnViewportLinetypeNameChanged();
            }
        }

        public override object ViewportLineWeight
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportLineWeight_;
            }
            set
            {
                viewportLineWeight_ = value;
                OnViewportLineWeightChanged();
            }
        }

        public override object ViewportTransparency
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportTransparency_;
            }
            set
            {
                viewportTransparency_ = value;
                OnViewportTransparencyChanged();
            }
        }

        public override object ViewportPlotStyleName
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return viewportPlotStyleName_;
            }
            set
            {
                viewportPlotStyleName_ = value;
                OnViewportPlotStyleNameChanged();
            }
        }

        public override object Description
        {
            get
            {
                if (!IsCacheValid)
                    Cache();
                return description_;
            }
            set
            {
                // As in every setter here, the field is written before the notice is raised. A
                // PropertyChanged handler that reads Description back gets the new value, unless
                // the cache is invalid and Cache() writes over it first.
                description_ = value;
                OnDescriptionChanged();
            }
        }
        #endregion
    }
}
