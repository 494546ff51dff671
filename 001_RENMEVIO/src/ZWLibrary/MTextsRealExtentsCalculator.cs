using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZWLibrary
{
    // The box the texts' visible lines take (ActualWidth x ActualHeight placed by Location, Attachment and Rotation),
    // not the GeometricExtents, which also counts the defined column width.
    public static class MTextsRealExtentsCalculator
    {
        // union of the texts' boxes; null when there is no text
        public static Extents3d? GetRealExtents3d(List<MText> texts)
        {
            Extents3d? extents = null;
            foreach (var text in texts)
            {
                if (text == null)
                    continue;
                foreach (var corner in Corners(text))
                {
                    if (extents.HasValue)
                    {
                        var grown = extents.Value;
                        grown.AddPoint(corner);
                        extents = grown;
                    }
                    else
                    {
                        extents = new Extents3d(corner, corner);
                    }
                }
            }
            return extents;
        }

        private static IEnumerable<Point3d> Corners(MText text)
        {
            var width = text.ActualWidth;
            var height = text.ActualHeight;
            // the attachment point's place in the box, read from its name (TopLeft, MiddleCenter, BaseLeft, ...)
            var attachment = text.Attachment.ToString();
            var left = attachment.Contains("Right") ? -width : attachment.Contains("Center") ? -width / 2 : 0;
            var bottom = attachment.StartsWith("Top") ? -height : attachment.StartsWith("Middle") ? -height / 2 : 0;

            var location = text.Location;
            var cos = Math.Cos(text.Rotation);
            var sin = Math.Sin(text.Rotation);
            foreach (var (x, y) in new[] { (left, bottom), (left + width, bottom), (left + width, bottom + height), (left, bottom + height) })
                yield return new Point3d(location.X + x * cos - y * sin, location.Y + x * sin + y * cos, location.Z);
        }
    }
}
