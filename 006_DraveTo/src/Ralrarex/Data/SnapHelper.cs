/*
 * Rounds a value or 2D vector to the nearest multiple of a spacing, each axis on its own.
 */
using Microsoft.Xna.Framework;
using System;

namespace Ralrarex.Data
{
    public class SnapHelper
    {
        public static Vector2 Snap(Vector2 V, Vector2 GridSpacing)
        {
            V /= GridSpacing;
            // Math.Round sends midpoints to the even integer: with spacing 5, 12.5 becomes 2.5,
            // then 2, then 10.
            V.X = (float)System.Math.Round(V.X);
            V.Y = (float)System.Math.Round(V.Y);
            V *= GridSpacing;
            return V;
        }

        public static float Snap(float Value, float Spacing)
        {
            // Example: 7 with spacing 5 gives 1.4, rounds to 1, then becomes 5; a zero spacing
            // yields NaN.
            Value /= Spacing;
            Value = (float)System.Math.Round(Value);
            Value *= Spacing;
            return Value;
        }

        public static Vector2 Snap(Vector2 V, float Spacing)
        {
            return new Vector2(Snap(V.X, Spacing), Snap(V.Y, Spacing));
        }
    }
}
