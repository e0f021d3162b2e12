/*
 * Drives a Renderer.Camera on each update. While AlignWithFocus is set and a Focus entity exists,
 * Update eases the camera offset and rotation toward that entity, and it eases zoom toward
 * DestinationZoom in every case. Init must run first because it creates the camera. TeleportCamera
 * sets all three values at once, and the two transform methods map screen positions and screen
 * velocities into world space.
 */
using System;
using Microsoft.Xna.Framework;
using Ralrarex.Math;
using Ralrarex.Data;

namespace DraveTo
{
    public class CameraModule : Module
    {
        public Renderer.Camera Camera;

        public EntityRecord Focus { get; set; }

        public float DestinationZoom { get; set; }

        public bool AlignWithFocus { get; set; }

        public CameraModule()
        {
            AlignWithFocus = true;
            DestinationZoom = 8;
        }

        public void Init(Vector2 ViewDims, float Zoom)
        {
            Camera = new Renderer.Camera(ViewDims);
            Camera.zoom = Zoom;
            DestinationZoom = Zoom;
        }

        public override void BeginSimulation()
        {
            // Dropping the focus stops offset and rotation tracking until a new entity is
            // assigned; zoom easing keeps running.
            Focus = null;

            base.BeginSimulation();
        }

        public override void Update(float ElapsedSeconds)
        {
            if (AlignWithFocus && Focus != null)
            {
                // Subtracting the negated offset gives Focus.Position + offset, so the offset
                // settles at -Focus.Position, with each call removing a tenth of the gap: a focus
                // at (10,0) and an offset of (0,0) move the offset to (-1,0), then to (-1.9,0).
                Vector2 FrameDisplacement = Focus.Position - -Camera.offset;
                FrameDisplacement *= 0.1f;
                Camera.offset -= FrameDisplacement;

                // Rotation eases the same way: each call removes a tenth of the Angle.Delta
                // between the negated camera rotation and the focus angle, and the result is
                // normalized again.
                float AngularDisplacement = Angle.Delta(Angle.Normalize(-Camera.rotation), Angle.Normalize(Focus.Angle));

                Camera.rotation = Angle.Normalize(Camera.rotation - AngularDisplacement * 0.1f);
            }

            // Zoom closes a tenth of the gap to DestinationZoom on every call, whether or not
            // there is a focus: going from 4 toward 8 it becomes 4.4, then 4.76.
            float ZoomDisplacement = DestinationZoom - Camera.zoom;
            ZoomDisplacement *= 0.1f;
            Camera.zoom += ZoomDisplacement;
        }

        

        public void TeleportCamera(Vector2 Where, float Zoom, float Angle)
        {
            Sim.CameraModule.Camera.offset = Where;
            Sim.CameraModule.Camera.zoom = Zoom;
            // DestinationZoom is set as well so that Update does not ease the zoom back toward the
            // old target right after the jump.
            DestinationZoom = Zoom;
            Sim.CameraModule.Camera.rotation = Angle;
        }

        public Vector2 TransformScreenToWorld(Vector2 V)
        {
            return Camera.UnProject(V);
        }

        public Vector2 TransformScreenVelocityToWorld(Vector2 V)
        {
            // Only the inverse camera rotation is applied, with no offset or zoom, so a
            // screen-space direction keeps its length and is turned into world orientation.
            return Vector2.Transform(V, Matrix.CreateRotationZ(-Camera.rotation));
        }
    }
}
