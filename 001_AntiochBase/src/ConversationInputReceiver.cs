/*
 * Turns game actions and stick input into conversation replies. An action either ends a wait or
 * confirms the highlighted choice on the conversation module, depending on the mode set by Wait or
 * MakeChoice. Stick input only moves the StickMenu while choosing.
 */
using System;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    class ConversationInputReceiver : InputReceiver
    {
        internal ConversationInputReceiver(ConversationModule Module)
        {
            this.Module = Module;
        }

        private State _state = State.Watching;

        internal enum State
        {
            Watching,
            Waiting,
            Choosing
        }

        private ConversationModule Module;
        private int choices;

        private StickMenu _stickMenu;

        /// <summary>
        /// Reads the StickMenu that MakeChoice creates, so MakeChoice must run first or this throws
        /// NullReferenceException.
        /// </summary>
        public int CurrentChoice
        {
            get
            {
                return _stickMenu.Place;
            }
        }

        public void Wait()
        {
            _state = State.Waiting;
        }

        public void MakeChoice(int choices)
        {
            this.choices = choices;
            _state = State.Choosing;
            _stickMenu = new StickMenu(choices);
        }

        /// <summary>
        /// The action kind is ignored, and in Watching mode any action does nothing.
        /// </summary>
        public void Action(GameStateModule Module, Actions action)
        {
            switch (_state)
            {
                case State.Waiting:
                    this.Module.StopWaiting();
                    break;
                case State.Choosing:
                    this.Module.MakeChoice(_stickMenu.Place);
                    break;
            }
        }
        public void Stick(GameStateModule Module, Vector2 delta, EventBasedInput.EventTypes type, TimeSpan duration)
        {
            if (_state != State.Choosing)
                return;

            _stickMenu.Update(type, delta, duration);

        }
    }
}
