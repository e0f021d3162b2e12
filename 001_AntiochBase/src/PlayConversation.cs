/*
 * Defines a script node that starts a named conversation, plus an editor attribute that gives the
 * node one output per exit point of that conversation. The attribute reads "<Conversation>.conv"
 * from the editor's working directory and compiles it. It then either rebuilds the node's outputs
 * or just renames them. The node itself, when fired on its only input, hands itself and the
 * payload to ConversationModule.
 */
using System;
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Antioch.Base
{
    public class InitializeConversationAttribute : EditorInitializationAttribute
    {
        /// <summary>
        /// Clearing first means the count check in Initialize_EditorLoad always rebuilds the
        /// outputs, unless the conversation has no exit points.
        /// </summary>
        public override void Initialize_NewItem(object Element, EditorStateInterface ESI)
        {
            PlayConversation pc = Element as PlayConversation;
            if (pc == null)
                throw new InvalidProgramException();

            pc.ClearOutputs();
            Initialize_EditorLoad(Element, ESI);
        }

        public override void Initialize_EditorLoad(object Element, EditorStateInterface ESI)
        {
            PlayConversation pc = Element as PlayConversation;
            if (pc == null)
                throw new InvalidProgramException();

            // Any failure, such as a missing file or a compile error, is swallowed, and the
            // outputs are left as they were at that point.
            try
            {
                Conversation.Content.Compiler cc = new Conversation.Content.Compiler();
                string conversation = System.IO.File.ReadAllText(System.IO.Path.Combine(ESI.WorkingDirectory(), pc.Conversation + ".conv"));
                Conversation.Conversation C = cc.Compile(conversation);

                // When the counts already match, the existing terminals are kept and only their
                // info entries are rewritten with the exit point names, in order.
                if (pc.OutputTerminals.Count != C.ExitPoints.Length)
                {
                    pc.ClearOutputs();
                    foreach (string ExitPoint in C.ExitPoints)
                    {
                        pc.AddOutput(ExitPoint, null);
                    }
                }
                else
                {
                    pc.OutputTerminalInfo.Clear();
                    foreach (string ExitPoint in C.ExitPoints)
                    {
                        pc.OutputTerminalInfo.Add(new TerminalInfo(ExitPoint, null));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any property change clears the outputs and rebuilds them from the current conversation
        /// file.
        /// </summary>
        public override void OnPropertyChange(object Element, EditorStateInterface ESI)
        {
            Initialize_NewItem(Element, ESI);
        }
    }

    [Node, Category("Antioch Cutscene"), InitializeConversation]
    public class PlayConversation : ScriptNode, MapElement
    {
        public string Conversation { get; set; }

        public PlayConversation()
        {
            AddInput("Fire", null);
        }

        /// <summary>
        /// Only input 0 ("Fire") starts the conversation.
        /// </summary>
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                ConversationModule cm = Sim.GetModule<ConversationModule>();
                cm.StartConversation(this, Payload);
            }
        }

        /// <summary>
        /// Reports the conversation file as a dependency, but not when no conversation name is set.
        /// </summary>
        public void GatherDependencies(Action<string, string, string> Callback)
        {
            if (!string.IsNullOrEmpty(Conversation))
                Callback(Conversation + ".conv", null, null);
        }
    }
}
