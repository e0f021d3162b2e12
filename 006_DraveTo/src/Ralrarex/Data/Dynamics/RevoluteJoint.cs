/*
 * A revolute joint between the bodies of two anchored entities, built as a Box2D joint definition
 * from editable limit and motor settings.
 */
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Ralrarex.Data.Dynamics
{
    public class RevoluteJoint : Dynamic
    {
        public bool enableLimit { get; set; }
        public float lowerAngle { get; set; }
        public float upperAngle { get; set; }
        public bool enableMotor { get; set; }
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }

        public RevoluteJoint()
        {
            AddAnchor();
            AddAnchor();
        }

        public override Box2D.XNA.JointDef GetJointDef()
        {
            // Both anchors must resolve to bodies; if either is missing, no joint definition is
            // returned.
            Box2D.XNA.Body Body0 = GetEntityBody(Anchors[0].Target);
            Box2D.XNA.Body Body1 = GetEntityBody(Anchors[1].Target);
            if (Body0 == null || Body1 == null) return null;

            Box2D.XNA.RevoluteJointDef Def = new Box2D.XNA.RevoluteJointDef();
            // The pivot is the second anchor's position.
            Def.Initialize(Body0, Body1, Anchors[1].Position);

            Def.enableLimit = enableLimit;
            // Angles are edited in degrees and converted here; 90 becomes about 1.5708 radians.
            Def.lowerAngle = MathHelper.ToRadians(lowerAngle);
            Def.upperAngle = MathHelper.ToRadians(upperAngle);
            Def.enableMotor = enableMotor;
            Def.motorSpeed = motorSpeed;
            Def.maxMotorTorque = maxMotorTorque;

            Def.collideConnected = ConnectedCollide;

            return Def;
        }
    }
}
