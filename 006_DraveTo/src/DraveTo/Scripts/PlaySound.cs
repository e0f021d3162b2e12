/*
 * Script node in the Sound category with one Play input, no outputs and a Sound name property.
 */
using DraveTo;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Node]
    [Category("Sound")]
    public class PlaySound : ScriptNode
    {
        public string Sound { get; set; }
        public PlaySound()
        {
            AddInput("Play", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
        }
    }
}
