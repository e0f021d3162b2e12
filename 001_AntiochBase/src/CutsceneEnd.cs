/*
 * Script node that ends a cutscene: it re-enables physics, pops the top input receiver when a game
 * state module exists, then fires Next with the same payload. It expects the receiver pushed by
 * CutsceneBegin to still be on top.
 */
using Ralrarex.Data;

namespace Antioch.Base
{
    using DraveTo;

    [Node]
    [Category("Antioch Cutscene")]
    public class CutsceneEnd : ScriptNode
    {
        public CutsceneEnd()
            : base()
        {
            this.AddInput("Fire", null);
            this.AddOutput("Next", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                // Fire!
                Sim.SupressPhysics = false;
                GameStateModule gsm = Sim.GetModule<GameStateModule>();
                if(gsm != null)
                    gsm.PopReceiver();

                this.OutputTerminals[0].Fire(Payload);
            }
        }
    }
}
