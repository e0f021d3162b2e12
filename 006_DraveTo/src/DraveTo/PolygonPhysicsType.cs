/*
 * Polygon physics kinds; CenterSensor counts overlaps only when the other body's position is
 * inside.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo
{
	public enum PolygonPhysicsType
	{
		Normal,
		Sensor,
		CenterSensor,
	}
}
