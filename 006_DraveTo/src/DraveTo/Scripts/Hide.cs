using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.ComponentModel;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Category("System")]
    [Node()]
    public class Hide : ScriptNode
    {
        public Hide()
        {
            // Each node should have one "main" input that is always present.
            // This is the "Fire" input.
            AddInput("Fire");

            // Here we add a reference input.  This type can point to any entity.
            AddReference("Entity");

        }

        /// <summary>
        /// Marks the referenced entity hidden. Null targets and targets that are not an
        /// EntityRecord are ignored. Nothing in this node clears Hidden again.
        /// </summary>
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // Always reference through the Terminals
            if (ReferenceTerminals[0].GetTarget(Payload) != null && ReferenceTerminals[0].GetTarget(Payload) is EntityRecord)
            {
                (ReferenceTerminals[0].GetTarget(Payload) as EntityRecord).Hidden = true;
            }
        }
    }
}
