using Ralrarex.Data;
using DraveTo;
using Antioch.Base.PlayerStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
	/// <summary>
	/// The PlayerController acts as the human-player interface to the PlayerStateMachine, launching all state
	/// transitions and related behavior.
	/// </summary>
	[Component, Category("Controllers")]
	public class PlayerController : EntityComponent
	{
		//=================================================================================================================
		// Save-able properties.
		//=================================================================================================================
		[Tweakable("AirControl")]
		public float HorizontalAirControl { get; set; }

		[Tweakable("RunForce")]
		public float RunForce { get; set; }

		public float JumpForce { get; set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PlayerController()
		{
			AddInput("Hurt", null);
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// -- Hurt.
			if (InputID == 0) { Machine.Input.Hurt = true; }
		}

		//=================================================================================================================
		// Various game machinery.
		//=================================================================================================================
		[ContentSerializerIgnore]
		private PlayerStates.StateMachine Machine;

		[ContentSerializerIgnore]
		public Weapon SelectedWeapon;

		public override void _Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
		{
			Machine = new PlayerStates.StateMachine();

			// Gather components.
			Machine.PhysicsComponent = Me.GetComponent<ActorPhysics>();
			Machine.DrawComponent = Me.GetComponent<AnimatedSprite>();
			Machine.NavigationModule = Sim.GetModule<PlayerNavigationModule>();
			Machine.PhysicsModule = Sim.GetModule<DraveTo.PhysicsModule>();

			// Initialize.
			Machine.PlayerEntity = Me;
			// The settings are copied once. Editing these properties after initialization has no
			// effect.
			Machine.Settings.JumpForce = JumpForce;
			Machine.Settings.RunForce = RunForce;
			Machine.Settings.HorizontalAirControl = HorizontalAirControl;
			Machine.Input.JumpPressed = false;
			Machine.Input.Stick = Vector2.Zero;
			Machine.Input.Hurt = false;

			base._Initialize(Content);

			// Created after base initialization. Until then SelectedWeapon is null and firing is
			// skipped.
			SelectedWeapon = new Pistol(Content); // <---- Pistol is the only currently active weapon.
		}

		/// <summary>
		/// Updates the player controller with input.
		/// </summary>
		/// <param name="JumpPressed">True if the jump button was pressed this tick.</param>
		/// <param name="UsePressed">True if the use button was pressed this tick.</param>
		/// <param name="Stick">Potentiometer position for the player's horizontal motion.</param>
		public void Update(bool JumpPressed, bool UsePressed, Microsoft.Xna.Framework.Vector2 Stick)
		{
			// Input that arrives before _Initialize is ignored.
			if (Machine == null) { return; }

			Machine.Input.Stick = Stick;
			Machine.Input.JumpPressed = JumpPressed;
			Machine.Input.UsePressed = UsePressed;

			if (Machine.CurrentState == null)
			{
				// A fresh machine starts in Stand.
				Machine.Transition(typeof(Stand)); // Better transition here so it stops happening in a tight loop.
			}

			Machine.Update();

			// The stick and Hurt are cleared so stale input doesn't carry into a tick with no
			// input.
			Machine.Input.Stick = Vector2.Zero;
			Machine.Input.Hurt = false;
		}
	}
}
