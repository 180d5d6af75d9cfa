// Stand-in for the CAD host's internal API (Autodesk.AutoCAD.Internal and .Reactors, .Windows,
// .Diagnostics) as far as the ribbon of 002_AutodeskAutoCAD calls it: window-procedure and GDI calls
// (which do nothing here), ShowMotion, CUI and application event managers, the ribbon's menu-group data
// and the theme colour. Written from those callers; plain objects that keep what is set on them and
// raise their events when told to. Not the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    // The host's wrappers of window and GDI calls. RibbonPaletteSet names it in a using alias; the calls
    // themselves go to the assembly's own Win32 helper, so no member is needed here.
    public static partial class Win32
    {
    }

    public delegate void ColorThemeChangedEventHandler(object sender, EventArgs e);

    // The colour theme of the host's palettes.
    public partial class ActiveThemeColor
    {
        static readonly ActiveThemeColor mInstance = new ActiveThemeColor();

        public static ActiveThemeColor Instance() { return mInstance; }

        public static Autodesk.AutoCAD.Windows.ColorThemeEnum CurrentTheme { get; set; } = Autodesk.AutoCAD.Windows.ColorThemeEnum.Light;
        public static System.Drawing.Color PaletteBackground { get; set; } = System.Drawing.SystemColors.Control;

        public event ColorThemeChangedEventHandler ColorThemeChanged;

        public void RaiseColorThemeChanged() { ColorThemeChanged?.Invoke(this, EventArgs.Empty); }
    }

    public static partial class NavigationUtils
    {
        public static bool NavActive { get; set; }
        public static bool IsNavActive() { return NavActive; }
    }

    // The ShowMotion player. The sequences and shots are view table records of the drawing.
    public interface ISMManager
    {
        void Update();
        void Close();
        void ResetParam();
        void PlayStatusChanged();
    }

    public static partial class SmManagerUtilities
    {
        public static ISMManager Interface { get; private set; }
        public static void SetSmManagerInterface(ISMManager manager) { Interface = manager; }
    }

    public static partial class SMManager
    {
        // The callers spell the single-shot mode two ways; both are one value.
        public enum PlayMode { QuickView, Sequence, Single, Shot = Single }
        public enum PlayAction { Stop, Play, Pause }

        public static List<ObjectId> SequenceIds { get; } = new List<ObjectId>();
        public static Dictionary<string, List<ObjectId>> ShotIds { get; } = new Dictionary<string, List<ObjectId>>();
        public static string PlayingName { get; set; }
        public static string PlayingCategory { get; set; }
        public static PlayMode CurrentPlayMode { get; set; }
        public static PlayAction CurrentPlayAction { get; set; }
        public static bool Loop { get; private set; }
        public static bool UIShown { get; private set; }

        public static Array GetSequenceIds() { return SequenceIds.ToArray(); }

        public static Array GetShotIds(string category)
        {
            List<ObjectId> ids;
            return category != null && ShotIds.TryGetValue(category, out ids) ? ids.ToArray() : new ObjectId[0];
        }

        public static bool GetPlayStatus(ref string name, ref string category, ref PlayMode mode, ref PlayAction action, ref bool pauseAllPlay)
        {
            name = PlayingName;
            category = PlayingCategory;
            mode = CurrentPlayMode;
            action = CurrentPlayAction;
            return PlayingName != null;
        }

        public static bool IsShotPlaying() { return PlayingName != null && CurrentPlayAction == PlayAction.Play; }

        public static void PauseOrResumePlayBack(bool pause) { CurrentPlayAction = pause ? PlayAction.Pause : PlayAction.Play; }

        public static void EndPlay()
        {
            PlayingName = null;
            PlayingCategory = null;
            CurrentPlayAction = PlayAction.Stop;
        }

        public static void LoopStatusChanged(bool loop) { Loop = loop; }
        public static void UIToBeShown() { UIShown = true; }
        public static void UIToBeHidden() { UIShown = false; }
        public static void UpdateCachedData() { }
        public static void CIP_LogTargetShot(string shotName) { }
    }

    public static partial class TextIPEUtils
    {
        public static string NoUnitsNumberToString(double value)
        {
            return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        public static bool StringToNoUnitsNumber(string text, ref double value)
        {
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value);
        }
    }
}

namespace Autodesk.AutoCAD.Internal.Reactors
{
    using Autodesk.AutoCAD.Customization;

    public partial class WorkspaceEventArgs : EventArgs
    {
        public WorkspaceEventArgs(string name, Workspace workspace, CustomizationSection customizationSection)
        {
            Name = name;
            Workspace = workspace;
            CustomizationSection = customizationSection;
        }
        public string Name { get; }
        public Workspace Workspace { get; }
        public CustomizationSection CustomizationSection { get; }
    }

    public partial class CuiLoadEventArgs : EventArgs
    {
        public CuiLoadEventArgs(string currentWorkspaceName) { CurrentWorkspaceName = currentWorkspaceName; }
        public string CurrentWorkspaceName { get; }
    }

