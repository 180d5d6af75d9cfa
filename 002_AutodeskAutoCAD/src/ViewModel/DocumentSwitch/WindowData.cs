/*
 * The data of one file tab: the host window it shows, how its title and tooltip read, and what the
 * tab may do with it. Activating or asking whether it is active goes to the window; a drawing tab
 * also names a layout. Selecting the tab activates its window. The tab is as wide as its title,
 * between the tab width limits (less room when the lock icon of a read-only file is shown), and can
 * be dragged to another place.
 */
using System;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Features;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    internal abstract class WindowData : TabItemData
    {
        public DocumentWindow DocWindow { get; set; }

        public bool IsReadOnly { get; set; }

        public bool FileExists { get; set; }

        public bool IsFileBased { get; set; }

        public bool HasTooltip { get; set; }

        public bool IsDrawingPartiallyLoaded { get; set; }

        public bool IsSaveAllowed { get; set; }

        public string Tooltip { get; set; }

        public virtual bool HasThumbnail
        {
            get { return true; }
        }

        public abstract void Close();

        public bool Activate()
        {
            if (DocWindow == null)
                return false;
            DocWindow.Activate();
            return true;
        }

        public abstract bool Activate(string layoutName, bool quickSwitch);

        public bool IsActive()
        {
            return DocWindow != null && DocWindow.IsActive;
        }

        public abstract bool IsActive(string layoutName);

        /// <summary>
        /// A tab that becomes selected activates its window, unless it is the active one.
        /// </summary>
        protected override void SetSelected(bool value)
        {
            if (value && !IsActive(null))
                Activate(null, false);
        }

        public override double GetTabItemWidth()
        {
            int maxWidth = IsReadOnly ? DocumentSwitchUtility.TabitemMaxWidthWithLock : DocumentSwitchUtility.TabitemMaxWidthWithoutLock;
            int minWidth = IsReadOnly ? DocumentSwitchUtility.TabitemMinWidthWithLock : DocumentSwitchUtility.TabitemMinWidthWithoutLock;
            double width = DocumentSwitchUtility.CalculateFormattedTextWidth(DocumentSwitchUtility.Truncate(Title, false, maxWidth, IsDrawingPartiallyLoaded));
            return Math.Max(minWidth, Math.Min(maxWidth, width));
        }

        public override bool IsDraggable()
        {
            return true;
        }
    }
}
