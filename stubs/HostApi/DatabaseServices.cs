// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices), the part the Layer
// Properties Manager uses beyond the core: layer records and their viewport overrides, linetypes,
// viewports, dictionaries, id collections and database events. Plain objects that keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Lineweights in hundredths of a millimetre.
    public enum LineWeight
    {
        ByLineWeightDefault = -3,
        ByBlock = -2,
        ByLayer = -1,
        LineWeight000 = 0,
        LineWeight005 = 5,
        LineWeight009 = 9,
        LineWeight013 = 13,
        LineWeight015 = 15,
        LineWeight018 = 18,
        LineWeight020 = 20,
        LineWeight025 = 25,
        LineWeight030 = 30,
        LineWeight035 = 35,
        LineWeight040 = 40,
        LineWeight050 = 50,
        LineWeight053 = 53,
        LineWeight060 = 60,
        LineWeight070 = 70,
        LineWeight080 = 80,
        LineWeight090 = 90,
        LineWeight100 = 100,
        LineWeight106 = 106,
        LineWeight120 = 120,
        LineWeight140 = 140,
        LineWeight158 = 158,
        LineWeight200 = 200,
        LineWeight211 = 211,
    }

    public enum DxfCode
    {
        Text = 1,
        Bool = 290,
    }

    public partial struct ObjectId
    {
        public DBObject Open(OpenMode mode) => Open(mode, false);

        public DBObject Open(OpenMode mode, bool openErased)
        {
            var obj = Object;
            if (obj == null || (obj.IsErased && !openErased))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.WasErased);
            // Opening for write only sets IsWriteEnabled, and every open hands back the same
            // shared instance; AutoCAD also tracks each object's open state and refuses an open
            // that conflicts with one already in place.
            if (mode == OpenMode.ForWrite)
                obj.IsWriteEnabled = true;
            return obj;
        }

        /// <summary>
        /// This stub calls Open directly, with no transaction; AutoCAD's ObjectId.GetObject opens
        /// through the database's top transaction and throws when no transaction is active.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => Open(mode);
    }

    public partial class ObjectIdCollection : IEnumerable
    {
        readonly List<ObjectId> ids_ = new List<ObjectId>();

        public ObjectIdCollection() { }

        public ObjectIdCollection(ObjectId[] ids) { ids_.AddRange(ids); }

        public int Count => ids_.Count;

        public ObjectId this[int index]
        {
            get { return ids_[index]; }
            set { ids_[index] = value; }
        }

        public int Add(ObjectId id)
        {
            ids_.Add(id);
            return ids_.Count - 1;
        }

        public void Remove(ObjectId id) { ids_.Remove(id); }

        public void RemoveAt(int index) { ids_.RemoveAt(index); }

        public bool Contains(ObjectId id) => ids_.Contains(id);

        public int IndexOf(ObjectId id) => ids_.IndexOf(id);

        public void Clear() { ids_.Clear(); }

        public void CopyTo(ObjectId[] array, int index) { ids_.CopyTo(array, index); }

        public IEnumerator GetEnumerator() => ids_.GetEnumerator();
    }

    public partial class DBObject
    {
        public bool IsModified { get; internal set; }
        /// <summary>
        /// This stub always gives true; in AutoCAD it is true only while the object is open for
        /// read or for write.
        /// </summary>
        public bool IsReadEnabled => true;
        public ObjectId ExtensionDictionary { get; internal set; }

        /// <summary>
        /// This stub's Close does nothing; AutoCAD's Close ends an Open and commits the object's
        /// changes.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// This stub only sets IsErased: it does not check that the object is open for write and
        /// does not raise Database.ObjectErased, while AutoCAD's Erase does both.
        /// </summary>
        public virtual void Erase(bool erasing)
        {
            IsErased = erasing;
        }

        public void CreateExtensionDictionary()
        {
            if (ExtensionDictionary.IsNull)
                ExtensionDictionary = Database.AddObject(new DBDictionary(), ObjectId);
        }
    }

    public partial class DBDictionary : DBObject, IEnumerable
    {
        readonly SortedDictionary<string, ObjectId> entries_ = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public int Count => entries_.Count;

        public bool Contains(string name) => entries_.ContainsKey(name);

        public bool Contains(ObjectId id) => entries_.ContainsValue(id);

        public ObjectId GetAt(string name)
        {
            ObjectId id;
            if (!entries_.TryGetValue(name, out id))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
            return id;
        }

        public ObjectId SetAt(string name, DBObject value)
        {
            var id = value.ObjectId.IsNull ? Database.AddObject(value, ObjectId) : value.ObjectId;
            entries_[name] = id;
            return id;
        }

        public void Remove(string name) { entries_.Remove(name); }

        public void Remove(ObjectId id)
        {
            foreach (var pair in entries_)
                if (pair.Value == id)
                {
                    entries_.Remove(pair.Key);
                    return;
                }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var pair in entries_)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }
    }

    public partial class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public partial class ResultBuffer : IDisposable, IEnumerable
    {
        readonly List<TypedValue> values_ = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values) { values_.AddRange(values); }

        public void Add(TypedValue value) { values_.Add(value); }

        public TypedValue[] AsArray() => values_.ToArray();

        public IEnumerator GetEnumerator() => values_.GetEnumerator();

        /// <summary>
        /// This stub's Dispose frees nothing; AutoCAD's ResultBuffer releases its unmanaged
        /// result-buffer chain here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public partial class SymbolTable
    {
        public bool Has(ObjectId id) => Records.Contains(id);
    }

    public partial class LayerTable
    {
        // Marks each layer that an entity or a viewport override uses, as well as the current layer, 0 and Defpoints.
        public void GenerateUsageData()
        {
            var used = new HashSet<ObjectId>();
            used.Add(Database.Clayer);
            used.Add(SymbolUtilityServices.GetLayerZeroId(Database));
            used.Add(SymbolUtilityServices.GetLayerDefpointsId(Database));
            foreach (var obj in Database.Objects.Values)
            {
                var entity = obj as Entity;
                if (entity != null && !entity.IsErased)
                    used.Add(entity.LayerId);
            }
            foreach (var id in Records)
            {
                var layer = (LayerTableRecord)id.Object;
                layer.IsUsed = used.Contains(id);
            }
        }
    }

    public partial class LayerTableRecord
    {
        Dictionary<ObjectId, LayerViewportProperties> viewportOverrides_ = new Dictionary<ObjectId, LayerViewportProperties>();

        public LayerTableRecord()
        {
            Color = Color.FromColorIndex(ColorMethod.ByAci, 7);
            LineWeight = LineWeight.ByLineWeightDefault;
            IsPlottable = true;
            IsReconciled = true;
            PlotStyleName = "Normal";
            Description = "";
        }

        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
        public Color Color { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; }
        public Transparency Transparency { get; set; }
        public string PlotStyleName { get; set; }
        public ObjectId PlotStyleNameId { get; set; }
        public bool IsPlottable { get; set; }
        public bool ViewportVisibilityDefault { get; set; }
        public string Description { get; set; }
        public bool IsDependent { get; set; }
        /// <summary>
        /// This stub fixes IsResolved at true; AutoCAD reports whether an xref-dependent layer was
        /// resolved.
        /// </summary>
        public bool IsResolved => true;
        public bool IsReconciled { get; set; }
        public bool IsUsed { get; set; }
        public int MaterialId => 0;

        public LayerViewportProperties GetViewportOverrides(ObjectId viewportId)
        {
            LayerViewportProperties props;
            if (!viewportOverrides_.TryGetValue(viewportId, out props))
                viewportOverrides_[viewportId] = props = new LayerViewportProperties(this);
            return props;
        }

        public bool HasViewportOverrides(ObjectId viewportId)
        {
            LayerViewportProperties props;
            return viewportOverrides_.TryGetValue(viewportId, out props) && props.HasOverrides;
        }

        public bool HasOverrides
        {
            get
            {
                foreach (var props in viewportOverrides_.Values)
                    if (props.HasOverrides)
                        return true;
                return false;
            }
        }

        public void RemoveViewportOverrides(ObjectId viewportId) { viewportOverrides_.Remove(viewportId); }

        public void RemoveAllOverrides() { viewportOverrides_.Clear(); }

        internal override DBObject Copy()
        {
            var copy = (LayerTableRecord)base.Copy();
            copy.viewportOverrides_ = new Dictionary<ObjectId, LayerViewportProperties>();
            foreach (var pair in viewportOverrides_)
                copy.viewportOverrides_[pair.Key] = pair.Value.Copy();
            return copy;
        }
    }

    // The properties of a layer in one viewport: a value not overridden reads as the layer's own value;
    // setting a value overrides it.
    public partial class LayerViewportProperties
    {
        readonly LayerTableRecord layer_;
        Color color_;
        ObjectId linetypeObjectId_;
        LineWeight lineWeight_;
        Transparency transparency_;
        string plotStyleName_;

        internal LayerViewportProperties(LayerTableRecord layer) { layer_ = layer; }

        internal LayerViewportProperties Copy() => (LayerViewportProperties)MemberwiseClone();

        internal bool HasOverrides => IsColorOverridden || IsLinetypeOverridden || IsLineWeightOverridden || IsTransparencyOverridden || IsPlotStyleOverridden;

        public bool IsColorOverridden { get; set; }
        public bool IsLinetypeOverridden { get; set; }
        public bool IsLineWeightOverridden { get; set; }
        public bool IsTransparencyOverridden { get; set; }
        public bool IsPlotStyleOverridden { get; set; }

        public Color Color
        {
            get { return IsColorOverridden ? color_ : layer_.Color; }
            set { color_ = value; IsColorOverridden = true; }
        }

        public ObjectId LinetypeObjectId
        {
            get { return IsLinetypeOverridden ? linetypeObjectId_ : layer_.LinetypeObjectId; }
            set { linetypeObjectId_ = value; IsLinetypeOverridden = true; }
        }

        public LineWeight LineWeight
        {
            get { return IsLineWeightOverridden ? lineWeight_ : layer_.LineWeight; }
            set { lineWeight_ = value; IsLineWeightOverridden = true; }
        }

        public Transparency Transparency
        {
            get { return IsTransparencyOverridden ? transparency_ : layer_.Transparency; }
            set { transparency_ = value; IsTransparencyOverridden = true; }
        }

        public string PlotStyleName
        {
            get { return IsPlotStyleOverridden ? plotStyleName_ : layer_.PlotStyleName; }
            set { plotStyleName_ = value; IsPlotStyleOverridden = true; }
        }
    }

    public partial class LinetypeTable : SymbolTable { }

    public partial class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; }
        public string Comments { get; set; }
    }

    public partial class BlockTable : SymbolTable { }

    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        internal readonly List<ObjectId> Entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity)
        {
            var id = Database.AddObject(entity, ObjectId);
            Entities.Add(id);
            return id;
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities.GetEnumerator());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Entity : DBObject
    {
        public ObjectId LayerId { get; set; }
        public string Layer
        {
            get { return LayerId.IsNull ? null : ((LayerTableRecord)LayerId.Object).Name; }
        }
    }

    // A paper-space viewport with the layers frozen in it.
    public partial class Viewport : Entity
    {
        List<ObjectId> frozenLayers_ = new List<ObjectId>();

        public int Number { get; set; }

        public bool IsLayerFrozenInViewport(ObjectId layerId) => frozenLayers_.Contains(layerId);

        public void FreezeLayersInViewport(IEnumerator layerIds)
        {
            while (layerIds.MoveNext())
                if (!frozenLayers_.Contains((ObjectId)layerIds.Current))
                    frozenLayers_.Add((ObjectId)layerIds.Current);
        }

        public void ThawLayersInViewport(IEnumerator layerIds)
        {
            while (layerIds.MoveNext())
                frozenLayers_.Remove((ObjectId)layerIds.Current);
        }

        public void ThawAllLayersInViewport() { frozenLayers_.Clear(); }

        internal override DBObject Copy()
        {
            var copy = (Viewport)base.Copy();
            copy.frozenLayers_ = new List<ObjectId>(frozenLayers_);
            return copy;
        }
    }

    public partial class Database
    {
        ObjectId linetypeTableId_;
        ObjectId blockTableId_;
        bool tileMode_ = true;

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectEventHandler ObjectReappended;
        public event ObjectEventHandler ObjectUnappended;
        public event ObjectErasedEventHandler ObjectErased;
        public event EventHandler DatabaseToBeDestroyed;

        public ObjectId LinetypeTableId
        {
            get
            {
                if (linetypeTableId_.IsNull)
                {
                    linetypeTableId_ = AddObject(new LinetypeTable(), ObjectId.Null);
                    var linetypes = (LinetypeTable)linetypeTableId_.Object;
                    linetypes.Add(new LinetypeTableRecord { Name = "ByBlock" });
                    linetypes.Add(new LinetypeTableRecord { Name = "ByLayer" });
                    linetypes.Add(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
                }
                return linetypeTableId_;
            }
        }

        public ObjectId BlockTableId
        {
            get
            {
                if (blockTableId_.IsNull)
                {
                    blockTableId_ = AddObject(new BlockTable(), ObjectId.Null);
                    var blocks = (BlockTable)blockTableId_.Object;
                    blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
                    blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
                }
                return blockTableId_;
            }
        }

        public ObjectId ContinuousLinetype => ((LinetypeTable)LinetypeTableId.Object)["Continuous"];
        public ObjectId ByLayerLinetype => ((LinetypeTable)LinetypeTableId.Object)["ByLayer"];
        public ObjectId ByBlockLinetype => ((LinetypeTable)LinetypeTableId.Object)["ByBlock"];

        public bool TileMode
        {
            get { return tileMode_; }
            set { tileMode_ = value; }
        }

        public bool PlotStyleMode { get; set; } = true;

        Autodesk.AutoCAD.LayerManager.LayerFilterTree layerFilters_;

        public Autodesk.AutoCAD.LayerManager.LayerFilterTree LayerFilters
        {
            get { return layerFilters_ ?? (layerFilters_ = Autodesk.AutoCAD.LayerManager.LayerFilterTree.CreateDefault()); }
            set { layerFilters_ = value; }
        }

        // The paper-space viewports of the current layout, the overall viewport first.
        public ObjectIdCollection GetViewports(bool bGetPaperspaceVports)
        {
            // This stub ignores bGetPaperspaceVports and returns every viewport that is not
            // erased, across all layouts, in the order of Database.Objects; AutoCAD limits the
            // result to the current layout.
            var ids = new ObjectIdCollection();
            foreach (var obj in Objects.Values)
                if (obj is Viewport && !obj.IsErased)
                    ids.Add(obj.ObjectId);
            return ids;
        }

        internal void RaiseObjectAppended(DBObject obj) { ObjectAppended?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void RaiseObjectModified(DBObject obj) { ObjectModified?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void RaiseObjectReappended(DBObject obj) { ObjectReappended?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void RaiseObjectUnappended(DBObject obj) { ObjectUnappended?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void RaiseObjectErased(DBObject obj, bool erased) { ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased)); }
        internal void RaiseDatabaseToBeDestroyed() { DatabaseToBeDestroyed?.Invoke(this, EventArgs.Empty); }
    }

    public partial class BlockTableRecord
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public partial class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public partial class ObjectErasedEventArgs : EventArgs
    {
        public ObjectErasedEventArgs(DBObject obj, bool erased)
        {
            DBObject = obj;
            Erased = erased;
        }
        public DBObject DBObject { get; }
        public bool Erased { get; }
    }

    public partial class TransactionManager : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => TopTransaction.GetObject(id, mode, openErased);

        /// <summary>
        /// This stub ignores forceOpenOnLockedLayer, which AutoCAD uses to open an entity for write
        /// even when its layer is locked.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => TopTransaction.GetObject(id, mode, openErased);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { TopTransaction.AddNewlyCreatedDBObject(obj, add); }

        /// <summary>
        /// This stub's QueueForGraphicsFlush and FlushGraphics do nothing; in AutoCAD they queue
        /// and push pending changes to the display.
        /// </summary>
        public void QueueForGraphicsFlush()
        {
        }

        public void FlushGraphics()
        {
        }

        public void Dispose()
        {
        }
    }

    public partial class Transaction
    {
        /// <summary>
        /// Here too forceOpenOnLockedLayer is dropped, so an entity on a locked layer opens as any
        /// other would.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => GetObject(id, mode, openErased);
    }

    public static partial class SymbolUtilityServices
    {
        public const string LayerZeroName = "0";
        public const string LayerDefpointsName = "Defpoints";

        public static ObjectId GetLayerZeroId(Database db) => ((LayerTable)db.LayerTableId.Object)[LayerZeroName];

        public static ObjectId GetLayerDefpointsId(Database db) => ((LayerTable)db.LayerTableId.Object)[LayerDefpointsName];

        public static ObjectId GetLinetypeContinuousId(Database db) => db.ContinuousLinetype;

        public static bool IsLayerZeroName(string name) => string.Equals(name, LayerZeroName, StringComparison.OrdinalIgnoreCase);

        public static bool IsLayerDefpointsName(string name) => string.Equals(name, LayerDefpointsName, StringComparison.OrdinalIgnoreCase);
    }

    // The services of the running host; the working database is the active drawing's unless one is set.
    public partial class HostApplicationServices
    {
        static Database workingDatabase_;

        protected HostApplicationServices() { }

        public static HostApplicationServices Current { get; set; } = new HostApplicationServices();

        public static Database WorkingDatabase
        {
            get
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                return workingDatabase_ ?? doc?.Database;
            }
            set { workingDatabase_ = value; }
        }
    }
}
