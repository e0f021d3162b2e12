/*
 * Player state that carries the character up and over a ledge by moving the physics body's
 * position directly while gravity is switched off. Enter records the ledge owner's position and
 * the normalized gravity direction. Each Update first applies the owner's movement so the climb
 * follows a moving ledge, then runs the Up phase until the ledge point passes the body's top
 * bound, followed by the Over phase that slides sideways. A countdown timer ends the climb in
 * Stand, as does the ledge no longer allowing the player to hang.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Antioch.Base.PlayerStates
{
    class ClimbOntoLedge : IState
    {
        enum ClimbState
        {
            Up,
            Over,
            CoolDown
        }

        /// <summary>
        /// Ticks left before returning to Stand: 40 for the whole climb at entry, then reset to 12
        /// when the Over phase starts.
        /// </summary>
        int ClimbTimer;

        private Vector2 LedgeOwnerLastPosition;
        private Vector2 Gravity;
        private ClimbState State;

        public ClimbOntoLedge()
        {
        }

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("ClimbLedge", false);
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.0f);
            ClimbTimer = 40;
            LedgeOwnerLastPosition = Machine.Memory.LedgeHangPoint.Me.Position;
            // Only the direction is kept, and it is taken before the next line sets the
            // component's gravity to zero.
            Gravity = Ralrarex.Math.Vector.Normalize(Machine.PhysicsComponent.Gravity);
            Machine.PhysicsComponent.SetGravity(Vector2.Zero);
            Machine.PhysicsComponent.AffectedByGravity = false;
            State = ClimbState.Up;
        }

        public void Leave(StateMachine Machine)
        {
            Machine.PhysicsComponent.AffectedByGravity = true;
        }

        public void Update(StateMachine Machine)
        {
            ClimbTimer--;
            if (ClimbTimer < 0)
            {
                Machine.Transition(typeof(PlayerStates.Stand));
                return;
            }


            // Hanging on a moving object
            Vector2 ledge_delta = Machine.Memory.LedgeHangPoint.Me.Position - LedgeOwnerLastPosition;
            Machine.PhysicsComponent.PhysicsBody.Position += ledge_delta;
            LedgeOwnerLastPosition = Machine.Memory.LedgeHangPoint.Me.Position;

            if (!Machine.Memory.LedgeHangPoint.CanHang(Machine.PlayerEntity))
            {
                Machine.Transition(typeof(PlayerStates.Stand));
                return;
            }

            Vector2 ledge_point = Machine.Memory.LedgeHangPoint.Me.TransformToWorldSpace(Machine.Memory.LedgeHangPoint.Position);
            ledge_point = Machine.PlayerEntity.TransformToLocalSpace(ledge_point);

            switch (State)
            {
                case ClimbState.Up:
                    // The ledge point is in player-local space, so this tests whether it lies
                    // beyond minus half the body height on local Y; until then the body rises 0.4
                    // units per tick against gravity.
                    if (ledge_point.Y < -Machine.PhysicsComponent.Dimensions.Y/2)
                    {
                        State = ClimbState.Over;
                        ClimbTimer = 12;
                    }
                    else
                    {
                        Machine.PhysicsComponent.PhysicsBody.Position += -Gravity * 0.4f;
                    }
                    break;
                case ClimbState.Over:
                    {
                    Vector2 movement = Ralrarex.Math.Vector.Perpendicular(Gravity);
                    // The perpendicular of gravity is negated when facing right, so the two
                    // facings slide in opposite directions.
                    if (Machine.PlayerEntity.Facing == Facings.Right)
                        movement *= -1.0f;

                    Machine.PhysicsComponent.PhysicsBody.Position += movement * 0.15f;
                    // With the timer reset to 12, the body slides on the ten ticks from 11 down to
                    // 2 and then switches. CoolDown has no case, so the body stays put on the
                    // remaining ticks until the timer drops below zero.
                    if (ClimbTimer == 2)
                        State = ClimbState.CoolDown;
                    }
                    break;
            }
        }
    }
}
