/*
 * Builds a Box2D prismatic joint definition between the bodies of the two anchors' targets, with
 * limit and motor settings copied from its properties. It returns null when either body lookup
 * gives null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Ralrarex.Data.Dynamics
{
	public class PrismaticJoint : Dynamic
	{
		public bool enableLimit { get; set; }
		public float lowerTranslation { get; set; }
		public float upperTranslation { get; set; }

		public bool enableMotor { get; set; }
		public float maxMotorForce { get; set; }
		public float motorSpeed { get; set; }

		public PrismaticJoint()
		{
			AddAnchor();
			AddAnchor();
		}

		public override Box2D.XNA.JointDef GetJointDef()
		{
			var BodyA = GetEntityBody(Anchors[0].Target);
			var BodyB = GetEntityBody(Anchors[1].Target);

			if (BodyA == null || BodyB == null)
				return null;

			var J = new PrismaticJointDef();
			// The first anchor is the joint's anchor point and the slide axis runs toward the
			// second anchor, so the two must not coincide. Anchors at (0, 0) and (3, 4) give the
			// axis (0.6, 0.8).
			J.Initialize(BodyA, BodyB, Anchors[0].Position, Vector2.Normalize(Anchors[1].Position - Anchors[0].Position));

			J.enableLimit = enableLimit;
			J.lowerTranslation = lowerTranslation;
			J.upperTranslation = upperTranslation;
			J.enableMotor = enableMotor;
			J.motorSpeed = motorSpeed;
			J.maxMotorForce = maxMotorForce;

			J.collideConnected = ConnectedCollide;

			return J;
		}
	}
}
