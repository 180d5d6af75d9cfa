// Stand-in for the CAD host's API as 002_AutodeskAutoCAD's Internal/Windows and Windows folders use it:
// recent documents, the quick access toolbar's CUI and profile data, the menu macros of a menu group, the
// layout context menu, the palette-set dock site, the command throat and the online settings sync. Written
// from those callers; objects keep what is set on them and record what is asked of them. Not the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Internal.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    // A drawing of the host's recent-files list. It stays readable after Dispose (the application menu
    // reads remote entries on a background thread after disposing them). The preview is kept untyped, so
    // that the class loads where WPF does not.
    public partial class RecentDocument : IDisposable
    {
        object mPreview;

        public string Path { get; set; }
        public System.Windows.Media.Imaging.BitmapSource Preview
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)mPreview; }
            set { mPreview = value; }
        }
        public DateTime LastOpenedTime { get; set; }
        public bool IsPinned { get; set; }
        public string Version { get; set; }
        public string CurrentlyOpenBy { get; set; }
        public string LastSavedBy { get; set; }
        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.PreferencesFiles
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.ApplicationServices.PreferencesDrafting
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        internal static readonly List<Autodesk.AutoCAD.ApplicationServices.RecentDocument> RecentDocumentList =
            new List<Autodesk.AutoCAD.ApplicationServices.RecentDocument>();

        public static IEnumerable<Autodesk.AutoCAD.ApplicationServices.RecentDocument> RecentDocuments
        {
            get { return RecentDocumentList; }
        }
    }
}

namespace Autodesk.AutoCAD.Customization
{
    public enum QuickAccessToolbarOrientation { Horizontal, Vertical }

    // A quick access toolbar of a menu group: its items in order.
    public partial class QuickAccessToolbar : CustomizationElement
    {
        public QuickAccessToolbar(MenuGroup parent) { Parent = parent; }

        public string Name { get; set; }
        public RibbonItemElementCollection RibbonItems { get; } = new RibbonItemElementCollection();
    }

    // The quick access toolbar a workspace shows, by menu group and toolbar id.
    public partial class WorkspaceQuickAccessToolbar : CustomizationElement
    {
        public WorkspaceQuickAccessToolbar(Workspace parent, string menuGroup)
        {
            Parent = parent;
            MenuGroup = menuGroup;
        }

        public string MenuGroup { get; set; }
        public string ToolbarId { get; set; }
        public QuickAccessToolbarOrientation Orientation { get; set; }
    }

    public partial class Workspace
    {
        public WorkspaceQuickAccessToolbar WorkspaceQuickAccessToolbar { get; set; }
    }

    public partial class MenuGroup
    {
        public enum ItemsCollection { QuickAccessToolbars }

        readonly HashSet<ItemsCollection> mModified = new HashSet<ItemsCollection>();

        public Collection<QuickAccessToolbar> QuickAccessToolbars { get; } = new Collection<QuickAccessToolbar>();

        public void SetModifiedItems(ItemsCollection items) { mModified.Add(items); }

        public bool IsModified(ItemsCollection items) { return mModified.Contains(items); }
    }
}

