/*
 * A script node that, when fired with a physics payload, replaces that body's gravity with a pull
 * of fixed strength GravityForce toward the node's own Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.ComponentModel;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Node()]
    [Category("Physics")]
    public class CircularGravity : ScriptNode
    {
        public float GravityForce { get; set; }

        public CircularGravity()
        {
            AddInput("Fire", typeof(Physics));
            GravityForce = 80.0f;
        }

        /// <summary>
        /// The offset supplies only the direction. A node at (0,0) and a body at (3,4) give (-0.6,
        /// -0.8) * 80, which is (-48, -64).
        /// </summary>
        private Vector2 CalcGravity(Vector2 Pos)
        {
            Vector2 ret = Position - Pos;
            ret.Normalize();

            return ret * GravityForce;
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (Payload.Physics != null)
            {
                Payload.Physics.SetGravity(CalcGravity(Payload.Physics.PhysicsBody.GetPosition()));
            }
        }
    }
}
