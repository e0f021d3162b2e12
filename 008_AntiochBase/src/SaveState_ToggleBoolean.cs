/*
 * Script node that flips a save-state variable as a 0/1 flag when fired, then relays the payload
 * on its only output.
 */
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base
{
    [Node]
    [Category("Save State Variables")]
    public class SaveState_ToggleBoolean : ScriptNode
    {
        public string Variable { get; set; }

        public SaveState_ToggleBoolean()
        {
            AddInput("Fire", null);
            AddOutput("Relay", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule Module = Sim.GetModule<GameStateModule>();
            if (Module.ActiveSaveState.Variables.ContainsKey(Variable))
            {
                // Only 0 becomes 1; any other value, such as 5, becomes 0. A missing variable is
                // added as 1, as if it had been 0.
                if (Module.ActiveSaveState.Variables[Variable] == 0)
                    Module.ActiveSaveState.Variables[Variable] = 1;
                else
                    Module.ActiveSaveState.Variables[Variable] = 0;
            }
            else
            {
                Module.ActiveSaveState.Variables.Add(Variable, 1);
            }

            OutputTerminals[0].Fire(Payload, -1);
        }
    }
}
