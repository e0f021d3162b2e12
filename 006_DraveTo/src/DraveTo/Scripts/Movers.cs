/*
 * Script nodes that move an entity to a waypoint. MoveEntity passes itself and the payload to the
 * simulation's physics module, while TeleportEntity sets the position at once and then relays.
 */
using Ralrarex.Data;

namespace DraveTo.Scripts
{
	[Category("Physics"), Node, Description("Move an entity to a waypoint.")]
	public class MoveEntity : ScriptNode
	{
		public float Speed { get; set; }

		public MoveEntity()
		{
			AddInput("Fire");
			AddReference("Entity", typeof(EntityRecord));
			AddReference("Waypoint", typeof(Waypoint));
			AddOutput("Began");
			AddOutput("Arrived");
			Speed = 16.0f;
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			Sim.GetModule<PhysicsModule>().AddMover(this, Payload);
		}

	}

	[Category("Physics"), Node]
	public class TeleportEntity : ScriptNode
	{
		public TeleportEntity()
		{
			AddInput("Fire");
			AddReference("Entity", typeof(EntityRecord));
			AddReference("Waypoint", typeof(Waypoint));
			AddOutput("Relay");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// An unwired reference returns the payload's sender, so with no entity linked it is
			// the sending entity that is moved.
			var EntityRef = ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;
			var WaypointRef = ReferenceTerminals[1].GetTarget(Payload) as Waypoint;

			if (EntityRef != null && WaypointRef != null)
			{
				EntityRef.Position = WaypointRef.Position;
				var physics = EntityRef.GetComponent<Physics>();
				if (physics != null && physics.PhysicsBody != null)
				{
					physics.PhysicsBody.Position = WaypointRef.Position;
				}
			}

			// The relay fires even when either reference is missing or of the wrong type.
			OutputTerminals[0].Fire(Payload);
		}
	}
}
