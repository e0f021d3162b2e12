/*
 * Script node that clears Hidden on the entity its reference resolves to for the payload. Null or
 * non-entity targets are ignored.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo.Scripts
{
	[Category("System")]
	[Node]
	public class Show : ScriptNode
	{
		public Show()
			: base()
		{
			AddInput("Fire");
			// The reference is given no type here, so the entity check happens at fire time.
			AddReference("Entity");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			if (ReferenceTerminals[0].GetTarget(Payload) != null && ReferenceTerminals[0].GetTarget(Payload) is EntityRecord)
			{
				(ReferenceTerminals[0].GetTarget(Payload) as EntityRecord).Hidden = false;
			}
		}
	}
}
