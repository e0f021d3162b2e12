/*
 * Script node that starts a cutscene: it suspends physics, pushes a CutsceneInputReceiver when a
 * game state module exists, then fires Next with the same payload.
 */
using Ralrarex.Data;

namespace Antioch.Base
{
    using DraveTo;

    [Category("Antioch Cutscene")]
    [Node]
    public class CutsceneBegin : ScriptNode
    {
        public CutsceneBegin()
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
                Sim.SupressPhysics = true;
                GameStateModule gsm = Sim.GetModule<GameStateModule>();
                if (gsm != null)
                    gsm.PushReceiver(new CutsceneInputReceiver());

                this.OutputTerminals[0].Fire(Payload);
            }
        }
    }
}
