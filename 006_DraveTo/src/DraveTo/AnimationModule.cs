using System.Collections.Generic;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Animation;

namespace DraveTo
{
	/// <summary>
	/// Keeps the list of animated sprites that register on initialize and unregister on destroy,
	/// and updates and draws each enabled one. BeginSimulation empties the list.
	/// </summary>
	public class AnimationModule : Module
	{	
		/// <summary>
		/// Registration order is also update and draw order.
		/// </summary>
		private List<AnimatedSprite> Sprites = new List<AnimatedSprite>();

		public void AddSprite(AnimatedSprite _sprite)
		{
			Sprites.Add(_sprite);
		}

		public void RemoveSprite(AnimatedSprite _sprite)
		{
			Sprites.Remove(_sprite);
		}

		public override void BeginSimulation()
		{
			Sprites.Clear();
		}

		public override void Update(float ElapsedSeconds)
		{
			// Only updates stop; Draw still runs, so animations freeze on their current frame.
			if(Sim.SupressPhysics) return;	// For debugging.

			foreach (AnimatedSprite s in Sprites)
			{
				if (s.Enabled)
					s.Update(ElapsedSeconds);
			}
		}

		public void Draw(RenderContext RenderContext)
		{
			foreach (AnimatedSprite s in Sprites)
			{
				if (s.Enabled)
					s.Draw(RenderContext);
			}
		}
	}
}
