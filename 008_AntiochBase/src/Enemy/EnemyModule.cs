/*
 * Keeps the simulation's registry of enemy brains and navigation markers. Update ticks each brain
 * whose entity is enabled, EndSimulation empties both lists, and CollidesWithMarker tells whether
 * a point lies near a registered marker.
 */
using System.Collections.Generic;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Antioch.Base.Enemy
{
    public class EnemyModule : Module
    {
        private List<EnemyBrain> Controllers = new List<EnemyBrain>();
        private List<NavigationMarker> Markers = new List<NavigationMarker>();

        internal void AddController(EnemyBrain Controller)
        {
            Controllers.Add(Controller);
        }

        internal void RemoveController(EnemyBrain Controller)
        {
            Controllers.Remove(Controller);
        }

        public override void Update(float ElapsedSeconds)
        {
            foreach (EnemyBrain Brain in Controllers)
            {
                if (Brain.Me.Enabled)
                {
                    Brain.Update();
                }
            }
        }

        public override void EndSimulation()
        {
            base.EndSimulation();

            Markers.Clear();
            Controllers.Clear();
        }

        internal void AddMarker(NavigationMarker Point)
        {
            Markers.Add(Point);
        }

        internal void RemoveMarker(NavigationMarker Point)
        {
            Markers.Remove(Point);
        }

        #region Markers
        /// <summary>
        /// Turns each marker's local Position into world space by rotating it by its entity's angle
        /// and adding the entity position. It returns the first marker in registration order whose
        /// world point is within Radius, the boundary included. Example: local (2,0), angle π/2 and
        /// entity at (10,0) give (10,2), so a query at (10,0) with radius 2 matches.
        /// </summary>
        internal bool CollidesWithMarker(Vector2 Point, float Radius, out NavigationMarker Marker)
        {
            Marker = null;
            foreach (NavigationMarker M in Markers)
            {
                Vector2 P = Vector2.Transform(M.Position, Matrix.CreateRotationZ(M.Me.Angle));
                P += M.Me.Position;

                Vector2 D = P - Point;
                if (D.Length() <= Radius)
                {
                    Marker = M;
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
