// Stand-in for the UI library AdWindows, namespace Autodesk.Windows: the ribbon model (items, panels, tabs)
// and the ribbon control, only with the members that the files of 002_AutodeskAutoCAD use, written from
// those callers. Objects keep the values set on them. Compiled only (WPF); not the library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }
    public enum RibbonSplitButtonListStyle { Icon, List, Descriptive }
    public enum RibbonSeparatorStyle { Line, Spacer, Invisible }
    [Flags]
    public enum RibbonResizeStyles { None = 0, NoResize = 1, HideText = 2, ChangeImageSize = 4, Collapse = 8, AutoCollapse = 16 }
    public enum GalleryDisplayMode { SingleRow, Horizontal, Vertical, Grid, Window, ComboBox, LargeIcon, StandardIcon }
    public enum RibbonRowPanelResizeStyle { Standard, StandardMediumSmall, MediumSmall, Small, MediumSmallMedium, None }
    public enum RibbonFoldPanelResizeStyle { LargeMedium, MediumSmall, LargeMediumSmall }
    public enum RibbonFoldPanelSize { Small, Medium, Large }
    public enum SynchronizationOptions { None, SynchronizeText, SynchronizeImage, SynchronizeAll }

    public partial class RibbonItem : INotifyPropertyChanged, ICloneable
    {
        public string Id { get; set; }
        public string UID { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }
        public object ToolTip { get; set; }
        public string KeyTip { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsToolTipEnabled { get; set; } = true;
        internal object mImage;
        public ImageSource Image { get { return (ImageSource)mImage; } set { mImage = value; } }
        internal object mLargeImage;
        public ImageSource LargeImage { get { return (ImageSource)mLargeImage; } set { mLargeImage = value; } }
        public double MinWidth { get; set; }
        public double Width { get; set; }
        public RibbonItemSize Size { get; set; }
        public string Cookie { get; set; }
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        /// <summary>
        /// The setters here are plain auto-properties and never call NotifyPropertyChanged.
        /// Changing Text, IsEnabled or any other property therefore raises no PropertyChanged,
        /// whereas AdWindows raises it from its RibbonItem property setters.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public RibbonItem Clone()
        {
            RibbonItem item = (RibbonItem)Activator.CreateInstance(GetType());
            item.CopyFrom(this);
            return item;
        }
        object ICloneable.Clone() { return Clone(); }

        public virtual void CopyFrom(RibbonItem other)
        {
            Id = other.Id; UID = other.UID; Text = other.Text; Name = other.Name; Description = other.Description;
            Tag = other.Tag; ToolTip = other.ToolTip; KeyTip = other.KeyTip; IsVisible = other.IsVisible;
            IsEnabled = other.IsEnabled; IsToolTipEnabled = other.IsToolTipEnabled; mImage = other.mImage;
            mLargeImage = other.mLargeImage; MinWidth = other.MinWidth; Width = other.Width; Size = other.Size;
            Cookie = other.Cookie; ShowText = other.ShowText; ShowImage = other.ShowImage;
            HelpSource = other.HelpSource; HelpTopic = other.HelpTopic;
        }

        protected virtual void OnInitialized(object sender, EventArgs e) { }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public partial class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        // Replaces the items with clones of the other collection's items.
        public void CopyFrom(RibbonItemCollection other)
        {
            Clear();
            if (other == null)
                return;
            foreach (RibbonItem item in other)
                Add(item.Clone());
        }
    }

    public partial class RibbonCommandItem : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
        internal object mCommandHandlerBinding;
        public BindingBase CommandHandlerBinding { get { return (BindingBase)mCommandHandlerBinding; } set { mCommandHandlerBinding = value; } }
        public bool IsCheckable { get; set; }
        public bool IsChecked { get; set; }
        internal object mIsCheckedBinding;
        public BindingBase IsCheckedBinding { get { return (BindingBase)mIsCheckedBinding; } set { mIsCheckedBinding = value; } }
        // The name under which IsChecked changes are told.
        public const string IsCheckedPropertyName = "IsChecked";

        public override void CopyFrom(RibbonItem other)
        {
            base.CopyFrom(other);
            RibbonCommandItem item = other as RibbonCommandItem;
            if (item == null)
                return;
            CommandHandler = item.CommandHandler; CommandParameter = item.CommandParameter;
            mCommandHandlerBinding = item.mCommandHandlerBinding; IsCheckable = item.IsCheckable;
            IsChecked = item.IsChecked; mIsCheckedBinding = item.mIsCheckedBinding;
        }
    }

    public partial class RibbonCommandItemCollection : ObservableCollection<RibbonCommandItem>
    {
    }

    public partial class RibbonButton : RibbonCommandItem
    {
        private object mOrientation;
        public Orientation Orientation { get { return mOrientation != null ? (Orientation)mOrientation : default(Orientation); } set { mOrientation = value; } }
    }

    public partial class RibbonToggleButton : RibbonButton
    {
        public bool IsThreeState { get; set; }
        public string GroupName { get; set; }
        protected virtual void OnCheckStateChanged() { }
    }

    public partial class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public object Current { get; set; }
        public RibbonSplitButtonListStyle ListStyle { get; set; }
        public Autodesk.Private.Windows.RibbonListButtonStyle ListButtonStyle { get; set; }
        public bool IsSplit { get; set; }
        public bool IsSynchronizedWithCurrentItem { get; set; }
        public bool IsGrouping { get; set; }
        public SynchronizationOptions SynchronizeOption { get; set; }

        public override void CopyFrom(RibbonItem other)
        {
            base.CopyFrom(other);
            RibbonListButton button = other as RibbonListButton;
            if (button == null)
                return;
            ListStyle = button.ListStyle; ListButtonStyle = button.ListButtonStyle; IsSplit = button.IsSplit;
            IsSynchronizedWithCurrentItem = button.IsSynchronizedWithCurrentItem; IsGrouping = button.IsGrouping;
            SynchronizeOption = button.SynchronizeOption;
            Items.CopyFrom(button.Items);
        }
        public event EventHandler<EventArgs> DropDownOpened;
        public event EventHandler<EventArgs> DropDownClosed;
    }

    public partial class RibbonSplitButton : RibbonListButton
    {
    }

    public partial class RibbonMenuButton : RibbonListButton
    {
    }

    public partial class RibbonChecklistButton : RibbonMenuButton
    {
    }

    public partial class RibbonMenuItem : RibbonCommandItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool HasItems { get { return Items.Count > 0; } }

        public override void CopyFrom(RibbonItem other)
        {
            base.CopyFrom(other);
            RibbonMenuItem item = other as RibbonMenuItem;
            if (item != null)
                Items.CopyFrom(item.Items);
        }
    }

    public partial class ApplicationMenuItem : RibbonMenuItem
    {
        public bool IsSplit { get; set; }
    }

    public partial class RibbonCombo : RibbonListButton
    {
        public RibbonItemCollection MenuItems { get; } = new RibbonItemCollection();
    }

    public partial class RibbonGallery : RibbonCombo
    {
        public GalleryDisplayMode DisplayMode { get; set; }
    }

    public partial class RibbonSpinner : RibbonCommandItem
    {
        public object Minimum { get; set; }
        public object Maximum { get; set; }
        public object Value { get; set; }
        protected virtual string ConvertToString(object value, CultureInfo culture) { return Convert.ToString(value, culture); }
        protected virtual object ConvertFromString(string value, CultureInfo culture) { return value; }
    }

    public partial class RibbonTextBox : RibbonCommandItem
    {
        public string TextValue { get; set; }
    }

    public partial class RibbonSlider : RibbonItem
    {
        public double Value { get; set; }
    }

    public partial class RibbonList : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public partial class RibbonLabel : RibbonItem
    {
    }

    public partial class RibbonSeparator : RibbonItem
    {
        public RibbonSeparatorStyle SeparatorStyle { get; set; }
    }

    public partial class RibbonRowBreak : RibbonItem
    {
    }

    public partial class RibbonPanelBreak : RibbonItem
    {
    }

    public partial class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonRowPanelResizeStyle SubPanelResizeStyle { get; set; }
        public bool IsTopJustified { get; set; }
        public int ResizePriority { get; set; }
    }

    public partial class RibbonFoldPanel : RibbonRowPanel
    {
        public new RibbonFoldPanelResizeStyle SubPanelResizeStyle { get; set; }
        public RibbonFoldPanelSize DefaultSize { get; set; }
        public RibbonFoldPanelSize MinSize { get; set; }
        public RibbonFoldPanelSize MaxSize { get; set; }
    }

    public partial class RibbonHwnd : RibbonItem
    {
        protected virtual System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent) { return new System.Runtime.InteropServices.HandleRef(); }
        protected virtual void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd) { }
        protected virtual System.Windows.Size GetWindowSize(System.Runtime.InteropServices.HandleRef hwnd) { return System.Windows.Size.Empty; }
    }

    public partial class RibbonToolTip
    {
        public string Title { get; set; }
        public string Command { get; set; }
        public object Content { get; set; }
        public string Shortcut { get; set; }
        public object CustomContent { get; set; }
        public object ExpandedContent { get; set; }
        public bool IsHelpEnabled { get; set; } = true;
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
    }

    public partial class RibbonPanelSource : INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string UID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string KeyTip { get; set; }
        public object Tag { get; set; }
        public RibbonCommandItem DialogLauncher { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public partial class RibbonPanel : INotifyPropertyChanged
    {
        public RibbonPanelSource Source { get; set; }
        public string UID { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsFloating { get; set; }
        public bool IsPinned { get; set; }
        public Point InitialFloatingLocation { get; set; }
        public int FloatingGroup { get; set; }
        public int FloatingOrder { get; set; }
        private object mFloatingOrientation;
        public Orientation FloatingOrientation { get { return mFloatingOrientation != null ? (Orientation)mFloatingOrientation : default(Orientation); } set { mFloatingOrientation = value; } }
        public RibbonResizeStyles ResizeStyle { get; set; }
        public int CollapseItemPriority { get; set; }
        public int ResizeItemWidthPriority { get; set; }
        public int HideTextPriority { get; set; }
        public int ChangeImageSizePriority { get; set; }
        public RibbonTab Tab { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public partial class RibbonPanelCollection : ObservableCollection<RibbonPanel>
    {
    }

    public partial class RibbonTab : INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string KeyTip { get; set; }
        public object Tag { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        public bool IsContextualTab { get; set; }
        public bool IsMergedContextualTab { get; set; }
        public bool IsPanelEnabled { get; set; } = true;
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
        public Autodesk.Internal.Windows.TabTheme Theme { get; set; }
        public event EventHandler Activated;
        public event EventHandler Initializing;
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public partial class RibbonTabCollection : ObservableCollection<RibbonTab>
    {
    }

    public partial class RibbonControl : Control
    {
        private RibbonAutoHideMode mAutoHideMode;

        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
        public RibbonTab ActiveTab { get; set; }
        public RibbonDock Dock { get; set; }
        public IRibbonControlHostWindow HostWindow { get; set; }
        public RibbonDragDropOptions DragDropOption { get; set; }
        public RibbonLockModes LockMode { get; set; }
        public Orientation RibbonOrientation { get; set; }
        public double PanelBarMinHeight { get; set; }
        public bool IsAutoHideEnabledInVerticalOrientation { get; set; }
        public bool IsBackgroundTabRenderingEnabled { get; set; }
        public bool IsBackgroundTabRenderingStarted { get; private set; }
        public bool ShowPanelTitleInHorizontalRibbon { get; set; } = true;
        public bool ShowPanelTitleInVerticalRibbon { get; set; } = true;

        public event EventHandler AutoHideModeChanged;
        public event EventHandler<RibbonContextMenuEventArgs> ContextMenuOpened;
        public event EventHandler<RibbonContextMenuEventArgs> ContextMenuClosed;

        public RibbonAutoHideMode AutoHideMode
        {
            get { return mAutoHideMode; }
            set
            {
                if (mAutoHideMode == value)
                    return;
                mAutoHideMode = value;
                AutoHideModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // The auto-hide mode in effect: the set one, except for a floating ribbon.
        public RibbonAutoHideMode CurrentAutoHideMode
        {
            get { return Dock == RibbonDock.Floating ? RibbonAutoHideMode.None : mAutoHideMode; }
        }

        public RibbonTab FindTab(string id)
        {
            foreach (RibbonTab tab in Tabs)
                if (tab.Id == id)
                    return tab;
            return null;
        }

        // The panel (and its tab) whose items hold the item, searched through rows and lists.
        public RibbonPanel FindParent(RibbonItem item, bool searchSubItems, out RibbonTab tab)
        {
            foreach (RibbonTab t in Tabs)
            {
                foreach (RibbonPanel panel in t.Panels)
                {
                    if (panel.Source != null && Contains(panel.Source.Items, item, searchSubItems))
                    {
                        tab = t;
                        return panel;
                    }
                }
            }
            tab = null;
            return null;
        }

        private static bool Contains(IEnumerable<RibbonItem> items, RibbonItem item, bool searchSubItems)
        {
            foreach (RibbonItem child in items)
            {
                if (child == item)
                    return true;
                if (!searchSubItems)
                    continue;
                IEnumerable<RibbonItem> subItems = child is RibbonRowPanel ? ((RibbonRowPanel)child).Items
                    : child is RibbonListButton ? ((RibbonListButton)child).Items
                    : child is RibbonMenuItem ? (IEnumerable<RibbonItem>)((RibbonMenuItem)child).Items : null;
                if (subItems != null && Contains(subItems, item, true))
                    return true;
            }
            return false;
        }

        // A contextual tab joins the tabs when shown and leaves them when hidden.
        public void ShowContextualTab(RibbonTab tab, bool merged, bool activate)
        {
            tab.IsContextualTab = true;
            tab.IsMergedContextualTab = merged;
            tab.IsVisible = true;
            if (!Tabs.Contains(tab))
                Tabs.Add(tab);
            if (activate)
                ActiveTab = tab;
        }

        public void HideContextualTab(RibbonTab tab)
        {
            tab.IsVisible = false;
            if (ActiveTab == tab)
                ActiveTab = null;
        }

        public void ResetHeight()
        {
            PanelBarMinHeight = 0;
        }

        public void StartBackgroundTabRendering()
        {
            IsBackgroundTabRenderingStarted = true;
        }

        public void RaiseContextMenuOpened(RibbonContextMenuEventArgs e) { ContextMenuOpened?.Invoke(this, e); }
        public void RaiseContextMenuClosed(RibbonContextMenuEventArgs e) { ContextMenuClosed?.Invoke(this, e); }
    }
}
