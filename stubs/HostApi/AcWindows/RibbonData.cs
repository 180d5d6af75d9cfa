// Stand-in for the CAD host's data-binding layer (Autodesk.AutoCAD.Windows.Data) as far as the ribbon of
// 002_AutodeskAutoCAD binds to it beyond the shared core: the selection, colours, commands, views and
// effective properties of the UI bindings, and the converters and collections the ribbon's converters
// use. Written from those callers; plain objects that keep what is set on them. Not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows.Data
{
    public static partial class DataBindings
    {
        // The value a converter returns when nothing is to be written.
        public static readonly object DoNothing = System.Windows.Data.Binding.DoNothing;
    }

    public interface ILookup<T>
    {
        T this[string key] { get; }
    }

    public interface INotifyCollectionItemsChanged
    {
        event NotifyCollectionItemsChangedEventHandler ItemsChanged;
    }

    // The selected objects of the active drawing.
    public partial class Selection : DataItemCollection
    {
        readonly List<string> mTypeNames = new List<string>();

        public bool IsContinuing { get; set; }

        // The object type names of the selected objects, in selection order.
        public List<string> TypeNames => mTypeNames;

        public bool ContainsOnly(params string[] typeNames)
        {
            if (mTypeNames.Count == 0)
                return false;
            foreach (string name in mTypeNames)
                if (Array.IndexOf(typeNames, name) < 0)
                    return false;
            return true;
        }

        public Dictionary<string, CommonProperty> CommonProperties { get; } = new Dictionary<string, CommonProperty>();
    }

    // The colours offered in colour lists.
    public partial class ColorCollection : IEnumerable
    {
        readonly List<object> mItems = new List<object>();

        public int Count => mItems.Count;
        public object this[int index] => mItems[index];

        public object AddIfNotContain(object value)
        {
            if (value == null)
                return null;
            foreach (object item in mItems)
                if (object.Equals(item, value))
                    return item;
            mItems.Add(value);
            return value;
        }

        public IEnumerator GetEnumerator() => mItems.GetEnumerator();
    }

    public partial class TransparencyItem
    {
        public TransparencyItem(Transparency transparency, string text)
        {
            Transparency = transparency;
            Text = text;
        }

        public Transparency Transparency { get; }
        // The text the user typed when it gave no transparency.
        public string Text { get; }
        // The transparency percent of the layer, shown for a ByLayer value.
        public double LayerValue { get; set; }
    }

    // Converts between a value and its text the way the host formats values of a type.
    public partial class StandardConverter : System.Windows.Data.IValueConverter
    {
        public Type SourceType { get; set; }
        public Type TargetType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            Type target = TargetType ?? targetType;
            return target == typeof(string) ? System.Convert.ToString(value, culture) : System.Convert.ChangeType(value, target, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            Type source = SourceType ?? targetType;
            return System.Convert.ChangeType(value, source, culture);
        }
    }

    public partial class CommandStack
    {
        // The names of the commands in progress, or empty.
        public string AllCommands { get; set; } = "";
    }

    public partial class CurrentViewport
    {
        public bool IsVS2dType { get; set; } = true;
    }

    // The properties shared by the selected objects; a property can be asked to be read again.
    public partial class EffectiveProperties
    {
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public List<string> Invalidated { get; } = new List<string>();

        public object this[string name]
        {
            get { object value; return mValues.TryGetValue(name, out value) ? value : null; }
            set { mValues[name] = value; }
        }

        public void InvalidateProperty(string name) { Invalidated.Add(name); }
        public void Invalidate(string name) { Invalidated.Add(name); }
    }

    public partial class EffectivePropertySource
    {
        public EffectiveProperties EffectiveProperties { get; } = new EffectiveProperties();
    }

    // The hatch commands of the hatch editor panel, by name.
    public partial class HatchCommandsSource
    {
        public ICommand PickPoints { get; set; }
        public ICommand SelectObjects { get; set; }
        public ICommand RemoveBoundaries { get; set; }
        public ICommand LaunchDialog { get; set; }
        public ICommand SetOrigin { get; set; }
        public ICommand MatchProperties { get; set; }
        public ICommand RecreateBoundaries { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using Autodesk.AutoCAD.Windows.Data;

    public partial class UIBindings
    {
        public CommandStack ActiveCommands { get; } = new CommandStack();
        public CurrentViewport CurrentViewport { get; } = new CurrentViewport();
        public EffectivePropertySource EffectivePropertySource { get; } = new EffectivePropertySource();
        public HatchCommandsSource HatchCommands { get; } = new HatchCommandsSource();
        public Views2DCommands Views2DCommands { get; } = new Views2DCommands();

        // The array being created or edited, while ARRAYCREATION is on.
        public object ArrayCreation { get; set; }
    }

    public partial class UIBindingsCollections
    {
        readonly Dictionary<string, DataItemCollection> mNamed = new Dictionary<string, DataItemCollection>(StringComparer.OrdinalIgnoreCase);

        public Selection Selection { get; } = new Selection();
        public ColorCollection Colors { get; } = new ColorCollection();

        // A collection by its table name (e.g. "DIMSTYLE").
        public DataItemCollection this[string name]
        {
            get
            {
                DataItemCollection collection;
                if (!mNamed.TryGetValue(name, out collection))
                    mNamed[name] = collection = new DataItemCollection();
                return collection;
            }
        }
    }
}
