/*
 * SpriteBatch helpers that draw a stretchable frame from one texture. Corners are copied once, and
 * the edges and optional center are filled by repeating the matching texture strips rather than
 * stretching them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.SpriteBatchExtensions
{
	public static class DrawBorderExtension
	{
		/// <summary>
		/// Repeats the SW by SH source tile that starts at (SX, SY) across the target, cropping the
		/// last column and row to fit. For W 10 and SW 4, the widths are 4, 4 and 2. SW and SH must
		/// be positive, or the loops never advance.
		/// </summary>
		public static void TileBlit(this SpriteBatch Batch, Texture2D Texture, int X, int Y, int W, int H, int SX, int SY, int SW, int SH)
		{
			int Right = X + W;
			int Bottom = Y + H;

			for (int x = X; x < Right; x += SW)
			{
				int Width = (x + SW > Right) ? Right - x : SW;

				for (int y = Y; y < Bottom; y += SH)
				{
					int Height = (y + SH > Bottom) ? Bottom - y : SH;

					Batch.Draw(Texture, new Rectangle(x, y, Width, Height), new Rectangle(SX, SY, Width, Height), Color.White);
				}
			}
		}

		/// <summary>
		/// With a 24 by 24 texture and 8 by 8 corners, a 40 by 20 frame gets its top and bottom
		/// edges from three 8-wide tiles each. Each side comes from one tile cropped to 4 tall.
		/// </summary>
		public static void BorderExplodeBlit(this SpriteBatch Batch, Texture2D Texture, int X, int Y, int W, int H, int CornerW, int CornerH, bool DrawCenter)
		{
			int RightOffset = W - CornerW;
			int BottomOffset = H - CornerH;
			int SourceRight = Texture.Width - CornerW;
			int SourceBottom = Texture.Height - CornerH;

			Batch.Draw(Texture, new Rectangle(X, Y, CornerW, CornerH), new Rectangle(0, 0, CornerW, CornerH), Color.White);
			Batch.Draw(Texture, new Rectangle(X + RightOffset, Y, CornerW, CornerH), new Rectangle(SourceRight, 0, CornerW, CornerH), Color.White);
			Batch.Draw(Texture, new Rectangle(X, Y + BottomOffset, CornerW, CornerH), new Rectangle(0, SourceBottom, CornerW, CornerH), Color.White);
			Batch.Draw(Texture, new Rectangle(X + RightOffset, Y + BottomOffset, CornerW, CornerH), new Rectangle(SourceRight, SourceBottom, CornerW, CornerH), Color.White);

			Batch.TileBlit(Texture, X + CornerW, Y, W - CornerW - CornerW, CornerH, CornerW, 0, Texture.Width - CornerW - CornerW, CornerH);
			Batch.TileBlit(Texture, X, Y + CornerH, CornerW, H - CornerH - CornerH, 0, CornerH, CornerW, Texture.Height - CornerH - CornerH);
			Batch.TileBlit(Texture, X + W - CornerW, Y + CornerH, CornerW, H - CornerH - CornerH, Texture.Width - CornerW, CornerH, CornerW, Texture.Height - CornerH - CornerH);
			Batch.TileBlit(Texture, X + CornerW, Y + H - CornerH, W - CornerW - CornerW, CornerH, CornerW, Texture.Height - CornerH, Texture.Width - CornerW - CornerW, CornerH);

			if (DrawCenter)
			{
				Batch.TileBlit(Texture, X + CornerW, Y + CornerH, W - CornerW - CornerW, H - CornerH - CornerH, CornerW, CornerH, Texture.Width - CornerW - CornerW, Texture.Height - CornerH - CornerH);
			}
		}
	}
}
