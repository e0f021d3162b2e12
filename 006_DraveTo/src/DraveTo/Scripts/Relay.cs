/*
 * Relay copies each incoming signal to all four outputs, One through Four, in order and with the
 * same payload, whichever input fired.
 */
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;


namespace DraveTo.Scripts
{


    [Node]
    [Category("System")]
    public class Relay : ScriptNode
    {
        public Relay()
        {
            AddInput("Fire", null);
            AddOutput("One", null);
            AddOutput("Two", null);
            AddOutput("Three", null);
            AddOutput("Four", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            foreach (var Terminal in OutputTerminals) Terminal.Fire(Payload);
        }

    }
}
