/*
 * Script nodes that swap textures. ChangeTexture applies its own texture ID to one referenced
 * texturable, and ChangeTextureWithinEntity replaces one texture ID with another on every element
 * of an entity whose ID matches.
 */
using Ralrarex.Data;

namespace DraveTo.Scripts
{
	[Category("System"), Node]
	public class ChangeTexture : ScriptNode, TexturedObject
	{
		public string Texture { get; set; }

		public ChangeTexture()
		{
			AddInput("Fire");
			AddReference("Texturable", typeof(TexturedObject));
			AddOutput("Relay");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// An unwired reference falls back to the payload's sender. A target that is not a
			// TexturedObject is skipped, but the relay still fires.
			var TargetRef = ReferenceTerminals[0].GetTarget(Payload) as TexturedObject;

			if (TargetRef != null)
			{
				TargetRef.SetTexture(Texture, Sim.EpisodeContent.GetTexture(Texture));
			}

			OutputTerminals[0].Fire(Payload);
		}


		/// <summary>
		/// Lets this node itself act as a texture target; only the ID is kept.
		/// </summary>
		public void SetTexture(string ID, Microsoft.Xna.Framework.Graphics.Texture2D Texture)
		{
			this.Texture = ID;
		}
	}

	[Category("System"), Node]
	public class ChangeTextureWithinEntity : ScriptNode
	{
		public string Texture { get; set; }
		public string ChangeTo { get; set; }

		public ChangeTextureWithinEntity()
		{
			AddInput("Fire");
			AddReference("Entity", typeof(EntityRecord));
			AddOutput("Relay");
		}

		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			var texture = Sim.EpisodeContent.GetTexture(ChangeTo);

			// A ChangeTo texture that cannot be found ends the firing here, before the relay.
			if (texture == null)
				return;

			//Get entity ref:
			
			var Entity = ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;

			if (Entity != null)
			{
				foreach (var Element in Entity.AttachedElements)
				{
					if (Element is TexturedObject && (Element as TexturedObject).Texture == Texture)
					{
						(Element as TexturedObject).SetTexture(ChangeTo, texture);
					}
				}
			}				
		
			OutputTerminals[0].Fire(Payload);
		}
	}
}
