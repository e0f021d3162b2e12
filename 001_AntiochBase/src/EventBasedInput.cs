/*
 * Polls the keyboard and up to four XNA gamepads and turns raw state into Pressed, Held and
 * Released events, each carrying how long the control has been down. Each call to Update compares
 * one player's current state with the state stored on the previous call. The Process methods pick
 * the event type from that pair, update a shared duration table and then invoke the matching
 * delegate. Keyboard keys can be bound to buttons or to four-key virtual sticks and are reported
 * as player one, alongside that player's pad. Update must be called every frame for each player
 * whose input is wanted, because the stored previous state only moves forward when it runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Antioch.Base
{
    public class EventBasedInput
    {

        /// <summary>
        /// Four keys that together drive one virtual stick; OldState holds the vector built on the
        /// previous Update, so stick transitions are detected per binding.
        /// </summary>
        private class KeyboardStickBinding
        {
            public Keys Up;
            public Keys Down;
            public Keys Left;
            public Keys Right;
            public Sticks Stick;

            public Vector2 OldState; 
        }

        #region XNA Types
        /// <summary>
        /// Last polled state per player index, zero-initialised, so a button already down on the
        /// first poll reports Pressed.
        /// </summary>
        private GamePadState[] gamePadStates = new GamePadState[4];
        /// <summary>
        /// One row per player and one column per control: columns 0 to 13 are the Buttons values,
        /// 14 and 15 are the sticks (DPadLeft + 1 + stick), and 16 and 17 are the triggers, 18
        /// columns in all.
        /// </summary>
        private TimeSpan[,] pressDuration = new TimeSpan[4, (int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1 + (int)Triggers.Right + 1];

        private Vector2[] OldStickState = new Vector2[2] { Vector2.Zero, Vector2.Zero };
        private float[] OldTriggerState = new float[2] { 0, 0 };

        #endregion

        #region Delgates

        public delegate void ButtonEvent(PlayerIndex index, Buttons button, EventTypes type, TimeSpan duration);
        public delegate void StickEvent(PlayerIndex index, Sticks stick, EventTypes type, Vector2 delta, TimeSpan duration);
        public delegate void TriggerEvent(PlayerIndex index, Triggers trigger, EventTypes type, float delta, TimeSpan duration);

        /// <summary>
        /// Public multicast fields; each Process method checks for null before invoking, so having
        /// no subscriber is allowed.
        /// </summary>
        public ButtonEvent ButtonEvents;
        public StickEvent StickEvents;
        public TriggerEvent TriggerEvents;


        #endregion
        #region Enums
        public enum Buttons
        {
            A,
            B,
            X,
            Y,
            LeftShoulder,
            RightShoulder,
            LeftStick,
            RightStick,
            Back,
            Start,
            DPadUp,
            DPadRight,
            DPadDown,
            DPadLeft
        }

        public enum EventTypes
        {
            Pressed,
            Held,
            Released
        }

        public enum Sticks
        {
            Left,
            Right
        }

        public enum Triggers
        {
            Left,
            Right
        }
        #endregion
        #region Keyboard Mapping
        /// <summary>
        /// Several keys may map to the same button, but each key maps to only one button.
        /// </summary>
        private Dictionary<Keys, Buttons> KeyBoardMapping = new Dictionary<Keys, Buttons>();
        private List<KeyboardStickBinding> KeyboardStickBindings = new List<KeyboardStickBinding>();
        private KeyboardState oldKeyBoardState;

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the key is already bound.
        /// </summary>
        public void BindKey(Keys key, Buttons button)
        {
            KeyBoardMapping.Add(key, button);
        }

        public void BindKeyStick(Sticks Stick, Keys Up, Keys Down, Keys Left, Keys Right)
        {
            KeyboardStickBindings.Add(new KeyboardStickBinding
            {
                Stick = Stick,
                Up = Up,
                Down = Down,
                Left = Left,
                Right = Right,
                OldState = Vector2.Zero
            });
        }
        #endregion
        #region Process methods
        /// <summary>
        /// Chooses the event from the old and new state. Up to down resets the duration to zero and
        /// reports Pressed; down to down adds this frame's elapsed time and reports Held; down to
        /// up adds it once more and reports Released; up to up reports nothing. For example, with
        /// 16 ms frames, a button seen down on three polls and up on the fourth reports Pressed 0,
        /// Held 16, Held 32, then Released 48.
        /// </summary>
        private void ProcessButton(int player, ButtonState newState, ButtonState oldState, Buttons button, GameTime gameTime)
        {
            if (newState == ButtonState.Pressed && oldState == ButtonState.Released)
            {
                pressDuration[player, (int)button] = TimeSpan.Zero;
                if(ButtonEvents != null)
                ButtonEvents(
                    (PlayerIndex)player, button, 
                    EventTypes.Pressed, 
                    pressDuration[player, (int)button]);
            }
            else if (newState == ButtonState.Pressed && oldState == ButtonState.Pressed)
            {
                pressDuration[player, (int)button] += gameTime.ElapsedGameTime;
                if (ButtonEvents != null)
                    ButtonEvents(
                        (PlayerIndex)player, button,
                        EventTypes.Held,
                        pressDuration[player, (int)button]);
            }
            else if (newState == ButtonState.Released && oldState == ButtonState.Pressed)
            {
                pressDuration[player, (int)button] += gameTime.ElapsedGameTime;
                if (ButtonEvents != null)
                    ButtonEvents((PlayerIndex)player, button, EventTypes.Released, pressDuration[player, (int)button]);
            }
        }

        /// <summary>
        /// Any non-zero axis counts as pushed, so dead-zone filtering must already have happened.
        /// The vector passed on as delta is the current stick position, not a difference, so the
        /// Released event carries a zero vector.
        /// </summary>
        private void ProcessStick(int player, Vector2 newState, Vector2 oldState, Sticks stick, GameTime gameTime)
        {

            bool newPressed = Math.Abs(newState.X) > 0.0f || Math.Abs(newState.Y) > 0;
            bool oldPressed = Math.Abs(oldState.X) > 0.0f || Math.Abs(oldState.Y) > 0;
            if (newPressed == true && oldPressed == false)
            {
                // Stick durations sit after the fourteen button columns, so Sticks.Left uses
                // column 14.
                pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick] = 
                    TimeSpan.Zero;
                if (StickEvents != null)
                    StickEvents((PlayerIndex)player, stick, EventTypes.Pressed, newState, pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick]);
            }
            else if (newPressed == true && oldPressed == true)
            {
                pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick] +=
                    gameTime.ElapsedGameTime;
                if (StickEvents != null)
                    StickEvents((PlayerIndex)player, stick, EventTypes.Held, newState, pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick]);
            }
            else if (newPressed == false)
            {
                if (oldPressed == true )
                {
                    pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick] +=
                        gameTime.ElapsedGameTime;
                    if (StickEvents != null)
                        StickEvents((PlayerIndex)player, stick, EventTypes.Released, newState, 
                            pressDuration[player, ((int)Buttons.DPadLeft + 1) + (int)stick]);
                }
                
            }

        }


        /// <summary>
        /// Uses the same transition logic as ProcessStick, treating any value above zero as pressed
        /// and passing the current trigger value as delta; triggers use columns 16 and 17.
        /// </summary>
        private void ProcessTrigger(int player, float newState, float oldState, Triggers trigger, GameTime gameTime)
        {

            bool newPressed = newState > 0;
            bool oldPressed = oldState > 0;
            if (newPressed == true && oldPressed == false)
            {
                pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger] =
                    TimeSpan.Zero;
                if (TriggerEvents != null)
                    TriggerEvents((PlayerIndex)player, trigger, EventTypes.Pressed, newState, 
                        pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger]);
            }
            else if (newPressed == true && oldPressed == true)
            {
                pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger] +=
                    gameTime.ElapsedGameTime;
                if (TriggerEvents != null)
                    TriggerEvents((PlayerIndex)player, trigger, EventTypes.Held, newState,
                        pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger]);
            }
            else if (newPressed == false)
            {
                if (oldPressed == true)
                {
                    pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger] +=
                        gameTime.ElapsedGameTime;
                    if (TriggerEvents != null)
                        TriggerEvents((PlayerIndex)player, trigger, EventTypes.Released, newState,
                            pressDuration[player, ((int)Buttons.DPadLeft + 1 + (int)Sticks.Right + 1) + (int)trigger]);
                }

            }

        }
        #endregion

        /// <summary>
        /// Reads the keyboard only for PlayerIndex.One, before that player's pad.
        /// </summary>
        public void Update(GameTime gameTime, PlayerIndex player)
        {
            int _player = (int)player;

            if (player == PlayerIndex.One)
            {
                // oldKeyBoardState starts as the default state with no keys down, so keys already
                // held on the first call report Pressed.
                var state = Keyboard.GetState();
                foreach (var pair in KeyBoardMapping)
                {
                    ProcessButton(_player,
                        (state.IsKeyDown(pair.Key)) ? ButtonState.Pressed : ButtonState.Released,
                        (oldKeyBoardState.IsKeyDown(pair.Key)) ? ButtonState.Pressed : ButtonState.Released,
                        pair.Value, gameTime);
                }

                for (int i = 0; i < KeyboardStickBindings.Count; i++)
                {
                    var binding = KeyboardStickBindings[i];
                    Vector2 NewState = Vector2.Zero;
                    // Opposite keys cancel: Up and Down together give Y = 0. Up with Right gives
                    // (1, 1), which is not normalised.
                    if (state.IsKeyDown(binding.Up))
                    {
                        NewState.Y += 1;
                    }
                    if (state.IsKeyDown(binding.Down))
                    {
                        NewState.Y -= 1;
                    }
                    if (state.IsKeyDown(binding.Left))
                    {
                        NewState.X -= 1;
                    }
                    if (state.IsKeyDown(binding.Right))
                    {
                        NewState.X += 1;
                    }

                    // Keyboard sticks always report player index 0.
                    ProcessStick(0, NewState, binding.OldState, binding.Stick, gameTime);

                    binding.OldState = NewState;
                }

                // Stored only after both loops, so every binding compares against the same
                // previous frame.
                oldKeyBoardState = state;
            }

                // IndependentAxes applies XNA's dead zone to each axis separately, so small drift
                // on one axis reads as exactly zero.
                GamePadState newState = GamePad.GetState((PlayerIndex)_player, GamePadDeadZone.IndependentAxes);
                // Returning here skips storing the state, so after a disconnect the next connected
                // poll is compared against the last state seen before the pad dropped.
                if (!newState.IsConnected)
                {
                    return;
                }

                ProcessButton(_player, newState.Buttons.A,
                    gamePadStates[_player].Buttons.A, Buttons.A, gameTime);
                ProcessButton(_player, newState.Buttons.B,
                    gamePadStates[_player].Buttons.B, Buttons.B, gameTime);
                ProcessButton(_player, newState.Buttons.X,
                    gamePadStates[_player].Buttons.X, Buttons.X, gameTime);
                ProcessButton(_player, newState.Buttons.Y,
                    gamePadStates[_player].Buttons.Y, Buttons.Y, gameTime);
                ProcessButton(_player, newState.Buttons.LeftShoulder,
                    gamePadStates[_player].Buttons.LeftShoulder, Buttons.LeftShoulder, gameTime);
                ProcessButton(_player, newState.Buttons.RightShoulder,
                    gamePadStates[_player].Buttons.RightShoulder, Buttons.RightShoulder, gameTime);
                ProcessButton(_player, newState.Buttons.LeftStick,
                    gamePadStates[_player].Buttons.LeftStick, Buttons.LeftStick, gameTime);
                ProcessButton(_player, newState.Buttons.RightStick,
                    gamePadStates[_player].Buttons.RightStick, Buttons.RightStick, gameTime);
                ProcessButton(_player, newState.Buttons.Back,
                    gamePadStates[_player].Buttons.Back, Buttons.Back, gameTime);
                ProcessButton(_player, newState.Buttons.Start,
                    gamePadStates[_player].Buttons.Start, Buttons.Start, gameTime);
                ProcessButton(_player, newState.DPad.Up,
                    gamePadStates[_player].DPad.Up, Buttons.DPadUp, gameTime);
                ProcessButton(_player, newState.DPad.Right,
                    gamePadStates[_player].DPad.Right, Buttons.DPadRight, gameTime);
                ProcessButton(_player, newState.DPad.Down,
                    gamePadStates[_player].DPad.Down, Buttons.DPadDown, gameTime);
                ProcessButton(_player, newState.DPad.Left,
                    gamePadStates[_player].DPad.Left, Buttons.DPadLeft, gameTime);
                ProcessStick(_player, newState.ThumbSticks.Left, gamePadStates[_player].ThumbSticks.Left,
                    Sticks.Left, gameTime);
                ProcessStick(_player, newState.ThumbSticks.Right, gamePadStates[_player].ThumbSticks.Right,
                    Sticks.Right, gameTime);
                
                ProcessTrigger(_player, newState.Triggers.Left, gamePadStates[_player].Triggers.Left,
                    Triggers.Left, gameTime);
                ProcessTrigger(_player, newState.Triggers.Right, gamePadStates[_player].Triggers.Right,
                    Triggers.Right, gameTime);

                // Must come after every Process call, since they all read the previous state from
                // this slot.
                gamePadStates[_player] = newState;
            
        }
    }
}
