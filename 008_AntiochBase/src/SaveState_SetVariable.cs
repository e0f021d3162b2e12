/*
 * Script node with one Fire input and one Relay output. When fired, it writes Value under Variable
 * in the active save state, adding the entry if it is missing or overwriting it otherwise. It then
 * relays the payload, so downstream nodes see the new value.
 */
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base
{
    [Node]
    [Category("Save State Variables")]
    public class SaveState_SetVariable : ScriptNode
    {
        public string Variable { get; set; }
        public int Value { get; set; }

        public SaveState_SetVariable()
        {
            AddInput("Fire", null);
            AddOutput("Relay", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule Module = Sim.GetModule<GameStateModule>();

            if (Module.ActiveSaveState.Variables.ContainsKey(Variable))
            {
                Module.ActiveSaveState.Variables[Variable] = Value;
            }
            else
            {
                Module.ActiveSaveState.Variables.Add(Variable, Value);
            }

            OutputTerminals[0].Fire(Payload, -1);
        }
    }
}
