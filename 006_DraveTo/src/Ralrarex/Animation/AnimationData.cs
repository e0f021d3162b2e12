/*
 * Builds runtime animations from loaded data. Each Animation loads every frame texture by name
 * through the ContentManager and keeps its rate, and an AnimationSet maps names to these
 * Animations.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.Animation
{
	public class Animation
	{
		/// <summary>
		/// Handed unchanged to AnimationPlayer, together with the frame count.
		/// </summary>
		public int Rate;
		public List<Texture2D> Frames = new List<Texture2D>();

		public Animation(AnimationData AnimData, ContentManager Content)
		{
			Rate = AnimData.Rate;
			foreach (string FrameName in AnimData.Frames)
			{
				Frames.Add(Content.Load<Texture2D>(FrameName));
			}
		}
	}

	public class AnimationSet
	{
		public Dictionary<string, Animation> Animations = new Dictionary<string, Animation>();

		public AnimationSet(AnimationSetData AnimSetData, ContentManager Content)
		{
			foreach (KeyValuePair<string, AnimationData> Entry in AnimSetData.Animations)
			{
				Animations[Entry.Key] = new Animation(Entry.Value, Content);
			}
		}
	}
}
