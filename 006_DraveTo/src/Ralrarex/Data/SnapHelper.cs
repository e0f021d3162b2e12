using Microsoft.Xna.Framework;
using System;

namespace Ralrarex.Data
{
    public class SnapHelper
    {
        /// <summary>
        /// Rounds each axis in grid units. Math.Round rounds halves to even, so 2.5 cells snaps to
        /// 2, not 3.
        /// </summary>
        public static Vector2 Snap(Vector2 V, Vector2 GridSpacing)
        {
            V /= GridSpacing;
            V.X = (float)System.Math.Round(V.X);
            V.Y = (float)System.Math.Round(V.Y);
            V *= GridSpacing;
            return V;
        }

        /// <summary>
        /// Zero spacing yields NaN. Example: Snap(7, 5) gives 7/5 = 1.4, which rounds to 1, so the
        /// result is 5.
        /// </summary>
        public static float Snap(float f, float p)
        {
            f /= p;
            f = (float)System.Math.Round(f);
            f *= p;
            return f;
        }

        public static Vector2 Snap(Vector2 f, float p)
        {
            return new Vector2(Snap(f.X, p), Snap(f.Y, p));
        }
    }
}
