// Stand-in for the Box2D.XNA physics engine: fixtures, a shape attached to a body with its material
// and collision filter.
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
		/// <summary>Density × area of the shape.</summary>
		internal float _mass;
		internal float _friction;
		internal bool _isSensor;
		internal Filter _filter;

		// The shape's local children and radius, taken at creation.
		Vector2[][] _children;
		float _radius;

		internal Fixture(Body body, FixtureDef def)
		{
			_body = body;
			_mass = def.density * def.shape.Area();
			_friction = def.friction;
			_isSensor = def.isSensor;
			_filter = def.filter;
			_children = def.shape.Children();
			_radius = def.shape is CircleShape ? def.shape._radius : 0.0f;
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

		/// <summary>The children in world space, where the body is now.</summary>
		internal Hull[] Hulls
		{
			get
			{
				Hull[] hulls = new Hull[_children.Length];
				for (int i = 0; i < _children.Length; i++)
				{
					hulls[i] = new Hull(_children[i], _radius, _body.Position, _body.Rotation);
				}
				return hulls;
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
