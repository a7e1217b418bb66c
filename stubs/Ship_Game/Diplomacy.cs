// Stand-in for the host game's diplomacy and spying: plain types, only what the mod uses.
using System;

namespace Ship_Game
{
    public enum WarType
    {
        SkirmishWar,
        DefensiveWar
    }

    public enum Posture
    {
        Friendly,
        Neutral,
        Hostile
    }

    public class Mole
    {
        public Guid PlanetGuid;
    }
}
