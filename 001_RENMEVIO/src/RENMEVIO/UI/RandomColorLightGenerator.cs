/*
 * Produces a random indexed color. Next(1, 24) yields 1 to 23, which maps to index n*10+1, giving
 * 11, 21 and so on up to 231; for example, 5 gives 51.
 */
using System;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.Colors;
namespace RENMEVIO.UI
{
    public class RandomColorLightGenerator : IColorSelector
    {
        private static Random randomizer = new Random();

        public Color Color
        {
            get
            {
				int nextIndex = randomizer.Next(1, 24);
				nextIndex = (nextIndex * 10) + 1;
				return  Color.FromColorIndex(ColorMethod.ByColor, (short)nextIndex);
            }
        }
    }
}
