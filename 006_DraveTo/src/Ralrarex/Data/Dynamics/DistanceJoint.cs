/*
 * Builds a Box2D distance joint definition between the bodies of the two anchors' targets. It uses
 * the anchor positions as the joint's end points and copies the spring settings and collide flag.
 * It returns null when either body lookup gives null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Ralrarex.Data.Dynamics
{
	public class DistanceJoint : Dynamic
	{
		public float frequencyHz { get; set; }
		public float dampingRatio { get; set; }

		public DistanceJoint()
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
			
			var J = new DistanceJointDef();
			J.Initialize(BodyA, BodyB, Anchors[0].Position, Anchors[1].Position);
			J.frequencyHz = frequencyHz;
			J.dampingRatio = dampingRatio;

			J.collideConnected = ConnectedCollide;

			return J;
		}
	}
}
