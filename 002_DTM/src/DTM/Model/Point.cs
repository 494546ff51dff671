/*
 * A value-type 3D point with a label, used both as a position and as a vector. The operators add,
 * subtract and scale all three coordinates. Dot and LengthSquared include H, while Length and
 * Distance2D use only X and Y. Equality and hashing compare X, Y and H and ignore Nr, so points
 * that differ only in Nr are equal and hash the same. Results of the arithmetic operators are
 * built with the constructor's default Nr, which is "".
 */
using System;


namespace DTM.Model
{
    public struct Point: IDTM_Item, IPoint
    {
        public double X
        {
            get;
            set;
        }
        public double Y { get; set; }
        public double H { get; set; }
        public string Nr { get; set; }
        public Point(double x, double y, double h, string nr = "")
        {
            X = x;
            Y = y;
            H = h;
            Nr = nr;
        }

        public override int GetHashCode()
        {
            var hashCode = 17;
            unchecked
            {
                // The unchecked block lets the multiply-add wrap on overflow rather than throw
                // when the build uses checked arithmetic.
                hashCode = hashCode * 23 + X.GetHashCode();
                hashCode = hashCode * 23 + Y.GetHashCode();
                hashCode = hashCode * 23 + H.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            // Coordinates are compared with exact double equality, so 0.1+0.2 and 0.3 differ. A
            // point with a NaN coordinate is not equal to itself.
            return (obj is Point p) && this.X == p.X && this.Y == p.Y && this.H == p.H;
        }

        public bool Equals(Point other)
        {
            return X == other.X && Y == other.Y && H == other.H;
        }

        public static bool operator ==(Point left, Point right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Point left, Point right)
        {
            return !(left == right);
        }


        public double Distance(Point px)
        {
            double dx2 = (X - px.X)*(X - px.X);
            double dy2 = (Y - px.Y) * (Y - px.Y);
            // Distance includes height; for example, (0,0,0) to (3,4,12) gives sqrt(9+16+144) =
            // 13.
            double dh2 = (H - px.H) * (H - px.H);
            return Math.Sqrt((dx2 + dy2 + dh2));
        }

        public double Distance2D(Point px)
        {
            double dx = X - px.X;
            double dy = Y - px.Y;
            double d2 = (dx * dx + dy * dy);
            // Below 1E-10 the squared value is returned without a square root. For example,
            // dx=1E-6 and dy=0 give d2=1E-12, and 1E-12 is returned.
            if (d2 < 1E-10)
                return d2;
            return Math.Sqrt(d2);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y, a.H - b.H);
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y, a.H + b.H);
        }

        public static Point operator *(Point a, double scalar)
        {
            return new Point(a.X * scalar, a.Y * scalar, a.H * scalar);
        }

        public static Point operator /(Point a, double scalar)
        {
            // Dividing by zero follows double rules and gives infinity or NaN coordinates.
            return new Point(a.X / scalar, a.Y / scalar, a.H / scalar);
        }

        public static Point operator *(double scalar, Point a)
        {
            return a * scalar;
        }

        public double LengthSquared() => X * X + Y * Y + H * H;
        public double Dot(Point b) => X * b.X + Y * b.Y + H * b.H;
        /// <summary>
        /// Length leaves out H, unlike LengthSquared. For (3,4,12), Length is 5 and LengthSquared
        /// is 169.
        /// </summary>
        public double Length => Math.Sqrt(X * X + Y * Y);

    }
}
