using System;
using DraveTo;

namespace Antioch.Base
{
    [Component]
    [Category("Antioch Navigation")]
    public class PushPullGrabPoint : PlayerNavigationNode
    {
        /// <summary>
        /// Turns the box by the node's own Angle on top of the entity angle, as CanGrab measures
        /// it. The box is 8 by 2 units, wider than tall.
        /// </summary>
        protected override void SetExtents(Ralrarex.Math.OBB OBB)
        {
            OBB.Extents = new Microsoft.Xna.Framework.Vector2(4, 1);
            OBB.Angle = Angle + Me.Angle;
        }

        /// <summary>
        /// Grabbable only from the side the node faces: a left-facing entity needs a positive angle
        /// delta to the node, a right-facing one a negative delta. Any other facing always passes.
        /// </summary>
        public bool CanGrab(Ralrarex.Data.EntityRecord Entity)
        {
            float NodeAngle = Ralrarex.Math.Angle.Normalize(Angle + Me.Angle);
            float FacingAngle = Ralrarex.Math.Angle.Delta(Ralrarex.Math.Angle.Normalize(Entity.Angle), NodeAngle);

            switch (Entity.Facing)
            {
                case Ralrarex.Data.Facings.Left:
                    return FacingAngle > 0;
                case Ralrarex.Data.Facings.Right:
                    return FacingAngle < 0;
                default:
                    return true;
            }
        }
    }
}
