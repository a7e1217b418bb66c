// Stand-in for the host game's empires: plain state and plain bodies, only the members that the mod uses.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Ship_Game.Gameplay;

namespace Ship_Game
{
    public class Empire
    {
        public static UniverseScreen universeScreen;

        public EmpireData data = new EmpireData();
        public bool isFaction;
        public float Money;
        public float MoneyLastTurn;
        public float GrossTaxes;
        public float TotalTaxesCollected;
        public float TradeMoneyAddedThisTurn;
        public float totalMaint;
        public float AllTimeMaintTotal;
        public int TotalScore;
        public float TechScore;
        public float IndustrialScore;
        public float ExpansionScore;
        public float MilitaryScore;
        public string ResearchTopic = "";
        public float Research;
        public bool AutoFreighters;
        public bool AutoExplore;
        public List<Ship> KnownShips = new List<Ship>();
        public BatchRemovalCollection<InfluenceNode> BorderNodes = new BatchRemovalCollection<InfluenceNode>();
        public BatchRemovalCollection<InfluenceNode> SensorNodes = new BatchRemovalCollection<InfluenceNode>();

        private EconomicResearchStrategy economicResearchStrategy;
        private GSAI GSAI;
        private Dictionary<int, Fleet> FleetsDict = new Dictionary<int, Fleet>();
        private Dictionary<string, bool> UnlockedHullsDict = new Dictionary<string, bool>();
        private Dictionary<string, bool> UnlockedTroopDict = new Dictionary<string, bool>();
        private Dictionary<string, bool> UnlockedBuildingsDict = new Dictionary<string, bool>();
        private Dictionary<string, bool> UnlockedModulesDict = new Dictionary<string, bool>();
        private Dictionary<string, TechEntry> TechnologyDict = new Dictionary<string, TechEntry>();
        private List<Ship> ShipsToAdd = new List<Ship>();
        private bool isPlayer;
        private float updateContactsTimer;
        private List<Ship> UnownedShipsInOurBorders = new List<Ship>();
        private float UpdateTimer;
        private bool InitialziedHostilesDict;
        private List<Planet> OwnedPlanets = new List<Planet>();
        private Dictionary<Empire, Relationship> Relationships = new Dictionary<Empire, Relationship>();
        private Dictionary<SolarSystem, bool> HostilesPresent = new Dictionary<SolarSystem, bool>();
        private BatchRemovalCollection<Ship> OwnedShips = new BatchRemovalCollection<Ship>();
        private int numberForAverage;
        private float totalShipMaintenance;
        private float totalBuildingMaintenance;

        public Empire()
        {
        }

