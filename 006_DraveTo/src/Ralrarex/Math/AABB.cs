using System;
using Microsoft.Xna.Framework;

namespace Ralrarex.Math
{
	/// <summary>
	/// Axis-aligned box from its lower corner (X, Y) and its size.
	/// </summary>
	public struct AABB
	{
		public float X, Y, Width, Height;

		public AABB(float X, float Y, float Width, float Height)
		{
			this.X = X;
			this.Y = Y;
			this.Width = Width;
			this.Height = Height;
		}

		public Vector2 Min
		{
			get { return new Vector2(X, Y); }
		}

		public Vector2 Max
		{
			get { return new Vector2(X + Width, Y + Height); }
		}

		/// <summary>
		/// Points on the border count as inside.
		/// </summary>
		public static bool Inside(ref AABB Box, ref Vector2 Point)
		{
			return Point.X >= Box.X && Point.X <= Box.X + Box.Width
				&& Point.Y >= Box.Y && Point.Y <= Box.Y + Box.Height;
		}
	}
}
