/*
 * Interface for looking up an entry in an untyped collection by string key.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace DraveTo
{
	public interface TweakableCollectionSearch
	{
		object Search(object Collection, string Key);
	}
}
