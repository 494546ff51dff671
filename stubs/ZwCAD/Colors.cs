// Stand-in for ZWCAD: ZwSoft.ZwCAD.Colors (AutoCAD Color Index colours and transparency), values kept in memory.
using System;

namespace ZwSoft.ZwCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
    }

    // A value object: an ACI index (0 ByBlock, 1..255, 256 ByLayer) with the method that produced it.
    public sealed class Color : IEquatable<Color>
    {
        private Color(ColorMethod method, short index)
        {
            ColorMethod = method;
            ColorIndex = index;
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorIndex < 0 || colorIndex > 256)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Colour index out of range: " + colorIndex);
            }
            if (colorMethod == ColorMethod.ByLayer || colorIndex == 256)
            {
                return new Color(ColorMethod.ByLayer, 256);
            }
            if (colorMethod == ColorMethod.ByBlock || colorIndex == 0)
            {
                return new Color(ColorMethod.ByBlock, 0);
            }
            return new Color(colorMethod, colorIndex);
        }

        public ColorMethod ColorMethod { get; }

        public short ColorIndex { get; }

        internal bool IsByLayer => ColorMethod == ColorMethod.ByLayer;

        internal bool IsByBlock => ColorMethod == ColorMethod.ByBlock;

        public bool Equals(Color other) => !(other is null) && ColorMethod == other.ColorMethod && ColorIndex == other.ColorIndex;

        public override bool Equals(object obj) => Equals(obj as Color);

        public override int GetHashCode() => ((int)ColorMethod * 397) ^ ColorIndex;

        public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(Color a, Color b) => !(a == b);

        public override string ToString() => IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : ColorIndex.ToString();
    }

    /// <summary>
    /// Empty in this stub; ZWCAD's Transparency carries an alpha value.
    /// </summary>
    public struct Transparency
    {
    }
}
