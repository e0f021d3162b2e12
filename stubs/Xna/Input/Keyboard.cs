// Stand-in for the XNA Framework (input): the keyboard device; it reports the keys the host feeds
// it each frame (the game reads them from standard input), and no key down until fed.
namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        /// <summary>
        /// The keys held in the current frame, set by the host.
        /// </summary>
        public static KeyboardState State;

        public static KeyboardState GetState()
        {
            return State;
        }
    }
}
