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

        public Guid guid = Guid.NewGuid();
        public bool Active = true;
        public bool Deleted;
        public bool InCombat;
        public bool BaseCanWarp;
        public bool IsWarpCapable;
        public float BaseStrength;
        public float PowerDraw;
        public float PowerFlowMax;
        public float PowerStoreMax;
        public float velocityMaximum;
        public int Size;
        public int TechScore;
        public Ship Mothership;
        public Fleet fleet;
        public ShipData shipData;
        public List<ShipModule> BombBays = new List<ShipModule>();
        public List<ShipModule> Hangars = new List<ShipModule>();
        public List<Troop> TroopList = new List<Troop>();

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
        public MilitaryTask Task;
    }
}

namespace Ship_Game
{
    public class ShipData
    {
        public string Name = "";
        public string Hull = "";
        public bool IsOrbitalDefense;
        public List<ModuleSlotData> ModuleSlotList = new List<ModuleSlotData>();
    }

    public class ShipModule
    {
        public string UID = "";
        public int MaximumHangarShipSize;
        public bool IsTroopBay;
    }
}
