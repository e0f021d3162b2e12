/*
 * Player state for dragging a grabbed object. Each tick it checks, in order, for being hurt,
 * leaving the ground and releasing the use button. While the stick points away from the player's
 * facing, it applies an impulse to the grabbed body along the ground surface; otherwise it hands
 * over to Grab. It returns to Stand once the player's box no longer overlaps the grab point's box
 * or the point refuses the grab.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Antioch.Base.PlayerStates
{
    class Pull : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Pull", true);
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8f);
        }

        public void Leave(StateMachine Machine)
        {
        }

        public void Update(StateMachine Machine)
        {
            // Transision
            if (Machine.Input.Hurt)
            {
                Machine.Transition(typeof(Flinch));
                return;
            }

            if (!Machine.PhysicsComponent.IsOnGround)
            {
                Machine.Transition(typeof(Fall));
                return;
            }

            if (!Machine.Input.UsePressed)
            {
                Machine.Transition(typeof(Stand));
                return;
            }

            // Apply force to the object we're pulling.
            Box2D.XNA.Body pulled_body = Machine.Memory.PushPullPoint.GetPhysicsBody();
            if (pulled_body != null)
            {
                // Pulling means the stick points opposite the facing; a centred stick with X equal
                // to 0 falls through to the else branch.
                if ((Machine.PlayerEntity.Facing == Facings.Right && Machine.Input.Stick.X < 0.0f) ||
                    (Machine.PlayerEntity.Facing == Facings.Left && Machine.Input.Stick.X > 0.0f))
                {
                    // Apply force to the object we're pulling
                    Vector2 applied_force = Ralrarex.Math.Vector.Perpendicular(Machine.PhysicsComponent.GroundNormal);
                    applied_force.Normalize();
                    pulled_body.ApplyLinearImpulse(applied_force * 64 * Machine.Input.Stick.X, pulled_body.Position);
                }
                else
                {
                    // Kind of a hack to make the change from push to hold more responsive
                    Machine.Transition(typeof(Grab));
                }
            }

            // Check to see if we're still out a range of the push object. If we're out of range, then we stop pulling.
            Vector2 test_point = new Vector2(0.0f, 0.0f);
            // The player's local origin converted to world space becomes the centre of a box built
            // from the physics dimensions and the body's current angle.
            test_point = Machine.PlayerEntity.TransformToWorldSpace(test_point);

            Ralrarex.Math.OBB obb = new Ralrarex.Math.OBB
                {
                    Center = test_point,
                    Extents = Machine.PhysicsComponent.Dimensions / 2.0f,
                    Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle()
                };

            // The earlier transition to Grab does not return, so these range checks still run in
            // the same tick and can override it with Stand.
            if (!Ralrarex.Math.OBB.Intersect(obb, Machine.Memory.PushPullPoint.GetWorldOBB()))
            {
                Machine.Transition(typeof(Stand));
                return;
            }
            else if (!Machine.Memory.PushPullPoint.CanGrab(Machine.PlayerEntity))
            {
                Machine.Transition(typeof(Stand));
                return;
            }
        }
    }
}
