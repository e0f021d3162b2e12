using System;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
	/// <summary>
	/// A "slide" is performed on any slope that is steep enough to overcome friction.
	/// </summary>
	class SlopeSlide : IState
	{
		
		/// <summary>
		/// Startup the sliding state.
		/// </summary>
		/// <param name="Machine">Player state machine.</param>
		public void Enter(StateMachine Machine)
		{
			Machine.DrawComponent.Play("Fall", true);
			Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8F);
		}

		/// <summary>
		/// Cleanup the sliding state.
		/// </summary>
		/// <param name="Machine">Player state machine.</param>
		public void Leave(StateMachine Machine)
		{
			
		}

		/// <summary>
		/// Handles input, animation and transitioning.
		/// </summary>
		/// <param name="Machine">Player state machine.</param>
		public void Update(StateMachine Machine)
		{
			// -- Handle hurt state.
			if (Machine.Input.Hurt) { Machine.Transition(typeof(Flinch)); return; }
			
			// -- If off the ground, go to fall state.
			if (!Machine.PhysicsComponent.IsOnGround) { Machine.Transition(typeof(Fall)); return; }

			// -- Get angle between gravity line and ground normal. Check for whether we've reached a slope steep enough to slide.
			float Angle = Vector.AngleBetweenVectors(Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);
			// 36 degrees is also the threshold Land uses, so the player doesn't switch back and
			// forth between Stand and SlopeSlide.
			if (Math.Abs(Angle) < (Math.PI / 5)) { Machine.Transition(typeof(Stand)); return; }

			// Update facing.
			if (Angle < 0) { Machine.PlayerEntity.Facing = Facings.Right; }
			else { Machine.PlayerEntity.Facing = Facings.Left; }

			// -- Handle jump.
			if (Machine.Input.JumpPressed)
			{
				Vector2 MomentumVector = Vector.Normalize(Vector.Perpendicular(-Machine.PhysicsComponent.Gravity));

				switch (Machine.PlayerEntity.Facing)
				{
					case Facings.Left:
						Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-MomentumVector * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
						break;

					case Facings.Right:
						Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(MomentumVector * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
						break;
				}

				Machine.Transition(typeof(Jump));
				return;
			}
		}
	}
}
