// Stand-in for the engine's missing renderer, kept plain as the graphics stand-in draws nothing:
// sprites go to the SpriteBatch; lines, strips and polygons draw nothing.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Data;

namespace Ralrarex.Renderer
{
    /// <summary>
    /// Draws in world coordinates through the camera of the open scene. Textured sprites and the
    /// background go to a SpriteBatch as screen rectangles, untinted; lines, strips and textured
    /// polygons need a vertex pipeline the graphics stand-in lacks, so they draw nothing.
    /// </summary>
    public class Renderer
    {
        private SpriteBatch SpriteBatch;
        private DraveTo.Renderer.Camera Camera;

        public Renderer(GraphicsDevice Device, ContentManager Content)
        {
            SpriteBatch = new SpriteBatch(Device);
        }

        public void BeginScene(DraveTo.Renderer.Camera Camera)
        {
            this.Camera = Camera;
            SpriteBatch.Begin();
        }

        public void EndScene()
        {
            SpriteBatch.End();
            Camera = null;
        }

        /// <summary>
        /// Ends the open scene, if any, after a failed frame.
        /// </summary>
        public void ForceEndAll()
        {
            if (Camera != null)
                EndScene();
        }

        public void DrawFullScreenQuad(Texture2D Texture, Vector2 Scale)
        {
            SpriteBatch.Draw(Texture, new Rectangle(0, 0, (int)Camera.viewportDimensions.X, (int)Camera.viewportDimensions.Y), Color.White);
        }

        /// <summary>
        /// Position is taken through M; Size is in world units.
        /// </summary>
        public void DrawSprite(Matrix M, Texture2D Texture, Vector4 Color, Vector2 Position, Vector2 Size, float Angle, bool Flip, bool Additive)
        {
            if (Texture == null)
                return;
            Vector2 Centre = Camera.Project(Vector2.Transform(Position, M));
            Vector2 Pixels = Size * Camera.zoom;
            SpriteBatch.Draw(Texture, new Rectangle((int)(Centre.X - Pixels.X / 2), (int)(Centre.Y - Pixels.Y / 2), (int)Pixels.X, (int)Pixels.Y), Microsoft.Xna.Framework.Color.White);
        }

        public void DrawOrientedSprite(Matrix M, Texture2D Texture, Vector4 Color, Vector2 Position, Vector2 Orientation)
        {
        }

        public void DrawSpriteOutline(Matrix M, Texture2D Texture, Vector4 Color, Vector2 Position, Vector2 Size, float Angle, float Width)
        {
        }

        public void DrawLine(Matrix M, Texture2D Texture, Vector2 A, Vector2 B, Vector4 Color, float Width)
        {
        }

        public void DrawElementLine(Matrix M, Texture2D Texture, Vector4 Color, VertexPositionTexture[] Quad)
        {
        }

        public void DrawSpline(Matrix M, Texture2D Texture, Vector4 Color, VertexPositionTexture[] Strip, int Segments)
        {
        }

        public void TexturedRuntimePolygon(Matrix M, RuntimePolygon Polygon, Texture2D Texture, TextureAlignment Alignment)
        {
        }
    }
}
