/*
 * Passes a payload from In to Out only when its sender is the GameStateModule's current player.
 * Otherwise it drops the payload, including when that module is absent.
 */
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base
{
    [Node, Category("Antioch System")]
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
            GameStateModule gsm = Sim.GetModule<GameStateModule>();
            if (gsm != null && Payload.SenderRef == gsm.Player)
                OutputTerminals[0].Fire(Payload);
        }
    }
}
