/*
 * Dynamic that builds a Box2D gear joint linking the joints behind its two anchors at a given
 * ratio. It returns null until both joints and their bodies exist.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Ralrarex.Data.Dynamics
{
	public class GearJoint : Dynamic
	{
		public GearJoint()
			: base()
		{
			AddAnchor();
			AddAnchor();

			// A ratio of 1 couples the two joints one to one.
			ratio = 1.0f;
		}

		public float ratio { get; set; }

		public override JointDef GetJointDef()
		{
			Joint J1, J2;
			if ((J1 = Dynamic.GetJoint(Anchors[0].Target)) == null) return null;
			if ((J2 = Dynamic.GetJoint(Anchors[1].Target)) == null) return null;

			Body BodyA, BodyB;
			// The gear joins the second body of each linked joint.
			if ((BodyA = J1.GetBodyB()) == null) return null;
			if ((BodyB = J2.GetBodyB()) == null) return null;

			var GearDef = new GearJointDef();
			GearDef.bodyA = BodyA;
			GearDef.bodyB = BodyB;
			GearDef.joint1 = J1;
			GearDef.joint2 = J2;
			GearDef.ratio = ratio;
			return GearDef;
		}
	}
}
