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

        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;

        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;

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

        public static bool operator ==(TypedValue a, TypedValue b) => a.Equals(b);

        public static bool operator !=(TypedValue a, TypedValue b) => !a.Equals(b);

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

        internal List<TypedValue> Values => _values;

        internal ResultBuffer Copy() => new ResultBuffer(_values.ToArray());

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

        public static bool operator ==(Scale3d a, Scale3d b) => a.Equals(b);

        public static bool operator !=(Scale3d a, Scale3d b) => !a.Equals(b);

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
        internal IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        {
            Key = key;
            Value = value;
            IsCloned = isCloned;
            IsPrimary = isPrimary;
            IsOwnerXlated = isOwnerXlated;
        }

        internal ObjectId Key { get; }

        public ObjectId Value { get; }

        internal bool IsCloned { get; }

        internal bool IsPrimary { get; }

        internal bool IsOwnerXlated { get; }
    }

    // Source id -> clone id, filled by Database.DeepCloneObjects / WblockCloneObjects.
    public class IdMapping : DisposableWrapper, IEnumerable
    {
        private readonly Dictionary<ObjectId, IdPair> _pairs = new Dictionary<ObjectId, IdPair>();
        private readonly List<IdPair> _order = new List<IdPair>();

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

        internal void Add(IdPair pair)
        {
            if (!_pairs.ContainsKey(pair.Key))
            {
                _order.Add(pair);
            }
            else
            {
                _order[_order.FindIndex(p => p.Key == pair.Key)] = pair;
            }
            _pairs[pair.Key] = pair;
        }

        internal bool Contains(ObjectId key) => _pairs.ContainsKey(key);

        internal bool TryGet(ObjectId key, out ObjectId value)
        {
            var found = _pairs.TryGetValue(key, out var pair);
            value = found ? pair.Value : ObjectId.Null;
            return found;
        }

        public IEnumerator GetEnumerator() => _order.ToList().GetEnumerator();
    }

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject obj)
        {
            DBObject = obj;
        }

        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        internal ObjectErasedEventArgs(DBObject obj, bool erased)
            : base(obj)
        {
            Erased = erased;
        }

        public bool Erased { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2,
    }

    public enum FileOpenMode
    {
        OpenForReadAndReadShare = 1,
        OpenForReadAndWriteNoShare = 2,
        OpenForReadAndAllShare = 3,
        OpenTryForReadShare = 4,
    }

    public enum DuplicateRecordCloning
    {
        NotApplicable = 0,
        Ignore = 1,
        Replace = 2,
        XrefMangleName = 3,
        MangleName = 4,
        UnmangleName = 5,
    }

    public enum Poly3dType
    {
        SimplePoly = 0,
        QuadSplinePoly = 1,
        CubicSplinePoly = 2,
    }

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

    public enum FlowDirection
    {
        NotSet = 0,
        LeftToRight = 1,
        RightToLeft = 2,
        TopToBottom = 3,
        BottomToTop = 4,
        ByStyle = 5,
    }

    public enum LeaderType
    {
        InVisibleLeader = 0,
        StraightLeader = 1,
        SplineLeader = 2,
    }

    public enum TextAttachmentDirection
    {
        AttachmentHorizontal = 0,
        AttachmentVertical = 1,
    }

    public enum TextAngleType
    {
        InsertAngle = 0,
        HorizontalAngle = 1,
        AlwaysRightReadingAngle = 2,
    }

    public enum AngleConstraint
    {
        DegreesAny = 0,
        Degrees015 = 1,
        Degrees030 = 2,
        Degrees045 = 3,
        Degrees060 = 4,
        Degrees090 = 6,
        DegreesHorz = 12,
    }

    public enum BlockConnectionType
    {
        ConnectExtents = 0,
        ConnectBase = 1,
    }

    public enum DrawLeaderOrderType
    {
        DrawLeaderHeadFirst = 0,
        DrawLeaderTailFirst = 1,
    }

    public enum TextAlignmentType
    {
        LeftAlignment = 0,
        CenterAlignment = 1,
        RightAlignment = 2,
    }

    public enum TextAttachmentType
    {
        AttachmentTopOfTop = 0,
        AttachmentMiddleOfTop = 1,
        AttachmentMiddle = 2,
        AttachmentMiddleOfBottom = 3,
        AttachmentBottomOfBottom = 4,
        AttachmentBottomLine = 5,
        AttachmentBottomOfTopLine = 6,
        AttachmentBottomOfTop = 7,
        AttachmentAllLine = 8,
        AttachmentCenter = 9,
        AttachmentLinedCenter = 10,
    }

    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseLeft = 10,
        BaseCenter = 11,
        BaseRight = 12,
        BaseAlign = 13,
        BottomAlign = 14,
        MiddleAlign = 15,
        TopAlign = 16,
        BaseFit = 17,
        BottomFit = 18,
        MiddleFit = 19,
        TopFit = 20,
        BaseMid = 21,
        BottomMid = 22,
        MiddleMid = 23,
        TopMid = 24,
    }

    public enum ContentType
    {
        NoneContent = 0,
        BlockContent = 1,
        MTextContent = 2,
        ToleranceContent = 3,
    }

    public enum DxfCode
    {
        Invalid = -9999,
        XDictionary = -6,
        PReactors = -5,
        Operator = -4,
        XDataStart = -3,
        FirstEntityId = -2,
        HeaderId = -2,
        End = -1,
        Start = 0,
        Text = 1,
        XRefPath = 1,
        ShapeName = 2,
        BlockName = 2,
        AttributeTag = 2,
        SymbolTableName = 2,
        MlineStyleName = 2,
        SymbolTableRecordName = 2,
        AttributePrompt = 3,
        DimStyleName = 3,
        LinetypeProse = 3,
        TextFontFile = 3,
        Description = 3,
        DimPostString = 3,
        TextBigFontFile = 4,
        DimensionAlternativePrefixSuffix = 4,
        CLShapeName = 4,
        SymbolTableRecordComments = 4,
        Handle = 5,
        DimensionBlock = 5,
        LinetypeName = 6,
        DimBlk1 = 6,
        TextStyleName = 7,
        DimBlk2 = 7,
        LayerName = 8,
        CLShapeText = 9,
        XCoordinate = 10,
        YCoordinate = 20,
        ZCoordinate = 30,
        Elevation = 38,
        Thickness = 39,
        Real = 40,
        TxtSize = 40,
        ViewportHeight = 40,
        TxtStyleXScale = 41,
        ViewWidth = 41,
        ViewportAspect = 41,
        TxtStylePSize = 42,
        ViewLensLength = 42,
        ViewFrontClip = 43,
        ViewBackClip = 44,
        ShapeXOffset = 44,
        ViewHeight = 45,
        ShapeYOffset = 45,
        ShapeScale = 46,
        PixelScale = 47,
        LinetypeScale = 48,
        DashLength = 49,
        MlineOffset = 49,
        LinetypeElement = 49,
        Angle = 50,
        ViewportSnapAngle = 50,
        ViewportTwist = 51,
        Visibility = 60,
        LayerLinetype = 61,
        Color = 62,
        HasSubentities = 66,
        ViewportVisibility = 67,
        ViewportActive = 68,
        ViewportNumber = 69,
        Int16 = 70,
        ViewMode = 71,
        TxtStyleFlags = 71,
        RegAppFlags = 71,
        CircleSides = 72,
        LinetypeAlign = 72,
        ViewportZoom = 73,
        LinetypePdc = 73,
        ViewportIcon = 74,
        ViewportSnap = 75,
        ViewportGrid = 76,
        ViewportSnapStyle = 77,
        ViewportSnapPair = 78,
        Int32 = 90,
        Subclass = 100,
        EmbeddedObjectStart = 101,
        ControlString = 102,
        DimVarHandle = 105,
        UcsOrg = 110,
        UcsOrientationX = 111,
        UcsOrientationY = 112,
        XReal = 140,
        ViewBrightness = 141,
        ViewContrast = 142,
        Int64 = 160,
        XInt16 = 170,
        NormalX = 210,
        NormalY = 220,
        NormalZ = 230,
        XXInt16 = 270,
        Int8 = 280,
        RenderMode = 281,
        Bool = 290,
        XTextString = 300,
        BinaryChunk = 310,
        ArbitraryHandle = 320,
        SoftPointerId = 330,
        HardPointerId = 340,
        SoftOwnershipId = 350,
        HardOwnershipId = 360,
        LineWeight = 370,
        PlotStyleNameType = 380,
        PlotStyleNameId = 390,
        ExtendedInt16 = 400,
        LayoutName = 410,
        ColorRgb = 420,
        ColorName = 430,
        Alpha = 440,
        GradientObjType = 450,
        GradientPatType = 451,
        GradientTintType = 452,
        GradientColCount = 453,
        GradientAngle = 460,
        GradientShift = 461,
        GradientTintVal = 462,
        GradientColVal = 463,
        GradientName = 470,
        Comment = 999,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXDisp = 1012,
        ExtendedDataWorldXDir = 1013,
        ExtendedDataYCoordinate = 1020,
        ExtendedDataWorldYCoordinate = 1021,
        ExtendedDataWorldYDisp = 1022,
        ExtendedDataWorldYDir = 1023,
        ExtendedDataZCoordinate = 1030,
        ExtendedDataWorldZCoordinate = 1031,
        ExtendedDataWorldZDisp = 1032,
        ExtendedDataWorldZDir = 1033,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
    }
}
