// Stand-in for the host game's bombs: plain state, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public class Bomb
    {
        public Empire owner;
        public string WeaponName = "";
        public Vector3 Position;

        public Matrix GetWorld() => Matrix.CreateTranslation(Position);
    }
}
