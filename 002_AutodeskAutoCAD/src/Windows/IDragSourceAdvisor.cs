using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    internal interface IDragSourceAdvisor
    {
        UIElement SourceUI { get; set; }
        DragDropEffects SupportedEffects { get; }

        // Method to call BeginDrag on UIElement with the required
        // data and "handlers" for QueryContinueDrag, GiveFeedback, and finishdrag
        DataObject GetDataObject(UIElement draggedElt);

        // Method to call when we have completed the drag/drop then
        // do the ModifyItemTemplate call to update contents if a move has occured
        void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects);

        // Helper to determine if item should be dragged ...
        bool IsDraggable(UIElement dragElt);

        // Get container control, to check whether the mouse is outer.
        UIElement GetTopContainer();
    }

    internal interface IDropTargetAdvisor
    {
        UIElement TargetUI { get; set; }

        // Method to call on dragEnter to test whether the drop-data is appropriate ...
        bool IsValidDataObject(IDataObject obj);

        // Get container control, in order to judge whether drop on the container.
        UIElement GetTopContainer();
    }
}
