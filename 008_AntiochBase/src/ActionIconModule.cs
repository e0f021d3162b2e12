/*
 * Shows one sprite icon at a stored position only while it keeps being requested: ActivateIcon
 * saves the texture and position and raises the active flag, PreUpdate lowers the flag, and Draw
 * renders only while the flag is up and a texture is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DraveTo;
using Ralrarex.Math;
using Ralrarex.Renderer;
using Box2D.XNA;

namespace Antioch.Base
{
    public class ActionIconModule : Module
    {
        public Vector2 IconPosition = Vector2.Zero;
        public Texture2D Icon;
        public bool IconActive;

        public void ActivateIcon(Texture2D Icon, Vector2 Position)
        {
            this.IconPosition = Position;
            this.Icon = Icon;
            this.IconActive = true;
        }

        #region Module Implementation
        /// <summary>
        /// An icon set before this call stays hidden unless ActivateIcon runs again before the next
        /// Draw.
        /// </summary>
        public void PreUpdate()
        {
            IconActive = false;
        }

        public void Draw(Ralrarex.Renderer.RenderContext RenderContext)
        {
            if ((IconActive) && (Icon != null))
            {
                RenderContext.DrawSprite(Icon, IconPosition, new Vector2(4), 0, false, false);
            }
        }
        #endregion
    }
}
