/*
 * Script node that flips Hidden on the referenced entity each time it fires, so two fires restore
 * the starting state. Non-entity targets are ignored.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo.Scripts
{
	[Category("System")]
	[Node]
	public class ToggleVisibility : ScriptNode
	{
		public ToggleVisibility()
			: base()
		{
			AddInput("Fire");
			AddReference("Entity");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			var Target = ReferenceTerminals[0].GetTarget(Payload);
			if (Target != null && Target is EntityRecord)
			{
				EntityRecord Ent = (Target as EntityRecord);
				Ent.Hidden = !Ent.Hidden;
			}
		}
	}
}
