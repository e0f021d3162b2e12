/*
 * Airborne player state. It plays the fall animation with zero friction, switches to Land on
 * ground contact, and otherwise tries to grab a ledge. A grab needs a hang point near a spot half
 * the player's height along its local Y axis; the point must be allowed to hold the player, must
 * differ from the one last held, and must lie on the facing side within the hand's height band. A
 * revolute joint then pins the hand anchor to the ledge's body, the point and joint go into
 * Machine.Memory, and the state becomes HangFromLedge.
 */
using System;
using System.Linq;
using Ralrarex.Math;
using Microsoft.Xna.Framework;
using DraveTo;
using Box2D.XNA;

namespace Antioch.Base.PlayerStates
{
    class Fall : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Fall", true);

            // Friction is zero only while airborne; Land, Stand and SlopeSlide set it back to 0.8.
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
        }

        public void Leave(StateMachine Machine)
        {

        }

        public void Update(StateMachine Machine)
        {
            // Land if we're on the ground
            if (Machine.PhysicsComponent.IsOnGround)
            {
                Machine.Transition(typeof(Land));
                // Clearing the remembered point after landing lets the same ledge be grabbed on a
                // later fall; while airborne, it blocks regrabbing the ledge just released.
                Machine.Memory.LedgeHangPoint = null;
                return;
            }

            float PlayerAngle = Angle.Normalize(Machine.PhysicsComponent.PhysicsBody.GetAngle());

            Vector2 FrontOfPlayer = Machine.PhysicsComponent.PhysicsBody.Position +
                Vector2.Transform(new Vector2(0, Machine.PhysicsComponent.Dimensions.Y / 2), Matrix.CreateRotationZ(Machine.PhysicsComponent.PhysicsBody.GetAngle()));

            // Grab Ledge Check
            LedgeHangPoint LedgeHandle;
            // 4 is the search radius around the probe point.
            if (Machine.NavigationModule != null && Machine.NavigationModule.CollidesWithLedgeHangPoint(FrontOfPlayer, 4, out LedgeHandle))
            {
                // Make sure we're not already holding onto this thing
                if (LedgeHandle == Machine.Memory.LedgeHangPoint)
                    return;

                if (!Machine.NavigationModule.CanHang(LedgeHandle, Machine.PlayerEntity))
                    return;

                // This Transform takes our Ledge Handle from World Space to Relative-to-Player Space
                Vector2 LedgeSpace = Vector2.Transform(LedgeHandle.Me.TransformToWorldSpace(LedgeHandle.Position) - Machine.PhysicsComponent.PhysicsBody.Position, Matrix.CreateRotationZ(-PlayerAngle));
         
                // Check for errant hold
                bool CorrectHoldingDirection = true;

                Vector2 HandAnchor = Vector2.Zero;

                // Facing Left rejects ledges with positive X and Facing Right rejects negative X.
                // Any other facing keeps a zero anchor and accepts either side.
                switch (Machine.PlayerEntity.Facing)
                {
                    case Ralrarex.Data.Facings.Left:
                        if (LedgeSpace.X > 0) CorrectHoldingDirection = false;
                        HandAnchor = new Vector2(-1.1f, 4);
                        break;

                    case Ralrarex.Data.Facings.Right:
                        if (LedgeSpace.X < 0) CorrectHoldingDirection = false;
                        HandAnchor = new Vector2(1.1f, 4);
                        break;
                }

                // Accepts Y from 3.55 to 4.45, within 0.45 of the hand anchor's height of 4; for
                // example, 4.2 passes and 4.6 fails.
                if (LedgeSpace.Y > 4.45f)
                    CorrectHoldingDirection = false;
                if (LedgeSpace.Y < 3.55f)
                    CorrectHoldingDirection = false;

                if (!CorrectHoldingDirection)
                    return;

                RevoluteJointDef RHD = new RevoluteJointDef();
                RHD.bodyA = Machine.PhysicsComponent.PhysicsBody;
                RHD.bodyB = LedgeHandle.GetPhysicsBody();
                // Lets the player and the ledge body keep colliding while they are jointed.
                RHD.collideConnected = true;
                RHD.localAnchorB = LedgeHandle.Position;
                RHD.localAnchorA = HandAnchor;

                Machine.Memory.LedgeHangPoint = LedgeHandle;
                // The joint is stored alongside the point so that later states can reach it.
                Machine.Memory.LedgeHangJoint = Machine.PhysicsModule.PhysicsSimulator.CreateJoint(RHD);

                Machine.Transition(typeof(HangFromLedge));
            }
        }
    }
}
