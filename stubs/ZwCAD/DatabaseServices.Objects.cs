// Stand-in for ZWCAD: ZwSoft.ZwCAD.DatabaseServices database objects (DBObject with xdata, symbol tables and records,
// the dictionary, the multileader style), kept in memory by Database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    // Marks the fields that are an object's identity or its open state, not its contents:
    // snapshots (transaction rollback) and record replacement (cloning) leave them alone.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NonStateAttribute : Attribute
    {
    }

    public abstract class Drawable : RXObject
    {
        public ObjectId Id => DrawableId;

        internal virtual ObjectId DrawableId => ObjectId.Null;
    }

    public abstract partial class DBObject : Drawable
    {
        [NonState]
        internal Database Db;

        [NonState]
        internal long HandleValue;

        // The owning object (a table, a dictionary, a block table record, a polyline or a block reference).
        [NonState]
        internal DBObject OwnerObject;

        // The transaction this object is open for write in (null = not write-open).
        [NonState]
        internal Transaction WriteTransaction;

        // The transaction this object was last opened in.
        [NonState]
        internal Transaction LastTransaction;

        // The transaction this object was created in (rolled back = removed).
        [NonState]
        internal Transaction CreatedIn;

        private bool _erased;

        // Flat xdata: groups, each (1001, app) followed by its items.
        private List<TypedValue> _xdata = new List<TypedValue>();

        public ObjectId ObjectId => Db == null ? ObjectId.Null : new ObjectId(Db, HandleValue);

        internal override ObjectId DrawableId => ObjectId;

        public Handle Handle => new Handle(HandleValue);

        public ObjectId OwnerId => OwnerObject?.ObjectId ?? ObjectId.Null;

        public Database Database => Db;

        public bool IsErased => _erased;

        public bool IsWriteEnabled => Db == null || (WriteTransaction != null && WriteTransaction.IsActive);

        public void UpgradeOpen() => Db?.OpenForWrite(this, null);

        public void Erase()
        {
            if (_erased)
            {
                return;
            }
            Db?.TouchForWrite(this);
            _erased = true;
            OnErased();
        }

        // What else an erase does: erases what the object owns; a vertex leaves its polyline.
        internal virtual void OnErased()
        {
            foreach (var child in OwnedObjects().ToList())
            {
                child.Erase();
            }
        }

        // The xdata of every application, copied; null when there is none.
        public ResultBuffer XData
        {
            get => _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            // The setter stores xdata under an application name even when no RegAppTableRecord of
            // that name exists; ZWCAD, like AutoCAD, rejects such xdata with eRegAppIdNotFound.
            set
            {
                Db?.TouchForWrite(this);
                foreach (var group in Groups(value?.AsArray() ?? new TypedValue[0]))
                {
                    RemoveGroup(group.Key);
                    if (group.Value.Count > 1)
                    {
                        _xdata.AddRange(group.Value);
                    }
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var group = Groups(_xdata.ToArray()).FirstOrDefault(g => string.Equals(g.Key, applicationName, StringComparison.OrdinalIgnoreCase));
            return group.Value == null ? null : new ResultBuffer(group.Value.ToArray());
        }

        internal IEnumerable<TypedValue> XDataItems => _xdata;

        private void RemoveGroup(string app)
        {
            var kept = Groups(_xdata.ToArray())
                .Where(g => !string.Equals(g.Key, app, StringComparison.OrdinalIgnoreCase))
                .SelectMany(g => g.Value)
                .ToList();
            _xdata = kept;
        }

        private static IEnumerable<KeyValuePair<string, List<TypedValue>>> Groups(TypedValue[] values)
        {
            List<TypedValue> current = null;
            string app = null;
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    if (current != null)
                    {
                        yield return new KeyValuePair<string, List<TypedValue>>(app, current);
                    }
                    app = Convert.ToString(v.Value);
                    current = new List<TypedValue> { v };
                }
                else if (current != null)
                {
                    current.Add(v);
                }
            }
            if (current != null)
            {
                yield return new KeyValuePair<string, List<TypedValue>>(app, current);
            }
        }

        // A non-resident deep copy, xdata included.
        public object Clone() => CloneDetached(false);

        // The objects this one owns (become resident, are erased and cloned with it).
        internal virtual IEnumerable<DBObject> OwnedObjects() => Enumerable.Empty<DBObject>();

        // Ids this object refers to without owning them; the clone engine rewrites them.
        internal virtual void MapReferences(Func<ObjectId, ObjectId> map)
        {
        }

        // A copy sharing nothing mutable with this object, same identity (used for rollback snapshots).
        internal DBObject Snapshot()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.CopyCollections();
            return copy;
        }

        protected virtual void CopyCollections()
        {
            _xdata = new List<TypedValue>(_xdata);
        }

        // A non-resident copy; its owned objects are cloned too (block reference attributes only for database cloning).
        internal DBObject CloneDetached(bool forDatabase)
        {
            var copy = Snapshot();
            copy.Db = null;
            copy.HandleValue = 0;
            copy.OwnerObject = null;
            copy.WriteTransaction = null;
            copy.LastTransaction = null;
            copy.CreatedIn = null;
            copy._erased = false;
            copy.CloneChildren(forDatabase);
            return copy;
        }

        internal virtual void CloneChildren(bool forDatabase)
        {
        }

        // Copies the contents (all fields but identity and open state) of another object of the same type.
        internal void CopyStateFrom(DBObject source)
        {
            foreach (var field in StateFields(GetType()))
            {
                field.SetValue(this, field.GetValue(source));
            }
        }

        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] StateFields(Type type)
        {
            lock (FieldCache)
            {
                if (!FieldCache.TryGetValue(type, out var fields))
                {
                    var list = new List<FieldInfo>();
                    for (var t = type; t != null && t != typeof(Drawable); t = t.BaseType)
                    {
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(f => f.GetCustomAttribute<NonStateAttribute>() == null));
                    }
                    fields = list.ToArray();
                    FieldCache[type] = fields;
                }
                return fields;
            }
        }

        internal string TypeName => GetType().Name;
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string _name = "";

        public string Name
        {
            get => _name;
            set => _name = value ?? "";
        }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<SymbolTableRecord> Records = new List<SymbolTableRecord>();

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Records = new List<SymbolTableRecord>(Records);
        }

        internal abstract Type RecordType { get; }

        internal override IEnumerable<DBObject> OwnedObjects() => Records;

        public ObjectId Add(SymbolTableRecord value)
        {
            if (value == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            if (!RecordType.IsInstanceOfType(value))
            {
                throw new Runtime.Exception(ErrorStatus.WrongObjectType);
            }
            if (value.Db != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            if (Find(value.Name) != null)
            {
                throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + value.Name);
            }
            Db?.TouchForWrite(this);
            value.OwnerObject = this;
            Records.Add(value);
            Db?.AddToStore(value, true);
            return value.ObjectId;
        }

        // Name lookup is case-insensitive; erased records do not count.
        public bool Has(string key) => Find(key) != null;

        public ObjectId this[string key]
        {
            get
            {
                var record = Find(key);
                if (record == null)
                {
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + key);
                }
                return record.ObjectId;
            }
        }

        internal SymbolTableRecord Find(string name) =>
            Records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        internal IEnumerable<SymbolTableRecord> Live => Records.Where(r => !r.IsErased);

        public IEnumerator<ObjectId> GetEnumerator() => Live.Select(r => r.ObjectId).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class BlockTable : SymbolTable
    {
        internal override Type RecordType => typeof(BlockTableRecord);
    }

    public sealed class LayerTable : SymbolTable
    {
        internal override Type RecordType => typeof(LayerTableRecord);
    }

    public sealed class LinetypeTable : SymbolTable
    {
        internal override Type RecordType => typeof(LinetypeTableRecord);
    }

    public sealed class RegAppTable : SymbolTable
    {
        internal override Type RecordType => typeof(RegAppTableRecord);
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        private Color _color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private ObjectId _linetype;

        public LayerTableRecord()
        {
        }

        public Color Color
        {
            get => _color;
            set => _color = value ?? Color.FromColorIndex(ColorMethod.ByAci, 7);
        }

        public bool IsOff { get; set; }

        public bool IsLocked { get; set; }

        public bool IsFrozen { get; set; }

        // Null means Continuous.
        public ObjectId LinetypeObjectId
        {
            get => _linetype.IsNull && Db != null ? Db.ContinuousLinetype : _linetype;
            set => _linetype = value;
        }

        internal string LinetypeName => (LinetypeObjectId.Target as LinetypeTableRecord)?.Name ?? "Continuous";

        internal override void MapReferences(Func<ObjectId, ObjectId> map) => _linetype = map(_linetype);
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        public LinetypeTableRecord()
        {
        }

        // The description and the pattern line ("A,.5,-.25") as in a .lin file.
        internal string Description = "";

        internal string Pattern = "";
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord()
        {
        }
    }

    // A dictionary of named objects (here: the multileader styles). Keys are case-insensitive.
    public class DBDictionary : DBObject
    {
        internal List<KeyValuePair<string, DBObject>> Entries = new List<KeyValuePair<string, DBObject>>();

        public DBDictionary()
        {
        }

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Entries = new List<KeyValuePair<string, DBObject>>(Entries);
        }

        internal override IEnumerable<DBObject> OwnedObjects() => Entries.Select(e => e.Value);

        internal IEnumerable<KeyValuePair<string, DBObject>> Live => Entries.Where(e => !e.Value.IsErased);

        private int IndexOf(string key) =>
            Entries.FindIndex(e => !e.Value.IsErased && string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string searchKey) => IndexOf(searchKey) >= 0;

        public ObjectId GetAt(string entryName)
        {
            var i = IndexOf(entryName);
            if (i < 0)
            {
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + entryName);
            }
            return Entries[i].Value.ObjectId;
        }

        // Adds the object under the key; an object already in this dictionary is re-keyed; an entry of the same key is replaced.
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            Db?.TouchForWrite(this);
            var existing = IndexOf(searchKey);
            if (existing >= 0 && !ReferenceEquals(Entries[existing].Value, newValue))
            {
                var old = Entries[existing].Value;
                Entries.RemoveAt(existing);
                old.Erase();
            }
            var own = Entries.FindIndex(e => ReferenceEquals(e.Value, newValue));
            if (own >= 0)
            {
                Entries[own] = new KeyValuePair<string, DBObject>(searchKey, newValue);
                return newValue.ObjectId;
            }
            if (newValue.Db != null && newValue.OwnerObject != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            newValue.OwnerObject = this;
            Entries.Add(new KeyValuePair<string, DBObject>(searchKey, newValue));
            if (newValue.Db == null)
            {
                Db?.AddToStore(newValue, true);
            }
            return newValue.ObjectId;
        }

        internal string KeyOf(DBObject value) => Entries.FirstOrDefault(e => ReferenceEquals(e.Value, value)).Key;

        // A key not yet used: name, name$1, name$2...
        internal string FreeKey(string name)
        {
            var key = name;
            for (var n = 1; Contains(key); n++)
            {
                key = name + "$" + n;
            }
            return key;
        }
    }

    // The multileader style: plain storage of its properties.
    public class MLeaderStyle : DBObject
    {
        private string _name = "";
        private Color _blockColor = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        private Color _leaderLineColor = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        private Color _textColor = Color.FromColorIndex(ColorMethod.ByBlock, 0);

        public MLeaderStyle()
        {
        }

        public string Name
        {
            get => _name;
            set => _name = value ?? "";
        }

        public bool Annotative { get; set; }

        public double ArrowSize { get; set; } = 4;

        public ObjectId ArrowSymbolId { get; set; }

        public Color BlockColor
        {
            get => _blockColor;
            set => _blockColor = value;
        }

        public BlockConnectionType BlockConnectionType { get; set; } = BlockConnectionType.ConnectExtents;

        public double BlockRotation { get; set; }

        public Scale3d BlockScale { get; set; } = new Scale3d(1);

        public double BreakSize { get; set; } = 3.75;

        public ContentType ContentType { get; set; } = ContentType.MTextContent;

        public double DoglegLength { get; set; } = 8;

        public DrawLeaderOrderType DrawLeaderOrderType { get; set; } = DrawLeaderOrderType.DrawLeaderHeadFirst;

        public bool EnableBlockRotation { get; set; } = true;

        public bool EnableBlockScale { get; set; } = true;

        public bool EnableDogleg { get; set; } = true;

        public bool EnableFrameText { get; set; }

        public bool EnableLanding { get; set; } = true;

        public bool ExtendLeaderToText { get; set; }

        public AngleConstraint FirstSegmentAngleConstraint { get; set; } = AngleConstraint.DegreesAny;

        public double LandingGap { get; set; } = 2;

        public Color LeaderLineColor
        {
            get => _leaderLineColor;
            set => _leaderLineColor = value;
        }

        public LeaderType LeaderLineType { get; set; } = LeaderType.StraightLeader;

        public LineWeight LeaderLineWeight { get; set; } = LineWeight.ByBlock;

        public int MaxLeaderSegmentsPoints { get; set; } = 2;

        public double Scale { get; set; } = 1;

        public AngleConstraint SecondSegmentAngleConstraint { get; set; } = AngleConstraint.DegreesAny;

        public bool TextAlignAlwaysLeft { get; set; }

        public TextAlignmentType TextAlignmentType { get; set; } = TextAlignmentType.LeftAlignment;

        public TextAngleType TextAngleType { get; set; } = TextAngleType.HorizontalAngle;

        public TextAttachmentDirection TextAttachmentDirection { get; set; } = TextAttachmentDirection.AttachmentHorizontal;

        public TextAttachmentType TextAttachmentType { get; set; } = TextAttachmentType.AttachmentMiddle;

        public Color TextColor
        {
            get => _textColor;
            set => _textColor = value;
        }

        public double TextHeight { get; set; } = 4;

        // Puts the style into the database's multileader style dictionary under the name (re-keys it when already there).
        public ObjectId PostMLeaderStyleToDb(Database db, string styleName)
        {
            if (db == null)
            {
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            }
            var dictionary = db.MLeaderStyleDictionary;
            Name = styleName;
            return dictionary.SetAt(styleName, this);
        }

        internal override void MapReferences(Func<ObjectId, ObjectId> map) => ArrowSymbolId = map(ArrowSymbolId);
    }
}
