/*
 * Player state for movement through the air. Each update lands on ground contact, applies
 * horizontal air control, and probes a small box at the player's front edge for a ledge. On a
 * valid ledge it pins the player to the ledge's body with a revolute joint, stores the ledge and
 * the joint in Machine.Memory, and switches to HangFromLedge.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Math;
using Box2D.XNA;
using Ralrarex.Data;

namespace Antioch.Base.PlayerStates
{
    class Fall : IState
    {
        public void Enter(StateMachine Machine)
        {
            Machine.DrawComponent.Play("Fall", true);
            // Sets zero friction on the head of the body's fixture list, so contact with walls
            // does not slow the fall.
            Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.0f);
        }

        public void Leave(StateMachine Machine)
        {

        }

        public void Update(StateMachine Machine)
        {
            if (Machine.PhysicsComponent.IsOnGround)
            {
                Machine.Transition(typeof(Land));
                // Clearing the remembered ledge on landing lets that ledge be grabbed on a later
                // fall; until then the check below skips it.
                Machine.Memory.LedgeHangPoint = null;
                return;
            }

            #region Air Control Code
            Vector2 ForceVec = new Vector2(Machine.Input.Stick.X, 0);
            // Stick X is turned by the entity angle, so air control pushes along the player's own
            // horizontal axis.
            ForceVec = Vector2.Transform(ForceVec, Matrix.CreateRotationZ(Machine.PlayerEntity.Angle));
            Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(ForceVec * Machine.Settings.HorizontalAirControl, Machine.PhysicsComponent.PhysicsBody.Position);
            #endregion

            // The probe point sits at half the height on local Y and at the front half-width on X
            // for the current facing; any other facing keeps X at 0.
            Vector2 Point = new Vector2(0, Machine.PhysicsComponent.Dimensions.Y/2.0f);
            switch (Machine.PlayerEntity.Facing)
            {
                case Facings.Left:
                    Point.X = -(Machine.PhysicsComponent.Dimensions.X / 2.0f);
                    break;
                case Facings.Right:
                    Point.X = (Machine.PhysicsComponent.Dimensions.X / 2.0f);
                    break;
            }
            Point = Machine.PlayerEntity.TransformToWorldSpace(Point);

            OBB OBB = new OBB();
            OBB.Center = Point;
            OBB.Extents = Vector2.One;
            OBB.Angle = Machine.PhysicsComponent.PhysicsBody.GetAngle();

            float PlayerAngle = Angle.Normalize(Machine.PhysicsComponent.PhysicsBody.GetAngle());

            List<PlayerNavigationNode> HitNodes = new List<PlayerNavigationNode>();
            if ((Machine.NavigationModule != null) && (0 < Machine.NavigationModule.FindCollidingNodes(OBB, A => HitNodes.Add(A))))
            {
                LedgeHangPoint Ledge = null;
                foreach (PlayerNavigationNode N in HitNodes)
                {
                    if (N is LedgeHangPoint)
                        Ledge = N as LedgeHangPoint;
                }

                if (Ledge == null)
                    return;

                if (Ledge == Machine.Memory.LedgeHangPoint)
                    return;

                if (!Ledge.CanHang(Machine.PlayerEntity))
                    return;


                // This is the ledge's world point relative to the body, rotated into the player's
                // frame. Example: at angle 0 with the body at (10,3) and the ledge at (12,5), the
                // result is (2,2), which is valid when facing right.
                Vector2 Diff = Vector2.Transform((Ledge.Me.TransformToWorldSpace(Ledge.Position) - Machine.PhysicsComponent.PhysicsBody.Position), Matrix.CreateRotationZ(-PlayerAngle));

                bool ValidFacing = true;
                Vector2 AnchorPoint = Vector2.Zero;
                switch (Machine.PlayerEntity.Facing)
                {
                    case Facings.Left:
                        if (Diff.X > 0)
                            ValidFacing = false;
                        AnchorPoint = new Vector2(-1.1f, 4);
                        break;
                    case Facings.Right:
                        if (Diff.X < 0)
                            ValidFacing = false;
                        AnchorPoint = new Vector2(1.1f, 4);
                        break;
                }

                if (!ValidFacing)
                    return;

                RevoluteJointDef Joint = new RevoluteJointDef();
                Joint.bodyA = Machine.PhysicsComponent.PhysicsBody;
                Joint.bodyB = Ledge.GetPhysicsBody();
                Joint.collideConnected = true;
                Joint.localAnchorB = Ledge.Position;
                // The anchor on the player body is 1.1 units toward the facing side and 4 units
                // along local Y.
                Joint.localAnchorA = AnchorPoint;

                Machine.Memory.LedgeHangPoint = Ledge;
                Machine.Memory.LedgeHangJoint = Machine.PhysicsModule.PhysicsSimulator.CreateJoint(Joint);
                Machine.Transition(typeof(HangFromLedge));
            }
        }
    }
}
