// Stand-in for the host game's ships, their AI and fleets: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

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

        public enum MoveState
        {
            Sublight,
            Warp
        }

        public MoveState engineState;
        public string VanityName = "";
        public float speed;
        public float velocityMaximum;
        public float rotationRadiansPerSecond;
        public float yRotation;
        public float yBankAmount;
        public float maxBank;
        public bool isThrusting;
        public bool isTurning;
        public bool isSpooling;
        public bool EnginesKnockedOut;
        public bool disabled;
        public bool dying;
        public bool InFrustum;
        public bool InCombat;
        public float InCombatTimer;
        public float SensorRange;
        public float maxWeaponsRange;
        public float Ordinance;
        public float OrdinanceMax;
        public float OrdAddedPerSecond;
        public float PowerCurrent;
        public float PowerStoreMax;
        public float HealthMax;
        public float shield_power;
        public int Size;
        public bool HasSupplyBays;
        public bool FightersOut;
        public bool ManualHangarOverride;
        public bool TroopsOut;
        public int TroopCapacity;
        public float MechanicalBoardingDefense;
        public float TroopBoardingDefense;
        public float CargoSpace_Used;
        public Vector2 VelocityLast;
        public Vector2 FleetOffset;
        public Vector2 RelativeFleetOffset;
        public Vector2 TetherOffset;
        public Ship Mothership;
        public Fleet fleet;
        public List<Weapon> Weapons = new List<Weapon>();
        public List<Projectile> Projectiles = new List<Projectile>();
        public List<ModuleSlot> ModuleSlotList = new List<ModuleSlot>();
        public List<ModuleSlot> ExternalSlots = new List<ModuleSlot>();
        public List<Troop> TroopList = new List<Troop>();
        public List<Rectangle> AreaOfOperation = new List<Rectangle>();
        public List<ShipModule> Hangars = new List<ShipModule>();
        public List<ShipModule> Shields = new List<ShipModule>();
        public float Cost;
        public float Range;
        public float FTLSpeed;
        public Planet TetheredTo;
        public ShipData shipData;
        private Dictionary<string, float> CargoDict = new Dictionary<string, float>();

        public List<ShipModule> GetHangars() => Hangars;
        public List<ShipModule> GetShields() => Shields;
        public Dictionary<string, float> GetCargo() => CargoDict;
        public float GetCost(Empire e) => Cost;
        public float CalculateRange() => Range;
        public bool IsTethered() => TetheredTo != null;
        public ShipData GetShipData() => shipData;

        public void AddGood(string UID, int Amount)
        {
            CargoDict[UID] = CargoDict[UID] + Amount;
            CargoSpace_Used += Amount;
        }

        public void TetherToPlanet(Planet p)
        {
            TetheredTo = p;
        }

        public void HyperspaceReturn()
        {
            engineState = MoveState.Sublight;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EngageStarDrive()
        {
            engineState = MoveState.Warp;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetFTLSpeed() => FTLSpeed;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckIfInsideFireArc(Weapon w, Vector2 PickedPos) => true;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ScrambleAssaultShips()
        {
        }

        public void RecoverAssaultShips()
        {
        }

        public void QueueTotalRemoval()
        {
            Active = false;
        }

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

        public GameplayObject Target;
        public bool hasPriorityTarget;
        public bool HasPriorityOrder;
        public bool HadPO;
        public bool IgnoreCombat;
        public bool Intercepting;
        public bool BadGuysNear;
        public bool inOrbit;
        public bool ReadyToWarp = true;
        public AIState DefaultAIState = AIState.AwaitingOrders;
        public CombatState CombatState;
        public CombatAI CombatAI = new CombatAI();
        public LinkedList<ShipGoal> OrderQueue = new LinkedList<ShipGoal>();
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
        public Vector2 MovePosition;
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

        public void OrderDeepSpaceBuild(Goal goal)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void SetCombatStatus(float elapsedTime) { }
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
        public Vector2 Position;
        public float speed;
        public List<Ship> Ships = new List<Ship>();
        public List<FleetDataNode> DataNodes = new List<FleetDataNode>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Vector2 findAveragePosition() => Position;
    }
}

namespace Ship_Game
{
    public class ShipData
    {
        public string Name = "";
        public string Hull = "";
    }

    public class ShipModule : Gameplay.GameplayObject
    {
        public string UID = "";
        public bool Powered = true;
        public bool IsSupplyBay;
        public bool IsTroopBay;
        public float hangarTimer;
        public float hangarTimerConstant;
        public float shield_power;
        public float facing;
        public Gameplay.ShipModuleType ModuleType;
        public string DeployBuildingOnColonize;
        public float numberOfFood;
        public float numberOfEquipment;
        public float numberOfColonists;
        public Gameplay.ModuleSlot installedSlot;
        public Gameplay.Ship Parent;
        private Gameplay.Ship hangarShip;

        public Gameplay.Ship GetParent() => Parent;
        public Gameplay.Ship GetHangarShip() => hangarShip;

        public void SetHangarShip(Gameplay.Ship ship)
        {
            hangarShip = ship;
        }
    }
}
