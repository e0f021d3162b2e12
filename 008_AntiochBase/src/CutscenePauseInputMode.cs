using DraveTo;
using Ralrarex.Data;

namespace Antioch.Base
{
    internal class CutscenePauseInputMode : InputMode
    {
        CutsceneWait WaitNode;
        ScriptPayload Payload;

        internal CutscenePauseInputMode(CutsceneWait Node, ScriptPayload Payload)
        {
            WaitNode = Node;
            this.Payload = Payload;
        }

        #region InputMode Implementation
        public void Update(EventBasedInput Input, Simulation Sim)
        {
            // Fires only on a press of A on pad 0, then pops this mode so input returns to the
            // previous one.
            if (Input.QueryButton(EventBasedInput.Buttons.A, 0).LastEvent == EventBasedInput.EventTypes.Pressed)
            {
                WaitNode.OutputTerminals[0].Fire(Payload, -1);
                Sim.GetModule<GameStateModule>().PopInputMode();
            }
        }
        #endregion
    }

}
