using Microsoft.Xna.Framework.Input;

using DraveTo;
using Ralrarex.Data;

namespace Antioch.Base
{
    /// <summary>
    /// CutsceneBegin accepts a signal on Fire and then takes control of the game away from the player.
    /// The Sim will pause physics but continue running
    /// </summary>
    [Node]
    [Category("Antioch Cutscene")]
    public class CutsceneBegin : ScriptNode
    {
        public CutsceneBegin()
            : base()
        {
            AddInput("Fire", null);
            AddOutput("Next", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                // Physics stays off until a CutsceneEnd node runs. The input mode pushed here is
                // popped there, so each Begin needs exactly one End.
                Sim.SupressPhysics = true;
                GameStateModule GSM = Sim.GetModule<GameStateModule>();
                if (GSM != null)
                {
                    GSM.PushInputMode(new NullInputMode());
                }
              
                OutputTerminals[0].Fire(Payload);
            }
        }
    }

    /// <summary>
    /// CutsceneEnd accepts a signal on Fire and then releases control of the game back to the player.
    /// The Sim will begin physics but continue running
    /// </summary>
    [Node]
    [Category("Antioch Cutscene")]
    public class CutsceneEnd : ScriptNode
    {
        public CutsceneEnd()
            : base()
        {
            AddInput("Fire", null);
            AddOutput("Next", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                // It pops whatever input mode is on top, so it should follow the CutsceneBegin
                // that pushed one, with no other modes left open between them.
                Sim.SupressPhysics = false;
                GameStateModule GSM = Sim.GetModule<GameStateModule>();
                if (GSM != null)
                {
                    GSM.PopInputMode();
                }
                
                OutputTerminals[0].Fire(Payload);
            }
        }
    }

    /// <summary>
    /// CutsceneWait accepts a signal on Fire and then waits for the user to press A
    /// </summary>
    [Node]
    [Category("Antioch Cutscene")]
    public class CutsceneWait : ScriptNode
    {
        public CutsceneWait()
            : base()
        {
            AddInput("Fire", null);
            AddOutput("Next", null);
        }

        /// <summary>
        /// Nothing fires Next from here; the pushed CutscenePauseInputMode is given this node and
        /// the payload so it can carry on once A is pressed.
        /// </summary>
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                GameStateModule GSM = Sim.GetModule<GameStateModule>();
                if (GSM != null)
                {
                    GSM.PushInputMode(new CutscenePauseInputMode(this, Payload));
                }
            }
        }
    }
}
