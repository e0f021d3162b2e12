/*
 * Holds one pending use action at a time: SetAction stores the node and payload only when the
 * payload's sender is the game state's player, and shows a button icon at the node's position
 * through ActionIconModule. UseActionPressed then fires the stored node's Used output, and
 * ClearUseAction disarms it.
 */
using System;
using Ralrarex.Data;
using DraveTo;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Antioch.Base
{
    public class UseActionModule : Module
    {
        public bool UseActionActive = false;
        public UseAction Action;
        public ScriptPayload Payload;

        public void SetAction(UseAction Action, ScriptPayload Payload)
        {
            GameStateModule gamestate = Sim.GetModule<GameStateModule>();
            if (gamestate == null) return;

            if (Payload.SenderRef != gamestate.Player) return;

            this.UseActionActive = true;
            this.Action = Action;
            this.Payload = Payload;

            Sim.GetModule<ActionIconModule>().ActivateIcon(
                Sim.EpisodeContent.Load<Texture2D>("controller/xboxControllerButtonY"),
                Action.Position);
        }

        public void UseActionPressed()
        {
            if (UseActionActive)
            {
                Action.Used(Payload);
            }
        }

        public void ClearUseAction()
        {
            // Only the flag is reset; Action and Payload keep their references until the next
            // SetAction replaces them.
            UseActionActive = false;
        }
    }
}