namespace Autodesk.AutoCAD.Internal.Customization
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    // A menu macro of a loaded menu group as the ribbon and the search see it. The images are kept
    // untyped, so that the class loads where WPF does not.
    public partial class RibbonMenuMacro
    {
        object mSmallImage;
        object mLargeImage;

        public string Name { get; set; }
        public string Command { get; set; }
        public string CLICommand { get; set; }
        public string UserTag { get; set; }
        public string ElementID { get; set; }
        public CommandToolTipData ToolTipData { get; set; }
        public System.Windows.Media.ImageSource SmallImage
        {
            get { return (System.Windows.Media.ImageSource)mSmallImage; }
            set { mSmallImage = value; }
        }

        public System.Windows.Media.ImageSource LargeImage
        {
            get { return (System.Windows.Media.ImageSource)mLargeImage; }
            set { mLargeImage = value; }
        }
    }

    public partial class MenuGroupData
    {
        public Dictionary<string, RibbonMenuMacro> Macros { get; } = new Dictionary<string, RibbonMenuMacro>();

        public Dictionary<string, RibbonMenuMacro> GetMenuMacro() { return Macros; }

        public RibbonMenuMacro GetMenuMacro(string elementId)
        {
            RibbonMenuMacro macro;
            return elementId != null && Macros.TryGetValue(elementId, out macro) ? macro : null;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    // Data the host keeps per profile: XML text by section and key.
    public static partial class ProfileManager
    {
        static readonly Dictionary<string, string> mData = new Dictionary<string, string>();
        internal static int HideableDialogSettingsLoads;
        internal static int HideableDialogSettingsSaves;

        public static string LoadData(string section, string key, bool currentProfile)
        {
            string xml;
            return mData.TryGetValue(section + "|" + key, out xml) ? xml : null;
        }

        public static void SaveData(string xml, string section, string key, bool currentProfile)
        {
            mData[section + "|" + key] = xml;
        }

        public static void LoadHideableDialogSettingsDictionary() { HideableDialogSettingsLoads++; }

        public static void SaveHideableDialogSettingsDictionary() { HideableDialogSettingsSaves++; }
    }

    // Which quick access toolbar a workspace shows and where.
    public partial class QuickAccessToolbarData
    {
        public string Id { get; set; }
        public Autodesk.AutoCAD.Customization.QuickAccessToolbarOrientation Orientation { get; set; }
    }

    public static partial class QuickAccessToolbarUtil
    {
        public static QuickAccessToolbarData ReadQuickAccessToolbarItems(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            XmlSerializer serializer = new XmlSerializer(typeof(QuickAccessToolbarData));
            using (StringReader reader = new StringReader(xml))
            {
                return (QuickAccessToolbarData)serializer.Deserialize(reader);
            }
        }

        public static string WriteQuickAccessToolbarItems(QuickAccessToolbarData data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(QuickAccessToolbarData));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, data);
                return writer.ToString();
            }
        }
    }

    // The host's context menu of a layout thumbnail. Invoke keeps what it was shown for; the choice the
    // user makes is given to the handler (Choose).
    public partial class LayoutContextMenu
    {
        public enum Command
        {
            Rename,
            RefreshPreview,
            UpdateAll = RefreshPreview,
            ReturnFocusToMainWindow,
            Exit = ReturnFocusToMainWindow
        }

        public delegate bool CommandHandler(Command cmd);

        readonly CommandHandler mHandler;

        public LayoutContextMenu(CommandHandler handler) { mHandler = handler; }

        public Autodesk.AutoCAD.ApplicationServices.Document Document { get; private set; }
        public int Index { get; private set; }
        public IntPtr Owner { get; private set; }

        public void Invoke(Autodesk.AutoCAD.ApplicationServices.Document document, int index, IntPtr owner)
        {
            Document = document;
            Index = index;
            Owner = owner;
        }

        public bool Choose(Command cmd) { return mHandler(cmd); }
    }

    public delegate void InputCharactersQueuedEventHandler(object sender, InputCharactersQueuedEventArgs e);

    public class InputCharactersQueuedEventArgs : EventArgs
    {
        public InputCharactersQueuedEventArgs(string characters) { Characters = characters; }

        public string Characters { get; }
    }

    // The host's command line input: characters typed into a document (sender).
    public static partial class CommandThroat
    {
        public static event InputCharactersQueuedEventHandler InputCharactersQueued;

        internal static void QueueInput(object document, string characters)
        {
            if (InputCharactersQueued != null)
                InputCharactersQueued(document, new InputCharactersQueuedEventArgs(characters));
        }
    }

    public enum SyncStatus { SyncError, SyncSuccess, CheckingSettings }

    public delegate void SyncStateChangedEventHandler();
    public delegate void SyncStatusChangedEventHandler(SyncStatus status);

    // A setting the last sync could not bring up to date.
    public partial class SyncSettingError
    {
        public SyncSettingError(string settingId) { SettingId = settingId; }

        public string SettingId { get; }

        public string GetSettingId() { return SettingId; }
    }

    // The host's online settings sync: what it knows of the account and the data, set by whoever plays
    // the host; what it is asked to do is recorded in Calls. Enabling or disabling sync sets the
    // ONLINESETTINGSSYNC system variable, as the host does.
    public partial class DataSyncManager
    {
        static readonly DataSyncManager mManager = new DataSyncManager();

        public static DataSyncManager GetManager() { return mManager; }

        internal bool LoggedInState;
        internal bool DataInSyncFolder;
        internal bool DataInCloud;
        internal bool DataUpdated;
        internal readonly List<SyncSettingError> Errors = new List<SyncSettingError>();
        internal readonly List<string> Calls = new List<string>();

        public bool IsBackupAvailable { get; set; }

        public bool IsLoggedIn() { return LoggedInState; }
        public bool IsCustomizationDataAvailableInSyncFolder() { return DataInSyncFolder; }
        public bool IsCustomizationDataAvailableInCloud() { return DataInCloud; }
        public bool IsCustomizationDataUpdated() { return DataUpdated; }
        public IList<SyncSettingError> GetErrors() { return Errors; }

        public void EnableSync()
        {
            Calls.Add("EnableSync");
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("ONLINESETTINGSSYNC", (short)1);
        }

        public void DisableSync()
        {
            Calls.Add("DisableSync");
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("ONLINESETTINGSSYNC", (short)0);
        }

        public void SyncSettingsFirstTime() { Calls.Add("SyncSettingsFirstTime"); }
        public void TriggerUpdate(string settingId) { Calls.Add("TriggerUpdate:" + settingId); }
        public void SyncNow() { Calls.Add("SyncNow"); }
        public void ViewOnlineAccount() { Calls.Add("ViewOnlineAccount"); }
        public void LoadCustomSettings() { Calls.Add("LoadCustomSettings"); }
        public void RestorePreviousSettings() { Calls.Add("RestorePreviousSettings"); }
        public void DeleteBackupSettings() { Calls.Add("DeleteBackupSettings"); }

        public event SyncStateChangedEventHandler LoggedIn;
        public event SyncStateChangedEventHandler LoggedOut;
        public event SyncStateChangedEventHandler DownloadBegin;
        public event SyncStateChangedEventHandler SettingsReady;
        public event SyncStateChangedEventHandler SettingsLoaded;
        public event SyncStateChangedEventHandler UploadBegin;
        public event SyncStateChangedEventHandler UploadEnd;
        public event SyncStateChangedEventHandler ErrorsOccured;
        public event SyncStatusChangedEventHandler SyncStatusUpdated;

        // Raises one of the state events by its name, as the host's sync does.
        internal void Raise(string name)
        {
            SyncStateChangedEventHandler handler = null;
            switch (name)
            {
                case "LoggedIn": handler = LoggedIn; break;
                case "LoggedOut": handler = LoggedOut; break;
                case "DownloadBegin": handler = DownloadBegin; break;
                case "SettingsReady": handler = SettingsReady; break;
                case "SettingsLoaded": handler = SettingsLoaded; break;
                case "UploadBegin": handler = UploadBegin; break;
                case "UploadEnd": handler = UploadEnd; break;
                case "ErrorsOccured": handler = ErrorsOccured; break;
            }
            if (handler != null)
                handler();
        }

        internal void RaiseSyncStatus(SyncStatus status)
        {
            if (SyncStatusUpdated != null)
                SyncStatusUpdated(status);
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    // The host's dock site of the palette-set docking area: where a palette set of a given size could
    // dock near a point (set by whoever plays the host), and which palette sets were docked.
    public partial class PaletteSetDockSite
    {
        public bool IsInitialized { get; private set; }
        public System.Windows.Size PreferredSize { get; private set; }
        public int DockEnabled { get; private set; }
        public System.Windows.Rect? DockRect { get; set; }
        public List<PaletteSet> Docked { get; } = new List<PaletteSet>();

        public void Initialize(PaletteSet paletteSet, System.Windows.Size preferredSize, int dockEnabled)
        {
            IsInitialized = true;
            PreferredSize = preferredSize;
            DockEnabled = dockEnabled;
        }

        public System.Windows.Rect? CanDock(System.Windows.Point point) { return DockRect; }

        public bool Dock(PaletteSet paletteSet)
        {
            if (DockRect == null)
                return false;
            Docked.Add(paletteSet);
            return true;
        }

        public void Uninitialize() { IsInitialized = false; }
    }
}
