// Stand-in for the XNA Framework (input): the gamepad device; no pad is ever connected.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZoneMode)
        {
            return new GamePadState();
        }
    }
}
