using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Input;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Ralrarex.Path;
using Ralrarex.Xml;

namespace DraveTo
{
	/// <summary>
	/// Looks up an entry in a collection by a search string.
	/// </summary>
	public interface TweakableCollectionSearch
	{
		object Search(object Collection, string str);
	}
}
