// Stand-in for the Box2D.XNA physics engine: the world that owns bodies and joints, steps them,
// finds overlapping fixtures for the contact listener, and casts rays.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PairKey = System.Tuple<Box2D.XNA.Fixture, int, Box2D.XNA.Fixture, int>;

namespace Box2D.XNA
{
	/// <summary>
	/// Called for each fixture the ray crosses, with the crossing point, its normal and its fraction
	/// of the ray. Returns -1 to ignore the fixture, 0 to stop, or a fraction to clip the ray to.
	/// </summary>
	public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

	public class World
	{
		Vector2 _gravity;
		Body _bodyList;
		List<Joint> _joints = new List<Joint>();
		Dictionary<PairKey, Contact> _contacts = new Dictionary<PairKey, Contact>();

		/// <summary>
		/// The world's gravity acts on every dynamic body besides its own Body.Gravity; bodies
		/// never sleep here, whatever doSleep says.
		/// </summary>
		public World(Vector2 gravity, bool doSleep)
		{
			_gravity = gravity;
		}

		/// <summary>Kept as set; this stand-in has no continuous collision.</summary>
		public bool ContinuousPhysics { get; set; }

		/// <summary>Kept as set; each step's impulses start from zero.</summary>
		public bool WarmStarting { get; set; }

		public IContactListener ContactListener { get; set; }

		/// <summary>The new body heads the body list.</summary>
		public Body CreateBody(BodyDef def)
		{
			Body body = new Body(def);
			body._next = _bodyList;
			if (_bodyList != null)
				_bodyList._prev = body;
			_bodyList = body;
			return body;
		}

		/// <summary>Ends the body's contacts (EndContact) and removes its joints with it.</summary>
		public void DestroyBody(Body body)
		{
			_joints.RemoveAll(j => j.BodyA == body || j.GetBodyB() == body);
			foreach (Contact contact in new List<Contact>(_contacts.Values))
			{
				if (contact._fixtureA._body == body || contact._fixtureB._body == body)
				{
					_contacts.Remove(contact.Key);
					End(contact);
				}
			}

			if (body._prev != null)
				body._prev._next = body._next;
			else
				_bodyList = body._next;
			if (body._next != null)
				body._next._prev = body._prev;
			body._prev = body._next = null;
		}

		public Body GetBodyList()
		{
			return _bodyList;
		}

		/// <summary>Only a revolute joint acts; other kinds keep their definition.</summary>
		public Joint CreateJoint(JointDef def)
		{
			RevoluteJointDef revolute = def as RevoluteJointDef;
			Joint joint = revolute != null ? new RevoluteJoint(revolute) : new Joint(def);
			_joints.Add(joint);
			return joint;
		}

		public void DestroyJoint(Joint joint)
		{
			_joints.Remove(joint);
		}

		/// <summary>
		/// Impulses act at once and nothing applies forces, so there are none to clear.
		/// </summary>
		public void ClearForces()
		{
		}

		/// <summary>
		/// Gravity and damping; then velocityIterations passes stop touching pairs from closing and
		/// hold joints; then bodies move; then positionIterations passes push overlaps apart and
		/// rejoin joint anchors; last, contacts are found and reported.
		/// </summary>
		public void Step(float dt, int velocityIterations, int positionIterations)
		{
			for (Body b = _bodyList; b != null; b = b._next)
			{
				if (b._type == BodyType.Dynamic && b._active)
				{
					b._linearVelocity += (_gravity + b.Gravity) * dt;
					b._linearVelocity *= 1.0f / (1.0f + dt * b._linearDamping);
				}
			}

			foreach (Joint joint in _joints)
			{
				joint.BeginStep();
			}
			for (int i = 0; i < velocityIterations; i++)
			{
				foreach (Contact contact in _contacts.Values)
				{
					if (contact.IsSolid)
						contact.SolveVelocity();
				}
				foreach (Joint joint in _joints)
				{
					joint.SolveVelocity();
				}
			}

			for (Body b = _bodyList; b != null; b = b._next)
			{
				if (b._type != BodyType.Static && b._active)
					Advance(b, dt);
			}

			for (int i = 0; i < positionIterations; i++)
			{
				foreach (Contact contact in FindContacts())
				{
					if (contact.IsSolid)
						contact.SolvePosition();
				}
				foreach (Joint joint in _joints)
				{
					joint.SolvePosition();
				}
			}

			UpdateContacts();
		}

