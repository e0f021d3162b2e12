/*
 * Keeps the saved player health in step with damage taken.
 */
namespace Antioch.Base
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Ralrarex.Data;
    using DraveTo;
    using Ralrarex.Math;

    [Component]
    [Category("Antioch System")]
    public class PlayerHealth : Health
    {
        #region Methods

        public override void TakeDamage(int Damage)
        {
            base.TakeDamage(Damage);

            GameStateModule GSM = Sim.GetModule<GameStateModule>();
            // This is skipped when there is no module or no active save state.
            if (GSM != null && GSM.ActiveSaveState != null)
                GSM.ActiveSaveState.PlayerHealth = this.CurrentHealth;
        }
        #endregion
    }
}
