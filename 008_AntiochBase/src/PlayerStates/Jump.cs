using System;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
	/// <summary>
	/// A jump state. This basically imparts a bunch of upwards momentum to the player, and forces transition to the Fall state.
	/// </summary>
	class Jump : IState
	{
		/// <summary>
		/// Initializes the vertical momentum of the player.
		/// </summary>
		/// <param name="Machine"></param>
		public void Enter(StateMachine Machine)
		{
			Machine.DrawComponent.Play("Rise", true);
			Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
			
			// The upward push is opposite to gravity, so jumps still work with rotated gravity.
			Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(-Vector.Normalize(Machine.PhysicsComponent.Gravity) * Machine.Settings.JumpForce, Machine.PhysicsComponent.PhysicsBody.Position);
			
			// Stick X is turned into the entity's rotated frame, so a sideways push follows the
			// entity's angle.
			Vector2 LocalImpulse = new Vector2(Machine.Input.Stick.X, 0);
			LocalImpulse = Vector2.Transform(LocalImpulse, Matrix.CreateRotationZ(Machine.PlayerEntity.Angle));
			Machine.PhysicsComponent.PhysicsBody.ApplyLinearImpulse(LocalImpulse * Machine.Settings.RunForce, Machine.PhysicsComponent.PhysicsBody.Position);
		}

		public void Leave(StateMachine Machine)
		{
			
		}

		public void Update(StateMachine Machine)
		{
			// One tick of a rising force is plenty. After that, we just fall.
			Machine.Transition(typeof(Fall));
		}

	}
}
