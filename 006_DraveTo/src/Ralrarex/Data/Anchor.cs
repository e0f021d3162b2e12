/*
 * A point terminal that holds a position and a link to a reference target, and that the editor can
 * drag and snap.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Math;
using Ralrarex.Renderer;
using DraveTo;
using Microsoft.Xna.Framework.Content;

namespace Ralrarex.Data
{
	public class Anchor : Terminal, Translatable
	{
		[ContentSerializerIgnore]
		public ReferenceTarget Target;

		public Vector2 Position;

		/// <summary>
		/// The copy shares the same Target object rather than duplicating it.
		/// </summary>
		public Anchor Clone()
		{
			return new Anchor()
			{
				Position = Position,
				Target = Target,
				TargetID = TargetID,
			};
		}

		public int TargetID = -1;

		public void SetTarget(object obj) { Target = obj as ReferenceTarget; }

		public object GetTarget() { return Target; }


		object Translatable.PrepareToTranslate()
		{
			return Position;
		}

		void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
		{
			// Tag is the start position from PrepareToTranslate, so each drag step sets the start
			// plus the total delta instead of adding to the current position.
			var Point = (Vector2)Tag;
			Position = Point + MouseDelta;
		}

		void Translatable.Snap(Snapper Snapper)
		{
			Position = Snapper.SnapPosition(Position);
		}
	}
}
