// Stand-in for the host game's input state: the mouse states that a caller sets; no device is read.
using Microsoft.Xna.Framework.Input;

namespace Ship_Game
{
    public class InputState
    {
        public MouseState CurrentMouseState;
        public MouseState LastMouseState;
    }
}
