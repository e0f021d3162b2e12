/*
 * Marks a point on an entity where the player can hang from a ledge, and lists it with the player
 * navigation module for as long as the component exists. The point holds an angle that the editor
 * rotates and snaps, plus a CanClimb flag that defaults to true. When selected in the editor, it
 * draws a gold V made of two lines, each 45 degrees either side of that angle.
 */
using System;
using DraveTo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Data;

namespace Antioch.Base
{
    [Component, Category("Antioch System")]
    public class LedgeHangPoint : EntityComponent, Rotatable, EditorDrawable
    {
        public float Angle { get; set; }
        [ContentSerializer(Optional = true)]
        public bool CanClimb { get; set; }

        public LedgeHangPoint()
            : base()
        {
            Angle = 0;
            CanClimb = true;
        }

        /// <summary>
        /// Without a navigation module the point is never listed. _Destroy makes the same check
        /// before it removes the point.
        /// </summary>
        public override void _Initialize(ContentManager Content)
        {
            PlayerNavigationModule nav = Sim.GetModule<PlayerNavigationModule>();
            if (nav == null)
                return;

            nav.AddLedgeHangPoint(this);
        }

        public override void _Destroy()
        {
            PlayerNavigationModule nav = Sim.GetModule<PlayerNavigationModule>();
            if (nav == null)
                return;

            nav.RemoveLedgeHangPoint(this);
        }

        /// <summary>
        /// Returns null when the owning entity has no Physics component.
        /// </summary>
        public Body GetPhysicsBody()
        {
            Physics p = Me.GetComponent<Physics>();
            if (p != null)
                return p.PhysicsBody;
            return null;
        }

        object Rotatable.PrepareToRotate()
        {
            return Angle;
        }

        /// <summary>
        /// Tag is the angle captured by PrepareToRotate. The rotation is added to that starting
        /// value, not to the current angle, so repeated calls during one drag do not compound.
        /// </summary>
        void Rotatable.ApplyRotation(object Tag, float Rotation)
        {
            float OriginalAngle = (float)Tag;
            Angle = OriginalAngle + Rotation;
        }

        void Rotatable.Snap(Snapper Snapper)
        {
            Angle = Snapper.SnapRotation(Angle);
        }

        void EditorDrawable.Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            base.Draw(ID, Context, Selected);

            if (Selected == SelectionType.Primary || Selected == SelectionType.Secondary)
            {
                Context.Renderer.Color = Color.Gold.ToVector4();
                // With Angle 0, the vector (0, 2) rotated by -45 degrees ends at about (1.41,
                // 1.41), and rotated by +45 degrees at about (-1.41, 1.41). This gives a V of
                // length 2 that opens along +Y.
                Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 2), Matrix.CreateRotationZ(Angle - MathHelper.PiOver4)), 0.2f);
                Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 2), Matrix.CreateRotationZ(Angle + MathHelper.PiOver4)), 0.2f);
            }
        }
    }
}
