/*
 * Simulates and draws plasma drops. On each Update, every registered emitter adds to its timer.
 * Once the timer passes Period and the emitter is enabled, the module launches one Box2D circle
 * body and tracks it in ActiveMasses until its lifetime runs out. Expired bodies are deactivated
 * and pooled for reuse. Drawing takes two calls in order: DrawPlasmaBuffer renders the particle
 * ball effect and every "plasma" chunk into an offscreen 512x512 target, then DrawPlasma blends
 * that texture over the screen. EndSimulation empties every list.
 */
using System.Collections.Generic;
using ProjectMercury;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Renderers;
using Box2D.XNA;
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Ralrarex.Renderer;
using DraveTo;
using DraveTo.Renderer;
using System;

namespace Antioch.Base
{
    public class PlasmaModule : Module
    {
        /// <summary>
        /// Supplies the random angle offset for each drop.
        /// </summary>
        System.Random Random = new System.Random();

        public PlasmaModule(GraphicsDeviceManager GraphicsDevice, ContentManager Content)
        {
            this.GraphicsDevice = GraphicsDevice.GraphicsDevice;
            VertexDeclaration = new VertexDeclaration(GraphicsDevice.GraphicsDevice, VertexPositionTexture.VertexElements);

            BlendPlasma = Content.Load<Effect>("Plasma/effect");
            // The offscreen buffer is a fixed 512x512, whatever the backbuffer size.
            RenderTarget = new RenderTarget2D(GraphicsDevice.GraphicsDevice, 512, 512, 1, SurfaceFormat.Bgr32);
            // Effect parameters are looked up once by name and cached, so the draw methods only
            // set their values.
            _position = BlendPlasma.Parameters["Position"];
            _radius = BlendPlasma.Parameters["Radius"];
            _color = BlendPlasma.Parameters["Color"];
            _texture = BlendPlasma.Parameters["Texture"];
            _fade = BlendPlasma.Parameters["Fade"];
            _viewMatrix = BlendPlasma.Parameters["View"];
            _projectionMatrix = BlendPlasma.Parameters["Projection"];
            _worldMatrix = BlendPlasma.Parameters["World"];

            // Texture coordinates are set once, and positions are set in DrawPlasmaBuffer. The
            // corner at y -0.5 gets v 1 because texture v runs downward while the quad's y runs
            // upward.
            VertexBuffer[0].TextureCoordinate = new Vector2(0, 1);
            VertexBuffer[1].TextureCoordinate = new Vector2(0, 0);
            VertexBuffer[2].TextureCoordinate = new Vector2(1, 0);
            VertexBuffer[3].TextureCoordinate = new Vector2(1, 1);

            ParticleRenderer = new PointSpriteRenderer();
            ParticleRenderer.EnableRotatedPointSprites = true;
            ParticleRenderer.GraphicsDeviceService = GraphicsDevice;
            ParticleRenderer.ShaderContentPath = "PointSprite";
            ParticleRenderer.LoadContent(Content);

            BallEffect = Content.Load<ParticleEffect>("plasma/plasmaball");
            BallEffect.Initialise();
            BallEffect.LoadContent(Content);
        }

        /// <summary>
        /// Attached as a drop body's user data. Update reads it back to set the owning emitter, the
        /// gravity flag and the remaining lifetime in seconds.
        /// </summary>
        internal class PlasmaPhysics : Physics
        {
            internal _PlasmaEmitter _emitter;
            internal float Lifetime;

            internal PlasmaPhysics(Box2D.XNA.Body Body)
                : base()
            {
                _physicsBody = Body;
                AffectedByGravity = true;
            }

            public override void OnContact(Physics Other, Vector2 Normal, Vector2 Position)
            {
                // Fires the owning component's "OnContact" output with the touched entity as
                // sender. A pooled body reports for whichever emitter launched it most recently.
                _emitter.Component.OutputTerminals[0].Fire(new ScriptPayload() { SenderRef = Other.Me, Physics = Other });
            }
        }

        internal class _PlasmaEmitter
        {
            internal PlasmaEmitter Component;
            internal float Time;
            internal System.Collections.Generic.List<Body> _PlasmaMasses = new System.Collections.Generic.List<Body>();
        }

        /// <summary>
        /// Takes the most recently pooled body and zeroes its velocities; if the pool is empty, it
        /// creates a dynamic circle of radius 1 and density 1 that never sleeps. A pooled body is
        /// still inactive, so the caller has to activate it. World is used only when a new body is
        /// needed.
        /// </summary>
        private Body GetMassBody(World World)
        {
            Body Mass = null;
            if (InactiveMassBodies.Count > 0)
            {
                Mass = InactiveMassBodies[InactiveMassBodies.Count - 1];
                InactiveMassBodies.RemoveAt(InactiveMassBodies.Count - 1);
                Mass.SetLinearVelocity(Vector2.Zero);
                Mass.SetAngularVelocity(0);
            }
            else
            {
                BodyDef BodyDef = new BodyDef();
                BodyDef.type = BodyType.Dynamic;
                Mass = World.CreateBody(BodyDef);
                FixtureDef Fixture = new FixtureDef();
                Fixture.shape = new CircleShape();
                Fixture.shape._radius = 1;
                Fixture.density = 1;
                Mass.CreateFixture(Fixture);
                Mass.SetUserData(new PlasmaPhysics(Mass));
                Mass.AllowSleeping(false);
            }
            return Mass;
        }

