/*
 * Marks a point where a player can hang from a ledge, and tells whether an entity's current
 * orientation allows it to hang there. CanClimb defaults to true and may be left out of content.
 * The collision box of every hang point is fixed to unit extents.
 */
namespace Antioch.Base
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Ralrarex.Data;
    using DraveTo;
    using Ralrarex.Math;

    [Component]
    [Category("Antioch Navigation")]
    public class LedgeHangPoint : PlayerNavigationNode
    {
        #region Public Properties

        [ContentSerializer(Optional = true)]
        public Boolean CanClimb { get; set; }
        #endregion
        #region Constructors

        /// <summary>
        /// Because CanClimb is marked optional, content that omits it keeps this default of true.
        /// </summary>
        public LedgeHangPoint() : base()
        {
            this.CanClimb = true;
        }
        #endregion

        protected override void SetExtents(Ralrarex.Math.OBB OBB)
        {
            // The extents are set to (1, 1) whatever the point's own settings are.
            OBB.Extents = new Vector2(1, 1);
        }

        /// <summary>
        /// Measures the entity's angle relative to the ledge's angle in the world, then accepts it
        /// only inside a facing-specific window.
        /// </summary>
        public Boolean CanHang(EntityRecord Entity)
        {
            // The ledge's angle in the world is its own angle plus its owner's angle, normalized.
            float LocalAngle = Ralrarex.Math.Angle.Normalize(this.Angle + this.Me.Angle);
            float LocalEntityAngle = Ralrarex.Math.Angle.Delta(Ralrarex.Math.Angle.Normalize(Entity.Angle), LocalAngle);

            // Facing right needs the delta to lie above the first constant and at or below the
            // second. Facing left uses the mirrored negative window. Any other facing always
            // returns true.
            switch (Entity.Facing)
            {
                case Facings.Right:
                    if (LocalEntityAngle <= 2.04203514993196)
                        return false;
                    if (LocalEntityAngle > 2.6703538304527297)
                        return false;
                    break;
                case Facings.Left:
                    if (LocalEntityAngle >= -2.04203514993196)
                        return false;
                    if (LocalEntityAngle < -2.6703538304527297)
                        return false;
                    break;
                default:
                    break;
            }

            return true;
        }
    }
}
