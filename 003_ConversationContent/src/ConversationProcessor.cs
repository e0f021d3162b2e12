/*
 * Compiles imported script text into a Conversation using a new Compiler on each call, so label,
 * string and exit tables never carry over between files.
 */
using System;
using Irony.Ast;
using Irony.Parsing;

using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline;

using TInput = System.String;

namespace Conversation.Content
{
    [ContentProcessor(DisplayName = "Ralrarex Conversation Processor")]
    public class ConversationProcessor : ContentProcessor<TInput, Conversation>
    {
        public override Conversation Process(string input, ContentProcessorContext context)
        {
            return new Compiler().Compile(input);
        }
    }
}
