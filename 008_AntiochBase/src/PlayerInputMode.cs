using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
	/// <summary>
	/// Receives input ticks and passes them along to the player controller which serves as an input interface for the player state
	/// machine. It's a little silly, but it's an abstraction unto itself - instead of hurling input at the player state machine
	/// we're doing so at an interface for the player on which we could theoretically run the input through an AI sim.
	/// </summary>
	internal class PlayerInputMode : InputMode
	{
		PlayerController Controller;

		public PlayerInputMode(PlayerController Controller)
		{
			this.Controller = Controller;
		}

		/// <summary>
		/// A button counts as pressed when it was pressed or held this tick, not when released.
		/// </summary>
		public void Update(EventBasedInput Input, Simulation Sim)
		{
			// -- Handle A button.
			bool JumpPressed = Input.QueryButton(EventBasedInput.Buttons.A, 0).LastEvent <= EventBasedInput.EventTypes.Held;
			bool UsePressed = Input.QueryButton(EventBasedInput.Buttons.Y, 0).LastEvent <= EventBasedInput.EventTypes.Held;
			bool FirePressed = Input.QueryButton(EventBasedInput.Buttons.X, 0).LastEvent <= EventBasedInput.EventTypes.Held;

			// Pass "use" pressed down to the use action module, if a use action is active.
			if (UsePressed)
			{
				UseActionModule UAM = Sim.GetModule<UseActionModule>();
				if (UAM != null && UAM.UseActionActive) { UAM.UseActionPressed(); }
			}

			// -- Send input tick to controller.
			Controller.Update(JumpPressed, UsePressed, Input.QueryButton(EventBasedInput.Buttons.DNU_LEFTSTICK, 0).StickPosition);

			// -- Apply firing to the current weapon.
			if (Controller.SelectedWeapon != null) { Controller.SelectedWeapon.Update(Controller.Me, FirePressed); }
		}
	}
}
