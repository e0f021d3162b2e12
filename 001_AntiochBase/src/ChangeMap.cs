/*
 * Script node whose single input asks the game state module to switch to MapName and then fire
 * NodeToFire; it throws if no game state module is registered.
 */
using System;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    using DraveTo;

    [Node]
    [Category("Antioch System")]
    public class ChangeMap : ScriptNode
    {
        public string MapName { get; set; }

        /// <summary>
        /// May be absent from the serialized data, in which case the null value is passed through
        /// unchanged.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string NodeToFire { get; set; }

        public ChangeMap()
            : base()
        {
            this.AddInput("Fire", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // 0 is the "Fire" input, the only one the constructor adds.
            if (InputID == 0)
            {
                // Fire!

                GameStateModule gsm = Sim.GetModule<GameStateModule>();
                if (gsm == null)
                    throw new InvalidOperationException();

                gsm.BeginChangeMap(this.MapName, this.NodeToFire);
            }
        }
    }
}
