using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Math;

namespace Antioch.Base.PlayerStates
{
	/// <summary>
	/// When transiting to Stand from certain other states, we introduce a frame or two of recovery time as
	/// a landing lag emulation. This is the entrypoint to that recovery frame routine.
	/// </summary>
	class Land : IState
	{
		//------------------------------------------------------------------------------------------------------------------
		public void Enter(StateMachine Machine)
		{
			Machine.DrawComponent.Play("Stand", true);
			Machine.PhysicsComponent.PhysicsBody.GetFixtureList().SetFriction(0.8F);
		}

		//------------------------------------------------------------------------------------------------------------------
		public void Leave(StateMachine Machine)
		{
		
		}

		//------------------------------------------------------------------------------------------------------------------
		public void Update(StateMachine Machine)
		{
			// Land lasts one tick. It chooses Fall, SlopeSlide or Stand.
			if (!Machine.PhysicsComponent.IsOnGround)
			{
				Machine.Transition(typeof(Fall));
				return;
			}

			// On a slope? Slidey time.
			float Angle = Vector.AngleBetweenVectors(Vector.Normalize(-Machine.PhysicsComponent.Gravity), Machine.PhysicsComponent.GroundNormal);
			// Ground tilted more than 36 degrees (π/5) from "up" counts as a slope.
			if (Math.Abs(Angle) > (Math.PI/5))
			{
				Machine.Transition(typeof(SlopeSlide));
				return;
			}
			
			Machine.Transition(typeof(Stand));
		}
	}
}
