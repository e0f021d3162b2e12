/*
 * Map-wide settings for gravity and background. The default gravity direction is (0,-1) with force
 * 160, which PhysicsModule multiplies into (0,-160) for every body on each update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using DraveTo;
using System.ComponentModel;
using System.Drawing.Design;

namespace Ralrarex.Data
{
	public class MapHeader
	{
		public MapHeader()
		{
			Gravity = new Vector2(0, -1);
			GravityForce = 160.0f;
			BackgroundScale = Vector2.One;
		}
		public MapHeader(MapHeader other)
		{
			// Assign everything by copy.  Otherwise we'll mess
			// with our map data.
			Gravity = other.Gravity;
			GravityForce = other.GravityForce;
			BackgroundTexture = other.BackgroundTexture;
			BackgroundScale = other.BackgroundScale;
		}

		public Vector2 Gravity { get; set; }
		/// <summary>
		/// Maps missing this value fall back to the constructor's default of 160.
		/// </summary>
		[ContentSerializerAttribute(Optional = true)]
		public float GravityForce { get; set; }

		[Editor(typeof(TextureEditor), typeof(UITypeEditor))]
		public string BackgroundTexture { get; set; }

		public Vector2 BackgroundScale { get; set; }
	}
}
