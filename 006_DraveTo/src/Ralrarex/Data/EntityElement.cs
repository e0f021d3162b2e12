/*
 * Interfaces for an entity's attached elements: one exposes texture alignment, the other hit
 * testing, selection kind, cloning, ownership and lifecycle.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DraveTo;
using System.Drawing.Design;
using Ralrarex.Math;

namespace Ralrarex.Data
{
	public interface AlignableTexture
	{
		TextureAlignment Alignment { get; set; }
	}

	public interface EntityElement
	{
		bool PointInside(Vector2 Point);

		DraveTo.Selection.Types SelectionType();
		EntityElement Clone();

		void SetOwner(EntityRecord Owner);
		void Initialize(EntityRecord Owner, ContentManager Content);
		void Destroy();
	}
}
