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
}
