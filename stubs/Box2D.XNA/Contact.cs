// Stand-in for the Box2D.XNA physics engine: contacts between overlapping fixtures and the listener
// that hears of them.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// BeginContact and EndContact when two fixtures (sensors too) start and stop overlapping;
	/// PostSolve once per step for every touching pair without a sensor, after the step resolved it.
	/// </summary>
	public interface IContactListener
	{
		void BeginContact(Contact contact);
		void EndContact(Contact contact);
		void PostSolve(Contact contact, ref ContactImpulse impulse);
	}

	public struct WorldManifold
	{
		/// <summary>Unit, from fixture A to fixture B.</summary>
		public Vector2 _normal;
		/// <summary>World contact points.</summary>
		public Vector2[] _points;
	}

	public struct ContactImpulse
	{
	}

	/// <summary>One overlapping pair of fixture children (a loop has one child per segment).</summary>
	public class Contact
	{
		internal Fixture _fixtureA, _fixtureB;
		internal int _childA, _childB;
		internal Vector2 _normal, _point;
		internal float _depth;
		internal float _normalImpulse, _tangentImpulse;

		internal Contact(Fixture fixtureA, int childA, Fixture fixtureB, int childB)
		{
			_fixtureA = fixtureA;
			_childA = childA;
			_fixtureB = fixtureB;
			_childB = childB;
		}

		internal Tuple<Fixture, int, Fixture, int> Key
		{
			get { return Tuple.Create(_fixtureA, _childA, _fixtureB, _childB); }
		}

		/// <summary>Neither fixture is a sensor: the pair pushes apart.</summary>
		internal bool IsSolid
		{
			get { return !_fixtureA._isSensor && !_fixtureB._isSensor; }
		}

		public Fixture GetFixtureA()
		{
			return _fixtureA;
		}

		public Fixture GetFixtureB()
		{
			return _fixtureB;
		}

		public void GetWorldManifold(out WorldManifold worldManifold)
		{
			worldManifold._normal = _normal;
			worldManifold._points = new Vector2[] { _point };
		}

		/// <summary>
		/// Sequential impulse: stops b moving into a along the normal, friction damps sliding.
		/// </summary>
		internal void SolveVelocity()
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			float imA = a.InverseMass, imB = b.InverseMass;
			if (imA + imB == 0)
				return;
			float effectiveMass = 1.0f / (imA + imB);

			float approach = Vector2.Dot(b._linearVelocity - a._linearVelocity, _normal);
			float total = Math.Max(_normalImpulse - approach * effectiveMass, 0.0f);
			Apply(a, b, _normal * (total - _normalImpulse));
			_normalImpulse = total;

			Vector2 tangent = new Vector2(-_normal.Y, _normal.X);
			float limit = (float)Math.Sqrt(_fixtureA._friction * _fixtureB._friction) * _normalImpulse;
			float slide = Vector2.Dot(b._linearVelocity - a._linearVelocity, tangent);
			float friction = Math.Max(-limit, Math.Min(limit, _tangentImpulse - slide * effectiveMass));
			Apply(a, b, tangent * (friction - _tangentImpulse));
			_tangentImpulse = friction;
		}

		/// <summary>Moves the pair apart along the normal until only the slop overlaps.</summary>
		internal void SolvePosition()
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			float imA = a.InverseMass, imB = b.InverseMass;
			float correction = _depth - Collision.Slop;
			if (imA + imB == 0 || correction <= 0)
				return;
			a.Position -= _normal * (correction * imA / (imA + imB));
			b.Position += _normal * (correction * imB / (imA + imB));
		}

		static void Apply(Body a, Body b, Vector2 impulse)
		{
			a._linearVelocity -= impulse * a.InverseMass;
			b._linearVelocity += impulse * b.InverseMass;
		}
	}
}
