using System.Windows;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Windows.Layout
{
    /// <summary>
    /// Encapsulates the drop-targeting behavior for the drop site.
    /// </summary>
    internal interface IDockSite
    {
        /// <summary>
        /// Returns drop-targeting information for the given drag position.
        /// Implementations are also responsible for continuously updating
        /// any visuals that indicate the drop target and location
        /// </summary>
        /// <param name="position">position in global coordinates</param>
        ///<returns>
        /// drop-targeting information. See definition of DropInfo
        ///</returns>
        DockInfo OnDragging(DragPosition position);

        /// <summary>
        /// Performs the drop operation
        /// </summary>
        /// <param name="target"></param>
        /// <param name="dockInfo"></param>
        bool Dock(object target, DockInfo dockInfo);

        /// <summary>
        /// Performs the undrop operation
        /// </summary>
        /// <param name="target"></param>
        bool Undock(object target);

        /// <summary>
        /// Notification that the drag-drop operation has ended, for the
        /// drop site to perform any necessary cleanup.
        /// </summary>
        void EndDrag();

        /// <summary>
        /// Performs the hide operation
        /// </summary>
        /// <returns>if false then set the default hide behavior</returns>
         bool Hide();

        /// <summary>
        /// Performs the restore operation
        /// </summary>
        /// <param name="state">The last states of the dock</param>
        void Restore(bool state);
    }
}
