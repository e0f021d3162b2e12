/*
 * Transitional state after touching down. It restores the stand animation and 0.8 friction, then
 * on its first update moves to Fall if contact is lost, to SlopeSlide if the ground is steeper
 * than 0.2π rad (36°), and otherwise to Stand.
 */
using System;

namespace Antioch.Base.PlayerStates
{
    class Land : IState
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

            // Angle between straight up (against gravity) and the ground normal; a 45° slope gives
            // about 0.785 rad, above the 0.628 limit.
            float angle = Ralrarex.Math.Vector.AngleBetweenVectors(Ralrarex.Math.Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);

            if (System.Math.Abs(angle) > (System.Math.PI * 0.2))
            {
                Machine.Transition(typeof(SlopeSlide));
                return;
            }

            Machine.Transition(typeof(Stand));
        }
    }
}
