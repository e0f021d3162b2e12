/*
 * Declares the input actions and the receiver contract through which GameStateModule forwards
 * button actions and stick events to the receiver on top of its stack.
 */
using System;
using DraveTo.Renderer;
using Ralrarex.Math;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Data;
using DraveTo;
using Ralrarex.Renderer;

namespace Antioch.Base
{
    public enum Actions
    {
        Jump,
        Use
    }

    public interface InputReceiver
    {
        void Action(GameStateModule GameState, Actions action);
        void Stick(GameStateModule GameState, Vector2 delta, EventBasedInput.EventTypes Type, TimeSpan duration);
    }
}
