// Stand-in for the host game's empire AI: plain state, only what the mod uses.
using System.Collections.Generic;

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

        public void Update()
        {
        }

        public void FactionUpdate()
        {
        }

        public void TriggerRefit()
        {
        }
    }

    public class ThreatMatrix
    {
        public Dictionary<Ship, Empire> Pins = new Dictionary<Ship, Empire>();

        public void UpdatePin(Ship ship)
        {
            lock (Pins)
                Pins[ship] = ship.loyalty;
        }
    }

    public class DefensiveCoordinator
    {
        public BatchRemovalCollection<Ship> DefensiveForcePool = new BatchRemovalCollection<Ship>();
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
        public System.Guid guid = System.Guid.NewGuid();
        public System.Guid TetherTarget;
        public Microsoft.Xna.Framework.Vector2 TetherOffset;
        public Microsoft.Xna.Framework.Vector2 BuildPosition;
        public string ToBuildUID;
        public Gameplay.Ship beingBuilt;
        private Planet markedPlanet;
        private Gameplay.Fleet fleet;
        private Planet PlanetBuildingAt;

        public Planet GetMarkedPlanet() => markedPlanet;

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
        public string Name = "";
    }

    public class DiplomaticTraits
    {
        public List<DTrait> DiplomaticTraitsList = new List<DTrait>();
    }
}
