/*
 * Idle ground state. Each update checks, in order, loss of ground, a jump press, stick direction
 * and slope steepness, and the first match causes the transition.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
    class Stand : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Stand", true);

            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8f);
        }

        public void Leave(StateMachine Machine)
        {

        }

        public void Update(StateMachine Machine)
        {
            if (!Machine.PhysicsComponent.IsOnGround)
            {
                Machine.Transition(typeof(Fall));
                return;
            }

            // Jump takes precedence over running, so pressing jump while tilting the stick jumps.
            if (Machine.Input.JumpPressed)
            {
                Machine.Transition(typeof(Jump));
                return;
            }

            // Any nonzero X counts, with no dead zone. Facing is set before the switch, so Run
            // starts out facing the pressed side.
            if (Machine.Input.Stick.X > 0)
            {
                Machine.PlayerEntity.Facing = Facings.Right;
                Machine.Transition(typeof(Run));
                return;
            }
            if (Machine.Input.Stick.X < 0)
            {
                Machine.PlayerEntity.Facing = Facings.Left;
                Machine.Transition(typeof(Run));
                return;
            }

            if (Machine.PhysicsComponent.IsOnGround)
            {
                float angle = Vector.AngleBetweenVectors(Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);

                // Same 0.2π (36°) limit as Land and SlopeSlide.
                if (System.Math.Abs(angle) > (System.Math.PI * 0.2))
                {
                    Machine.Transition(typeof(SlopeSlide));
                    return;
                }
            }
        }
    }
}
