/*
 * A movable polygon corner. A drag saves its position in a tag, and each translation sets the
 * position to that saved point plus the mouse delta.
 */
using Microsoft.Xna.Framework;
using DraveTo;
namespace Ralrarex.Data
{
	public class VertexTranslateTag
	{
		public HasVerticies Owner;
		internal Vector2 Position;
	}
	public class Vertex : Translatable
	{
		public Vector2 Position;

		public Vertex(Vector2 Position)
		{
			this.Position = Position;
		}
		public Vertex()
		{

		}
		object Translatable.PrepareToTranslate()
		{
			return new VertexTranslateTag() { Position = Position };
		}
		void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
		{
			VertexTranslateTag PTag = (Tag as VertexTranslateTag);
			Position = PTag.Position + MouseDelta;
			// PrepareToTranslate leaves Owner null, so the caller must fill it in before applying
			// a translation. Snapping does not clear the cache.
			PTag.Owner.ClearDecomposedCache();
		}
		void Translatable.Snap(Snapper Snapper)
		{
			Position = Snapper.SnapPosition(Position);
		}
	}
}
