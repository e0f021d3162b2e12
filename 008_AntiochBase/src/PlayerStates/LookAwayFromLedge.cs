using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
	/// <summary>
	/// After we've been pushed away from a ledge by the left stick, we enter this state which is identical to what
	/// HangFromLedge does in terms of behavior save for facing and the ability to automatically transition back
	/// to hanging from a ledge absent an input.
	/// </summary>
	class LookAwayFromLedge : IState
	{
		
		/// <summary>
		/// Our initialization function.
		/// </summary>
		/// <param name="Machine">Player state machine.</param>
		public void Enter(StateMachine Machine)
		{
			Machine.DrawComponent.Play("LookAwayFromLedge", true);
			Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0F);
		}

		public void Leave(StateMachine Machine)
		{
			
		}
		
		private void DetachLedgeHangJoint(StateMachine Machine)
		{
			// Detach our player from the hang joint.
			Machine.PhysicsModule.PhysicsSimulator.DestroyJoint(Machine.Memory.LedgeHangJoint);
			Machine.Memory.LedgeHangJoint = null;
		}

		/// <summary>
		/// Handles timer and input handling.
		/// </summary>
		/// <param name="Machine">State machine.</param>
		public void Update(StateMachine Machine)
		{
			// If the left stick doesn't point against our facing, transition automatically back to the hanging state.
			if ((Machine.PlayerEntity.Facing == Facings.Left && Machine.Input.Stick.X <= 0) ||
				(Machine.PlayerEntity.Facing == Facings.Right && Machine.Input.Stick.X >= 0))
			{
				Machine.Transition(typeof(HangFromLedge));
				return;
			}

			// Verify our node still exists. If it doesn't, then break to the starting state.
			if (!Machine.Memory.LedgeHangPoint.CanHang(Machine.PlayerEntity))
			{
				// Detach our player from the hang joint.
				DetachLedgeHangJoint(Machine);
				Machine.Transition(typeof(Fall));
				return;
			}
			
			// -- Jump from the node.
			if (Machine.Input.JumpPressed)
			{
				// The perpendicular to "up" gives a sideways direction whatever the gravity. The
				// jump pushes away from the facing and then flips it.
				Vector2 MomentumVector = Vector.Normalize(Vector.Perpendicular(-Machine.PhysicsComponent.Gravity));

				// Detach our player from the hang joint.
				DetachLedgeHangJoint(Machine);

				switch (Machine.PlayerEntity.Facing)
				{
					case Facings.Left:
						Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(MomentumVector * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
						Machine.PlayerEntity.Facing = Facings.Right;
						break;

					case Facings.Right:
						Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-MomentumVector * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
						Machine.PlayerEntity.Facing = Facings.Left;
						break;
				}
				
				Machine.Transition(typeof(Jump));
				return;
			}
		}
	}
}
