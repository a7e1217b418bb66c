// Stand-in for the XNA framework's input: plain states that a caller sets; no device is read.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public enum Keys
    {
        I = 73,
        O = 79,
        P = 80,
        R = 82,
        T = 84,
        U = 85,
        Y = 89
    }

    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState rightButton)
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            RightButton = rightButton;
        }

        public int X { get; }
        public int Y { get; }
        public int ScrollWheelValue { get; }
        public ButtonState LeftButton { get; }
        public ButtonState RightButton { get; }
    }

    public static class Mouse
    {
        /// <summary>
        /// Not in XNA: GetState returns whatever a caller stored here instead of reading the mouse.
        /// </summary>
        public static MouseState State;

        public static MouseState GetState() => State;
    }

    public struct KeyboardState
    {
        private readonly HashSet<Keys> down;

        public KeyboardState(params Keys[] keys)
        {
            down = new HashSet<Keys>(keys);
        }

        public bool IsKeyDown(Keys key) => down != null && down.Contains(key);
    }
}
