/*
 * Player state for pushing the stored push-pull point. While the stick points the way the player
 * faces, each update applies an impulse along the ground tangent to both the point's body and the
 * player; when it points the other way the state returns to Grab. It falls back to Stand when use
 * is released, the boxes stop overlapping, or CanGrab rejects the player. It goes to Flinch when
 * hurt and to Fall when the ground is lost.
 */
using System;
using System.Linq;
using DraveTo;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
    class Push : IState
    {

        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Push", true);

            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8f);
        }

        public void Leave(StateMachine Machine)
        {

        }

        public void Update(StateMachine Machine)
        {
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

            Body Body = Machine.Memory.PushPullPoint.GetPhysicsBody();
            if (Body != null)
            {
                if (((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Right) && (Machine.Input.Stick.X > 0)) ||
                     ((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Left) && (Machine.Input.Stick.X < 0)))
                {
                    // The tangent is the ground normal's perpendicular, normalised so only the
                    // stick value scales the push.
                    Vector2 Perp = Vector.Perpendicular(Machine.PhysicsComponent.GroundNormal);
                    Perp.Normalize();
                    // The object's impulse is 64 times stick X. At stick 0.5 it gets 32 units
                    // along the tangent, while the player gets RunForce times 0.5.
                    Body.ApplyLinearImpulse(Perp * 64.0f * Machine.Input.Stick.X, Body.Position);

                    Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(Perp * Machine.Settings.RunForce * Machine.Input.Stick.X, Machine.PhysicsComponent.PhysicsBody.Position);
                }
                else
                    Machine.Transition(typeof(Grab));
            }


            Vector2 Point = new Vector2(0, 0);
            Point = Machine.PlayerEntity.TransformToWorldSpace(Point);

            if (!OBB.Intersect(new OBB()
            {
                Center = Point,
                Extents = Machine.PhysicsComponent.Dimensions / 2.0f,
                Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle(),
            }, Machine.Memory.PushPullPoint.GetWorldOBB()))
            {
                Machine.Transition(typeof(Stand));
                return;
            }

			if (!Machine.Memory.PushPullPoint.CanGrab(Machine.PlayerEntity))
			{
				Machine.Transition(typeof(Stand));
				return;
			}
        }
    }
}
