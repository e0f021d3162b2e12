/*
 * Adapts the editor's configuration to Data.Snapper, rounding positions, scales and rotations to
 * the grid spacing and snap increments read from the config on every call.
 */
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    class Snapper : Data.Snapper
    {
        EditorState ES;
        internal Snapper(EditorState ES)
        {
            this.ES = ES;
        }

        static Snapper _snapper;
        /// <summary>
        /// One shared instance is made on the first call, and the EditorState passed on later calls
        /// is ignored.
        /// </summary>
        internal static Snapper GetSnapper(EditorState ES)
        {
            if (_snapper == null)
                _snapper = new Snapper(ES);
            return _snapper;
        }

        public Vector2 SnapPosition(Vector2 V)
        {
            return Data.SnapHelper.Snap(V, ES._config.GridSpacing);
        }

        public float SnapScale(float s)
        {
            return Data.SnapHelper.Snap(s, ES._config.ScaleSnapIncrement);
        }

        public float SnapRotation(float r)
        {
            return Data.SnapHelper.Snap(r, MathHelper.ToRadians(ES._config.RotationSnapIncrement));
        }
    }
}
