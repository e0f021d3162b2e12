/*
 * Script node that sets the game state module to GameOver, which also resets the state duration.
 * Without the module it does nothing.
 */
namespace Antioch.Base
{
    using Ralrarex.Data;

    using DraveTo;

    [Node]
    [Category("Antioch System")]
    public class GameOver : ScriptNode
    {
        public GameOver()
            : base()
        {
            this.AddInput("Fire", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            GameStateModule gsm = Sim.GetModule<GameStateModule>();

            if (gsm != null)
                gsm.State = GameStateModule.States.GameOver;
        }
    }
}