        /// <summary>
        /// Deactivates the body without destroying it, so GetMassBody can reuse it.
        /// </summary>
        private void RecycleMassBody(Body Body)
        {
            Body.SetActive(false);
            InactiveMassBodies.Add(Body);
        }

        private VertexPositionTexture[] VertexBuffer = new VertexPositionTexture[4];
        private List<_PlasmaEmitter> Emitters = new List<_PlasmaEmitter>();
        private List<Body> InactiveMassBodies = new List<Body>();
        private List<PlasmaPhysics> ActiveMasses = new List<PlasmaPhysics>();

        /// <summary>
        /// The returned record is the key RemoveEmitter expects.
        /// </summary>
        internal _PlasmaEmitter AddEmitter(PlasmaEmitter Node)
        {
            _PlasmaEmitter Drip = new _PlasmaEmitter();
            Drip.Component = Node;
            Emitters.Add(Drip);
            return Drip;
        }

        internal void RemoveEmitter(_PlasmaEmitter Drip)
        {
            Emitters.Remove(Drip);
        }

        /// <summary>
        /// Only the lists are emptied. Bodies still in the pool are no longer referenced, so later
        /// drops create new ones.
        /// </summary>
        public override void EndSimulation()
        {
            Chunks.Clear();
            Emitters.Clear();
            InactiveMassBodies.Clear();
            ActiveMasses.Clear();
        }

        /// <summary>
        /// Pairs a chunk with its entity, because the chunk's position is drawn as an offset from
        /// the entity's position.
        /// </summary>
        struct Chunk
        {
            internal Ralrarex.Data.Chunk _chunk;
            internal EntityRecord _entity;
        }

        private List<Chunk> Chunks = new List<Chunk>();
        /// <summary>
        /// Only chunks whose Effect is "plasma" are kept. The list grows until EndSimulation.
        /// </summary>
        public override void EffectChunk(Ralrarex.Data.Chunk Chunk, EntityRecord Entity)
        {
            if (Chunk.Effect == "plasma")
                Chunks.Add(new Chunk() { _chunk = Chunk, _entity = Entity });
        }

        Effect BlendPlasma;
        GraphicsDevice GraphicsDevice;
        RenderTarget2D RenderTarget;

        PointSpriteRenderer ParticleRenderer;
        ParticleEffect BallEffect;
        VertexDeclaration VertexDeclaration;

        EffectParameter _radius;
        EffectParameter _position;
        EffectParameter _color;
        EffectParameter _texture;
        EffectParameter _fade;
        EffectParameter _viewMatrix;
        EffectParameter _projectionMatrix;
        EffectParameter _worldMatrix;

        Texture2D Buffer;

        /// <summary>
        /// Draws the plasma source shapes into the offscreen target. The target is cleared to
        /// black, the ball particles are drawn with the camera, and then each chunk is drawn as a
        /// textured unit quad using ChunkBlend. Buffer ends up holding the result, so call this
        /// before DrawPlasma.
        /// </summary>
        public void DrawPlasmaBuffer(RenderContext RenderContext, Camera Cam)
        {
            VertexBuffer[0].Position = new Vector3(-0.5f, -0.5f, 0);
            VertexBuffer[1].Position = new Vector3(-0.5f, 0.5f, 0);
            VertexBuffer[2].Position = new Vector3(0.5f, 0.5f, 0);
            VertexBuffer[3].Position = new Vector3(0.5f, -0.5f, 0);

            GraphicsDevice.VertexDeclaration = VertexDeclaration;
            GraphicsDevice.SetRenderTarget(0, RenderTarget);
            GraphicsDevice.Clear(Color.Black);

            ParticleRenderer.View = Cam.View;
            ParticleRenderer.Projection = Cam.Projection;
            ParticleRenderer.RenderEffect(BallEffect);

            _color.SetValue(Vector4.One);
            _projectionMatrix.SetValue(Cam.Projection);
            _viewMatrix.SetValue(Cam.View);

            BlendPlasma.CurrentTechnique = BlendPlasma.Techniques["ChunkBlend"];

            for (int n = 0; n < Chunks.Count; n++)
            {
                Ralrarex.Data.Chunk Chunk = Chunks[n]._chunk;
                _texture.SetValue(Sim.TextureTable[Chunk.Texture]);
                _fade.SetValue(1);

                // Scale, then rotate, then add the chunk offset and then the entity position. For
                // example, Scale 2 with AspectRatio 1.5 makes the quad 3 wide and 2 tall, so
                // corner (0.5, 0.5) becomes (1.5, 1) before rotation.
                _worldMatrix.SetValue(Matrix.CreateScale(Chunk.Scale * Chunk.AspectRatio, Chunk.Scale, 1)
                    * Matrix.CreateRotationZ(Chunk.Angle)
                    * Matrix.CreateTranslation(Chunk.Position.X, Chunk.Position.Y, 0)
                    * Matrix.CreateTranslation(Chunks[n]._entity.Position.X, Chunks[n]._entity.Position.Y, 0));

                BlendPlasma.Begin();
                BlendPlasma.CurrentTechnique.Passes[0].Begin();
                // A triangle fan over the four corners gives the two triangles of the quad.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleFan, VertexBuffer, 0, 2);
                BlendPlasma.CurrentTechnique.Passes[0].End();
                BlendPlasma.End();
            }

            // Detaches the offscreen target and then copies its contents into Buffer for
            // DrawPlasma to sample.
            GraphicsDevice.SetRenderTarget(0, null);
            Buffer = RenderTarget.GetTexture();
        }

