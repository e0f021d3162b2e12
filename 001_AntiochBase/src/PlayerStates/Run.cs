/*
 * Player state for running on the ground. Each update either leaves for Fall, Jump or Stand, or
 * sets the facing from the stick and pushes the body along the surface.
 */
using System;
using DraveTo;
using Antioch.Base;
using Ralrarex.Math;
using Microsoft.Xna.Framework;

namespace Antioch.Base.PlayerStates
{
    internal class Run : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Run", true);
            // Jump and HangFromLedge set friction to zero, so running restores it on entry.
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(.8f);
        }
        public void Leave(StateMachine Machine)
        {

        }
        public void Update(StateMachine Machine)
        {
            

            // Being off the ground is checked before jump input, so Fall wins over a jump press
            // that frame.
            if (!Machine.PhysicsComponent.IsOnGround)
            {
                Machine.Transition(typeof(Fall));
                return;
            }
            
            if (Machine.Input.JumpPressed)
            {
               
                Machine.Transition(typeof(Jump));
                return;
            }

            if (Machine.Input.Stick.X > 0)
            {
                Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Right;
                // The run direction is perpendicular to gravity, so running follows rotated
                // gravity; Right uses the negated normal and Left uses the normal itself.
                Vector2 Normal = Machine.PhysicsComponent.Gravity.Perpendicular();
                Normal.Normalize();
                // An impulse is applied on every update while the stick is held, so speed keeps
                // building against friction.
                Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-Normal * Machine.Settings.RunForce,
                    Machine.PhysicsComponent.PhysicsBody.Position);
            }
            else if (Machine.Input.Stick.X < 0)
            {
                Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Left;
                Vector2 Normal = Machine.PhysicsComponent.Gravity.Perpendicular();
                Normal.Normalize();
                Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(Normal * Machine.Settings.RunForce,
                    Machine.PhysicsComponent.PhysicsBody.Position);

            }
            else
            {
                // Only an X of exactly zero returns to Stand.
                Machine.Transition(typeof(Stand));
                return;
            }
        }
    }
}
