/*
 * Player state for standing still. Update tests, in priority order, being hurt, losing the ground,
 * jumping and horizontal stick input, and transitions on the first match. Otherwise it slides on
 * slopes that are too steep. It then looks for an overlapping push/pull grab point, shows a Y icon
 * at a grabbable one, and moves to Grab when use is pressed.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;
using Ralrarex.Renderer;

namespace Antioch.Base.PlayerStates
{
    internal class Stand : IState
    {



        #region IState Members

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Stand", true);
            // Sets friction on the first fixture in the body's fixture list.
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8f);
        }

        public void Leave(StateMachine Machine)
        {
        }

        public void Update(StateMachine Machine)
        {
            // The order of these checks sets priority: a hurt player flinches even while jumping
            // or moving.
            if (Machine.Input.Hurt)
            {
                Machine.Transition(typeof(Flinch));
                return;
            }
            if (Machine.PhysicsComponent.IsOnGround == false)//drop off a ledge
            {
                Machine.Transition(typeof(Fall));
                return;
            }
            if (Machine.Input.JumpPressed)
            {
                Machine.Transition(typeof(Jump));
                return;
            }
            // Any nonzero X starts a run. Facing is set first, so Run begins facing the way the
            // stick points.
            if (Machine.Input.Stick.X > 0)
            {
                Machine.PlayerEntity.Facing = Facings.Right;
                Machine.Transition(typeof(Run));
                return;
            }
            else if (Machine.Input.Stick.X < 0)
            {
                Machine.PlayerEntity.Facing = Facings.Left;
                Machine.Transition(typeof(Run));
                return;
            }

            // Always true here, because the off-ground case returned above.
            if (Machine.PhysicsComponent.IsOnGround)
            {
                // This is the angle between "up" (the direction opposite to gravity) and the
                // ground normal. The limit of π/5 is 36°, so a 30° slope keeps standing and a 40°
                // slope slides.
                float angle = Vector.AngleBetweenVectors(Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);
                if (Math.Abs(angle) > (Math.PI / 5.0))
                {
                    Machine.Transition(typeof(SlopeSlide));
                    return;
                }

                // Cleared every frame, so after the player moves away from a grab point it can no
                // longer be grabbed.
                Machine.Memory.PushPullPoint = null;

                Vector2 Center = new Vector2(0,0);
                Center = Machine.PlayerEntity.TransformToWorldSpace(Center);

                // The box matches the physics dimensions, is centred on the entity's origin in
                // world space, and turns with the body.
                OBB Box = new OBB();
                Box.Center = Center;
                Box.Extents = Machine.PhysicsComponent.Dimensions / 2;
                Box.Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle();

                System.Collections.Generic.List<PlayerNavigationNode> HitNodes = new System.Collections.Generic.List<PlayerNavigationNode>();
                if (Machine.NavigationModule != null)
                {
                    if (Machine.NavigationModule.FindCollidingNodes(Box, (A) => { HitNodes.Add(A); }) > 0)
                    {
                        PushPullGrabPoint PPP = null;
                        // If several grab points overlap, the last one in the list is used.
                        foreach (PlayerNavigationNode PNN in HitNodes)
                        {
                            if (PNN is PushPullGrabPoint)
                                PPP = PNN as PushPullGrabPoint;
                        }
                        if (PPP != null)
                        {
                            if (PPP.CanGrab(Machine.PlayerEntity))
                            {
                                Machine.Memory.PushPullPoint = PPP;
                                Machine.PlayerEntity.Sim.GetModule<ActionIconModule>().ActivateIcon(Machine.PlayerEntity.Sim.EpisodeContent.Load<Texture2D>("controller/xboxControllerButtonY"),PPP.GetWorldPosition());
                            }
                        }
                    }



                }
                // Requires a point that passed CanGrab this frame, because the field was cleared
                // above.
                if (Machine.Input.UsePressed && Machine.Memory.PushPullPoint != null)
                {
                    Machine.Transition(typeof(Grab));
                }

            }


        }

        #endregion
    }
}