    public delegate void WorkspaceRestoreEventHandler(object sender, WorkspaceEventArgs e);
    public delegate void WorkspaceRibbonSaveEventHandler(object sender, WorkspaceEventArgs e);
    public delegate void LoadRibbonEventHandler(object sender, CuiLoadEventArgs e);

    // The host's CUI events: workspace switched or saved, ribbon (re)loaded.
    public partial class CuiEventManager
    {
        static readonly CuiEventManager mInstance = new CuiEventManager();

        public static CuiEventManager Instance() { return mInstance; }

        public event WorkspaceRestoreEventHandler WorkspaceRestore;
        public event WorkspaceRibbonSaveEventHandler WorkspaceRibbonSave;
        public event LoadRibbonEventHandler LoadRibbon;

        public void RaiseWorkspaceRestore(WorkspaceEventArgs e) { WorkspaceRestore?.Invoke(this, e); }
        public void RaiseWorkspaceRibbonSave(WorkspaceEventArgs e) { WorkspaceRibbonSave?.Invoke(this, e); }
        public void RaiseLoadRibbon(CuiLoadEventArgs e) { LoadRibbon?.Invoke(this, e); }

        // The loaded customization section of a menu group, pinned while the caller uses it.
        public Dictionary<string, CustomizationSection> Sections { get; } = new Dictionary<string, CustomizationSection>(StringComparer.OrdinalIgnoreCase);

        public GCHandle GetCustomizationSectionHandle(string menuGroupName)
        {
            CustomizationSection cs;
            return menuGroupName != null && Sections.TryGetValue(menuGroupName, out cs) ? GCHandle.Alloc(cs) : default(GCHandle);
        }

        public void FreeCustomizationSectionHandle(GCHandle handle)
        {
            if (handle.IsAllocated)
                handle.Free();
        }
    }

    public delegate void ApplicationMainWindowMovedEventHandler(object sender, EventArgs e);

    public partial class ApplicationEventManager
    {
        static readonly ApplicationEventManager mInstance = new ApplicationEventManager();

        public static ApplicationEventManager Instance() { return mInstance; }

        public event ApplicationMainWindowMovedEventHandler ApplicationMainWindowMoved;

        public void RaiseApplicationMainWindowMoved() { ApplicationMainWindowMoved?.Invoke(this, EventArgs.Empty); }
    }

    // Reports changes of one dictionary of a database and of the objects in it.
    public partial class DictionaryEventManager : IDisposable
    {
        public DictionaryEventManager(ObjectId dictionaryId, bool recursive)
        {
            DictionaryId = dictionaryId;
            Recursive = recursive;
        }

        public ObjectId DictionaryId { get; }
        public bool Recursive { get; }
        public bool Enabled { get; set; }

        public event EventHandler DictionaryModified;
        public event EventHandler ObjectModified;

        public void RaiseDictionaryModified() { if (Enabled) DictionaryModified?.Invoke(this, EventArgs.Empty); }
        public void RaiseObjectModified() { if (Enabled) ObjectModified?.Invoke(this, EventArgs.Empty); }

        public void Dispose() { Enabled = false; }
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    public enum MenuGroupTypeEnum { Enterprise, Temporary, Workspace, RibbonRoot }

    // A loaded menu group (CUIx file) as the ribbon sees it.
    public partial class MenuGroupData
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public MenuGroupTypeEnum MenuGroupType { get; set; }
        public List<MenuGroupData> PartialMenus { get; } = new List<MenuGroupData>();
    }

    // The host's ribbon data: loaded menu groups, profile storage, hosted native controls.
    public static partial class RibbonData
    {
        public static List<MenuGroupData> MenuGroups { get; } = new List<MenuGroupData>();
        public static Collection<Uri> ToolTipContentSources { get; } = new Collection<Uri>();
        public static string ProfileStorageFilename { get; set; }

        // Stored XML per (section, key).
        static readonly Dictionary<string, string> mXml = new Dictionary<string, string>();

        public static List<MenuGroupData> GetMenuGroups() { return new List<MenuGroupData>(MenuGroups); }
        public static Collection<Uri> GetDefaultToolTipContentSources() { return ToolTipContentSources; }
        public static string GetProfileStorageFilename() { return ProfileStorageFilename; }

        public static string LoadXml(string section, string key)
        {
            string xml;
            return mXml.TryGetValue(section + "|" + key, out xml) ? xml : null;
        }

        public static void SaveXml(string xml, string key)
        {
            mXml["WSRibbonRoot|" + key] = xml;
        }

        // No native control can be made here.
        public static IntPtr CreateHwndControl(string controlName, string module, IntPtr parent) { return IntPtr.Zero; }
        public static IntPtr CreateInvalidHwndControl(IntPtr parent) { return IntPtr.Zero; }
        public static System.Windows.Size GetWindowSize(IntPtr hWnd) { return new System.Windows.Size(0, 0); }
    }
}

namespace Autodesk.AutoCAD.Internal.Windows.InfoCenter
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Internal.PropertyInspector
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Diagnostics
{
    public static partial class PERF_PROVIDER_AUTOCAD
    {
        public static bool EventWriteStartRibbonTabSwitchEvent(string tabName) { return true; }
        public static bool EventWriteEndRibbonTabSwitchEvent(string tabName) { return true; }
    }
}
