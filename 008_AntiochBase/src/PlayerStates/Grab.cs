/*
 * Player state for holding the push-pull point stored in Machine.Memory while standing. Checks run
 * in priority order: hurt, leaving the ground, jump, releasing use, then stick direction. If the
 * point has a physics body, the stick picks Push when it points the way the player faces and Pull
 * otherwise. Finally the state drops to Stand if the player's box no longer overlaps the point's
 * box.
 */
using System;
using System.Linq;
using DraveTo;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
    class Grab : IState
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

            if (Machine.Input.JumpPressed)
            {
                Machine.Transition(typeof(Jump));
                return;
            }

            if (!Machine.Input.UsePressed)
            {
                Machine.Transition(typeof(Stand));
                return;
            }

            if (Machine.Input.Stick.X != 0)
            {
                // Expects Memory.PushPullPoint to be set before this state runs; a point whose
                // entity has no physics body gives no push or pull.
                Body Body = Machine.Memory.PushPullPoint.GetPhysicsBody();
                if (Body != null)
                {
                    if (((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Right) && (Machine.Input.Stick.X > 0)) ||
                         ((Machine.PlayerEntity.Facing == Ralrarex.Data.Facings.Left) && (Machine.Input.Stick.X < 0)))
                    {
                        Machine.Transition(typeof(Push));
                    }
                    else
                        Machine.Transition(typeof(Pull));
                }
            }

            Vector2 Point = new Vector2(0, 0);
            Point = Machine.PlayerEntity.TransformToWorldSpace(Point);

            // The player box is centred on the entity origin, uses half the physics dimensions as
            // extents, and is turned by the body angle.
            if (!OBB.Intersect(new OBB()
            {
                Center = Point,
                Extents = Machine.PhysicsComponent.Dimensions / 2.0f,
                Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle(),
            }, Machine.Memory.PushPullPoint.GetWorldOBB()))
            {
                Machine.Transition(typeof(Stand));
            }
        }
    }
}
