// Stand-in for the Box2D.XNA physics engine: joints. Each keeps its definition and its two bodies;
// only the revolute joint acts, holding its two anchor points together.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public abstract class JointDef
	{
		public Body bodyA;
		public Body bodyB;
		public bool collideConnected;
	}

	/// <summary>A joint of a kind that does not act: distance, prismatic and gear joints.</summary>
	public class Joint
	{
		internal JointDef _def;
		/// <summary>
		/// Impulse the joint applied in the last step; stays zero for joints that do not act.
		/// </summary>
		internal Vector2 _impulse;

		internal Joint(JointDef def)
		{
			_def = def;
		}

		internal Body BodyA
		{
			get { return _def.bodyA; }
		}

		public Body GetBodyB()
		{
			return _def.bodyB;
		}

		/// <summary>The impulse applied in the last step, times invDt.</summary>
		public Vector2 GetReactionForce(float invDt)
		{
			return _impulse * invDt;
		}

		internal void BeginStep()
		{
			_impulse = Vector2.Zero;
		}

		internal virtual void SolveVelocity()
		{
		}

		internal virtual void SolvePosition()
		{
		}
	}

	public class RevoluteJointDef : JointDef
	{
		public Vector2 localAnchorA, localAnchorB;
		public bool enableLimit, enableMotor;
		public float lowerAngle, upperAngle, motorSpeed, maxMotorTorque;

		/// <summary>Both bodies turn about the world point anchor.</summary>
		public void Initialize(Body a, Body b, Vector2 anchor)
		{
			bodyA = a;
			bodyB = b;
			localAnchorA = Collision.Rotate(anchor - a.Position, -a.Rotation);
			localAnchorB = Collision.Rotate(anchor - b.Position, -b.Rotation);
		}
	}

	/// <summary>
	/// Keeps the anchors together by moving the bodies and removing their relative velocity; no
	/// limits or motor torque.
	/// </summary>
	public class RevoluteJoint : Joint
	{
		bool _motorEnabled;

		internal RevoluteJoint(RevoluteJointDef def)
			: base(def)
		{
			_motorEnabled = def.enableMotor;
		}

		public bool IsMotorEnabled()
		{
			return _motorEnabled;
		}

		public void EnableMotor(bool flag)
		{
			_motorEnabled = flag;
		}

		Vector2 Anchor(Body body, Vector2 local)
		{
			return body.Position + Collision.Rotate(local, body.Rotation);
		}

		internal override void SolveVelocity()
		{
			Body a = BodyA, b = GetBodyB();
			float imA = a.InverseMass, imB = b.InverseMass;
			if (imA + imB == 0)
				return;
			Vector2 impulse = (a._linearVelocity - b._linearVelocity) / (imA + imB);
			a._linearVelocity -= impulse * imA;
			b._linearVelocity += impulse * imB;
			_impulse += impulse;
		}

		internal override void SolvePosition()
		{
			RevoluteJointDef def = (RevoluteJointDef)_def;
			Body a = BodyA, b = GetBodyB();
			float imA = a.InverseMass, imB = b.InverseMass;
			if (imA + imB == 0)
				return;
			Vector2 gap = Anchor(b, def.localAnchorB) - Anchor(a, def.localAnchorA);
			a.Position += gap * (imA / (imA + imB));
			b.Position -= gap * (imB / (imA + imB));
		}
	}

	/// <summary>The anchors are not kept: the distance joint does not act.</summary>
	public class DistanceJointDef : JointDef
	{
		public float frequencyHz, dampingRatio;

		public void Initialize(Body a, Body b, Vector2 anchorA, Vector2 anchorB)
		{
			bodyA = a;
			bodyB = b;
		}
	}

	/// <summary>The anchor and axis are not kept: the prismatic joint does not act.</summary>
	public class PrismaticJointDef : JointDef
	{
		public bool enableLimit, enableMotor;
		public float lowerTranslation, upperTranslation, motorSpeed, maxMotorForce;

		public void Initialize(Body a, Body b, Vector2 anchor, Vector2 axis)
		{
			bodyA = a;
			bodyB = b;
		}
	}

	public class GearJointDef : JointDef
	{
		public Joint joint1, joint2;
		public float ratio;
	}
}
