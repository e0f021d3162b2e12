/*
 * A script node that marks a waypoint with a heading and a pause. It links to the next waypoint
 * through a reference named Next, which starts empty. Rotation is rebuilt from the angle captured
 * when the rotate operation begins.
 */
using DraveTo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Ralrarex.Data
{
	[Node]
    [Category("System")]
	public class Waypoint : ScriptNode, Rotatable, EditorDrawable
	{
		public float Angle { get; set; }

		[ContentSerializer(Optional = true)]
		public int Pause { get; set; }

		public Waypoint()
			: base()
		{
			Angle = 0.0f;
			Pause = 0;
			AddReference("Next", null);
		}

		object Rotatable.PrepareToRotate()
		{
			return Angle;
		}

		void Rotatable.ApplyRotation(object Tag, float Rotation)
		{
			Angle = (float)Tag + Rotation;
		}

		void Rotatable.Snap(Snapper Snapper)
		{
			Angle = Snapper.SnapRotation(Angle);
		}

		void EditorDrawable.Draw(int ID, EditorDrawData Context, SelectionType Selected)
		{
			Draw(ID, Context, Selected);
			Context.Renderer.Color = Color.Gold.ToVector4();
			// After the base drawing, a gold line of width 0.2 shows the heading: 4 units along
			// local +Y, rotated by Angle.
			Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 4), Matrix.CreateRotationZ(Angle)), 0.2f);
		}
	}
}
