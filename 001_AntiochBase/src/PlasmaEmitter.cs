/*
 * Places a plasma drop emitter on an entity. On initialize it registers with PlasmaModule and
 * keeps the returned record, which _Destroy hands back to remove it. The module reads Period,
 * EmissionAngle, EmissionVelocity, EmissionAngleVariance, DropLifetime and AffectedByGravity from
 * this component whenever it spawns a drop. When a drop touches something, the module fires this
 * component's first output. The editor can rotate and snap the emission angle, and draws a gold
 * line along it when the emitter is selected.
 */
using DraveTo;
using Box2D.XNA;
using Ralrarex.Data;
using Ralrarex.Math;
using Microsoft.Xna.Framework;
using Ralrarex.Character;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    [Component]
    public class PlasmaEmitter : EntityComponent, EditorDrawable, Rotatable
    {
        /// <summary>
        /// The module's record for this emitter. It stays null if no PlasmaModule existed at
        /// initialize.
        /// </summary>
        private PlasmaModule._PlasmaEmitter Emitter;

        /// <summary>
        /// Seconds between drops. The module subtracts it from an accumulated time.
        /// </summary>
        public float Period { get; set; }
        public float EmissionAngle { get; set; }
        [Tweakable("EmissionVelocity")]
        public float EmissionVelocity { get; set; }
        [Tweakable("EmissionAngleVariance")]
        public float EmissionAngleVariance { get; set; }
        /// <summary>
        /// Seconds each drop lives before its body returns to the pool.
        /// </summary>
        public float DropLifetime { get; set; }
        public bool AffectedByGravity { get; set; }

        public PlasmaEmitter()
            : base()
        {
            // Output index 0 is the one PlasmaPhysics.OnContact fires, so this must remain the
            // first output added.
            AddOutput("OnContact", null);
        }

        public override void _Initialize(ContentManager Content)
        {
            base._Initialize(Content);
            PlasmaModule pm = Sim.GetModule<PlasmaModule>();
            if (pm == null)
                return;

            Emitter = pm.AddEmitter(this);
        }

        public override void _Destroy()
        {
            base._Destroy();
            PlasmaModule pm = Sim.GetModule<PlasmaModule>();
            if (pm == null)
                return;

            pm.RemoveEmitter(Emitter);
        }

        object Rotatable.PrepareToRotate()
        {
            return EmissionAngle;
        }

        void Rotatable.ApplyRotation(object Tag, float Rotation)
        {
            float OriginalAngle = (float)Tag;
            EmissionAngle = OriginalAngle + Rotation;
        }

        void Rotatable.Snap(Snapper Snapper)
        {
            EmissionAngle = Snapper.SnapRotation(EmissionAngle);
        }

        void EditorDrawable.Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            base.Draw(ID, Context, Selected);

            if (Selected == SelectionType.Primary || Selected == SelectionType.Secondary)
            {
                Context.Renderer.Color = Color.Gold.ToVector4();
                // With EmissionAngle 0 the line points along +Y. This matches the module's base
                // velocity (0, EmissionVelocity), which it rotates by the same angle.
                Context.Renderer.DrawLine(Position, Position + Vector2.Transform(new Vector2(0, 2), Matrix.CreateRotationZ(EmissionAngle)), 0.2f);
            }
        }
    }
}
