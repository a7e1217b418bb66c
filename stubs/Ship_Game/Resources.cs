// Stand-in for the host game's resources and global state: plain containers, only what the mod uses.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Ship_Game.Gameplay;

namespace Ship_Game
{
    public static class ResourceManager
    {
        public static string WhichModPath = "Content";
        public static Dictionary<string, Technology> TechTree = new Dictionary<string, Technology>();
        public static Dictionary<string, ShipData> HullsDict = new Dictionary<string, ShipData>();
        public static Dictionary<string, Troop> TroopsDict = new Dictionary<string, Troop>();
        public static Dictionary<string, Building> BuildingsDict = new Dictionary<string, Building>();
        public static Dictionary<string, ShipModule> ShipModulesDict = new Dictionary<string, ShipModule>();
        public static Dictionary<string, Artifact> ArtifactsDict = new Dictionary<string, Artifact>();
        public static List<Encounter> Encounters = new List<Encounter>();
        public static XmlSerializer EconSerializer = new XmlSerializer(typeof(EconomicResearchStrategy));

        public static void LoadItAll()
        {
        }

        public static void LoadEncounters()
        {
        }

        public static Troop CreateTroop(Troop t, Empire Owner)
        {
            return new Troop { Name = t.Name, Description = t.Description, Owner = Owner };
        }

        public static Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> TextureDict = new Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D>();

        public static Dictionary<string, Ship> ShipsDict = new Dictionary<string, Ship>();

        public static Building GetBuilding(string whichBuilding) => BuildingsDict[whichBuilding];

        public static Ship CreateShipAtPoint(string key, Empire Owner, Vector2 p)
        {
            if (!ShipsDict.TryGetValue(key, out Ship template))
                return null;
            var ship = new Ship { Name = template.Name, Role = template.Role, loyalty = Owner, Center = p, Position = p };
            Owner.AddShip(ship);
            return ship;
        }

        public static Ship CreateShipFromHangar(string key, Empire Owner, Vector2 p, Ship parent)
        {
            Ship ship = CreateShipAtPoint(key, Owner, p);
            if (ship != null)
                ship.Mothership = parent;
            return ship;
        }
    }

    public class Technology
    {
        public string UID = "";
        public string Name = "";
        public float Cost;
        public int RootNode;
        public bool Secret;
        public List<LeadsToTech> LeadsTo = new List<LeadsToTech>();
        public List<UnlockedMod> ModulesUnlocked = new List<UnlockedMod>();
        public List<UnlockedBuilding> BuildingsUnlocked = new List<UnlockedBuilding>();
        public List<UnlockedBonus> BonusUnlocked = new List<UnlockedBonus>();
        public List<UnlockedTroop> TroopsUnlocked = new List<UnlockedTroop>();
        public List<UnlockedHull> HullsUnlocked = new List<UnlockedHull>();

        public class LeadsToTech
        {
            public string UID;
        }

        public class UnlockedMod
        {
            public string ModuleUID;
        }

        public class UnlockedBuilding
        {
            public string Name;
        }

        public class UnlockedBonus
        {
            public string Name;
            public string BonusType;
            public List<string> Tags = new List<string>();
            public float Bonus;
        }

        public class UnlockedTroop
        {
            public string Name;
            public string Type;
        }

        public class UnlockedHull
        {
            public string Name;
            public string ShipType;
        }
    }

    public class TechEntry
    {
        public string UID = "";
        public float Progress;
        public bool Unlocked;
        public bool Discovered;

        public Technology GetTech() => ResourceManager.TechTree[UID];
    }

    public class Artifact
    {
        public string Name = "";
        public bool Discovered;
    }

    public static class GlobalStats
    {
        public static object OwnedPlanetsLock = new object();
        public static object KnownShipsLock = new object();
        public static object NotificationLocker = new object();
        public static object SensorNodeLocker = new object();
        public static object BorderNodeLocker = new object();
        public static bool RemnantArmageddon;
        public static int RemnantKills;
        public static float FTLInSystemModifier = 1f;
        public static bool PlanetaryGravityWells = true;

        public static object WayPointLock = new object();
        public static bool ForceFullSim;
    }

    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public static class StatTracker
    {
        public static SerializableDictionary<string, SerializableDictionary<int, Snapshot>> SnapshotsDict =
            new SerializableDictionary<string, SerializableDictionary<int, Snapshot>>();
    }

    public class Snapshot
    {
        public float StarDate;
        public int ShipCount;
        public float MilitaryStrength;
        public float TaxRate;
        public float Population;
        public List<NRO> EmpireNodes = new List<NRO>();

        public Snapshot()
        {
        }

        public Snapshot(float date)
        {
            StarDate = date;
        }

        public List<string> Events = new List<string>();
    }

    public class NRO
    {
        public Vector2 Node;
        public float Radius;
        public float StarDateMade;
    }

    public static class Localizer
    {
        public static string Token(int index) => "Token " + index;
    }

    public static class RandomMath
    {
        public static Random Random = new Random();

        public static float RandomBetween(float min, float max) => min + (float)Random.NextDouble() * (max - min);
    }

    public static class AudioManager
    {
        public static void PlayCue(string CueName)
        {
        }
    }

    public class RandomEvent
    {
        public string Name = "";
    }

    public static class RandomEventManager
    {
        public static RandomEvent ActiveEvent;

        public static void UpdateEvents()
        {
        }
    }
}
