// Stand-in for the Box2D.XNA physics engine: collision shapes, given in body-local coordinates.
// A fixture takes what it needs from the shape when it is made, so callers may refill one shape
// object for many fixtures.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public abstract class Shape
	{
		public float _radius;

		/// <summary>Area for the mass (density × area); lines have none.</summary>
		internal virtual float Area()
		{
			return 0.0f;
		}

		/// <summary>
		/// The convex children in local coordinates: 1 point (circle), 2 (segment) or more
		/// (polygon).
		/// </summary>
		internal abstract Vector2[][] Children();
	}

	/// <summary>A convex polygon, its vertices in either winding.</summary>
	public class PolygonShape : Shape
	{
		public Vector2[] _vertices;
		public int _count;

		public void Set(Vector2[] vertices, int count)
		{
			_vertices = new Vector2[count];
			Array.Copy(vertices, _vertices, count);
			_count = count;
		}

		internal override float Area()
		{
			return Math.Abs(Collision.SignedArea(_vertices, _count));
		}

		/// <summary>The polygon, counter-clockwise.</summary>
		internal override Vector2[][] Children()
		{
			Vector2[] v = new Vector2[_count];
			Array.Copy(_vertices, v, _count);
			if (Collision.SignedArea(v, _count) < 0)
				Array.Reverse(v);
			return new Vector2[][] { v };
		}
	}

	/// <summary>A solid circle of _radius around _p.</summary>
	public class CircleShape : Shape
	{
		public Vector2 _p;

		internal override float Area()
		{
			return (float)Math.PI * _radius * _radius;
		}

		internal override Vector2[][] Children()
		{
			return new Vector2[][] { new Vector2[] { _p } };
		}
	}

	/// <summary>
	/// The segment _vertex1-_vertex2. The neighbouring vertices _vertex0 and _vertex3 are kept as
	/// given; this stand-in collides with the segment alone.
	/// </summary>
	public class EdgeShape : Shape
	{
		public Vector2 _vertex0, _vertex1, _vertex2, _vertex3;
		public bool _hasVertex0, _hasVertex3;

		internal override Vector2[][] Children()
		{
			return new Vector2[][] { new Vector2[] { _vertex1, _vertex2 } };
		}
	}

	/// <summary>
	/// A closed chain of segments through _vertices: a hollow outline, one child per segment.
	/// </summary>
	public class LoopShape : Shape
	{
		public Vector2[] _vertices;
		public int _count;

		internal override Vector2[][] Children()
		{
			Vector2[][] segments = new Vector2[_count][];
			for (int i = 0; i < _count; i++)
			{
				segments[i] = new Vector2[] { _vertices[i], _vertices[(i + 1) % _count] };
			}
			return segments;
		}
	}
}
