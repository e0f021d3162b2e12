// Stand-in for the Box2D.XNA physics engine: fixtures, a shape attached to a body with its material
// and collision filter.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// Fixtures sharing a negative group never collide; sharing a positive one they always do.
	/// </summary>
	public struct Filter
	{
		public short groupIndex;
	}

	public class FixtureDef
	{
		public Shape shape;
		public float density;
		public bool isSensor;
		public Filter filter;
		public float friction;
	}

	public class Fixture
	{
		internal Body _body;
		internal Fixture _next;
		internal Shape _shape;
		internal float _density;
		internal float _friction;
		internal bool _isSensor;
		internal Filter _filter;

		// Local children and, per polygon edge, whether another polygon of the body shares it.
		Vector2[][] _children;
		bool[][] _internal;

		// World-space children, rebuilt when the body has moved since they were made.
		Hull[] _hulls;
		Vector2 _hullPosition;
		float _hullAngle;

		internal Fixture(Body body, FixtureDef def)
		{
			_body = body;
			_shape = def.shape.Clone();
			_density = def.density;
			_friction = def.friction;
			_isSensor = def.isSensor;
			_filter = def.filter;
			_children = _shape.Children();
			_internal = new bool[_children.Length][];
			for (int i = 0; i < _children.Length; i++)
			{
				_internal[i] = new bool[_children[i].Length];
			}
		}

		/// <summary>
		/// Marks the polygon edges this fixture and other share, as pieces of one decomposed outline
		/// do, so that bodies slide across the seam between them.
		/// </summary>
		internal void MarkSharedEdges(Fixture other)
		{
			for (int a = 0; a < _children.Length; a++)
			{
				for (int b = 0; b < other._children.Length; b++)
				{
					Vector2[] p = _children[a], q = other._children[b];
					if (p.Length < 3 || q.Length < 3)
						continue;
					for (int i = 0; i < p.Length; i++)
					{
						for (int j = 0; j < q.Length; j++)
						{
							if (Near(p[i], q[(j + 1) % q.Length]) && Near(p[(i + 1) % p.Length], q[j]))
								_internal[a][i] = other._internal[b][j] = true;
						}
					}
				}
			}
		}

		static bool Near(Vector2 a, Vector2 b)
		{
			return (a - b).LengthSquared() < 1e-8f;
		}

		public Body GetBody()
		{
			return _body;
		}

		public Fixture GetNext()
		{
			return _next;
		}

		public bool IsSensor()
		{
			return _isSensor;
		}

		public void SetFriction(float friction)
		{
			_friction = friction;
		}

		public bool TestPoint(Vector2 point)
		{
			foreach (Hull h in Hulls)
			{
				if (Collision.Contains(h, point))
					return true;
			}
			return false;
		}

		internal Hull[] Hulls
		{
			get
			{
				Vector2 position = _body.Position;
				float angle = _body.Rotation;
				if (_hulls == null || position.X != _hullPosition.X || position.Y != _hullPosition.Y || angle != _hullAngle)
				{
					_hulls = new Hull[_children.Length];
					for (int i = 0; i < _children.Length; i++)
					{
						float radius = _shape is CircleShape ? _shape._radius : 0.0f;
						_hulls[i] = new Hull(_children[i], _internal[i], radius, position, angle);
					}
					_hullPosition = position;
					_hullAngle = angle;
				}
				return _hulls;
			}
		}

		/// <summary>Bounds of all children together.</summary>
		internal void GetBounds(out Vector2 min, out Vector2 max)
		{
			Hull[] hulls = Hulls;
			min = new Vector2(float.MaxValue);
			max = new Vector2(float.MinValue);
			foreach (Hull h in hulls)
			{
				min = new Vector2(Math.Min(min.X, h.Min.X), Math.Min(min.Y, h.Min.Y));
				max = new Vector2(Math.Max(max.X, h.Max.X), Math.Max(max.Y, h.Max.Y));
			}
		}

		/// <summary>The group rule; otherwise every pair of fixtures may collide.</summary>
		internal bool ShouldCollide(Fixture other)
		{
			if (_filter.groupIndex == other._filter.groupIndex && _filter.groupIndex != 0)
				return _filter.groupIndex > 0;
			return true;
		}
	}
}
