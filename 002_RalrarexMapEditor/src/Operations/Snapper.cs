/*
 * Adapts the editor's configuration to Ralrarex.Data.Snapper. Positions snap to GridSpacing,
 * scales to ScaleSnapIncrement, and rotations to RotationSnapIncrement converted from degrees to
 * radians.
 */
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    class Snapper : Ralrarex.Data.Snapper
    {
        EditorState ES;

        static Snapper _snapper;
        internal Snapper(EditorState ES)
        {
            this.ES = ES;
        }

        /// <summary>
        /// One instance is shared: it is bound to the EditorState of the first call, and the
        /// argument of later calls is ignored.
        /// </summary>
        internal static Snapper GetSnapper(EditorState ES)
        {
            if (_snapper == null)
            {
                _snapper = new Snapper(ES);
            }

            return _snapper;
        }

        public Vector2 SnapPosition(Vector2 V)
        {
            return SnapHelper.Snap(V, ES._config.GridSpacing);
        }

        public float SnapScale(float s)
        {
            return SnapHelper.Snap(s, ES._config.ScaleSnapIncrement);
        }

        public float SnapRotation(float r)
        {
            return SnapHelper.Snap(r, MathHelper.ToRadians(ES._config.RotationSnapIncrement));
        }
    }
}
