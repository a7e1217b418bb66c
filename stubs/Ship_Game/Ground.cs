// Stand-in for the host game's planet tiles and asteroids: plain state, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public class PlanetGridSquare
    {
        public Building building;
    }
}

namespace Ship_Game.Gameplay
{
    public class Asteroid
    {
        public Vector2 Position;
    }
}
