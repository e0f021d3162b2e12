/*
 * An oriented box defined by a center, half-extents and an angle. Its four corners are computed
 * lazily and cached until any of those values changes. Intersect runs a separating axis test over
 * the edge normals of both boxes.
 */
using System;
using Microsoft.Xna.Framework;

namespace Ralrarex.Math
{
	public class OBB
	{
		private Vector2 _center;
		private Vector2 _extents;
		private float _angle;
		/// <summary>
		/// Every setter clears this flag, so the next GetPoints rebuilds the corners.
		/// </summary>
		private bool Valid;

		public Vector2 Center
		{
			get { return _center; }
			set { _center = value; Valid = false; }
		}

		public Vector2 Extents
		{
			get { return _extents; }
			set { _extents = value; Valid = false; }
		}

		public float Angle
		{
			get { return _angle; }
			set { _angle = value; Valid = false; }
		}

		private Vector2[] Points = new Vector2[4];

		public OBB(Vector2 Center, Vector2 Extents)
		{
			this.Center = Center;
			this.Extents = Extents;
		}

		public OBB()
		{
		}

		/// <summary>
		/// Returns the cached array itself, so editing it alters later results until a setter runs.
		/// Extents are half sizes: Extents (2, 1) at angle 0 and center (5, 5) give corners (3, 4),
		/// (3, 6), (7, 6) and (7, 4).
		/// </summary>
		public Vector2[] GetPoints()
		{
			if (Valid)
				return Points;

			Points[0] = new Vector2(-Extents.X, -Extents.Y);
			Points[1] = new Vector2(-Extents.X, Extents.Y);
			Points[2] = new Vector2(Extents.X, Extents.Y);
			Points[3] = new Vector2(Extents.X, -Extents.Y);

			var Rotation = Matrix.CreateRotationZ(this.Angle);

			for (int i = 0; i < 4; i++)
			{
				Points[i] = Vector2.Transform(Points[i], Rotation);
				Points[i] += Center;
			}

			Valid = true;
			return Points;
		}

		public static bool AxisSeperatedTest(Vector2 Axis, Vector2[] APoints, Vector2[] BPoints)
		{
			// Axis is a copy, so normalizing it leaves the caller's vector unchanged.
			Axis.Normalize();

			float MinA, MaxA;
			MinA = MaxA = Vector2.Dot(Axis, APoints[0]);

			for (int i = 1; i < 4; i++)
			{
				float Projection = Vector2.Dot(Axis, APoints[i]);
				if (Projection < MinA) MinA = Projection;
				if (Projection > MaxA) MaxA = Projection;
			}

			float MinB, MaxB;
			MinB = MaxB = Vector2.Dot(Axis, BPoints[0]);

			for (int i = 1; i < 4; i++)
			{
				float Projection = Vector2.Dot(Axis, BPoints[i]);
				if (Projection < MinB) MinB = Projection;
				if (Projection > MaxB) MaxB = Projection;
			}

			// Intervals that merely touch count as separated, so boxes that share an edge do not
			// intersect.
			if (MinA >= MaxB || MinB >= MaxA)
				return true;

			return false;
		}

		public static bool Intersect(OBB A, OBB B)
		{
			var APoints = A.GetPoints();
			var BPoints = B.GetPoints();

			if (AxisSeperatedTest(Vector.Perpendicular(APoints[1] - APoints[0]), APoints, BPoints))
				return false;
			if (AxisSeperatedTest(Vector.Perpendicular(APoints[2] - APoints[1]), APoints, BPoints))
				return false;
			if (AxisSeperatedTest(Vector.Perpendicular(BPoints[1] - BPoints[0]), APoints, BPoints))
				return false;
			if (AxisSeperatedTest(Vector.Perpendicular(BPoints[2] - BPoints[1]), APoints, BPoints))
				return false;

			return true;
		}
	}
}
