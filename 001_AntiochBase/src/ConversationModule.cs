/*
 * Runs one dialogue at a time and draws it as a framed text box. StartConversation loads the
 * conversation asset named by the node, pushes a ConversationInputReceiver onto the game state's
 * input stack, and runs a ConversationVM that is given this module. Speech and choices collect in
 * SpeechBuffer, Options and OptionJumps through AddSpeechLine and AddChoice. StopWaiting and
 * MakeChoice each run the VM again. On Exit, the receiver is popped and the owner node's output
 * terminal at ExitCode fires with the original payload. Draw uses the last return code to choose
 * between showing choices and showing the continue prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DraveTo;
using Conversation;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Ralrarex.SpriteBatchExtensions;

namespace Antioch.Base
{
    public class ConversationModule : Module
    {
        /// <summary>
        /// Index of the owner node's output terminal fired when the VM exits, so it must hold a
        /// valid output index at that moment.
        /// </summary>
        public int ExitCode = 0;

        private SpriteBatch         Batch;
        private SpriteFont          Font;
        private ContentManager      Content;
        private Texture2D           Frame;
        private Texture2D           AButton;
        private Texture2D           Gradient;


        /// <summary>
        /// Non-null exactly while a conversation runs. StartConversation uses it to refuse a second
        /// conversation, and Draw uses it to skip drawing.
        /// </summary>
        private ConversationVM      CurrentConversation = null;
        private PlayConversation    OwnerNode           = null;
        private ScriptPayload       Payload             = ScriptPayload.Empty;
        private GameStateModule     GameState           = null;

        public List<string>         SpeechBuffer        = new List<string>();
        public List<string>         Options             = new List<string>();
        public List<int>            OptionJumps         = new List<int>();

        /// <summary>
        /// Last code returned by the VM. It starts as Exit so that Draw shows neither choices nor
        /// the prompt.
        /// </summary>
        private ConversationVM.ReturnCode State = ConversationVM.ReturnCode.Exit;

        public ConversationModule(GraphicsDevice GraphicsDevice, ContentManager Content)
        {
            this.Content = Content;

            this.Batch = new SpriteBatch(GraphicsDevice);
            this.Font = Content.Load<SpriteFont>("debug");
            this.Frame = Content.Load<Texture2D>("border");
            this.AButton = Content.Load<Texture2D>("a_button");
            this.Gradient = Content.Load<Texture2D>("gradient");
        }

        public override void BeginSimulation()
        {
            this.CurrentConversation = null;
            this.State = ConversationVM.ReturnCode.Exit;

            base.BeginSimulation();
        }

        public void AddSpeechLine(string str)
        {
            this.SpeechBuffer.Add(str);
            // Only the newest four lines are kept, matching the four line heights in the frame
            // Draw lays out. A fifth line drops the oldest.
            if (this.SpeechBuffer.Count > 4)
                this.SpeechBuffer.RemoveAt(0);
        }

        public void ClearSpeechLines()
        {
            this.SpeechBuffer.Clear();
        }

        /// <summary>
        /// Options and OptionJumps are parallel lists: entry i of each describes the same choice,
        /// and MakeChoice relies on that pairing.
        /// </summary>
        public void AddChoice(string str, int Goto)
        {
            this.Options.Add(str);
            this.OptionJumps.Add(Goto);
        }

        public void StartConversation(PlayConversation Node, ScriptPayload Payload)
        {
            // Make sure we're not already running a conversation
            if (this.CurrentConversation != null)
                throw new InvalidProgramException();

            this.OwnerNode = Node;
            this.Payload = Payload;
            this.GameState = this.Sim.GetModule<GameStateModule>();
            // Pushed before the first Advance, so the MakeChoice and WaitForInput cases find this
            // receiver on top of the stack.
            this.GameState.PushReceiver(new ConversationInputReceiver(this));

            // Load the conversation from wherever the string indicates
            Conversation.Conversation Convo = this.Content.Load<Conversation.Conversation>(Node.Conversation);
            this.CurrentConversation = new ConversationVM(this, Convo);

            this.Advance();
        }

        internal void StopWaiting()
        {
            this.Advance();
        }

        internal void MakeChoice(int choice)
        {
            // The lists are cleared before the jump, so choices added during the next run start
            // from empty.
            int JumpTarget = this.OptionJumps[choice];
            this.OptionJumps.Clear();
            this.Options.Clear();

            this.CurrentConversation.Jump(JumpTarget);

            this.Advance();
        }

        private void Advance()
        {
            // Runs the VM and acts on the returned code; return codes other than these three leave
            // everything as it is until the next input.
            this.State = this.CurrentConversation.Run();
            switch (this.State)
            {
                case ConversationVM.ReturnCode.Exit:
                    // The terminal fires after the conversation is cleared and its receiver
                    // popped, so a script reacting to the exit may start another conversation.
                    this.CurrentConversation = null;
                    this.GameState.PopReceiver();
                    this.OwnerNode.OutputTerminals[this.ExitCode].Fire(this.Payload);
                    break;
                case ConversationVM.ReturnCode.MakeChoice:
                    (this.GameState.InputReceiver as ConversationInputReceiver).MakeChoice(this.Options.Count);
                    break;
                case ConversationVM.ReturnCode.WaitForInput:
                    (this.GameState.InputReceiver as ConversationInputReceiver).Wait();
                    break;
            }
        }

        public void Draw(RenderContext RenderContext)
        {
            if (this.CurrentConversation == null)
                return;

            this.Batch.Begin();

            // The frame sits 64 px in from the left, top and right edges, and its height fits four
            // text lines plus a 39 px border at top and bottom.
            this.Batch.BorderExplodeBlit(this.Frame,
                64,
                64,
                DraveTo.Renderer.Constants.VIRTUAL_WIDTH - 128,
                this.Font.LineSpacing * 4 + 39 + 39,
                39,
                39,
                true);

            // 103 is the 64 px frame offset plus the 39 px border, so text starts just inside the
            // frame.
            Vector2 WritingHead = new Vector2(103, 103);

            foreach(string str in this.SpeechBuffer)
            {
                this.Batch.DrawString(this.Font, str, WritingHead, Color.White);
                WritingHead.Y += this.Font.LineSpacing;
            }

            if (this.State == ConversationVM.ReturnCode.MakeChoice)
            {
                // The gradient starts at the frame's bottom edge (64 plus the frame height) and is
                // one line tall per option.
                this.Batch.Draw(this.Gradient,
                    new Rectangle(
                        103,
                        64 + this.Font.LineSpacing * 4 + 39 + 39,
                        DraveTo.Renderer.Constants.VIRTUAL_WIDTH - 128,
                        this.Font.LineSpacing * this.Options.Count),
                    Color.White);

                // Choice text starts five line heights below the first speech line.
                WritingHead.Y = 103 + this.Font.LineSpacing * 5;

                int CurrentChoice = (this.GameState.InputReceiver as ConversationInputReceiver).CurrentChoice;

                for (int i = 0; i < this.Options.Count; i++)
                {
                    // The receiver's current selection is highlighted in red.
                    this.Batch.DrawString(this.Font, this.Options[i], WritingHead, i == CurrentChoice ? Color.Red : Color.White);
                    WritingHead.Y += this.Font.LineSpacing;
                }
            }

            if (this.State == ConversationVM.ReturnCode.WaitForInput)
            {
                // The prompt's centre sits 64+39 px in from the right edge, and its top is at 103
                // plus three line heights, on the fourth speech row.
                this.Batch.Draw(this.AButton,
                    new Vector2(
                        DraveTo.Renderer.Constants.VIRTUAL_WIDTH - 64 - 39 - (this.AButton.Width / 2),
                        64 + this.Font.LineSpacing * 3 + 39),
                    Color.White);
            }

            this.Batch.End();
        }
    }
}
