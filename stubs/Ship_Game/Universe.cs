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
        public Vector3 camPos;

        public UniverseScreen()
        {
            NotificationManager = new NotificationManager(this);
        }

        public Dictionary<System.Guid, Planet> PlanetsDict = new Dictionary<System.Guid, Planet>();
        public float camHeight;
        public Empire player;
        public enum UnivScreenState
        {
            ShipView,
            SystemView,
            SectorView
        }

        private float MaxCamHeight;
        public bool Paused;
        public UnivScreenState viewState;

        public Microsoft.Xna.Framework.Audio.AudioListener listener = new Microsoft.Xna.Framework.Audio.AudioListener();
        public ParticleSystem flash = new ParticleSystem();
        public ParticleSystem explosionParticles = new ParticleSystem();
        public ParticleSystem sparks = new ParticleSystem();
        public GameScreen workersPanel;
        public bool LookingAtPlanet;

        public Vector2 Size;
        public UniverseData.GameDifficulty GameDifficulty = UniverseData.GameDifficulty.Normal;

        public static SpatialManager ShipSpatialManager = new SpatialManager();
        public RandomThreadMath DeepSpaceRNG = new RandomThreadMath();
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
        public List<Asteroid> AsteroidsList = new List<Asteroid>();

        public float GetActualStrengthPresent(Empire e) => 0f;

        public bool isVisible;

        public bool CombatInSystem;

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

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateOwnedPlanet()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AssignTroopToTile(Troop troop)
        {
            TroopsHere.Add(troop);
            return true;
        }

        public enum GoodState
        {
            STORE,
            IMPORT,
            EXPORT
        }

        public enum ColonyType
        {
            Core,
            Colony,
            Industrial,
            Research,
            Agricultural,
            Military
        }

        public ColonyType colonyType;
        public GoodState fs;
        public GoodState ps;
        public bool GovernorOn;
        public string Description = "";
        public string DevelopmentStatus = "";
        public int developmentLevel;
        public int planetType;
        public int Crippled_Turns;
        public float CombatTimer;
        public bool RecentCombat;
        public SolarSystem ParentSystem;
        public SceneObject SO = new SceneObject();
        public SpaceStation Station = new SpaceStation();
        public List<PlanetGridSquare> TilesList = new List<PlanetGridSquare>();
        public BatchRemovalCollection<QueueItem> ConstructionQueue = new BatchRemovalCollection<QueueItem>();
        public Dictionary<System.Guid, Ship> Shipyards = new Dictionary<System.Guid, Ship>();
        public List<string> CommoditiesPresent = new List<string>();
        public float MaxPopulation;
        public float MaxPopBonus;
        public float Density;
        public float FoodHere;
        public float ProductionHere;
        public float MAX_STORAGE;
        public float NetFoodPerTurn;
        public float NetProductionPerTurn;
        public float consumption;
        public float FlatFoodAdded;
        public float FoodPercentAdded;
        public float PlusProductionPerColonist;
        public float PlusFlatProductionPerTurn;
        public float ProductionPercentAdded;
        public float PlusFlatPopulationPerTurn;
        public float ShipBuildingModifier;
        public float FarmerPercentage;
        public float WorkerPercentage;
        public float ResearcherPercentage;
        public float ShieldStrengthCurrent;
        public float ShieldStrengthMax;
        public float TerraformPoints;
        public float TerraformToAdd;
        public float TotalOreExtracted;
        public bool HasShipyard;
        public bool AllowInfantry;
        private float PlusFoodPerColonist;
        private Shield shield = new Shield();
        private List<Building> BuildingsCanBuild = new List<Building>();
        private Dictionary<string, float> ResourcesDict = new Dictionary<string, float>();
        private int TurnsSinceTurnover;
        private float UpdateTimer;
        private float unfed;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DoGoverning()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyProductiontoQueue(float howMuch, int whichItem)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropBomb(Bomb bomb)
        {
        }

        public float GetNetProductionPerTurn() => NetProductionPerTurn;
        public List<Building> GetBuildingsWeCanBuildHere() => BuildingsCanBuild;
        public bool BuildingInQueue(string UID) => ConstructionQueue.Exists(q => q.isBuilding && q.Building.Name == UID);
        public float EstimateNetWithWorkerPct(float tax, float workers, float researchers) => 0f;

        public void AddBuildingToCQ(Building b)
        {
            ConstructionQueue.Add(new QueueItem { isBuilding = true, Building = b, Cost = b.Cost });
        }

        public bool TryBiosphereBuild(Building b, QueueItem qi) => false;

        public void ScrapBuilding(Building b)
        {
            BuildingList.Remove(b);
        }

        public void ApplyStoredProduction()
        {
        }

        public void EstimateTaxes(float rate)
        {
        }

        public void Terraform()
        {
        }


        public bool CanBuildInfantry() => AllowInfantry;
        public bool habitable;
        public System.Guid guid;

        public void AssignBuildingToSpecificTile(Building b, PlanetGridSquare pgs)
        {
            pgs.building = b;
            BuildingList.Add(b);
        }

        public bool AssignTroopToNearestAvailableTile(Troop t, PlanetGridSquare tile)
        {
            TroopsHere.Add(t);
            return true;
        }

        public float MaxProductionPotential;
        public float GetMaxProductionPotential() => MaxProductionPotential;


        public List<Projectile> Projectiles = new List<Projectile>();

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
        public int Strength;
        public int CombatStrength;
        public float Maintenance;
        public bool BuildOnlyOnce;
        public bool AllowShipBuilding;
        public string EventOnBuild;
        public string EventTriggerUID = "";
        public string ResourceCreated;
        public string ResourceConsumed;
        public string CommodityRequired;
        public float ConsumptionPerTurn;
        public float OutputPerTurn;
        public float PlusFlatPopulation;
        public float MinusFertilityOnBuild;
        public float PlusFlatProductionAmount;
        public float PlusProdPerColonist;
        public float PlusProdPerRichness;
        public float PlusFlatResearchAmount;
        public float PlusResearchPerColonist;
        public float PlusFlatFoodAmount;
        public float PlusFoodPerColonist;
        public float PlusTaxPercentage;
        public float CreditsPerColonist;
        public float StorageAdded;
        public float PlusTerraformPoints;

        public bool Unique;
    }

    public class Troop
    {
        public string Name = "";
        public string Description = "";
        public Empire Owner;

        public void SetOwner(Empire e)
        {
            Owner = e;
        }

        public float Strength;
        public string TargetType = "";
        private Planet p;

        public Empire GetOwner() => Owner;

        public void SetPlanet(Planet p)
        {
            this.p = p;
        }

        public int SoftAttack;
        public int HardAttack;
        private Ship ship;

        public void SetShip(Ship s)
        {
            ship = s;
        }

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
        public bool ShowMessage;
        public float transitionElapsedTime;
        public float transDuration = 1f;
    }

    public class NotificationManager
    {
        public Rectangle NotificationArea = new Rectangle(0, 0, 80, 600);
        public BatchRemovalCollection<Notification> NotificationList = new BatchRemovalCollection<Notification>();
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

        private ScreenManager ScreenManager;

        public NotificationManager(ScreenManager ScreenManager, UniverseScreen screen)
        {
            this.ScreenManager = ScreenManager;
            this.screen = screen;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update(float elapsedTime)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HandleInput(InputState input)
        {
            return false;
        }

        public void SnapToPlanet(Planet p)
        {
        }

        public void SnapToSystem(SolarSystem system)
        {
        }

        public void SnapToCombat(Planet p)
        {
        }

        public void AddPlanetDiedNotification(Planet died, Empire owner) => Add(died.Name, owner, died, "SnapToPlanet");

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
