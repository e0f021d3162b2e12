/*
 * Script node that asks the GameStateModule to begin switching to MapName when its single input
 * fires, passing along NodeToFire, which content data may leave out. It throws
 * InvalidOperationException when no GameStateModule is registered.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    [Node, Category("Antioch System")]
    public class ChangeMap : ScriptNode
    {
        public string MapName { get; set; }
        [ContentSerializer(Optional=true)]
        public string NodeToFire { get; set; }

        public ChangeMap()
        {
            AddInput("Fire", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                GameStateModule gsmodule = Sim.GetModule<GameStateModule>();
                if (gsmodule == null) throw new InvalidOperationException();
                gsmodule.BeginChangeMap(MapName, NodeToFire);
            }
        }

        
    }
}
