using System;
using Microsoft.Xna.Framework;

namespace DraveTo.Renderer
{
	/// <summary>
	/// Maps world points (Y up) to screen pixels (Y down): the world is moved by offset, turned by
	/// rotation, scaled by zoom, flipped and centred in the viewport. offset is the negated world
	/// point at the centre of the view, rotation the negated view angle.
	/// </summary>
	public class Camera
	{
		public float zoom;
		public float rotation;
		public Vector2 offset;
		public Vector2 viewportDimensions;

		public Camera(Vector2 viewportDimensions)
		{
			this.viewportDimensions = viewportDimensions;
		}

		public Vector2 Project(Vector2 World)
		{
			Vector2 V = Vector2.Transform(World + offset, Matrix.CreateRotationZ(rotation)) * zoom;
			return viewportDimensions / 2 + new Vector2(V.X, -V.Y);
		}

		public Vector2 UnProject(Vector2 Screen)
		{
			Vector2 V = Screen - viewportDimensions / 2;
			V = new Vector2(V.X, -V.Y) / zoom;
			return Vector2.Transform(V, Matrix.CreateRotationZ(-rotation)) - offset;
		}
	}
}
