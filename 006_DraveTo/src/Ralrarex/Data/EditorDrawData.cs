/*
 * Context handed to editor Draw calls, bundling the renderer, the map, a label callback, drawing
 * switches and a texture source.
 */
using System;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.Data
{
	public class EditorDrawData
	{
		public RenderContext Renderer;
		public MapData Map;
		public Action<string, Vector2, LabelType> AddLabel;
		public bool DrawDecomposedPolygons = false;
		public bool DrawTexturedPolygons = false;
		public bool DrawSpriteOutlines = true;
		public DraveTo.EpisodeContentManager Content;

		/// <summary>
		/// Forwards to Content, which must be set before any textured draw.
		/// </summary>
		public Texture2D GetTexture(string name)
		{
			return Content.GetTexture(name);
		}

		/// <summary>
		/// Maps each selection state to the outline color that elements such as Chunk and Circle
		/// draw with.
		/// </summary>
		public static Vector4 DrawColor(SelectionType Type)
		{
			switch (Type)
			{
				case SelectionType.Selected:
					return Color.Red.ToVector4();
				case SelectionType.NotSelected:
					return Color.Blue.ToVector4();
				case SelectionType.WorkingSet:
					return Color.White.ToVector4();
				case SelectionType.MultiSelected:
					return Color.Orange.ToVector4();
			}

			// Any SelectionType outside the four handled cases throws.
			throw new InvalidProgramException();
		}
	}
}
