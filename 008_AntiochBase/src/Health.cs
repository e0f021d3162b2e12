using System;
using Microsoft.Xna.Framework.Content;
using DraveTo;
using Ralrarex.Data;

namespace Antioch.Base
{
	/// <summary>
	/// Tracks and changes the health of the entity.
	/// </summary>
	[Component]
	[Category("Antioch System")]
	public class Health : EntityComponent
	{
		//=================================================================================================================
		// Save-able properties.
		//=================================================================================================================
		public int MaxHealth { get; set; }
		public int CurrentHealth { get; set; }

		[ContentSerializer(Optional=true)]
		public bool Vulnerable { get; set; }


		/// <summary>
		/// Default constructor.
		/// </summary>
		public Health()
		{
			AddOutput("OnDeath", null);
			AddOutput("OnHurt", null);
			Vulnerable = true;
		}

		/// <summary>
		/// Delivers damage to the entity and triggers the damage output.
		/// </summary>
		/// <param name="Damage">Amount of damage delivered.</param>
		public virtual void TakeDamage(int Damage)
		{
			// An invulnerable entity ignores damage completely, and neither output fires.
			if (Vulnerable)
			{
				CurrentHealth -= Damage;
				// OnHurt (output 1) fires on every hit, even the killing one. OnDeath (output 0)
				// then fires too. Health is not clamped, so further hits keep firing OnDeath.
				OutputTerminals[1].Fire(ScriptPayload.CreatePayload(Me), -1);
				if (CurrentHealth <= 0) { OutputTerminals[0].Fire(ScriptPayload.CreatePayload(Me), -1); }
			}
		}
	}

	/// <summary>
	/// Delivers damage to a health component.
	/// </summary>
	[Category("Antioch System")]
	[Node]
	public class GiveDamage : ScriptNode
	{
		public int Damage { get; set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public GiveDamage()
		{
			AddInput("Fire", null);
			AddReference("To", null);
		}

		/// <summary>
		/// Handles our input terminal.
		/// </summary>
		/// <param name="InputID">The ID of the input terminal that has been fired.</param>
		/// <param name="Payload">Object sent to us by whomever causes us to go in the first place.</param>
		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// The target comes from the "To" reference. Non-entity targets and entities without
			// Health are ignored.
			EntityRecord Target = ReferenceTerminals[0].GetTarget(Payload) as EntityRecord; // Who do we hurt?
			if (Target == null) { return; }
			
			Health HealthComponent = Target.GetComponent<Health>(); // Get the health object.
			if (HealthComponent != null)
			{
				HealthComponent.TakeDamage(Damage); // Deliver the damage.
			}
		}
	}
}
