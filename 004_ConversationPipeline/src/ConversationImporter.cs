/*
 * Reads a conversation source file into one string, leaving all parsing to a later pipeline stage.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using System.IO;

namespace Conversation.Pipeline
{
    public class ConversationImporter : ContentImporter<string>
    {
        public override string Import(string filename, ContentImporterContext context)
        {
            return File.ReadAllText(filename);
        }
    }
}
