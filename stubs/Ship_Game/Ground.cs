// Stand-in for the host game's planet tiles and asteroids: plain state, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
}

namespace Ship_Game.Gameplay
{
    public class Asteroid
    {
        public Vector2 Position;
    }
}
