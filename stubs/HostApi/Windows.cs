// Stand-in for the CAD host's window classes (Autodesk.AutoCAD.Windows and .Data): the palette set as a
// WinForms form, the main window, the host's colour, linetype, lineweight, plot-style and transparency
// dialogs, and the bindable data-item collections. Plain objects that keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 2,
        ShowAutoHideButton = 4,
        ShowCloseButton = 8,
        NameEditable = 16,
        ShowTabForSingle = 64,
        UsePaletteNameAsTitleForSingle = 128,
        Snappable = 256,
        NotifyOnCancel = 512,
        PauseAutoRollupForChildModalDialog = 1024,
        SingleRowDock = 4096,
    }

    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 4096,
        Right = 8192,
        Top = 16384,
        Bottom = 32768,
    }

    public enum StateEventIndex
    {
        Show = 0,
        Hide = 1,
        ThemeChange = 2,
    }

    public enum ColorThemeEnum
    {
        Dark = 0,
        Light = 1,
        eColorThemeDark = Dark,
        eColorThemeLight = Light,
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public partial class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    // A dockable palette: here a form that holds the palettes added to it and tells when it is shown or hidden.
    public partial class PaletteSet : Form
    {
        readonly Dictionary<ColorThemeEnum, Icon> themedIcons_ = new Dictionary<ColorThemeEnum, Icon>();

        public PaletteSet(string name, Guid toolId)
        {
            Name = name;
            Text = name;
            ToolId = toolId;
        }

        public event PaletteSetStateEventHandler StateChanged;

        public Guid ToolId { get; }
        public PaletteSetStyles Style { get; set; }
        public new DockSides Dock { get; set; }
        public bool RolledUp { get; set; }
        public virtual bool KeepFocus { get; set; }
        public new virtual bool Visible { get { return base.Visible; } set { base.Visible = value; } }

        /// <summary>
        /// Returns nothing in this stub, whereas AutoCAD's PaletteSet.Add returns the Palette it
        /// creates. Here the control is simply docked to fill the form.
        /// </summary>
        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            control.Name = name;
            Controls.Add(control);
        }

        public void SetThemedIcon(Icon icon, ColorThemeEnum theme)
        {
            themedIcons_[theme] = icon;
            if (theme == ColorThemeEnum.Light && icon != null)
                Icon = icon;
        }

        public Icon GetThemedIcon(ColorThemeEnum theme)
        {
            Icon icon;
            return themedIcons_.TryGetValue(theme, out icon) ? icon : null;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            OnStateChanged(Visible ? StateEventIndex.Show : StateEventIndex.Hide);
        }

        // The host raises ThemeChange when the user switches the colour theme.
        public void OnStateChanged(StateEventIndex state)
        {
            StateChanged?.Invoke(this, new PaletteSetStateEventArgs(state));
        }
    }

    // The host's main window.
    public partial class Window
    {
        internal Window() { }

        /// <summary>
        /// Always IntPtr.Zero in this stub, whereas AutoCAD's main window gives its real window
        /// handle, so anything that parents a window or dialog to it gets no owner here.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public Point Location { get; set; }
        public Size Size { get; set; }
    }

    public static partial class WindowExtension
    {
        public static Point GetLocation(this Window window) => window.Location;

        public static Size GetSize(this Window window) => window.Size;
    }

    // The host's own modal dialogs. Whoever stands for the user answers through HostDialog.Answer, which
    // may change the dialog's values; with no answer the dialog is cancelled.
    public static partial class HostDialog
    {
        public static Func<object, DialogResult> Answer { get; set; }

        /// <summary>
        /// No window opens in this stub, whereas AutoCAD's dialogs show a modal window for the user
        /// to answer. Here the dialog object is passed to Answer as it stands, and Answer's result
        /// becomes the dialog's result.
        /// </summary>
        internal static DialogResult Show(object dialog) => Answer != null ? Answer(dialog) : DialogResult.Cancel;
    }

    public partial class ColorDialog
    {
        [Flags]
        public enum ColorTabs
        {
            ACITab = 1,
            TrueColorTab = 2,
            ColorBookTab = 4,
        }

        public bool IncludeByBlockByLayer { get; set; }
        public ColorTabs DialogTabs { get; private set; }
        public Autodesk.AutoCAD.Colors.Color Color { get; set; }

        public void SetDialogTabs(ColorTabs value) { DialogTabs = value; }

        public DialogResult ShowDialog() => HostDialog.Show(this);
    }

    public partial class LinetypeDialog
    {
        public bool IncludeByBlockByLayer { get; set; }
        public ObjectId Linetype { get; set; }

        public DialogResult ShowDialog() => HostDialog.Show(this);
    }

    public partial class LineWeightDialog
    {
        public bool IncludeByBlockByLayer { get; set; }
        public LineWeight LineWeight { get; set; }

        public DialogResult ShowDialog() => HostDialog.Show(this);
    }

    public partial class PlotStyleDialog
    {
        public bool IncludeByBlockByLayer { get; set; }
        public string PlotStyle { get; set; }

        public DialogResult ShowDialog() => HostDialog.Show(this);
    }

    public partial class LayerTransparencyDialog
    {
        public uint Percent { get; set; }

        public DialogResult ShowDialog() => HostDialog.Show(this);
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    // An item of a bindable collection: a drawing object seen through its properties.
    public partial interface IDataItem : ICustomTypeDescriptor, INotifyPropertyChanged
    {
        ObjectId ObjectId { get; }
    }

    // The bindable item of one drawing object: its public properties, where an object id reads as the item
    // of the object it names; a layer's item adds its state in the current viewport. Whoever changes the
    // object tells the item (NotifyChanged), which raises PropertyChanged.
    public partial class DataItem : CustomTypeDescriptor, IDataItem
    {
        readonly DBObject object_;

        public DataItem(DBObject dbObject) { object_ = dbObject; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObjectId ObjectId => object_.ObjectId;

        public DBObject Object => object_;

        public void NotifyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        public override PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var list = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(object_))
                list.Add(new ItemProperty(pd.Name, pd.PropertyType, o => pd.GetValue(o)));
            var layer = object_ as LayerTableRecord;
            if (layer != null)
                foreach (var extra in LayerExtras(layer))
                    list.Add(extra);
            return new PropertyDescriptorCollection(list.ToArray());
        }

        static IEnumerable<ItemProperty> LayerExtras(LayerTableRecord layer)
        {
            Func<LayerViewportProperties> vp = () =>
            {
                ObjectId id = CurrentViewportId(layer.Database);
                return id.IsNull ? null : layer.GetViewportOverrides(id);
            };
            yield return new ItemProperty("IsFrozenInCurrentViewport", typeof(bool), o =>
            {
                ObjectId id = CurrentViewportId(layer.Database);
                var viewport = id.IsValid ? id.GetObject(OpenMode.ForRead) as Viewport : null;
                return viewport != null && viewport.IsLayerFrozenInViewport(layer.ObjectId);
            });
            yield return new ItemProperty("HasViewportOverrides", typeof(bool), o => vp() != null && layer.HasViewportOverrides(CurrentViewportId(layer.Database)));
            yield return new ItemProperty("HasColorOverride", typeof(bool), o => vp() != null && vp().IsColorOverridden);
            yield return new ItemProperty("ColorOverride", typeof(Autodesk.AutoCAD.Colors.Color), o => vp() != null ? vp().Color : layer.Color);
            yield return new ItemProperty("HasLinetypeObjectIdOverride", typeof(bool), o => vp() != null && vp().IsLinetypeOverridden);
            yield return new ItemProperty("LinetypeObjectIdOverride", typeof(ObjectId), o => vp() != null ? vp().LinetypeObjectId : layer.LinetypeObjectId);
            yield return new ItemProperty("HasLineWeightOverride", typeof(bool), o => vp() != null && vp().IsLineWeightOverridden);
            yield return new ItemProperty("LineWeightOverride", typeof(LineWeight), o => vp() != null ? vp().LineWeight : layer.LineWeight);
            yield return new ItemProperty("HasTransparencyOverride", typeof(bool), o => vp() != null && vp().IsTransparencyOverridden);
            yield return new ItemProperty("TransparencyOverride", typeof(Autodesk.AutoCAD.Colors.Transparency), o => vp() != null ? vp().Transparency : layer.Transparency);
            yield return new ItemProperty("HasPlotStyleNameOverride", typeof(bool), o => vp() != null && vp().IsPlotStyleOverridden);
            yield return new ItemProperty("PlotStyleNameOverride", typeof(string), o => vp() != null ? vp().PlotStyleName : layer.PlotStyleName);
        }

        static ObjectId CurrentViewportId(Database db)
        {
            if (db == null || db.TileMode)
                return ObjectId.Null;
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.GetDocument(db);
            return doc == null ? ObjectId.Null : doc.Editor.CurrentViewportObjectId;
        }

        // A read-only property of the item, read from its object; an object id reads as that object's item.
        sealed class ItemProperty : PropertyDescriptor
        {
            readonly Type type_;
            readonly Func<object, object> get_;

            public ItemProperty(string name, Type type, Func<object, object> get) : base(name, null)
            {
                type_ = type;
                get_ = get;
            }

            public override Type ComponentType => typeof(DataItem);
            public override bool IsReadOnly => true;
            public override Type PropertyType => type_ == typeof(ObjectId) ? typeof(IDataItem) : type_;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { throw new NotSupportedException(); }
            public override bool ShouldSerializeValue(object component) => false;

            public override object GetValue(object component)
            {
                var item = (DataItem)component;
                object value = get_(item.object_);
                if (value is ObjectId)
                {
                    var id = (ObjectId)value;
                    return id.IsValid ? new DataItem(id.GetObject(OpenMode.ForRead)) : null;
                }
                return value;
            }
        }
    }

    public delegate void NotifyCollectionItemsChangedEventHandler(object sender, NotifyCollectionItemsChangedEventArgs e);

    public partial class NotifyCollectionItemsChangedEventArgs : EventArgs
    {
        public NotifyCollectionItemsChangedEventArgs(IList items) { Items = items; }
        public IList Items { get; }
    }

    // The bindable items the host keeps for the drawing (layers, layer filters, ...), with the current one.
    public partial class DataItemCollection : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        readonly List<IDataItem> items_ = new List<IDataItem>();
        IDataItem currentItem_;
        bool active_;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event NotifyCollectionItemsChangedEventHandler ItemsChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => items_.Count;

        public IDataItem this[int index] => items_[index];

        public bool Active
        {
            get { return active_; }
            set
            {
                active_ = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Active"));
            }
        }

        public IDataItem CurrentItem
        {
            get { return currentItem_; }
            set
            {
                currentItem_ = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentItem"));
            }
        }

        public void Add(IDataItem item)
        {
            items_.Add(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items_.Count - 1));
        }

        public void Remove(IDataItem item)
        {
            int index = items_.IndexOf(item);
            if (index < 0)
                return;
            items_.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Reset(IEnumerable<IDataItem> items)
        {
            items_.Clear();
            items_.AddRange(items);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RaiseItemsChanged(IList items) { ItemsChanged?.Invoke(this, new NotifyCollectionItemsChangedEventArgs(items)); }

        public IEnumerator GetEnumerator() => items_.GetEnumerator();
    }
}

namespace Autodesk.AutoCAD.Windows.ToolPalette
{
    // Named only by using directives of the Layer Properties Manager.
    public static partial class ToolPaletteNamespace
    {
    }
}
