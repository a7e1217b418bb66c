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

        public ShipData shipData = new ShipData();
        public Vector2 Position;
        private Planet TetheredTo;

        public Planet GetTether() => TetheredTo;

        public void TetherToPlanet(Planet p)
        {
            TetheredTo = p;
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

        public AIState DefaultAIState = AIState.AwaitingOrders;
    }

    public class Fleet
    {
        public Empire Owner;
        public string Name = "";
    }
}

namespace Ship_Game
{
    public class ShipData
    {
        public string Name = "";
        public string Hull = "";
        public string ShipStyle;
    }

    public class ShipModule
    {
        public string UID = "";
    }
}
