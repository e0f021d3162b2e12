/*
 * Script node whose Fire input sets the camera module's destination zoom to this node's Zoom
 * value.
 */
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace Antioch.Base
{
	[DraveTo.Node]
	[DraveTo.Category("Antioch System")]
	public class ZoomCamera : ScriptNode
	{
		public ZoomCamera()
		{
			AddInput("Fire");
		}

		/// <summary>
		/// Passed on unchanged; no range check is made here.
		/// </summary>
		public float Zoom { get; set; }

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			Sim.CameraModule.DestinationZoom = Zoom;
		}
	}
}
