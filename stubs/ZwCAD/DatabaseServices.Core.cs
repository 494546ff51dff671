// Stand-in for ZWCAD: ZwSoft.ZwCAD.DatabaseServices value types (ObjectId, Handle, TypedValue, ResultBuffer, Scale3d),
// id collections and mappings, object events and the enums the plug-in names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    // A database handle: a 64-bit number shown as upper-case hex without leading zeros ("4F1").
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public bool Equals(Handle other) => Value == other.Value;

        public override bool Equals(object obj) => obj is Handle h && Equals(h);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString("X", CultureInfo.InvariantCulture);

        internal static bool TryParse(string text, out long value) =>
            long.TryParse(text?.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) && value > 0;
    }

    // Identifies an object of a database: the database and the object's handle. Value equality; default = Null.
    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>, IComparable
    {
        private readonly Database _db;
        private readonly long _handle;

        internal ObjectId(Database db, long handle)
        {
            _db = handle == 0 ? null : db;
            _handle = db == null ? 0 : handle;
        }

        public static ObjectId Null => default(ObjectId);

        public bool IsNull => _db == null;

        public bool IsValid => _db != null && _db.Find(_handle) != null;

        public bool IsErased => _db?.Find(_handle)?.IsErased ?? false;

        public Handle Handle => new Handle(_handle);

        public Database Database => _db;

        public RXClass ObjectClass
        {
            get
            {
                var o = _db?.Find(_handle);
                return o == null ? null : RXObject.GetClass(o.GetType());
            }
        }

        internal DBObject Target => _db?.Find(_handle);

        public bool Equals(ObjectId other) => ReferenceEquals(_db, other._db) && _handle == other._handle;

        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);

        public override int GetHashCode() => _handle.GetHashCode() ^ (_db == null ? 0 : _db.GetHashCode());

        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);

        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);

        public int CompareTo(ObjectId other) => _handle.CompareTo(other._handle);

        int IComparable.CompareTo(object obj) => obj is ObjectId id ? CompareTo(id) : 1;

        public override string ToString() => "(" + _handle.ToString(CultureInfo.InvariantCulture) + ")";
    }

    public class ObjectIdCollection : Collection<ObjectId>
    {
        public ObjectIdCollection()
        {
        }

        public ObjectIdCollection(ObjectId[] ids)
            : base(new List<ObjectId>(ids ?? new ObjectId[0]))
        {
        }
    }

    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }

        public bool Equals(TypedValue other) => TypeCode == other.TypeCode && Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is TypedValue t && Equals(t);

        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);

        public override string ToString() =>
            "(" + TypeCode.ToString(CultureInfo.InvariantCulture) + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    // A list of TypedValues: xdata (groups starting with (1001, app)) and command arguments.
    public sealed class ResultBuffer : DisposableWrapper, IEnumerable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public ResultBuffer()
        {
        }

        public ResultBuffer(params TypedValue[] values)
        {
            _values.AddRange(values ?? new TypedValue[0]);
        }

        public void Add(TypedValue value) => _values.Add(value);

        internal TypedValue[] AsArray() => _values.ToArray();

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values.ToArray());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "(" + string.Join(" ", _values.Select(v => v.ToString())) + ")";
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly TypedValue[] _values;
        private int _index = -1;

        internal ResultBufferEnumerator(TypedValue[] values)
        {
            _values = values;
        }

        public TypedValue Current => _values[_index];

        object IEnumerator.Current => Current;

        public bool MoveNext() => ++_index < _values.Length;

        public void Reset() => _index = -1;
    }

    public struct Scale3d : IEquatable<Scale3d>
    {
        public Scale3d(double factor)
            : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public bool Equals(Scale3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Scale3d s && Equals(s);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    // Named only by a using alias in the plug-in.
    public class IntegerOptions
    {
    }

    public abstract class HostApplicationServices : RXObject
    {
        public static Database WorkingDatabase { get; set; }
    }

    public sealed class IdPair
    {
        internal IdPair(ObjectId key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Key is internal in this stub; ZWCAD's IdPair exposes Key publicly, together with flags
        /// such as IsCloned and IsPrimary.
        /// </summary>
        internal ObjectId Key { get; }

        public ObjectId Value { get; }
    }

    // Source id -> clone id, filled by Database.DeepCloneObjects / WblockCloneObjects.
    public class IdMapping : DisposableWrapper
    {
        private readonly Dictionary<ObjectId, IdPair> _pairs = new Dictionary<ObjectId, IdPair>();

        public IdMapping()
        {
        }

        public IdPair this[ObjectId key]
        {
            get
            {
                if (!_pairs.TryGetValue(key, out var pair))
                {
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound);
                }
                return pair;
            }
        }

        internal void Add(IdPair pair) => _pairs[pair.Key] = pair;

        internal bool Contains(ObjectId key) => _pairs.ContainsKey(key);

        internal bool TryGet(ObjectId key, out ObjectId value)
        {
            var found = _pairs.TryGetValue(key, out var pair);
            value = found ? pair.Value : ObjectId.Null;
            return found;
        }
    }

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject obj)
        {
            DBObject = obj;
        }

        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    /// <summary>
    /// This stub lacks ForNotify, which ZWCAD's OpenMode also has.
    /// </summary>
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    public enum FileOpenMode
    {
        OpenForReadAndAllShare = 3,
    }

    public enum DuplicateRecordCloning
    {
        Ignore = 1,
        Replace = 2,
        MangleName = 4,
    }

    public enum Poly3dType
    {
        SimplePoly = 0,
    }

    public enum LineWeight
    {
        ByBlock = -2,
        ByLayer = -1,
        LineWeight050 = 50,
    }

    public enum FlowDirection
    {
        ByStyle = 5,
    }

    public enum LeaderType
    {
        StraightLeader = 1,
    }

    public enum TextAttachmentDirection
    {
        AttachmentHorizontal = 0,
    }

    public enum TextAngleType
    {
        HorizontalAngle = 1,
    }

    public enum AngleConstraint
    {
        DegreesAny = 0,
    }

    public enum BlockConnectionType
    {
        ConnectExtents = 0,
    }

    public enum DrawLeaderOrderType
    {
        DrawLeaderHeadFirst = 0,
    }

    public enum TextAlignmentType
    {
        LeftAlignment = 0,
    }

    public enum TextAttachmentType
    {
        AttachmentMiddle = 2,
        AttachmentBottomLine = 5,
    }

    public enum AttachmentPoint
    {
        TopLeft = 1,
        MiddleLeft = 4,
        MiddleCenter = 5,
        BaseLeft = 10,
    }

    public enum ContentType
    {
        MTextContent = 2,
    }

    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
    }
}
