// Stand-in for the CAD host's editor (Autodesk.AutoCAD.EditorInput), the part the Layer Properties
// Manager uses beyond the core: the editor's state and object selection. Plain: the state is what was set,
// and a selection answers with the objects that whoever stands for the user picked (Picked).
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        public bool IsQuiescent { get; set; } = true;
        public bool IsQuiescentForTransparentCommand { get; set; } = true;
        public bool IsDragging { get; set; }
        public ObjectId CurrentViewportObjectId { get; set; }

        // The objects the user picks at the next selection prompt; none means the prompt is cancelled.
        public ObjectId[] Picked { get; set; }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            ObjectId[] picked = Picked;
            Picked = null;
            if (picked == null || picked.Length == 0)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(picked));
        }
    }

    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
    }

    public partial class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public partial class SelectionSet
    {
        readonly ObjectId[] ids_;

        internal SelectionSet(ObjectId[] ids) { ids_ = ids; }

        public int Count => ids_.Length;

        public ObjectId[] GetObjectIds() => (ObjectId[])ids_.Clone();
    }
}
