/*
 * Holds two input receivers that send input to different game systems. One drives the player's
 * controller and the use-action module; the other resumes a paused cutscene script.
 */
using System;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    class PlayerInputReceiver : InputReceiver
    {
        /// <summary>
        /// Only Jump and Use are handled; other actions do nothing.
        /// </summary>
        public void Action(GameStateModule Module, Actions action)
        {
            switch (action)
            {
                case Actions.Jump:
                    Module.Player.GetComponent<PlayerController>().Jump();
                    break;
                case Actions.Use:
                    Module.Sim.GetModule<UseActionModule>().UseActionPressed();
                    break;
            }
        }
        /// <summary>
        /// Forwards every stick event to the controller, whatever its event type.
        /// </summary>
        public void Stick(GameStateModule Module, Vector2 delta, EventBasedInput.EventTypes type, TimeSpan duration)
        {
            Module.Player.GetComponent<PlayerController>().Frame(delta);
        }
    }

    class CutsceneInputReceiver : InputReceiver
    {
        private bool Waiting = false;
        private CutsceneWait WaitNode;
        private Ralrarex.Data.ScriptPayload Payload;

        

        /// <summary>
        /// Arms the receiver. The next action fires the node's first output once with the stored
        /// payload and disarms it; later actions are ignored until the next call.
        /// </summary>
        internal void CutsceneWait(CutsceneWait Node, Ralrarex.Data.ScriptPayload Payload)
        {
            Waiting = true;
            WaitNode = Node;
            this.Payload = Payload;
        }

        public void Action(GameStateModule Module, Actions action)
        {
            if (Waiting)
            {
                Waiting = false;
                WaitNode.OutputTerminals[0].Fire(Payload);
            }
        }
        public void Stick(GameStateModule Module, Vector2 delta, EventBasedInput.EventTypes type, TimeSpan duration)
        {

        }
    }
}
