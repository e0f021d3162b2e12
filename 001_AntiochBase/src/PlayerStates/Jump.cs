/*
 * Player state for the rising part of a jump. Entering it pushes the body against gravity. It
 * hands over to Fall as soon as the body is on the ground or its velocity along the player's local
 * Y axis turns negative.
 */
using System;
using DraveTo;
using Antioch.Base;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
    internal class Jump : IState
    {
        #region IState Members

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Rise", true);
            
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
            // The impulse points opposite to gravity with magnitude JumpForce, so it follows
            // rotated gravity rather than screen up.
            Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-Vector.Normalize(Machine.PhysicsComponent.Gravity) * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
        }

        public void Leave(StateMachine Machine)
        {
            
        }

        public void Update(StateMachine Machine)
        {
            Microsoft.Xna.Framework.Vector2 Velocity = Machine.PhysicsComponent.PhysicsBody.GetLinearVelocity();
            
            // Rotating by minus the player's angle expresses the velocity in the player's own
            // frame.
            Velocity = Microsoft.Xna.Framework.Vector2.Transform(Velocity, Microsoft.Xna.Framework.Matrix.CreateRotationZ(-Machine.PlayerEntity.Angle));
            if (Machine.PhysicsComponent.IsOnGround || Velocity.Y < 0)
            {
                Machine.Transition(typeof(Fall));
            }
        }

        #endregion
    }
}
