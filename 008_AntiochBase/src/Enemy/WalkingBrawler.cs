using System;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace Antioch.Base.Enemy
{
	/// <summary>
	/// A brawler turns to face the player and walks towards them while on the ground.
	/// </summary>
	[Component, Category("Antioch Brains")]
	public class WalkingBrawler : EnemyBrain
	{
		/// <summary>
		/// Only acts while grounded. In the air the brawler keeps its facing and momentum.
		/// </summary>
		internal override void Update()
		{
			if (Physics.IsOnGround && GameStateModule.Player != null)
			{
				// Get player position.
				Vector2 PlayerPosition = GameStateModule.Player.Position;
			
				// -- Check horizontal distance.
				bool ObjectiveAhead = Math.Abs(PlayerPosition.X - Me.Position.X) > 8;

				// Handle facing and way towards player.
				switch (Me.Facing)
				{
					case Facings.Left:
						if (PlayerPosition.X > Me.Position.X) { Me.Facing = Facings.Right; } // -- Player is to the right of us.
						break;
					case Facings.Right:
						if (PlayerPosition.X < Me.Position.X) { Me.Facing = Facings.Left; } // -- Player to the left of us.
						break;
				}

				// Impulse ourselves towards the player.
				if (ObjectiveAhead)
				{
					Vector2 Impulse = Vector2.Zero;
					switch (Me.Facing)
					{
						case Facings.Left:
							Impulse.X = -1f;
							break;
						case Facings.Right:
							Impulse.X = 1f;
							break;
					}
					
					// An impulse is applied every grounded tick, so speed builds up until friction
					// or contact limits it.
					Physics.PhysicsBody.ApplyLinearImpulse(Impulse, Me.Position);
				}
			}
		}
	}
}
