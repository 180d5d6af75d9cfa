// Stand-in for the UI library AdWindows, namespace Autodesk.Windows: the task dialog members that the files
// of 002_AutodeskAutoCAD use beyond ForLayerManager.cs (which creates the dialog from its id and answers
// Show through TaskDialog.Answer): the hideable dialog settings, callback and icons. Not the library.
using System;
using System.Collections.Generic;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public enum TaskDialogNotification { Created, Navigated, ButtonClicked, HyperlinkClicked, Timer, Destroyed }

    public partial class TaskDialogCallbackArgs : EventArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public string Hyperlink { get; set; }
        public int ButtonId { get; set; }
    }

    public partial class ActiveTaskDialog
    {
        public IntPtr Handle { get; set; }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public partial class TaskDialog
    {
        public static HideableDialogSettingsDictionary HideableDialogSettingsDictionary { get; } = new HideableDialogSettingsDictionary();
        public static object DefaultWindowIcon { get; set; }

        public TaskDialogCallback Callback { get; set; }
        public object CustomMainIcon { get; set; }

        public int Show() { return Show(IntPtr.Zero); }
    }
}
