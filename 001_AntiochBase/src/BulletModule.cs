/*
 * Moves, collides and draws straight-flying bullets, reusing bullet objects through a pool.
 * FireBullet takes the last pooled object, or allocates a new one, and adds it to the active list.
 * Update casts a physics ray along each bullet's step for the frame, stops the bullet at the hit
 * point or when its lifetime runs out, and returns it to the pool. Draw renders each active bullet
 * as an oriented sprite. BeginSimulation must run before Update, because it returns live bullets
 * to the pool and caches the physics module that the rays use.
 */
using System.Collections.Generic;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Antioch.Base
{
    public class BulletModule : Module
    {
        /// <summary>
        /// Mutable record shared through the pool. FireBullet overwrites all four fields, so values
        /// from a previous use never carry over.
        /// </summary>
        private class Bullet
        {
            internal Vector2 Position;
            internal Vector2 Orientation;
            internal float   Velocity;
            internal float   Lifetime;
        };

        private DraveTo.PhysicsModule PhysicsModule;

        private Texture2D texBullet;

        private List<Bullet> ActiveBullets = new List<Bullet>();
        private List<Bullet> RecycledBullets = new List<Bullet>();

        public BulletModule(ContentManager Content)
        {
            this.texBullet = Content.Load<Texture2D>("frame");
        }

        public override void BeginSimulation()
        {
            // Live bullets are moved to the pool rather than dropped, so a restarted simulation
            // reuses them.
            foreach (Bullet bullet in this.ActiveBullets)
                this.RecycledBullets.Add(bullet);
             this.ActiveBullets.Clear();

             // Cached here because Update dereferences it once for every active bullet.
             this.PhysicsModule = Sim.GetModule<DraveTo.PhysicsModule>();

            base.BeginSimulation();
        }

        public void FireBullet(Vector2 Position, Vector2 Direction, float Velocity)
        {
            Bullet CurrentBullet = null;
            if (this.RecycledBullets.Count > 0)
            {
                // Taking from the end of the list means RemoveAt shifts no elements.
                CurrentBullet = this.RecycledBullets[this.RecycledBullets.Count - 1];
                this.RecycledBullets.RemoveAt(this.RecycledBullets.Count - 1);
            }
            else
            {
                CurrentBullet = new Bullet();
            }

            // Update counts this down by ElapsedSeconds, so a bullet that hits nothing lasts 100
            // seconds of simulation time.
            CurrentBullet.Lifetime = 100;
            CurrentBullet.Position = Position;
            CurrentBullet.Orientation = Direction;
            CurrentBullet.Velocity = Velocity;

            this.ActiveBullets.Add(CurrentBullet);
        }

        public override void Update(float ElapsedSeconds)
        {
            // The index advances only when the bullet survives. Removing slot i shifts the next
            // bullet into it; for example, with A, B, C and B destroyed at i=1, C becomes index 1
            // and is handled next.
            for (int i = 0; i < this.ActiveBullets.Count; )
            {
                bool Destroy = false;

                // Cast Bullet Ray
                Vector2 Movement = this.ActiveBullets[i].Orientation * this.ActiveBullets[i].Velocity * ElapsedSeconds;
                // The ray spans exactly this frame's step, so a fast bullet cannot skip past an
                // AABB-group body between frames. For example, direction (1,0) at velocity 200
                // over 0.016 s gives a step of (3.2, 0).
                DraveTo.PhysicsModule.RayCastResult Result = this.PhysicsModule.RayCast(this.ActiveBullets[i].Position, this.ActiveBullets[i].Position + Movement, DraveTo.Physics.CollisionGroups.AABB);

                // Did we hit anything?
                if (Result == null)
                {
                    // No. Add the Direction we're going to the Position
                    this.ActiveBullets[i].Position += Movement;
                }
                else
                {
                    // On a hit, the bullet is snapped to the contact point and recycled at the end
                    // of this pass.
                    this.ActiveBullets[i].Position = Result.Point;
                    Destroy = true;
                }

                // Lifetime still decreases on a hitting frame; either a hit or an expired lifetime
                // sends the bullet to the pool.
                this.ActiveBullets[i].Lifetime -= ElapsedSeconds;
                if (this.ActiveBullets[i].Lifetime <= 0)
                    Destroy = true;

                if (Destroy)
                {
                    this.RecycledBullets.Add(this.ActiveBullets[i]);
                    this.ActiveBullets.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            base.Update(ElapsedSeconds);
        }

        public void Draw(RenderContext RenderContext)
        {
            for (int i = 0; i < this.ActiveBullets.Count; i++)
            {
                RenderContext.DrawOrientedSprite(this.texBullet, this.ActiveBullets[i].Position, this.ActiveBullets[i].Orientation);
            }
        }
    }
}
