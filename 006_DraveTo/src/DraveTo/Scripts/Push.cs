/*
 * Script node that applies a one-off linear impulse, equal to Direction, to the referenced
 * entity's physics body at the body's position.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo.Scripts
{
	[Category("Physics")]
	[Node]
	public class Push : ScriptNode
	{
		public Push()
			: base()
		{
			AddInput("Fire", typeof(Physics));
			AddReference("Entity", typeof(EntityRecord));
			// Direction is not normalized; its length is the impulse size, so the default gives 1
			// along +x.
			Direction = new Vector2(1.0f, 0);
		}

		public Vector2 Direction { get; set; }

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			var Entity = ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;
			// Entities without a Physics component or body are ignored.
			if (Entity == null)
				return;
			Physics PhysicsComponent = Entity.GetComponent<Physics>();

			if (PhysicsComponent != null && PhysicsComponent.PhysicsBody != null)
				PhysicsComponent.PhysicsBody.ApplyLinearImpulse(Direction, PhysicsComponent.PhysicsBody.Position);
		}
	}
}
