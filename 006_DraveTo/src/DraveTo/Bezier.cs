/*
 * Evaluates linear, quadratic and cubic Bezier curves in 2D and 3D at a parameter t, and gives
 * unit tangent directions. All Point overloads use Bernstein weights. The Tangent overloads are
 * built from the linear Point overloads as de Casteljau steps. t is meant to lie in 0..1: t = 0
 * returns the first point and t = 1 the last, and nothing clamps it.
 */
using System;
using Microsoft.Xna.Framework;

namespace DraveTo
{
    public class Bezier
    {
        public static float sq(float f)
        {
            return f * f;
        }

        public static float cube(float f)
        {
            return f * f * f;
        }

        /// <summary>
        /// Cubic Bernstein form. At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8, and for any t
        /// they sum to 1.
        /// </summary>
        public static Vector2 Point(Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3, float t)
        {
            return (
                cube(1.0f - t) * P0 +
                3.0f * sq(1.0f - t) * t * P1 +
                3.0f * (1.0f - t) * sq(t) * P2 +
                cube(t) * P3);
        }

        public static Vector3 Point(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, float t)
        {
            return (
                cube(1.0f - t) * P0 +
                3.0f * sq(1.0f - t) * t * P1 +
                3.0f * (1.0f - t) * sq(t) * P2 +
                cube(t) * P3);
        }

        /// <summary>
        /// Quadratic form. At t = 0.5 the weights are 1/4, 1/2 and 1/4, so the curve is pulled
        /// toward P1 but does not pass through it.
        /// </summary>
        public static Vector3 Point(Vector3 P0, Vector3 P1, Vector3 P2, float t)
        {
            return (1.0f - t) * (1.0f - t) * P0 +
                2.0f * (1.0f - t) * t * P1 +
                t * t * P2;
        }

        public static Vector2 Point(Vector2 P0, Vector2 P1, Vector2 P2, float t)
        {
            return (1.0f - t) * (1.0f - t) * P0 +
                2.0f * (1.0f - t) * t * P1 +
                t * t * P2;
        }

        public static Vector3 Point(Vector3 P0, Vector3 P1, float t)
        {
            return (1.0f - t) * P0 + t * P1;
        }

        public static Vector2 Point(Vector2 P0, Vector2 P1, float t)
        {
            return (1.0f - t) * P0 + t * P1;
        }

        /// <summary>
        /// Two rounds of linear interpolation give two quadratic points, and their difference
        /// points along the cubic at t. Only the direction is kept, because the result is
        /// normalized.
        /// </summary>
        public static Vector2 Tangent(Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3, float t)
        {
            Vector2 ret = Point(Point(P1, P2, t), Point(P2, P3, t), t) -
                Point(Point(P0, P1, t), Point(P1, P2, t), t);
            ret.Normalize();

            return ret;
        }

        /// <summary>
        /// The difference of the two linear blends is half the quadratic's derivative, so once
        /// normalized it is the unit tangent.
        /// </summary>
        public static Vector3 Tangent(Vector3 P0, Vector3 P1, Vector3 P2, float t)
        {
            Vector3 ret = (Point(P1, P2, t) - Point(P0, P1, t));
            ret.Normalize();

            return ret;
        }

        public static Vector2 Tangent(Vector2 P0, Vector2 P1, Vector2 P2, float t)
        {
            Vector2 ret = (Point(P1, P2, t) - Point(P0, P1, t));
            ret.Normalize();

            return ret;
        }
    }
}
