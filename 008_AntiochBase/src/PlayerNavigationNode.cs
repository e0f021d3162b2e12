/*
 * Base component for points the player can interact with, placed on an entity at a local Position
 * with its own Angle. It registers with the PlayerNavigationModule on initialize and unregisters
 * on destroy. It builds its world box on demand for overlap tests, exposes the entity's physics
 * body, and supports editor rotation and selection drawing.
 */
using Box2D.XNA;
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Renderer;
using Ralrarex.Math;

namespace Antioch.Base
{
	[Component]
    [Category("Antioch System")]
    public class PlayerNavigationNode : EntityComponent, Rotatable, EditorDrawable
	{
        public float Angle { get; set; }
        [ContentSerializerIgnore]
        internal bool TouchedThisFrame;

        /// <summary>
        /// Lets subclasses size, and if they choose turn, the box built by GetWorldOBB; the base
        /// leaves the box as constructed.
        /// </summary>
        protected virtual void SetExtents(OBB OBB)
        {

        }

        /// <summary>
        /// The box centre is the node Position transformed by its entity, and the box angle is the
        /// entity's alone unless SetExtents changes it.
        /// </summary>
        public OBB GetWorldOBB()
        {
            OBB OBB = new OBB();
            OBB.Angle = this.Me.Angle;
            OBB.Center = this.Me.TransformToWorldSpace(Position); 
            SetExtents(OBB);
            return OBB;
        }

		public PlayerNavigationNode()
		{
            Angle = 0;
		}

		public override void _Initialize(ContentManager Content)
		{
			PlayerNavigationModule Module = Sim.GetModule<PlayerNavigationModule>();
			if (Module == null)
				return;

			Module.AddNode(this);
		}

		public override void _Destroy()
		{
			PlayerNavigationModule Module = Sim.GetModule<PlayerNavigationModule>();
			if (Module == null)
				return;

			Module.RemoveNode(this);
		}

		public Body GetPhysicsBody()
		{
			Physics Physics = Me.GetComponent<Physics>();
			if (Physics == null)
				return null;

			return Physics.PhysicsBody;
		}

        #region ScriptNode Implementation
        /// <summary>
        /// Returns the starting angle as the tag. ApplyRotation adds the total drag rotation to
        /// that start, so repeated calls during one drag do not pile up.
        /// </summary>
        object Rotatable.PrepareToRotate()
        {
            return Angle;
        }

        void Rotatable.ApplyRotation(object Tag, float Rotation)
        {
            float OriginalRotation = (float)Tag;
            Angle = OriginalRotation + Rotation;
        }

        void Rotatable.Snap(Snapper Snapper)
        {
            Angle = Snapper.SnapRotation(Angle);
        }

        void EditorDrawable.Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            base.Draw(ID, Context, Selected);

            if (Selected == Ralrarex.Data.SelectionType.Selected || Selected == Ralrarex.Data.SelectionType.MultiSelected)
            {
                Context.Renderer.Color = Color.Gold.ToVector4();
                Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 2), Matrix.CreateRotationZ(Angle - MathHelper.PiOver4)), 0.2f);
                Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 2), Matrix.CreateRotationZ(Angle + MathHelper.PiOver4)), 0.2f);
            }
        }
        #endregion
	}
}
