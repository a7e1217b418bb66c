// Stand-in for the host game's empire planning and what it reads: areas of operation, military tasks, space roads, wars, queue items, module slots, ship orders.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public class AO
    {
        public Vector2 Position;
        public float Radius;
        public int ThreatLevel;
        private Planet CoreWorld;

        public AO(Planet p, float Radius)
        {
            CoreWorld = p;
            Position = p.Position;
            this.Radius = Radius;
        }

        public Planet GetPlanet() => CoreWorld;

        public void Update()
        {
        }
    }

    public class MilitaryTask
    {
        public enum TaskType
        {
            ClearAreaOfEnemies,
            AssaultPlanet,
            GlassPlanet,
            DefendClaim
        }

        public TaskType type;
        public Vector2 AO;
        public float AORadius;
        public bool IsToughNut;
        public Guid TargetPlanetGuid;
        public List<Guid> HeldGoals = new List<Guid>();
        private Planet TargetPlanet;
        private Empire empire;

        public MilitaryTask()
        {
        }

        public MilitaryTask(Vector2 location, float radius, List<Goal> GoalsToHold, Empire Owner)
        {
            type = TaskType.ClearAreaOfEnemies;
            AO = location;
            AORadius = radius;
            foreach (Goal goal in GoalsToHold)
                HeldGoals.Add(goal.guid);
            empire = Owner;
        }

        public Planet GetTargetPlanet() => TargetPlanet;

        public void SetTargetPlanet(Planet p)
        {
            TargetPlanet = p;
        }

        public void SetEmpire(Empire e)
        {
            empire = e;
        }

        public void Evaluate(Empire e)
        {
        }

        public void EndTask()
        {
        }
    }
}

namespace Ship_Game
{
    public class War
    {
    }

    public class SpaceRoad
    {
        public List<RoadNode> RoadNodesList = new List<RoadNode>();
        public int NumberOfProjectors;
        private SolarSystem Origin;
        private SolarSystem Destination;

        public SpaceRoad(SolarSystem Origin, SolarSystem Destination, Empire empire)
        {
            this.Origin = Origin;
            this.Destination = Destination;
        }

        public SolarSystem GetOrigin() => Origin;
        public SolarSystem GetDestination() => Destination;
    }

    public class RoadNode
    {
        public Vector2 Position;
        public Gameplay.Ship Platform;
    }

    public class ModuleSlotData
    {
        public string InstalledModuleUID;
    }
}
