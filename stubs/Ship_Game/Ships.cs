// Stand-in for the host game's ships, their AI and fleets: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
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
        Exterminate,
        SystemDefender
    }

    public class Ship
    {
        public static UniverseScreen universeScreen;

        public string Name = "";
        public string Role = "";
        public Empire loyalty;
        public Vector2 Center;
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

    public class ModuleSlot
    {
        public ShipModule module;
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
    }
}
