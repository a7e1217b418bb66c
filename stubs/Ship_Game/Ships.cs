// Stand-in for the host game's ships, their AI and fleets: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game.Gameplay;

namespace Ship_Game.Gameplay
{
    public enum AIState
    {
        AwaitingOrders,
        PassengerTransport,
        SupplyShuttle,
        Resupply,
        Scrap,
        ExploreSector,
        SystemTrader,
        Rebase,
        Exterminate,
        SystemDefender
    }

    public class Ship : GameplayObject
    {
        public static UniverseScreen universeScreen;

        public string Name = "";
        public string Role = "";
        public Empire loyalty;
        public bool isColonyShip;
        public float CargoSpace_Max;
        public bool isCloaked;
        public bool isDecloaking;
        public int Level;
        public bool inSensorRange;
        public bool inborders;
        public bool PlayerShip;
        public float Strength;
        public float Maintenance;
        public SolarSystem system;
        private ArtificialIntelligence AI;

        public Ship()
        {
            AI = new ArtificialIntelligence(this);
        }

        public ArtificialIntelligence GetAI() => AI;
        public bool isPlayerShip() => PlayerShip;
        public SolarSystem GetSystem() => system;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetStrength() => Strength;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetMaintCost() => Maintenance;

        public void DoExplore()
        {
            AI.State = AIState.ExploreSector;
        }

        public bool IsPlayerDesign;
        public bool Deleted;
        public bool reserved;
        public bool FromSave;
        public Fleet fleet;
        public float speed;
        public Vector2 Position;
        public Vector2 RelativeFleetOffset;
        public Vector2 FleetOffset;
        public bool EnginesKnockedOut;
        public bool IsWarpCapable;
        public bool InCombat;
        public bool Inhibited;
        public bool Active;
        public ShipData shipData = new ShipData();
        private Planet TetheredTo;

        public Planet GetTether() => TetheredTo;

        public void TetherToPlanet(Planet p)
        {
            TetheredTo = p;
        }

        public Guid guid = Guid.NewGuid();
        public string VanityName = "";
        public float PowerCurrent;
        public float PowerStoreMax;
        public float Ordinance;
        public float OrdinanceMax;
        public float Health;
        public float HealthMax;
        public float LastHitTimer;
        public float InCombatTimer;
        public int TroopCapacity;
        public List<Troop> TroopList = new List<Troop>();
        public List<ModuleSlot> ModuleSlotList = new List<ModuleSlot>();
        private Dictionary<string, float> CargoDict = new Dictionary<string, float>();
        private Dictionary<string, float> MaxGoodStorageDict = new Dictionary<string, float>();

        public Dictionary<string, float> GetCargo() => CargoDict;
        public Dictionary<string, float> GetMaxGoods() => MaxGoodStorageDict;
        public float GetCost(Empire e) => 0f;

        public void AddGood(string UID, int Amount)
        {
            CargoDict[UID] = CargoDict[UID] + Amount;
        }

        public bool BaseCanWarp;
        public float BaseStrength;
        public float PowerDraw;
        public float PowerFlowMax;
        public float velocityMaximum;
        public int Size;
        public int TechScore;
        public Ship Mothership;
        public List<ShipModule> BombBays = new List<ShipModule>();
        public List<ShipModule> Hangars = new List<ShipModule>();

        public List<ShipModule> GetHangars() => Hangars;
        public int GetTechScore() => TechScore;
        public ShipData GetShipData() => shipData;

        public float InhibitedTimer;
        public bool isSpooling;
        public bool RecallFightersBeforeFTL;
        public bool disabled;
        public bool dying;
        public float ScuttleTimer;
        public float SensorRange;
        public MoveState engineState;
        public AudioListener audioListener;
        public AudioEmitter emitter;
        public float Mass;
        public float mass;
        public float ShipMass;
        public float Thrust;
        public float shield_max;
        public float shield_power;
        public float shield_percent;
        public float armor_max;
        public int CrewRequired;
        public int CrewSupplied;
        public float WarpMassCapacity;
        public float WarpThrust;
        public int number_alive_modules;
        public float number_Internal_modules;
        public float number_Alive_Internal_modules;
        public float OrdAddedPerSecond;
        public float rotationRadiansPerSecond;
        public float MechanicalBoardingDefense;
        public float TroopBoardingDefense;
        public bool HasTroopBay;
        public List<Weapon> Weapons = new List<Weapon>();
        public bool isCloaking;
        public float maxWeaponsRange;
        public bool InFrustum;
        private int FTLCount;
        private float FTLSpeed;
        private bool troopsOut;
        private Cue Jump;
        public enum MoveState
        {
            Sublight,
            Warp,
            AfterBurner
        }
        public bool IsTethered() => TetheredTo != null;
        public float GetSTLSpeed() => velocityMaximum;
        public float GetAfterBurnerSpeed() => velocityMaximum;
        public bool DoneRecovering() => true;

