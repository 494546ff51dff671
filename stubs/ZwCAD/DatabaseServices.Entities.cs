// Stand-in for ZWCAD: ZwSoft.ZwCAD.DatabaseServices entities (curves, texts, attributes, block references and their
// definitions, multileaders) with their geometry computed in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Entities keep their properties and geometry in plain fields and compute extents, parameters
    /// and selection outlines from point lists, so nothing is drawn and sizes come from estimates.
    /// Curves become polylines through CurvePoints, and a block reference's extents are its
    /// definition's entity extents transformed by its block transform. Appending an entity, vertex
    /// or attribute to its owner sets OwnerObject and then registers it with the owner's database,
    /// if there is one.
    /// </summary>
    public abstract class Entity : DBObject
    {
        private string _layer = "0";
        private Color _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private string _linetype = "ByLayer";
        private double _linetypeScale = 1;
        private LineWeight _lineWeight = LineWeight.ByLayer;
        private bool _visible = true;

        // Any name is accepted (real CAD requires an existing layer).
        public string Layer
        {
            get => _layer;
            set => _layer = string.IsNullOrEmpty(value) ? "0" : value;
        }

        public Color Color
        {
            get => _color;
            set => _color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256);
        }

        public string Linetype
        {
            get => _linetype;
            set => _linetype = string.IsNullOrEmpty(value) ? "ByLayer" : value;
        }

        /// <summary>
        /// Only a setter exists here, so the linetype id cannot be read back, unlike ZWCAD, where
        /// LinetypeId can also be read.
        /// </summary>
        public ObjectId LinetypeId
        {
            set
            {
                if (value.Target is LinetypeTableRecord record)
                {
                    _linetype = record.Name;
                }
                else if (value.IsNull)
                {
                    _linetype = "ByLayer";
                }
                else
                {
                    throw new Runtime.Exception(ErrorStatus.WrongObjectType);
                }
            }
        }

        public double LinetypeScale
        {
            get => _linetypeScale;
            set => _linetypeScale = value;
        }

        public LineWeight LineWeight
        {
            get => _lineWeight;
            set => _lineWeight = value;
        }

        public bool Visible
        {
            get => _visible;
            set => _visible = value;
        }

        // The current layer of the entity's database (or the working database), colour/linetype/lineweight ByLayer.
        public void SetDatabaseDefaults()
        {
            var db = Db ?? HostApplicationServices.WorkingDatabase;
            _layer = (db?.Clayer.Target as LayerTableRecord)?.Name ?? "0";
            _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            _linetype = "ByLayer";
            _linetypeScale = 1;
            _lineWeight = LineWeight.ByLayer;
            _visible = true;
            if (db != null)
            {
                OnDatabaseDefaults(db);
            }
        }

        internal virtual void OnDatabaseDefaults(Database db)
        {
        }

        /// <summary>
        /// Highlight and Unhighlight do nothing in this stub, unlike ZWCAD, where they show or
        /// clear the entity's highlight in the drawing view.
        /// </summary>
        public void Highlight()
        {
        }

        public void Unhighlight()
        {
        }

        /// <summary>
        /// The argument is ignored and nothing happens here, unlike ZWCAD, where this marks the
        /// entity's graphics as modified so they are regenerated.
        /// </summary>
        public void RecordGraphicsModified(bool setModified)
        {
        }

        public void TransformBy(Matrix3d transform)
        {
            Db?.TouchForWrite(this);
            TransformGeometry(transform);
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }

        internal abstract void TransformGeometry(Matrix3d m);

        // The old (AutoCAD 2007) name of GeometricExtents.
        public Extents3d GeomExtents => GeometricExtents;

        public Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(ErrorStatus.InvalidExtents);

        internal abstract Extents3d? ComputeExtents();

        // The DXF type name (group 0) and flags (group 70) seen by selection filters.
        internal abstract string DxfName { get; }

        internal virtual int DxfFlags => 0;

        // The entity's outline as a polyline, for picking and window/crossing selection.
        internal abstract IList<Point3d> SelectionOutline();

        // One text block for LIST.
        internal string Describe()
        {
            var sb = new StringBuilder();
            sb.Append(DxfName).Append("  Handle = ").Append(Handle).Append("  Layer: \"").Append(Layer).Append('"');
            if (!Color.IsByLayer)
            {
                sb.Append("  Color: ").Append(Color);
            }
            if (!string.Equals(Linetype, "ByLayer", StringComparison.OrdinalIgnoreCase))
            {
                sb.Append("  Linetype: ").Append(Linetype);
            }
            if (!Visible)
            {
                sb.Append("  (invisible)");
            }
            sb.AppendLine();
            DescribeGeometry(sb);
            foreach (var item in XDataItems)
            {
                sb.Append("    xdata ").Append(item.TypeCode.ToString(CultureInfo.InvariantCulture)).Append(": ")
                    .AppendLine(Geo.Format(item.Value));
            }
            return sb.ToString().TrimEnd('\r', '\n');
        }

        internal abstract void DescribeGeometry(StringBuilder sb);

        internal static Extents3d? ExtentsOf(IEnumerable<Point3d> points)
        {
            Extents3d? result = null;
            foreach (var p in points)
            {
                if (result == null)
                {
                    result = new Extents3d(p, p);
                }
                else
                {
                    var e = result.Value;
                    e.AddPoint(p);
                    result = e;
                }
            }
            return result;
        }
    }

    // Shared geometry helpers of the database stand-in.
    internal static class Geo
    {
        private static readonly ConstructorInfo MatrixCtor =
            typeof(Matrix3d).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(double[]) }, null);

        // A general affine matrix (row-major 4x4): Geometry's Matrix3d has only named factories.
        internal static Matrix3d FromRows(double[] m) => MatrixCtor != null
            ? (Matrix3d)MatrixCtor.Invoke(new object[] { m })
            : Matrix3d.Identity;

        internal static Matrix3d Scaling(double x, double y, double z) =>
            x == y && y == z ? Matrix3d.Scaling(x, Point3d.Origin) : FromRows(new double[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 });

        internal static double Angle(Vector3d v) => Math.Atan2(v.Y, v.X);

        internal static Vector3d Direction(double angle) => new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);

        internal static double NormalizeAngle(double a)
        {
            var twoPi = 2 * Math.PI;
            a %= twoPi;
            return a < 0 ? a + twoPi : a;
        }

        internal static string F(double d) => d.ToString("0.0000", CultureInfo.InvariantCulture);

        internal static string F(Point3d p) => F(p.X) + "," + F(p.Y) + "," + F(p.Z);

        internal static string Format(object value) => value is Point3d p ? F(p) : Convert.ToString(value, CultureInfo.InvariantCulture);

        // The 4 corners (counter-clockwise from the local lower left) of a text box placed at a point.
        internal static Point3d[] Box(Point3d at, double rotation, double left, double bottom, double width, double height)
        {
            var x = Direction(rotation);
            var y = new Vector3d(-x.Y, x.X, 0);
            var p0 = at + x * left + y * bottom;
            return new[] { p0, p0 + x * width, p0 + x * width + y * height, p0 + y * height };
        }

        internal static IList<Point3d> Closed(Point3d[] corners) => corners.Concat(new[] { corners[0] }).ToList();
    }

    public abstract class Curve : Entity
    {
        // The curve as a polyline of points (arcs are not modelled).
        internal abstract IList<Point3d> CurvePoints { get; }

        internal virtual bool CurveClosed => false;

        public virtual Point3d StartPoint => FirstPoint();

        public virtual Point3d EndPoint
        {
            get
            {
                var pts = CurvePoints;
                if (pts.Count == 0)
                {
                    throw new Runtime.Exception(ErrorStatus.InvalidInput);
                }
                return CurveClosed ? pts[0] : pts[pts.Count - 1];
            }
        }

        private Point3d FirstPoint()
        {
            var pts = CurvePoints;
            if (pts.Count == 0)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            }
            return pts[0];
        }

        // Parameter = vertex index (+ fraction along the following segment).
        public double EndParam => Math.Max(0, Segments().Count);

        private List<KeyValuePair<Point3d, Point3d>> Segments()
        {
            var pts = CurvePoints;
            var segments = new List<KeyValuePair<Point3d, Point3d>>();
            for (var i = 0; i + 1 < pts.Count; i++)
            {
                segments.Add(new KeyValuePair<Point3d, Point3d>(pts[i], pts[i + 1]));
            }
            if (CurveClosed && pts.Count > 1)
            {
                segments.Add(new KeyValuePair<Point3d, Point3d>(pts[pts.Count - 1], pts[0]));
            }
            return segments;
        }

        internal double CurveLength => Segments().Sum(s => s.Key.DistanceTo(s.Value));

        // The segment parameter t of the point of segment a-b nearest to p (unclamped).
        private static double Project(Point3d a, Point3d b, Point3d p)
        {
            var ab = b - a;
            var len2 = ab.DotProduct(ab);
            return len2 == 0 ? 0 : (p - a).DotProduct(ab) / len2;
        }

        private static Point3d At(Point3d a, Point3d b, double t) => a + (b - a) * t;

        // The nearest point (in 3D) and its segment index and fraction.
        private Point3d Nearest(Point3d p, bool extend, out int segment, out double fraction)
        {
            var pts = CurvePoints;
            if (pts.Count == 0)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            }
            segment = 0;
            fraction = 0;
            var segments = Segments();
            if (segments.Count == 0)
            {
                return pts[0];
            }
            var best = double.MaxValue;
            var result = pts[0];
            for (var i = 0; i < segments.Count; i++)
            {
                var a = segments[i].Key;
                var b = segments[i].Value;
                var t = Project(a, b, p);
                var min = extend && !CurveClosed && i == 0 ? double.NegativeInfinity : 0;
                var max = extend && !CurveClosed && i == segments.Count - 1 ? double.PositiveInfinity : 1;
                t = Math.Max(min, Math.Min(max, t));
                var q = At(a, b, t);
                var d = q.DistanceTo(p);
                if (d < best - 1e-12)
                {
                    best = d;
                    result = q;
                    segment = i;
                    fraction = t;
                }
            }
            if (fraction > 1 - 1e-12 && fraction <= 1)
            {
                segment++;
                fraction = 0;
            }
            return result;
        }

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => Nearest(givenPoint, extend, out _, out _);

        public Point3d GetPointAtParameter(double value)
        {
            var segments = Segments();
            if (segments.Count == 0)
            {
                return FirstPoint();
            }
            if (value < -1e-9 || value > segments.Count + 1e-9)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: parameter " + value.ToString(CultureInfo.InvariantCulture));
            }
            var i = Math.Min((int)Math.Floor(Math.Max(0, value)), segments.Count - 1);
            var t = Math.Max(0, value) - i;
            return At(segments[i].Key, segments[i].Value, t);
        }

        // The parameter of the point (projected onto the curve when it is off it).
        public double GetParameterAtPoint(Point3d point)
        {
            Nearest(point, false, out var segment, out var fraction);
            return segment + fraction;
        }

        internal double GetDistanceAtParameter(double value)
        {
            var segments = Segments();
            var distance = 0.0;
            for (var i = 0; i < segments.Count && i < value; i++)
            {
                var length = segments[i].Key.DistanceTo(segments[i].Value);
                distance += length * Math.Min(1, value - i);
            }
            return distance;
        }

        // The 3D length along the curve from its start to the point.
        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));

        internal override Extents3d? ComputeExtents() => ExtentsOf(CurvePoints);

        internal override IList<Point3d> SelectionOutline() =>
            CurveClosed && CurvePoints.Count > 1 ? CurvePoints.Concat(new[] { CurvePoints[0] }).ToList() : CurvePoints.ToList();
    }

    // A 3D polyline (DXF POLYLINE, flag 8); its vertices are database objects it owns.
    public class Polyline3d : Curve, IEnumerable
    {
        internal List<PolylineVertex3d> Vertices = new List<PolylineVertex3d>();
        private bool _closed;

        public Polyline3d()
        {
        }

        public Poly3dType PolyType { get; set; } = Poly3dType.SimplePoly;

        public bool Closed
        {
            get => _closed;
            set => _closed = value;
        }

        internal override bool CurveClosed => _closed;

        internal override IList<Point3d> CurvePoints => Vertices.Select(v => v.Position).ToList();

        public double Length => CurveLength;

        // On a database-resident polyline the vertex becomes resident at once.
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend) => InsertAt(Vertices.Count, vertexToAppend);

        // Inserts the new vertex AFTER the vertex with the given id (at the start for a null id).
        public ObjectId InsertVertexAt(ObjectId indexVertexId, PolylineVertex3d newVertex)
        {
            var index = -1;
            if (!indexVertexId.IsNull)
            {
                index = Vertices.FindIndex(v => v.ObjectId == indexVertexId);
                if (index < 0)
                {
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: the vertex is not in this polyline");
                }
            }
            return InsertAt(index + 1, newVertex);
        }

        private ObjectId InsertAt(int index, PolylineVertex3d vertex)
        {
            if (vertex == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            if (vertex.Db != null || vertex.OwnerObject != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            Db?.TouchForWrite(this);
            vertex.OwnerObject = this;
            vertex.Layer = Layer;
            Vertices.Insert(index, vertex);
            Db?.AddToStore(vertex, true);
            return vertex.ObjectId;
        }

        // The vertex ids, in order.
        public IEnumerator GetEnumerator() => Vertices.Select(v => (object)v.ObjectId).ToList().GetEnumerator();

        internal override IEnumerable<DBObject> OwnedObjects() => Vertices;

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Vertices = new List<PolylineVertex3d>(Vertices);
        }

        internal override void CloneChildren(bool forDatabase)
        {
            Vertices = Vertices.Select(v =>
            {
                var c = (PolylineVertex3d)v.CloneDetached(forDatabase);
                c.OwnerObject = this;
                return c;
            }).ToList();
        }

        internal override void TransformGeometry(Matrix3d m)
        {
            foreach (var v in Vertices)
            {
                v.TransformBy(m);
            }
        }

        internal override string DxfName => "POLYLINE";

        internal override int DxfFlags => 8 | (_closed ? 1 : 0);

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    3D polyline").Append(_closed ? ", closed" : "").Append(", ").Append(Vertices.Count).Append(" vertices, length ")
                .AppendLine(Geo.F(Length));
            foreach (var v in Vertices)
            {
                sb.Append("    vertex ").Append(v.Handle).Append(" at ").AppendLine(Geo.F(v.Position));
            }
        }
    }

    public abstract class Vertex : Entity
    {
    }

    public class PolylineVertex3d : Vertex
    {
        private Point3d _position;

        public PolylineVertex3d(Point3d point)
        {
            _position = point;
        }

        public Point3d Position
        {
            get => _position;
            set => _position = value;
        }

        // Erasing a vertex removes it from its polyline.
        internal override void OnErased()
        {
            if (OwnerObject is Polyline3d polyline && !polyline.IsErased)
            {
                Db?.TouchForWrite(polyline);
                polyline.Vertices.Remove(this);
            }
        }

        internal override void TransformGeometry(Matrix3d m)
        {
            Db?.TouchForWrite(this);
            _position = _position.TransformBy(m);
        }

        internal override Extents3d? ComputeExtents() => new Extents3d(_position, _position);

        internal override string DxfName => "VERTEX";

        internal override int DxfFlags => 32;

        internal override IList<Point3d> SelectionOutline() => new List<Point3d> { _position };

        internal override void DescribeGeometry(StringBuilder sb) => sb.Append("    at ").AppendLine(Geo.F(_position));
    }

    // A 2D polyline (DXF LWPOLYLINE) at an elevation; bulges are kept but drawn straight.
    public class Polyline : Curve
    {
        internal List<Point2d> Points = new List<Point2d>();
        internal List<double> Bulges = new List<double>();
        private double _elevation;
        private bool _closed;

        public Polyline()
        {
        }

        public int NumberOfVertices => Points.Count;

        public double Elevation
        {
            get => _elevation;
            set => _elevation = value;
        }

        /// <summary>
        /// Closed is internal in this stub, while ZWCAD's Polyline exposes Closed as a public
        /// property.
        /// </summary>
        internal bool Closed
        {
            get => _closed;
            set => _closed = value;
        }

        public double Length => CurveLength;

        internal override bool CurveClosed => _closed;

        internal override IList<Point3d> CurvePoints => Points.Select(p => new Point3d(p.X, p.Y, _elevation)).ToList();

        /// <summary>
        /// startWidth and endWidth are ignored, so no vertex widths are kept, unlike ZWCAD, which
        /// stores them per vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > Points.Count)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            }
            Points.Insert(index, pt);
            Bulges.Insert(index, bulge);
        }

        public Point2d GetPoint2dAt(int index) => Points[CheckIndex(index)];

        public void SetPointAt(int index, Point2d pt) => Points[CheckIndex(index)] = pt;

        private int CheckIndex(int index)
        {
            if (index < 0 || index >= Points.Count)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            }
            return index;
        }

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Points = new List<Point2d>(Points);
            Bulges = new List<double>(Bulges);
        }

        internal override void TransformGeometry(Matrix3d m)
        {
            var moved = CurvePoints.Select(p => p.TransformBy(m)).ToList();
            Points = moved.Select(p => new Point2d(p.X, p.Y)).ToList();
            _elevation = moved.Count > 0 ? moved[0].Z : new Point3d(0, 0, _elevation).TransformBy(m).Z;
        }

        internal override string DxfName => "LWPOLYLINE";

        internal override int DxfFlags => _closed ? 1 : 0;

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    2D polyline").Append(_closed ? ", closed" : "").Append(", ").Append(Points.Count).Append(" vertices, elevation ")
                .Append(Geo.F(_elevation)).Append(", length ").AppendLine(Geo.F(Length));
            foreach (var p in Points)
            {
                sb.Append("    vertex at ").Append(Geo.F(p.X)).Append(',').AppendLine(Geo.F(p.Y));
            }
        }
    }

    public class Line : Curve
    {
        private Point3d _start;
        private Point3d _end;

        public Line(Point3d pointer1, Point3d pointer2)
        {
            _start = pointer1;
            _end = pointer2;
        }

        public override Point3d StartPoint => _start;

        public override Point3d EndPoint => _end;

        /// <summary>
        /// Length is internal here, while ZWCAD's Line exposes Length publicly.
        /// </summary>
        internal double Length => _start.DistanceTo(_end);

        internal override IList<Point3d> CurvePoints => new List<Point3d> { _start, _end };

        internal override void TransformGeometry(Matrix3d m)
        {
            _start = _start.TransformBy(m);
            _end = _end.TransformBy(m);
        }

        internal override string DxfName => "LINE";

        internal override void DescribeGeometry(StringBuilder sb) =>
            sb.Append("    from ").Append(Geo.F(_start)).Append(" to ").Append(Geo.F(_end)).Append(", length ").AppendLine(Geo.F(Length));
    }

    public class DBText : Entity
    {
        private string _text = "";
        private Point3d _position;
        private Point3d _alignment;
        private double _height = 2.5;
        private double _rotation;

        public DBText()
        {
        }

        public string TextString
        {
            get => _text;
            set => _text = value ?? "";
        }

        public Point3d Position
        {
            get => _position;
            set => _position = value;
        }

        public Point3d AlignmentPoint
        {
            get => _alignment;
            set => _alignment = value;
        }

        public double Height
        {
            get => _height;
            set => _height = value;
        }

        public double Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        // Width approximated as characters x 0.7 x height, from the position (baseline left).
        internal Point3d[] Corners() => Geo.Box(_position, _rotation, 0, 0, Math.Max(1, _text.Length) * 0.7 * _height, _height);

        internal override Extents3d? ComputeExtents() => ExtentsOf(Corners());

        internal override IList<Point3d> SelectionOutline() => Geo.Closed(Corners());

        internal override void TransformGeometry(Matrix3d m)
        {
            var direction = Geo.Direction(_rotation).TransformBy(m);
            _position = _position.TransformBy(m);
            _alignment = _alignment.TransformBy(m);
            _rotation = Geo.NormalizeAngle(Geo.Angle(direction));
            _height *= direction.Length;
        }

        internal override string DxfName => "TEXT";

        internal override void DescribeGeometry(StringBuilder sb) =>
            sb.Append("    text \"").Append(_text).Append("\" at ").Append(Geo.F(_position)).Append(", height ").Append(Geo.F(_height))
                .Append(", rotation ").AppendLine(Geo.F(_rotation));
    }

    public class AttributeDefinition : DBText
    {
        private string _tag = "";
        private string _prompt = "";

        public AttributeDefinition()
        {
        }

        public string Tag
        {
            get => _tag;
            set => _tag = (value ?? "").ToUpperInvariant();
        }

        public string Prompt
        {
            get => _prompt;
            set => _prompt = value ?? "";
        }

        public bool Verifiable { get; set; }

        public bool Constant { get; set; }

        public bool Invisible { get; set; }

        internal override string DxfName => "ATTDEF";

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    tag ").Append(Tag).Append(", prompt \"").Append(Prompt).Append('"').AppendLine();
            base.DescribeGeometry(sb);
        }
    }

    // An attribute of a block reference (owned by it).
    public class AttributeReference : DBText
    {
        private string _tag = "";

        public AttributeReference()
        {
        }

        public string Tag
        {
            get => _tag;
            set => _tag = (value ?? "").ToUpperInvariant();
        }

        internal bool Invisible { get; set; }

        // Takes tag, text, height and style from the definition and places it by the block transform.
        public void SetAttributeFromBlock(AttributeDefinition attdef, Matrix3d blockTransform)
        {
            Tag = attdef.Tag;
            TextString = attdef.TextString;
            Invisible = attdef.Invisible;
            Layer = attdef.Layer;
            Color = attdef.Color;
            Linetype = attdef.Linetype;
            Height = attdef.Height;
            Rotation = attdef.Rotation;
            Position = attdef.Position;
            AlignmentPoint = attdef.AlignmentPoint;
            TransformGeometry(blockTransform);
        }

        internal override string DxfName => "ATTRIB";

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    tag ").Append(Tag).AppendLine();
            base.DescribeGeometry(sb);
        }
    }

    // The attributes of a block reference; enumerates their ObjectIds.
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference _owner;

        internal AttributeCollection(BlockReference owner)
        {
            _owner = owner;
        }

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (attributeToAdd == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            if (attributeToAdd.Db != null || attributeToAdd.OwnerObject != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            _owner.Db?.TouchForWrite(_owner);
            attributeToAdd.OwnerObject = _owner;
            _owner.Attributes.Add(attributeToAdd);
            _owner.Db?.AddToStore(attributeToAdd, true);
            return attributeToAdd.ObjectId;
        }

        public IEnumerator GetEnumerator() =>
            _owner.Attributes.Where(a => !a.IsErased).Select(a => (object)a.ObjectId).ToList().GetEnumerator();
    }

    public class BlockReference : Entity
    {
        internal List<AttributeReference> Attributes = new List<AttributeReference>();
        private ObjectId _block;
        private Point3d _position;
        private double _rotation;
        private Scale3d _scale = new Scale3d(1);

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            _position = position;
            _block = blockTableRecord;
        }

        public Point3d Position
        {
            get => _position;
            set => _position = value;
        }

        public double Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        public Scale3d ScaleFactors
        {
            get => _scale;
            set => _scale = value;
        }

        public ObjectId BlockTableRecord => _block;

        internal BlockTableRecord Definition => _block.Target as BlockTableRecord;

        public string Name => Definition?.Name ?? "";

        /// <summary>
        /// IsDynamicBlock is always false and DynamicBlockTableRecord returns the reference's own
        /// block id, so a dynamic block is never recognised as one, unlike ZWCAD.
        /// </summary>
        public bool IsDynamicBlock => false;

        public ObjectId DynamicBlockTableRecord => _block;

        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        // Position x Rotation x Scale x (- block origin).
        public Matrix3d BlockTransform
        {
            get
            {
                var origin = Definition?.Origin ?? Point3d.Origin;
                return Matrix3d.Displacement(_position.GetAsVector())
                    * Matrix3d.Rotation(_rotation, Vector3d.ZAxis, Point3d.Origin)
                    * Geo.Scaling(_scale.X, _scale.Y, _scale.Z)
                    * Matrix3d.Displacement(-origin.GetAsVector());
            }
            set
            {
                var origin = Definition?.Origin ?? Point3d.Origin;
                var x = Vector3d.XAxis.TransformBy(value);
                var y = Vector3d.YAxis.TransformBy(value);
                var z = Vector3d.ZAxis.TransformBy(value);
                _position = origin.TransformBy(value);
                _rotation = Geo.NormalizeAngle(Geo.Angle(x));
                _scale = new Scale3d(x.Length, y.Length, z.Length);
            }
        }

        internal override void TransformGeometry(Matrix3d m)
        {
            BlockTransform = m * BlockTransform;
            foreach (var a in Attributes)
            {
                a.TransformBy(m);
            }
        }

        internal override IEnumerable<DBObject> OwnedObjects() => Attributes;

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Attributes = new List<AttributeReference>(Attributes);
        }

        // A plain Clone does not copy the attributes; database cloning does.
        internal override void CloneChildren(bool forDatabase)
        {
            Attributes = forDatabase
                ? Attributes.Where(a => !a.IsErased).Select(a =>
                {
                    var c = (AttributeReference)a.CloneDetached(true);
                    c.OwnerObject = this;
                    return c;
                }).ToList()
                : new List<AttributeReference>();
        }

        internal override void MapReferences(Func<ObjectId, ObjectId> map) => _block = map(_block);

        internal override Extents3d? ComputeExtents()
        {
            Extents3d? result = null;
            var definition = Definition;
            if (definition != null)
            {
                var transform = BlockTransform;
                foreach (var e in definition.Entities.Where(e => !e.IsErased && !(e is AttributeDefinition)))
                {
                    var ext = e.ComputeExtents();
                    if (ext != null)
                    {
                        result = Merge(result, ext.Value.TransformBy(transform));
                    }
                }
            }
            foreach (var a in Attributes.Where(a => !a.IsErased && !a.Invisible))
            {
                result = Merge(result, a.ComputeExtents());
            }
            return result ?? new Extents3d(_position, _position);
        }

        private static Extents3d? Merge(Extents3d? a, Extents3d? b)
        {
            if (a == null)
            {
                return b;
            }
            if (b == null)
            {
                return a;
            }
            var e = a.Value;
            e.AddExtents(b.Value);
            return e;
        }

        internal override string DxfName => "INSERT";

        internal override IList<Point3d> SelectionOutline() => new List<Point3d> { _position };

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    block \"").Append(Name).Append("\" at ").Append(Geo.F(_position)).Append(", rotation ").Append(Geo.F(_rotation))
                .Append(", scale ").Append(Geo.F(_scale.X)).Append(',').Append(Geo.F(_scale.Y)).Append(',').AppendLine(Geo.F(_scale.Z));
            foreach (var a in Attributes.Where(a => !a.IsErased))
            {
                sb.Append("    attribute ").Append(a.Tag).Append('=').Append(a.TextString).Append("  (").Append(a.Handle).Append(") at ")
                    .AppendLine(Geo.F(a.Position));
            }
        }
    }

    // A block definition, or model space ("*Model_Space"); owns its entities in order.
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        internal List<Entity> Entities = new List<Entity>();
        private Point3d _origin;

        public BlockTableRecord()
        {
        }

        public static string ModelSpace => "*Model_Space";

        public Point3d Origin
        {
            get => _origin;
            set => _origin = value;
        }

        public bool HasAttributeDefinitions => Entities.Any(e => !e.IsErased && e is AttributeDefinition);

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            }
            if (entity.Db != null || entity.OwnerObject != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            Db?.TouchForWrite(this);
            entity.OwnerObject = this;
            Entities.Add(entity);
            Db?.AddToStore(entity, true);
            return entity.ObjectId;
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities.ToArray());

        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override IEnumerable<DBObject> OwnedObjects() => Entities;

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Entities = new List<Entity>(Entities);
        }

        internal override void CloneChildren(bool forDatabase)
        {
            Entities = Entities.Where(e => !e.IsErased).Select(e =>
            {
                var c = (Entity)e.CloneDetached(forDatabase);
                c.OwnerObject = this;
                return c;
            }).ToList();
        }
    }

    // Enumerates the ids of the (not erased) entities of a block table record.
    public sealed class BlockTableRecordEnumerator : IEnumerator<ObjectId>
    {
        private readonly Entity[] _entities;
        private int _index = -1;

        internal BlockTableRecordEnumerator(Entity[] entities)
        {
            _entities = entities;
        }

        public ObjectId Current => _entities[_index].ObjectId;

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            do
            {
                _index++;
            }
            while (_index < _entities.Length && _entities[_index].IsErased);
            return _index < _entities.Length;
        }

        public void Reset() => _index = -1;

        public void Dispose()
        {
        }
    }

    public class MText : Entity
    {
        private string _contents = "";
        private Point3d _location;
        private double _textHeight = 2.5;
        private double _height;
        private double _width;
        private double _rotation;
        private AttachmentPoint _attachment = AttachmentPoint.TopLeft;
        private Color _backgroundFillColor = Color.FromColorIndex(ColorMethod.ByAci, 7);

        public MText()
        {
        }

        public string Contents
        {
            get => _contents;
            set => _contents = value ?? "";
        }

        // The contents without formatting codes; lines separated by newlines.
        public string Text => PlainText(_contents);

        public Point3d Location
        {
            get => _location;
            set => _location = value;
        }

        public double TextHeight
        {
            get => _textHeight;
            set => _textHeight = value;
        }

        // The defined height; when none is set, the actual height.
        public double Height
        {
            get => _height > 0 ? _height : ActualHeight;
            set => _height = value;
        }

        // The defined width (0 = no wrapping).
        public double Width
        {
            get => _width;
            set => _width = value;
        }

        public double Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        public AttachmentPoint Attachment
        {
            get => _attachment;
            set => _attachment = value;
        }

        public Vector3d Direction
        {
            get => Geo.Direction(_rotation);
            set => _rotation = Geo.NormalizeAngle(Geo.Angle(value));
        }

        public bool BackgroundFill { get; set; }

        public bool UseBackgroundColor { get; set; }

        public Color BackgroundFillColor
        {
            get => _backgroundFillColor;
            set => _backgroundFillColor = value;
        }

        public double BackgroundScaleFactor { get; set; } = 1.5;

        public Transparency BackgroundTransparency { get; set; }

        public FlowDirection FlowDirection { get; set; } = FlowDirection.ByStyle;

        public ObjectId TextStyleId { get; set; }

        // Longest line x 0.7 x text height (or the defined width).
        public double ActualWidth => _width > 0 ? _width : Lines().Max(l => l.Length) * 0.7 * _textHeight;

        // Lines x 1.5 x text height.
        public double ActualHeight => Lines().Length * 1.5 * _textHeight;

        private string[] Lines() => Text.Split('\n');

        internal Point3d[] Corners()
        {
            var w = ActualWidth;
            var h = ActualHeight;
            var code = (int)_attachment;
            var column = code >= 1 && code <= 12 ? (code - 1) % 3 : 0;
            var left = column == 0 ? 0 : column == 1 ? -w / 2 : -w;
            var bottom = code >= 1 && code <= 3 ? -h : code >= 4 && code <= 6 ? -h / 2 : 0;
            return Geo.Box(_location, _rotation, left, bottom, w, h);
        }

        internal override Extents3d? ComputeExtents() => ExtentsOf(Corners());

        internal override IList<Point3d> SelectionOutline() => Geo.Closed(Corners());

        internal override void TransformGeometry(Matrix3d m)
        {
            var direction = Geo.Direction(_rotation).TransformBy(m);
            var scale = direction.Length;
            _location = _location.TransformBy(m);
            _rotation = Geo.NormalizeAngle(Geo.Angle(direction));
            _textHeight *= scale;
            _width *= scale;
            _height *= scale;
        }

        internal override void MapReferences(Func<ObjectId, ObjectId> map) => TextStyleId = map(TextStyleId);

        internal override string DxfName => "MTEXT";

        internal override void DescribeGeometry(StringBuilder sb) =>
            sb.Append("    mtext \"").Append(Text.Replace("\n", "\\P")).Append("\" at ").Append(Geo.F(_location)).Append(", height ")
                .Append(Geo.F(_textHeight)).Append(", rotation ").Append(Geo.F(_rotation)).Append(", attachment ").Append(_attachment).AppendLine();

        private static readonly Regex FormatCode = new Regex(@"\\[ACcFfHhQqTtWwp][^;\\{}]*;|\\[LlOoKk]|\\S([^;]*);", RegexOptions.Compiled);

        internal static string PlainText(string contents)
        {
            var s = contents.Replace("\\\\", "\u0001").Replace("\\{", "\u0002").Replace("\\}", "\u0003");
            s = s.Replace("\\P", "\n").Replace("\\~", " ").Replace("\r\n", "\n");
            s = FormatCode.Replace(s, m => m.Groups[1].Success ? m.Groups[1].Value.Replace('^', '/').Replace('#', '/') : "");
            s = s.Replace("{", "").Replace("}", "");
            return s.Replace("\u0001", "\\").Replace("\u0002", "{").Replace("\u0003", "}");
        }
    }

    // A multileader: leaders (each with a dogleg direction) holding leader lines of vertices, and MText content.
    // The content hangs on the leader lines' last vertices: moving the text moves them, moving a last vertex moves the text.
    public class MLeader : Entity
    {
        internal List<Vector3d> Doglegs = new List<Vector3d>();
        internal List<int> LineLeader = new List<int>();
        internal List<List<Point3d>> LineVertices = new List<List<Point3d>>();
        private MText _mtext;
        private Point3d _textLocation;
        private ObjectId _style;
        private ObjectId _arrowSymbol;

        public MLeader()
        {
        }

        public ContentType ContentType { get; set; } = ContentType.MTextContent;

        // Gets a copy of the content; setting stores a copy.
        public MText MText
        {
            get
            {
                if (_mtext == null)
                {
                    return null;
                }
                var copy = (MText)_mtext.Clone();
                copy.Location = _textLocation;
                return copy;
            }
            set
            {
                if (value == null)
                {
                    _mtext = null;
                    return;
                }
                var copy = (MText)value.Clone();
                if (_mtext == null)
                {
                    _mtext = copy;
                    _textLocation = copy.Location;
                    foreach (var line in LineVertices.Where(l => l.Count == 1))
                    {
                        line.Add(_textLocation);
                    }
                }
                else
                {
                    _mtext = copy;
                    TextLocation = copy.Location;
                }
            }
        }

        public Point3d TextLocation
        {
            get => _textLocation;
            set
            {
                var delta = value - _textLocation;
                _textLocation = value;
                if (_mtext != null)
                {
                    _mtext.Location = value;
                }
                foreach (var line in LineVertices.Where(l => l.Count > 1))
                {
                    line[line.Count - 1] = line[line.Count - 1] + delta;
                }
            }
        }

        public ObjectId MLeaderStyle
        {
            get => _style;
            set => _style = value;
        }

        public ObjectId ArrowSymbolId
        {
            get => _arrowSymbol;
            set => _arrowSymbol = value;
        }

        public double ArrowSize { get; set; } = 4;

        public double DoglegLength { get; set; } = 8;

        public bool EnableDogleg { get; set; } = true;

        public double LandingGap { get; set; } = 2;

        public bool EnableLanding { get; set; } = true;

        public bool EnableFrameText { get; set; }

        internal int AddLeader()
        {
            Doglegs.Add(Vector3d.XAxis);
            return Doglegs.Count - 1;
        }

        // A new leader line starting at the point (its arrow end), ending where the content hangs; returns its index.
        public int AddLeaderLine(Point3d point)
        {
            var leader = Doglegs.Count == 0 ? AddLeader() : 0;
            var vertices = new List<Point3d> { point };
            if (_mtext != null)
            {
                vertices.Add(_textLocation);
            }
            LineLeader.Add(leader);
            LineVertices.Add(vertices);
            return LineVertices.Count - 1;
        }

        private List<Point3d> Line(int leaderLineIndex)
        {
            if (leaderLineIndex < 0 || leaderLineIndex >= LineVertices.Count)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidIndex, "eInvalidIndex: leader line " + leaderLineIndex);
            }
            return LineVertices[leaderLineIndex];
        }

        public Point3d GetFirstVertex(int leaderLineIndex) => Line(leaderLineIndex)[0];

        public Point3d GetLastVertex(int leaderLineIndex)
        {
            var line = Line(leaderLineIndex);
            return line[line.Count - 1];
        }

        public void SetFirstVertex(int leaderLineIndex, Point3d point) => Line(leaderLineIndex)[0] = point;

        // Moves the last vertex; the content moves with it.
        public void SetLastVertex(int leaderLineIndex, Point3d point)
        {
            var line = Line(leaderLineIndex);
            var delta = point - line[line.Count - 1];
            line[line.Count - 1] = point;
            _textLocation = _textLocation + delta;
            if (_mtext != null)
            {
                _mtext.Location = _textLocation;
            }
        }

        public int GetLeaderIndex(int leaderLineIndex)
        {
            Line(leaderLineIndex);
            return LineLeader[leaderLineIndex];
        }

        public void SetDogleg(int leaderIndex, Vector3d dogleg) => Doglegs[CheckLeader(leaderIndex)] = dogleg.GetNormal();

        private int CheckLeader(int leaderIndex)
        {
            if (leaderIndex < 0 || leaderIndex >= Doglegs.Count)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidIndex, "eInvalidIndex: leader " + leaderIndex);
            }
            return leaderIndex;
        }

        // A new multileader takes the current style and its settings.
        internal override void OnDatabaseDefaults(Database db)
        {
            _style = db.MLeaderstyle;
            if (_style.Target is MLeaderStyle style)
            {
                ArrowSize = style.ArrowSize;
                _arrowSymbol = style.ArrowSymbolId;
                DoglegLength = style.DoglegLength;
                EnableDogleg = style.EnableDogleg;
                LandingGap = style.LandingGap;
                EnableLanding = style.EnableLanding;
                EnableFrameText = style.EnableFrameText;
                ContentType = style.ContentType;
            }
        }

        protected override void CopyCollections()
        {
            base.CopyCollections();
            Doglegs = new List<Vector3d>(Doglegs);
            LineLeader = new List<int>(LineLeader);
            LineVertices = LineVertices.Select(l => new List<Point3d>(l)).ToList();
            _mtext = (MText)_mtext?.Clone();
        }

        internal override void MapReferences(Func<ObjectId, ObjectId> map)
        {
            _style = map(_style);
            _arrowSymbol = map(_arrowSymbol);
            _mtext?.MapReferences(map);
        }

        internal override void TransformGeometry(Matrix3d m)
        {
            var scale = Vector3d.XAxis.TransformBy(m).Length;
            LineVertices = LineVertices.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList();
            Doglegs = Doglegs.Select(d => d.TransformBy(m).GetNormal()).ToList();
            _textLocation = _textLocation.TransformBy(m);
            if (_mtext != null)
            {
                _mtext.TransformBy(m);
                _mtext.Location = _textLocation;
            }
            ArrowSize *= scale;
            DoglegLength *= scale;
            LandingGap *= scale;
        }

        internal MText Content => _mtext;

        private Point3d[] TextCorners()
        {
            if (_mtext == null || ContentType != ContentType.MTextContent)
            {
                return new Point3d[0];
            }
            _mtext.Location = _textLocation;
            return _mtext.Corners();
        }

        internal override Extents3d? ComputeExtents() => ExtentsOf(LineVertices.SelectMany(l => l).Concat(TextCorners()));

        internal override IList<Point3d> SelectionOutline()
        {
            var outline = new List<Point3d>(LineVertices.Count > 0 ? LineVertices[0] : new List<Point3d>());
            var corners = TextCorners();
            if (corners.Length > 0)
            {
                outline.AddRange(Geo.Closed(corners));
            }
            return outline;
        }

        internal override string DxfName => "MULTILEADER";

        internal override void DescribeGeometry(StringBuilder sb)
        {
            sb.Append("    style \"").Append((_style.Target as MLeaderStyle)?.Name ?? "").Append("\", content ").Append(ContentType)
                .Append(", text location ").AppendLine(Geo.F(_textLocation));
            for (var i = 0; i < LineVertices.Count; i++)
            {
                sb.Append("    leader line ").Append(i).Append(": ").AppendLine(string.Join("  ", LineVertices[i].Select(Geo.F)));
            }
            if (_mtext != null)
            {
                sb.Append("    text \"").Append(_mtext.Text.Replace("\n", "\\P")).Append("\", height ").Append(Geo.F(_mtext.TextHeight))
                    .Append(", rotation ").AppendLine(Geo.F(_mtext.Rotation));
            }
        }
    }
}