        /// <summary>
        /// Blends Buffer over the whole screen with a red tint. Identity matrices leave the
        /// full-screen quad in clip space. Buffer stays null until DrawPlasmaBuffer has run.
        /// </summary>
        public void DrawPlasma(RenderContext RenderContext)
        {
            BlendPlasma.CurrentTechnique = BlendPlasma.Techniques["FinalBlend"];
            _texture.SetValue(Buffer);

            _color.SetValue(new Vector4(1, 0, 0, 1));
            _position.SetValue(Vector4.Zero);

            _viewMatrix.SetValue(Matrix.Identity);
            _projectionMatrix.SetValue(Matrix.Identity);
            _worldMatrix.SetValue(Matrix.Identity);

            BlendPlasma.Begin();
            BlendPlasma.CurrentTechnique.Passes[0].Begin();
            RenderContext.Renderer.RawFullScreenQuad();
            BlendPlasma.CurrentTechnique.Passes[0].End();
            BlendPlasma.End();
        }

        public override void Update(float ElapsedSeconds)
        {
            // While physics is suppressed, nothing spawns, ages or animates.
            if (Sim.SupressPhysics)
                return;

            BallEffect.Update(ElapsedSeconds);

            foreach (_PlasmaEmitter E in Emitters)
            {
                // With Period 0.5 and frames of 0.2, Time runs 0.2, 0.4, 0.6; the drop spawns on
                // the third frame and Time falls to 0.1. The test is strict, so Time equal to
                // Period waits a frame. At most one drop per emitter spawns each frame. A disabled
                // emitter keeps accumulating time, so after it is enabled again it spawns one drop
                // per frame until Time drops back to Period or below.
                E.Time += ElapsedSeconds;
                if (E.Time > E.Component.Period && E.Component.Enabled)
                {
                    E.Time -= E.Component.Period;
                    Body Mass = GetMassBody(Sim.GetModule<PhysicsModule>().PhysicsSimulator);
                    Mass.SetActive(true);
                    PlasmaPhysics Data = Mass.GetUserData() as PlasmaPhysics;
                    Data._emitter = E;
                    Data.AffectedByGravity = E.Component.AffectedByGravity;

                    // The component's Position is added to the entity's position to get the world
                    // spawn point.
                    Mass.Position = E.Component.Position + E.Component.Me.Position;

                    // EmissionVelocity along +Y, rotated by EmissionAngle plus a uniform offset in
                    // [-variance/2, variance/2). For example, variance 0.2 gives up to ±0.1
                    // radians.
                    Vector2 Direction = new Vector2(0, E.Component.EmissionVelocity);
                    float Angle = E.Component.EmissionAngle + (float)((Random.NextDouble() - 0.5) * E.Component.EmissionAngleVariance);
                    Direction = Vector2.Transform(Direction, Matrix.CreateRotationZ(Angle));

                    Mass.SetLinearVelocity(Direction);
                    (Mass.GetUserData() as PlasmaPhysics).Lifetime = E.Component.DropLifetime;
                    ActiveMasses.Add(Data);
                }
            }

            // n only advances when the current drop survives, because RemoveAt moves the next drop
            // into slot n. A drop whose lifetime is shorter than the frame is removed in the same
            // Update that spawned it.
            for (int n = 0; n < ActiveMasses.Count; )
            {
                ActiveMasses[n].Lifetime -= ElapsedSeconds;
                if (ActiveMasses[n].Lifetime <= 0)
                {
                    RecycleMassBody(ActiveMasses[n].PhysicsBody);
                    ActiveMasses.RemoveAt(n);
                }
                else
                {
                    // Each surviving drop emits ball particles at its body position every frame.
                    BallEffect.Trigger(ActiveMasses[n].PhysicsBody.Position);
                    n++;
                }
            }
        }
    }
}
