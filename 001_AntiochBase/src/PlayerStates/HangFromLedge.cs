/*
 * Player state for hanging from a ledge through a physics joint stored in the machine's memory.
 * Each update checks the exits in a fixed order. Except when the player looks away, it destroys
 * the joint before switching to the next state.
 */
using System;
using DraveTo;

namespace Antioch.Base.PlayerStates
{
    internal class HangFromLedge : IState
    {
        #region IState Members

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("HangLedge", true);
        
            // Friction is set to zero on entry; Run sets it back to 0.8.
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
        }

        public void Leave(StateMachine Machine)
        {
        }

        private void DetachLedgeHangJoint(StateMachine Machine)
        {
            Machine.PhysicsModule.PhysicsSimulator.DestroyJoint(Machine.Memory.LedgeHangJoint);
            // Nulling the reference keeps later states from using the destroyed joint.
            Machine.Memory.LedgeHangJoint = null;
        }

        public void Update(StateMachine Machine)
        {
            // Pushing opposite to the facing is checked before the vertical input and keeps the
            // joint attached, so a diagonal input that also pushes down goes to LookAwayFromLedge
            // instead of Fall.
            if(Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Left && Machine.Input.Stick.X >= .1f)
            {
                Machine.Transition(typeof(LookAwayFromLedge));
                return;
            }
            else if (Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Right && Machine.Input.Stick.X <= -.1f)
            {
                Machine.Transition(typeof(LookAwayFromLedge));
                return;
            }
            else if (Machine.Input.Stick.Y < 0)
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
                return;
            }
            else if (Machine.Input.Stick.Y > 0 && Machine.Memory.LedgeHangPoint.CanClimb)
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(ClimbOntoLedge));
            }
            else if (!Machine.NavigationModule.CanHang(Machine.Memory.LedgeHangPoint, Machine.PlayerEntity))
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
            }
            else if(Machine.Memory.LedgeHangJoint.GetReactionForce(1f / 60).Length() > 3 && Machine.TimeInState > 2)
            {
                DetachLedgeHangJoint(Machine);
                Machine.Transition(typeof(Fall));
            }
        }

        #endregion
    }
}
