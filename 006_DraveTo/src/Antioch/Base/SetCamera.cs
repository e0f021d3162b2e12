/*
 * Script node whose Fire input points the camera module's focus at the entity its first reference
 * resolves to for the payload.
 */
using Ralrarex.Data;

namespace Antioch.Base
{
	[DraveTo.Category("Antioch System")]
	[DraveTo.Node]
	public class SetCamera : ScriptNode
	{
		public SetCamera()
		{
			AddReference("Camera", typeof(EntityRecord));
			AddInput("Fire");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// A target that is not an EntityRecord becomes null through the cast, and Focus is set
			// to null.
			Sim.CameraModule.Focus = ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;
		}
	}
}
