// Stand-in for the host game's ship combat and orders: game objects, weapons, projectiles, slots, the spatial manager, combat weights, fleet nodes, build items and roads; plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public class GameplayObject
    {
        public bool Active = true;
        public Vector2 Center;
        public Vector2 Position;
        public Vector2 Velocity;
        public float Rotation;
        public float Radius;
        public float Health;

        public virtual bool Damage(GameplayObject source, float damageAmount)
        {
            Health -= damageAmount;
            return true;
        }
    }

    public class Weapon
    {
        public Ship Owner;
        public ShipModule moduleAttachedTo;
        public Vector2 Center;
        public string WeaponType = "";
        public float timeToNextFire;
        public float fireDelay;
        public float ProjectileSpeed;
        public float DamageAmount;
        public float OrdinanceRequiredToFire;
        public float PowerRequiredToFire;
        public int SalvoCount;
        public bool isBeam;
        public bool explodes;
        public bool IsRepairDrone;
        public bool TruePD;
        public bool Tag_PD;
        public bool Tag_Intercept;
        public bool Tag_SpaceBomb;

        public Ship GetOwner() => Owner;

        public void Fire(Vector2 direction)
        {
        }

        public void FireMissile(Vector2 direction, GameplayObject target)
        {
        }

        public void FireTargetedBeam(Vector2 destination, GameplayObject target)
        {
        }
    }

    public class Projectile : GameplayObject
    {
        public Weapon weapon;
    }

    public enum Restrictions
    {
        I,
        IO,
        O,
        E
    }

    public enum ShipModuleType
    {
        Dummy,
        Colony,
        Hangar,
        Shield
    }

    public class ModuleSlot
    {
        public ShipModule module;
        public Restrictions Restrictions;
        public Guid HangarshipGuid;
    }

    public class SpatialManager
    {
        public List<GameplayObject> CollidableObjects = new List<GameplayObject>();

        public List<GameplayObject> GetNearby(Ship ship) => new List<GameplayObject>(CollidableObjects);
    }

    public enum CombatState
    {
        Artillery,
        OrbitLeft,
        OrbitRight,
        AttackRuns,
        HoldPosition,
        Evade,
        AssaultShip
    }

    public class CombatAI
    {
        public float PreferredEngagementDistance;
        public float VultureWeight;
        public float SmallAttackWeight;
        public float MediumAttackWeight;
        public float LargeAttackWeight;
        public float SelfDefenseWeight;
    }

    public class ShipWeight
    {
        public Ship ship;
        public float weight;
    }
}

namespace Ship_Game
{
    public class RandomThreadMath
    {
        private Random random = new Random();

        public float RandomBetween(float min, float max) => min + (float)random.NextDouble() * (max - min);

        public Vector2 RandomDirection()
        {
            float angle = RandomBetween(0f, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }

    public class FleetDataNode
    {
        public Vector2 FleetOffset;
        public Guid GoalGUID;
        private Gameplay.Ship Ship;

        public Gameplay.Ship GetShip() => Ship;
    }

    public class QueueItem
    {
        public bool isShip;
        public bool isRefit;
        public float productionTowards;
        public float Cost;
        public ShipData sData;
        public Goal Goal;
    }

    public class SpaceRoad
    {
        public List<RoadNode> RoadNodesList = new List<RoadNode>();
    }

    public class RoadNode
    {
        public Vector2 Position;
        public Gameplay.Ship Platform;
    }
}
