// Stand-in for the XNA Framework (input): the set of keys down at one poll.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        private Keys[] pressedKeys;

        public KeyboardState(params Keys[] keys)
        {
            pressedKeys = keys;
        }

        /// <summary>
        /// A default (never polled) state has no key down.
        /// </summary>
        public bool IsKeyDown(Keys key)
        {
            return pressedKeys != null && Array.IndexOf(pressedKeys, key) >= 0;
        }
    }
}
