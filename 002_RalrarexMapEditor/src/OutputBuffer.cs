/*
 * Collects messages in memory, and each one is stored with a CRLF line ending appended.
 */
using System.Collections.Generic;

namespace Ralrarex.MapEditor
{
    public class OutputBuffer
    {
        internal List<string> Messages = new List<string>();

        public void Output(string message)
        {
            Messages.Add(message + "\r\n");
        }
    }
}
