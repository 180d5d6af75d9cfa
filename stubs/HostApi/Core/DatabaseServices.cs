// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices): objects are kept in
// memory by id; a transaction hands them out and commits or aborts the changes made through it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2,
    }

    public partial struct ObjectId : IComparable<ObjectId>
    {
        readonly long handle_;
        readonly Database database_;

        internal ObjectId(Database database, long handle)
        {
            database_ = database;
            handle_ = handle;
        }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => handle_ == 0;
        public bool IsValid => handle_ != 0 && database_ != null && database_.Objects.ContainsKey(handle_);
        public bool IsErased => IsValid && database_.Objects[handle_].IsErased;
        public Database Database => database_;
        public long Handle => handle_;

        internal DBObject Object => IsValid ? database_.Objects[handle_] : null;

        public int CompareTo(ObjectId other) => handle_.CompareTo(other.handle_);
        public override bool Equals(object obj) => obj is ObjectId && ((ObjectId)obj).handle_ == handle_ && ((ObjectId)obj).database_ == database_;
        public override int GetHashCode() => handle_.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + handle_ + ")";
    }

    public partial class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public Database Database => ObjectId.Database;
        public bool IsErased { get; internal set; }
        public bool IsWriteEnabled { get; internal set; }
        public bool IsNewObject => ObjectId.IsNull;

        public virtual void Erase()
        {
            // Erase only sets the flag in this stub, even on an object not open for write, which
            // the host rejects with an exception.
            IsErased = true;
        }

        public void UpgradeOpen()
        {
            IsWriteEnabled = true;
        }

        public void DowngradeOpen()
        {
            IsWriteEnabled = false;
        }

        public void Dispose()
        {
        }

        internal virtual DBObject Copy() => (DBObject)MemberwiseClone();

        internal virtual void CopyFrom(DBObject other)
        {
            foreach (var field in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy))
                field.SetValue(this, field.GetValue(other));
            for (var type = GetType().BaseType; type != null; type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                    field.SetValue(this, field.GetValue(other));
        }
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<ObjectId> Records = new List<ObjectId>();

        public bool Has(string name) => !this[name].IsNull;

        public ObjectId this[string name]
        {
            // A name that is not found gives ObjectId.Null in this stub, unlike the host, which
            // throws an exception with KeyNotFound status.
            get
            {
                foreach (var id in Records)
                {
                    var record = (SymbolTableRecord)id.Object;
                    if (!record.IsErased && string.Equals(record.Name, name, StringComparison.OrdinalIgnoreCase))
                        return id;
                }
                return ObjectId.Null;
            }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (record.Name != null && Has(record.Name))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.DuplicateRecordName);
            var id = Database.AddObject(record, ObjectId);
            Records.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var id in Records.ToArray())
                if (!id.IsErased)
                    yield return id;
        }
    }

    public partial class LayerTable : SymbolTable { }

    public partial class LayerTableRecord : SymbolTableRecord { }

    public partial class Database : IDisposable
    {
        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        long nextHandle_ = 1;

        public Database() : this(true, false) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // Both arguments are ignored in this stub, so every database gets a layer table
            // holding layer "0", whereas the host gives an empty database when buildDefaultDrawing
            // is false.
            TransactionManager = new TransactionManager(this);
            LayerTableId = AddObject(new LayerTable(), ObjectId.Null);
            var layer0 = new LayerTableRecord { Name = "0" };
            var layers = (LayerTable)LayerTableId.Object;
            Clayer = layers.Add(layer0);
            layer0.LinetypeObjectId = ContinuousLinetype;
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId Clayer { get; set; }

        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            var id = new ObjectId(this, nextHandle_++);
            obj.ObjectId = id;
            obj.OwnerId = owner;
            Objects[id.Handle] = obj;
            return id;
        }

        public void Dispose()
        {
        }
    }

    public partial class TransactionManager
    {
        readonly Database database_;
        readonly Stack<Transaction> transactions_ = new Stack<Transaction>();

        internal TransactionManager(Database database) { database_ = database; }

        public Transaction TopTransaction => transactions_.Count > 0 ? transactions_.Peek() : null;
        public int NumberOfActiveTransactions => transactions_.Count;

        public Transaction StartTransaction()
        {
            var tr = new Transaction(database_, this);
            transactions_.Push(tr);
            return tr;
        }

        /// <summary>
        /// With no transaction started, this throws NullReferenceException in this stub, whereas
        /// the host throws its own exception for having no active transaction.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => TopTransaction.GetObject(id, mode);

        internal void End(Transaction tr)
        {
            if (transactions_.Count > 0 && transactions_.Peek() == tr)
                transactions_.Pop();
        }
    }

    // Changes made through a transaction go to the objects themselves; the transaction keeps a copy of
    // each object it opened for write, and puts the copies back when it is aborted or disposed uncommitted.
    public partial class Transaction : IDisposable
    {
        readonly Database database_;
        readonly TransactionManager manager_;
        readonly Dictionary<long, DBObject> originals_ = new Dictionary<long, DBObject>();
        readonly List<ObjectId> added_ = new List<ObjectId>();
        bool done_;

        internal Transaction(Database database, TransactionManager manager)
        {
            database_ = database;
            manager_ = manager;
        }

        public TransactionManager TransactionManager => manager_;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            var obj = id.Object;
            if (obj == null || (obj.IsErased && !openErased))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite)
            {
                if (!originals_.ContainsKey(id.Handle) && !added_.Contains(id))
                    originals_[id.Handle] = obj.Copy();
                obj.IsWriteEnabled = true;
                obj.IsModified = true;
            }
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                added_.Add(obj.ObjectId);
        }

        // A nested transaction hands what it changed to the one around it, which can still abort it.
        public void Commit()
        {
            done_ = true;
            manager_.End(this);
            var outer = manager_.TopTransaction;
            if (outer != null)
            {
                foreach (var pair in originals_)
                    if (!outer.originals_.ContainsKey(pair.Key))
                        outer.originals_[pair.Key] = pair.Value;
                outer.added_.AddRange(added_);
            }
            else
                Close();
        }

        public void Abort()
        {
            if (!done_)
            {
                foreach (var pair in originals_)
                    database_.Objects[pair.Key].CopyFrom(pair.Value);
                foreach (var id in added_)
                    database_.Objects[id.Handle].IsErased = true;
            }
            done_ = true;
            manager_.End(this);
            Close();
        }

        // The objects opened for write are closed when the outermost transaction ends.
        void Close()
        {
            foreach (var handle in originals_.Keys)
            {
                database_.Objects[handle].IsWriteEnabled = false;
                database_.Objects[handle].IsModified = false;
            }
            foreach (var id in added_)
            {
                database_.Objects[id.Handle].IsWriteEnabled = false;
                database_.Objects[id.Handle].IsModified = false;
            }
        }

        public void Dispose()
        {
            if (!done_)
                Abort();
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 5,
        KeyNotFound = 86,
        WasErased = 84,
        DuplicateRecordName = 118,
        NotApplicable = 3,
        NullObjectPointer = 7,
        BufferTooSmall = 9,
        NotOpenForRead = 81,
    }

    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }
}
