/*
 * Script node that hands itself and its payload to the CutsceneInputReceiver on top of the input
 * stack. It does nothing when another kind of receiver is on top, and it does not fire Next from
 * here.
 */
using Ralrarex.Data;

namespace Antioch.Base
{
    using DraveTo;

    [Node]
    [Category("Antioch Cutscene")]
    public class CutsceneWait : ScriptNode
    {
        public CutsceneWait()
            : base()
        {
            this.AddInput("Fire", null);
            this.AddOutput("Next", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                GameStateModule gsm = Sim.GetModule<GameStateModule>();
                CutsceneInputReceiver CIR = gsm.InputReceiver as CutsceneInputReceiver;
                if(CIR!=null)
                    CIR.CutsceneWait(this, Payload);
            }
        }
    }
}
