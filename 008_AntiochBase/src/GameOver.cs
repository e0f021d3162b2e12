/*
 * Script node with a Fire input that tells the GameStateModule to run its game-over handling; any
 * InputID triggers it, and the call is skipped quietly when the module is absent.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DraveTo;
using Ralrarex.Math;

namespace Antioch.Base
{
    [Node, Category("Antioch System")]
    public class GameOver : ScriptNode
    {
        public GameOver() : base()
        {
            AddInput("Fire", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule gamestate = Sim.GetModule<GameStateModule>();
            if (gamestate != null) gamestate.Gameover();
        }
    }
}
