/*
 * Enable and Disable resolve their single reference against the incoming payload. If the target is
 * a script node they switch its active state, and then they pass the signal on.
 */
using DraveTo;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Category("System")]
    [Node]
    public class Enable : ScriptNode
    {
        public Enable()
        {
            AddInput("Fire", null);
            AddReference("Node", null);
            AddOutput("Relay", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // A target that is not a ScriptNode, including null, is skipped, but the Relay output
            // still fires.
            var Target = ReferenceTerminals[0].GetTarget(Payload);
            if (Target is Ralrarex.Data.ScriptNode) (Target as Ralrarex.Data.ScriptNode).SetActive(true);
            OutputTerminals[0].Fire(Payload);
        }

    }

    [Category("System")]
    [Node]
    public class Disable : ScriptNode
    {
        public Disable()
        {
            AddInput("Fire", null);
            AddReference("Node", null);
            AddOutput("Relay", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            var Target = ReferenceTerminals[0].GetTarget(Payload);
            if (Target is Ralrarex.Data.ScriptNode) (Target as Ralrarex.Data.ScriptNode).SetActive(false);
            OutputTerminals[0].Fire(Payload);
        }
    }
}
