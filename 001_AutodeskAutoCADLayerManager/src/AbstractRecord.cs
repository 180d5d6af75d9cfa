using System;
using System.ComponentModel;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The base of every row of the layer grid and of the filter editor grid: a layer, a
    /// filter shown as a row, or a filter criterion. Every property is an object so that
    /// a row can hold DBNull ("varies" / "not set") as well as a value.
    /// </summary>
    internal abstract class AbstractRecord : INotifyPropertyChanged
    {
        #region Status

        // values of the IsUsed (status) column
        public enum StatusType
        {
            kNull = 0,
            kUsed = 1,
            kCurrent = 2,
            kVPUsed = 3,
            kVPUnused = 4,
            kVPCurrent = 5,
            kErased = 6,

            // the names the layer records use for the same states
            kUnused = kNull,
            kUsedOverride = kVPUsed,
            kUnusedOverride = kVPUnused,
            kCurrentOverride = kVPCurrent,
        }

        #endregion

        #region Instance Fields
        protected LayerViewManager mgr_;

        // characters a layer or filter name cannot hold
        private static readonly char[] invalidNameChars_ = { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };
        private const int maxNameLength_ = 255;
        #endregion

        #region Properties
        public abstract object IsUsed { get; set; }
        public abstract object Name { get; set; }
        public abstract object IsOn { get; set; }
        public abstract object IsFrozen { get; set; }
        public abstract object IsLocked { get; set; }
        public abstract object Color { get; set; }
        public abstract object LinetypeName { get; set; }
        public abstract object LineWeight { get; set; }
        public abstract object Transparency { get; set; }
        public abstract object PlotStyleName { get; set; }
        public abstract object IsPlottable { get; set; }
        public abstract object ViewportVisibilityCurrent { get; set; }
        public abstract object ViewportVisibilityDefault { get; set; }
        public abstract bool ViewportColorIsOverride { get; set; }
        public abstract object ViewportColor { get; set; }
        public abstract bool ViewportLinetypeNameIsOverride { get; set; }
        public abstract object ViewportLinetypeName { get; set; }
        public abstract bool ViewportLineWeightIsOverride { get; set; }
        public abstract object ViewportLineWeight { get; set; }
        public abstract bool ViewportTransparencyIsOverride { get; set; }
        public abstract object ViewportTransparency { get; set; }
        public abstract bool ViewportPlotStyleNameIsOverride { get; set; }
        public abstract object ViewportPlotStyleName { get; set; }
        public abstract object Description { get; set; }
        public abstract bool AllowErase { get; }
        public abstract bool IsErased { get; set; }
        public abstract bool IsReconciled { get; set; }
        #endregion

        #region Name validation

        public bool ValidateName(string name)
        {
            return ValidateName(name, false);
        }

        /// <summary>
        /// True if the name can be given to this record: not empty, not too long, none of the
        /// characters a symbol name cannot hold, and not the name of another layer (for a
        /// layer) or of another filter (for a filter). When bReport is set the reason is shown.
        /// </summary>
        public bool ValidateName(string name, bool bReport)
        {
            string reason = null;
            string trimmed = name == null ? "" : name.Trim();

            if (trimmed.Length == 0)
                reason = "NameEmpty";
            else if (trimmed.Length > maxNameLength_)
                reason = "NameTooLong";
            else if (trimmed.IndexOfAny(invalidNameChars_) >= 0)
                reason = "NameInvalidCharacters";
            else if (mgr_ != null && string.Compare(trimmed, Name as string, true) != 0)
            {
                if (this is FilterRecord)
                {
                    if (mgr_.FindFilter(trimmed) != null)
                        reason = "NameInUse";
                }
                else if (this is LayerRecord)
                {
                    if (mgr_.FindLayer(trimmed) != null)
                        reason = "NameInUse";
                }
            }

            if (reason == null)
                return true;

            if (bReport && mgr_ != null)
                mgr_.ShowMessage(LocalResources.GetString("InvalidNameTitle"), string.Format(LocalResources.GetString(reason), trimmed), "");
            return false;
        }

        #endregion

        #region Change notification

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnNameChanged() { OnPropertyChanged("Name"); }
        protected void OnIsOnChanged() { OnPropertyChanged("IsOn"); }
        protected void OnIsFrozenChanged() { OnPropertyChanged("IsFrozen"); }
        protected void OnIsLockedChanged() { OnPropertyChanged("IsLocked"); }
        protected void OnColorChanged() { OnPropertyChanged("Color"); }
        protected void OnLinetypeNameChanged() { OnPropertyChanged("LinetypeName"); }
        protected void OnLineWeightChanged() { OnPropertyChanged("LineWeight"); }
        protected void OnTransparencyChanged() { OnPropertyChanged("Transparency"); }
        protected void OnPlotStyleNameChanged() { OnPropertyChanged("PlotStyleName"); }
        protected void OnIsPlottableChanged() { OnPropertyChanged("IsPlottable"); }
        protected void OnViewportVisibilityCurrentChanged() { OnPropertyChanged("ViewportVisibilityCurrent"); }
        protected void OnViewportVisibilityDefaultChanged() { OnPropertyChanged("ViewportVisibilityDefault"); }
        protected void OnViewportColorChanged() { OnPropertyChanged("ViewportColor"); }
        protected void OnViewportLinetypeNameChanged() { OnPropertyChanged("ViewportLinetypeName"); }
        protected void OnViewportLineWeightChanged() { OnPropertyChanged("ViewportLineWeight"); }
        protected void OnViewportTransparencyChanged() { OnPropertyChanged("ViewportTransparency"); }
        protected void OnViewportPlotStyleNameChanged() { OnPropertyChanged("ViewportPlotStyleName"); }
        protected void OnDescriptionChanged() { OnPropertyChanged("Description"); }
        protected void OnIsErasedChanged() { OnPropertyChanged("IsErased"); }
        protected void OnIsReconciledChanged() { OnPropertyChanged("IsReconciled"); }

        #endregion
    }
}
