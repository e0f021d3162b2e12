/*
 * Serializable data for animations: a set maps each name to an AnimationData holding a frame list
 * and a rate. Both constructors leave the fields null or zero.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Renderer;
using System.Drawing.Design;

namespace Ralrarex.Animation
{
	public class AnimationData
	{
		public int Rate;
		public List<string> Frames;

		public AnimationData()
		{

		}
	}

	public class AnimationSetData
	{
		public Dictionary<string, AnimationData> Animations;

		public AnimationSetData()
		{
		}
	}
}
