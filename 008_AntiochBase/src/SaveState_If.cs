/*
 * Script node that compares a named integer in the active save state with Value and fires its Then
 * output (index 0) when the comparison holds and its Else output (index 1) otherwise. A variable
 * that is not yet saved is first added with value 0, so testing an unknown name also adds it to
 * the save. The node reacts the same way to any input ID.
 */
using DraveTo;
using Ralrarex.Data;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    [Node, Category("Save State Variables")]
    public class SaveState_If : ScriptNode
    {
        /* Serialized Fields **************************************************/
        public enum _Condition
        {
            Equal,
            Greater,
            LessThan,
            GreaterEqual,
            LessThanEqual,
            NotEqual
        }

        public _Condition Condition { get; set; }
        public string Variable { get; set; }
        public int    Value { get; set; }


        public SaveState_If()
        {
            AddInput("Fire", null);
            AddOutput("Then", null);
            AddOutput("Else", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // The module's ActiveSaveState holds the Variables dictionary that is read here and
            // may be extended.
            GameStateModule GameState = Sim.GetModule<GameStateModule>();
            bool passed_condition = false;

            // Add variable if it doesn't exist
            if (!GameState.ActiveSaveState.Variables.ContainsKey(Variable))
            {
                // Example: Variable "doors" is absent, Condition is Greater and Value is 0; it is
                // added as 0, 0 > 0 is false, and Else fires.
                GameState.ActiveSaveState.Variables.Add(Variable, 0);
            }

            // Each condition compares with the stored value on the left, e.g. LessThan with stored
            // 3 and Value 5 passes because 3 < 5; an unlisted value leaves passed_condition false
            // and takes Else.
            switch (Condition)
            {
                case _Condition.Equal:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] == Value;
                    break;
                case _Condition.Greater:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] > Value;
                    break;
                case _Condition.GreaterEqual:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] >= Value;
                    break;
                case _Condition.LessThan:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] < Value;
                    break;
                case _Condition.LessThanEqual:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] <= Value;
                    break;
                case _Condition.NotEqual:
                    passed_condition = GameState.ActiveSaveState.Variables[Variable] != Value;
                    break;
            }

            if (passed_condition)
            {
                OutputTerminals[0].Fire(Payload);
            }
            else
            {
                OutputTerminals[1].Fire(Payload);
            }
        }
    }
}
