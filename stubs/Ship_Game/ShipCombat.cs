// Stand-in for the host game's ship combat and orders: the spatial manager, combat weights and fleet nodes; plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public class SpatialManager
    {
        public List<GameplayObject> CollidableObjects = new List<GameplayObject>();

        /// <summary>
        /// Gives a copy of every collidable object whatever its distance from the ship; the game's
        /// version limits the result to nearby objects.
        /// </summary>
        public List<GameplayObject> GetNearby(Ship ship) => new List<GameplayObject>(CollidableObjects);
    }

    public enum CombatState
    {
        Artillery = 1,
        OrbitLeft,
        OrbitRight,
        AttackRuns,
        HoldPosition,
        Evade,
        AssaultShip,
        ShortRange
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
}