        public void RecoverAssaultShips()
        {
        }

        public void RecoverFighters()
        {
        }

        public void ResetJumpTimer()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EngageStarDrive()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializeStatus()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ScrambleAssaultShips()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckIfInsideFireArc(Weapon w, Vector3 PickedPos) => false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckIfInsideFireArc(Weapon w, Vector2 PickedPos) => false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckIfInsideFireArc(Weapon w, Vector2 PickedPos, float Rotation) => false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RenderOverlay(SpriteBatch spriteBatch, Rectangle where, bool ShowModules)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetFTLSpeed() => FTLSpeed;
    }

    public class ArtificialIntelligence
    {
        public AIState State = AIState.AwaitingOrders;
        private Ship Owner;

        public ArtificialIntelligence(Ship owner)
        {
            Owner = owner;
        }

        public void OrderTrade()
        {
            State = AIState.SystemTrader;
        }

        public void OrderTransportPassengers()
        {
            State = AIState.PassengerTransport;
        }

        public void OrderRebaseToNearest()
        {
            State = AIState.Rebase;
        }

        public Vector2 MovePosition;
        public AIState DefaultAIState = AIState.AwaitingOrders;

        public void OrderDeepSpaceBuild(Goal goal)
        {
        }

        public LinkedList<ShipGoal> OrderQueue = new LinkedList<ShipGoal>();

        public void OrderScrapShip()
        {
            State = AIState.Scrap;
        }

        public bool inOrbit;
        public CombatState CombatState;
        public GameplayObject Target;
    }

    public class Fleet
    {
        public Empire Owner;
        public string Name = "";

        public List<Ship> Ships = new List<Ship>();
        public float speed;
        public float facing;
        public Vector2 Position;

        public Fleet()
        {
        }

        public Fleet(bool temp, List<Ship> shiplist)
        {
            Ships.AddRange(shiplist);
        }

        public void AssignPositions(float facing)
        {
            this.facing = facing;
            foreach (Ship ship in Ships)
                ship.FleetOffset = ship.RelativeFleetOffset;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddShip(Ship shiptoadd)
        {
            Ships.Add(shiptoadd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSpeed()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Vector2 findAveragePosition() => Position;

        public MilitaryTask Task;
    }
}

namespace Ship_Game
{
    public class ShipData
    {
        public string Name = "";
        public string Hull = "";
        public string ShipStyle;

        public string Role = "";
        public bool IsShipyard;

        public bool IsOrbitalDefense;
        public List<ModuleSlotData> ModuleSlotList = new List<ModuleSlotData>();

        public string SelectionGraphic = "";
    }

    public class ShipModule
    {
        public string UID = "";
        public float Health;
        public float HealthMax;
        public float BonusRepairRate;
        public float PowerRadius;

        public int MaximumHangarShipSize;
        public bool IsTroopBay;

        public bool isDummy;
        public bool Powered;
        public bool Active;
        public Weapon InstalledWeapon;
        public string hangarShipUID;
        public bool IsSupplyBay;
        public ShipModuleType ModuleType;
        public float shield_power;
        public float shield_power_max;
        public float shield_radius;
        public int XSIZE;
        public float ResourceStorageAmount;
        public string ResourceStored;
        public int TroopsSupplied;
        public float SensorRange;
        public int TroopCapacity;
        public float MechanicalBoardingDefense;
        public float Mass;
        public float WarpMassCapacity;
        public float thrust;
        public float PowerStoreMax;
        public float PowerFlowMax;
        public float PowerDraw;
        public float Cargo_Capacity;
        public float OrdinanceCapacity;
        public float hangarTimer;
        public float FieldOfFire;
        public float facing;
        public Vector2 Center;
        public Vector2 XMLPosition;
        private Ship hangarShip;

        public Ship GetHangarShip() => hangarShip;

        public void LaunchBoardingParty(Troop troop)
        {
        }
    }
}
