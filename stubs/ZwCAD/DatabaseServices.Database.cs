// Stand-in for ZWCAD: ZwSoft.ZwCAD.DatabaseServices.Database, the drawing database held in memory: an object store keyed
// by handle, the symbol tables, the multileader style dictionary, model space, events, cloning between databases,
// linetype files, and reading/saving drawings in the stand-in's XML format (DatabaseServices.Drawing.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Keeps drawing objects in memory in a handle-keyed store. Reset builds the containers at
    /// fixed handles, and AddDefaults adds any missing default records. AddToStore gives each
    /// object a handle, taking a pending or free unreserved one, then registers it with the
    /// innermost active transaction and recurses into the objects it owns. Transactions form a
    /// stack whose top snapshots objects before writes for rollback. Cloning goes through
    /// CloneContext: Pair records source-to-clone ids in the IdMapping and queues each clone, then
    /// Translate rewrites the queued clones' references. Between databases, Translate also clones
    /// referenced records that the target lacks.
    /// </summary>
    public sealed class Database : RXObject
    {
        // Fixed handles of the containers (never written to a drawing file).
        internal const long BlockTableHandle = 0x1;
        internal const long LayerTableHandle = 0x2;
        internal const long LinetypeTableHandle = 0x5;
        internal const long RegAppTableHandle = 0x9;
        internal const long MLeaderStyleDictionaryHandle = 0x12;
        internal const long ModelSpaceHandle = 0x1F;
        internal const long FirstFreeHandle = 0x20;

        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private readonly HashSet<long> _reserved = new HashSet<long>();
        private long _nextHandle = FirstFreeHandle;
        private ObjectId _clayer;
        private ObjectId _mleaderStyle;

        internal readonly List<Transaction> ActiveTransactions = new List<Transaction>();

        // Handles wanted by objects about to become resident (a drawing being read).
        internal Dictionary<DBObject, long> PendingHandles;

        // buildDefaultDrawing: layer "0", linetypes ByBlock/ByLayer/Continuous, regapp ACAD, multileader style "Standard".
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // The noDocument argument is never read in this stub, whereas in ZWCAD it decides
            // whether the new database is tied to the current document.
            TransactionManager = new TransactionManager(this);
            Reset(buildDefaultDrawing);
        }

        public TransactionManager TransactionManager { get; }

        internal BlockTable BlockTable { get; private set; }

        internal LayerTable LayerTable { get; private set; }

        internal LinetypeTable LinetypeTable { get; private set; }

        internal RegAppTable RegAppTable { get; private set; }

        internal DBDictionary MLeaderStyleDictionary { get; private set; }

        internal BlockTableRecord ModelSpaceRecord { get; private set; }

        public ObjectId BlockTableId => BlockTable.ObjectId;

        public ObjectId LayerTableId => LayerTable.ObjectId;

        public ObjectId LinetypeTableId => LinetypeTable.ObjectId;

        public ObjectId RegAppTableId => RegAppTable.ObjectId;

        public ObjectId MLeaderStyleDictionaryId => MLeaderStyleDictionary.ObjectId;

        public ObjectId CurrentSpaceId => ModelSpaceRecord.ObjectId;

        // The current layer.
        public ObjectId Clayer
        {
            get => _clayer.IsValid && !_clayer.IsErased ? _clayer : LayerTable.Find("0")?.ObjectId ?? ObjectId.Null;
            set => _clayer = value;
        }

        // The current multileader style.
        public ObjectId MLeaderstyle
        {
            get
            {
                if (_mleaderStyle.IsValid && !_mleaderStyle.IsErased)
                {
                    return _mleaderStyle;
                }
                var standard = MLeaderStyleDictionary.Live.FirstOrDefault(e => string.Equals(e.Key, "Standard", StringComparison.OrdinalIgnoreCase)).Value
                    ?? MLeaderStyleDictionary.Live.FirstOrDefault().Value;
                return standard?.ObjectId ?? ObjectId.Null;
            }
            set => _mleaderStyle = value;
        }

        public ObjectId ContinuousLinetype => LinetypeTable.Find("Continuous")?.ObjectId ?? ObjectId.Null;

        public event ObjectEventHandler ObjectAppended;

        public event ObjectEventHandler ObjectModified;

        public event ObjectEventHandler ObjectOpenedForModify;

        internal void RaiseAppended(DBObject obj) => ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));

        internal void RaiseModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));

        // ----- object store -----

        internal DBObject Find(long handle) => _objects.TryGetValue(handle, out var obj) ? obj : null;

        internal IEnumerable<DBObject> AllObjects => _objects.Values;

        internal void Reserve(long handle) => _reserved.Add(handle);

        private long NewHandle()
        {
            while (_objects.ContainsKey(_nextHandle) || _reserved.Contains(_nextHandle))
            {
                _nextHandle++;
            }
            return _nextHandle++;
        }

        // Makes the object (and what it owns) resident: a handle, the creating transaction, ObjectAppended.
        internal void AddToStore(DBObject obj, bool raise, long handle = 0)
        {
            if (obj.Db == this)
            {
                return;
            }
            if (obj.Db != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            if (handle == 0 && PendingHandles != null && PendingHandles.TryGetValue(obj, out var wanted))
            {
                handle = wanted;
            }
            if (handle == 0 || _objects.ContainsKey(handle))
            {
                handle = NewHandle();
            }
            _reserved.Remove(handle);
            obj.Db = this;
            obj.HandleValue = handle;
            _objects[handle] = obj;
            var top = TopTransaction;
            if (top != null && obj.CreatedIn == null)
            {
                top.RegisterCreated(obj);
            }
            if (raise)
            {
                RaiseAppended(obj);
            }
            foreach (var child in obj.OwnedObjects().ToList())
            {
                child.OwnerObject = obj;
                AddToStore(child, raise);
            }
        }

        internal void RemoveFromStore(DBObject obj)
        {
            if (obj.Db == this && _objects.TryGetValue(obj.HandleValue, out var stored) && ReferenceEquals(stored, obj))
            {
                _objects.Remove(obj.HandleValue);
            }
            obj.Db = null;
            obj.HandleValue = 0;
        }

        // An empty database: the containers; with defaults, the default records too.
        internal void Reset(bool defaults)
        {
            _objects.Clear();
            _reserved.Clear();
            _nextHandle = FirstFreeHandle;
            _clayer = ObjectId.Null;
            _mleaderStyle = ObjectId.Null;
            BlockTable = new BlockTable();
            LayerTable = new LayerTable();
            LinetypeTable = new LinetypeTable();
            RegAppTable = new RegAppTable();
            MLeaderStyleDictionary = new DBDictionary();
            AddToStore(BlockTable, false, BlockTableHandle);
            AddToStore(LayerTable, false, LayerTableHandle);
            AddToStore(LinetypeTable, false, LinetypeTableHandle);
            AddToStore(RegAppTable, false, RegAppTableHandle);
            AddToStore(MLeaderStyleDictionary, false, MLeaderStyleDictionaryHandle);
            ModelSpaceRecord = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            ModelSpaceRecord.OwnerObject = BlockTable;
            BlockTable.Records.Add(ModelSpaceRecord);
            AddToStore(ModelSpaceRecord, false, ModelSpaceHandle);
            if (defaults)
            {
                AddDefaults();
            }
        }

        // The default records a drawing always has (added when missing).
        internal void AddDefaults()
        {
            AddDefault(LinetypeTable, new LinetypeTableRecord { Name = "ByBlock" }, 0x14);
            AddDefault(LinetypeTable, new LinetypeTableRecord { Name = "ByLayer" }, 0x15);
            AddDefault(LinetypeTable, new LinetypeTableRecord { Name = "Continuous", Description = "Solid line" }, 0x16);
            AddDefault(LayerTable, new LayerTableRecord { Name = "0" }, 0x10);
            AddDefault(RegAppTable, new RegAppTableRecord { Name = "ACAD" }, 0x11);
            if (!MLeaderStyleDictionary.Contains("Standard"))
            {
                var style = new MLeaderStyle { Name = "Standard" };
                style.OwnerObject = MLeaderStyleDictionary;
                MLeaderStyleDictionary.Entries.Add(new KeyValuePair<string, DBObject>("Standard", style));
                AddToStore(style, false, _objects.ContainsKey(0x13) ? 0 : 0x13);
            }
        }

        private void AddDefault(SymbolTable table, SymbolTableRecord record, long handle)
        {
            if (table.Has(record.Name))
            {
                return;
            }
            record.OwnerObject = table;
            table.Records.Add(record);
            AddToStore(record, false, _objects.ContainsKey(handle) || _reserved.Contains(handle) ? 0 : handle);
        }

        // The model-space entities (not erased), in append order.
        internal IEnumerable<Entity> ModelSpaceEntities() => ModelSpaceRecord.Entities.Where(e => !e.IsErased).ToList();

        // The last entity appended to model space (not erased).
        internal ObjectId LastEntityId => ModelSpaceRecord.Entities.LastOrDefault(e => !e.IsErased)?.ObjectId ?? ObjectId.Null;

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (_objects.ContainsKey(objHandle.Value) || (createIfNotFound && objHandle.Value > 0))
            {
                return new ObjectId(this, objHandle.Value);
            }
            throw new Runtime.Exception(ErrorStatus.UnknownHandle, "eUnknownHandle: " + objHandle);
        }

        // ----- transactions -----

        internal Transaction TopTransaction => ActiveTransactions.Count == 0 ? null : ActiveTransactions[ActiveTransactions.Count - 1];

        internal Transaction StartTransaction()
        {
            var transaction = new Transaction(this, TopTransaction);
            ActiveTransactions.Add(transaction);
            return transaction;
        }

        // Open for write (GetObject ForWrite / UpgradeOpen): ObjectOpenedForModify once per object and transaction.
        internal void OpenForWrite(DBObject obj, Transaction transaction)
        {
            if (obj.Db != this)
            {
                return;
            }
            transaction = transaction
                ?? (obj.LastTransaction != null && obj.LastTransaction.IsActive ? obj.LastTransaction : TopTransaction);
            if (obj.WriteTransaction != null && obj.WriteTransaction.IsActive)
            {
                TopTransaction?.Snapshot(obj);
                return;
            }
            if (transaction == null)
            {
                return;
            }
            transaction.RegisterOpenForWrite(obj);
            TopTransaction?.Snapshot(obj);
            ObjectOpenedForModify?.Invoke(this, new ObjectEventArgs(obj));
        }

        // A change made without an explicit open for write: kept for rollback by the innermost transaction, no events.
        internal void TouchForWrite(DBObject obj)
        {
            if (obj.Db == this)
            {
                TopTransaction?.Snapshot(obj);
            }
        }

        // ----- linetypes -----

        // Reads "*NAME,description" + pattern lines of a .lin file; adds the named linetype ("*" = all) when missing.
        public void LoadLineTypeFile(string ltypeName, string filename)
        {
            var path = ExistingPath(filename) ?? throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + filename);
            var lines = File.ReadAllLines(path);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (!line.StartsWith("*"))
                {
                    continue;
                }
                var comma = line.IndexOf(',');
                var name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                var description = comma < 0 ? "" : line.Substring(comma + 1).Trim();
                var pattern = "";
                for (var j = i + 1; j < lines.Length; j++)
                {
                    var next = lines[j].Trim();
                    if (next.Length == 0 || next.StartsWith(";"))
                    {
                        continue;
                    }
                    if (!next.StartsWith("*"))
                    {
                        pattern = next;
                    }
                    break;
                }
                if ((ltypeName == "*" || string.Equals(name, ltypeName, StringComparison.OrdinalIgnoreCase)) && !LinetypeTable.Has(name))
                {
                    LinetypeTable.Add(new LinetypeTableRecord { Name = name, Description = description, Pattern = pattern });
                }
            }
        }

        // ----- drawing files -----

        // Reads a drawing in the stand-in's XML format (see DatabaseServices.Drawing.cs), replacing this database's contents.
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => ReadDrawing(fileName);

        /// <summary>
        /// Both ReadDwgFile overloads read only this stub's XML format and ignore the open mode or
        /// file sharing, code-page conversion and password, unlike ZWCAD, which reads binary DWG
        /// files and applies those arguments.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password) => ReadDrawing(fileName);

        private void ReadDrawing(string fileName)
        {
            var path = ExistingPath(fileName) ?? throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
            DrawingFile.Read(this, path);
        }

        // The path as given, or with Windows separators turned into '/' when that names a file (the plug-in builds
        // its paths with '\'), or a file of that folder whose name differs only in case; null when none exists.
        internal static string ExistingPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (File.Exists(path))
            {
                return path;
            }
            var unix = path.Replace('\\', '/');
            if (File.Exists(unix))
            {
                return unix;
            }
            // Windows file names ignore case (Mono 6.8 no longer maps them under MONO_IOMAP).
            var folder = Path.GetDirectoryName(unix);
            return Directory.Exists(folder)
                ? Directory.EnumerateFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(unix), StringComparison.OrdinalIgnoreCase))
                : null;
        }

        internal void SaveToFile(string path) => DrawingFile.Write(this, path);

        // ----- cloning -----

        // Copies this database's model space into a block definition named blockName (replacing the contents of an existing one).
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // The preserveSourceDatabase argument is never read here, whereas ZWCAD uses it to
            // decide whether the source database may be altered by the insert.
            if (dataBase == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            var context = new CloneContext(dataBase, this, new IdMapping());
            var record = BlockTable.Find(blockName) as BlockTableRecord;
            if (record == null)
            {
                record = new BlockTableRecord { Name = blockName };
                BlockTable.Add(record);
            }
            else
            {
                TouchForWrite(record);
                foreach (var e in record.Entities.Where(e => !e.IsErased).ToList())
                {
                    e.Erase();
                }
                record.Entities.Clear();
            }
            foreach (var entity in dataBase.ModelSpaceEntities())
            {
                var clone = context.Clone(entity);
                record.AppendEntity((Entity)clone);
                context.Pair(entity, clone);
            }
            context.Translate();
            return record.ObjectId;
        }

        // Clones objects of this database into an owner (table, dictionary or block table record) of another (or this) database.
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // The deferTranslation argument is ignored: ids are always translated before this
            // returns, whereas ZWCAD skips translation when it is true.
            var target = id.Database ?? throw new Runtime.Exception(ErrorStatus.NullObjectId);
            CloneObjects(identifiers, id, mapping, cloning, target, false);
        }

        // Clones objects of this database into an owner of this database; name clashes get a new name.
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferTranslation)
        {
            // The deferTranslation argument is ignored here too, so translation always runs at
            // once, unlike ZWCAD, which defers it when the argument is true.
            if (id.Database != this)
            {
                throw new Runtime.Exception(ErrorStatus.WrongDatabase);
            }
            CloneObjects(identifiers, id, mapping, DuplicateRecordCloning.MangleName, this, true);
        }

        private void CloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, Database target, bool deep)
        {
            if (ids == null || mapping == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            var owner = ownerId.Target ?? throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: no owner " + ownerId.Handle);
            var context = new CloneContext(this, target, mapping);
            foreach (var sourceId in ids)
            {
                if (sourceId.IsNull)
                {
                    mapping.Add(new IdPair(sourceId, ObjectId.Null));
                    continue;
                }
                var source = sourceId.Target;
                if (source == null || source.Db != this)
                {
                    throw new Runtime.Exception(ErrorStatus.WrongDatabase, "eWrongDatabase: " + sourceId.Handle);
                }
                if (mapping.Contains(sourceId))
                {
                    continue;
                }
                switch (owner)
                {
                    case SymbolTable table when source is SymbolTableRecord record:
                        var existing = table.Find(record.Name);
                        if (existing == null || cloning == DuplicateRecordCloning.MangleName)
                        {
                            var clone = (SymbolTableRecord)context.Clone(source);
                            for (var n = 1; table.Has(clone.Name); n++)
                            {
                                clone.Name = record.Name + "$" + n;
                            }
                            table.Add(clone);
                            context.Pair(source, clone);
                        }
                        else if (cloning == DuplicateRecordCloning.Replace && !ReferenceEquals(existing, source))
                        {
                            context.Replace(existing, source);
                        }
                        else
                        {
                            mapping.Add(new IdPair(sourceId, existing.ObjectId));
                        }
                        break;
                    case DBDictionary dictionary:
                        var key = (source.OwnerObject as DBDictionary)?.KeyOf(source) ?? (source as MLeaderStyle)?.Name ?? "*A";
                        var found = dictionary.Contains(key) ? dictionary.GetAt(key).Target : null;
                        if (found == null || deep || cloning == DuplicateRecordCloning.MangleName)
                        {
                            var clone = context.Clone(source);
                            dictionary.SetAt(dictionary.FreeKey(key), clone);
                            context.Pair(source, clone);
                        }
                        else if (cloning == DuplicateRecordCloning.Replace && !ReferenceEquals(found, source))
                        {
                            context.Replace(found, source);
                        }
                        else
                        {
                            mapping.Add(new IdPair(sourceId, found.ObjectId));
                        }
                        break;
                    case BlockTableRecord block when source is Entity:
                        var entity = (Entity)context.Clone(source);
                        block.AppendEntity(entity);
                        context.Pair(source, entity);
                        break;
                    default:
                        throw new Runtime.Exception(ErrorStatus.IllegalReplacement, "eIllegalReplacement: " + source.TypeName + " into " + owner.TypeName);
                }
            }
            context.Translate();
        }
    }

    // One cloning operation: clones objects, records source -> clone pairs in the IdMapping, and rewrites the clones'
    // references; between databases, referenced records (blocks, layers, linetypes, styles) missing in the target come too.
    internal sealed class CloneContext
    {
        private readonly Database _source;
        private readonly Database _target;
        private readonly IdMapping _map;
        private readonly Queue<DBObject> _pending = new Queue<DBObject>();

        internal CloneContext(Database source, Database target, IdMapping map)
        {
            _source = source;
            _target = target;
            _map = map;
        }

        private bool CrossDatabase => !ReferenceEquals(_source, _target);

        internal DBObject Clone(DBObject source) => source.CloneDetached(true);

        // Records the pair (and the pairs of the owned objects, in order); the clone must be resident.
        internal void Pair(DBObject source, DBObject clone)
        {
            _map.Add(new IdPair(source.ObjectId, clone.ObjectId));
            _pending.Enqueue(clone);
            var sourceChildren = source.OwnedObjects().Where(c => !c.IsErased).ToList();
            var cloneChildren = clone.OwnedObjects().ToList();
            for (var i = 0; i < sourceChildren.Count && i < cloneChildren.Count; i++)
            {
                Pair(sourceChildren[i], cloneChildren[i]);
            }
        }

        // DuplicateRecordCloning.Replace: the existing record takes the source's contents and keeps its id.
        internal void Replace(DBObject existing, DBObject source)
        {
            var clone = source.CloneDetached(true);
            _target.TouchForWrite(existing);
            foreach (var old in existing.OwnedObjects().Where(o => !o.IsErased).ToList())
            {
                old.Erase();
            }
            var name = (existing as SymbolTableRecord)?.Name;
            existing.CopyStateFrom(clone);
            if (existing is SymbolTableRecord record && name != null)
            {
                record.Name = name;
            }
            foreach (var child in existing.OwnedObjects().ToList())
            {
                child.OwnerObject = existing;
                _target.AddToStore(child, true);
            }
            Pair(source, existing);
        }

        internal void Translate()
        {
            while (_pending.Count > 0)
            {
                var clone = _pending.Dequeue();
                clone.MapReferences(Map);
                if (CrossDatabase && clone is Entity entity)
                {
                    Bring(_source.LayerTable, _target.LayerTable, entity.Layer);
                    Bring(_source.LinetypeTable, _target.LinetypeTable, entity.Linetype);
                }
            }
        }

        private void Bring(SymbolTable from, SymbolTable to, string name)
        {
            if (!to.Has(name) && from.Find(name) is SymbolTableRecord record)
            {
                Map(record.ObjectId);
            }
        }

        private ObjectId Map(ObjectId id)
        {
            if (id.IsNull)
            {
                return id;
            }
            if (_map.TryGet(id, out var mapped))
            {
                return mapped;
            }
            if (!CrossDatabase || id.Database != _source)
            {
                return id;
            }
            var source = id.Target;
            switch (source)
            {
                case SymbolTableRecord record:
                    var table = TableOf(record);
                    var existing = table?.Find(record.Name);
                    if (existing != null)
                    {
                        _map.Add(new IdPair(id, existing.ObjectId));
                        return existing.ObjectId;
                    }
                    if (table == null)
                    {
                        return ObjectId.Null;
                    }
                    var clone = (SymbolTableRecord)Clone(record);
                    table.Add(clone);
                    Pair(record, clone);
                    return clone.ObjectId;
                case MLeaderStyle style:
                    var key = (style.OwnerObject as DBDictionary)?.KeyOf(style) ?? style.Name;
                    var dictionary = _target.MLeaderStyleDictionary;
                    if (dictionary.Contains(key))
                    {
                        var found = dictionary.GetAt(key);
                        _map.Add(new IdPair(id, found));
                        return found;
                    }
                    var styleClone = Clone(style);
                    dictionary.SetAt(key, styleClone);
                    Pair(style, styleClone);
                    return styleClone.ObjectId;
                default:
                    return ObjectId.Null;
            }
        }

        private SymbolTable TableOf(SymbolTableRecord record) =>
            record is BlockTableRecord ? _target.BlockTable
            : record is LayerTableRecord ? _target.LayerTable
            : record is LinetypeTableRecord ? (SymbolTable)_target.LinetypeTable
            : record is RegAppTableRecord ? _target.RegAppTable
            : null;
    }
}
