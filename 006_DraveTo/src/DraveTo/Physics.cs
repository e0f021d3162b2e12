using Microsoft.Xna.Framework;
using Box2D.XNA;
using Ralrarex.Data;

namespace DraveTo
{
	/// <summary>
	/// A component owning one physics body, which subclasses create in _Initialize with this
	/// component as its user data. Output 0 fires on every contact the PhysicsModule reports.
	/// </summary>
	public class Physics : EntityComponent
	{
		public enum CollisionGroups
		{
			Environment,
			PlayerProjectile,
			EnemyProjectile
		}

		protected Body _physicsBody;

		/// <summary>
		/// Null until a subclass has created the body.
		/// </summary>
		public Body PhysicsBody { get { return _physicsBody; } }

		public bool IsBullet { get; set; }
		public bool AllowSleep { get; set; }
		public float LinearDamping { get; set; }
		public float Friction { get; set; }
		public CollisionGroups CollisionGroup { get; set; }

		/// <summary>
		/// Without it the body feels no gravity, though Gravity still holds the value last set.
		/// </summary>
		public bool AffectedByGravity { get; set; }
		public Vector2 Gravity { get; set; }

		public Physics()
		{
			AllowSleep = true;
			Friction = 0.2f;
			AffectedByGravity = true;

			AddOutput("OnContact", null);
		}

		public void SetGravity(Vector2 NewGravity)
		{
			Gravity = NewGravity;
			if (_physicsBody != null)
				_physicsBody.Gravity = AffectedByGravity ? NewGravity : Vector2.Zero;
		}

		/// <summary>
		/// An inactive body is out of the simulation: it neither moves nor touches.
		/// </summary>
		public override void SetActive(bool Active)
		{
			base.SetActive(Active);
			if (_physicsBody != null)
				_physicsBody.SetActive(Active);
		}

		/// <summary>
		/// Normal points from this body to Other; both vectors are zero for a sensor contact.
		/// </summary>
		public virtual void OnContact(Physics Other, Vector2 Normal, Vector2 Position)
		{
			OutputTerminals[0].Fire(ScriptPayload.CreatePayload(Other));
		}

		public bool TestPoint(Vector2 WorldPoint)
		{
			for (Fixture F = _physicsBody.GetFixtureList(); F != null; F = F.GetNext())
			{
				if (F.TestPoint(WorldPoint))
					return true;
			}
			return false;
		}

		public override void _Destroy()
		{
			if (_physicsBody != null)
			{
				Me.Sim.GetModule<PhysicsModule>().PhysicsSimulator.DestroyBody(_physicsBody);
				_physicsBody = null;
			}

			base._Destroy();
		}
	}
}
