/*
 * A player state that moves the body directly up and over a ledge on a fixed count of updates,
 * with gravity off. It follows any motion of the ledge's entity while doing so. At the end it
 * re-enables gravity, forgets the ledge and transitions to Stand.
 */
using System;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Math;
using Ralrarex.Data;

namespace Antioch.Base.PlayerStates
{
    class ClimbOntoLedge : IState
    {
        int ClimbTimer;
        Vector2 LedgeOwnerLastPosition;
        Vector2 Gravity;

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("ClimbLedge", false);

            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);

            // The timer is decremented before it is tested. Values 30 to 11 (20 updates) move the
            // body 0.4 against gravity and 0.1 sideways; 10 to 1 (10 updates) move it 0.11
            // sideways. That totals 8 up and 3.1 across. At 0 the ledge is released and gravity is
            // enabled, and at -2 the state changes.
            ClimbTimer = 31;
            LedgeOwnerLastPosition = Machine.Memory.LedgeHangPoint.Me.Position;
            // The gravity direction is normalized and saved before gravity is zeroed, so later
            // updates still know which way is up.
            Gravity = Vector.Normalize(Machine.PhysicsComponent.Gravity);

            Machine.PhysicsComponent.SetGravity(Vector2.Zero);
            Machine.PhysicsComponent.AffectedByGravity = false;
        }

        public void Leave(StateMachine Machine)
        {
        }

        public void Update(StateMachine Machine)
        {
            ClimbTimer--;
            if (ClimbTimer > 10)
            {
                Vector2 gravDir = -Gravity;
                Vector2 climbDir = Vector.Perpendicular(gravDir);
                // How far the ledge's entity moved since the last update. Adding it keeps the
                // player attached to a moving ledge.
                Vector2 inertia = Machine.Memory.LedgeHangPoint.Me.Position - LedgeOwnerLastPosition;

                // The sideways direction is mirrored when the player faces left.
                if (Machine.PlayerEntity.Facing == Facings.Left)
                    climbDir *= -1;

                Machine.PhysicsComponent.PhysicsBody.Position += inertia;
                Machine.PhysicsComponent.PhysicsBody.Position += gravDir * .4f + climbDir * .1f;
                LedgeOwnerLastPosition = Machine.Memory.LedgeHangPoint.Me.Position;
            }
            else
            if (ClimbTimer > 0)
            {
                Vector2 gravDir = -Gravity;
                Vector2 climbDir = Vector.Perpendicular(gravDir);
                Vector2 inertia = Machine.Memory.LedgeHangPoint.Me.Position - LedgeOwnerLastPosition;

                if (Machine.PlayerEntity.Facing == Facings.Left)
                    climbDir *= -1;

                Machine.PhysicsComponent.PhysicsBody.Position += inertia;
                Machine.PhysicsComponent.PhysicsBody.Position += climbDir * .11f;
                LedgeOwnerLastPosition = Machine.Memory.LedgeHangPoint.Me.Position;
            }
            else
            if (ClimbTimer == 0)
            {
                Machine.Memory.LedgeHangPoint = null;
                Machine.PhysicsComponent.AffectedByGravity = true;
            }
            else
            if (ClimbTimer == -2)
            {
                Machine.Transition(typeof(Stand));
            }
        }
    }
}
