// Stand-in for the CAD host's application services, database services and windows as far as the ribbon
// of 002_AutodeskAutoCAD uses them beyond the shared core: modal-state and double-click events, document
// destruction, the document windows, the main window's placement and the status bar, the palette set's
// ribbon members and events, hatches, views and layouts. Written from those callers; plain objects that
// keep what is set on them and raise their events when told to. Not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void BeginDoubleClickEventHandler(object sender, BeginDoubleClickEventArgs e);

    public partial class BeginDoubleClickEventArgs : EventArgs
    {
        public BeginDoubleClickEventArgs(Autodesk.AutoCAD.Geometry.Point3d location) { Location = location; }
        public Autodesk.AutoCAD.Geometry.Point3d Location { get; }
    }

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public partial class DocumentDestroyedEventArgs : EventArgs
    {
        public DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    // Arranges the document windows inside the main window; records what was asked.
    public partial class DocumentWindowCollection
    {
        public List<string> Requests { get; } = new List<string>();

        public void ArrangeIcons() { Requests.Add("ArrangeIcons"); }
        public void TileVertically() { Requests.Add("TileVertically"); }
        public void TileHorizontally() { Requests.Add("TileHorizontally"); }
        public void Cascade() { Requests.Add("Cascade"); }
    }

    public static partial class Application
    {
        static readonly DocumentWindowCollection documentWindowCollection_ = new DocumentWindowCollection();
        static readonly Autodesk.AutoCAD.Windows.StatusBar statusBar_ = new Autodesk.AutoCAD.Windows.StatusBar();

        public static event EventHandler EnterModal;
        public static event EventHandler LeaveModal;
        public static event BeginDoubleClickEventHandler BeginDoubleClick;

        public static DocumentWindowCollection DocumentWindowCollection => documentWindowCollection_;
        public static Autodesk.AutoCAD.Windows.StatusBar StatusBar => statusBar_;

        // The help topics asked for, as "file|topic".
        public static List<string> HelpRequests { get; } = new List<string>();

        /// <summary>
        /// Only records the request in HelpRequests as "file|topic"; AutoCAD opens the help file at
        /// the given topic instead.
        /// </summary>
        public static void InvokeHelp(string helpFile, string topic) { HelpRequests.Add(helpFile + "|" + topic); }

        public static object TryGetSystemVariable(string name) => GetSystemVariable(name);

        public static void RaiseEnterModal() { EnterModal?.Invoke(null, EventArgs.Empty); }
        public static void RaiseLeaveModal() { LeaveModal?.Invoke(null, EventArgs.Empty); }
        public static void RaiseBeginDoubleClick(BeginDoubleClickEventArgs e) { BeginDoubleClick?.Invoke(null, e); }
    }

    public partial class DocumentCollection
    {
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public void RaiseDocumentDestroyed(string fileName) { DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(fileName)); }
    }

    public partial class Document
    {
        Autodesk.AutoCAD.Windows.DocumentWindow window_;

        public Autodesk.AutoCAD.Windows.DocumentWindow Window => window_ ?? (window_ = new Autodesk.AutoCAD.Windows.DocumentWindow { Document = this });
        public bool IsActive => Application.DocumentManager.MdiActiveDocument == this;
        /// <summary>
        /// Settable in this stub; in AutoCAD Document.IsReadOnly has only a getter and reflects how
        /// the drawing was opened.
        /// </summary>
        public bool IsReadOnly { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    using AppServices = Autodesk.AutoCAD.ApplicationServices;

    public static partial class Application
    {
        public static event EventHandler EnterModal
        {
            add { AppServices.Application.EnterModal += value; }
            remove { AppServices.Application.EnterModal -= value; }
        }

        public static event EventHandler LeaveModal
        {
            add { AppServices.Application.LeaveModal += value; }
            remove { AppServices.Application.LeaveModal -= value; }
        }

        public static event AppServices.BeginDoubleClickEventHandler BeginDoubleClick
        {
            add { AppServices.Application.BeginDoubleClick += value; }
            remove { AppServices.Application.BeginDoubleClick -= value; }
        }

        public static object TryGetSystemVariable(string name) => AppServices.Application.TryGetSystemVariable(name);

        public static void InvokeHelp(string helpFile, string topic) { AppServices.Application.InvokeHelp(helpFile, topic); }

        // A WPF window shown by the host: here shown as it is; the answer is the window's own.
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();

        public static void ShowModelessWindow(System.Windows.Window window) { window.Show(); }

        /// <summary>
        /// The owner and persistSizeAndPosition arguments are ignored, so the window is only shown;
        /// AutoCAD parents the window to owner and, when asked, saves and restores its size and
        /// position.
        /// </summary>
        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition) { window.Show(); }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public partial class Window
    {
        public enum State { Normal, Minimized, Maximized }

        public State WindowState { get; set; }
        public System.Windows.Point DeviceIndependentLocation { get; set; }
        public System.Windows.Size DeviceIndependentSize { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Always (1, 1) here, as if every display ran at 96 DPI, so pixel and device-independent
        /// sizes come out equal under this stub; AutoCAD returns the scale of the display the
        /// window is on.
        /// </summary>
        public static System.Windows.Vector GetDeviceIndependentScale(IntPtr hWnd) { return new System.Windows.Vector(1.0, 1.0); }
    }

    public partial class StatusBar
    {
        internal StatusBar() { }

        public Window Window { get; } = new Window();
    }

    public enum PaletteSetTitleBarLocation { Left, Right }

    // A menu item of a palette set's context menu.
    public partial class MenuItem
    {
        public MenuItem(string text) { Text = text; }

        public string Text { get; }
        public bool Checked { get; set; }
        public bool Enabled { get; set; } = true;
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();

        public event EventHandler Click;

        public void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public delegate void PaletteSetSizeEventHandler(object sender, PaletteSetSizeEventArgs e);
    public delegate void PaletteSetMoveEventHandler(object sender, EventArgs e);
    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);
    public delegate void PaletteSetDestroyEventHandler(object sender, EventArgs e);
    public delegate void PaletteAddContextMenuEventHandler(object sender, PaletteAddContextMenuEventArgs e);
    public delegate void PaletteSetShowDockBarEventHandler(object sender, PaletteShowDockBarEventArgs e);
    public delegate void PaletteSetTitleBarLocationChangeEventHandler(object sender, EventArgs e);
    public delegate void PaletteSetHelpEventHandler(object sender, PaletteSetHelpEventArgs e);

    public partial class PaletteSetSizeEventArgs : EventArgs
    {
        public PaletteSetSizeEventArgs(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public partial class PalettePersistEventArgs : EventArgs
    {
        public PalettePersistEventArgs(Autodesk.AutoCAD.ApplicationServices.IConfigurationSection configurationSection) { ConfigurationSection = configurationSection; }
        public Autodesk.AutoCAD.ApplicationServices.IConfigurationSection ConfigurationSection { get; }
    }

    public partial class PaletteAddContextMenuEventArgs : EventArgs
    {
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
        public List<int> RemoveMenuItems { get; } = new List<int>();
    }

    public partial class PaletteShowDockBarEventArgs : EventArgs
    {
        public bool ShowDockBar { get; set; } = true;
    }

    public partial class PaletteSetHelpEventArgs : EventArgs
    {
    }

    // The members of a palette set that the ribbon palette uses beyond the Layer Properties Manager's.
    public partial class PaletteSet
    {
        public PaletteSet(string name, string command, Guid toolId)
            : this(name, toolId)
        {
            Command = command;
        }

        public string Command { get; }
        public DockSides DockEnabled { get; set; }
        public bool AutoRollUp { get; set; }
        public PaletteSetTitleBarLocation TitleBarLocation { get; set; }
        public System.Windows.Size DeviceIndependentSize { get; set; }
        public System.Windows.Size PaletteSize { get; set; }
        public bool TransparencyEnabled { get; private set; }

        // The WPF elements shown in the palette set, by name.
        public Dictionary<string, object> Visuals { get; } = new Dictionary<string, object>();

        public new event PaletteSetSizeEventHandler SizeChanged;
        public event PaletteSetMoveEventHandler PaletteSetMoved;
        public event PalettePersistEventHandler Save;
        public event PalettePersistEventHandler Saving;
        public event PaletteSetDestroyEventHandler PaletteSetDestroy;
        public event PaletteAddContextMenuEventHandler PaletteAddContextMenu;
        public event PaletteSetShowDockBarEventHandler PaletteSetShowDockBar;
        public event PaletteSetTitleBarLocationChangeEventHandler PaletteSetTitleBarLocationChange;
        public event PaletteSetHelpEventHandler Help;

        /// <summary>
        /// The resizeToContent argument is ignored and the element is only stored by name, so a
        /// second call with the same name replaces the first; AutoCAD hosts the element in the
        /// palette set and can size the set to it.
        /// </summary>
        public void AddVisual(string name, object visual, bool resizeToContent) { Visuals[name] = visual; }

        public void EnableTransparency(bool enable) { TransparencyEnabled = enable; }

        /// <summary>
        /// Empty in this stub; AutoCAD recomputes the layout of its dock sites here.
        /// </summary>
        public void RecalculateDockSiteLayout() { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AnnotativeStates { NotApplicable, False, True }

    public partial class Hatch : Entity
    {
        public AnnotativeStates Annotative { get; set; }
        public ObjectId LayerId { get; set; }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public partial class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    // A named view; ShowMotion keeps its sequences and shots as views.
    public partial class ViewTableRecord : DBObject
    {
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public System.Drawing.Bitmap Thumbnail { get; set; }
    }

    public partial class Database
    {
        public ObjectId LayoutDictionaryId { get; set; }
        public System.Drawing.Bitmap ThumbnailBitmap { get; set; }
        /// <summary>
        /// OriginalFileName and Filename are settable in this stub and start empty; in AutoCAD both
        /// are read-only and come from the drawing file.
        /// </summary>
        public string OriginalFileName { get; set; } = "";
        public string Filename { get; set; } = "";

        public event DatabaseIOEventHandler SaveComplete;

        public void RaiseSaveComplete(string fileName) { SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName)); }
    }

    public partial class LayoutManager
    {
        static readonly LayoutManager current_ = new LayoutManager();

        public static LayoutManager Current => current_;

        public string CurrentLayout { get; set; } = "Model";
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}

namespace Autodesk.AcadViewGallery
{
    using Autodesk.AutoCAD.ApplicationServices;

    // Walks the layouts of a document with their thumbnails.
    public partial class LayoutThumbnailEnumerator
    {
        [Flags]
        public enum ThumbnailCaptureFlags { None = 0, ForceRegen = 1 }

        readonly List<string> mNames = new List<string>();
        readonly List<System.Drawing.Bitmap> mThumbnails = new List<System.Drawing.Bitmap>();
        int mIndex = -1;

        public static LayoutThumbnailEnumerator EnumerateLayoutThumbnails(Document document, ThumbnailCaptureFlags flags)
        {
            return new LayoutThumbnailEnumerator();
        }

        public void Add(string layoutName, System.Drawing.Bitmap thumbnail)
        {
            mNames.Add(layoutName);
            mThumbnails.Add(thumbnail);
        }

        public int Count => mNames.Count;
        public int Index => mIndex;
        public string LayoutName => mNames[mIndex];
        public System.Drawing.Bitmap Thumbnail => mThumbnails[mIndex];
        public bool IsLayoutEmpty => mThumbnails[mIndex] == null;

        public bool MoveNext() { return ++mIndex < mNames.Count; }
    }
}

namespace Autodesk.AutoCAD.Utility
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Settings
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Runtime.Serialization
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Runtime.Interop
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.AutoCAD.Private.Windows
{
    internal static class NamespaceMarker { }
}
