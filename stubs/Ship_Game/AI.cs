// Stand-in for the host game's empire AI: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace Ship_Game.Gameplay
{
    public class GSAI
    {
        public BatchRemovalCollection<Goal> Goals = new BatchRemovalCollection<Goal>();
        public ThreatMatrix ThreatMatrix = new ThreatMatrix();
        public DefensiveCoordinator DefensiveCoordinator = new DefensiveCoordinator();
        private Empire empire;

        public GSAI(Empire e)
        {
            empire = e;
        }

        /// <summary>
        /// Update has an empty body in this stub, so nothing here calls RunManagers or the
        /// planners; in the game, GSAI.Update does the empire AI's work for the turn, including
        /// RunManagers.
        /// </summary>
        public void Update()
        {
        }

        public void FactionUpdate()
        {
        }

        public void TriggerRefit()
        {
        }

        public void DeclareWarFromEvent(Empire them, WarType wt)
        {
        }

        public void DeclareWarOn(Empire them, WarType wt)
        {
            empire.GetRelations()[them].AtWar = true;
        }

        private enum ResearchStrategy
        {
            Random,
            Scripted
        }

        public List<AO> AreasOfOperations = new List<AO>();
        public BatchRemovalCollection<MilitaryTask> TaskList = new BatchRemovalCollection<MilitaryTask>();
        public List<MilitaryTask> TasksToAdd = new List<MilitaryTask>();
        private int numberOfShipGoals;
        private int numberTroopGoals;
        private int desired_ColonyGoals;
        private List<Planet> DesiredPlanets = new List<Planet>();
        private int DesiredAgentsPerHostile;
        private int DesiredAgentsPerNeutral;
        private int DesiredAgentCount;
        private int BaseAgents;
        private ResearchStrategy res_strat;
        private List<SolarSystem> MarkedForExploration = new List<SolarSystem>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunManagers()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateThreatMatrix()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SolarSystem AssignExplorationTarget(Ship queryingShip)
        {
            // This stub always returns null, whereas the game's AssignExplorationTarget picks a
            // system for the querying ship to explore.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunInfrastructurePlanner()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunExpansionPlanner()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunAgentManager()
        {
        }

        private void RunWarPlanner()
        {
        }

        private void RunDiplomaticPlanner()
        {
        }

        private float FindTaxRateToReturnAmount(float Amount)
        {
            return 0f;
        }

        public void CheckClaim(KeyValuePair<Empire, Relationship> ThemAndUs, Planet claimedPlanet)
        {
        }
    }

    public class ThreatMatrix
    {
        public Dictionary<Guid, Pin> Pins = new Dictionary<Guid, Pin>();

        public void UpdatePin(Ship ship)
        {
            lock (Pins)
                Pins[ship.guid] = new Pin { Position = ship.Center, Strength = ship.GetStrength(), EmpireName = ship.loyalty.data.Traits.Name };
        }

        public class Pin
        {
            public Vector2 Position;
            public float Strength;
            public string EmpireName = "";
        }

        public float PingRadarStr(Vector2 Position, float Radius, Empire Us)
        {
            float str = 0f;
            foreach (Pin pin in Pins.Values)
                if (Vector2.Distance(Position, pin.Position) <= Radius && pin.EmpireName != Us.data.Traits.Name)
                    str += pin.Strength;
            return str;
        }
    }

    public class DefensiveCoordinator
    {
        public BatchRemovalCollection<Ship> DefensiveForcePool = new BatchRemovalCollection<Ship>();

        public void ManageForcePool()
        {
        }
    }
}

namespace Ship_Game
{
    public enum GoalType
    {
        Colonize,
        DeepSpaceConstruction,
        BuildTroop,
        BuildShips,
        BuildScout,
        BuildFreighters
    }

    public class Goal
    {
        public string GoalName = "";
        public GoalType type;
        public Empire empire;

        public Goal()
        {
        }

        public Goal(Empire e)
        {
            empire = e;
        }
        public int Step;

        public void ReportShipComplete(Gameplay.Ship ship)
        {
        }

        public Guid guid = Guid.NewGuid();
        public bool Held;
        public string ToBuildUID = "";
        public Vector2 BuildPosition;
        private Planet markedPlanet;
        private Planet PlanetBuildingAt;

        public Goal(Vector2 BuildPosition, string platformUID, Empire Owner)
        {
            type = GoalType.DeepSpaceConstruction;
            this.BuildPosition = BuildPosition;
            ToBuildUID = platformUID;
            empire = Owner;
        }

        public Goal(Troop toCopy, Empire Owner, Planet p)
        {
            GoalName = "Build Troop";
            type = GoalType.BuildTroop;
            ToBuildUID = toCopy.Name;
            empire = Owner;
            PlanetBuildingAt = p;
        }

        public Goal(Planet toColonize, Empire e)
        {
            type = GoalType.Colonize;
            markedPlanet = toColonize;
            empire = e;
        }

        public Goal(string shipType, string forWhat, Empire e)
        {
            ToBuildUID = shipType;
            GoalName = forWhat;
            empire = e;
        }

        public Planet GetMarkedPlanet() => markedPlanet;

        public struct PlanetRanker
        {
            public Planet planet;
            public float PV;
            public float Distance;
        }
        public System.Guid TetherTarget;
        public Microsoft.Xna.Framework.Vector2 TetherOffset;
        public Gameplay.Ship beingBuilt;
        private Gameplay.Fleet fleet;

        public void SetFleet(Gameplay.Fleet f)
        {
            fleet = f;
        }

        public void SetPlanetWhereBuilding(Planet p)
        {
            PlanetBuildingAt = p;
        }
    }

    public class EconomicResearchStrategy
    {
        public List<Tech> TechPath = new List<Tech>();

        public class Tech
        {
            public string id;
        }
    }

    public class DiplomaticTraits
    {
        public List<DTrait> DiplomaticTraitsList = new List<DTrait>();
    }
}
