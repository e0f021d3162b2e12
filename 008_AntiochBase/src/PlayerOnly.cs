/*
 * Passes a signal from In to Out only when the payload's sender is the GameStateModule's player;
 * without that module, or from any other sender, the signal stops here.
 */
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;

namespace Antioch.Base
{
    [Node]
    [Category("Antioch System")]
    public class PlayerOnly : ScriptNode
    {
        public PlayerOnly()
            : base()
        {
            AddInput("In", null);
            AddOutput("Out", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule GSM = Sim.GetModule<GameStateModule>();
            if (GSM == null)
                return;
            if (Payload.SenderRef == GSM.Player)
            {
                OutputTerminals[0].Fire(Payload);
            }
        }
    }
}
