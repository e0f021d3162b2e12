/*
 * Module is the base for simulation add-ons: it holds a Sim reference plus empty virtual hooks for
 * per-frame update, simulation start and end, and chunk effects, which subclasses override.
 * DebugModule builds a SpriteBatch and loads a debug font in its constructor, so a graphics device
 * and a content manager must be available when it is created.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Renderer;

namespace DraveTo
{
    public class Module
    {
        public Simulation Sim;

        public virtual void Update(float ElapsedSeconds)
        {
        }

        public virtual void BeginSimulation()
        {
        }
        public virtual void EndSimulation()
        {
        }

        public virtual void EffectChunk(Ralrarex.Data.Chunk Chunk, Ralrarex.Data.EntityRecord Entity)
        {
        }
    }

    public class DebugModule : Module
    {
        SpriteBatch Batch;
        SpriteFont Font;
        public DebugModule(GraphicsDevice GraphicsDevice, ContentManager Content)
        {
            Batch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Engine.Content/debug");
        }
        public override void EndSimulation()
        {
        }

        public void Draw(RenderContext RenderContext)
        {
        }
    }
}
