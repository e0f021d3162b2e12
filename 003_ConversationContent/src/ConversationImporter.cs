/*
 * Reads a .conv file as raw text and hands it to the conversation processor registered as its
 * default; no parsing happens here.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace Conversation.Content
{
    [ContentImporter(".conv", DisplayName = "Ralrarex Conversation Importer", DefaultProcessor = "Ralrarex Conversation Processor")]
    public class ConversationImporter : ContentImporter<string>
    {
        public override string Import(string filename, ContentImporterContext context)
        {
            return System.IO.File.ReadAllText(filename);
        }
    }
}
