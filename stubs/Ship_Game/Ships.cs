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
        Rebase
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

        public bool Inhibited;
        public float InhibitedTimer;
        public bool isSpooling;
        public bool RecallFightersBeforeFTL;
        public float speed;
        public bool disabled;
        public bool dying;
        public bool EnginesKnockedOut;
        public float ScuttleTimer;
        public float SensorRange;
        public bool IsWarpCapable;
        public MoveState engineState;
        public float PowerCurrent;
        public float PowerStoreMax;
        public AudioListener audioListener;
        public AudioEmitter emitter;
        public List<ModuleSlot> ModuleSlotList = new List<ModuleSlot>();
        public float BaseStrength;
        public float Mass;
        public float mass;
        public float ShipMass;
        public float Thrust;
        public float PowerFlowMax;
        public float PowerDraw;
        public float shield_max;
        public float shield_power;
        public float shield_percent;
        public float armor_max;
        public int CrewRequired;
        public int CrewSupplied;
        public float WarpMassCapacity;
        public float WarpThrust;
        public int Size;
        public int number_alive_modules;
        public float number_Internal_modules;
        public float number_Alive_Internal_modules;
        public float velocityMaximum;
        public float OrdinanceMax;
        public float Ordinance;
        public float OrdAddedPerSecond;
        public float rotationRadiansPerSecond;
        public float Health;
        public float HealthMax;
        public int TroopCapacity;
        public float MechanicalBoardingDefense;
        public float TroopBoardingDefense;
        public List<Troop> TroopList = new List<Troop>();
        public bool HasTroopBay;
        public List<Weapon> Weapons = new List<Weapon>();
        public Ship Mothership;
        public bool isCloaking;
        public float maxWeaponsRange;
        public bool InFrustum;
        private int FTLCount;
        private float FTLSpeed;
        private bool troopsOut;
        private Dictionary<string, float> MaxGoodStorageDict = new Dictionary<string, float>();
        private Cue Jump;
        private ShipData shipData = new ShipData();
        private Planet TetheredTo;
        private List<ShipModule> Hangars = new List<ShipModule>();

        public enum MoveState
        {
            Sublight,
            Warp,
            AfterBurner
        }

        public List<ShipModule> GetHangars() => Hangars;
        public ShipData GetShipData() => shipData;
        public bool IsTethered() => TetheredTo != null;
        public Planet GetTether() => TetheredTo;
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
        public bool inOrbit;
        public CombatState CombatState;
        public GameplayObject Target;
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
        public string ShipStyle = "";
        public string SelectionGraphic = "";
    }

    public class ShipModule
    {
        public string UID = "";
        public bool isDummy;
        public bool Powered;
        public bool Active;
        public Weapon InstalledWeapon;
        public string hangarShipUID;
        public bool IsSupplyBay;
        public bool IsTroopBay;
        public ShipModuleType ModuleType;
        public float shield_power;
        public float shield_power_max;
        public float shield_radius;
        public float Health;
        public float HealthMax;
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