        public Empire(EmpireData data, bool isPlayer)
        {
            this.data = data;
            this.isPlayer = isPlayer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            GSAI = new GSAI(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float elapsedTime)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnlockTech(string techID)
        {
            TechnologyDict[techID].Unlocked = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoFirstContact(Empire e)
        {
            Relationships[e].Known = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateKnownShips()
        {
        }

        public Dictionary<Empire, Relationship> GetRelations() => Relationships;
        public List<Planet> GetPlanets() => OwnedPlanets;
        public Dictionary<string, TechEntry> GetTDict() => TechnologyDict;

        public float GetTotalBuildingMaintenance() => totalBuildingMaintenance;
        public float GetTotalShipMaintenance() => totalShipMaintenance;

        public void SetAsDefeated()
        {
            data.Defeated = true;
        }

        public void AbsorbEmpire(Empire target)
        {
            OwnedPlanets.AddRange(target.OwnedPlanets);
            target.OwnedPlanets.Clear();
            target.SetAsDefeated();
        }

        public Vector2 GetWeightedCenter()
        {
            Vector2 sum = Vector2.Zero;
            foreach (Planet planet in OwnedPlanets)
                sum += planet.Position;
            return OwnedPlanets.Count > 0 ? sum / OwnedPlanets.Count : sum;
        }

        public bool WeCanBuildTroop(string ID) => UnlockedTroopDict.TryGetValue(ID, out bool unlocked) && unlocked;

        public void UpdateShipsWeCanBuild()
        {
        }

        public void AddShip(Ship s)
        {
            OwnedShips.Add(s);
        }

        public void ForcePoolAdd(Ship s)
        {
            GSAI?.DefensiveCoordinator.DefensiveForcePool.Add(s);
        }

        public void ResetBorders()
        {
            BorderNodes.Clear();
            SensorNodes.Clear();
        }

        public void UpdateFleets(float elapsedTime)
        {
        }

        public HashSet<string> ShipsWeCanBuild = new HashSet<string>();

        public bool WeCanBuildThis(string ship) => ShipsWeCanBuild.Contains(ship);
        public Dictionary<string, bool> GetHDict() => UnlockedHullsDict;
        private List<SolarSystem> OwnedSolarSystems = new List<SolarSystem>();

        public BatchRemovalCollection<Ship> GetShips() => OwnedShips;
        public GSAI GetGSAI() => GSAI;
        public List<SolarSystem> GetOwnedSystems() => OwnedSolarSystems;
        public float GetForcePoolStrength() => 0f;
        public class InfluenceNode
        {
            public Vector2 Position;
            public float Radius;
            public object KeyedObject;
        }

        public List<SpaceRoad> SpaceRoadsList = new List<SpaceRoad>();
        public bool AutoColonize;
        public bool AutoBuild;
        private float averageNetIncome;
        public UniverseScreen GetUS() => universeScreen;
        public EconomicResearchStrategy getResStrat() => economicResearchStrategy;
        public Dictionary<string, bool> GetMDict() => UnlockedModulesDict;
        public float GetAverageNetIncome() => averageNetIncome;

        public float EstimateIncomeAtTaxRate(float rate)
        {
            float gross = 0f;
            foreach (Planet planet in OwnedPlanets)
                gross += planet.GrossMoneyPT;
            return gross * rate;
        }

        public bool HavePreReq(string techID)
        {
            foreach (TechEntry entry in TechnologyDict.Values)
                if (entry.Unlocked && entry.GetTech().LeadsTo.Exists(leads => leads.UID == techID))
                    return true;
            return false;
        }

        public Dictionary<string, bool> GetTrDict() => UnlockedTroopDict;

        public static float ProjectorRadius;
        public Planet.ColonyType AssessColonyNeeds(Planet p) => Planet.ColonyType.Core;

        public void AddPlanet(Planet p)
        {
            OwnedPlanets.Add(p);
        }

        public void AddTradeMoney(float HowMuch)
        {
            TradeMoneyAddedThisTurn += HowMuch;
            Money += HowMuch;
        }

        public void DamageRelationship(Empire Remnants, string why, float Amount, Planet p)
        {
            Relationships[Remnants].Strength -= Amount;
        }
    }

    public static class EmpireManager
    {
        public static List<Empire> EmpireList = new List<Empire>();

        public static Empire GetEmpireByName(string name) => EmpireList.Find(e => e.data.Traits.Name == name);
    }

    public class WeaponTagModifier
    {
        public float Speed;
        public float Damage;
        public float ExplosionRadius;
        public float Turn;
        public float Rate;
        public float Range;
        public float ShieldDamage;
        public float ArmorDamage;
        public float HitPoints;
    }

    public class RacialTrait
    {
        public string Name = "";
        public string Singular = "";
        public string Plural = "";
        public string ShipType = "";
        public int Prewarp;
        public int Militaristic;
        public float TaxMod;
        public float DiplomacyMod;
        public float ResearchMod;
        public int PassengerModifier = 1;
        public float GroundCombatModifier;
        public int Mercantile;
        public float ModHpModifier;
        public float InBordersSpeedBonus;
        public float ReproductionMod;
        public float PopGrowthMin;
        public float PopGrowthMax;
        public float ProductionMod;
        public float ShipCostMod;
        public float ConsumptionModifier;
        public bool Assimilators;
        public float Spiritual;

        public float MaintMod;
        public int Cybernetic;

    }

    public class EmpireData
    {
        public RacialTrait Traits = new RacialTrait();
        public Dictionary<string, WeaponTagModifier> WeaponTags = new Dictionary<string, WeaponTagModifier>();
        public BatchRemovalCollection<Agent> AgentList = new BatchRemovalCollection<Agent>();
        public List<string> ResearchQueue = new List<string>();
        public DTrait DiplomaticPersonality;
        public ETrait EconomicPersonality;
        public bool Defeated;
        public bool IsRebelFaction;
        public bool RebellionLaunched;
        public string RebelName = "";
        public string RebelSing = "";
        public string RebelPlur = "";
        public int TroopNameIndex;
        public int TroopDescriptionIndex;
        public int TurnsBelowZero;
        public float TaxRate;
        public float FlatMoneyBonus;
        public float MilitaryScoreTotal;
        public int ScoreAverage;
        public float CounterIntelligenceBudget;
        public string DefaultColonyShip = "";
        public string DefaultSmallTransport = "";
        public string StartingScout = "";
        public string CurrentAutoColony = "";
        public string CurrentAutoFreighter = "";
        public string CurrentAutoScout = "";
        public float AfterBurnerSpeedModifier;
        public int BonusFighterLevels;
        public float MassModifier = 1f;
        public float MissileDodgeChance;
        public float FTLSpeed;
        public float FTLPowerDrainModifier = 1f;
        public float FuelCellModifier;
        public float MissileHPModifier = 1f;
        public float KineticShieldPenBonusChance;
        public float SubLightModifier = 1f;
        public float ExplosiveRadiusReduction;
        public float FTLModifier = 1f;
        public float WarpEfficiencyBonus;
        public float BurnerEfficiencyBonus;
        public float OffensiveSpyBonus;
        public float DefensiveSpyBonus;
        public float OrdnanceEffectivenessBonus;
        public float SensorModifier = 1f;
        public bool Privatization;
        public int ArmorPiercingBonus;
        public bool Inhibitors;
        public List<Artifact> OwnedArtifacts = new List<Artifact>();
        public float EmpireFertilityBonus;
        public float ShieldPenBonusChance;
        public BatchRemovalCollection<Mole> MoleList = new BatchRemovalCollection<Mole>();

        public float BaseReproductiveRate;

        public string WarpStart;
        public string PrototypeShip;
        public float FTLBonus;

    }

    public class DTrait
    {
        public string Name = "";
    }

    public class ETrait
    {
        public string Name = "";
        public int ColonyGoalsPlus;
    }

    public class Relationship
    {
        public string Name;
        public bool Known;
        public bool AtWar;
        public bool Treaty_Trade;
        public int Treaty_Trade_TurnsExisted;
        public bool Treaty_OpenBorders;
        public float IntelligencePenetration;
        public float Strength;

        public Relationship()
        {
        }

        public Relationship(string Name)
        {
            this.Name = Name;
        }

        public void SetInitialStrength(float n)
        {
            Strength = n;
        }

        public float GetStrength() => Strength;

        public void UpdateRelationship(Empire us, Empire them)
        {
        }

        public void UpdatePlayerRelations(Empire us, Empire them)
        {
        }

        public bool Treaty_Alliance;
        public Posture Posture;
        public float Trust;
        public float TotalAnger;
        public float Anger_DiplomaticConflict;
        public float Anger_FromShipsInOurBorders;
        public float Anger_MilitaryConflict;
        public float Anger_TerritorialConflict;

        public int SpiesDetected;
        public float Threat;
        public War ActiveWar;

        public bool Treaty_Peace;
    }

    public enum AgentMission
    {
        Defending,
        Training,
        Undercover,
        Stealing,
        Recon,
        InciteInsurrection,
        Sabatoge,
        RaiseSecurity,
        Assassinate,
        Arrested,
        Undefined,
        InciteRebellion,
        StealTech,
        Robbery,
        Sabotage
    }

    public class Agent
    {
        public string Name;
        public AgentMission Mission;
        public int TurnsRemaining;

        public void DoMission(Empire Owner)
        {
        }

        public int MissionNameIndex;
        public int Level;
        public string TargetEmpire = "";
        public System.Guid TargetGUID;

        public void AssignMission(AgentMission mission, Empire Owner, string targetEmpire)
        {
            Mission = mission;
            TargetEmpire = targetEmpire;
        }

    }

    public class BatchRemovalCollection<T> : List<T>
    {
        public List<T> pendingRemovals = new List<T>();

        public void QueuePendingRemoval(T item)
        {
            pendingRemovals.Add(item);
        }

        public void ApplyPendingRemovals()
        {
            foreach (T item in pendingRemovals)
                Remove(item);
            pendingRemovals.Clear();
        }
    }
}
