/*
 * Enemy brains look up their entity's sprite and physics and the game-state and enemy modules when
 * initialized, then register with the enemy module, and unregister when destroyed; subclasses put
 * per-tick behavior in Update. Lobster_Biggun counts ticks in its current state: it waits in Air
 * until grounded, walks while reversing at edge markers, and switches to Fire when the player is
 * within 8 units vertically and on its facing side, then returns to walking.
 */
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base.Enemy
{
	/// <summary>
	/// A brain is a component that acts on a BD environment in the place of the player.
	/// </summary>
	[Category("Antioch Brains"), Component]
	public class EnemyBrain : EntityComponent
	{
		internal AnimatedSprite Sprite;
		internal ActorPhysics Physics;
		internal GameStateModule GameStateModule;
		internal EnemyModule EnemyModule;

		internal virtual void Update() { }

		public override void _Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
		{
			Sprite = Me.GetComponent<AnimatedSprite>();
			Physics = Me.GetComponent<ActorPhysics>();
			
			GameStateModule = Sim.GetModule<GameStateModule>();
			EnemyModule = Sim.GetModule<EnemyModule>();

			base._Initialize(Content);

			// Registration happens after base initialization, once every looked-up reference is
			// already assigned.
			EnemyModule.AddController(this);
		}

		public override void _Destroy()
		{
			base._Destroy();
			EnemyModule.RemoveController(this);
		}
	}

	/// <summary>
	/// Walks between edge markers and stops to fire at the player when the player is level with it and ahead of it.
	/// </summary>
	[Component, Category("Antioch Brains")]
	public class Lobster_Biggun : EnemyBrain
	{
		private enum EState { Air, Walk, Fire }
		private EState _state;
		private EState State
		{
			get { return _state; }
			set
			{
				if (_state != value) // State changed.
				{
					_state = value;
					// The timer resets only on a real change, so assigning the same state again
					// does not restart it.
					_timeInState = 0;
				}
			}
		}

		private int _timeInState;

		internal override void Update()
		{
			++_timeInState;
			switch (State)
			{
				case EState.Air:
					Sprite.HotPlay("Stand");
					if (Physics.IsOnGround) { State = EState.Walk; }
					break;
				case EState.Walk:
					NavigationMarker Nav;
					if (EnemyModule.CollidesWithMarker(Me.Position, 8, out Nav))
					{
						if (Nav is LeftEdge) { Me.Facing = Facings.Right; }
						if (Nav is RightEdge) { Me.Facing = Facings.Left; }
					}

					Physics.PhysicsBody.SetLinearVelocity(new Vector2((Me.Facing == Facings.Left) ? -4 : 4, 0));
					Sprite.HotPlay("Walk");

					if (GameStateModule.Player != null && GameStateModule.Player.Position.Y > Me.Position.Y - 8 && GameStateModule.Player.Position.Y < Me.Position.Y + 8)
					{
						if (((Me.Facing == Facings.Left) ? (GameStateModule.Player.Position.X < Me.Position.X) : (GameStateModule.Player.Position.X > Me.Position.X)))
						{
							State = EState.Fire;
						}
					}
					break;
				case EState.Fire:
					Sprite.HotPlay("Stand");
					// Update increments the counter before this check, so after entering Fire,
					// shots land on ticks 10, 20 and on up to 120, which makes twelve shots before
					// the burst ends at tick 121.
					if (_timeInState % 10 == 0)
					{
						Sim.GetModule<BulletModule>().FireBullet(Me.Position, new Vector2((Me.Facing == Facings.Left) ? -1 : 1, 0), 32, BulletModule.BulletTarget.Player);
					}

					if (_timeInState > 120) { State = EState.Walk; }
					break;
			}
		}
	}
}
