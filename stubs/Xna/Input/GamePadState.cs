// Stand-in for the XNA Framework (input): one poll of a gamepad; the default is a disconnected pad
// with every button released, sticks centred and triggers up.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// No constructor is declared and every setter is private, so each state is the default one;
    /// XNA's GamePadState also has constructors and queries such as IsButtonDown.
    /// </summary>
    public struct GamePadState
    {
        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get; private set; }
        public GamePadDPad DPad { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
    }

    public struct GamePadButtons
    {
        public ButtonState A { get; private set; }
        public ButtonState B { get; private set; }
        public ButtonState X { get; private set; }
        public ButtonState Y { get; private set; }
        public ButtonState LeftShoulder { get; private set; }
        public ButtonState RightShoulder { get; private set; }
        public ButtonState LeftStick { get; private set; }
        public ButtonState RightStick { get; private set; }
        public ButtonState Back { get; private set; }
        public ButtonState Start { get; private set; }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get; private set; }
        public ButtonState Right { get; private set; }
        public ButtonState Down { get; private set; }
        public ButtonState Left { get; private set; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }

    public enum GamePadDeadZone
    {
        Circular = 2
    }
}
