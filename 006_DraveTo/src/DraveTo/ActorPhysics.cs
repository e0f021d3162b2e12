using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Box2D.XNA;

namespace DraveTo
{
	/// <summary>
	/// A character's body: one box of Dimensions centred on the entity. The PhysicsModule calls
	/// ProcessContacts after each step, which turns the contacts of that step into the ground and
	/// crush state. Output 1 fires on each step while CrushForce is above CrushThreshold.
	/// </summary>
	[Component]
	[Category("Physics")]
	public class ActorPhysics : Physics
	{
		public Vector2 Dimensions { get; set; }
		public bool PreventRotation { get; set; }
		public float CrushThreshold { get; set; }

		[ContentSerializerIgnore]
		public bool IsOnGround { get; private set; }
		[ContentSerializerIgnore]
		public int TimeSinceOnGround { get; private set; }
		[ContentSerializerIgnore]
		public Vector2 GroundNormal { get; private set; }
		[ContentSerializerIgnore]
		public float CrushForce { get; private set; }

		// Normals, from this body out to the other, of the hard contacts of the current step.
		List<Vector2> _contactNormals = new List<Vector2>();

		public ActorPhysics()
		{
			Dimensions = Vector2.One;
			PreventRotation = true;
			CrushThreshold = 0.9f;
			GroundNormal = new Vector2(0, 1);

			AddOutput("Crushed", null);
		}

		public override void _Initialize(ContentManager Content)
		{
			PhysicsModule Module = Me.Sim.GetModule<PhysicsModule>();

			BodyDef Def = new BodyDef();
			Def.position = Me.Position;
			Def.type = BodyType.Dynamic;
			Def.bullet = IsBullet;
			Def.allowSleep = AllowSleep;
			Def.linearDamping = LinearDamping;

			_physicsBody = Module.PhysicsSimulator.CreateBody(Def);
			_physicsBody.SetUserData(this);
			_physicsBody.Gravity = AffectedByGravity ? Gravity : Vector2.Zero;

			Vector2 Half = Dimensions / 2;
			PolygonShape Box = new PolygonShape();
			Box.Set(new Vector2[] { -Half, new Vector2(Half.X, -Half.Y), Half, new Vector2(-Half.X, Half.Y) }, 4);

			FixtureDef Fixture = new FixtureDef();
			Fixture.shape = Box;
			Fixture.density = 1.0f;
			Fixture.filter.groupIndex = (short)CollisionGroup;
			Fixture.friction = Friction;
			_physicsBody.CreateFixture(Fixture);

			Module.Actors.Add(this);

			base._Initialize(Content);
		}

		public override void _Destroy()
		{
			Me.Sim.GetModule<PhysicsModule>().Actors.Remove(this);

			base._Destroy();
		}

		public override void OnContact(Physics Other, Vector2 Normal, Vector2 Position)
		{
			_contactNormals.Add(Normal);

			base.OnContact(Other, Normal, Position);
		}

		/// <summary>
		/// The actor stands on the contact whose surface faces most nearly up, against Gravity, if
		/// within 60 degrees of it; with no gravity nothing is ground. GroundNormal keeps its last
		/// value while airborne. The crush force is how squarely two contacts press from opposite
		/// sides: 1 when head-on, 0 without opposing contacts.
		/// </summary>
		public void ProcessContacts()
		{
			Vector2 Up = Vector2.Zero;
			if (Gravity.LengthSquared() > 0)
				Up = Vector2.Normalize(-Gravity);

			bool OnGround = false;
			float Best = 0.5f;
			CrushForce = 0;
			for (int i = 0; i < _contactNormals.Count; i++)
			{
				Vector2 Surface = -_contactNormals[i];
				if (Vector2.Dot(Surface, Up) > Best)
				{
					Best = Vector2.Dot(Surface, Up);
					GroundNormal = Surface;
					OnGround = true;
				}

				for (int j = i + 1; j < _contactNormals.Count; j++)
				{
					float Squeeze = -Vector2.Dot(_contactNormals[i], _contactNormals[j]);
					if (Squeeze > CrushForce)
						CrushForce = Squeeze;
				}
			}

			IsOnGround = OnGround;
			TimeSinceOnGround = OnGround ? 0 : TimeSinceOnGround + 1;
			_contactNormals.Clear();
		}
	}
}
