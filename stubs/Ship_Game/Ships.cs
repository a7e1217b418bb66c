// Stand-in for the host game's ships, their AI and fleets: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
        SystemDefender,
        Combat,
        ReturnToHangar,
        Colonize,
        FormationWarp,
        Ferrying,
        Flee,
        Bombard,
        AssaultPlanet,
        MoveTo,
        Orbit,
        DropOffGoods,
        BoardShip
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
        public Vector2 RelativeFleetOffset;
        public Vector2 FleetOffset;
        public bool EnginesKnockedOut;
        public bool IsWarpCapable;
        public bool InCombat;
        public bool Inhibited;
        public ShipData shipData = new ShipData();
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
        /// <summary>
        /// Always gives true, whereas the game waits for launched craft to return.
        /// </summary>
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

        /// <summary>
        /// Has an empty body, so the ship never goes to warp and engineState stays as it was.
        /// </summary>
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

        /// <summary>
        /// This overload and the two after it always give false, so no point is ever inside a
        /// weapon's arc; the game's versions test the point against the arc.
        /// </summary>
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

        public float yRotation;
        public float yBankAmount;
        public float maxBank;
        public bool isThrusting;
        public bool isTurning;
        public bool HasSupplyBays;
        public bool FightersOut;
        public bool ManualHangarOverride;
        public bool TroopsOut;
        public float CargoSpace_Used;
        public Vector2 VelocityLast;
        public Vector2 TetherOffset;
        public List<Projectile> Projectiles = new List<Projectile>();
        public List<ModuleSlot> ExternalSlots = new List<ModuleSlot>();
        public List<Rectangle> AreaOfOperation = new List<Rectangle>();
        public List<ShipModule> Shields = new List<ShipModule>();
        public float Cost;
        public float Range;
        public float FTLSpeed;
        public Planet TetheredTo;
        public List<ShipModule> GetShields() => Shields;
        public float GetCost(Empire e) => Cost;
        public float CalculateRange() => Range;
        public void AddGood(string UID, int Amount)
        {
            CargoDict[UID] = CargoDict[UID] + Amount;
            CargoSpace_Used += Amount;
        }

        public void HyperspaceReturn()
        {
            engineState = MoveState.Sublight;
        }

        public void QueueTotalRemoval()
        {
            Active = false;
        }

        /// <summary>
        /// Only marks the ship inactive and dying, with no cleanup or explosion as in the game.
        /// </summary>
        public void Die(GameplayObject killer, bool CleanupOnly)
        {
            Active = false;
            dying = true;
        }
    }

    public class ArtificialIntelligence
    {
        public AIState State = AIState.AwaitingOrders;
        public Ship Owner;

        public ArtificialIntelligence(Ship owner)
        {
            Owner = owner;
        }

        public void OrderTrade()
        {
            State = AIState.SystemTrader;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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

        public enum Plan
        {
            DoCombat,
            DropOffGoods,
            DropoffPassengers,
            InvadeOrbital,
            MineAsteroidDrop,
            MoveToWithin1000,
            PickupGoods,
            RotateToDesiredFacing,
            RotateToFaceMovePosition,
            StopAtEndOfMove,
            SupplyShip,
            ApplyFinalMovementFacing
        }

        public class ShipGoal
        {
            public Plan Plan;
            public Vector2 MovePosition;
            public float DesiredFacing;
            public float SpeedLimit;
            public float VariableNumber;
            public string VariableString;
            public Planet TargetPlanet;
            public Fleet fleet;
            public Goal goal;

            public ShipGoal(Plan p, Vector2 pos, float facing)
            {
                Plan = p;
                MovePosition = pos;
                DesiredFacing = facing;
            }
        }

        public static UniverseScreen universeScreen;

        public bool hasPriorityTarget;
        public bool HasPriorityOrder;
        public bool HadPO;
        public bool IgnoreCombat;
        public bool Intercepting;
        public bool BadGuysNear;
        public bool ReadyToWarp = true;
        public CombatAI CombatAI = new CombatAI();
        public Queue<Vector2> ActiveWayPoints = new Queue<Vector2>();
        public List<Ship> TargetQueue = new List<Ship>();
        public List<Ship> FriendliesNearby = new List<Ship>();
        public List<Ship> PotentialTargets = new List<Ship>();
        public BatchRemovalCollection<ShipWeight> NearbyShips = new BatchRemovalCollection<ShipWeight>();
        public Ship EscortTarget;
        public Planet OrbitTarget;
        public Planet ColonizeTarget;
        public Planet start;
        public Planet end;
        public string FoodOrProd;
        public SolarSystem SystemToDefend;
        private float findNewPosTimer;
        private Vector2 OrbitPos;
        private float OrbitalAngle;
        private Planet awaitClosest;
        private float TryRepairsTimer;
        private FleetDataNode node;
        private Vector2 FinalFacingVector;
        private float DesiredFacing;
        private GameplayObject fireTarget;
        private float ScanForThreatTimer;
        private float runTimer;
        private bool AttackRunStarted;
        private Vector2 aiNewDir;
        private float AttackRunAngle;
        private Vector2 AttackVector;
        private float DistanceLast;
        private Goal ColonizeGoal;
        private float countdown;

        private void DoRepairDroneLogic(Weapon w, float elapsedTime)
        {
        }

        public void OrderLandAllTroops(Planet target)
        {
            OrbitTarget = target;
            State = AIState.AssaultPlanet;
        }

        public void OrderResupplyNearest()
        {
            State = AIState.Resupply;
        }

        public void OrderTroopToBoardShip(Ship s)
        {
            EscortTarget = s;
            State = AIState.BoardShip;
        }

        public void OrderColonization(Planet toColonize)
        {
            ColonizeTarget = toColonize;
            State = AIState.Colonize;
        }

        public void OrderMineAsteroids()
        {
        }

        public void OrderReturnToHangar()
        {
            State = AIState.ReturnToHangar;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void SetCombatStatus(float elapsedTime) { }
        /// <summary>
        /// Returns the current Target unchanged without scanning for targets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public GameplayObject ScanForCombatTargets(Vector2 Position, float Radius) => Target;
        [MethodImpl(MethodImplOptions.NoInlining)] private void FireOnTarget(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void FireOnTargetNonVisible(Weapon w, GameplayObject fireTarget) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoOrbit(Planet OrbitTarget, float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void AwaitOrders(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void AwaitOrdersPlayer(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoCombat(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoNonFleetArtillery(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoAttackRun(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoHoldPositionCombat(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoAssaultShipCombat(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoEvadeCombat(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] public void OrderAssaultPlanet(Planet p) { OrbitTarget = p; }
        /// <summary>
        /// Only stores the position: no course is plotted and no order is queued, unlike the game.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void OrderMoveTowardsPosition(Vector2 position, float desiredFacing, Vector2 fVec, bool ClearOrders) { MovePosition = position; }
        [MethodImpl(MethodImplOptions.NoInlining)] private void RotateToFaceMovePosition(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void RotateToDesiredFacing(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void RotateInLineWithVelocity(float elapsedTime, ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoReturnToHangar(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void ScrapShip(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void MoveToWithin1000(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void MoveToWithin1000Fleet(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void MakeFinalApproach(float elapsedTime, ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void MakeFinalApproachFleet(float elapsedTime, ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void StopWithBackwardsThrust(float elapsedTime, ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void Stop(float elapsedTime, ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void PlotCourseToNew(Vector2 endPos, Vector2 startPos) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void Colonize(Planet TargetPlanet) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoRebase(ShipGoal Goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoSystemDefense(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoOreDrop(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void PickupPassengers() { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DropoffPassengers() { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoDeploy(ShipGoal shipgoal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void PickupGoods() { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DropoffGoods() { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoMineAsteroids(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoTroopToShip(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoBoardShip(float elapsedTime) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoSupplyShip(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoRefit(float elapsedTime, ShipGoal goal) { }
        [MethodImpl(MethodImplOptions.NoInlining)] private void DoLandTroop(float elapsedTime, ShipGoal goal) { }

        public ArtificialIntelligence()
        {
        }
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

        public List<FleetDataNode> DataNodes = new List<FleetDataNode>();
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

    public class ShipModule : GameplayObject
    {
        public float HealthMax;
        public float BonusRepairRate;
        public float PowerRadius;

        public int MaximumHangarShipSize;
        public bool IsTroopBay;

        public bool isDummy;
        public bool Powered;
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
        public Vector2 XMLPosition;
        private Ship hangarShip;

        public Ship GetHangarShip() => hangarShip;

        public void LaunchBoardingParty(Troop troop)
        {
            hangarShip = new Ship { TroopList = { troop } };
        }

        public float hangarTimerConstant;
        public string DeployBuildingOnColonize;
        public float numberOfFood;
        public float numberOfEquipment;
        public float numberOfColonists;
        public Gameplay.ModuleSlot installedSlot;
        public Gameplay.Ship Parent;
        public Gameplay.Ship GetParent() => Parent;
        public void SetHangarShip(Gameplay.Ship ship)
        {
            hangarShip = ship;
        }
    }
}
