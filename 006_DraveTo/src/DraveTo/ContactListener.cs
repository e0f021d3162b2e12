using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using DraveTo;

namespace DraveTo
{
	public struct SensorContact
	{
		public Fixture SensorFixture;
		public Fixture TriggerFixture;
	}

	/// <summary>
	/// ProcessContacts passes normal to A and its negation to B.
	/// </summary>
	public struct ContactPoint
	{
		public Fixture fixtureA;
		public Fixture fixtureB;
		public Vector2 normal;
		public Vector2 position;
	};

	/// <summary>
	/// Gathers what the PhysicsModule delivers: each step's touching hard contacts (the module
	/// clears _points after each step), and sensor overlaps, kept from begin to end of touch.
	/// </summary>
	public class ContactListener : IContactListener
	{
		public List<ContactPoint> _points = new List<ContactPoint>();
		public List<SensorContact> SensorContacts = new List<SensorContact>();

		public void Clear()
		{
			_points.Clear();
			SensorContacts.Clear();
		}

		/// <summary>
		/// Each sensor fixture of the pair gets an entry, with the other fixture as the trigger.
		/// </summary>
		public void BeginContact(Contact contact)
		{
			if (contact.GetFixtureA().IsSensor())
				SensorContacts.Add(new SensorContact() { SensorFixture = contact.GetFixtureA(), TriggerFixture = contact.GetFixtureB() });
			if (contact.GetFixtureB().IsSensor())
				SensorContacts.Add(new SensorContact() { SensorFixture = contact.GetFixtureB(), TriggerFixture = contact.GetFixtureA() });
		}

		public void EndContact(Contact contact)
		{
			if (contact.GetFixtureA().IsSensor())
				SensorContacts.Remove(new SensorContact() { SensorFixture = contact.GetFixtureA(), TriggerFixture = contact.GetFixtureB() });
			if (contact.GetFixtureB().IsSensor())
				SensorContacts.Remove(new SensorContact() { SensorFixture = contact.GetFixtureB(), TriggerFixture = contact.GetFixtureA() });
		}

		public void PostSolve(Contact contact, ref ContactImpulse impulse)
		{
			WorldManifold Manifold;
			contact.GetWorldManifold(out Manifold);
			_points.Add(new ContactPoint() { fixtureA = contact.GetFixtureA(), fixtureB = contact.GetFixtureB(), normal = Manifold._normal, position = Manifold._points[0] });
		}
	}
}
