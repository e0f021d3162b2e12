/*
 * Starts the game from the game state module's previous saved game, passing true as the second
 * argument to InitiateGame. It has no output terminal, and it does nothing when the module is
 * missing.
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
    public class ContinueGame : ScriptNode
    {
        #region Constructors

        public ContinueGame() : base()
        {
            this.AddInput("Fire");
        }
        #endregion

        #region Public Methods

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule Module = Sim.GetModule<GameStateModule>();

            if (Module != null)
            {
                // PreviousSavedGame is passed as it stands, without the null check that
                // CanContinue makes.
                Module.InitiateGame(Module.PreviousSavedGame, true);
            }
        }
        #endregion
    }
}
