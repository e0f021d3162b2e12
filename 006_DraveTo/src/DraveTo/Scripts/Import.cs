/*
 * Script node that, on its first input, imports the map named MapName at the node's position
 * through the simulation's default element handler. The MapData it gets back is not used.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo.Scripts
{
	[Node, Category("System")]
	public class Import : ScriptNode
	{
		public Import()
			: base()
		{
			AddInput("Fire");
		}

		public string MapName { get; set; }

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			if (InputID == 0)		// We ignore all other inputs because we don't care.
			{
				MapData Map;
				Sim.ImportMap(out Map, MapName, Position, false, Sim.DefaultElementHandler);
			}
		}
	}
}
