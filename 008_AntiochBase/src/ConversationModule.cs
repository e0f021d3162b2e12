/*
 * Runs a scripted conversation on screen and routes player input to it. StartConversation loads a
 * conversation asset, blocks other input with a NullInputMode and hands this module to a new
 * ConversationVM. Each Advance runs the VM once and reacts to how it stopped: it ends the
 * conversation, pushes a choice menu or pushes a wait-for-A mode. Those two modes sit on
 * GameStateModule's input stack, pop themselves when A is pressed and call back into MakeChoice or
 * StopWaiting, which run Advance again. While a conversation is active, Draw renders the speech
 * box, then the choice list or the A prompt, then the actor image.
 */
using System;
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Ralrarex.SpriteBatchExtensions;

namespace Antioch.Base
{
    /// <summary>
    /// ConversationChoiceInputMode allows the user to select a conversation choice.
    /// It is tightly coupled with ConversationModule
    /// </summary>
    class ConversationChoiceInputMode : InputMode
    {
        /// <summary>
        /// The module whose MakeChoice receives the picked index.
        /// </summary>
        ConversationModule Module;

        StickMenu _stickMenu;
        /// <summary>
        /// Draw reads this each frame to highlight the option under the stick.
        /// </summary>
        public int CurrentChoice { get { return _stickMenu.Place;}}
        

        /// <summary>
        /// choices is Options.Count at the moment the VM asked for a choice, so the menu and the
        /// option lists have the same size.
        /// </summary>
        internal ConversationChoiceInputMode(ConversationModule Module, int choices)
        {
            this.Module = Module;
            _stickMenu = new StickMenu(choices);
        }



        #region InputMode Members

        public void Update(EventBasedInput Input, Simulation Sim)
        {
            // The stick feeds the menu before A is checked, so a move and a press in the same
            // frame pick the newly reached option.
            _stickMenu.Update(Input.QueryButton(EventBasedInput.Buttons.DNU_LEFTSTICK, 0));
            

            // This mode is popped before MakeChoice, which may push another mode.
            if (Input.QueryButton(EventBasedInput.Buttons.A, 0).LastEvent == EventBasedInput.EventTypes.Pressed)
            {
                Sim.GetModule<GameStateModule>().PopInputMode();
                // The index goes straight into OptionJumps, so it must lie within the options
                // added for this choice.
                Module.MakeChoice(_stickMenu.Place);
            }
           
        }

        #endregion
    }

    /// <summary>
    /// ConversationMoreInputMode waits for the user to continue the conversation.
    /// It is tightly coupled with ConversationModule
    /// </summary>
    class ConversationMoreInputMode : InputMode
    {
        ConversationModule Module;

        internal ConversationMoreInputMode(ConversationModule Module)
        {
            this.Module = Module;
        }



        #region InputMode Members

        public void Update(EventBasedInput Input, Simulation Sim)
        {
            // Popped before StopWaiting, whose Advance may push another mode, as for choices.
            if (Input.QueryButton(EventBasedInput.Buttons.A, 0).LastEvent == EventBasedInput.EventTypes.Pressed)
            {
                Sim.GetModule<GameStateModule>().PopInputMode();
                Module.StopWaiting();
            }

        }

        #endregion
    }

    public class ConversationModule : Module
    {        
        /// <summary>
        /// Index into the owner node's OutputTerminals that Advance fires on exit, so it must be a
        /// valid terminal index when the VM exits.
        /// </summary>
        public int ExitCode;
        public int SingleKey;

        private SpriteBatch Batch;
        private SpriteFont Font;
        private ContentManager Content;

        private Texture2D Frame;
        private Texture2D AButton;
        private Texture2D Gradient;

        /// <summary>
        /// Non-null while a conversation runs: StartConversation throws if it is set, and Draw
        /// draws nothing when it is null.
        /// </summary>
        private ConversationVM CurrentConversation;
        private PlayConversation OwnerNode;
        private ScriptPayload Payload;

        private Texture2D Actor;
        private GameStateModule GameState;

        /// <summary>
        /// Kept so Draw can read the highlighted index; its value only matters while State is
        /// MakeChoice.
        /// </summary>
        private ConversationChoiceInputMode _choiceInput;

        public void SetActor(String Actor)
        {
            // Draw places the loaded texture at the screen origin, on top of the box;
            // StartConversation clears it for each new conversation.
            this.Actor = Sim.EpisodeContent.Load<Texture2D>(Actor);
        }

        /// <summary>
        /// Holds at most four lines, which is the height Draw gives the speech box.
        /// </summary>
        public List<String> SpeechBuffer = new List<string>();

        /// <summary>
        /// Options and OptionJumps are parallel: AddChoice appends to both, and MakeChoice reads a
        /// jump and then clears both.
        /// </summary>
        public List<String> Options = new List<string>();
        public List<int> OptionJumps = new List<int>();

        /// <summary>
        /// Decides what Draw adds below the speech: the choice list for MakeChoice and the A prompt
        /// for WaitForInput.
        /// </summary>
        ConversationVM.ReturnCode State = ConversationVM.ReturnCode.Exit;

        public ConversationModule(GraphicsDevice GraphicsDevice, ContentManager Content)
        {
            this.Content = Content;
            this.Batch = new SpriteBatch(GraphicsDevice);
            this.Font = Content.Load<SpriteFont>("Engine.Content/debug");
            this.Frame = Content.Load<Texture2D>("Antioch.Content/border");
            this.AButton = Content.Load<Texture2D>("Antioch.Content/a_button");
            this.Gradient = Content.Load<Texture2D>("Antioch.Content/gradient");

        }