		/// <summary>
		/// Moves the body by its velocity. A dynamic body that would move further than half its
		/// size goes in pieces of that length and stops at the first piece that sinks it into a
		/// solid fixture, so that fast bodies land instead of passing into or through the ground.
		/// </summary>
		void Advance(Body b, float dt)
		{
			b.Rotation += b._angularVelocity * dt;
			Vector2 start = b.Position, move = b._linearVelocity * dt;
			int pieces = 1;
			if (b._type == BodyType.Dynamic && b._fixtureList != null)
			{
				Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
				for (Fixture f = b._fixtureList; f != null; f = f._next)
				{
					foreach (Hull h in f.Hulls)
					{
						min = new Vector2(Math.Min(min.X, h.Min.X), Math.Min(min.Y, h.Min.Y));
						max = new Vector2(Math.Max(max.X, h.Max.X), Math.Max(max.Y, h.Max.Y));
					}
				}
				float reach = Math.Min(max.X - min.X, max.Y - min.Y) / 2.0f;
				if (reach > 0)
					pieces = Math.Min(64, Math.Max(1, (int)Math.Ceiling(move.Length() / reach)));
			}
			for (int k = 1; k <= pieces; k++)
			{
				b.Position = start + move * ((float)k / pieces);
				if (k < pieces && SinksIntoSolid(b))
					break;
			}
		}

		/// <summary>Overlaps a solid fixture of another body deeper than a resting contact.</summary>
		bool SinksIntoSolid(Body b)
		{
			var found = new List<Contact>();
			for (Body other = _bodyList; other != null; other = other._next)
			{
				if (other != b && JointsAllowContact(b, other))
					AddContacts(b, other, found);
			}
			foreach (Contact contact in found)
			{
				if (contact.IsSolid && contact._depth > 2 * Collision.Slop)
					return true;
			}
			return false;
		}

		/// <summary>
		/// New overlaps begin, vanished ones end; every touching solid pair gets PostSolve.
		/// </summary>
		void UpdateContacts()
		{
			var current = new Dictionary<PairKey, Contact>();
			var begun = new List<Contact>();
			foreach (Contact found in FindContacts())
			{
				if (!_contacts.Remove(found.Key))
					begun.Add(found);
				current.Add(found.Key, found);
			}

			foreach (Contact ended in _contacts.Values)
			{
				End(ended);
			}
			_contacts = current;
			if (ContactListener == null)
				return;

			foreach (Contact contact in begun)
			{
				ContactListener.BeginContact(contact);
			}
			foreach (Contact contact in _contacts.Values)
			{
				if (contact.IsSolid)
				{
					ContactImpulse impulse = new ContactImpulse();
					ContactListener.PostSolve(contact, ref impulse);
				}
			}
		}

		void End(Contact contact)
		{
			if (ContactListener != null)
				ContactListener.EndContact(contact);
		}

		/// <summary>
		/// Every overlapping pair of fixture children on two bodies, at least one of them dynamic,
		/// that the group filter and the joints between them allow.
		/// </summary>
		List<Contact> FindContacts()
		{
			var found = new List<Contact>();
			for (Body a = _bodyList; a != null; a = a._next)
			{
				for (Body b = a._next; b != null; b = b._next)
				{
					if ((a._type == BodyType.Dynamic || b._type == BodyType.Dynamic) && JointsAllowContact(a, b))
						AddContacts(a, b, found);
				}
			}
			return found;
		}

		/// <summary>
		/// The overlapping children of the two bodies' fixtures that the group filter allows.
		/// </summary>
		static void AddContacts(Body a, Body b, List<Contact> found)
		{
			if (!a._active || !b._active)
				return;
			for (Fixture fa = a._fixtureList; fa != null; fa = fa._next)
			{
				for (Fixture fb = b._fixtureList; fb != null; fb = fb._next)
				{
					if (!fa.ShouldCollide(fb))
						continue;
					Hull[] hullsA = fa.Hulls, hullsB = fb.Hulls;
					for (int i = 0; i < hullsA.Length; i++)
					{
						for (int j = 0; j < hullsB.Length; j++)
						{
							Contact contact = new Contact(fa, i, fb, j);
							if (Collision.Collide(hullsA[i], hullsB[j], out contact._normal, out contact._point, out contact._depth))
								found.Add(contact);
						}
					}
				}
			}
		}

		bool JointsAllowContact(Body a, Body b)
		{
			foreach (Joint joint in _joints)
			{
				if (!joint._def.collideConnected
					&& ((joint.BodyA == a && joint.GetBodyB() == b) || (joint.BodyA == b && joint.GetBodyB() == a)))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reports each fixture child the segment point1-point2 enters, clipped by the callback.
		/// </summary>
		public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
		{
			float maxFraction = 1.0f;
			for (Body b = _bodyList; b != null; b = b._next)
			{
				if (!b._active)
					continue;
				for (Fixture f = b._fixtureList; f != null; f = f._next)
				{
					foreach (Hull h in f.Hulls)
					{
						float fraction;
						Vector2 normal;
						if (!Collision.RayCast(h, point1, point2, maxFraction, out fraction, out normal))
							continue;
						float value = callback(f, point1 + (point2 - point1) * fraction, normal, fraction);
						if (value == 0)
							return;
						if (value > 0)
							maxFraction = value;
					}
				}
			}
		}
	}
}
