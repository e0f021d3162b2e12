/*
 * Turns autosave on by setting the game state module's AutosaveEnabled flag whenever the "Fire"
 * input is triggered. The input ID and payload are ignored, and the node has no output terminal to
 * fire onward.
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
    public class EnableAutosave : ScriptNode
    {
        #region Constructors

        public EnableAutosave() : base()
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
                Module.AutosaveEnabled = true;
            }
        }
        #endregion
    }
}
