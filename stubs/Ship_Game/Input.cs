// Stand-in for the host game's input state: plain values that a caller sets; no device is read.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ship_Game
{
    public class InputState
    {
        public Vector2 CursorPosition;
        public bool InGameSelect;
        public MouseState CurrentMouseState;
        public KeyboardState CurrentKeyboardState;
        public MouseState LastMouseState;
    }
}
