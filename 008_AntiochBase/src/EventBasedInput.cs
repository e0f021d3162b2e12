/*
 * Turns keyboard and gamepad polling into per-frame button events for up to four players. Update
 * is called for one player at a time: it resets that player's slots, runs player one's key
 * bindings, and then runs the gamepad buttons, sticks and triggers through the Process methods.
 * Those methods compare the new reading with the one saved from the previous frame. Results go
 * into a [player, button] table read by QueryButton, and also to the ButtonEvents, StickEvents and
 * TriggerEvents delegates when these are set. Sticks and triggers use the DNU_ slots at the end of
 * Buttons, so one table holds every input.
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
        /// Values index the second dimension of ButtonStates. Stick and trigger slots are found as
        /// DNU_LEFTSTICK plus the Sticks value and DNU_LEFTTRIGGER plus the Triggers value, so
        /// those enums must keep the same order.
        /// </summary>
        public enum Buttons
        {
            A = 0,
            B = 1,
            X = 2,
            Y = 3,
            LeftShoulder = 4,
            RightShoulder = 5,
            LeftStick = 6,
            RightStick = 7,
            Back = 8,
            Start = 9,
            DPadUp = 10,
            DPadRight = 11,
            DPadDown = 12,
            DPadLeft = 13,
            DNU_LEFTSTICK = 14,
            DNU_RIGHTSTICK = 15,
            DNU_LEFTTRIGGER = 16,
            /// <summary>
            /// The table size and Update's reset loop both end at this value, so a button added
            /// after it would fall outside the table.
            /// </summary>
            DNU_RIGHTTRIGGER = 17, //MUST BE LAST
        }

        public enum Sticks
        {
            Left = 0,
            Right = 1,
        }

        public enum Triggers
        {
            Left = 0,
            Right = 1,
        }

        /// <summary>
        /// Update sets every slot to None first, so Pressed and Released each show for only the one
        /// frame in which that edge occurs.
        /// </summary>
        public enum EventTypes
        {
            Pressed = 0,
            Held = 1,
            Released = 2,
            None = 3,
        }

        /// <summary>
        /// Duration counts time since the last Pressed edge, and only stick slots get a
        /// StickPosition.
        /// </summary>
        public struct ButtonInfo
        {
            public TimeSpan Duration;
            public EventTypes LastEvent;
            public Vector2 StickPosition;
        }

        public delegate void ButtonEvent(PlayerIndex index, Buttons button, EventTypes type, TimeSpan duration);
        public delegate void StickEvent(PlayerIndex index, Sticks stick, EventTypes type, Vector2 delta, TimeSpan duration);
        public delegate void TriggerEvent(PlayerIndex index, Triggers trigger, EventTypes type, float delta, TimeSpan duration);

        /// <summary>
        /// Each call checks for null first, so leaving these unset is allowed.
        /// </summary>
        public ButtonEvent ButtonEvents;
        public StickEvent StickEvents;
        public TriggerEvent TriggerEvents;

        /// <summary>
        /// The previous frame's pad reading per player, indexed by PlayerIndex. The default entry
        /// reads as all released, so a button already down at the first poll reports Pressed.
        /// </summary>
        GamePadState[] gamePadStates = new GamePadState[4];   
        /// <summary>
        /// Four players by 18 slots, DNU_RIGHTTRIGGER + 1.
        /// </summary>
        ButtonInfo[,] ButtonStates = new ButtonInfo[4, (int)(Buttons.DNU_RIGHTTRIGGER+1)];
        /// <summary>
        /// One key maps to one button, but several keys may map to the same button.
        /// </summary>
        Dictionary<Keys, Buttons> KeyBoardMapping = new Dictionary<Keys, Buttons>();

        class KeyboardStickBinding
        {
            public Keys Up;
            public Keys Down;
            public Keys Left;
            public Keys Right;
            public Sticks Stick;

            /// <summary>
            /// The vector this binding built last frame, kept per binding so each binding finds its
            /// own edges.
            /// </summary>
            public Vector2 OldState;
        }
        List<KeyboardStickBinding> KeyboardStickBindings = new List<KeyboardStickBinding>();
        /// <summary>
        /// Updated only in player one's Update, which is the only place the keyboard is read.
        /// </summary>
        KeyboardState oldKeyBoardState;


        public ButtonInfo QueryButton(Buttons button, int Player)
        {
            // Returns a copy of the slot as the last Update left it; Player must be 0 to 3.
            return ButtonStates[Player, (int)button];
        }

        public void BindKey(Keys key, Buttons button)
        {
            // Dictionary.Add throws ArgumentException if the key is already bound.
            KeyBoardMapping.Add(key, button);
        }
        
        /// <summary>
        /// Each call adds another binding, so two bindings for one stick both write to the same
        /// slot and the later deflected one in the list wins each frame.
        /// </summary>
        public void BindKeyStick(Sticks Stick,Keys Up, Keys Down, Keys Left, Keys Right)
        {
            KeyboardStickBinding kb = new KeyboardStickBinding();
            kb.Stick = Stick;
            kb.Up = Up;
            kb.Down = Down;
            kb.Left = Left;
            kb.Right = Right;
            kb.OldState = Vector2.Zero;
            KeyboardStickBindings.Add(kb);
        }

        /// <summary>
        /// Pressed resets Duration to zero, Held and Released add the frame time, and idle frames
        /// leave the slot as Update reset it or as another key or the pad set it this frame.
        /// </summary>
        private void ProcessButton(int player, ButtonState newState, ButtonState oldState, Buttons button, GameTime gameTime)
        {
            if(newState==ButtonState.Pressed && oldState==ButtonState.Released)    //Pressed
            {
                ButtonStates[player, (int)button].Duration = TimeSpan.Zero;
                ButtonStates[player, (int)button].LastEvent = EventTypes.Pressed;
                if (ButtonEvents != null) ButtonEvents(((PlayerIndex)player), button, EventTypes.Pressed, ButtonStates[player, (int)button].Duration);
            }
            else if(newState==ButtonState.Pressed && oldState== ButtonState.Pressed)   //Held
            {
                // At 60 frames per second, a Pressed frame followed by three Held frames gives a
                // Duration of about 50 ms.
                ButtonStates[player, (int)button].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)button].LastEvent = EventTypes.Held;
                if (ButtonEvents != null) ButtonEvents(((PlayerIndex)player), button, EventTypes.Held, ButtonStates[player, (int)button].Duration);
            }
            else if (newState == ButtonState.Released && oldState == ButtonState.Pressed)    //Released
            {
                // Adding the last frame's time makes Duration span the whole hold.
                ButtonStates[player, (int)button].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)button].LastEvent = EventTypes.Released;
                if (ButtonEvents != null) ButtonEvents(((PlayerIndex)player), button, EventTypes.Released, ButtonStates[player, (int)button].Duration);
            }
            else //Neither
            {
                // Idle: the slot keeps what Update reset it to or another input set this frame.
            }
        }
        private void ProcessStick(int player, Vector2 newState, Vector2 oldState, Sticks stick, GameTime gameTime)
        {
            // Exact zero tests: keyboard vectors are exactly 0 or ±1, and pad readings pass
            // through the circular dead zone requested in Update.
            bool newNonzero = Math.Abs(newState.X) > 0 || Math.Abs(newState.Y) > 0;
            bool oldNonzero = Math.Abs(oldState.X) > 0 || Math.Abs(oldState.Y) > 0;
            // A deflected position is stored every frame, so a poller sees the current deflection
            // and not just the edges; Update zeroes it first.
            if (newNonzero) ButtonStates[player,(int)Buttons.DNU_LEFTSTICK + (int)stick].StickPosition = newState;

            if (newNonzero && !oldNonzero)    //Pressed
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration = TimeSpan.Zero;
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].LastEvent = EventTypes.Pressed;
                if (StickEvents != null) StickEvents(((PlayerIndex)player), stick, EventTypes.Pressed, newState, ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration);
            }
            else if (newNonzero && oldNonzero)   //Held
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].LastEvent = EventTypes.Held;
                if (StickEvents != null) StickEvents(((PlayerIndex)player), stick, EventTypes.Held, newState, ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration);
            }
            else if (!newNonzero && oldNonzero)    //Released
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].LastEvent = EventTypes.Released;
                if (StickEvents != null) StickEvents(((PlayerIndex)player), stick, EventTypes.Released, newState, ButtonStates[player, (int)Buttons.DNU_LEFTSTICK + (int)stick].Duration);
            }
            else //Neither
            {
                // Idle: the slot keeps what Update reset it to or another input set this frame.
            }
        }
        private void ProcessTrigger(int player, float newState, float oldState, Triggers trigger, GameTime gameTime)
        {
            // Any positive pull counts as pressed. Triggers store no value in the slot, so the
            // pull amount reaches only the TriggerEvents call.
            bool newNonzero = newState > 0;
            bool oldNonzero = oldState > 0;

            if (newNonzero && !oldNonzero)    //Pressed
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration = TimeSpan.Zero;
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].LastEvent = EventTypes.Pressed;
                if (TriggerEvents != null) TriggerEvents(((PlayerIndex)player), trigger, EventTypes.Pressed, newState, ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration);
            }
            else if (newNonzero && oldNonzero)   //Held
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].LastEvent = EventTypes.Held;
                if (TriggerEvents != null) TriggerEvents(((PlayerIndex)player), trigger, EventTypes.Held, newState, ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration);
            }
            else if (!newNonzero && oldNonzero)    //Released
            {
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration += gameTime.ElapsedGameTime;
                ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].LastEvent = EventTypes.Released;
                if (TriggerEvents != null) TriggerEvents(((PlayerIndex)player), trigger, EventTypes.Released, newState, ButtonStates[player, (int)Buttons.DNU_LEFTTRIGGER + (int)trigger].Duration);
            }
            else //Neither
            {
                // Idle: the slot keeps what Update reset it to or another input set this frame.
            }
        }

        public void Update(GameTime gameTime, PlayerIndex player)
        {
            int pl = (int)player;
            // Every slot starts the frame idle, so an idle key or pad input leaves what another
            // key or the pad sets on the same slot.
            for (int b = 0; b <= (int)Buttons.DNU_RIGHTTRIGGER; b++)
            {
                // Duration is not reset here, so it keeps its last value through idle frames until
                // the next Pressed edge zeroes it.
                ButtonStates[pl, b].LastEvent = EventTypes.None;
                ButtonStates[pl, b].StickPosition = Vector2.Zero;
            }
            //Player 1 has the keyboard
            if (player == PlayerIndex.One)
            {
                // The keyboard is processed before the pad, so on a shared slot an active pad
                // input overwrites what a key set this frame.
                KeyboardState kstate = Keyboard.GetState();
                foreach(KeyValuePair<Keys,Buttons> map in KeyBoardMapping)
                {
                    ProcessButton(pl,
                        kstate.IsKeyDown(map.Key)?ButtonState.Pressed:ButtonState.Released,
                        oldKeyBoardState.IsKeyDown(map.Key) ? ButtonState.Pressed : ButtonState.Released,
                        map.Value,
                        gameTime);
                }

                for(int i=0;i<KeyboardStickBindings.Count;i++)
                {
                    KeyboardStickBinding kb = KeyboardStickBindings[i];

                    Vector2 state = Vector2.Zero;
                    // Holding Up and Right gives (1,1), while Up and Down together cancel to 0 on
                    // Y; up is positive Y, as on a thumbstick.
                    if(kstate.IsKeyDown(kb.Up))
                    {
                        state.Y += 1;
                    }
                    if (kstate.IsKeyDown(kb.Down))
                    {
                        state.Y -= 1;
                    }
                    if (kstate.IsKeyDown(kb.Left))
                    {
                        state.X -= 1;
                    }
                    if (kstate.IsKeyDown(kb.Right))
                    {
                        state.X += 1;
                    }
                    // Player index 0 here is player one, the only player this block runs for.
                    ProcessStick(0, state, kb.OldState, kb.Stick, gameTime);
                    // Stored after processing, so next frame's edge test compares against this
                    // frame's vector.
                    kb.OldState = state;
                }

                // The snapshot is saved after all mappings and stick bindings have compared
                // against the old one.
                oldKeyBoardState = kstate;
            }

            //Every player has a gamepad
            GamePadState padState = GamePad.GetState((PlayerIndex)pl, GamePadDeadZone.Circular);
            // Keyboard input was already processed, so player one's keys still work without a pad.
            // While the pad is disconnected its saved reading is not updated, so the first
            // connected frame compares against the last connected reading.
            if (padState.IsConnected == false) return;
           
            ProcessButton(pl, padState.Buttons.A, gamePadStates[pl].Buttons.A, Buttons.A, gameTime);
            ProcessButton(pl, padState.Buttons.B, gamePadStates[pl].Buttons.B, Buttons.B, gameTime);
            ProcessButton(pl, padState.Buttons.X, gamePadStates[pl].Buttons.X, Buttons.X, gameTime);
            ProcessButton(pl, padState.Buttons.Y, gamePadStates[pl].Buttons.Y, Buttons.Y, gameTime);
            ProcessButton(pl, padState.Buttons.LeftShoulder, gamePadStates[pl].Buttons.LeftShoulder, Buttons.LeftShoulder, gameTime);
            ProcessButton(pl, padState.Buttons.RightShoulder, gamePadStates[pl].Buttons.RightShoulder, Buttons.RightShoulder, gameTime);
            ProcessButton(pl, padState.Buttons.LeftStick, gamePadStates[pl].Buttons.LeftStick, Buttons.LeftStick, gameTime);
            ProcessButton(pl, padState.Buttons.RightStick, gamePadStates[pl].Buttons.RightStick, Buttons.RightStick, gameTime);
            ProcessButton(pl, padState.Buttons.Back, gamePadStates[pl].Buttons.Back, Buttons.Back, gameTime);
            ProcessButton(pl, padState.Buttons.Start, gamePadStates[pl].Buttons.Start, Buttons.Start, gameTime);
            ProcessButton(pl, padState.DPad.Up, gamePadStates[pl].DPad.Up, Buttons.DPadUp, gameTime);
            ProcessButton(pl, padState.DPad.Right, gamePadStates[pl].DPad.Right, Buttons.DPadRight, gameTime);
            ProcessButton(pl, padState.DPad.Down, gamePadStates[pl].DPad.Down, Buttons.DPadDown, gameTime);
            ProcessButton(pl, padState.DPad.Left, gamePadStates[pl].DPad.Left, Buttons.DPadLeft, gameTime);
            ProcessStick(pl, padState.ThumbSticks.Left, gamePadStates[pl].ThumbSticks.Left, Sticks.Left, gameTime);
            ProcessStick(pl, padState.ThumbSticks.Right, gamePadStates[pl].ThumbSticks.Right, Sticks.Right, gameTime);
            ProcessTrigger(pl, padState.Triggers.Left, gamePadStates[pl].Triggers.Left, Triggers.Left, gameTime);
            ProcessTrigger(pl, padState.Triggers.Right, gamePadStates[pl].Triggers.Right, Triggers.Right, gameTime);

            // Saved last, so every comparison above uses the previous frame's reading.
            gamePadStates[pl] = padState;
        }
    }
}
