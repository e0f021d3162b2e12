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
            // Fires only on a press of A on pad 0, after popping this mode so input returns to the
            // previous one and a following wait's mode stays on top.
            if (Input.QueryButton(EventBasedInput.Buttons.A, 0).LastEvent == EventBasedInput.EventTypes.Pressed)
            {
                Sim.GetModule<GameStateModule>().PopInputMode();
                WaitNode.OutputTerminals[0].Fire(Payload, -1);
            }
        }
        #endregion
    }

}
