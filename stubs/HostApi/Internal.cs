// Stand-in for the CAD host's internal helpers (Autodesk.AutoCAD.Internal) that the Layer Properties
// Manager calls: layer utilities and settings, the read-only LAYERMANAGERSTATE, task-dialog ids, usage
// logging. Plain: settings keep what is set on them, requests are recorded.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class LayerUtilities
    {
        // What the host was asked to do, in order (layer regens and the layer-state dialogs).
        public static readonly List<string> Requests = new List<string>();

        public static int RegenPending { get; set; }
        public static bool UseCurrentLayerFilter { get; set; }
        public static bool InvertLayerFilter { get; set; }
        public static bool ApplyLayerFilterToToolbar { get; set; }
        public static bool IsMultiDocumentActivationEnabled { get; set; }
        public static bool NotDefaultCommand { get; private set; }
        public static Autodesk.AutoCAD.Colors.Color VpOverrideBackgroundColor { get; set; } = Autodesk.AutoCAD.Colors.Color.FromRgb(106, 182, 226);

        public static void SetNotDefaultCommand(bool value) { NotDefaultCommand = value; }

        public static void RegenLayers(ObjectId[] layerIds, int regenPending, int flags)
        {
            Requests.Add("RegenLayers " + layerIds.Length);
        }

        public static void ShowLayerStateSaveDialog() { Requests.Add("ShowLayerStateSaveDialog"); }

        public static void ShowLayerStateManagerDialog() { Requests.Add("ShowLayerStateManagerDialog"); }

        public static void SetLayerUsed(LayerTableRecord layer) { layer.IsUsed = true; }

        public static void SetAllLayersUsed(LayerTable layerTable)
        {
            foreach (ObjectId id in layerTable)
                ((LayerTableRecord)id.GetObject(OpenMode.ForRead)).IsUsed = true;
        }

        // A lineweight as a line width in pixels, at one pixel for each quarter of a millimetre.
        public static int LineWeightToPixel(LineWeight lineWeight) => lineWeight <= LineWeight.LineWeight025 ? 1 : (int)lineWeight / 25;
    }

    public static partial class SetReadOnlySysvar
    {
        public static void SetLayerManagerState(int state) { Application.SetSystemVariable("LAYERMANAGERSTATE", state); }
    }

    public partial class Utils
    {
        static readonly HashSet<uint> flags_ = new HashSet<uint>();

        public Utils() { }

        public static bool IsFlagOn(uint flag, bool defaultValue) => flags_.Contains(flag);

        public static void SetFlag(uint flag, bool on)
        {
            if (on)
                flags_.Add(flag);
            else
                flags_.Remove(flag);
        }
    }

    public partial class CipUtils
    {
        static readonly CipUtils instance_ = new CipUtils();

        public readonly List<string> Logged = new List<string>();

        public static CipUtils Instance() => instance_;

        public void LogModelessLayerItem(string item, bool inRibbon) { Logged.Add(item); }
    }

    // The ids of the host's task dialogs, found in its task-dialog source.
    public static partial class AcadTaskDialogs
    {
        public static string Source() => "AcadTaskDialogs";

        public const string LayerManagerShowMessageClose = "LayerManager.ShowMessageClose";
        public const string LayerManagerSingleLayerNotDeleted = "LayerManager.SingleLayerNotDeleted";
        public const string LayerManagerMutipleLayerNotDeleted = "LayerManager.MutipleLayerNotDeleted";
        public const string LayerManagerExcessLayerFilters = "LayerManager.ExcessLayerFilters";
        public const string LayerManagerCannotMakeCurrent = "LayerManager.CannotMakeCurrent";
        public const string LayerManagerCurrentLayerOff = "LayerManager.CurrentLayerOff";
        public const string LayerManagerLayerRename = "LayerManager.LayerRename";
        public const string LayerManagerLayerCannotFreeze = "LayerManager.LayerCannotFreeze";
        public const string LayerManagerCannotAdjustPlotSetting = "LayerManager.CannotAdjustPlotSetting";
        public const string LayerManagerNewLayerFilteredWarning = "LayerManager.NewLayerFilteredWarning";
        public const string LayerManagerUnableToModifyLayersWarning = "LayerManager.UnableToModifyLayersWarning";
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    // Named only by a using directive of the Layer Properties Manager.
    public static partial class InternalWindowsNamespace
    {
    }
}
