// Stand-in for the UI library AdWindows, namespace Autodesk.Windows: task dialogs, only with the members
// that the files of 002_AutodeskAutoCAD use, written from those callers. A dialog keeps the id it was
// created for; Show answers with the button id set in Result (none shown). Not the library.
using System;
using System.Collections.Generic;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public enum TaskDialogNotification { Created, Navigated, ButtonClicked, HyperlinkClicked, Timer, Destroyed }

    public class TaskDialogCallbackArgs : EventArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public string Hyperlink { get; set; }
        public int ButtonId { get; set; }
    }

    public class ActiveTaskDialog
    {
        public IntPtr Handle { get; set; }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public class TaskDialog
    {
        public static HideableDialogSettingsDictionary HideableDialogSettingsDictionary { get; } = new HideableDialogSettingsDictionary();
        public static object DefaultWindowIcon { get; set; }

        public string Source { get; set; }
        public string Id { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public TaskDialogCallback Callback { get; set; }
        public object CustomMainIcon { get; set; }
        public int Result { get; set; }

        public static TaskDialog CreateFromFile(string source, string id, Dictionary<string, string> parameters)
        {
            return new TaskDialog { Source = source, Id = id, Parameters = parameters };
        }

        public int Show() { return Result; }
        public int Show(IntPtr owner) { return Result; }
    }
}
