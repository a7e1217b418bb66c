// Stand-in for the host game's module slots, module kinds and goods: plain state, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public enum Restrictions
    {
        I = 1
    }

    public class ModuleSlot
    {
        public ShipModule module;
        public Restrictions Restrictions;
        public string SlotOptions;
        public Vector2 Position;
        public System.Guid HangarshipGuid;
    }
}

namespace Ship_Game
{
    public enum ShipModuleType
    {
        Armor = 1,
        Colony,
        Hangar,
        PowerStore
    }

    public class Good
    {
        public bool IsCargo;
    }
}
