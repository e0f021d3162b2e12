/*
 * Player state for running on the ground. Stick X sets the facing and drives the body along the
 * ground tangent, a zero stick goes to Stand, and enough time off the ground goes to Fall. A jump
 * while moving the way the player faces first looks for a ledge that the player's box overlaps on
 * the facing side. If one is found, it is stored in Machine.Memory and the state goes straight to
 * ClimbOntoLedge; otherwise it goes to Jump.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Math;
using Box2D.XNA;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Input;

namespace Antioch.Base.PlayerStates
{
    class Run : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Run", true);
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


            // Uses time since the last ground contact, with a limit of 10, rather than IsOnGround,
            // so short losses of contact do not end the run.
            if (Machine.PhysicsComponent.TimeSinceOnGround > 10)
            {
                Machine.Transition(typeof(Fall));
                return;
            }

            // Any nonzero stick counts as running; there is no dead zone.
            if (Machine.Input.Stick.X != 0)
            {
                if (Machine.Input.Stick.X > 0)
                {
                    Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Right;
                }
                else
                {
                    Machine.PlayerEntity.Facing = Ralrarex.Data.Facings.Left;
                }

                Vector2 Perp = Vector.Perpendicular(Machine.PhysicsComponent.GroundNormal);
                Perp.Normalize();
                // The impulse scales with stick X, whose sign also reverses the tangent direction.
                Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(Perp * Machine.Settings.RunForce * Machine.Input.Stick.X, Machine.PhysicsComponent.PhysicsBody.Position);

                if (Machine.Input.JumpPressed)
                {
                    bool ValidFacing = true;

                    float PlayerAngle = Angle.Normalize(Machine.PhysicsComponent.PhysicsBody.GetAngle());
                    Vector2 MoveVector = Machine.PhysicsComponent.PhysicsBody.GetLinearVelocity();
                    // Velocity is rotated into the player's frame, so X is speed along the
                    // player's own horizontal. Example: facing right with a local X of -0.2 means
                    // moving backward, so there is no ledge check and the state does a plain Jump.
                    // Exactly 0 still counts as valid.
                    MoveVector = Vector2.Transform(MoveVector, Matrix.CreateRotationZ(-PlayerAngle));

                    switch (Machine.PlayerEntity.Facing)
                    {
                        case Facings.Right:
                            if (MoveVector.X < 0)
                                ValidFacing = false;
                            break;
                        case Facings.Left:
                            if (MoveVector.X > 0)
                                ValidFacing = false;
                            break;
                    }


                    if (ValidFacing)
                    {
                        Vector2 Point = new Vector2(0, 0);
                        Point = Machine.PlayerEntity.TransformToWorldSpace(Point);

                        // The search box covers the whole player body centred on the entity
                        // origin, unlike the small front probe Fall uses.
                        OBB OBB = new OBB();
                        OBB.Center = Point;
                        OBB.Extents = Machine.PhysicsComponent.Dimensions / 2.0f;
                        OBB.Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle();

                        List<PlayerNavigationNode> HitNodes = new List<PlayerNavigationNode>();
                        if ((Machine.NavigationModule != null) && (0 < Machine.NavigationModule.FindCollidingNodes(OBB, A => HitNodes.Add(A))))
                        {
                            LedgeHangPoint Ledge = null;
                            foreach (PlayerNavigationNode N in HitNodes)
                            {
                                // When several ledges overlap, the last LedgeHangPoint in the hit
                                // list wins.
                                if (N is LedgeHangPoint)
                                {
                                    Ledge = N as LedgeHangPoint;
                                }
                            }

                            if (Ledge == null)
                                ValidFacing = false;
                            else if (!Ledge.CanHang(Machine.PlayerEntity))
                                ValidFacing = false;

                            if (ValidFacing)
                            {
                                // Same facing-side test as in Fall: seen from the body in the
                                // player's frame, the ledge must not lie behind the player.
                                Vector2 Diff = Vector2.Transform((Ledge.Me.TransformToWorldSpace(Ledge.Position) - Machine.PhysicsComponent.PhysicsBody.Position), Matrix.CreateRotationZ(-PlayerAngle));
                                switch (Machine.PlayerEntity.Facing)
                                {
                                    case Facings.Left:
                                        if (Diff.X > 0)
                                            ValidFacing = false;
                                        break;
                                    case Facings.Right:
                                        if (Diff.X < 0)
                                            ValidFacing = false;
                                        break;
                                }
                            }

                            if (ValidFacing)
                            {
                                // Unlike Fall, no joint is made here; only the ledge is remembered
                                // for ClimbOntoLedge.
                                Machine.Memory.LedgeHangPoint = Ledge;
                                Machine.Transition(typeof(ClimbOntoLedge));
                            }
                        }
                        else
                        {
                            ValidFacing = false;
                        }
                    }

                    // Covers every failed check: backward motion, no nodes or no ledge hit,
                    // CanHang refusing, or a ledge behind the player.
                    if (!ValidFacing)
                    {
                        Machine.Transition(typeof(Jump));
                        return;
                    }

                }
            }
            else
            {
                Machine.Transition(typeof(Stand));
            }
        }
    }
}
