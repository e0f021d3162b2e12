// Stand-in for the XNA Framework (graphics): a sprite batch that draws nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// All bodies are empty, so nothing is drawn, and unlike XNA, Draw outside Begin and End never
    /// throws.
    /// </summary>
    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Dispose()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }
    }
}
