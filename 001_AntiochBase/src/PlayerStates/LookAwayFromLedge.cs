/*
 * A player state for hanging from a ledge while holding the stick away from the wall. Each update
 * checks, in order: the stick no longer pushing away returns to HangFromLedge; a ledge that can no
 * longer be hung from drops the joint and falls; a jump drops the joint, pushes the body away,
 * turns the player around and starts Jump. A jump counts only while the stick is still held away.
 */
using System;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
    class LookAwayFromLedge : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("LookAwayFromLedge", true);
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
        }

        public void Leave(StateMachine Machine)
        {

        }

        /// <summary>
        /// Destroys the hang joint in the physics world and clears the reference, so no later state
        /// holds a destroyed joint.
        /// </summary>
        void DetachLedgeHangJoint(StateMachine Machine)
        {
            Machine.PhysicsModule.PhysicsSimulator.DestroyJoint(Machine.Memory.LedgeHangJoint);
            Machine.Memory.LedgeHangJoint = null;
        }

        public void Update(StateMachine Machine)
        {
            // Facing left, a stick X of 0 or less means neutral or toward the wall. The Right case
            // mirrors this.
            if (Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Left && Machine.Input.Stick.X <= 0)
            {
                Machine.Transition(typeof(HangFromLedge));
            }
            else
            if (Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Right && Machine.Input.Stick.X >= 0)
            {
                Machine.Transition(typeof(HangFromLedge));
            }
            else
            if (!Machine.NavigationModule.CanHang(Machine.Memory.LedgeHangPoint, Machine.PlayerEntity))
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
            }
            else
            if (Machine.Input.JumpPressed)
            {
                // A unit vector perpendicular to up. Facing left applies it as is and facing right
                // negates it, so the push direction follows the facing and the new facing matches
                // the jump.
                Microsoft.Xna.Framework.Vector2 outward = Vector.Normalize(Vector.Perpendicular(-Machine.PhysicsComponent.Gravity));
                // The joint is removed before the impulse is applied, so it no longer holds the
                // body.
                DetachLedgeHangJoint(Machine);

                switch (Machine.PlayerEntity.Facing)
                {
                    case Ralrarex.Data.Facings.Left:
                        Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(outward * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
                        Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Right;
                        break;
                    case Ralrarex.Data.Facings.Right:
                        Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-outward * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
                        Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Left;
                        break;
                }

                Machine.Transition(typeof(Jump));
            }
        }
    }
}
