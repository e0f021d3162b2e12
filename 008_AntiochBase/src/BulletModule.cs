/*
 * Pools and moves projectiles, testing each frame's movement against the physics world with a ray
 * cast instead of giving bullets bodies of their own. FireBullet takes a bullet from the recycled
 * list or creates one. Update advances every active bullet, deals one point of damage to a Health
 * component on whatever it hits, and returns the bullet to the recycled list on a hit or when its
 * lifetime runs out. BeginSimulation must run before Update, because it fetches the PhysicsModule
 * that Update ray casts through, and it also returns any bullets still in flight to the pool.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Ralrarex.Math;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Antioch.Base
{
    public class BulletModule : Module
    {
        public enum BulletTarget
        {
            Player,
            Enemy
        }

        /// <summary>
        /// Mutable per-shot record that is reused through the two lists below, so FireBullet
        /// overwrites every field instead of relying on values left from a previous shot.
        /// </summary>
        private class Bullet
        {
            internal Vector2 Position;
            internal Vector2 Orientation;
            /// <summary>
            /// Speed scalar multiplied with Orientation and the elapsed seconds, so the distance
            /// moved per frame also scales with Orientation's length.
            /// </summary>
            internal float Velocity;
            /// <summary>
            /// Remaining time in the same units as Update's ElapsedSeconds; it starts at 100 and
            /// the bullet is retired once it reaches zero or below.
            /// </summary>
            internal float Lifetime;
            internal BulletTarget Target;
        }

        /// <summary>
        /// Every bullet this module has created sits in exactly one of these two lists; retiring
        /// moves a bullet from ActiveBullets to RecycledBullets instead of dropping it.
        /// </summary>
        private List<Bullet> ActiveBullets = new List<Bullet>();
        private List<Bullet> RecycledBullets = new List<Bullet>();

        private PhysicsModule       PhysicsModule;

        Texture2D texBullet;

        public BulletModule(ContentManager Content)
        {
            texBullet = Content.Load<Texture2D>("Antioch.Content/frame");
        }

        public override void BeginSimulation()
        {
            // Resetting the simulation retires every bullet still in flight but keeps the objects
            // for reuse.
            foreach (Bullet b in ActiveBullets)
            {
                RecycledBullets.Add(b);
            }
            ActiveBullets.Clear();

            // Hook ourselves up to the physics subsystem
            PhysicsModule = Sim.GetModule<PhysicsModule>();

            base.BeginSimulation();
        }

        public void FireBullet(Vector2 Position, Vector2 Direction, float Velocity, BulletTarget Target)
        {
            Bullet bullet = null;
            if (RecycledBullets.Count > 0)
            {
                // Takes the last element so that the removal does not shift the rest of the list.
                bullet = RecycledBullets[RecycledBullets.Count - 1];
                RecycledBullets.RemoveAt(RecycledBullets.Count - 1);

            }
            else
                bullet = new Bullet();
            bullet.Lifetime = 100.0f;
            bullet.Position = Position;
            bullet.Orientation = Direction;
            bullet.Velocity = Velocity;
            bullet.Target = Target;
            ActiveBullets.Add(bullet);
        }

        /// <summary>
        /// Returns true when the shape should stop the ray. Apart from environment shapes, a bullet
        /// with Target Enemy is stopped only by the EnemyProjectile group and one with Target
        /// Player only by PlayerProjectile; every other group returns false and the bullet passes
        /// through.
        /// </summary>
        private bool BulletCollisionFilter(Physics Physics, Bullet bullet)
        {
            // Environment shapes block every bullet, except polygons whose physics type is not
            // Normal (sensors), which are ignored.
            if (Physics.CollisionGroup == Physics.CollisionGroups.Environment)
            {
                PolygonPhysics polygon = Physics as PolygonPhysics;
                if (polygon != null)
                {
                    if (polygon.PhysicsType != PolygonPhysicsType.Normal)
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (bullet.Target == BulletTarget.Enemy)
            {
                if (Physics.CollisionGroup == Physics.CollisionGroups.EnemyProjectile)
                    return true;
            }
            else if (bullet.Target == BulletTarget.Player)
            {
                if (Physics.CollisionGroup == Physics.CollisionGroups.PlayerProjectile)
                    return true;
            }

            return false;
        }

        public override void Update(float ElapsedSeconds)
        {
            for (int i = 0; i < ActiveBullets.Count; )
            {
                bool inactivate_bullet = false;

                // Displacement for this frame. For example, Orientation (1,0), Velocity 200 and
                // 0.016 s give (3.2,0). The ray covers exactly this segment, so shapes lying
                // between the old and new positions are tested.
                Vector2 bullet_velocity = ActiveBullets[i].Orientation * ActiveBullets[i].Velocity * ElapsedSeconds;
                PhysicsModule.RayCastResult result = PhysicsModule.RayCast(ActiveBullets[i].Position,
                                                                                            ActiveBullets[i].Position + bullet_velocity,
                                                                                            (A) => BulletCollisionFilter(A, ActiveBullets[i]));
                if (!result.Hit)
                { // No Hit Handling
                    ActiveBullets[i].Position += bullet_velocity;
                }
                else
                { // Hit Handling
                    // Both checks are needed because the hit shape may have no component or no
                    // owning entity; in that case the bullet still stops but deals no damage.
                    if (result.PhysicsComponent != null && result.PhysicsComponent.Me != null)
                    {
                        var health_component = result.PhysicsComponent.Me.GetComponent<Health>();
                        if (health_component != null)
                        {
                            health_component.TakeDamage(1);
                        }
                    }

                    ActiveBullets[i].Position = result.Point;
                    inactivate_bullet = true;
                }
                

                // Lifetime also counts down on the frame of a hit, and a bullet that missed can
                // still expire here.
                ActiveBullets[i].Lifetime -= ElapsedSeconds;
                if (ActiveBullets[i].Lifetime <= 0.0f) inactivate_bullet = true;

                if (inactivate_bullet)
                {
                    RecycledBullets.Add(ActiveBullets[i]);
                    // After RemoveAt the next bullet shifts into slot i, so i is advanced only
                    // when nothing was removed.
                    ActiveBullets.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            base.Update(ElapsedSeconds);
        }

        /// <summary>
        /// Draws only active bullets, using the texture loaded in the constructor.
        /// </summary>
        public void Draw(RenderContext RenderContext)
        {
            for (int i = 0; i < ActiveBullets.Count; ++i)
            {
                RenderContext.DrawOrientedSprite(texBullet, ActiveBullets[i].Position, ActiveBullets[i].Orientation);
            } 

        }
    }
}
