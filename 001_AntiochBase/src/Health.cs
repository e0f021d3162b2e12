/*
 * Entity component that subtracts damage from CurrentHealth and fires OnDeath with its owning
 * entity as payload.
 */
namespace Antioch.Base
{
    using DraveTo;

    [Component]
    [Category("Antioch System")]
    public class Health : DraveTo.EntityComponent
    {
        public int MaxHealth { get; set; }
        public int CurrentHealth { get; set; }

        public Health() : base()
        {
            this.AddOutput("OnDeath", null);
        }

        public void TakeDamage(int Damage)
        {
            this.CurrentHealth -= Damage;
            // Fires on every hit that leaves health at zero or below, not only the first such hit.
            if (this.CurrentHealth <= 0)
                this.OutputTerminals[0].Fire(Ralrarex.Data.ScriptPayload.CreatePayload(this.Me));
        }
    }
}
