// Stand-in for the CAD host's customization (CUI) model, Autodesk.AutoCAD.Customization: the menu group,
// its ribbon tabs, panels and items, the workspaces' ribbon settings, menu macros and the few helpers the
// ribbon of 002_AutodeskAutoCAD calls. Written from those callers; objects keep what is set on them and a
// CustomizationSection keeps its file and menu group names (no CUI file is read). Not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.AutoCAD.Customization
{
    public enum RibbonButtonStyle { LargeWithText, LargeWithHorizontalText, LargeWithoutText, SmallWithText, SmallWithoutText }
    public enum RibbonSplitButtonListStyle { Icon, List, Descriptive, IconText }
    public enum RibbonSplitButtonBehavior { ButtonAndSplit, FollowCommand, CommandDropDown, LastUsed, SplitLastUsed, TrackCurrent, SplitTrackCurrent, SplitSmartDefault }
    public enum RibbonSeparatorStyle { Line, Space, Invisible }
    public enum RibbonPanelResizeStyle { None, AutoCollapse, NeverChangeImageSize, NeverHideText, NeverResize }
    public enum RibbonAutoHideMode { Never, Always, Docking, Undocking }
    [Flags]
    public enum RibbonLockModes { LockNone = 0, LockDocked = 1, LockFloating = 2, LockPlacement = 4 }
    public enum GalleryDisplayMode { SingleRow, Horizontal, Vertical, Grid, Window }
    public enum RibbonRowPanelResizeStyle { Standard, StandardMediumSmall, MediumSmall, Small, MediumSmallMedium }
    public enum RibbonFoldPanelResizeStyle { LargeMedium, MediumSmall }
    public enum RibbonFoldPanelItemSize { Small, Medium, Large }
    public enum RibbonPanelOrient { Docked, Floating }
    public enum Orientation { Horizontal, Vertical }
    public enum ContextualTabDisplayType { Full, Merged }

    public partial class CustomizationElement
    {
        public string ElementID { get; set; }
        [XmlIgnore]
        public CustomizationElement Parent { get; set; }
        [XmlIgnore]
        public CustomizationSection CustomizationSection { get; set; }
    }

    public partial class AliasCollection : Collection<string>
    {
    }

    public partial class MacroCommand
    {
        public string Name { get; set; }
        public string Command { get; set; }
    }

    public partial class MenuMacro : CustomizationElement
    {
        public MacroCommand macro { get; set; } = new MacroCommand();
    }

    public partial class RibbonItem : CustomizationElement
    {
        public RibbonItem() { }
        public RibbonItem(CustomizationElement parent) { Parent = parent; }

        public string Id { get; set; }
        public string UID { get; set; }
        public string Text { get; set; }
    }

    // The command a control runs, by its menu macro id.
    public partial class RibbonCommandReference
    {
        public string CommandID { get; set; }
        public string KeyTip { get; set; }
    }

    public partial class RibbonItemElementCollection : Collection<RibbonItem>
    {
    }

    public partial class RibbonPanelBreak : RibbonItem
    {
        public RibbonPanelBreak() { }
        public RibbonPanelBreak(CustomizationElement parent) : base(parent) { }

    }

    public partial class RibbonRow : RibbonItem
    {
        public RibbonRow() { }
        public RibbonRow(CustomizationElement parent) : base(parent) { }

        public RibbonItemElementCollection Items { get; } = new RibbonItemElementCollection();
    }

    public partial class RibbonRowPanel : RibbonItem
    {
        public RibbonRowPanel() { }
        public RibbonRowPanel(CustomizationElement parent) : base(parent) { }

        public RibbonRowPanelResizeStyle ResizeStyle { get; set; }
        public bool TopJustify { get; set; }
        public int ResizePriority { get; set; }
        public RibbonItemElementCollection Items { get; } = new RibbonItemElementCollection();
    }

    public partial class RibbonFoldPanel : RibbonRowPanel
    {
        public RibbonFoldPanel() { }
        public RibbonFoldPanel(CustomizationElement parent) : base(parent) { }

        public new RibbonFoldPanelResizeStyle ResizeStyle { get; set; }
        public RibbonFoldPanelItemSize DefaultSize { get; set; }
        public RibbonFoldPanelItemSize MinimumSize { get; set; }
        public RibbonFoldPanelItemSize MaximumSize { get; set; }
        public static bool IsValidChildType(RibbonItem item) { return !(item is RibbonFoldPanel) && !(item is RibbonRowPanel) && !(item is RibbonRow); }
    }

    public partial class RibbonControlBase : RibbonItem
    {
        public RibbonControlBase() { }
        public RibbonControlBase(CustomizationElement parent) : base(parent) { }

        public string KeyTip { get; set; }
    }

    public partial class RibbonControl : RibbonControlBase
    {
        public RibbonControl() { }
        public RibbonControl(CustomizationElement parent) : base(parent) { }

        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }
    }

    public partial class RibbonGalleryControl : RibbonControl
    {
        public RibbonGalleryControl() { }
        public RibbonGalleryControl(CustomizationElement parent) : base(parent) { }

        public GalleryDisplayMode DisplayMode { get; set; }
    }

    public partial class RibbonSeparator : RibbonControlBase
    {
        public RibbonSeparator() { }
        public RibbonSeparator(CustomizationElement parent) : base(parent) { }

        public RibbonSeparatorStyle SeparatorStyle { get; set; }
    }

    public partial class RibbonButton : RibbonControlBase
    {
        public RibbonButton() { }
        public RibbonButton(CustomizationElement parent) : base(parent) { }

        public RibbonButtonStyle ButtonStyle { get; set; }
    }

    public partial class RibbonToggleButton : RibbonButton
    {
        public RibbonToggleButton() { }
        public RibbonToggleButton(CustomizationElement parent) : base(parent) { }

    }

    public partial class RibbonCommandButton : RibbonButton
    {
        public RibbonCommandButton() { }
        public RibbonCommandButton(CustomizationElement parent) : base(parent) { }

        MenuMacro mMenuMacro;

        public string MacroID { get; set; }
        public string MenuMacroId { get { return MacroID; } set { MacroID = value; } }
        public string GroupName { get; set; }
        public string TooltipTitle { get; set; }

        public MenuMacro GetMenuMacro() { return mMenuMacro; }
        public void SetMenuMacro(MenuMacro macro) { mMenuMacro = macro; if (macro != null) MacroID = macro.ElementID; }
    }

    public partial class RibbonSplitButton : RibbonButton
    {
        public RibbonSplitButton() { }
        public RibbonSplitButton(CustomizationElement parent) : base(parent) { }

        public RibbonItemElementCollection Items { get; } = new RibbonItemElementCollection();
        public RibbonSplitButtonBehavior Behavior { get; set; }
        public RibbonSplitButtonListStyle ListStyle { get; set; }
        public bool Grouping { get; set; }
        public string TooltipTitle { get; set; }
        public string Description { get; set; }
        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
        public RibbonCommandReference Command { get; set; }
    }

    public partial class RibbonDataBoundDropDown : RibbonSplitButton
    {
        public RibbonDataBoundDropDown() { }
        public RibbonDataBoundDropDown(CustomizationElement parent) : base(parent) { }

    }

    public partial class RibbonPanelSource : CustomizationElement
    {
        public RibbonCommandReference DialogBoxLauncher { get; set; }

        public RibbonItem FindItem(string uid)
        {
            return FindItem(Items, uid);
        }

        static RibbonItem FindItem(IEnumerable items, string uid)
        {
            foreach (RibbonItem item in items)
            {
                if (item.UID == uid || item.ElementID == uid)
                    return item;
                IEnumerable children = item is RibbonRow ? ((RibbonRow)item).Items : item is RibbonRowPanel ? ((RibbonRowPanel)item).Items
                    : item is RibbonSplitButton ? (IEnumerable)((RibbonSplitButton)item).Items : null;
                RibbonItem found = children != null ? FindItem(children, uid) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        public string Text { get; set; }
        public string KeyTip { get; set; }
        public AliasCollection Aliases { get; } = new AliasCollection();
        public RibbonItemElementCollection Items { get; } = new RibbonItemElementCollection();
    }

    public partial class RibbonPanelSourceReference : RibbonItem
    {
        public RibbonPanelSourceReference() { }
        public RibbonPanelSourceReference(CustomizationElement parent) : base(parent) { }

        public string PanelId { get; set; }
        public RibbonPanelResizeStyle ResizeStyle { get; set; }
    }

    public partial class RibbonTabSource : CustomizationElement
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string KeyTip { get; set; }
        public ContextualTabDisplayType DisplayType { get; set; }
        public AliasCollection Aliases { get; } = new AliasCollection();
        public RibbonItemElementCollection Items { get; } = new RibbonItemElementCollection();
    }

    public partial class RibbonTabSelector : CustomizationElement
    {
        public string Rule { get; set; }
        public string[] Tabs { get; set; } = new string[0];
    }

    public partial class RibbonRoot : CustomizationElement
    {
        public Collection<RibbonPanelSource> RibbonPanelSources { get; } = new Collection<RibbonPanelSource>();
        public Collection<RibbonTabSource> RibbonTabSources { get; } = new Collection<RibbonTabSource>();
        public Collection<RibbonTabSelector> RibbonTabSelectors { get; } = new Collection<RibbonTabSelector>();
    }

    public partial class MenuGroup : CustomizationElement
    {
        public string Name { get; set; }
        public RibbonRoot RibbonRoot { get; set; }
    }

    public partial class WSRibbonPanelSourceReference : CustomizationElement
    {
        public string PanelId { get; set; }
        public RibbonPanelOrient Orientation { get; set; }
        public bool Show { get; set; } = true;
        public double XCoordinate { get; set; }
        public double YCoordinate { get; set; }
        public int FloatingGroup { get; set; }
        public int FloatingOrder { get; set; }
        public Orientation FloatingOrientation { get; set; }
        public int PanelResizeOrder { get; set; }
    }

    public partial class WSRibbonTabSourceReference : CustomizationElement
    {
        public string MenuGroup { get; set; }
        public string TabId { get; set; }
        public bool IsActive { get; set; }
        public bool Show { get; set; } = true;
        public string ToolPaletteGroupName { get; set; }
        public Collection<WSRibbonPanelSourceReference> Panels { get; } = new Collection<WSRibbonPanelSourceReference>();
    }

    public partial class WSRibbonRoot : CustomizationElement
    {
        public Collection<WSRibbonTabSourceReference> WorkspaceTabs { get; } = new Collection<WSRibbonTabSourceReference>();
        public bool ShowPanelTitleInHorizontalOrientation { get; set; } = true;
        public bool ShowPanelTitleInVerticalOrientation { get; set; } = true;
        public RibbonAutoHideMode AutoHideMode { get; set; }
        public RibbonLockModes LockMode { get; set; }

        public void CopyFrom(WSRibbonRoot other)
        {
            WorkspaceTabs.Clear();
            foreach (WSRibbonTabSourceReference tab in other.WorkspaceTabs)
                WorkspaceTabs.Add(tab);
            ShowPanelTitleInHorizontalOrientation = other.ShowPanelTitleInHorizontalOrientation;
            ShowPanelTitleInVerticalOrientation = other.ShowPanelTitleInVerticalOrientation;
            AutoHideMode = other.AutoHideMode;
            LockMode = other.LockMode;
        }
    }

    public partial class Workspace : CustomizationElement
    {
        public string Name { get; set; }
        public WSRibbonRoot WorkspaceRibbonRoot { get; set; }
    }

    public partial class QuickAccessToolbarStandardItem : RibbonItem
    {
        public QuickAccessToolbarStandardItem(CustomizationElement parent) { Parent = parent; }
    }

    public partial class CustomizationSection
    {
        readonly Collection<Workspace> mWorkspaces = new Collection<Workspace>();
        readonly Dictionary<string, MenuMacro> mMacros = new Dictionary<string, MenuMacro>();

        public CustomizationSection(string fileName, string menuGroupName)
        {
            CUIFileName = fileName;
            MenuGroupName = menuGroupName;
            MenuGroup = new MenuGroup { Name = menuGroupName, CustomizationSection = this };
        }

        public CustomizationSection(string fileName, string menuGroupName, bool readOnly, bool loadPartial, string[] parts)
            : this(fileName, menuGroupName)
        {
            ReadOnly = readOnly;
        }

        public CustomizationSection(string fileName, string menuGroupName, bool readOnly, bool loadPartial, string[] parts, string[] excludedParts)
            : this(fileName, menuGroupName, readOnly, loadPartial, parts)
        {
        }

        public string CUIFileName { get; }
        public string MenuGroupName { get; }
        public bool ReadOnly { get; }
        public MenuGroup MenuGroup { get; }
        public Collection<Workspace> Workspaces { get { return mWorkspaces; } }

        public MenuMacro FindMenuMacro(string elementId)
        {
            MenuMacro macro;
            return elementId != null && mMacros.TryGetValue(elementId, out macro) ? macro : null;
        }

        public MenuMacro CloneMenuMacro(MenuMacro macro, bool keepElementId)
        {
            if (macro == null)
                return null;
            MenuMacro copy = new MenuMacro { ElementID = macro.ElementID, CustomizationSection = this };
            copy.macro.Name = macro.macro.Name;
            copy.macro.Command = macro.macro.Command;
            mMacros[copy.ElementID ?? string.Empty] = copy;
            return copy;
        }

        public void AddMenuMacro(MenuMacro macro)
        {
            macro.CustomizationSection = this;
            mMacros[macro.ElementID ?? string.Empty] = macro;
        }

        /// <summary>
        /// Writes nothing, so no file on disk changes; in AutoCAD Save stores the section back to
        /// its CUIx file.
        /// </summary>
        public void Save() { }
    }

    public static partial class RibbonUtil
    {
        // "GROUP.id" <-> menu group and id.
        public static string FormatId(string menuGroup, string id)
        {
            return string.IsNullOrEmpty(menuGroup) ? id : menuGroup + "." + id;
        }

        public static bool SplitId(string s, out string menuGroup, out string id)
        {
            int dot = s == null ? -1 : s.IndexOf('.');
            if (dot < 0)
            {
                menuGroup = null;
                id = s;
                return false;
            }
            menuGroup = s.Substring(0, dot);
            id = s.Substring(dot + 1);
            return true;
        }

        public static string ExtractId(string s)
        {
            string menuGroup, id;
            SplitId(s, out menuGroup, out id);
            return id;
        }

        static int mUid = 0;

        /// <summary>
        /// The cs and element arguments and any ids already in use are ignored, and one static
        /// counter shared by all sections numbers the results. With prefix "ID_" the calls give
        /// ID_1, then ID_2, and a new section does not start again at 1. AutoCAD issues an id that
        /// is unique within the given section.
        /// </summary>
        public static string IssueUIDFromCustomizationSection(CustomizationSection cs, CustomizationElement element, string prefix)
        {
            return prefix + (++mUid).ToString();
        }

        // The workspace ribbon settings as the XML text the profile stores.
        public static string WriteRibbonWorkspaceData(WSRibbonRoot root)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WSRibbonRoot));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, root);
                return writer.ToString();
            }
        }

        public static WSRibbonRoot ReadRibbonWorkspaceData(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WSRibbonRoot));
            using (StringReader reader = new StringReader(xml))
            {
                return (WSRibbonRoot)serializer.Deserialize(reader);
            }
        }
    }

    // The package (CUIx) file of a menu group.
    public partial class MenuPackage : IDisposable
    {
        readonly Dictionary<string, DateTime> mParts = new Dictionary<string, DateTime>();

        public string FileName { get; private set; }

        /// <summary>
        /// Does not open or read the package: it keeps FileName and returns true only when the file
        /// exists. AutoCAD opens the package so that its parts can be read.
        /// </summary>
        public bool OpenPackageForRead(string fileName)
        {
            FileName = fileName;
            return System.IO.File.Exists(fileName);
        }

        /// <summary>
        /// mParts is never filled in this stub, so this always returns false and leaves date at its
        /// default value.
        /// </summary>
        public bool TryGetPartModifiedDate(string partName, out DateTime date)
        {
            return mParts.TryGetValue(partName, out date);
        }

        /// <summary>
        /// Nothing is held open in this stub, so Dispose has nothing to release.
        /// </summary>
        public void Dispose() { }
    }
}
