using System;
using Microsoft.Xna.Framework;
using DraveTo;

namespace Antioch.Base.PlayerStates
{
	/// <summary>
	/// On the ground, we flinch when we've been hurt. Like falling, only more visible.
	/// </summary>
	class Flinch : IState
	{
		/// <summary>
		/// Zero friction lets knockback slide the player. Invulnerability is switched on here, and
		/// its 15-tick timer is left in Memory.
		/// </summary>
		public void Enter(StateMachine Machine)
		{
			Machine.DrawComponent.Play("Fall", true);
			Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0);
			
			Machine.PlayerEntity.GetComponent<Health>().Vulnerable = false;
			Machine.Memory.InvulnerableTime = 15;
		}

		public void Leave(StateMachine Machine)
		{
		}

		public void Update(StateMachine Machine)
		{
			// Returns to Stand after about 10 ticks, before the 15-tick invulnerability ends.
			if (Machine.TimeInState > 10)
			{
				Machine.Transition(typeof(Stand));
			}
		}
	}
}
