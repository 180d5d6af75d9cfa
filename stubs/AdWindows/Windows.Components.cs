// Stand-in for the UI library AdWindows, namespace Autodesk.Windows: ComponentManager, the application
// menu, the quick access toolbar, task dialogs and tooltips settings, only with the members that the files
// of 002_AutodeskAutoCAD use, written from those callers. Objects keep the values set on them.
// Compiled only (WPF); not the library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public interface IComponentHostService
    {
        void InvokeHelp(object sender);
    }

    public static partial class ComponentManager
    {
        public static ICommand CommandHandler { get; set; }
        public static IComponentHostService HostService { get; set; }
        public static IntPtr ApplicationWindow { get; set; }
        private static object mRibbon;
        public static RibbonControl Ribbon { get { return (RibbonControl)mRibbon; } set { mRibbon = value; } }
        // The library's own application menu, quick access toolbar and help button.
        public static ApplicationMenu ApplicationMenu { get; set; } = new ApplicationMenu();
        public static QuickAccessToolBarSource QuickAccessToolBar { get; set; } = new QuickAccessToolBarSource();
        public static QuickAccessToolBarLocation QuickAccessToolBarLocation { get; set; }
        public static RibbonSplitButton HelpButton { get; set; } = new RibbonSplitButton();
        public static ToolTipSettings ToolTipSettings { get; } = new ToolTipSettings();
        public static bool UseOriginalImageSize { get; set; }
        public static bool IsHorizontalTitleInVerticalOrientation { get; set; }
        public static bool AreKeyTipsVisible { get; set; }
        public static Autodesk.Internal.Windows.Theme CurrentTheme { get; set; }
        public static Autodesk.Internal.InfoCenter.InfoToolbar InfoCenterToolBar { get; set; }
        public static object InfoCenterToolBarHost { get; set; }
        public static Autodesk.Internal.InfoCenter.PaletteMgr InfoCenterPaletteManager { get; set; }
        /// <summary>
        /// Nothing in this ComponentManager raises ItemExecuted, ItemInitialized, ToolTipOpened or
        /// PreviewExecute, so handlers attached to them are not called. AdWindows raises
        /// ItemExecuted when a ribbon item is executed.
        /// </summary>
        public static event EventHandler<RibbonItemExecutedEventArgs> ItemExecuted;
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
        public static event EventHandler ToolTipOpened;
        public static event EventHandler PreviewExecute;

        public static bool ProcessHelp() { return false; }

        // Creates the InfoCenter toolbar in the given frame window, talking to the product through
        // the connector.
        public static void CreateInfoCenter(IntPtr frameWindow, Autodesk.Internal.InfoCenter.ICommunicationCenterConnector connector)
        {
            // This stub does not use the frame window or the connector. It only stores a new,
            // empty InfoToolbar and PaletteMgr, so nothing is shown in the window.
            InfoCenterToolBar = new Autodesk.Internal.InfoCenter.InfoToolbar();
            InfoCenterPaletteManager = new Autodesk.Internal.InfoCenter.PaletteMgr();
        }

        public static void CreateExchangeInfoCenter(IntPtr frameWindow, Autodesk.Internal.InfoCenter.ICommunicationCenterConnector connector)
        {
            CreateInfoCenter(frameWindow, connector);
        }
    }

    public partial class ToolTipSettings
    {
        public bool IsEnabled { get; set; } = true;
        public bool ShowShortcut { get; set; }
        public bool IsProgressiveDisplayEnabled { get; set; }
        public int ProgressiveDisplayDelay { get; set; }
        public int InitialShowDelay { get; set; }
        public bool IsVideoToolClipAutoPlayEnabled { get; set; }
        public Collection<Uri> ContentSources { get; } = new Collection<Uri>();
    }

    public partial class RibbonItemEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
    }

    public partial class RibbonItemToolTipEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
    }

    public partial class RibbonItemExecutedEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
        public Autodesk.Internal.Windows.RibbonItemHost ItemHost { get; set; }
        public RibbonTab Tab { get; set; }
        public RibbonPanel Panel { get; set; }
    }

    public partial class UriKey
    {
        public UriKey(Uri uri, string key) { Uri = uri; Key = key; }
        public Uri Uri { get; }
        public string Key { get; }
    }

    public partial class ContentSource
    {
        public Uri UriSource { get; set; }
        public string SourceKey { get; set; }
        public object Content { get; set; }
        public virtual object LoadContent() { return Content; }
    }

    public enum DocumentView { Icon, SmallImage, LargeImage }
    public enum DocumentGroupBy { OrderedList, AccessDate, Size, Type }
    public enum DocumentListType { RecentDocuments, OpenDocuments }
    public enum QuickAccessToolBarLocation { Top, Bottom }
    [Flags]
    public enum QuickAccessStandardCommands { None = 0 }

    public partial class MenuContent
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonItemCollection OpenDocuments { get; } = new RibbonItemCollection();
        public RibbonItemCollection RecentDocuments { get; } = new RibbonItemCollection();
    }

    // A document listed in the application menu.
    public partial class DocumentItem : RibbonItem
    {
        public string FullName { get; set; }
        private object mPreviewImage;
        public ImageSource PreviewImage { get { return (ImageSource)mPreviewImage; } set { mPreviewImage = value; } }
        public DateTime LastAccessTime { get; set; }
        public DateTime LastWriteTime { get; set; }
        public ulong FileSize { get; set; }
        public bool IsPinned { get; set; }
        public string Version { get; set; }
        public string CurrentlyOpenBy { get; set; }
        public string LastSavedBy { get; set; }
    }

    public partial class ApplicationMenu
    {
        public MenuContent MenuContent { get; set; } = new MenuContent();
        public bool IsSearchEnabled { get; set; }
        public bool IsOpen { get; set; }
        public ICommand CommandHandler { get; set; }
        public ApplicationMenuItem ExitButton { get; set; } = new ApplicationMenuItem();
        public ApplicationMenuItem OptionsButton { get; set; } = new ApplicationMenuItem();
        public Collection<Autodesk.Internal.Windows.ISearchable> SearchableContents { get; } = new Collection<Autodesk.Internal.Windows.ISearchable>();
        private object mSearchResultItemTemplate;
        public DataTemplate SearchResultItemTemplate { get { return (DataTemplate)mSearchResultItemTemplate; } set { mSearchResultItemTemplate = value; } }
        public DocumentView DocumentView { get; set; }
        public DocumentGroupBy DocumentGroupBy { get; set; }
        public DocumentListType DocumentListType { get; set; }
        public event EventHandler<EventArgs> Opening;
        public event EventHandler<EventArgs> Closing;
        public event EventHandler<EventArgs> SubMenuOpening;
    }

    public partial class QuickAccessToolBarSource
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool HasCustomizeCommand { get; set; }
        public RibbonCommandItem CustomizeCommand { get; set; }
        public bool IsShowMenuBarCommandVisible { get; set; }
        public bool IsMenuBarVisible { get; set; }
        public QuickAccessStandardCommands DefaultCommands { get; set; }
        public RibbonItemCollection CustomizeVisibilityItems { get; } = new RibbonItemCollection();
        public bool IsBelowRibbonCommandVisible { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public void AddStandardItem(RibbonItem item) { Items.Add(item); }
    }
}
