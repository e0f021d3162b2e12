using System;
using Microsoft.Xna.Framework;

namespace Ralrarex.Math
{
	public static class Vector
	{
		/// <summary>
		/// Turns V a quarter turn clockwise: (x, y) gives (y, -x).
		/// </summary>
		public static Vector2 Perpendicular(Vector2 V)
		{
			return new Vector2(V.Y, -V.X);
		}

		/// <summary>
		/// Signed turn from A to B in (-PI, PI], counter-clockwise positive.
		/// </summary>
		public static float AngleBetweenVectors(Vector2 A, Vector2 B)
		{
			return (float)System.Math.Atan2(A.X * B.Y - A.Y * B.X, Vector2.Dot(A, B));
		}

		/// <summary>
		/// Unit normal of the edge A to B, on its right: outward for a counter-clockwise polygon.
		/// </summary>
		public static Vector2 EdgeNormal(Vector2 A, Vector2 B)
		{
			return Normalize(Perpendicular(B - A));
		}

		public static Vector2 Normalize(Vector2 V)
		{
			return Vector2.Normalize(V);
		}
	}
}
