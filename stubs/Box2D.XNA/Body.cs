// Stand-in for the Box2D.XNA physics engine: rigid bodies. They move by their velocity, impulses and
// their own gravity; they do not spin from collisions.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// Static bodies never move; kinematic ones move by their velocity only; dynamic ones also by
	/// gravity, impulses and contacts.
	/// </summary>
	public enum BodyType
	{
		Static,
		Kinematic,
		Dynamic,
	}

	public class BodyDef
	{
		public Vector2 position;
		public BodyType type;
		public bool bullet;
		public bool allowSleep = true;
		public float linearDamping;
	}

	public class Body
	{
		internal Body _prev, _next;
		internal BodyType _type;
		internal Fixture _fixtureList;
		internal Vector2 _linearVelocity;
		internal float _angularVelocity;
		internal float _linearDamping;
		internal float _mass = 1.0f;
		internal bool _active = true;
		object _userData;

		internal Body(BodyDef def)
		{
			_type = def.type;
			Position = def.position;
			_linearDamping = def.linearDamping;
		}

		/// <summary>Setting it moves the body at once.</summary>
		public Vector2 Position { get; set; }

		/// <summary>Angle in radians; setting it turns the body at once.</summary>
		public float Rotation { get; set; }

		/// <summary>
		/// Acceleration this body alone feels; the world applies it to dynamic bodies each step.
		/// </summary>
		public Vector2 Gravity { get; set; }

		/// <summary>Zero for static and kinematic bodies: nothing pushes them.</summary>
		internal float InverseMass
		{
			get { return _type == BodyType.Dynamic ? 1.0f / _mass : 0.0f; }
		}

		public Vector2 GetPosition()
		{
			return Position;
		}

		public float GetAngle()
		{
			return Rotation;
		}

		public void SetLinearVelocity(Vector2 velocity)
		{
			if (_type != BodyType.Static)
				_linearVelocity = velocity;
		}

		public Vector2 GetLinearVelocity()
		{
			return _linearVelocity;
		}

		public void SetAngularVelocity(float omega)
		{
			if (_type != BodyType.Static)
				_angularVelocity = omega;
		}

		/// <summary>Bodies in this stand-in never sleep, so there is nothing to wake.</summary>
		public void SetAwake(bool flag)
		{
		}

		/// <summary>
		/// Changes the velocity of a dynamic body by impulse / mass; the point gives no spin here.
		/// </summary>
		public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
		{
			_linearVelocity += impulse * InverseMass;
		}

		/// <summary>
		/// An inactive body neither moves nor touches, and rays pass it; its contacts end at the next step.
		/// </summary>
		public void SetActive(bool flag)
		{
			_active = flag;
		}

		public void SetUserData(object data)
		{
			_userData = data;
		}

		public object GetUserData()
		{
			return _userData;
		}

		public Body GetNext()
		{
			return _next;
		}

		public Fixture GetFixtureList()
		{
			return _fixtureList;
		}

		/// <summary>
		/// The new fixture heads the list. The mass becomes density × area over all fixtures, 1 when
		/// that is zero.
		/// </summary>
		public Fixture CreateFixture(FixtureDef def)
		{
			Fixture fixture = new Fixture(this, def);
			fixture._next = _fixtureList;
			_fixtureList = fixture;

			float mass = 0.0f;
			for (Fixture f = _fixtureList; f != null; f = f._next)
			{
				mass += f._mass;
			}
			_mass = mass > 0 ? mass : 1.0f;
			return fixture;
		}
	}
}
