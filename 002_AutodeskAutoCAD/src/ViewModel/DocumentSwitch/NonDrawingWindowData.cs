/*
 * Fits a document window that holds no drawing into the shared window data model, with fixed flags
 * marking it as not file based, not saveable, without tooltip and without thumbnail.
 */
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    internal class NonDrawingWindowData : WindowData
    {
        public NonDrawingWindowData(DocumentWindow docWindow)
        {
            DocWindow = docWindow;
            IsReadOnly = false;
            FileExists = true;
            IsFileBased = false;
            HasTooltip = false;
            IsDrawingPartiallyLoaded = false;
            Title = docWindow.Title;
            Tooltip = docWindow.Title;
            IsSaveAllowed = false;
        }

        public override void Close()
        {
            DocWindow.Close();
        }

        /// <summary>
        /// The layout name and quick-switch flag are ignored, and the call falls back to the
        /// parameterless Activate overload.
        /// </summary>
        public override bool Activate(string layoutName, bool quickSwitch)
        {
            return Activate();
        }

        public override bool IsActive(string layoutName)
        {
            return IsActive();
        }

        public override bool HasThumbnail => false;
    }
}
