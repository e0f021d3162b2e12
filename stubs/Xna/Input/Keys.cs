// Stand-in for the XNA Framework (input): the keyboard keys the game binds, numbered as the
// virtual-key codes.
namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        X = 88,
        Y = 89
    }
}
