// Stand-in for the host game's weapons, bombs and wars: plain state, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
}

namespace Ship_Game.Gameplay
{
    public class Weapon
    {
        public float BombPopulationKillPerHit;
        public int BombTroopDamage_Min;
        public int BombTroopDamage_Max;
        public int BombHardDamageMin;
        public int BombHardDamageMax;
        public string HardCodedAction;
    }

    public class Bomb
    {
        public Empire owner;
        public string WeaponName = "";
        public Vector3 Position;

        public Matrix GetWorld() => Matrix.CreateTranslation(Position);
    }
}
