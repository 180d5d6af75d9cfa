// Stand-in for the UI library AdWindows, namespace Autodesk.Internal.Windows (and the empty namespaces
// Autodesk.Internal, Autodesk.Internal.Windows.Core(.Theming) that files import): ribbon host enums and
// events, themes, tooltip, search results, floating frame and hideable dialog settings, only with the
// members that the files of 002_AutodeskAutoCAD use, written from those callers. Objects keep the values
// set on them. Compiled only (WPF); not the library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.Internal
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Internal.Windows.Core
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Internal.Windows.Core.Theming
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Internal.Windows
{
    // The callers spell some names two ways; both spellings are declared with one value.
    public enum RibbonItemHost
    {
        Ribbon = 0,
        RibbonPalette = Ribbon,
        RibbonPaletteSetItem = Ribbon,
        kRibbonPanel = Ribbon,
        QuickAccessToolBar = 1,
        QuickAccessToolBarItem = QuickAccessToolBar,
        ApplicationMenu = 2,
        ApplicationMenuItem = ApplicationMenu,
        NavigationBar = 3,
        MenuBrowseEx = 4,
        DefaultToNewDocument = 5,
        UserInterface = 6,
    }

    public enum RibbonAutoHideMode
    {
        None = 0,
        Never = None,
        Tabs = 1,
        Panels = 2,
        Always = 3,
        Docking = 4,
        Undocking = 5,
    }

    [Flags]
    public enum RibbonLockModes
    {
        None = 0,
        LockNone = None,
        LockDocked = 1,
        LockFloating = 2,
        LockPlacement = 4,
        LockedInPlace = LockPlacement,
        DockingInhibited = 8,
    }

    public enum RibbonDock
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Floating,
        Docked,
        LeftFloatingMenu,
        RightFloatingMenu,
    }

    [Flags]
    public enum RibbonDragDropOptions { None = 0, AllowAll = 0xFF }

    public enum RibbonContextMenuTarget { None, RibbonTab, RibbonPanel, RibbonItem }

    public partial class RibbonContextMenuEventArgs : EventArgs
    {
        public ContextMenu ContextMenu { get; set; }
        public RibbonContextMenuTarget Target { get; set; }
        public Autodesk.Windows.RibbonTab Tab { get; set; }
    }

    public partial class HostEventArgs : RoutedEventArgs
    {
        public HostEventArgs() { }
        public HostEventArgs(bool stopIfHandled) { StopIfHandled = stopIfHandled; }
        public bool StopIfHandled { get; }
        public object OriginalSender { get; set; }
    }

    public partial class RibbonHostWindowSizeEventArgs : EventArgs
    {
        public RibbonHostWindowSizeEventArgs(Size size) { Size = size; }
        public Size Size { get; }
    }

    public interface IRibbonControlHostWindow
    {
        RibbonDock DockState { get; }
        event EventHandler DockStateChanged;
        event EventHandler Moved;
        event EventHandler Destroy;
        event EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;
        void OnHostEvent(object sender, HostEventArgs e);
    }

    public partial class TabTheme
    {
        public string Name { get; set; }
    }

    public static partial class TabThemes
    {
        public static TabTheme Blue { get; } = new TabTheme { Name = "Blue" };
        public static TabTheme Cyan { get; } = new TabTheme { Name = "Cyan" };
        public static TabTheme Green { get; } = new TabTheme { Name = "Green" };
        public static TabTheme Purple { get; } = new TabTheme { Name = "Purple" };
        public static TabTheme Yellow { get; } = new TabTheme { Name = "Yellow" };
        public static Dictionary<string, TabTheme> CustomThemes { get; } = new Dictionary<string, TabTheme>();
    }

    public partial class Theme
    {
        public string Name { get; set; }
    }

    public static partial class Themes
    {
        public static Theme Dark { get; } = new Theme { Name = "Dark" };
        public static Theme Light { get; } = new Theme { Name = "Light" };
    }

    public partial class ToolTip : System.Windows.Controls.ToolTip
    {
        public bool IsHelpEnabled { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        public void Show() { IsOpen = true; }
        public void Show(double x, double y) { HorizontalOffset = x; VerticalOffset = y; IsOpen = true; }
        public void Close(bool immediately) { IsOpen = false; }
    }

    public partial class ImageAligner : Decorator
    {
    }

    public interface ISearchResults
    {
        void Add(SearchResult result);
        bool IsSearchCanceled { get; }
    }

    public interface ISearchable
    {
        void Search(string text, ISearchResults results);
    }

    public partial class SearchResult
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string Path { get; set; }
        public string GroupName { get; set; }
        private object mImage;
        public ImageSource Image { get { return (ImageSource)mImage; } set { mImage = value; } }
        private object mLargeImage;
        public ImageSource LargeImage { get { return (ImageSource)mLargeImage; } set { mLargeImage = value; } }
        public object Tag { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public object CommandParameter { get; set; }
        public object ToolTip { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        // Takes the text, images, tooltip and help of a ribbon item.
        public virtual void CopyFrom(Autodesk.Windows.RibbonItem item)
        {
            Name = item.Name; Text = item.Text; mImage = item.mImage; mLargeImage = item.mLargeImage;
            IsVisible = item.IsVisible; IsEnabled = item.IsEnabled; ToolTip = item.ToolTip;
            HelpSource = item.HelpSource; HelpTopic = item.HelpTopic;
        }
    }

    public partial class FloatingFrame : Window
    {
        public Autodesk.Windows.RibbonCommandItemCollection FrameButtons { get; } = new Autodesk.Windows.RibbonCommandItemCollection();
        protected virtual void OnFrameButtonCommand(object parameter) { }
        protected virtual void Expand() { }
        protected virtual void Contract() { }
    }

    public partial class HideableDialogSettings
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string Application { get; set; }
        public object Preview { get; set; }
    }

    public partial class HideableDialogSettingsDictionary
    {
        private readonly Dictionary<string, HideableDialogSettings> mSettings = new Dictionary<string, HideableDialogSettings>();
        private readonly Dictionary<string, int> mResults = new Dictionary<string, int>();

        public bool ContainsKey(string id) { return mSettings.ContainsKey(id); }
        public void Add(HideableDialogSettings settings) { mSettings[settings.Id] = settings; }
        public bool Remove(string id) { mResults.Remove(id); return mSettings.Remove(id); }
        public void SetResult(string id, int result) { mResults[id] = result; }
        public int GetResult(string id) { int result; return mResults.TryGetValue(id, out result) ? result : 0; }
        public IEnumerable<HideableDialogSettings> Values { get { return mSettings.Values; } }
    }

    public partial class HideableDialogSettingsControl : Control
    {
        public string DefaultApplication { get; set; }
        public void Save() { }
    }
}
