/*
 * Script node that sets the gravity of the Physics component carried in the payload to the
 * normalized Gravity times GravityForce.
 */
using System;
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DraveTo.Scripts
{
	[Category("Physics")]
	[Node]
	public class SetGravity : ScriptNode
	{
		public Vector2 Gravity { get; set; }
		[ContentSerializerAttribute(Optional = true)]
		public float GravityForce { get; set; }

		public SetGravity()
			: base()
		{
			AddInput("Fire", typeof(Physics));
			Gravity = new Vector2(0, -1);
			// Defaults give (0,-1) * 80 = (0,-80), half the default map gravity.
			GravityForce = 80.0f;
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// Only the direction is kept; a zero vector stays zero, for no gravity.
			if (Gravity.LengthSquared() > 0) Gravity = Vector2.Normalize(Gravity);
			// When the payload carries no Physics component, nothing changes, though Gravity has
			// already been normalized.
			if (Payload.Physics != null)
			{
				Payload.Physics.SetGravity(Gravity * GravityForce);
			}
		}
	}
}
