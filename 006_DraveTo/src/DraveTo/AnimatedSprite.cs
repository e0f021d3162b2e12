/*
 * Draws an entity with frames from a named animation set and steps through them over time.
 * _Initialize registers the sprite with the simulation's AnimationModule, which then calls Update
 * and Draw for it while it is enabled, and loads the set named by Animation through the
 * ContentManager. Play and HotPlay pick the current animation by name and restart the
 * AnimationPlayer with its rate and frame count. Draw asks the player for a frame index and draws
 * that texture at the owner's position and angle. _Initialize must run before Play or HotPlay,
 * since they read AnimationSet.
 */
using System;
using System.Linq;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Animation;

namespace DraveTo
{
	[Category("Draw")]
	[Component]
	public class AnimatedSprite : EntityComponent, MapElement
	{
		/// <summary>
		/// Content name of the AnimationSetData; GatherDependencies also reports it with ".xml"
		/// appended.
		/// </summary>
		public string Animation { get; set; }
		public Vector2 Dimensions { get; set; }

		[ContentSerializerIgnore]
		AnimationSet AnimationSet;
		[ContentSerializerIgnore]
		Ralrarex.Animation.Animation CurrentAnimation;
		[ContentSerializerIgnore]
		AnimationPlayer AnimationPlayer;
	
		[ContentSerializer(Optional=true)]
		public bool FlipAnimation { get; set; }
		
		public AnimatedSprite()
		{
			FlipAnimation = false;
		}

		public override void _Initialize(ContentManager Content)
		{
			var Module = Sim.GetModule<AnimationModule>();
			// Throws when the simulation has no AnimationModule, both here and in _Destroy.
			if (Module == null)
				throw new InvalidOperationException();
			Module.AddSprite(this);

			AnimationPlayer = new AnimationPlayer();
			AnimationSet = new AnimationSet(Content.Load<AnimationSetData>(Animation), Content);

			base._Initialize(Content);
		}

		public override void _Destroy()
		{
			var Module = Sim.GetModule<AnimationModule>();
			if (Module == null)
				throw new InvalidOperationException();
			Module.RemoveSprite(this);

			base._Destroy();
		}

		public void Draw(RenderContext Renderer)
		{
			if (CurrentAnimation == null)
				return;

			int Frame = AnimationPlayer.GetFrame();
			if (Frame < 0 || Frame >= CurrentAnimation.Frames.Count)	// Sometimes the content manager screws things up and
				return;													// leaves us empty handed.

			// Facing left inverts FlipAnimation: with FlipAnimation false, the sprite is mirrored
			// only while facing left.
			Renderer.DrawSprite(
				CurrentAnimation.Frames[Frame],
				Me.Position,
				Dimensions,
				Me.Angle,
				Me.Facing == Facings.Left ? !FlipAnimation : FlipAnimation,
				false);
		}

		public void Update(float ElapsedSeconds)
		{
			AnimationPlayer.Update(ElapsedSeconds);
		}

		public void Play(string AnimationName, bool Loop)
		{
			// An unknown name clears CurrentAnimation, so Draw shows nothing, and the player is
			// not restarted.
			if (!AnimationSet.Animations.ContainsKey(AnimationName))
			{
				CurrentAnimation = null;
				return;
			}
			else
			{
				CurrentAnimation = AnimationSet.Animations[AnimationName];
			}

			AnimationPlayer.Play(CurrentAnimation.Rate, CurrentAnimation.Frames.Count, Loop);
		}

		public void HotPlay(string AnimationName)
		{
			if (!AnimationSet.Animations.ContainsKey(AnimationName))
			{
				CurrentAnimation = null;
				return;
			}
			else
			{
				CurrentAnimation = AnimationSet.Animations[AnimationName];
			}

			// Unlike Play, HotPlay always loops.
			AnimationPlayer.HotPlay(CurrentAnimation.Rate, CurrentAnimation.Frames.Count, true);
		}

		public void GatherDependencies(Action<string, string, string> Callback)
		{
			if (!String.IsNullOrEmpty(Animation))
			{
				Callback(Animation + ".xml", "XmlImporter", "PassThroughProcessor");
			}
		}
	}
}
