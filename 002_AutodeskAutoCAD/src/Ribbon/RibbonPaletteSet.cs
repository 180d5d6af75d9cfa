/*
 * Hosts the ribbon control inside a dockable palette set window and keeps the two in step.
 * Initialize subclasses the window, loads ribbon content from the menu group customization files,
 * and applies a workspace layout that decides which tabs and panels show and in what order. It
 * also wires handlers for palette, document, system-variable, modal and idle events. Tab panels
 * are built lazily in LoadTabContent, and contextual tabs are shown and hidden by
 * UpdateContextualTabs from rule evaluation on selection and system-variable changes. Size work is
 * funnelled through ResizeControl, either called directly, reached through a posted window
 * message, or deferred to the idle handler while a command runs; RibbonPaletteSet_Destroy detaches
 * the handlers Initialize attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Threading;

using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Diagnostics;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Reactors;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;
using Autodesk.AutoCAD.UserControls;

using Autodesk.Windows;
using Autodesk.Internal.Windows;
using RibbonAutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode;

using WinForms = System.Windows.Forms;
using Drawing = System.Drawing;
using Acade = Autodesk.AutoCAD.ApplicationServices;
using Win32 = Autodesk.AutoCAD.Internal.Win32;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
    #region Ribbon Palette Set
    /// <summary>
    /// A palette set whose visual is the ribbon container and which serves as the ribbon control's
    /// host window. The constructor only creates the control and the selection manager. Initialize
    /// must run afterwards, because it needs the window Handle and does all loading and event
    /// wiring.
    /// </summary>
    public class RibbonPaletteSet : PaletteSet, IRibbonControlHostWindow
    {
        /// <summary>
        /// Base style bits applied at initialization and on each show; the name-editable and
        /// snappable bits below are OR-ed onto or masked off this value.
        /// </summary>
        private const int mnDefaultPaletteSetStyle = 34342;
        /// <summary>
        /// Style bit set while the ribbon auto-hides and cleared otherwise, in Initialize,
        /// ApplyWorkspace, RibbonControl_AutoHideModeChanged and RibbonPaletteSet_StateChanged.
        /// </summary>
        private const int kNameEditableStyle = 2048;
        /// <summary>
        /// Added to the style when the palette floats or is docked left or right; see
        /// RibbonPaletteSet_StateChanged.
        /// </summary>
        private const int kSnappableStyle = 8;
        /// <summary>
        /// Tested in ResizeControl: when this bit is absent, a docked vertical ribbon only has its
        /// width synced and the palette size is left unchanged.
        /// </summary>
        private const int kDockedSnappableStyle = 4096;
        /// <summary>
        /// Tag stored on the None entry of the tool palette group submenu so the click handler can
        /// tell it apart from a named group.
        /// </summary>
        private const int kMenuItemNone = 1;
        /// <summary>
        /// Index of a base palette context menu item that is removed while the ribbon is docked.
        /// </summary>
        private const int kMenuIndexAutoHidePalette = 3;
        /// <summary>
        /// Index of another base palette context menu item that is also removed while the ribbon is
        /// docked.
        /// </summary>
        private const int kMenuIndexSize = 2;
        /// <summary>
        /// Alias that marks the add-ins tab, which ApplyWorkspace loads eagerly so it can be hidden
        /// when it has no panels.
        /// </summary>
        private const string AddinsTabAlias = "ID_ADDINSTAB";
        /// <summary>
        /// Minimum width given to a side-docked ribbon that does not auto-hide; every other dock
        /// state uses a zero minimum.
        /// </summary>
        private const int kVerticalMinWidth = 150;

        /// <summary>
        /// Private message posted by PostResizeMessage; WndProc answers it by calling ResizeControl
        /// on a later pass through the message loop.
        /// </summary>
        private const int WM_RESIZE_RIBBON = 0x0401;
        /// <summary>
        /// Private message whose wParam tells WndProc whether to hide the ribbon (zero) or bring it
        /// back (nonzero).
        /// </summary>
        private const int WM_PRINT_PREVIEW = 0x048D;
        /// <summary>
        /// Private message whose wParam carries a horizontal position, which WndProc uses to choose
        /// the floating menu side.
        /// </summary>
        private const int WM_PALETTE_MOVING = 0x048E;
        /// <summary>
        /// Standard enable/disable window notification; WndProc uses it to switch background tab
        /// rendering on or off.
        /// </summary>
        private const int WM_ENABLE = 0x000A;
        /// <summary>
        /// Index passed to SetWindowLong to replace the window procedure.
        /// </summary>
        private const int GWL_WNDPROC = -4;

        /// <summary>
        /// Raised at the end of ApplyWorkspace, after the tabs have been rebuilt and the active tab
        /// chosen.
        /// </summary>
        public event EventHandler Loaded;
        /// <summary>
        /// Raised at the start of ApplyWorkspace, but only once a first workspace has been applied
        /// (mbLoaded).
        /// </summary>
        public event EventHandler Unloading;
        /// <summary>
        /// Raised by UpdateContextualTabs with the tabs about to be shown and hidden, before the
        /// ribbon applies those changes, and only when at least one of the lists is non-empty.
        /// </summary>
        public event EventHandler<ContextualTabEventArgs> ContextualTabDisplayed;
        /// <summary>
        /// Raised by OnVisibleChanged when the palette is shown or hidden.
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Raised when the palette is shown (RibbonPaletteSet_StateChanged); this class subscribes
        /// to it itself to refresh the minimum size and background rendering.
        /// </summary>
        public event EventHandler DockStateChanged;
        /// <summary>
        /// Raised when the main window moves, or when the palette moves while docked top or bottom.
        /// </summary>
        public event EventHandler Moved;
        /// <summary>
        /// Raised first thing in RibbonPaletteSet_Destroy, before any handler is detached.
        /// </summary>
        public event EventHandler Destroy;
        /// <summary>
        /// Raised after RibbonPaletteSet_SizeChanged has synced the ribbon control to the new
        /// palette size.
        /// </summary>
        public event EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;

        /// <summary>
        /// Visual added to the palette in Initialize; it wraps the ribbon control and is the root
        /// searched for the file tab control.
        /// </summary>
        private RibbonControlDockContainer mRibbonControlDockContainer;
        /// <summary>
        /// Cached file tab control, filled lazily by the DocumentSwitchControl property.
        /// </summary>
        private DocumentSwitchControl mDocumentSwitchControl;
        /// <summary>
        /// Ribbon control created in the constructor; LoadRibbon recreates it only if it is null.
        /// </summary>
        private Autodesk.Windows.RibbonControl mRibbonControl;

        public Autodesk.Windows.RibbonControl RibbonControl => mRibbonControl;
        /// <summary>
        /// Searches the container's visual tree only while the cache is null. Once the control is
        /// found it is reused, and a null result is retried on the next access.
        /// </summary>
        public DocumentSwitchControl DocumentSwitchControl => mDocumentSwitchControl ?? (mDocumentSwitchControl = Util.FindVisualChild<DocumentSwitchControl>(mRibbonControlDockContainer));

        /// <summary>
        /// Maps the palette's docking to a ribbon dock value. Dock None gives Floating; otherwise
        /// the single side in DockEnabled decides, with Top giving Docked and Left or Right giving
        /// the matching floating menu value. Each test compares against one side only, so a
        /// combined value such as the Top|Left|Right set in Initialize falls through to Floating.
        /// </summary>
        public RibbonDock DockState
        {
            get
            {
                if (Dock == DockSides.None)
                    return RibbonDock.Floating;
                if (DockEnabled == DockSides.Top)
                    return RibbonDock.Docked;
                if (DockEnabled == DockSides.Bottom)
                    return RibbonDock.Right;
                if (DockEnabled == DockSides.Left)
                    return RibbonDock.LeftFloatingMenu;
                if (DockEnabled == DockSides.Right)
                    return RibbonDock.RightFloatingMenu;
                return RibbonDock.Floating;
            }
        }

        /// <summary>
        /// Reads FILETABSTATE on every call; only the value 1 shows the file tabs, and any other
        /// value hides them. AcadApplication_SystemVariableChanged calls this whenever the variable
        /// changes.
        /// </summary>
        public void UpdateFileTabDisplay()
        {
            bool bShowFileTabs = (short)Acade.Application.GetSystemVariable("FILETABSTATE") == 1;
            if (bShowFileTabs)
            {
                ShowFileTabControl();
                return;
            }
            HideFileTabControl();
        }

        /// <summary>
        /// Does nothing when the file tab control is absent or already visible, or when the shared
        /// document gallery is not a FileTabsData. Otherwise it makes the control visible and
        /// resizes, because a horizontal ribbon's palette height includes the file tab height.
        /// </summary>
        public void ShowFileTabControl()
        {
            if (DocumentSwitchControl == null || DocumentSwitchControl.Visibility == Visibility.Visible)
                return;

            FileTabsData fileTabsData = Autodesk.AutoCAD.ViewModel.DataSource.Instance.DocumentGallery as FileTabsData;
            if (fileTabsData == null)
                return;

            DocumentSwitchControl.Visibility = Visibility.Visible;
            ResizeControl();
        }

        /// <summary>
        /// Counterpart of ShowFileTabControl: it collapses the control only if it is not already
        /// collapsed, then resizes so the palette height drops by the file tab height.
        /// </summary>
        public void HideFileTabControl()
        {
            if (DocumentSwitchControl == null || DocumentSwitchControl.Visibility == Visibility.Collapsed)
                return;

            DocumentSwitchControl.Visibility = Visibility.Collapsed;
            ResizeControl();
        }

        /// <summary>
        /// Focus is kept when the base palette asks for it, or when keyboard focus sits in a text
        /// box inside the ribbon (see HandleKeepFocus).
        /// </summary>
        public override bool KeepFocus
        {
            get
            {
                if (base.KeepFocus)
                    return true;

                return HandleKeepFocus(RibbonControl);
            }
        }

        /// <summary>
        /// Whether background tab rendering may run. It is false while a modal dialog suppresses
        /// rendering, or while the ribbon is hidden pending restore after the last document closed.
        /// Otherwise it is true only when RIBBONBGLOAD exists and equals 1. Callers that clear
        /// those flags must clear them before reading this property.
        /// </summary>
        internal bool RibbonTabBkgRendering
        {
            get
            {
                if (mRibbonBgLoadingSuppressed || mbRestoreRibbon)
                    return false;

                object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("RIBBONBGLOAD");
                if (value == null)
                    return false;

                return (short)value == 1;
            }
        }

        /// <summary>
        /// True only when RIBBONICONRESIZE exists and equals 1; Initialize and the system variable
        /// handler invert it into ComponentManager.UseOriginalImageSize.
        /// </summary>
        internal bool RibbonIconResize
        {
            get
            {
                object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("RIBBONICONRESIZE");
                if (value == null)
                    return false;

                return (short)value == 1;
            }
        }

        /// <summary>
        /// Passes a localized title, a command-style name and a fixed GUID to the palette set base.
        /// Only objects are created here; window-dependent setup waits for Initialize.
        /// </summary>
        internal RibbonPaletteSet() :
            base (ResxResource.GetString("RibbonPaletteSetTitle"), "_RIBBON", new System.Guid("B1AC3ED0-9573-4569-A97A-D9CAE382F5D2"))
        {
            mRibbonControl = new Autodesk.Windows.RibbonControl();
            mSelectionManager = new RibbonSelectionManager(this);
            mRibbonControl.DragDropOption = Autodesk.Internal.Windows.RibbonDragDropOptions.AllowAll;
        }

        /// <summary>
        /// Previous window procedure returned by SetWindowLong; every message is forwarded to it
        /// after the local handling.
        /// </summary>
        private IntPtr mOldWndProc = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate installed as the window procedure, so managed code keeps it
        /// referenced for as long as the window can call it.
        /// </summary>
        private Win32.WndProc mNewWndProc;
        /// <summary>
        /// Set when the print-preview message has hidden the ribbon. Only that message restores it
        /// afterwards, so a ribbon that was already closed stays closed.
        /// </summary>
        private bool mbInPlotPreview = false;
        /// <summary>
        /// Subclassed window procedure: it handles four messages, then always passes the message on
        /// to the previous procedure through CallWindowProc, so the base palette behaviour is kept.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            switch (Msg)
            {
                case WM_RESIZE_RIBBON:
                    ResizeControl();
                    break;
                case WM_PRINT_PREVIEW:
                    // A zero wParam hides a visible ribbon and records that it did so; a nonzero
                    // wParam shows the ribbon again only if this branch hid it. Repeated messages
                    // with the same value change nothing, because of the visibility and flag
                    // checks.
                    bool bWindowOpen = (wParam.ToInt32() > 0);
                    if (!bWindowOpen && Visible && !mbInPlotPreview)
                    {
                        Visible = bWindowOpen;
                        mbInPlotPreview = true;
                    }
                    else if (bWindowOpen && !Visible && mbInPlotPreview)
                    {
                        Visible = bWindowOpen;
                        mbInPlotPreview = false;
                    }
                    break;
                case WM_PALETTE_MOVING:
                    // Only a floating palette switches side; a position right of the work area's
                    // midpoint picks the right-hand menu. Example: a work area 1920 wide has its
                    // midpoint at 960, so wParam 1200 selects RightFloatingMenu and 500 selects
                    // LeftFloatingMenu; exactly 960 stays left.
                    if (Dock == DockSides.None)
                    {
                        int index = wParam.ToInt32();
                        if (index > (WinForms.SystemInformation.WorkingArea.Width / 2))
                        {
                            RibbonControl.Dock = RibbonDock.RightFloatingMenu;
                        }
                        else
                        {
                            RibbonControl.Dock = RibbonDock.LeftFloatingMenu;
                        }
                    }
                    break;
                case WM_ENABLE:
                    // A nonzero wParam means the window was enabled: background rendering is then
                    // re-evaluated and restarted if it is allowed. Disabling always turns
                    // background rendering off.
                    bool bState = (wParam.ToInt32() > 0);
                    if (bState)
                    {
                        mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
                        if (RibbonTabBkgRendering)
                            mRibbonControl.StartBackgroundTabRendering();
                    }
                    else
                        mRibbonControl.IsBackgroundTabRenderingEnabled = false;
                    break;
            }

            return Win32.CallWindowProc(mOldWndProc, hWnd, Msg,
                                               wParam, lParam);
        }
        /// <summary>
        /// Must run once after construction. Docking is allowed top, left and right, and the window
        /// is subclassed before anything can post WM_RESIZE_RIBBON. Content is loaded and the
        /// workspace applied before the container visual is added and the palette is docked at the
        /// top. Every handler attached here has a matching removal in RibbonPaletteSet_Destroy.
        /// </summary>
        internal void Initialize()
        {
            DockEnabled = DockSides.Top | DockSides.Left | DockSides.Right;

            EnableTransparency(false);

            mNewWndProc = new Win32.WndProc(WndProc);
            // Installs WndProc and keeps the old procedure so messages can be chained to it.
            mOldWndProc = Win32.SetWindowLong(this.Handle, GWL_WNDPROC, mNewWndProc);

            // Selection and double clicks only drive contextual tabs, so they are hooked only when
            // a rule evaluator exists.
            if (RibbonContent.ContextualTabEvaluator != null)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSelectionChanged);
                Acade.Application.BeginDoubleClick += new BeginDoubleClickEventHandler(OnBeginDoubleClick);
            }

            // Always hooked, because besides re-evaluating contextual rules the handler also
            // reacts to RIBBONDOCKEDHEIGHT.
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables.PropertyChanged += new PropertyChangedEventHandler(OnSystemVariableChanged);

            // Set before LoadRibbon, because its ApplyWorkspace may start background rendering.
            mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
            LoadRibbon();
            SetTheme();

            System.Drawing.Icon icon = Autodesk.AutoCAD.Internal.Utils.GetAcadResourceIcon("RCDATA_16_RIBBON");
            if (icon != null)
                Icon = icon;

            RibbonControl.HostWindow = this;
            RibbonControl.IsAutoHideEnabledInVerticalOrientation = true;

            ComponentManager.HelpButton.Id = "ID_Help";

            // The Loaded handler attaches the control's remaining handlers; see
            // RibbonControl_Loaded.
            RibbonControl.Loaded += new RoutedEventHandler(RibbonControl_Loaded);

            mRibbonControlDockContainer = new RibbonControlDockContainer(mRibbonControl);

            AddVisual("Ribbon", mRibbonControlDockContainer, false);

            // Icon Resize
            bool bResize = RibbonIconResize;
            // A RIBBONICONRESIZE of 1 turns icon resizing on, so original image sizes are used
            // only when the variable is not 1.
            ComponentManager.UseOriginalImageSize = !bResize;

            // The name-editable bit is included only when the ribbon auto-hides.
            Style = RibbonControl.AutoHideMode != RibbonAutoHideMode.None ? (PaletteSetStyles)(mnDefaultPaletteSetStyle | kNameEditableStyle) : (PaletteSetStyles)mnDefaultPaletteSetStyle;
            // Starts docked at the top; RibbonPaletteSet_StateChanged later maps the dock sides to
            // the control's Dock.
            Dock = DockSides.Top;

            // Palette events are attached first, then application, customization, idle, modal and
            // theme events; each has a matching removal in RibbonPaletteSet_Destroy.
            StateChanged += new PaletteSetStateEventHandler(RibbonPaletteSet_StateChanged);
            SizeChanged += new PaletteSetSizeEventHandler(RibbonPaletteSet_SizeChanged);
            DockStateChanged += new EventHandler(RibbonPaletteSet_DockStateChanged);
            PaletteSetMoved += new PaletteSetMoveEventHandler(RibbonPaletteSet_Moved);
            Save += new PalettePersistEventHandler(RibbonPaletteSet_Save);
            Saving += new PalettePersistEventHandler(RibbonPaletteSet_Saving);
            PaletteSetDestroy += new PaletteSetDestroyEventHandler(RibbonPaletteSet_Destroy);
            PaletteAddContextMenu += new PaletteAddContextMenuEventHandler(RibbonPaletteSet_PaletteAddContextMenu);
            PaletteSetShowDockBar += new PaletteSetShowDockBarEventHandler(RibbonPaletteSet_PaletteSetShowDockBar);
            PaletteSetTitleBarLocationChange += new PaletteSetTitleBarLocationChangeEventHandler(RibbonPaletteSet_PaletteSetTitleBarLocationChange);
            Help += new PaletteSetHelpEventHandler(RibbonPaletteSet_Help);

            Acade.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            Acade.Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
            Acade.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(AcadApplication_SystemVariableChanged);
            CuiEventManager.Instance().WorkspaceRestore += new WorkspaceRestoreEventHandler(CuiEventManager_WorkspaceRestore);
            CuiEventManager.Instance().WorkspaceRibbonSave += new WorkspaceRibbonSaveEventHandler(CuiEventManager_WorkspaceRibbonSave);
            CuiEventManager.Instance().LoadRibbon += new LoadRibbonEventHandler(CuiEventManager_LoadRibbon);
            Acade.Application.Idle += new EventHandler(AcadApplication_Idle);
            ApplicationEventManager.Instance().ApplicationMainWindowMoved += new ApplicationMainWindowMovedEventHandler(ApplicationEventManager_ApplicationMainWindowMoved);
            Acade.Application.EnterModal += new EventHandler(AcadApplication_EnterModal);
            Acade.Application.LeaveModal += new EventHandler(AcadApplication_LeaveModal);
            ActiveThemeColor.Instance().ColorThemeChanged += new ColorThemeChangedEventHandler(ActiveThemeColor_ColorThemeChanged);

            // The selection manager is set up last, after all handlers exist;
            // RibbonPaletteSet_Destroy calls its Uninitialize.
            mSelectionManager.Initialize();
        }

        /// <summary>
        /// Acts only when the palette floats: a title bar on the left puts the ribbon in the left
        /// floating menu layout, and any other location puts it in the right one.
        /// </summary>
        private void RibbonPaletteSet_PaletteSetTitleBarLocationChange(object sender, EventArgs e)
        {
            if (Dock == DockSides.None)
            {
                if (TitleBarLocation == PaletteSetTitleBarLocation.Left)
                    RibbonControl.Dock = RibbonDock.LeftFloatingMenu;
                else
                    RibbonControl.Dock = RibbonDock.RightFloatingMenu;
            }
        }

        /// <summary>
        /// Maps a menu group name to its loaded content. It is created on first access, and
        /// LoadRibbon clears it rather than replacing it.
        /// </summary>
        internal Dictionary<string, RibbonContent> RibbonContents
        {
            get
            {
                if (mRibbonContents == null)
                {
                    mRibbonContents = new Dictionary<string, RibbonContent>();
                }

                return mRibbonContents;
            }
        }

        /// <summary>
        /// Ids of the tabs whose rules lack the selection trigger; LoadRibbon rebuilds the list.
        /// </summary>
        internal List<string> NonSelectionBasedContextualTabs
        {
            get { return mNonSelectionBasedContextualTabs; }
        }

        /// <summary>
        /// Rebuilds all ribbon state from the current menu groups. It clears tabs, contents and
        /// rule tab lists, loads the workspace and ribbon-root groups, and applies a workspace. It
        /// then registers contextual tabs from the rules and evaluates them once. It is called from
        /// Initialize, from the customization LoadRibbon event, and from the idle handler when a
        /// load was deferred.
        /// </summary>
        private void LoadRibbon()
        {
            if (mRibbonControl == null)
            {
                mRibbonControl = new Autodesk.Windows.RibbonControl();
                mRibbonControl.IsAutoHideEnabledInVerticalOrientation = true;
            }

            // Handlers are detached first so tabs dropped by Clear no longer fire into this
            // instance. Removing with a new delegate works, because delegates compare equal by
            // target and method.
            foreach (Autodesk.Windows.RibbonTab rt in mRibbonControl.Tabs)
            {
                rt.Activated -= new EventHandler(Ribbontab_Activated);
                rt.Initializing -= new EventHandler(Tab_Initializing);
            }

            mRibbonControl.Tabs.Clear();
            RibbonContents.Clear();

            // AddRulesTab refills the rule tab lists during LoadRibbonContent, so they are emptied
            // first to avoid stale or duplicate ids.
            if (RibbonContent.ContextualTabEvaluator != null)
            {
                foreach (Rule rule in RibbonContent.ContextualTabEvaluator.Rules)
                {
                    rule.Tabs.Clear();
                }
            }

            // Fresh collections on each load; the workspaces and contextual activation lists are
            // rebuilt below.
            mWorkspaces = new Dictionary<string, RibbonWorkspace>();
            mActivateContextualTabs = new List<string>();
            mNonSelectionBasedContextualTabs = new List<string>();

            foreach (Uri contentSource in RibbonData.GetDefaultToolTipContentSources())
            {
                ComponentManager.ToolTipSettings.ContentSources.Add(contentSource);
            }

            ComponentManager.ToolTipSettings.IsEnabled = CommandToolTipSetting.Instance.ShowToolTip;
            // Vertical (tower) mode workflow state
            ComponentManager.IsHorizontalTitleInVerticalOrientation = true;

            // Initialize the RibbonData
            List<MenuGroupData> menuGroupDataList = RibbonData.GetMenuGroups();
            // With no menu groups at all, the ribbon is emptied and hidden. An empty list instead
            // returns with the ribbon left empty but still visible.
            if (menuGroupDataList == null)
            {
                if (RibbonControl != null)
                {
                    RibbonControl.Tabs.Clear();
                    Visible = false;
                }
                return;
            }

            // Load::Sort MenuGroupData(s)
            if (menuGroupDataList.Count <= 0)
                return;

            MenuGroupData workspaceData = null;
            MenuGroupData contentData = null;

            // Picks the workspace group and the ribbon-root group. If several groups share a type,
            // the last one in the list wins.
            foreach (MenuGroupData data in menuGroupDataList)
            {
                if (data.MenuGroupType == MenuGroupTypeEnum.Workspace)
                    workspaceData = data;
                else if (data.MenuGroupType == MenuGroupTypeEnum.RibbonRoot)
                    contentData = data;
            }

            if (workspaceData == null && contentData == null)
                return;

            // Load::LoadRibbonContent
            if (workspaceData != null)
            {
                // The workspace group is loaded first. LoadRibbonContent never overwrites existing
                // keys, so its contents and workspaces win over same-named entries in the
                // ribbon-root group.
                LoadRibbonContent(workspaceData, RibbonContents, mWorkspaces);
            }

            if (contentData != null)
            {
                LoadRibbonContent(contentData, RibbonContents, mWorkspaces);
            }

            // Load::Workspace
            WSRibbonRoot wsRibbonSettings = null;
            // The persisted ribbon workspace data is used unless the main customization file is
            // newer than the profile storage. In that case, or when nothing was stored, the
            // workspace named by WSCURRENT is applied instead.
            if (!ShouldLoadWorkspaceSettingsFromCUI(contentData))
            {
                wsRibbonSettings = RibbonUtil.ReadRibbonWorkspaceData();
                if (wsRibbonSettings != null)
                {
                    RibbonWorkspace wsRibbon = new RibbonWorkspace();
                    wsRibbon.WorkspaceRibbonRoot = wsRibbonSettings;
                    ApplyWorkspace(wsRibbon);
                }
            }

            if (wsRibbonSettings == null)
            {
                string currWsName = (string)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("WSCURRENT");
                if (!string.IsNullOrEmpty(currWsName))
                    ApplyWorkspace(currWsName);
            }

            // Load::ContextualRules
            List<string> contextualTabList = new List<string>();
            if (RibbonContent.ContextualTabEvaluator != null)
            {
                // Each rule's tab ids are turned into hidden contextual tabs, once per id even
                // when several rules list it. Ids whose group or tab cannot be found are skipped.
                foreach (Rule contextualRule in RibbonContent.ContextualTabEvaluator.Rules)
                {
                    foreach (string cTab in contextualRule.Tabs)
                    {
                        if (!contextualTabList.Contains(cTab))  // Skip duplicates
                        {
                            string menuGroup, tabAlias;

                            // Splits the extended id into its menu group part and its tab alias
                            // part.
                            Customization.RibbonUtil.SplitId(cTab, out menuGroup, out tabAlias);

                            RibbonContent rContent;
                            if (!string.IsNullOrEmpty(menuGroup) && RibbonContents.TryGetValue(menuGroup, out rContent))
                            {
                                Autodesk.Windows.RibbonTab contextualTab = rContent.GetTab(tabAlias);

                                if (contextualTab != null)
                                {
                                    // if this tab id is a valid ExtendedId
                                    // IsExtendedId = menuGroup:tabAlias, else it is the Alias used to default the id.
                                    contextualTab.Id = cTab;
                                    // Contextual tabs start hidden, and only UpdateContextualTabs
                                    // reveals them.
                                    contextualTab.IsVisible = false;
                                    contextualTab.IsContextualTab = true;
                                    // Tab List::Add
                                    contextualTab.Activated += new EventHandler(Ribbontab_Activated);
                                    contextualTab.Initializing += new EventHandler(Tab_Initializing);

                                    // Appended after the workspace tabs that ApplyWorkspace has
                                    // already inserted; later workspace changes insert their tabs
                                    // ahead of these.
                                    mRibbonControl.Tabs.Add(contextualTab);
                                    contextualTabList.Add(cTab);

                                    // Apply Theme
                                    if (!string.IsNullOrEmpty(contextualRule.Theme))
                                    {
                                        // Theme, activation and trigger settings all come from the
                                        // first rule that lists the id, because later duplicates
                                        // are skipped by the Contains check.
                                        TabTheme tabTheme = GetTabTheme(contextualRule.Theme);
                                        if (tabTheme != null)
                                        {
                                            contextualTab.Theme = tabTheme;
                                        }
                                    }

                                    // Tabs whose rule asks for activation are remembered, so
                                    // UpdateContextualTabs may activate them when it reveals them.
                                    if (contextualRule.Activate && 
                                        !mActivateContextualTabs.Contains(cTab))
                                    {
                                        mActivateContextualTabs.Add(cTab);
                                    }
                                    // A rule without the selection trigger bit marks its tab as
                                    // not selection based.
                                    if ((contextualRule.Trigger & Rule.TriggerCondition.Selection) == 0 &&
                                        !mNonSelectionBasedContextualTabs.Contains(cTab))
                                    {
                                        mNonSelectionBasedContextualTabs.Add(cTab);
                                    }
                                }
                            }
                        }
                    }
                }
                // Initial evaluation for both triggers, not coming from a double click, so the
                // shown tabs reflect the current selection and variables.
                UpdateContextualTabs(Rule.TriggerCondition.Selection | Rule.TriggerCondition.SystemVariable, false);
            }
        }

        /// <summary>
        /// Lazy-loading hook: builds a tab's panels when the ribbon starts initializing that tab.
        /// </summary>
        private void Tab_Initializing(object sender, EventArgs e)
        {
            LoadTabContent(sender as Autodesk.Windows.RibbonTab);
        }

        /// <summary>
        /// Five built-in names match without regard to case; any other name is looked up in the
        /// custom theme dictionary by exact key. It returns null for an empty name or an unknown
        /// custom name, and the caller then leaves the tab theme unchanged.
        /// </summary>
        private TabTheme GetTabTheme(string theme)
        {
            if (string.IsNullOrEmpty(theme))
                return null;

            TabTheme tabTheme;

            if (string.Compare("Blue", theme, true) == 0)
            {
                tabTheme = Autodesk.Internal.Windows.TabThemes.Blue;
            }
            else if (string.Compare("Cyan", theme, true) == 0)
            {
                tabTheme = Autodesk.Internal.Windows.TabThemes.Cyan;
            }
            else if (string.Compare("Green", theme, true) == 0)
            {
                tabTheme = Autodesk.Internal.Windows.TabThemes.Green;
            }
            else if (string.Compare("Purple", theme, true) == 0)
            {
                tabTheme = Autodesk.Internal.Windows.TabThemes.Purple;
            }
            else if (string.Compare("Yellow", theme, true) == 0)
            {
                tabTheme = Autodesk.Internal.Windows.TabThemes.Yellow;
            }
            else
            {
                // Search Custom Themes
                Autodesk.Internal.Windows.TabThemes.CustomThemes.TryGetValue(theme, out tabTheme);
            }

            return tabTheme;
        }

        /// <summary>
        /// Opens the group's customization file, builds its RibbonContent, and registers the
        /// partial menu contents, the main content and the workspaces into the passed dictionaries.
        /// Entries whose key already exists are skipped, never replaced, so the first group loaded
        /// wins. A group without a ribbon root contributes nothing, not even its workspaces.
        /// </summary>
        private void LoadRibbonContent(MenuGroupData menuGroupData, Dictionary<string, RibbonContent> ribbonContents, Dictionary<string, RibbonWorkspace> workspaces)
        {
            // Validate/Load MenuGroupData 
            string cuiFileName = menuGroupData.FileName;
            string menuGroupName = menuGroupData.Name;

            CustomizationSection cs = new CustomizationSection(cuiFileName, menuGroupName, false, true, new string[] { "RibbonRoot.cui", "WorkspaceRoot.cui" },
                                                                                                         new string[] { "WSPopRoot",
                                                                                                                        "WSToolbarRoot",
                                                                                                                        "WSESWRoot",
                                                                                                                        "WSQuickAccessToolbarRoot" });

            // Validate RibbonRoot
            if (cs.MenuGroup.RibbonRoot == null)
                return;

            // Create Main RibbonContent 
            RibbonContent mainContent = new RibbonContent(menuGroupData.MenuGroupType, cs.MenuGroupName, cs.CUIFileName, menuGroupData);
            mainContent.Initialize(cs.MenuGroup.RibbonRoot);
            // Rule tab ids are collected from the main file and from each partial file, each
            // qualified with its own group name.
            AddRulesTab(cs);

            // Add RibbonContents
            foreach (MenuGroupData partialMenu in menuGroupData.PartialMenus)
            {
                // Partial menus are read with only the ribbon-root part, and each is added before
                // the main content.
                CustomizationSection partialCS = new CustomizationSection(partialMenu.FileName, partialMenu.Name, false, true,
                                                                                                          new string[] { "RibbonRoot.cui" });
                if (partialCS.MenuGroup.RibbonRoot != null && !ribbonContents.ContainsKey(partialCS.MenuGroupName))
                {
                    RibbonContent rContent = new RibbonContent(partialMenu.MenuGroupType, partialCS.MenuGroupName, partialCS.CUIFileName, partialMenu);
                    rContent.Initialize(partialCS.MenuGroup.RibbonRoot);
                    AddRulesTab(partialCS);
                    ribbonContents.Add(rContent.MenuGroupName, rContent);
                }
            }

            // Add mainContent 
            if (!ribbonContents.ContainsKey(cs.MenuGroupName))
            {
                // The main content goes in only if no content with that group name is present yet;
                // it was still initialized above either way.
                ribbonContents.Add(cs.MenuGroupName, mainContent);
            }

            // Add Workspace Settings
            foreach (Workspace workspace in cs.Workspaces)
            {
                // Workspaces are keyed by name, and the first definition seen is kept.
                if (!workspaces.ContainsKey(workspace.Name))
                {
                    RibbonWorkspace ribbonWorkspace = new RibbonWorkspace();
                    ribbonWorkspace.WorkspaceRibbonRoot = workspace.WorkspaceRibbonRoot;
                    workspaces.Add(workspace.Name, ribbonWorkspace);
                }
            }
        }

        /// <summary>
        /// True only when the main file's header part has a modified date later than the profile
        /// storage file's last write time. Null data, a missing profile file, no header date or any
        /// exception give false, so the stored layout is preferred. Example: a header dated after
        /// the profile file gives true, and LoadRibbon then applies WSCURRENT from the
        /// customization instead.
        /// </summary>
        private bool ShouldLoadWorkspaceSettingsFromCUI(MenuGroupData mainData)
        {
            if (mainData == null)
                return false;

            try
            {
                DateTime dateStamp;
                if (GetHeaderPartDateStamp(mainData, out dateStamp))
                {
                    string profileStorageFileName = RibbonData.GetProfileStorageFilename();

                    if (string.IsNullOrEmpty(profileStorageFileName) || !System.IO.File.Exists(profileStorageFileName))
                        return false;

                    if (dateStamp > System.IO.File.GetLastWriteTime(profileStorageFileName))
                        return true;
                }
            }
            catch (System.Exception)
            {
                // Not critical, just used as a fallback 
            }

            return false;
        }

        /// <summary>
        /// Opens the file as a package for reading only long enough to query the modified date of
        /// its Header.cui part. The using block disposes the package even if the query throws, and
        /// the result is false when no date is available.
        /// </summary>
        private bool GetHeaderPartDateStamp(MenuGroupData menuGroupData, out DateTime dateStamp)
        {
            using (MenuPackage package = new MenuPackage())
            {
                package.OpenPackageForRead(menuGroupData.FileName);
                return package.TryGetPartModifiedDate("Header.cui", out dateStamp);
            }
        }

        /// <summary>
        /// For every rule, finds the tab selectors in this file whose Rule equals the rule's Uid,
        /// and appends each listed tab as an extended id built from this file's group name.
        /// Selectors with no rule or no tabs are ignored, and nothing happens without an evaluator.
        /// </summary>
        private void AddRulesTab(CustomizationSection custSection)
        {
            if (RibbonContent.ContextualTabEvaluator != null)
            {
                foreach (Rule rule in RibbonContent.ContextualTabEvaluator.Rules)
                {
                    foreach (RibbonTabSelector tabSelector in custSection.MenuGroup.RibbonRoot.RibbonTabSelectors)
                    {
                        string[] tabs = tabSelector.Tabs;

                        if (!string.IsNullOrEmpty(tabSelector.Rule) && tabs != null && tabs.Length > 0 &&
                            rule.Uid == tabSelector.Rule)
                        {
                            foreach (string tab in tabs)
                            {
                                string extendedId = Customization.RibbonUtil.FormatId(custSection.MenuGroupName, tab);
                                rule.Tabs.Add(extendedId);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Applies a workspace by name. It returns without effect when the ribbon, the name or the
        /// workspace table is missing, or when no workspace of that name was loaded.
        /// </summary>
        private void ApplyWorkspace(string workspaceName)
        {
            if (RibbonControl == null)
                return;

            if (string.IsNullOrEmpty(workspaceName))
                return;

            if (mWorkspaces == null)
                return;

            RibbonWorkspace ribbonWorkspace;
            if (!mWorkspaces.TryGetValue(workspaceName, out ribbonWorkspace))
                return;

            ApplyWorkspace(ribbonWorkspace);
        }

        /// <summary>
        /// Replaces every non-contextual tab with the tabs the workspace lists, in workspace order,
        /// and applies its panel title, auto-hide and lock settings. Tab activation events are
        /// ignored for the duration, and Unloading and Loaded bracket the change. Contextual tabs
        /// stay in place behind the inserted tabs. The argument must not be null.
        /// </summary>
        private void ApplyWorkspace(RibbonWorkspace ribbonWorkspace)
        {
            if (mbLoaded && Unloading != null)
            {
                Unloading(this, new EventArgs());
            }

            mbIgnoreActivateEvent = true;

            // Workspace changed: clear the current non-contextual tabs
            for (int i = 0; i < RibbonControl.Tabs.Count; i++)
            {
                Autodesk.Windows.RibbonTab curTab = RibbonControl.Tabs[i];
                
                if (!curTab.IsContextualTab)
                {
                    curTab.Activated -= new EventHandler(Ribbontab_Activated);
                    curTab.Initializing -= new EventHandler(Tab_Initializing);
                    // RemoveAt(i--) steps the index back after each removal, so the tab that
                    // shifts into position i is not skipped.
                    RibbonControl.Tabs.RemoveAt(i--);
                }
            }

            mCurrWorkspace = ribbonWorkspace;
            Autodesk.Windows.RibbonTab activeTab = null;
            Autodesk.Windows.RibbonTabCollection floatingTabs = null;

            // A workspace without ribbon settings leaves the ribbon with only its contextual tabs.
            if (ribbonWorkspace.WorkspaceRibbonRoot != null)
            {
                // insertPos keeps the workspace tabs in their listed order, ahead of the
                // contextual tabs that were kept.
                int insertPos = 0;
                foreach (WSRibbonTabSourceReference wsTab in ribbonWorkspace.WorkspaceRibbonRoot.WorkspaceTabs)
                {
                    RibbonContent rContext;
                    // Entries that refer to unknown groups or tabs are skipped.
                    if (RibbonContents.TryGetValue(wsTab.MenuGroup, out rContext))
                    {
                        Autodesk.Windows.RibbonTab ribbonTab = rContext.GetTab(wsTab.TabId);

                        if (ribbonTab != null)
                        {
                            // Tab List::Add
                            ribbonTab.Activated += new EventHandler(Ribbontab_Activated);
                            ribbonTab.Initializing += new EventHandler(Tab_Initializing);

                            // The tab id is the extended group-plus-tab id; LoadTabContent splits
                            // it again to find the content.
                            ribbonTab.Id = Customization.RibbonUtil.FormatId(wsTab.MenuGroup, wsTab.TabId);
                            ribbonTab.IsActive = wsTab.IsActive;
                            ribbonTab.IsVisible = wsTab.Show;

                            // AddIn Check
                            if (ribbonTab.IsVisible && ribbonTab.HasAlias(AddinsTabAlias))
                            {
                                // The add-ins tab is built at once and hidden when it ends up with
                                // no panels, so an empty add-ins tab is never shown.
                                LoadTabContent(ribbonTab);
                                if (ribbonTab.Panels.Count <= 0)
                                    ribbonTab.IsVisible = false;
                            }

                            // Check for duplicate active tabs
                            if (ribbonTab.IsActive)
                            {
                                // Only a visible tab may stay active, and a hidden tab marked
                                // active is cleared. If several visible tabs are marked active,
                                // the last one listed becomes activeTab.
                                if (ribbonTab.IsVisible)
                                {
                                    activeTab = ribbonTab;
                                }
                                else
                                {
                                    ribbonTab.IsActive = false;
                                }
                            }

                            RibbonControl.Tabs.Insert(insertPos++, ribbonTab);

                            // Floating Tabs
                            foreach (WSRibbonPanelSourceReference wsPanel in wsTab.Panels)
                            {
                                // A tab is recorded once if any of its panels floats, so its
                                // content is loaded together with the active tab's.
                                if (wsPanel.Orientation == RibbonPanelOrient.Floating)
                                {
                                    if (floatingTabs == null)
                                    {
                                        floatingTabs = new Autodesk.Windows.RibbonTabCollection();
                                    }

                                    floatingTabs.Add(ribbonTab);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (ribbonWorkspace.WorkspaceRibbonRoot != null)
            {
                RibbonControl.ShowPanelTitleInHorizontalRibbon = ribbonWorkspace.WorkspaceRibbonRoot.ShowPanelTitleInHorizontalOrientation;
                RibbonControl.ShowPanelTitleInVerticalRibbon = ribbonWorkspace.WorkspaceRibbonRoot.ShowPanelTitleInVerticalOrientation;
                RibbonControl.AutoHideMode = RibbonUtil.ConvertRibbonAutoHideMode(ribbonWorkspace.WorkspaceRibbonRoot.AutoHideMode);
            }

            // The minimum size is zero when the ribbon auto-hides, is docked top or bottom, or
            // floats; a side-docked ribbon that does not auto-hide gets kVerticalMinWidth. The
            // same rule appears in RibbonControl_AutoHideModeChanged and
            // RibbonPaletteSet_DockStateChanged.
            if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None ||
                Dock == DockSides.Top ||
                Dock == DockSides.Bottom ||
                Dock == DockSides.None)
            {
                MinimumSize = new System.Drawing.Size(0, 0);
            }
            else
            {
                MinimumSize = new System.Drawing.Size(kVerticalMinWidth, 0);
            }

            // Sets or clears only the name-editable bit and keeps the other style bits.
            Style = RibbonControl.AutoHideMode != RibbonAutoHideMode.None ? (PaletteSetStyles)((int)Style | kNameEditableStyle) :
                                                                            (PaletteSetStyles)((int)Style & ~kNameEditableStyle);
            if (ribbonWorkspace.WorkspaceRibbonRoot != null)
                RibbonControl.LockMode = RibbonUtil.ConvertRibbonLockModes(ribbonWorkspace.WorkspaceRibbonRoot.LockMode);

            // Falls back to the first tab only if that tab is visible; otherwise no tab is made
            // active here.
            if (activeTab != null)
            {
                RibbonControl.ActiveTab = activeTab;
            }
            else if (RibbonControl.Tabs != null &&
                     RibbonControl.Tabs.Count > 0 &&
                     RibbonControl.Tabs[0].IsVisible)
            {
                RibbonControl.ActiveTab = RibbonControl.Tabs[0];
            }

            // Content for the active tab and for tabs with floating panels is built now; the other
            // tabs wait for Tab_Initializing or activation.
            if (RibbonControl.ActiveTab != null)
            {
                LoadTabContent(RibbonControl.ActiveTab);

                if (floatingTabs != null)
                {
                    foreach (Autodesk.Windows.RibbonTab floatingTab in floatingTabs)
                    {
                        LoadTabContent(floatingTab);
                    }
                }
            }

            // Activation events resume before Loaded is raised.
            mbIgnoreActivateEvent = false;
            if (Loaded != null)
            {
                Loaded(this, new EventArgs());
            }

            // From now on, every later ApplyWorkspace call raises Unloading first.
            mbLoaded = true;
            if (RibbonTabBkgRendering)
                mRibbonControl.StartBackgroundTabRendering();
        }

        /// <summary>
        /// Shortcut that allows newly revealed tabs.
        /// </summary>
        private void UpdateContextualTabs(Rule.TriggerCondition trigger, bool bFromDoubleClick)
        {
            UpdateContextualTabs(trigger, bFromDoubleClick, true);
        }

        /// <summary>
        /// Evaluates the rules for the trigger and compares the returned tab ids with the ribbon's
        /// tabs. Visible contextual tabs that are no longer listed are hidden, and listed hidden
        /// contextual tabs are revealed when bAddVisibleTabs is true. A listed non-contextual tab
        /// is activated for a while, and the previously active tab is restored once it drops out of
        /// the list. An evaluator exception counts as an empty result, which hides every visible
        /// contextual tab.
        /// </summary>
        private void UpdateContextualTabs(Rule.TriggerCondition trigger, bool bFromDoubleClick, bool bAddVisibleTabs)
        {
            // A RIBBONCONTEXTSELECT of 1 honours selection on every selection trigger, and 2
            // honours it only for updates that come from a double click; any other value never
            // sets bCheckSelection. Example: value 2, bFromDoubleClick true and a trigger
            // containing Selection make both bDoubleClick and bCheckSelection true.
            short dblclk = (short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["RIBBONCONTEXTSELECT"].Value;

            bool bCheckSelection = false;
            bool bDoubleClick = (dblclk == 2) ? bFromDoubleClick : false;
            if (dblclk == 1 || bDoubleClick)
            {
                bCheckSelection = ((trigger & Rule.TriggerCondition.Selection) != 0);
            }

            if (RibbonContent.ContextualTabEvaluator == null)
            {
                return;
            }

            ICollection<string> tabs = null;

            try
            {
                tabs = RibbonContent.ContextualTabEvaluator.Evaluate(trigger);
            }
            catch (System.Exception)
            {
                tabs = new List<string>();
            }

            Collection<Autodesk.Windows.RibbonTab> revealTabs = new Collection<Autodesk.Windows.RibbonTab>();
            Collection<Autodesk.Windows.RibbonTab> removeTabs = new Collection<Autodesk.Windows.RibbonTab>();

            // Each ribbon tab is classified once. Removals and reveals are collected first and
            // applied after the loop, so the tab collection is not changed while it is being
            // enumerated.
            foreach (Autodesk.Windows.RibbonTab tab in mRibbonControl.Tabs)
            {
                bool found = tabs.Contains(tab.Id);

                if (tab.IsVisible)
                {
                    if (tab.IsContextualTab)
                    {
                        // A visible contextual tab that is no longer returned is hidden. One that
                        // is still returned is shown again only when selection counts and the tab
                        // is not already active.
                        if (!found)
                        {
                            removeTabs.Add(tab);
                        }
                        else if (bCheckSelection)
                        {
                            if (!tab.IsActive)
                            {
                                if (bAddVisibleTabs)
                                {
                                    revealTabs.Add(tab);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-contextual tab returned by the rules is activated only while no
                        // other tab is activated this way. The tab that was active before it is
                        // remembered in mLastActivatedRibbonTab.
                        if (found)
                        {
                            if (!tab.IsActive &&
                                string.IsNullOrEmpty(mActivatedRibbonTab))
                            {
                                foreach (Autodesk.Windows.RibbonTab mergeTab in mRibbonControl.Tabs)
                                {
                                    if (mergeTab.IsActive)
                                    {
                                        mLastActivatedRibbonTab = mergeTab.Id;
                                        break;
                                    }
                                }
                                tab.IsActive = true;
                                mActivatedRibbonTab = tab.Id;
                            }

                            if (!string.IsNullOrEmpty(mActivatedRibbonTab) &&
                                tab.Id == mActivatedRibbonTab)
                            {
                                tabs.Remove(tab.Id); // To ensure the tab won't be merged in later in the code.
                                if (revealTabs.Contains(tab))
                                    revealTabs.Remove(tab);  // Reveal tabs is not intended for merge contextual tab 
                            }
                        }
                        else
                        {
                            // When the rule-activated non-contextual tab is no longer returned, it
                            // is deactivated and the tab remembered before it is activated again.
                            // Both ids are then cleared, so the next match starts afresh.
                            if (!string.IsNullOrEmpty(mActivatedRibbonTab) &&
                                tab.Id == mActivatedRibbonTab)
                            {
                                if (tab.IsActive)
                                {
                                    tab.IsActive = false;
                                }
                                if (!string.IsNullOrEmpty(mLastActivatedRibbonTab))
                                {
                                    foreach (Autodesk.Windows.RibbonTab mergeTab in mRibbonControl.Tabs)
                                    {
                                        if (mergeTab.Id == mLastActivatedRibbonTab)
                                        {
                                            mergeTab.IsActive = true;
                                            break;
                                        }
                                    }
                                }
                                mLastActivatedRibbonTab = null;
                                mActivatedRibbonTab = null;
                            }
                        }
                    }
                }
                else if (bAddVisibleTabs && tab.IsContextualTab)
                {
                    // Hidden contextual tabs returned by the rules are revealed only when reveals
                    // are allowed; OnSelectionChanged disallows them while a command is running.
                    if (found)
                    {
                        revealTabs.Add(tab);
                    }
                }
            }

            // Listeners see both lists before any tab changes state.
            if (ContextualTabDisplayed != null)
            {
                if (revealTabs.Count > 0 || removeTabs.Count > 0)
                {
                    ContextualTabDisplayed(this, new ContextualTabEventArgs(revealTabs, removeTabs));
                }
            }

            foreach (Autodesk.Windows.RibbonTab rs in removeTabs)
            {
                RibbonControl.HideContextualTab(rs);
            }

            // At most one revealed tab is activated per call. It is the first tab that is not
            // merged, qualifies because selection counts or its rule asks for activation, and is
            // either hidden or being revealed by a double click.
            bool activated = false;

            foreach (Autodesk.Windows.RibbonTab sc in revealTabs)
            {
                bool activate = false;

                if (!activated)
                {
                    // Activate this merge tab
                    if (bCheckSelection ||
                        mActivateContextualTabs.Contains(sc.Id))
                    {
                        if (!sc.IsMergedContextualTab)
                        {
                            if (bDoubleClick || !sc.IsVisible)
                            {
                                activate = true;
                                activated = true;
                            }
                        }
                    }
                }
                // Merged contextual tabs that still have no panels are filled before
                // ShowContextualTab is called.
                if (sc.IsMergedContextualTab && sc.Panels.Count <= 0)
                {
                    LoadTabContent(sc);
                }
                RibbonControl.ShowContextualTab(sc, sc.IsMergedContextualTab, activate);
            }
        }

        /// <summary>
        /// Builds panels for every tab that has none, taking contextual tabs only when asked;
        /// LoadTabContent returns at once for tabs that already have panels.
        /// </summary>
        internal void LoadTabContents(bool bLoadContextual)
        {
            foreach (Autodesk.Windows.RibbonTab tab in RibbonControl.Tabs)
            {
                if (!tab.IsContextualTab || bLoadContextual)
                    LoadTabContent(tab);
            }
        }

        /// <summary>
        /// The dark color theme maps to the dark ribbon theme and every other theme to the light
        /// one; nothing happens while the control does not exist.
        /// </summary>
        private void SetTheme()
        {
            if (RibbonControl == null)
                return;

            ComponentManager.CurrentTheme = ActiveThemeColor.CurrentTheme == ColorThemeEnum.eColorThemeDark ?
                                                                                                Autodesk.Internal.Windows.Themes.Dark :
                                                                                                Autodesk.Internal.Windows.Themes.Light;
        }
               
        /// <summary>
        /// Resize the PaletteSet to match the height and width of the Ribbon Control.
        /// </summary>
        public void ResizeControl()
        {
            // For a vertical ribbon, the palette width is sized around the ribbon: auto-hide
            // shrinks it, and leaving auto-hide restores the width remembered before. For a
            // horizontal ribbon, only the height is set. A Width of 0 in mOriginalSize and
            // mDockedOriginalSize means nothing is remembered.
            if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Vertical)
            {
                System.Windows.Size floatingSize;
                if (Dock != DockSides.None)
                {
                    // Without the docked-snappable style bit the palette size is left alone. The
                    // ribbon width follows the palette width, or is NaN (automatic) while
                    // auto-hiding, and the method returns without re-docking or recalculating the
                    // layout.
                    if (((int)Style & kDockedSnappableStyle) == 0)
                    {
                        if ( RibbonControl.AutoHideMode == RibbonAutoHideMode.None )
                            RibbonControl.Width = DeviceIndependentSize.Width;
                        else
                            RibbonControl.Width = double.NaN;
                        return;
                    }
                    else
                    {
                        if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None)
                            RibbonControl.Width = double.NaN;

                        floatingSize = DeviceIndependentSize;
                        // When docked and auto-hiding, the palette width shrinks to the ribbon's
                        // actual width. The docked size before the first shrink is kept for a
                        // later restore and for RibbonPaletteSet_Saving.
                        if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None)
                        {
                            floatingSize.Width = RibbonControl.ActualWidth;
                            if (mDockedOriginalSize.Width == 0)
                            {
                                mDockedOriginalSize = DeviceIndependentSize;
                            }
                        }
                        else
                        {
                            // We want to restore size from auto hide
                            if (mDockedOriginalSize.Width != 0)
                            {
                                floatingSize.Width = mDockedOriginalSize.Width;
                            }
                            // Cleared after the restore, so the next switch to auto-hide records
                            // the size current at that time.
                            mDockedOriginalSize.Width = 0;
                        }

                        DeviceIndependentSize = floatingSize;
                    }
                }
                else
                {
                    // Remove the dock bar and palette set edges from the size
                    System.Windows.Size contentSize = DeviceIndependentSize;
                    // contentSize is the palette size minus PaletteSize, clamped at zero, and its
                    // width is added to the ribbon width below. Example: a palette 300 wide with a
                    // PaletteSize 260 wide gives 40, so a ribbon 60 wide while auto-hiding gives a
                    // floating width of 100.
                    contentSize.Width = Math.Max(contentSize.Width - PaletteSize.Width, 0);
                    contentSize.Height = Math.Max(contentSize.Height - PaletteSize.Height, 0);

                    if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None)
                    {
                        RibbonControl.Width = double.NaN;
                        RibbonControl.InvalidateVisual();
                    }

                    floatingSize = DeviceIndependentSize;
                    if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None)
                    {
                        floatingSize.Width = RibbonControl.ActualWidth + contentSize.Width;
                        // As in the docked case, the size before the first auto-hide shrink is
                        // remembered only once.
                        if (mOriginalSize.Width == 0)
                        {
                            mOriginalSize = DeviceIndependentSize;
                        }
                    }
                    else
                    {
                        // We want to restore size from auto hide
                        if (mOriginalSize.Width != 0)
                        {
                            floatingSize.Width = mOriginalSize.Width;
                        }
                        mOriginalSize.Width = 0;
                    }

                    DeviceIndependentSize = floatingSize;
                }
            }
            else
            {
                var size = DeviceIndependentSize;

                // The palette height becomes the ribbon's actual height plus the file tab height
                // when that control is visible, and the width is untouched. Example: a ribbon 150
                // high with visible file tabs 30 high gives 180.
                size.Height = RibbonControl.ActualHeight +
                              ((DocumentSwitchControl != null) && (DocumentSwitchControl.Visibility == Visibility.Visible) ? DocumentSwitchControl.Height : 0);

                DeviceIndependentSize = size;
            }

            // Assigning Dock from DockEnabled docks the palette again on its current side, so the
            // dock site picks up the new size.
            if (Dock != DockSides.None)
            {
                Dock = DockEnabled;
            }

            // Lays out the dock site again after any size change.
            RecalculateDockSiteLayout();
        }

        /// <summary>
        /// Requests a resize instead of doing it inline. If no command is running, or only the text
        /// editor is active, it posts WM_RESIZE_RIBBON, and WndProc calls ResizeControl later.
        /// During a command the request is deferred to the idle handler through mbResizeOnIdle.
        /// Nothing happens while the ribbon has no presentation source.
        /// </summary>
        private void PostResizeMessage()
        {
            PresentationSource ps = PresentationSource.FromVisual(RibbonControl);
            if (ps != null)
            {
                Acade.Document doc = Acade.Application.DocumentManager.MdiActiveDocument;
                bool bTextEditorActive = Autodesk.AutoCAD.Internal.Utils.IsTextEditorActive();
                bool bInCommand = doc != null && doc.Editor != null && !doc.Editor.IsQuiescent && !bTextEditorActive;
                if (!bInCommand)
                    Win32.PostMessage(Handle, WM_RESIZE_RIBBON, IntPtr.Zero, IntPtr.Zero);

                else
                    mbResizeOnIdle = true;
            }
        }

        /// <summary>
        /// True only when keyboard focus is inside the ribbon's HWND source and the focused element
        /// is a text box. A ribbon that is not yet connected to an HWND source gives false.
        /// </summary>
        private bool HandleKeepFocus(Visual rootVisual)
        {
            HwndSource rootHwnd = (HwndSource)PresentationSource.FromVisual(rootVisual);
            if (rootHwnd == null)
                return false;

            IKeyboardInputSink mKisWrapper = rootHwnd;
            if (!mKisWrapper.HasFocusWithin())
                return false;

            TextBoxBase textBox = Keyboard.FocusedElement as TextBoxBase;
            if (textBox == null)
                return false;

            return true;
        }

        #region events
        /// <summary>
        /// Delegate type used to hand a parameterless lambda to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void EndTabSwitch();

        /// <summary>
        /// Forwarding override that adds no behaviour of its own.
        /// </summary>
        public override bool Visible
        {
            set
            {
                base.Visible = value;
            }
            get
            {
                return base.Visible;
            }
        }

        /// <summary>
        /// Ignored while ApplyWorkspace rebuilds the tabs. Otherwise it marks the start of a tab
        /// switch for the performance provider and queues the matching end mark at Loaded priority
        /// on the current dispatcher. The end mark thus runs after higher-priority layout and
        /// render work. It then builds the tab's panels if needed, and resets the ribbon height
        /// when RIBBONDOCKEDHEIGHT is 0.
        /// </summary>
        private void Ribbontab_Activated(object sender, EventArgs e)
        {
            if (mbIgnoreActivateEvent)
            {
                return;
            }

            Autodesk.Windows.RibbonTab tab = sender as Autodesk.Windows.RibbonTab;
            PERF_PROVIDER_AUTOCAD.EventWriteStartRibbonTabSwitchEvent(tab.Name);

            Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Loaded,
                // Stop Performance Counter
                (EndTabSwitch)(() => { PERF_PROVIDER_AUTOCAD.EventWriteEndRibbonTabSwitchEvent(tab.Name); }));

            LoadTabContent(tab);

            short height = (short)Acade.Application.UIBindings.SystemVariables["RIBBONDOCKEDHEIGHT"].Value;
            if (height == 0)
            {
                RibbonControl.ResetHeight();
            }
        }

        /// <summary>
        /// Builds a tab's panels once. It returns at once if the tab already has panels, or when
        /// the group, content or tab source of its id cannot be resolved. Panels listed in the tab
        /// source are created first. Without a current workspace layout, or for a contextual tab,
        /// they are added in source order.
        /// </summary>
        private void LoadTabContent(Autodesk.Windows.RibbonTab ribbonTab)
        {
            if (ribbonTab == null)
                return;

            if (ribbonTab.Panels.Count > 0)
                return;

            string menuGroup, refAlias;

            Customization.RibbonUtil.SplitId(ribbonTab.Id, out menuGroup, out refAlias);
            RibbonContent rContent;
            if (!RibbonContents.TryGetValue(menuGroup, out rContent))
                return;

            Customization.RibbonTabSource tabSource = rContent.GetTabElement(refAlias) as Customization.RibbonTabSource;

            if (tabSource == null)
                return;

            Collection<Autodesk.Windows.RibbonPanel> contextual = new Collection<Autodesk.Windows.RibbonPanel>();
            foreach (RibbonPanelSourceReference rpSource in tabSource.Items)
            {
                Autodesk.Windows.RibbonPanel rPanel = LoadPanelContent(rContent, rpSource);
                if (rPanel != null)
                {
                    contextual.Add(rPanel);
                }
            }

            // Despite its name, the contextual collection holds the candidate panels from the tab
            // source, for every kind of tab.
            if (mCurrWorkspace == null || mCurrWorkspace.WorkspaceRibbonRoot == null || ribbonTab.IsContextualTab)
            {
                foreach (Autodesk.Windows.RibbonPanel addPanel in contextual)
                {
                    ribbonTab.Panels.Add(addPanel);
                }
            }
            else
            {
                // Find panel layout
                WSRibbonTabSourceReference panelSource = null;
                // With a workspace layout, the workspace entry whose extended id equals the tab id
                // gives the panel order and placement.
                foreach (WSRibbonTabSourceReference ts in mCurrWorkspace.WorkspaceRibbonRoot.WorkspaceTabs)
                {
                    // Look for the matching id in the workspace settings
                    if (0 == string.Compare(ribbonTab.Id, Customization.RibbonUtil.FormatId(ts.MenuGroup, ts.TabId)))
                    {
                        panelSource = ts;
                        break;
                    }
                }

                if (panelSource != null)
                {
                    // Each workspace panel reuses a source panel with the matching UID, or is
                    // loaded from the workspace reference, which can name a panel from another
                    // group. Placed panels leave the candidate list, and whatever remains is
                    // appended after them.
                    foreach (WSRibbonPanelSourceReference wsPanelSource in panelSource.Panels)
                    {
                        Autodesk.Windows.RibbonPanel rPanel = null;

                        // Look through contextual first
                        foreach (Autodesk.Windows.RibbonPanel ctPanel in contextual)
                        {
                            string panelName = Customization.RibbonUtil.ExtractId(wsPanelSource.PanelId);
                            if (0 == string.Compare(ctPanel.UID, panelName))
                            {
                                rPanel = ctPanel;
                                break;
                            }
                        }
                        if (rPanel == null)
                        {
                            rPanel = LoadPanelContent(rContent, wsPanelSource);
                            if (rPanel != null)
                            {
                                contextual.Add(rPanel);
                            }
                        }
                        if (rPanel != null)
                        {
                            // Add it
                            ribbonTab.Panels.Add(rPanel);
                            // Floating state, visibility, initial position and floating group
                            // settings come from the workspace. The single PanelResizeOrder value
                            // drives all four resize priorities.
                            rPanel.IsFloating = wsPanelSource.Orientation == RibbonPanelOrient.Floating;
                            rPanel.IsVisible = wsPanelSource.Show;
                            rPanel.InitialFloatingLocation = new Point(wsPanelSource.XCoordinate, wsPanelSource.YCoordinate);
                            if (rPanel.IsFloating)
                            {
                                rPanel.FloatingGroup = wsPanelSource.FloatingGroup;
                                rPanel.FloatingOrder = wsPanelSource.FloatingOrder;
                                rPanel.FloatingOrientation = wsPanelSource.FloatingOrientation == Customization.Orientation.Horizontal ? System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
                            }
                            rPanel.CollapseItemPriority = rPanel.ResizeItemWidthPriority = rPanel.HideTextPriority =
                                rPanel.ChangeImageSizePriority = wsPanelSource.PanelResizeOrder;
                            // Removing the panel here keeps the appended leftovers from
                            // duplicating panels that were already placed.
                            contextual.Remove(rPanel);
                        }
                    }
                    foreach(Autodesk.Windows.RibbonPanel addPanel in contextual)
                    {
                        ribbonTab.Panels.Add(addPanel);
                    }
                }
            }
            // If no workspace entry matched the tab, nothing was added above, so the source panels
            // are added here unchanged.
            if (ribbonTab.Panels.Count <= 0 && contextual.Count > 0)
            {
                // Add any panels not in workspace in anyway
                foreach (Autodesk.Windows.RibbonPanel addPanel in contextual)
                {
                    ribbonTab.Panels.Add(addPanel);
                }
            }
        }

        /// <summary>
        /// Creates a panel for a tab-source or workspace panel reference; any other element type
        /// returns null. The id is looked up first in the given content. If it is absent there, the
        /// id is split into group and alias and looked up in that group's content, so references
        /// can cross menu groups. The panel UID is the full reference id, and only tab-source
        /// references carry a resize style.
        /// </summary>
        private Autodesk.Windows.RibbonPanel LoadPanelContent<T>(RibbonContent content, T refElement) where T : CustomizationElement
        {
            if (!(refElement is RibbonPanelSourceReference) && !(refElement is WSRibbonPanelSourceReference))
                return null;

            string panelId = (refElement is RibbonPanelSourceReference) ?
                                               (refElement as RibbonPanelSourceReference).PanelId :
                                               (refElement as WSRibbonPanelSourceReference).PanelId;

            if (string.IsNullOrEmpty(panelId))
                return null;

            Autodesk.Windows.RibbonPanel rPanel = null;
            Autodesk.Windows.RibbonPanelSource rpSource = null;
            Customization.RibbonPanelSource ps = content.GetRibbonPanelElement(panelId) as Customization.RibbonPanelSource;
            if (ps != null)
            {
                rpSource = RibbonContent.CreateRibbonPanelSource(ps, content.MenuGroupName, content.FileName, content.MenuGroupData);
            }
            else
            {
                string menuGroup, refAlias;
                Customization.RibbonUtil.SplitId(panelId, out menuGroup, out refAlias);
                if (string.IsNullOrEmpty(menuGroup) || string.IsNullOrEmpty(refAlias))
                    return null;

                RibbonContent rContent;
                if (!RibbonContents.TryGetValue(menuGroup, out rContent))
                    return null;

                ps = rContent.GetRibbonPanelElement(refAlias) as Customization.RibbonPanelSource;

                if (ps == null)
                    return null;

                rpSource = RibbonContent.CreateRibbonPanelSource(ps, rContent.MenuGroupName, rContent.FileName, rContent.MenuGroupData);
            }

            if (rpSource == null)
                return null;

            rPanel = new Autodesk.Windows.RibbonPanel();
            rPanel.Source = rpSource;
            rPanel.UID = panelId;
            if (refElement is RibbonPanelSourceReference)
                rPanel.ResizeStyle = RibbonUtil.ConvertRibbonPanelResizeStyle((refElement as RibbonPanelSourceReference).ResizeStyle);
            rPanel.IsVisible = true;
            return rPanel;
        }

        // Fires off whenever the selections change
        private void OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // While any command is active, selection changes may hide contextual tabs but never
            // reveal new ones.
            bool noActiveCommand = string.IsNullOrEmpty(Acade.Application.UIBindings.ActiveCommands.AllCommands);
            UpdateContextualTabs(Rule.TriggerCondition.Selection, false, noActiveCommand);}

        // Fires off whenever sys variables change
        private void OnSystemVariableChanged(object sender, PropertyChangedEventArgs e)
        {
            // A docked ribbon applies RIBBONDOCKEDHEIGHT again. Every system variable change also
            // re-evaluates the variable-triggered rules.
            if (e.PropertyName == "RIBBONDOCKEDHEIGHT" && DockState == RibbonDock.Docked)
            {
                UpdateDockedRibbonHeight();
            }
            UpdateContextualTabs(Rule.TriggerCondition.SystemVariable, false);
        }

        /// <summary>
        /// Double clicks re-evaluate the selection rules with the double-click flag, which matters
        /// when RIBBONCONTEXTSELECT is 2.
        /// </summary>
        private void OnBeginDoubleClick(object sender, BeginDoubleClickEventArgs e)
        {
            UpdateContextualTabs(Rule.TriggerCondition.Selection, true);
        }

        private void OnVisibleChanged()
        {
            EventArgs e = new EventArgs();

            if (VisibleChanged != null)
                VisibleChanged(this, e);
        }

        /// <summary>
        /// Detaches the handlers attached in RibbonControl_Loaded, and also the Loaded handler
        /// attached in Initialize.
        /// </summary>
        private void RibbonControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mRibbonControl != null)
            {
                mRibbonControl.Loaded -= new RoutedEventHandler(RibbonControl_Loaded);
                mRibbonControl.Unloaded -= new RoutedEventHandler(RibbonControl_Unloaded);
                mRibbonControl.SizeChanged -= new SizeChangedEventHandler(RibbonControl_SizeChanged);
                mRibbonControl.AutoHideModeChanged -= new EventHandler(RibbonControl_AutoHideModeChanged);
                mRibbonControl.ContextMenuOpened -= new EventHandler<RibbonContextMenuEventArgs>(RibbonControl_ContextMenuOpened);
                mRibbonControl.ContextMenuClosed -= new EventHandler<RibbonContextMenuEventArgs>(RibbonControl_ContextMenuClosed);
            }
        }

        /// <summary>
        /// Attaches the size, auto-hide and context menu handlers once the control is in the visual
        /// tree.
        /// </summary>
        private void RibbonControl_Loaded(object sender, RoutedEventArgs e)
        {
            mRibbonControl.Unloaded += new RoutedEventHandler(RibbonControl_Unloaded);
            mRibbonControl.SizeChanged += new SizeChangedEventHandler(RibbonControl_SizeChanged);
            mRibbonControl.AutoHideModeChanged += new EventHandler(RibbonControl_AutoHideModeChanged);
            mRibbonControl.ContextMenuOpened += new EventHandler<RibbonContextMenuEventArgs>(RibbonControl_ContextMenuOpened);
            mRibbonControl.ContextMenuClosed += new EventHandler<RibbonContextMenuEventArgs>(RibbonControl_ContextMenuClosed);
        }

        /// <summary>
        /// Publishes visibility through RIBBONSTATE as 1 or 0; the clean-screen logic reads it
        /// back.
        /// </summary>
        private void SetRibbonState(bool value)
        {
            Variable ribbonStateVar = SystemObjects.Variables["RIBBONSTATE"];
            ribbonStateVar.Value = ((value) ? (short)1 : (short)0);
        }

        #region ContextMenu::Customization
        /// <summary>
        /// Set when closing the last document hid the ribbon. DocumentManager_DocumentActivated
        /// shows the ribbon again, and RibbonTabBkgRendering returns false while this is set.
        /// </summary>
        bool mbRestoreRibbon = false;
        /// <summary>
        /// Whether the ribbon was open when clean-screen mode turned on, so leaving that mode can
        /// reopen it. RibbonPaletteSet_PaletteSetShowDockBar also sets and clears it.
        /// </summary>
        bool m_bRibbonWasVisible = false;
        /// <summary>
        /// Keeps palette focus while a ribbon context menu is open, and adds this class's entries
        /// when a menu exists.
        /// </summary>
        private void RibbonControl_ContextMenuOpened(object sender, RibbonContextMenuEventArgs e)
        {
            base.KeepFocus = true;
            if (e.ContextMenu == null)
                return;

            CustomizeContextMenu(sender, e);
        }

        /// <summary>
        /// Releases the kept focus, and for a docked ribbon that is not auto-hiding, applies the
        /// configured docked height again.
        /// </summary>
        private void RibbonControl_ContextMenuClosed(object sender, RibbonContextMenuEventArgs e)
        {
            base.KeepFocus = false;

            if (RibbonControl.Dock == Autodesk.Internal.Windows.RibbonDock.Docked && RibbonControl.CurrentAutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.None)
            {
                UpdateDockedRibbonHeight();
            }
        }

        /// <summary>
        /// Adds tool palette group entries and docking entries to a tab's context menu. Existing
        /// entries are found by their localized headers and only updated, while the group submenu
        /// is rebuilt on each opening. Throws when the event arguments or the menu are missing.
        /// </summary>
        private void CustomizeContextMenu(object sender, RibbonContextMenuEventArgs e)
        {
            if (e == null || e.ContextMenu == null)
                throw new ArgumentNullException("e.ContextMenu");

            if (e.Target == Autodesk.Internal.Windows.RibbonContextMenuTarget.RibbonTab)
            {
                Separator separator;
                System.Windows.Controls.MenuItem item;

                Autodesk.Windows.RibbonTab tab = e.Tab;
                if (tab != null)
                {
                    // Tool Pallette Group Menu
                    System.Windows.Controls.MenuItem miActivate = null;

                    // Tool Pallette Group ContextMenu::Activate
                    miActivate = FindMenuItem(e.ContextMenu, ResxResource.GetString("RibbonMenuActivateToolPaletteGroup"));
                    // The Activate entry goes first in the menu, and its target tab is refreshed
                    // on every opening.
                    if (miActivate == null)
                    {
                        miActivate = new System.Windows.Controls.MenuItem();
                        miActivate.Header = ResxResource.GetString("RibbonMenuActivateToolPaletteGroup");
                        miActivate.Click += new RoutedEventHandler(RibbonMenuActivateToolPaletteGroup_Click);

                        e.ContextMenu.Items.Insert(0, miActivate);
                    }
                    miActivate.CommandParameter = tab;

                    System.Windows.Controls.MenuItem miToolPaletteGroup = null;
                    // Find Existing Menu
                    miToolPaletteGroup = FindMenuItem(e.ContextMenu, ResxResource.GetString("RibbonMenuToolPaletteGroup"));
                    if (miToolPaletteGroup == null)
                    {
                        miToolPaletteGroup = new System.Windows.Controls.MenuItem();
                        miToolPaletteGroup.Header = ResxResource.GetString("RibbonMenuToolPaletteGroup");
                        // The group submenu goes second and a separator third; both are appended
                        // instead when the menu is shorter.
                        if (e.ContextMenu.Items.Count > 1)
                        {
                            e.ContextMenu.Items.Insert(1, miToolPaletteGroup);
                        }
                        else
                        {
                            e.ContextMenu.Items.Add(miToolPaletteGroup);
                        }

                        // Separator
                        separator = new Separator();
                        if (e.ContextMenu.Items.Count > 2)
                        {
                            e.ContextMenu.Items.Insert(2, separator);
                        }
                        else
                        {
                            e.ContextMenu.Items.Add(separator);
                        }
                    }

                    if (miToolPaletteGroup != null)
                    {
                        string currTpg = null;
                        if (mCurrWorkspace != null)
                        {
                            currTpg = mCurrWorkspace.GetToolPaletteGroup(tab.Id);
                        }

                        System.Windows.Controls.MenuItem item1;

                        StringCollection tpgDir;
                        // Lists the tool palette groups. When none are returned but the tab has a
                        // current group, that group alone is offered.
                        Autodesk.AutoCAD.Internal.Utils.GetToolPaletteGroups("ToolPaletteScheme", out tpgDir);

                        int i = 0;
                        bool tpgFound = false;

                        // Check if Tool Palette has been created
                        if (tpgDir == null && !string.IsNullOrEmpty(currTpg))
                        {
                            tpgDir = new StringCollection();
                            tpgDir.Add(currTpg);
                        }

                        miToolPaletteGroup.Items.Clear();

                        // Add Tool Palette Group Items
                        if (tpgDir != null)
                        {
                            foreach (string tpg in tpgDir)
                            {
                                item1 = new System.Windows.Controls.MenuItem();
                                item1.Header = tpg;
                                item1.Click += new RoutedEventHandler(RibbonMenuToolPaletteGroup_Click);
                                item1.CommandParameter = tab;
                                item1.IsCheckable = true;

                                // A case-insensitive match with the tab's current group gets the
                                // check mark.
                                if (!string.IsNullOrEmpty(currTpg) && (0 == string.Compare(tpg, currTpg, true)))
                                {
                                    item1.IsChecked = true;
                                    tpgFound = true;
                                }

                                miToolPaletteGroup.Items.Add(item1);
                                ++i;
                            }

                        }

                        // Add None Option Item
                        item1 = new System.Windows.Controls.MenuItem();
                        // The None entry is tagged with kMenuItemNone and checked when no listed
                        // group matched.
                        item1.Header = ResxResource.GetString("RibbonMenuNone");
                        item1.Click += new RoutedEventHandler(RibbonMenuToolPaletteGroup_Click);
                        item1.Tag = kMenuItemNone;
                        item1.CommandParameter = tab;
                        item1.IsCheckable = true;
                        item1.IsChecked = !tpgFound;
                        
                        miToolPaletteGroup.Items.Add(item1);

                        if (miActivate != null)
                        {
                            // The Activate entry is enabled only when the tab's current group
                            // appears in the list.
                            miActivate.IsEnabled = tpgFound;
                        }
                    }
                }

                // Docking Menu
                System.Windows.Controls.MenuItem itUndock = FindMenuItem(e.ContextMenu, ResxResource.GetString("RibbonMenuUndock"));
                // Undock and Close are appended once, behind a separator; Undock is then shown
                // only while the palette is docked.
                if (itUndock == null)
                {
                    // Separator
                    separator = new Separator();
                    e.ContextMenu.Items.Add(separator);

                    item = new System.Windows.Controls.MenuItem();
                    item.Header = ResxResource.GetString("RibbonMenuUndock");
                    item.Click += new RoutedEventHandler(RibbonMenuUndock_Click);
                    itUndock = item;
                    e.ContextMenu.Items.Add(item);

                    item = new System.Windows.Controls.MenuItem();
                    item.Header = ResxResource.GetString("RibbonMenuClose");
                    item.Click += new RoutedEventHandler(RibbonMenuClose_Click);
                    e.ContextMenu.Items.Add(item);
                }

                if (itUndock != null)
                {
                    itUndock.Visibility = Dock != DockSides.None ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns the first MenuItem whose Header equals the given value, or null; separators and
        /// other item types are skipped.
        /// </summary>
        private System.Windows.Controls.MenuItem FindMenuItem(System.Windows.Controls.ContextMenu cMenu, object item)
        {
            foreach (object obj in cMenu.Items)
            {
                System.Windows.Controls.MenuItem mItem = obj as System.Windows.Controls.MenuItem;
                if (mItem != null && mItem.Header.Equals(item))
                    return mItem;
            }
            return null;
        }

        /// <summary>
        /// Stores the chosen group for the tab in the current workspace, or clears it when the None
        /// entry (tag kMenuItemNone) was clicked. Nothing is stored while there is no current
        /// workspace.
        /// </summary>
        private void RibbonMenuToolPaletteGroup_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem item = sender as System.Windows.Controls.MenuItem;
            if (item == null)
                return;

            Autodesk.Windows.RibbonTab tab = item.CommandParameter as Autodesk.Windows.RibbonTab;
            if (tab == null)
                return;

            if (mCurrWorkspace != null)
            {
                mCurrWorkspace.SetToolPalettGroup(tab.Id, (item.Tag != null && (int)item.Tag == kMenuItemNone) ? null : (string)item.Header);
            }
        }

        /// <summary>
        /// Sends a tool palette navigation command for the tab's current group. Example: the group
        /// Mechanical gives _TpNavigate _group;Mechanical;; and no group sends no command.
        /// </summary>
        private void RibbonMenuActivateToolPaletteGroup_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem item = sender as System.Windows.Controls.MenuItem;
            if (item == null)
                return;

            Autodesk.Windows.RibbonTab tab = item.CommandParameter as Autodesk.Windows.RibbonTab;
            if (tab == null)
                return;

            string currTpg = null;
            if (mCurrWorkspace != null)
            {
                currTpg = mCurrWorkspace.GetToolPaletteGroup(tab.Id);
            }
            if (string.IsNullOrEmpty(currTpg))
                return;

            string str = string.Format("_TpNavigate _group;{0};;", currTpg);
            RibbonUtil.SendStringToExecute(str, null, Autodesk.Internal.Windows.RibbonItemHost.RibbonPalette, true);
        }

        private void RibbonMenuUndock_Click(object sender, RoutedEventArgs e)
        {
            Dock = DockSides.None;
        }

        /// <summary>
        /// Sends the close-ribbon command through the ribbon palette host.
        /// </summary>
        private void RibbonMenuClose_Click(object sender, RoutedEventArgs e)
        {
            RibbonUtil.SendStringToExecute("_RibbonClose ", null, Autodesk.Internal.Windows.RibbonItemHost.RibbonPalette, true);
        }

        private void RibbonMenuCustomize_Click(object sender, RoutedEventArgs e)
        {
            RibbonUtil.SendStringToExecute("_cui ", null, Autodesk.Internal.Windows.RibbonItemHost.RibbonPalette, true);
        }

        private void RibbonMenuHelp_Click(object sender, RoutedEventArgs e)
        {
            InvokeRibbonHelp();
        }

        /// <summary>
        /// Marks the help launch type as Ribbon when CipUtils reports it is operational, then lets
        /// ComponentManager process help. If ComponentManager does not handle it, the application
        /// help opens at the Ribbon topic.
        /// </summary>
        private void InvokeRibbonHelp()
        {
             if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational())
             {
               Autodesk.AutoCAD.Internal.CipUtils.Instance().SetUaLaunchType("Ribbon");
             }

            if (!ComponentManager.ProcessHelp())
            {
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(null, "Ribbon");
            }
        }

        #endregion context menu
                
        /// <summary>
        /// When saving data, reset the width to the original width.
        /// </summary>
        private void RibbonPaletteSet_Saving(object sender, PalettePersistEventArgs e)
        {
            // Horizontal ribbons need no adjustment. For vertical ones the persisted width is the
            // pre-auto-hide width remembered for the current dock state, or the current width when
            // none is remembered (0).
            if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal)
                return;

            System.Windows.Size floatingSize = DeviceIndependentSize;

            // Set the original width back since we may have resized due to resizing the ribbon content 
            // while docked.
            if (Dock != DockSides.None)
            {
                floatingSize.Width = (mDockedOriginalSize.Width == 0) ? DeviceIndependentSize.Width : mDockedOriginalSize.Width;
            }
            else
            {
                floatingSize.Width = (mOriginalSize.Width == 0) ? DeviceIndependentSize.Width : mOriginalSize.Width;
            }

            DeviceIndependentSize = floatingSize;
        }

        /// <summary>
        /// Captures the ribbon's current layout into the current workspace and writes it to profile
        /// storage. LoadRibbon reads it back unless the customization file is newer.
        /// </summary>
        private void RibbonPaletteSet_Save(object sender, PalettePersistEventArgs e)
        {
            if (mCurrWorkspace == null)
                return;

            mCurrWorkspace.SaveWorkspace(RibbonControl);
            RibbonUtil.WriteRibbonWorkspaceData(mCurrWorkspace.WorkspaceRibbonRoot);
        }

        /// <summary>
        /// Keeps the minimum size and the name-editable style consistent with the new auto-hide
        /// mode. A vertical ribbon also gets an automatic width and a posted resize.
        /// </summary>
        private void RibbonControl_AutoHideModeChanged(object sender, EventArgs e)
        {
            if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None)
            {
                MinimumSize = new System.Drawing.Size(0, 0);
                Style = (PaletteSetStyles)((int)Style | kNameEditableStyle);
            }
            else
            {
                if (Dock == Autodesk.AutoCAD.Windows.DockSides.Top ||
                    Dock == Autodesk.AutoCAD.Windows.DockSides.Bottom ||
                    Dock == Autodesk.AutoCAD.Windows.DockSides.None)
                {
                    MinimumSize = new System.Drawing.Size(0, 0);
                }
                else
                {
                    MinimumSize = new System.Drawing.Size(kVerticalMinWidth, 0);
                }

                Style = (PaletteSetStyles)((int)Style & ~kNameEditableStyle);
            }

            if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Vertical)
            {
                RibbonControl.Width = double.NaN;
                PostResizeMessage();
            }
        }

        /// <summary>
        /// We need to resize the control in the vertical orientation to facilitate a horizontal palette bar header.
        /// </summary>
        private void RibbonControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A vertical ribbon without auto-hide is skipped, because RibbonPaletteSet_SizeChanged
            // sets its width from the palette; in every other case a resize is posted.
            if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Vertical && 
                RibbonControl.AutoHideMode == RibbonAutoHideMode.None)
            {
                return;
            }
            PostResizeMessage();
        }

        /// <summary>
        /// Applies the minimum size rule again and refreshes background rendering after the dock
        /// state changes.
        /// </summary>
        private void RibbonPaletteSet_DockStateChanged(object sender, EventArgs e)
        {
            if (RibbonControl.AutoHideMode != RibbonAutoHideMode.None ||
                Dock == DockSides.Top ||
                Dock == DockSides.Bottom ||
                Dock == DockSides.None)
            {
                MinimumSize = new System.Drawing.Size(0, 0);
            }
            else
            {
                MinimumSize = new System.Drawing.Size(kVerticalMinWidth, 0);
            }
            mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
            if (RibbonTabBkgRendering)
                mRibbonControl.StartBackgroundTabRendering();
        }

        /// <summary>
        /// Syncs the control to the palette size. The width follows when the ribbon does not
        /// auto-hide or is docked top or bottom. The height follows when the ribbon floats or is
        /// side-docked; otherwise the docked height comes from RIBBONDOCKEDHEIGHT. HostSizeChanged
        /// then reports the palette size.
        /// </summary>
        private void RibbonPaletteSet_SizeChanged(object sender, PaletteSetSizeEventArgs e)
        {
            if (RibbonControl == null)
                return;
            System.Windows.Size size = PaletteSize;

            if ((RibbonControl.AutoHideMode == RibbonAutoHideMode.None) ||
                (DockState == RibbonDock.Docked || DockState == RibbonDock.Right))
            {
                RibbonControl.Width = size.Width;
            }

            if (Dock == DockSides.None || DockEnabled == DockSides.Left || DockEnabled == DockSides.Right)
            {
                RibbonControl.Height = size.Height;
            }
            else
            {
                UpdateDockedRibbonHeight();
            }

            if (HostSizeChanged != null)
            {
                HostSizeChanged(this, new RibbonHostWindowSizeEventArgs(size));
            }

        }

        /// <summary>
        /// Moved is raised only for a docked palette whose dock side is top or bottom.
        /// </summary>
        private void RibbonPaletteSet_Moved(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            if (Dock != Autodesk.AutoCAD.Windows.DockSides.None)
            {
                if (DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Top ||
                    DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Bottom)
                {
                    RaiseMovedEvent();
                }
            }
        }

        private void RibbonPaletteSet_Help(object sender, PaletteSetHelpEventArgs e)
        {
            InvokeRibbonHelp();
        }

        /// <summary>
        /// Removes contextual tabs from the given collection, stepping the index back after each
        /// removal.
        /// </summary>
        private void RemoveContextualTabs(Autodesk.Windows.RibbonTabCollection tabs)
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                Autodesk.Windows.RibbonTab tab = tabs[i];
                if (tab.IsContextualTab)
                {
                    tabs.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// On show, maps the dock side to the control's Dock, with unmatched combinations falling
        /// back to LeftFloatingMenu. It raises DockStateChanged, defers a resize to idle unless
        /// auto roll-up is on, rebuilds the style and sets RIBBONSTATE to 1. On hide, the control
        /// is hidden and RIBBONSTATE set to 0. Other states are ignored.
        /// </summary>
        private void RibbonPaletteSet_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (RibbonControl == null)
                return;
            if (e.NewState == StateEventIndex.Show)
            {
                RibbonControl.Visibility = System.Windows.Visibility.Visible;
                if (Dock == Autodesk.AutoCAD.Windows.DockSides.None)
                {
                    RibbonControl.Dock = RibbonDock.Floating;
                }
                else if (DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Top)
                {
                    RibbonControl.Dock = RibbonDock.Docked;
                }
                else if (DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Bottom)
                {
                    RibbonControl.Dock = RibbonDock.Right;
                }
                else if (DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Left)
                {
                    RibbonControl.Dock = RibbonDock.LeftFloatingMenu;
                }
                else if (DockEnabled == Autodesk.AutoCAD.Windows.DockSides.Right)
                {
                    RibbonControl.Dock = RibbonDock.RightFloatingMenu;
                }
                else
                {
                    RibbonControl.Dock = RibbonDock.LeftFloatingMenu;
                }

                if (DockStateChanged != null)
                {
                    DockStateChanged(this, new EventArgs());
                }

                if (!AutoRollUp)
                {
                    mbResizeOnIdle = true;
                }

                // The style is rebuilt from the default on each show, so no earlier bits carry
                // over. Snappable is added when floating or docked left or right.
                int paletteSetStyle = mnDefaultPaletteSetStyle;
                if (Dock == DockSides.None)
                {
                    paletteSetStyle |= kSnappableStyle;
                }
                else if (DockEnabled == DockSides.Left ||
                         DockEnabled == DockSides.Right)
                {
                    paletteSetStyle |= kSnappableStyle;
                }

                Style = RibbonControl.AutoHideMode != RibbonAutoHideMode.None ? (PaletteSetStyles)(paletteSetStyle |
                                                                                                         kNameEditableStyle) :
                                                                                                         (PaletteSetStyles)(paletteSetStyle & ~kNameEditableStyle);

                SetRibbonState(true);
                OnVisibleChanged();
            }
            else if (e.NewState == StateEventIndex.Hide)
            {
                RibbonControl.Visibility = System.Windows.Visibility.Hidden;

                SetRibbonState(false);
                OnVisibleChanged();
            }
        }

        /// <summary>
        /// Adds ribbon entries to the palette's own context menu. While docked, two base items are
        /// removed by index, and a horizontal ribbon gets Close plus an auto-hide submenu whose
        /// check marks follow the current mode. Show Titles toggles the title setting for the
        /// current orientation. Customize appears only when the CUI command is enabled, and Help is
        /// always added.
        /// </summary>
        private void RibbonPaletteSet_PaletteAddContextMenu(object sender, PaletteAddContextMenuEventArgs e)
        {
            Autodesk.AutoCAD.Windows.MenuItem item = null;

            if (DockState != RibbonDock.Floating)
            {
                e.RemoveMenuItems.Add(kMenuIndexAutoHidePalette);
                e.RemoveMenuItems.Add(kMenuIndexSize);

                if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    // Close Menu
                    item = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuClose"));
                    item.Click += new EventHandler(RibbonMenuClose_Click);
                    e.MenuItems.Add(item);

                    // AutoHide Menu
                    item = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuAutoHide"));
                    e.MenuItems.Add(item);

                    // AutoHide::Tabs Menu
                    Autodesk.AutoCAD.Windows.MenuItem childItem = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuTabs"));
                    childItem.Checked = RibbonControl != null ? RibbonControl.AutoHideMode == RibbonAutoHideMode.Tabs : false;
                    childItem.Click += new EventHandler(RibbonMenuAutoHideTabs_Click);
                    item.MenuItems.Add(childItem);

                    // AutoHideMode::Panels Menu
                    childItem = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuPanels"));
                    childItem.Checked = RibbonControl != null ? RibbonControl.AutoHideMode == RibbonAutoHideMode.Panels : false;
                    childItem.Click += new EventHandler(RibbonMenuAutoHidePanels_Click);
                    item.MenuItems.Add(childItem);

                    // AutoHideMode::None
                    childItem = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuAutoHide_None"));
                    childItem.Checked = RibbonControl != null ? RibbonControl.AutoHideMode == RibbonAutoHideMode.None : false;
                    childItem.Click += new EventHandler(RibbonMenuAutoHideNone_Click);
                    item.MenuItems.Add(childItem);
                }
            }

            // Show Titles Menu
            item = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuShowTitles"));
            item.Checked = RibbonControl != null ? ((RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal) ? 
                                                                                                                                                                            RibbonControl.ShowPanelTitleInHorizontalRibbon : 
                                                                                                                                                                            RibbonControl.ShowPanelTitleInVerticalRibbon) : 
                                                                                                   false;
            item.Click += new EventHandler(RibbonMenuShowPanelTitle_Click);
            e.MenuItems.Add(item);

            // Separator, only when the Ribbon is floating
            if (DockState == RibbonDock.Floating)
            {
                // A blank item serves as the separator while the palette floats.
                item = new Autodesk.AutoCAD.Windows.MenuItem("");
                e.MenuItems.Add(item);
            }

            if (Autodesk.AutoCAD.Internal.Utils.IsCuiCommandEnabled)
            {
                item = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuCustomize"));
                item.Click += new EventHandler(RibbonMenuCustomizeInPaletteSet_Click);
                e.MenuItems.Add(item);
            }

            item = new Autodesk.AutoCAD.Windows.MenuItem(ResxResource.GetString("RibbonMenuHelp"));
            item.Click += new EventHandler(RibbonMenuHelpInPaletteSet_Click);
            e.MenuItems.Add(item);
        }

        /// <summary>
        /// Raises Destroy, then detaches every handler attached in Initialize and uninitializes the
        /// selection manager. Removing a handler that was never attached, such as the selection
        /// handler when no rule evaluator exists, has no effect on the event.
        /// </summary>
        private void RibbonPaletteSet_Destroy(object sender, EventArgs e)
        {
            if (Destroy != null)
            {
                Destroy(this, new EventArgs());
            }

            StateChanged -= new PaletteSetStateEventHandler(RibbonPaletteSet_StateChanged);
            SizeChanged -= new PaletteSetSizeEventHandler(RibbonPaletteSet_SizeChanged);
            DockStateChanged -= new EventHandler(RibbonPaletteSet_DockStateChanged);
            Saving -= new PalettePersistEventHandler(RibbonPaletteSet_Saving);
            Save -= new PalettePersistEventHandler(RibbonPaletteSet_Save);
            PaletteSetDestroy -= new PaletteSetDestroyEventHandler(RibbonPaletteSet_Destroy);
            PaletteAddContextMenu -= new PaletteAddContextMenuEventHandler(RibbonPaletteSet_PaletteAddContextMenu);
            PaletteSetShowDockBar -= new PaletteSetShowDockBarEventHandler(RibbonPaletteSet_PaletteSetShowDockBar);
            PaletteSetTitleBarLocationChange -= new PaletteSetTitleBarLocationChangeEventHandler(RibbonPaletteSet_PaletteSetTitleBarLocationChange);
            Help -= new PaletteSetHelpEventHandler(RibbonPaletteSet_Help);

            Acade.Application.DocumentManager.DocumentActivated -= new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            Acade.Application.DocumentManager.DocumentToBeDestroyed -= new DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
            Acade.Application.SystemVariableChanged -= new SystemVariableChangedEventHandler(AcadApplication_SystemVariableChanged);
            CuiEventManager.Instance().WorkspaceRestore -= new WorkspaceRestoreEventHandler(CuiEventManager_WorkspaceRestore);
            CuiEventManager.Instance().WorkspaceRibbonSave -= new WorkspaceRibbonSaveEventHandler(CuiEventManager_WorkspaceRibbonSave);
            CuiEventManager.Instance().LoadRibbon -= new LoadRibbonEventHandler(CuiEventManager_LoadRibbon);
            ApplicationEventManager.Instance().ApplicationMainWindowMoved -= new ApplicationMainWindowMovedEventHandler(ApplicationEventManager_ApplicationMainWindowMoved);
            Acade.Application.Idle -= new EventHandler(AcadApplication_Idle);
            Acade.Application.EnterModal -= new EventHandler(AcadApplication_EnterModal);
            Acade.Application.LeaveModal -= new EventHandler(AcadApplication_LeaveModal);
            ActiveThemeColor.Instance().ColorThemeChanged -= new ColorThemeChangedEventHandler(ActiveThemeColor_ColorThemeChanged);

            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSelectionChanged);
            Acade.Application.BeginDoubleClick -= new BeginDoubleClickEventHandler(OnBeginDoubleClick);
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables.PropertyChanged -= new PropertyChangedEventHandler(OnSystemVariableChanged);

            mSelectionManager.Uninitialize();
        }

        /// <summary>
        /// When the dock bar is hidden, remembers whether the ribbon was visible; showing the dock
        /// bar clears the flag again.
        /// </summary>
        private void RibbonPaletteSet_PaletteSetShowDockBar(object sender, PaletteShowDockBarEventArgs e)
        {
            if (e.ShowDockBar)
            {
                if (!m_bRibbonWasVisible)
                    return;

                m_bRibbonWasVisible = false;
            }
            else
            {
                m_bRibbonWasVisible = false;
                if (!Visible || RibbonControl == null)
                    return;

                m_bRibbonWasVisible = true;
            }
        }

        private void RibbonMenuClose_Click(object sender, EventArgs e)
        {
            RibbonUtil.SendStringToExecute("_RibbonClose ", null, Autodesk.Internal.Windows.RibbonItemHost.RibbonPalette, true);
        }

        private void RibbonMenuCustomizeInPaletteSet_Click(object sender, EventArgs e)
        {
            RibbonUtil.SendStringToExecute("_cui ", null, Autodesk.Internal.Windows.RibbonItemHost.RibbonPalette, true);
        }

        private void RibbonMenuHelpInPaletteSet_Click(object sender, EventArgs e)
        {
            InvokeRibbonHelp();
        }

        /// <summary>
        /// Each auto-hide menu entry only sets the mode; RibbonControl_AutoHideModeChanged then
        /// updates the style, the minimum size and the width.
        /// </summary>
        private void RibbonMenuAutoHideTabs_Click(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            RibbonControl.AutoHideMode = RibbonAutoHideMode.Tabs;
        }

        private void RibbonMenuAutoHidePanels_Click(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            RibbonControl.AutoHideMode = RibbonAutoHideMode.Panels;
        }

        private void RibbonMenuAutoHideNone_Click(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            RibbonControl.AutoHideMode = RibbonAutoHideMode.None;
        }

        /// <summary>
        /// Toggles the panel titles for the current orientation only.
        /// </summary>
        private void RibbonMenuShowPanelTitle_Click(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            if (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal)
            {
                RibbonControl.ShowPanelTitleInHorizontalRibbon = !RibbonControl.ShowPanelTitleInHorizontalRibbon;
            }
            else
            {
                RibbonControl.ShowPanelTitleInVerticalRibbon = !RibbonControl.ShowPanelTitleInVerticalRibbon;
            }
        }

        /// <summary>
        /// Brings the ribbon back when a document appears after the last one closed. The restore
        /// flag is cleared before RibbonTabBkgRendering is read, because that property returns
        /// false while the flag is set.
        /// </summary>
        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (Acade.Application.DocumentManager.Count == 1 && 
                mbRestoreRibbon)
            {
                Visible = true;
                mbRestoreRibbon = false;
                mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
                if(RibbonTabBkgRendering)
                    mRibbonControl.StartBackgroundTabRendering();
            }
        }

        /// <summary>
        /// In MDI mode (SDI 0), closing the last document hides a visible ribbon, remembers to
        /// restore it, and stops background rendering.
        /// </summary>
        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            bool SDIMode = (short)Acade.Application.GetSystemVariable("SDI") != 0;
            if (Acade.Application.DocumentManager.Count == 1 &&
                (!SDIMode && Visible))
            {
                Visible = false;
                mbRestoreRibbon = true;
                mRibbonControl.IsBackgroundTabRenderingEnabled = false;
            }
        }

        /// <summary>
        /// Ignored while navigation is active; otherwise each block reacts to one changed variable.
        /// </summary>
        private void AcadApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (NavigationUtils.IsNavActive())
                return;

            if (e.Changed &&
                e.Name == "LOCKUI")
            {
                // LOCKUI bit 0x1 locks the ribbon in place and bit 0x4 inhibits docking, and the
                // mode is rebuilt from None each time. Example: LOCKUI 5 sets both flags, while 4
                // sets only DockingInhibited.
                short lockui = (short)Acade.Application.GetSystemVariable("LOCKUI");
                mRibbonControl.LockMode = Autodesk.Internal.Windows.RibbonLockModes.None;
                if ((lockui & 0x0001) != 0)
                {
                    mRibbonControl.LockMode |= Autodesk.Internal.Windows.RibbonLockModes.LockedInPlace;
                }
                if ((lockui & 0x0004) != 0)
                {
                    mRibbonControl.LockMode |= Autodesk.Internal.Windows.RibbonLockModes.DockingInhibited;
                }
            }

            if (e.Changed &&
                e.Name == "CLEANSCREENSTATE")
            {
                // Entering clean-screen mode records whether RIBBONSTATE is 1 and, if so, closes
                // the ribbon through a command. Leaving it reopens the ribbon only if it had been
                // open and is closed now.
                bool csmode = (short)Acade.Application.GetSystemVariable("CLEANSCREENSTATE") == 1;
                if (csmode)
                {
                    bool state = (short)Acade.Application.GetSystemVariable("RIBBONSTATE") == 1;
                    if (state)
                    {
                        m_bRibbonWasVisible = true;
                    }
                    else
                    {
                        m_bRibbonWasVisible = false;
                    }
                    if (m_bRibbonWasVisible)
                    {
                        Document doc = Acade.Application.DocumentManager.MdiActiveDocument;
                        if (doc != null)
                        {
                            doc.SendStringToExecute("_.RIBBONCLOSE ", false, true, false);
                        }
                    }
                }
                else
                {
                    if (m_bRibbonWasVisible)
                    {
                        m_bRibbonWasVisible = true;
                        bool state = (short)Acade.Application.GetSystemVariable("RIBBONSTATE") == 1;
                        if (!state)
                        {
                            Document doc = Acade.Application.DocumentManager.MdiActiveDocument;
                            if (doc != null)
                            {
                                doc.SendStringToExecute("_.RIBBON ", false, true, false);
                            }
                        }
                    }
                }
            }

            if (e.Changed &&
                e.Name == "RIBBONICONRESIZE")
            {
                // Turning icon resizing on turns original image sizes off.
                bool resize = RibbonIconResize;
                Autodesk.Windows.ComponentManager.UseOriginalImageSize = !resize;
            }
            
            if (e.Changed &&
                e.Name == "FILETABSTATE")
            {
                UpdateFileTabDisplay();
            }

            //Control Tab loading
            if (e.Changed &&
                e.Name == "RIBBONBGLOAD")
            {
                // A change to RIBBONBGLOAD updates background tab rendering at once.
                mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
                if (RibbonTabBkgRendering)
                    mRibbonControl.StartBackgroundTabRendering();

            }
        }

        /// <summary>
        /// Skipped while a ribbon load waits for idle, because the idle load applies WSCURRENT
        /// itself.
        /// </summary>
        private void CuiEventManager_WorkspaceRestore(object sender, WorkspaceEventArgs e)
        {
            if (mbLoadRibbonOnIdle)
                return;

            ApplyWorkspace(e.Name);
        }

        /// <summary>
        /// Stores the current ribbon layout under the saved workspace's name. A new name gets a
        /// copy of the current workspace, while an existing name reuses the current workspace
        /// object. The layout is captured from the ribbon and handed to the customization
        /// workspace. It is then registered again under the name and made current. Nothing is done
        /// without a ribbon, a target workspace or a current workspace.
        /// </summary>
        private void CuiEventManager_WorkspaceRibbonSave(object sender, WorkspaceEventArgs e)
        {
            // Ignore custom workspace on the fly updates
            if (RibbonControl == null || e.Workspace == null)
                return;

            if (mCurrWorkspace == null)
                return;

            RibbonWorkspace ribbonLayout = null;

            if (!mWorkspaces.ContainsKey(e.Name))
            {
                ribbonLayout = new RibbonWorkspace();
                ribbonLayout.CopyFrom(mCurrWorkspace);
                mWorkspaces.Add(e.Name, ribbonLayout);
            }
            else
            {
                ribbonLayout = mCurrWorkspace;
            }

            ribbonLayout.SaveWorkspace(RibbonControl);
            if (ribbonLayout.WorkspaceRibbonRoot == null)
                return;

            e.Workspace.WorkspaceRibbonRoot = ribbonLayout.WorkspaceRibbonRoot;

            // Remove followed by Add replaces the entry, because Add throws on an existing key.
            if (mWorkspaces.ContainsKey(e.Name))
            {
                mWorkspaces.Remove(e.Name);
            }

            mWorkspaces.Add(e.Name, ribbonLayout);
            mCurrWorkspace = ribbonLayout;
        }

        /// <summary>
        /// While the ribbon is disabled, as during a modal dialog, the reload is deferred to idle.
        /// Otherwise the ribbon reloads and applies the named workspace.
        /// </summary>
        private void CuiEventManager_LoadRibbon(object sender, CuiLoadEventArgs e)
        {
            if (RibbonControl != null && (!RibbonControl.IsEnabled))
            {
                mbLoadRibbonOnIdle = true;
                return;
            }

            LoadRibbon();
            ApplyWorkspace(e.CurrentWorkspaceName);
        }

        /// <summary>
        /// Enables the ribbon again and clears the suppression flag before reading
        /// RibbonTabBkgRendering, which returns false while the flag is set.
        /// </summary>
        private void AcadApplication_LeaveModal(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;
            RibbonControl.IsEnabled = true;
            mRibbonBgLoadingSuppressed = false;
            mRibbonControl.IsBackgroundTabRenderingEnabled = RibbonTabBkgRendering;
            if (RibbonTabBkgRendering)
                mRibbonControl.StartBackgroundTabRendering();
        }

        /// <summary>
        /// Disables the ribbon and background rendering for the modal dialog; the suppression flag
        /// keeps later rendering checks false until LeaveModal runs.
        /// </summary>
        private void AcadApplication_EnterModal(object sender, EventArgs e)
        {
            if (RibbonControl == null)
                return;

            RibbonControl.IsEnabled = false;
            mRibbonControl.IsBackgroundTabRenderingEnabled = false;
            mRibbonBgLoadingSuppressed = true;
        }

        private void ActiveThemeColor_ColorThemeChanged(object sender, EventArgs e)
        {
            SetTheme();
        }

        /// <summary>
        /// Does deferred work only when a document is active, the ribbon is visible and the editor
        /// is quiescent. The work is a pending reload with WSCURRENT, a docked height update when
        /// the auto-hide mode changed since the last update, unpinning panels while rolled up, and
        /// a pending resize.
        /// </summary>
        private void AcadApplication_Idle(object sender, EventArgs e)
        {
            if (Acade.Application.DocumentManager.Count < 1)
                return;

            if (!Visible)
                return;

            Acade.Document mdiActiveDocument = Acade.Application.DocumentManager.MdiActiveDocument;

            if (mdiActiveDocument == null)
                return;

            if (!mdiActiveDocument.Editor.IsQuiescent)
                return;

            if (mbLoadRibbonOnIdle)
            {
                LoadRibbon();
                string wsName = (string)Acade.Application.GetSystemVariable("WSCURRENT");
                if (!string.IsNullOrEmpty(wsName))
                    ApplyWorkspace(wsName);

                mbLoadRibbonOnIdle = false;
            }

            if (RibbonControl != null  && 
                RibbonControl.Dock == RibbonDock.Docked &&
                RibbonControl.CurrentAutoHideMode != mPrevAutoHideMode)
            {
                UpdateDockedRibbonHeight();
            }

            // While the palette is rolled up, pinned panels of the active tab are unpinned.
            if (RolledUp &&
                RibbonControl != null &&
                RibbonControl.ActiveTab != null)
            {
                foreach (Autodesk.Windows.RibbonPanel panel in RibbonControl.ActiveTab.Panels)
                {
                    if (panel.IsPinned)
                        panel.IsPinned = false;
                }
            }

            if (mbResizeOnIdle)
            {
                ResizeControl();
                mbResizeOnIdle = false;
            }
        }

        /// <summary>
        /// Main window moves are reported as ribbon moves whatever the dock state.
        /// </summary>
        private void ApplicationEventManager_ApplicationMainWindowMoved(object sender, EventArgs e)
        {
            RaiseMovedEvent();
        }

        private void RaiseMovedEvent()
        {
            if (Moved != null)
            {
                Moved(this, new EventArgs());
            }
        }
            
        #endregion

        /// <summary>
        /// Set once the first workspace is applied; it gates Unloading and IgnoreActivateEvent.
        /// </summary>
        private bool mbLoaded = false;
        /// <summary>
        /// Resize request deferred to the idle handler; PostResizeMessage sets it during commands,
        /// and RibbonPaletteSet_StateChanged sets it on show.
        /// </summary>
        private bool mbResizeOnIdle = false;
        /// <summary>
        /// Floating palette size from before auto-hide shrank it; a Width of 0 means none is
        /// remembered.
        /// </summary>
        private System.Windows.Size mOriginalSize;
        /// <summary>
        /// Docked counterpart of mOriginalSize, with the same 0 convention.
        /// </summary>
        private System.Windows.Size mDockedOriginalSize;
        /// <summary>
        /// Workspace layouts by name, built by LoadRibbonContent and extended by
        /// CuiEventManager_WorkspaceRibbonSave.
        /// </summary>
        private Dictionary<string, RibbonWorkspace> mWorkspaces;
        /// <summary>
        /// Workspace last applied or saved; it drives the panel layout, the tool palette groups and
        /// persistence.
        /// </summary>
        private RibbonWorkspace mCurrWorkspace;
        /// <summary>
        /// Created in the constructor, initialized at the end of Initialize, and uninitialized on
        /// destroy.
        /// </summary>
        private RibbonSelectionManager mSelectionManager;
        /// <summary>
        /// Backing field of RibbonContents; GetItem reads it directly and returns null while it is
        /// unset.
        /// </summary>
        private Dictionary<string, RibbonContent> mRibbonContents;
        /// <summary>
        /// Contextual tab ids whose rule asks for activation when the tab is revealed.
        /// </summary>
        private List<string> mActivateContextualTabs;
        private List<string> mNonSelectionBasedContextualTabs;
        /// <summary>
        /// Id of the tab that was active before the rules activated a non-contextual tab; it is
        /// restored when that tab drops out.
        /// </summary>
        private string mLastActivatedRibbonTab;
        /// <summary>
        /// Id of the non-contextual tab currently activated by the rules; there is at most one at a
        /// time.
        /// </summary>
        private string mActivatedRibbonTab;
        /// <summary>
        /// True only while ApplyWorkspace rebuilds the tabs.
        /// </summary>
        private bool mbIgnoreActivateEvent = false;
        /// <summary>
        /// Reports suppression only after loading has completed, so during the first ApplyWorkspace
        /// it reads false.
        /// </summary>
        internal bool IgnoreActivateEvent
        {
            get
            {
                return mbLoaded && mbIgnoreActivateEvent;
            }
        }

        /// <summary>
        /// Forwards a host event to the ribbon control, and records the sender when no original
        /// sender is set yet, so the origin is kept when the event is raised again.
        /// </summary>
        public void OnHostEvent(object sender, HostEventArgs e)
        {
            if (e.OriginalSender == null)
            {
                e.OriginalSender = sender;
            }

            if (RibbonControl != null)
            {
                RibbonControl.RaiseEvent(e);
            }
        }

        /// <summary>
        /// Looks up an item by uid across all loaded contents and returns the first resolved match
        /// in dictionary enumeration order. It returns null for an empty uid, when no contents are
        /// loaded, or when nothing matches.
        /// </summary>
        internal Autodesk.Windows.RibbonItem GetItem(string uid)
        {
            if ((mRibbonContents == null) || (string.IsNullOrEmpty(uid)) || (mRibbonContents == null))
                return null;

            foreach (RibbonContent rContent in mRibbonContents.Values)
            {
                Customization.RibbonItem rItem = rContent.FindItem(uid);
                if (rItem != null)
                    return rContent.Resolve(rItem);
            }

            return null;
        }

        /// <summary>
        /// Set when a ribbon load arrived while the ribbon was disabled; the idle handler performs
        /// the load and clears it.
        /// </summary>
        private bool mbLoadRibbonOnIdle = false;
        /// <summary>
        /// True between EnterModal and LeaveModal; it forces RibbonTabBkgRendering to false.
        /// </summary>
        private bool mRibbonBgLoadingSuppressed = false;

        /// <summary>
        /// Applies RIBBONDOCKEDHEIGHT. A positive value becomes the panel bar minimum height with
        /// an automatic control height, and 0 or an active auto-hide makes both automatic. Example:
        /// 120 gives Height NaN and PanelBarMinHeight 120. The auto-hide mode used is recorded so
        /// the idle handler can detect a later change.
        /// </summary>
        private void UpdateDockedRibbonHeight()
        {
            short height = (short)Acade.Application.UIBindings.SystemVariables["RIBBONDOCKEDHEIGHT"].Value;
            if (RibbonControl != null)
            {
                double ribbonControlHeight = height > 0 ? height : double.NaN;

                // Need to correct Height if auto hide 
                if (RibbonControl.CurrentAutoHideMode != RibbonAutoHideMode.None)
                {
                    ribbonControlHeight = double.NaN;
                }

                if (double.IsNaN(ribbonControlHeight))
                {
                    // First Measurement
                    RibbonControl.PanelBarMinHeight = ribbonControlHeight;
                    RibbonControl.Height = ribbonControlHeight;
                }
                else
                {
                    RibbonControl.Height = double.NaN;
                    RibbonControl.PanelBarMinHeight = ribbonControlHeight;
                }

                mPrevAutoHideMode = RibbonControl.CurrentAutoHideMode;
            }
        }

        /// <summary>
        /// Auto-hide mode at the last docked height update; it starts as None.
        /// </summary>
        private Autodesk.Internal.Windows.RibbonAutoHideMode mPrevAutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode.None;
    }
    #endregion
}
