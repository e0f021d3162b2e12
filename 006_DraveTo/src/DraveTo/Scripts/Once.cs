/*
 * Once passes its first signal from In to Out and ignores every later one. HasFired is per
 * instance, and nothing here resets it.
 */
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;


namespace DraveTo.Scripts
{
    [Node]
    [Category("System")]
    public class Once : ScriptNode
    {
        bool HasFired;

        public Once()
        {
            AddInput("In", null);
            AddOutput("Out", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (HasFired) return;
            HasFired = true;
            OutputTerminals[0].Fire(Payload);
        }
    }
}
