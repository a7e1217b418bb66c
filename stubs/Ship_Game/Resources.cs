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
        public static Dictionary<string, Ship> ShipsDict = new Dictionary<string, Ship>();
        public static Dictionary<string, Good> GoodsDict = new Dictionary<string, Good>();
        public static Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> TextureDict = new Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D>();

        /// <summary>
        /// Has an empty body, so no game content is loaded and every dictionary here stays empty
        /// unless other code fills it; the game's version loads its content into these tables.
        /// </summary>
        public static void LoadItAll()
        {
        }

        public static void LoadEncounters()
        {
        }

        /// <summary>
        /// Copies only the name and description from the template and sets the owner; the game's
        /// version builds a full troop from it.
        /// </summary>
        public static Troop CreateTroop(Troop t, Empire Owner)
        {
            return new Troop { Name = t.Name, Description = t.Description, Owner = Owner };
        }

        public static XmlSerializer serializer_shipdata = new XmlSerializer(typeof(ShipData));
        public static Dictionary<string, ExplorationEvent> EventsDict = new Dictionary<string, ExplorationEvent>();

        /// <summary>
        /// Takes only the key and the template's role and places the ship at the point; the game's
        /// version builds the whole ship from the template's design.
        /// </summary>
        public static Ship CreateShipAtPoint(string key, Empire Owner, Vector2 p)
        {
            ShipsDict.TryGetValue(key, out Ship template);
            var ship = new Ship { Name = key, Role = template?.Role ?? "", loyalty = Owner, Position = p, Center = p };
            Owner.AddShip(ship);
            return ship;
        }

        public static Ship CreateShipFromHangar(string key, Empire Owner, Vector2 p, Ship parent)
        {
            Ship ship = CreateShipAtPoint(key, Owner, p);
            ship.Mothership = parent;
            return ship;
        }

        public static Dictionary<string, Weapon> WeaponsDict = new Dictionary<string, Weapon>();

        public static Building GetBuilding(string whichBuilding) => BuildingsDict[whichBuilding];

        public static Ship CreateShipAt(string key, Empire Owner, Planet p, bool DoOrbit) => CreateShipAtPoint(key, Owner, p.Position);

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

        public int NameIndex;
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
        public float DiplomacyMod;
        public float FertilityMod;
        public float GroundCombatMod;
        public float ModuleHPMod;
        public float PlusFlatMoney;
        public float ProductionMod;
        public float ReproductionMod;
        public float ResearchMod;
        public float SensorMod;
        public float ShieldPenBonus;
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
        public static ModEntry ActiveMod;
        public static bool TakingInput;

        public static bool HardcoreRuleset;
        public static object ExplosionLocker = new object();
        public static object ObjectManagerLocker = new object();

        public static object TaskLocker = new object();

        public static int WeaponArcChecks;

        public static object WayPointLock = new object();
        public static bool ForceFullSim;
    }

    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema() => null;

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var keys = new XmlSerializer(typeof(TKey));
            var values = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                keys.Serialize(writer, pair.Key);
                values.Serialize(writer, pair.Value);
                writer.WriteEndElement();
            }
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            var keys = new XmlSerializer(typeof(TKey));
            var values = new XmlSerializer(typeof(TValue));
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            while (reader.MoveToContent() == System.Xml.XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                var key = (TKey)keys.Deserialize(reader);
                this[key] = (TValue)values.Deserialize(reader);
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }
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
        /// <summary>
        /// Gives "Token " followed by the index instead of the game's localized text for that
        /// index.
        /// </summary>
        public static string Token(int index) => "Token " + index;
        public static string GetRole(string role) => role;
    }

    public static class RandomMath
    {
        public static Random Random = new Random();

        public static float RandomBetween(float min, float max) => min + (float)Random.NextDouble() * (max - min);
    }

    public static class AudioManager
    {
        /// <summary>
        /// Has an empty body, so no sound is played.
        /// </summary>
        public static void PlayCue(string CueName)
        {
        }

        public static Microsoft.Xna.Framework.Audio.Cue GetCue(string CueName) => new Microsoft.Xna.Framework.Audio.Cue(CueName);
    }

    public class RandomEvent
    {
    }

    public static class RandomEventManager
    {
        public static RandomEvent ActiveEvent;

        public static void UpdateEvents()
        {
        }
    }
}
