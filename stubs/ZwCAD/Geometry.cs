// Stand-in for ZWCAD: the geometry types (ZwSoft.ZwCAD.Geometry) and Extents3d (ZwSoft.ZwCAD.DatabaseServices), doing the math in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.Geometry
{
    public sealed class Tolerance
    {
        private Tolerance(double equalPoint, double equalVector)
        {
            EqualPoint = equalPoint;
            EqualVector = equalVector;
        }

        public static Tolerance Global { get; } = new Tolerance(1e-10, 1e-12);

        public double EqualPoint { get; }

        public double EqualVector { get; }
    }

    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public static Point2d Origin => new Point2d(0, 0);

        public bool Equals(Point2d other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Point2d p && Equals(p);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);

        public double DistanceTo(Point3d p) => (this - p).Length;

        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);

        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;

        public Point3d TransformBy(Matrix3d m) => m.Apply(this);

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);

        public static Vector3d operator -(Point3d p, Point3d q) => new Vector3d(p.X - q.X, p.Y - q.Y, p.Z - q.Z);

        public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Point3d p && Equals(p);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);

        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);

        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;

        public Vector3d GetNormal()
        {
            var length = Length;
            return length == 0 ? this : new Vector3d(X / length, Y / length, Z / length);
        }

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        // The arbitrary axis algorithm: for a vector in the XY plane this is the vector turned 90 degrees counter-clockwise, unit length.
        public Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            var reference = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis : ZAxis;
            return reference.CrossProduct(n).GetNormal();
        }

        public Vector3d RotateBy(double angle, Vector3d axis) => Matrix3d.Rotation(angle, axis, Point3d.Origin).Apply(this);

        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);

        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);

        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    // A 4x4 affine matrix, row-major; a point is a column vector (p' = M p).
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        private readonly double[] _m;

        internal Matrix3d(double[] m)
        {
            _m = m;
        }

        private double[] M => _m ?? IdentityArray();

        private static double[] IdentityArray() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public static Matrix3d Identity => new Matrix3d(IdentityArray());

        public static Matrix3d Displacement(Vector3d v)
        {
            var m = IdentityArray();
            m[3] = v.X;
            m[7] = v.Y;
            m[11] = v.Z;
            return new Matrix3d(m);
        }

        public static Matrix3d Scaling(double factor, Point3d center)
        {
            var m = IdentityArray();
            m[0] = factor;
            m[5] = factor;
            m[10] = factor;
            m[3] = center.X * (1 - factor);
            m[7] = center.Y * (1 - factor);
            m[11] = center.Z * (1 - factor);
            return new Matrix3d(m);
        }

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            var c = Math.Cos(angle);
            var s = Math.Sin(angle);
            var t = 1 - c;
            var r = new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            };
            var rotation = new Matrix3d(r);
            return Displacement(center.GetAsVector()) * rotation * Displacement(-center.GetAsVector());
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var x = a.M;
            var y = b.M;
            var r = new double[16];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    var sum = 0.0;
                    for (var k = 0; k < 4; k++)
                    {
                        sum += x[i * 4 + k] * y[k * 4 + j];
                    }
                    r[i * 4 + j] = sum;
                }
            }
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            var a = (double[])M.Clone();
            var inv = IdentityArray();
            for (var col = 0; col < 4; col++)
            {
                var pivot = col;
                for (var row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                    {
                        pivot = row;
                    }
                }
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
                {
                    throw new InvalidOperationException("Matrix3d is singular.");
                }
                if (pivot != col)
                {
                    for (var k = 0; k < 4; k++)
                    {
                        Swap(a, pivot * 4 + k, col * 4 + k);
                        Swap(inv, pivot * 4 + k, col * 4 + k);
                    }
                }
                var d = a[col * 4 + col];
                for (var k = 0; k < 4; k++)
                {
                    a[col * 4 + k] /= d;
                    inv[col * 4 + k] /= d;
                }
                for (var row = 0; row < 4; row++)
                {
                    if (row == col)
                    {
                        continue;
                    }
                    var f = a[row * 4 + col];
                    if (f == 0)
                    {
                        continue;
                    }
                    for (var k = 0; k < 4; k++)
                    {
                        a[row * 4 + k] -= f * a[col * 4 + k];
                        inv[row * 4 + k] -= f * inv[col * 4 + k];
                    }
                }
            }
            return new Matrix3d(inv);
        }

        private static void Swap(double[] a, int i, int j)
        {
            var t = a[i];
            a[i] = a[j];
            a[j] = t;
        }

        internal Point3d Apply(Point3d p)
        {
            var m = M;
            var x = m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3];
            var y = m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7];
            var z = m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11];
            var w = m[12] * p.X + m[13] * p.Y + m[14] * p.Z + m[15];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v)
        {
            var m = M;
            return new Vector3d(
                m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
                m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
                m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        public bool Equals(Matrix3d other)
        {
            var a = M;
            var b = other.M;
            for (var i = 0; i < 16; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj) => obj is Matrix3d m && Equals(m);

        public override int GetHashCode()
        {
            var hash = 17;
            foreach (var d in M)
            {
                hash = hash * 31 + d.GetHashCode();
            }
            return hash;
        }
    }

    public class Point3dCollection : System.Collections.ObjectModel.Collection<Point3d>
    {
    }
}

namespace ZwSoft.ZwCAD.DatabaseServices
{
    // A box; a mutable value type (AddPoint/AddExtents grow it in place).
    public struct Extents3d : IEquatable<Extents3d>
    {
        private Point3d _min;
        private Point3d _max;

        public Extents3d(Point3d min, Point3d max)
        {
            _min = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            _max = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }

        public Point3d MinPoint => _min;

        public Point3d MaxPoint => _max;

        public void AddPoint(Point3d p)
        {
            _min = new Point3d(Math.Min(_min.X, p.X), Math.Min(_min.Y, p.Y), Math.Min(_min.Z, p.Z));
            _max = new Point3d(Math.Max(_max.X, p.X), Math.Max(_max.Y, p.Y), Math.Max(_max.Z, p.Z));
        }

        public void AddExtents(Extents3d e)
        {
            AddPoint(e.MinPoint);
            AddPoint(e.MaxPoint);
        }

        /// <summary>
        /// In this stub the method returns a new box and leaves this one unchanged, unlike ZWCAD,
        /// where TransformBy changes the box in place and returns nothing.
        /// </summary>
        public Extents3d TransformBy(Matrix3d m)
        {
            var corners = new[]
            {
                new Point3d(_min.X, _min.Y, _min.Z), new Point3d(_max.X, _min.Y, _min.Z),
                new Point3d(_min.X, _max.Y, _min.Z), new Point3d(_max.X, _max.Y, _min.Z),
                new Point3d(_min.X, _min.Y, _max.Z), new Point3d(_max.X, _min.Y, _max.Z),
                new Point3d(_min.X, _max.Y, _max.Z), new Point3d(_max.X, _max.Y, _max.Z),
            };
            var first = corners[0].TransformBy(m);
            var result = new Extents3d(first, first);
            foreach (var c in corners)
            {
                result.AddPoint(c.TransformBy(m));
            }
            return result;
        }

        public bool Equals(Extents3d other) => _min == other._min && _max == other._max;

        public override bool Equals(object obj) => obj is Extents3d e && Equals(e);

        public override int GetHashCode() => _min.GetHashCode() ^ (_max.GetHashCode() * 397);

        public static bool operator ==(Extents3d a, Extents3d b) => a.Equals(b);

        public static bool operator !=(Extents3d a, Extents3d b) => !a.Equals(b);

        public override string ToString() => "(" + _min + "," + _max + ")";
    }
}
