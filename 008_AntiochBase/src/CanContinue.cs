/*
 * Passes the incoming payload on to the "Out" terminal only when a game state module exists and
 * holds a previous saved game. Otherwise the node does nothing, so anything wired after it runs
 * only when there is a save to continue.
 */
namespace Antioch.Base
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Ralrarex.Data;
    using DraveTo;

    [Node]
    [Category("Antioch System")]
    public class CanContinue : ScriptNode
    {
        #region Constructors

        public CanContinue() : base()
        {
            this.AddInput("Fire");
            this.AddOutput("Out");
        }
        #endregion

        #region Public Methods

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule Module = Sim.GetModule<GameStateModule>();

            if (Module != null)
                if (Module.PreviousSavedGame != null)
                    OutputTerminals[0].Fire(Payload);
        }
        #endregion
    }
}
