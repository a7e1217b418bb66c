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
        Rebase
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
        public Vector2 Position;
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
        public ShipData GetShipData() => new ShipData { Name = Name, Role = Role };
        public float GetCost(Empire e) => 0f;

        public void AddGood(string UID, int Amount)
        {
            CargoDict[UID] = CargoDict[UID] + Amount;
        }

        public void TetherToPlanet(Planet p)
        {
        }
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

        public void OrderDeepSpaceBuild(Goal goal)
        {
        }
    }

    public class Fleet
    {
        public Empire Owner;
        public string Name = "";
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
        public string Role = "";
        public bool IsShipyard;
    }

    public class ShipModule
    {
        public string UID = "";
        public float Health;
        public float HealthMax;
        public float BonusRepairRate;
        public float PowerRadius;
    }
}
