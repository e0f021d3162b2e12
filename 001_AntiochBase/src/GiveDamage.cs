/*
 * Script node that resolves its To reference against the payload and, when the target is an entity
 * with a Health component, applies Damage to it. A missing target or component is ignored.
 */
namespace Antioch.Base
{
    using Ralrarex.Data;
    using DraveTo;

    [Category("Antioch System")]
    [Node]
    public class GiveDamage : ScriptNode
    {
        public int Damage
        {
            get;
            set;
        }

        public GiveDamage()
            : base()
        {
            this.AddInput("Fire", null);
            this.AddReference("To", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            EntityRecord Target = this.ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;

            if (Target == null) return;

            Health HealthComponent = Target.GetComponent<Health>();

            if(HealthComponent != null)
                HealthComponent.TakeDamage(this.Damage);
        }
    }
}
