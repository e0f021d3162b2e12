/*
 * Turns imported conversation text into a compiled Conversation object by handing it to a new
 * Compiler.
 */
using Microsoft.Xna.Framework.Content.Pipeline;

namespace Conversation.Pipeline
{
    public class ConversationProcessor : ContentProcessor<string, global::Conversation.Conversation>
    {
        public override global::Conversation.Conversation Process(string input, ContentProcessorContext context)
        {
            return new Compiler().Compile(input);
        }

    }
}