        /// <summary>
        /// Clearing CurrentConversation lets StartConversation run again in a new simulation, since
        /// it throws while one is set.
        /// </summary>
        public override void BeginSimulation()
        {
            CurrentConversation = null;
            State = ConversationVM.ReturnCode.Exit;
            base.BeginSimulation();
        }

        public void AddSpeechLine(String str)
        {
            SpeechBuffer.Add(str);
            // Keeps the latest four lines: adding a fifth drops the first, leaving lines two to
            // five.
            if (SpeechBuffer.Count > 4)
            {
                SpeechBuffer.RemoveAt(0);
            }
        }

        public void ClearSpeechLines()
        {
            SpeechBuffer.Clear();
        }

        /// <summary>
        /// Goto is the position handed to ConversationVM.Jump when this option is picked.
        /// </summary>
        public void AddChoice(String str, int Goto)
        {
            Options.Add(str);
            OptionJumps.Add(Goto);
        }

        public void StartConversation(PlayConversation Node, ScriptPayload Payload)
        {
            if (CurrentConversation != null)
                throw new System.InvalidProgramException();

            // Clears the previous conversation's portrait, so nothing is drawn until SetActor is
            // called again.
            Actor = null;

            OwnerNode = Node;
            this.Payload = Payload;

            GameState = Sim.GetModule<GameStateModule>();
            // The NullInputMode stays under every mode this conversation pushes, and Advance pops
            // it on exit.
            GameState.PushInputMode(new NullInputMode());
            Conversation.Conversation Conv = Sim.EpisodeContent.Load<Conversation.Conversation>(Node.Conversation);
            CurrentConversation = new ConversationVM(this, Conv);
            Advance();
        }

        internal void StopWaiting()
        {
            Advance();
        }

        internal void MakeChoice(int choice)
        {
            // The destination is read before both lists are cleared, because the VM may add new
            // choices once it runs again.
            int Destination = OptionJumps[choice];
            OptionJumps.Clear();
            Options.Clear();
            CurrentConversation.Jump(Destination);
            Advance();
        }
        /// <summary>
        /// Each call runs the VM until it stops, and every non-exit stop pushes one input mode that
        /// later pops itself and calls back here. For example, in WaitForInput, pressing A pops the
        /// mode, StopWaiting runs Advance, and a further WaitForInput pushes a fresh mode.
        /// </summary>
        void Advance()
        {
            State = CurrentConversation.Run();
            
            switch (State)
            {
                case ConversationVM.ReturnCode.Exit:
                    // The output terminal fires after CurrentConversation is cleared and this
                    // conversation's mode popped, so that signal may start another conversation.
                    CurrentConversation = null;
                    GameState.PopInputMode();
                    OwnerNode.OutputTerminals[ExitCode].Fire(Payload);
                    break;
                case ConversationVM.ReturnCode.MakeChoice:
                    _choiceInput = new ConversationChoiceInputMode(this, Options.Count);
                    GameState.PushInputMode(_choiceInput);
                    break;
                case ConversationVM.ReturnCode.WaitForInput:

                    GameState.PushInputMode(new ConversationMoreInputMode(this));
                    break;
            }
        }

        public void Draw(RenderContext RenderContext)
        {
            if (CurrentConversation == null)
            {
                return;
            }
            Batch.Begin();

            // The box is 672 wide at (64,64), and its height is four text lines plus a 39-pixel
            // border at the top and bottom; with a LineSpacing of 20 it is 158 pixels high.
            Batch.BorderExplodeBlit(
                Frame,
                64, 64, 672, Font.LineSpacing * 4 + 39 + 39, 39, 39, true);
            // 103 is the box corner 64 plus the 39-pixel border, so text starts inside the frame.
            Vector2 WritingHead = new Vector2(103, 103);
            foreach (string Line in SpeechBuffer)
            {
                Batch.DrawString(Font, Line, WritingHead, Color.White);
                WritingHead.Y += Font.LineSpacing;
            }

            int choice;
            if (State == ConversationVM.ReturnCode.MakeChoice)
            {
                Batch.Draw(
                    Gradient,
                    new Rectangle(103, 64 + Font.LineSpacing * 4 + 39 + 39, 672, Font.LineSpacing * Options.Count),
                    Color.White);
                // Options start five lines below the text origin, one line past the four speech
                // lines.
                WritingHead.Y = 103 + Font.LineSpacing * 5;
                choice = _choiceInput.CurrentChoice;
                for (int i=0;i<Options.Count;i++)
                {
                    // The option at the StickMenu's place is red, and all others are white.
                    Batch.DrawString(Font, Options[i], WritingHead, i == choice?Color.Red:Color.White);
                    WritingHead.Y += Font.LineSpacing;
                }
            }
            if (State == ConversationVM.ReturnCode.WaitForInput)
            {
                // The button is centred on x 697, and its top y, 64+39+3×LineSpacing, is the top
                // of the fourth speech line.
                Batch.Draw(AButton, new Vector2(697 - AButton.Width / 2, (64 + Font.LineSpacing * 3 + 39)), Color.White);
            }

            if (Actor != null)
            {
                Batch.Draw(Actor, Vector2.Zero, Color.White);
            }

            Batch.End();
        }
    }
}
