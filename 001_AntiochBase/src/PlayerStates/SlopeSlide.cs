/*
 * Ground state for slopes steeper than 0.2π rad (36°). It plays the fall animation with 0.8
 * friction, goes to Fall when contact is lost, and goes to Stand once the slope is within the
 * limit.
 */
using System;

namespace Antioch.Base.PlayerStates
{
    class SlopeSlide : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Fall", true);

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

            float angle = Ralrarex.Math.Vector.AngleBetweenVectors(Ralrarex.Math.Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);

            if (Math.Abs(angle) > (Math.PI * 0.2))
            {
                return;
            }

            Machine.Transition(typeof(Stand));
        }
    }
}
