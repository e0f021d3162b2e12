// Stand-in for the Box2D.XNA physics engine: world-space convex pieces and their overlap, point and
// ray tests. A piece is a point with a radius (circle), a segment, or a convex polygon.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>One convex child of a fixture in world space; polygons are counter-clockwise.</summary>
	internal sealed class Hull
	{
		internal Vector2[] V;
		internal float R;
		internal Vector2 Min, Max;

		internal Hull(Vector2[] local, float radius, Vector2 position, float angle)
		{
			V = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++)
			{
				V[i] = position + Collision.Rotate(local[i], angle);
			}
			R = radius;
			Min = V[0];
			Max = V[0];
			foreach (Vector2 p in V)
			{
				Min = new Vector2(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y));
				Max = new Vector2(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y));
			}
			Min -= new Vector2(R);
			Max += new Vector2(R);
		}

		/// <summary>Number of edges: a segment has one, a polygon closes.</summary>
		internal int EdgeCount
		{
			get { return V.Length >= 3 ? V.Length : V.Length - 1; }
		}

		/// <summary>Unit normal of edge i, outward for a polygon.</summary>
		internal Vector2 Normal(int i)
		{
			Vector2 d = V[(i + 1) % V.Length] - V[i];
			float length = d.Length();
			return length > 0 ? new Vector2(d.Y, -d.X) / length : Vector2.Zero;
		}
	}

	internal static class Collision
	{
		/// <summary>
		/// Penetration down to this depth is left in place, so resting contacts stay touching.
		/// </summary>
		internal const float Slop = 0.005f;

		internal static Vector2 Rotate(Vector2 v, float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
		}

		internal static float SignedArea(Vector2[] v, int count)
		{
			float twice = 0.0f;
			for (int i = 0; i < count; i++)
			{
				Vector2 a = v[i], b = v[(i + 1) % count];
				twice += a.X * b.Y - b.X * a.Y;
			}
			return twice / 2.0f;
		}

		/// <summary>
		/// True when the pieces overlap; normal is unit from a to b, depth how far b must move along it
		/// to separate, point where they touch.
		/// </summary>
		internal static bool Collide(Hull a, Hull b, out Vector2 normal, out Vector2 point, out float depth)
		{
			normal = point = Vector2.Zero;
			depth = 0;
			if (a.Min.X > b.Max.X || b.Min.X > a.Max.X || a.Min.Y > b.Max.Y || b.Min.Y > a.Max.Y)
				return false;
			if (a.R == 0 && b.R == 0)
				return Separate(a, b, out normal, out point, out depth);
			if (b.V.Length == 1)
				return Round(a, b, out normal, out point, out depth);
			if (!Round(b, a, out normal, out point, out depth))
				return false;
			normal = -normal;
			return true;
		}

		/// <summary>
		/// Separating axes over the edge normals of both pieces; the least overlap wins. The point is
		/// b's vertex deepest into a.
		/// </summary>
		static bool Separate(Hull a, Hull b, out Vector2 normal, out Vector2 point, out float depth)
		{
			normal = point = Vector2.Zero;
			depth = float.MaxValue;
			for (int pass = 0; pass < 2; pass++)
			{
				Hull owner = pass == 0 ? a : b;
				for (int i = 0; i < owner.EdgeCount; i++)
				{
					Vector2 axis = owner.Normal(i);
					if (axis.LengthSquared() == 0)
						continue;
					float aMin, aMax, bMin, bMax;
					Project(a, axis, out aMin, out aMax);
					Project(b, axis, out bMin, out bMax);
					float forward = aMax - bMin, backward = bMax - aMin;
					if (forward <= 0 || backward <= 0)
						return false;
					Least(forward, axis, ref depth, ref normal);
					Least(backward, -axis, ref depth, ref normal);
				}
			}
			if (depth == float.MaxValue)
				return false;

			point = b.V[0];
			foreach (Vector2 p in b.V)
			{
				if (Vector2.Dot(p, normal) < Vector2.Dot(point, normal))
					point = p;
			}
			return true;
		}

		static void Least(float overlap, Vector2 axis, ref float least, ref Vector2 leastAxis)
		{
			if (overlap < least)
			{
				least = overlap;
				leastAxis = axis;
			}
		}

		static void Project(Hull h, Vector2 axis, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			foreach (Vector2 p in h.V)
			{
				float d = Vector2.Dot(p, axis);
				min = Math.Min(min, d);
				max = Math.Max(max, d);
			}
		}

		/// <summary>Any piece a against the circle b.</summary>
		static bool Round(Hull a, Hull b, out Vector2 normal, out Vector2 point, out float depth)
		{
			Vector2 c = b.V[0];
			normal = point = Vector2.Zero;
			depth = 0;
			if (a.V.Length >= 3)
			{
				// Centre inside the polygon: out through the nearest face.
				float nearest = float.MinValue;
				bool inside = true;
				for (int i = 0; i < a.EdgeCount; i++)
				{
					float s = Vector2.Dot(a.Normal(i), c - a.V[i]);
					inside &= s < 0;
					if (s > nearest)
					{
						nearest = s;
						normal = a.Normal(i);
					}
				}
				if (inside)
				{
					depth = b.R - nearest;
					point = c - normal * ((b.R + nearest) / 2.0f);
					return true;
				}
			}

			Vector2 q = a.V[0];
			for (int i = 0; i < a.EdgeCount; i++)
			{
				Vector2 candidate = ClosestOnSegment(a.V[i], a.V[(i + 1) % a.V.Length], c);
				if ((c - candidate).LengthSquared() < (c - q).LengthSquared())
					q = candidate;
			}
			float distance = (c - q).Length();
			depth = a.R + b.R - distance;
			if (depth <= 0)
				return false;
			if (distance > 0)
				normal = (c - q) / distance;
			else if (a.V.Length == 2)
				normal = a.Normal(0);
			else if (a.V.Length == 1)
				normal = Vector2.UnitY;
			point = (q + normal * a.R + c - normal * b.R) / 2.0f;
			return true;
		}

		static Vector2 ClosestOnSegment(Vector2 p1, Vector2 p2, Vector2 c)
		{
			Vector2 d = p2 - p1;
			float lengthSquared = d.LengthSquared();
			if (lengthSquared == 0)
				return p1;
			float t = Math.Max(0.0f, Math.Min(1.0f, Vector2.Dot(c - p1, d) / lengthSquared));
			return p1 + d * t;
		}

		/// <summary>Inside a polygon or circle; segments contain nothing.</summary>
		internal static bool Contains(Hull h, Vector2 p)
		{
			if (h.V.Length == 1)
				return (p - h.V[0]).LengthSquared() <= h.R * h.R;
			if (h.V.Length < 3)
				return false;
			for (int i = 0; i < h.EdgeCount; i++)
			{
				if (Vector2.Dot(h.Normal(i), p - h.V[i]) > 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// First crossing of p1 + fraction·(p2 - p1), fraction in [0, maxFraction], with the outside
		/// of the piece; a ray starting inside a polygon or circle does not hit it.
		/// </summary>
		internal static bool RayCast(Hull h, Vector2 p1, Vector2 p2, float maxFraction, out float fraction, out Vector2 normal)
		{
			fraction = 0;
			normal = Vector2.Zero;
			Vector2 d = p2 - p1;
			if (h.V.Length == 1)
			{
				Vector2 s = p1 - h.V[0];
				float b = s.LengthSquared() - h.R * h.R, cc = Vector2.Dot(s, d), rr = d.LengthSquared();
				float sigma = cc * cc - rr * b;
				if (sigma < 0 || rr == 0)
					return false;
				float t = -(cc + (float)Math.Sqrt(sigma));
				if (t < 0 || t > maxFraction * rr)
					return false;
				fraction = t / rr;
				normal = Vector2.Normalize(s + d * fraction);
				return true;
			}
			if (h.V.Length == 2)
			{
				Vector2 n = h.Normal(0);
				float denominator = Vector2.Dot(n, d);
				if (denominator == 0)
					return false;
				float t = Vector2.Dot(n, h.V[0] - p1) / denominator;
				if (t < 0 || t > maxFraction)
					return false;
				Vector2 e = h.V[1] - h.V[0];
				float along = Vector2.Dot(p1 + d * t - h.V[0], e) / e.LengthSquared();
				if (along < 0 || along > 1)
					return false;
				fraction = t;
				normal = denominator > 0 ? -n : n;
				return true;
			}

			float lower = 0, upper = maxFraction;
			int entered = -1;
			for (int i = 0; i < h.EdgeCount; i++)
			{
				Vector2 n = h.Normal(i);
				float numerator = Vector2.Dot(n, h.V[i] - p1), denominator = Vector2.Dot(n, d);
				if (denominator == 0)
				{
					if (numerator < 0)
						return false;
				}
				else if (denominator < 0 && numerator < lower * denominator)
				{
					lower = numerator / denominator;
					entered = i;
				}
				else if (denominator > 0 && numerator < upper * denominator)
				{
					upper = numerator / denominator;
				}
				if (upper < lower)
					return false;
			}
			if (entered < 0)
				return false;
			fraction = lower;
			normal = h.Normal(entered);
			return true;
		}
	}
}
