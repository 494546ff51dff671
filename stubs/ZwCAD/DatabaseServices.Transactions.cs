// Stand-in for ZWCAD: ZwSoft.ZwCAD.DatabaseServices transactions. A transaction snapshots an object the first time it
// changes it and restores the snapshots (and removes the objects it created) when it is aborted or disposed uncommitted.
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    // The database's transaction stack; the document's TransactionManager derives from it and shares the stack.
    public class TransactionManager : RXObject
    {
        private readonly Database _db;

        protected internal TransactionManager(Database db)
        {
            _db = db;
        }

        public Transaction StartTransaction() => _db.StartTransaction();

        // The innermost active transaction, null when none.
        public Transaction TopTransaction => _db.TopTransaction;
    }

    public class Transaction : RXObject
    {
        private readonly Database _db;
        private readonly Dictionary<DBObject, DBObject> _snapshots = new Dictionary<DBObject, DBObject>();
        private readonly List<DBObject> _opened = new List<DBObject>();
        private readonly List<DBObject> _created = new List<DBObject>();

        internal Transaction(Database db, Transaction parent)
        {
            _db = db;
            Parent = parent;
        }

        internal Transaction Parent { get; }

        internal bool IsActive { get; private set; } = true;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        // Returns the object itself (its concrete class); ForWrite raises ObjectOpenedForModify the first time in a transaction.
        private DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            }
            var obj = id.Target;
            if (obj == null)
            {
                throw new Runtime.Exception(ErrorStatus.UnknownHandle, "eUnknownHandle: " + id.Handle);
            }
            if (obj.IsErased && !openErased)
            {
                throw new Runtime.Exception(ErrorStatus.WasErased);
            }
            if (IsActive)
            {
                obj.LastTransaction = this;
            }
            // No locked-layer check is made here; AutoCAD throws eOnLockedLayer when an entity on
            // a locked layer is opened for write, unless forceOpenOnLockedLayer is set.
            if (mode == OpenMode.ForWrite)
            {
                obj.Db.OpenForWrite(obj, IsActive ? this : null);
            }
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            // In this stub, passing false does nothing, and so does an object already created in a
            // transaction; in the AutoCAD-style API, false takes an added object back out of the
            // transaction.
            if (obj == null || !add || !IsActive || obj.Db == null || obj.CreatedIn != null)
            {
                return;
            }
            RegisterCreated(obj);
        }

        public void Commit()
        {
            if (!IsActive)
            {
                return;
            }
            foreach (var inner in _db.ActiveTransactions.SkipWhile(t => t != this).Skip(1).Reverse().ToList())
            {
                inner.Commit();
            }
            IsActive = false;
            _db.ActiveTransactions.Remove(this);
            var parent = Parent != null && Parent.IsActive ? Parent : null;
            foreach (var pair in _snapshots)
            {
                if (pair.Key.WriteTransaction == this)
                {
                    pair.Key.WriteTransaction = null;
                }
                if (parent != null && !parent._snapshots.ContainsKey(pair.Key) && pair.Key.CreatedIn != parent)
                {
                    parent._snapshots[pair.Key] = pair.Value;
                }
            }
            foreach (var obj in _created)
            {
                if (obj.WriteTransaction == this)
                {
                    obj.WriteTransaction = null;
                }
                obj.CreatedIn = parent;
                parent?._created.Add(obj);
            }
            foreach (var obj in _opened)
            {
                obj.Db?.RaiseModified(obj);
            }
        }

        public void Abort()
        {
            if (!IsActive)
            {
                return;
            }
            foreach (var inner in _db.ActiveTransactions.SkipWhile(t => t != this).Skip(1).Reverse().ToList())
            {
                inner.Abort();
            }
            IsActive = false;
            _db.ActiveTransactions.Remove(this);
            foreach (var pair in _snapshots)
            {
                pair.Key.CopyStateFrom(pair.Value);
                if (pair.Key.WriteTransaction == this)
                {
                    pair.Key.WriteTransaction = null;
                }
            }
            for (var i = _created.Count - 1; i >= 0; i--)
            {
                var obj = _created[i];
                obj.CreatedIn = null;
                obj.WriteTransaction = null;
                obj.Db?.RemoveFromStore(obj);
            }
        }

        // Dispose without Commit aborts.
        protected override void Dispose(bool disposing)
        {
            if (IsActive)
            {
                Abort();
            }
        }

        internal void Snapshot(DBObject obj)
        {
            if (obj.CreatedIn == this || _snapshots.ContainsKey(obj))
            {
                return;
            }
            _snapshots[obj] = obj.Snapshot();
        }

        internal void RegisterOpenForWrite(DBObject obj)
        {
            Snapshot(obj);
            obj.WriteTransaction = this;
            _opened.Add(obj);
        }

        internal void RegisterCreated(DBObject obj)
        {
            obj.CreatedIn = this;
            obj.WriteTransaction = this;
            _created.Add(obj);
        }
    }
}
