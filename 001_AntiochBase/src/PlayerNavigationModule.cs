/*
 * Keeps the ledge hang points registered in the simulation and answers two questions about them.
 * It checks whether a world-space point lies within a radius of any hang point, and whether an
 * entity's angle and facing allow it to hang from one. The list is emptied when the simulation
 * ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ralrarex.Math;

namespace Antioch.Base
{
    public class PlayerNavigationModule : DraveTo.Module
    {
        List<LedgeHangPoint> LedgeHangPoints = new List<LedgeHangPoint>();

        public override void EndSimulation()
        {
            LedgeHangPoints.Clear();
        }

        internal void AddLedgeHangPoint(LedgeHangPoint Point)
        {
            LedgeHangPoints.Add(Point);
        }

        internal void RemoveLedgeHangPoint(LedgeHangPoint Point)
        {
            LedgeHangPoints.Remove(Point);
        }

        /// <summary>
        /// Each point's Position is local to its owner: it is rotated by the owner's angle, then
        /// offset by the owner's position. For example, (1, 0) on an owner at (5, 5) rotated by π/2
        /// lands at (5, 6). The first point in list order within the radius, boundary included, is
        /// returned.
        /// </summary>
        internal bool CollidesWithLedgeHangPoint(Vector2 Point, float Radius, out LedgeHangPoint LedgeHangPoint)
        {
            LedgeHangPoint = null;

            foreach (var point in LedgeHangPoints)
            {
                Vector2 RealPosition = Vector2.Transform(point.Position, Matrix.CreateRotationZ(point.Me.Angle));
                RealPosition += point.Me.Position;

                Vector2 Length = (RealPosition - Point);
                if (Length.Length() <= Radius)
                {
                    LedgeHangPoint = point;
                    return true;
                }
            }

            return false;
        }

        internal bool CanHang(LedgeHangPoint HangPoint, Ralrarex.Data.EntityRecord Entity)
        {
            float HangAngle = Angle.Normalize(HangPoint.Angle + HangPoint.Me.Angle);
            float PlayerAngle = Angle.Delta(Angle.Normalize(Entity.Angle), HangAngle);
            // Left facing accepts a delta between π/2 and the fixed upper bound, Right facing
            // accepts the mirrored negative range, and any other facing always passes.
            switch (Entity.Facing)
            {
                case Ralrarex.Data.Facings.Left:
                    if (PlayerAngle < Math.PI / 2)
                    {
                        return false;
                    }

                    if (PlayerAngle > 2.6703538304527297)
                    {
                        return false;
                    }
                    break;
                case Ralrarex.Data.Facings.Right:
                    if (PlayerAngle > -Math.PI / 2)
                    {
                        return false;
                    }

                    if (PlayerAngle < -2.6703538304527297)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }
    }
}
