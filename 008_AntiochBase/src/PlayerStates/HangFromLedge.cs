/*
 * Player state for hanging from the ledge joint that Fall created and stored in Machine.Memory.
 * Leave does nothing, so each exit that leaves the ledge destroys the joint first. Turning away
 * keeps the joint for LookAwayFromLedge.
 */
using System;
using DraveTo;
using Box2D.XNA;

namespace Antioch.Base.PlayerStates
{
    class HangFromLedge : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("HangLedge", true);
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.0f);
        }

        public void Leave(StateMachine Machine)
        {

        }

        private void DetachLedgeHangJoint(StateMachine Machine)
        {
            Machine.PhysicsModule.PhysicsSimulator.DestroyJoint(Machine.Memory.LedgeHangJoint);
            Machine.Memory.LedgeHangJoint = null;
        }

        public void Update(StateMachine Machine)
        {
            // A stick dead zone of 0.1 applies before turning away from the ledge.
            if ((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Left) && (Machine.Input.Stick.X >= .1f))
            {
                Machine.Transition(typeof(LookAwayFromLedge));
                return;
            }
            if ((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Right) && (Machine.Input.Stick.X <= -.1f))
            {
                Machine.Transition(typeof(LookAwayFromLedge));
                return;
            }

            if (Machine.Input.Stick.Y < 0)
            {
                // The remembered ledge stays set, so Fall will not grab this ledge again until the
                // player lands.
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
                return;
            }

            if ((Machine.Input.Stick.Y > 0) && (Machine.Memory.LedgeHangPoint.CanClimb))
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(ClimbOntoLedge));
                return;
            }

            if (!Machine.Memory.LedgeHangPoint.CanHang(Machine.PlayerEntity))
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
                return;
            }

            // Breaks the hold when the joint's reaction force, computed with the argument 1/60,
            // exceeds 2, but only after TimeInState passes 2.
            if ((Machine.Memory.LedgeHangJoint.GetReactionForce(1.0f / 60.0f).Length() > 2) && (Machine.TimeInState > 2))
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
            }
        }
    }
}
