// Stand-in for the host game's universe, systems, planets and notices: plain state, only what the mod uses.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ship_Game.Gameplay;

namespace Ship_Game
{
    public class UniverseScreen : GameScreen
    {
        public static List<SolarSystem> SolarSystemList = new List<SolarSystem>();
        public static float GamePaceStatic = 1f;
        public static float GameScaleStatic = 1f;

        public float StarDate = 1000f;
        public string PlayerLoyalty = "";
        public bool Debug;
        public NotificationManager NotificationManager;
        public List<Ship> MasterShipList = new List<Ship>();

        public UniverseScreen()
        {
            NotificationManager = new NotificationManager(this);
        }

        public Dictionary<System.Guid, Planet> PlanetsDict = new Dictionary<System.Guid, Planet>();

        public static SpatialManager ShipSpatialManager = new SpatialManager();
        public RandomThreadMath DeepSpaceRNG = new RandomThreadMath();
        public Empire player;
    }

    public class UniverseData
    {
        public enum GameDifficulty
        {
            Easy,
            Normal,
            Hard,
            Brutal
        }

        public float FTLSpeedModifier = 1f;
        public bool GravityWells;
        public Vector2 Size;
        public List<Empire> EmpireList = new List<Empire>();
    }

    public class SolarSystem
    {
        public string Name = "";
        public Vector2 Position;
        public List<Ship> ShipList = new List<Ship>();
        public List<Planet> PlanetList = new List<Planet>();
        public Dictionary<Empire, bool> ExploredDict = new Dictionary<Empire, bool>();
        public List<Empire> OwnerList = new List<Empire>();
        public float combatTimer;
        public float DangerTimer;

        public RandomThreadMath RNG = new RandomThreadMath();
    }

    public class Planet
    {
        public static UniverseScreen universeScreen;

        public string Name = "";
        public string Type;
        public Vector2 Position;
        public SolarSystem system;
        public Empire Owner;
        public float Population;
        public float Fertility;
        public float MineralRichness;
        public float GrossMoneyPT;
        public float NetResearchPerTurn;
        public float TotalMaintenanceCostsPerTurn;
        public bool HasWinBuilding;
        public List<Building> BuildingList = new List<Building>();
        public List<Troop> TroopsHere = new List<Troop>();
        public Dictionary<Empire, bool> ExploredDict = new Dictionary<Empire, bool>();

        public void UpdateIncomes()
        {
        }

        public void UpdateOwnedPlanet()
        {
        }

        public bool AssignTroopToTile(Troop troop)
        {
            TroopsHere.Add(troop);
            return true;
        }

        public bool AllowInfantry;

        public bool CanBuildInfantry() => AllowInfantry;

        public enum ColonyType
        {
            Core,
            Colony,
            Industrial,
            Research,
            Agricultural,
            Military
        }

        public bool habitable = true;
        public ColonyType colonyType;
        public float FoodHere;
        public float ProductionHere;
        public float MAX_STORAGE;
        public float MaxPopulation;
        public float MaxPopBonus;
        public float TerraformPoints;
        public int Crippled_Turns;
        public List<Projectile> Projectiles = new List<Projectile>();
        public BatchRemovalCollection<QueueItem> ConstructionQueue = new BatchRemovalCollection<QueueItem>();

        public void InitializeSliders(Empire o)
        {
        }

        public void AssignBuildingToTileOnColonize(Building b)
        {
        }
    }

    public class Building
    {
        public string Name = "";
        public float Cost;
        public bool IsCommodity;

        public bool Unique;
    }

    public class Troop
    {
        public string Name = "";
        public string Description = "";
        public Empire Owner;

        public float Strength;

        public Empire GetOwner() => Owner;
    }

    public class Notification
    {
        public Empire RelevantEmpire;
        public string Message;
        public object ReferencedItem1;
        public string IconPath;
        public string Action;
        public Rectangle ClickRect;
        public Rectangle DestinationRect;
    }

    public class NotificationManager
    {
        public Rectangle NotificationArea = new Rectangle(0, 0, 80, 600);
        public List<Notification> NotificationList = new List<Notification>();
        private UniverseScreen screen;

        public NotificationManager(UniverseScreen screen)
        {
            this.screen = screen;
        }

        private void Add(string message, Empire empire, object item, string action)
        {
            NotificationList.Add(new Notification { Message = message, RelevantEmpire = empire, ReferencedItem1 = item, Action = action });
        }

        public void AddBeingInvadedNotification(SolarSystem beingInvaded, Empire Invader) => Add(beingInvaded.Name, Invader, beingInvaded, "SnapToSystem");
        public void AddEmpireDiedNotification(Empire thatDied) => Add(thatDied.data.Traits.Name, thatDied, null, null);
        public void AddSurrendered(Empire Absorber, Empire Target) => Add(Target.data.Traits.Name, Absorber, Target, null);
        public void AddPeacefulMergerNotification(Empire Absorber, Empire Target) => Add(Target.data.Traits.Name, Absorber, Target, null);
        public void AddMoneyWarning() => Add("Money", null, null, null);
        public void AddRebellionNotification(Planet beingInvaded, Empire Invader) => Add(beingInvaded.Name, Invader, beingInvaded, "SnapToPlanet");
        public void AddResearchComplete(string unlocked, Empire emp) => Add(unlocked, emp, unlocked, "ResearchScreen");

        public void AddColonizedNotification(Planet wasColonized, Empire emp) => Add(wasColonized.Name, emp, wasColonized, "SnapToPlanet");
    }

    public class YouLoseScreen : GameScreen
    {
    }

    public class YouWinScreen : GameScreen
    {
        public string Text;

        public YouWinScreen()
        {
        }

        public YouWinScreen(string text)
        {
            Text = text;
        }
    }

    public class DiplomacyScreen : GameScreen
    {
        public Empire Them;
        public Empire Us;
        public string Which;

        public DiplomacyScreen(Empire e, Empire us, string which)
        {
            Them = e;
            Us = us;
            Which = which;
        }
    }

    public class Encounter
    {
        public string Name = "";
        public string Faction = "";
    }

    public class EncounterPopup : GameScreen
    {
        public Encounter Encounter;

        public EncounterPopup(UniverseScreen s, Empire playerEmpire, Empire targetEmp, object resolutions, Encounter e)
        {
            Encounter = e;
        }
    }
}
