/*
 * Runs an empire's AI planning on top of GSAI: it picks warship designs to queue, recruits spies
 * and sends them on missions, chooses research, ranks planets to colonize, builds space roads,
 * prunes threat pins and maintains AO entries and military tasks. Private fields and methods of
 * the GSAI base are reached by name through Fasterflect delegates that are built once and kept in
 * static fields, and each private property here reads or writes the base object's field on every
 * access. RunManagers sequences the planners: it skips rebel and defeated empires, refreshes AO
 * entries, runs expansion, infrastructure and the force pool, then runs the economic, diplomatic,
 * military, research, agent and war planners for empires other than the player's.
 * RunMilitaryPlanner calls RunGroundPlanner and GetAShip. Goals and TaskList are shared lists
 * whose removals are queued and applied later, and every TaskList access shown here holds
 * GlobalStats.TaskLocker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fasterflect;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// GSAI subclass whose planner methods are private and work on the base object's goals, task
    /// list, threat pins and AO list, reached through inherited members and the reflection proxies
    /// below.
    /// </summary>
    public class GremlinGSAI : GSAI
    {

        /// <summary>
        /// Fasterflect delegate for GSAI's parameterless RunWarPlanner, resolved once when the type
        /// is initialised; the empty Type array selects the overload that takes no arguments.
        /// </summary>
        public static readonly MethodInvoker RunWarPlannerInvoker = typeof(GSAI).DelegateForCallMethod(
        "RunWarPlanner", new Type[] {
        });

        /// <summary>
        /// Calls the base class's RunWarPlanner on this instance through the cached delegate;
        /// RunManagers reaches it through this wrapper.
        /// </summary>
        private void RunWarPlanner()
        {
            RunWarPlannerInvoker.Invoke(this);
        }

        /// <summary>
        /// Same pattern as the war planner: a cached delegate to GSAI's parameterless
        /// RunInfrastructurePlanner.
        /// </summary>
        public static readonly MethodInvoker RunInfrastructurePlannerInvoker = typeof(GSAI).DelegateForCallMethod(
        "RunInfrastructurePlanner", new Type[] {
        });

        /// <summary>
        /// RunManagers runs the base implementation through this wrapper when the empire is
        /// AI-controlled or has AutoBuild on.
        /// </summary>
        private void RunInfrastructurePlanner()
        {
            RunInfrastructurePlannerInvoker.Invoke(this);
        }

        /// <summary>
        /// Cached delegate to GSAI's parameterless RunDiplomaticPlanner; RunManagers calls it only
        /// for empires other than the player's.
        /// </summary>
        public static readonly MethodInvoker RunDiplomaticPlannerInvoker = typeof(GSAI).DelegateForCallMethod(
        "RunDiplomaticPlanner", new Type[] {
        });

        private void RunDiplomaticPlanner()
        {
            RunDiplomaticPlannerInvoker.Invoke(this);
        }

        /// <summary>
        /// Getter delegate for the base's numberOfShipGoals field; the value comes back as object
        /// and the property below unboxes it to int.
        /// </summary>
        public static readonly MemberGetter GetnumberOfShipGoals = typeof(GSAI).DelegateForGetFieldValue(
        "numberOfShipGoals");

        /// <summary>
        /// Matching setter delegate; the property writes through it, so base-class code that reads
        /// the field sees the new value.
        /// </summary>
        public static MemberSetter SetnumberOfShipGoals = typeof(GSAI).DelegateForSetFieldValue(
        "numberOfShipGoals");

        /// <summary>
        /// RunMilitaryPlanner resets this to zero and adds 3 per qualifying shipyard planet; the
        /// total caps how many warship goals may be queued.
        /// </summary>
        private int numberOfShipGoals
        {
            get
            {
                return (int)GetnumberOfShipGoals(this);
            }
            set
            {
                SetnumberOfShipGoals(this, value);
            }
        }

        /// <summary>
        /// Proxies for numberTroopGoals; RunGroundPlanner sets it to two per AO entry and compares
        /// the count of queued "Build Troop" goals against it.
        /// </summary>
        public static readonly MemberGetter GetnumberTroopGoals = typeof(GSAI).DelegateForGetFieldValue(
        "numberTroopGoals");

        public static MemberSetter SetnumberTroopGoals = typeof(GSAI).DelegateForSetFieldValue(
        "numberTroopGoals");

        private int numberTroopGoals
        {
            get
            {
                return (int)GetnumberTroopGoals(this);
            }
            set
            {
                SetnumberTroopGoals(this, value);
            }
        }

        /// <summary>
        /// Proxies for desired_ColonyGoals; RunExpansionPlanner2 adds the economic personality's
        /// ColonyGoalsPlus to it to get the colony-goal limit.
        /// </summary>
        public static readonly MemberGetter Getdesired_ColonyGoals = typeof(GSAI).DelegateForGetFieldValue(
        "desired_ColonyGoals");

        public static MemberSetter Setdesired_ColonyGoals = typeof(GSAI).DelegateForSetFieldValue(
        "desired_ColonyGoals");

        private int desired_ColonyGoals
        {
            get
            {
                return (int)Getdesired_ColonyGoals(this);
            }
            set
            {
                Setdesired_ColonyGoals(this, value);
            }
        }

        /// <summary>
        /// DesiredPlanets is a List&lt;Planet&gt; in the base; the getter hands back that list
        /// object, and RunExpansionPlanner2 clears and refills it in place.
        /// </summary>
        public static readonly MemberGetter GetDesiredPlanets = typeof(GSAI).DelegateForGetFieldValue(
        "DesiredPlanets");

        public static MemberSetter SetDesiredPlanets = typeof(GSAI).DelegateForSetFieldValue(
        "DesiredPlanets");

        private List<Planet> DesiredPlanets
        {
            get
            {
                return (List<Planet>)GetDesiredPlanets(this);
            }
            set
            {
                SetDesiredPlanets(this, value);
            }
        }

        /// <summary>
        /// DesiredAgentsPerHostile, DesiredAgentsPerNeutral, DesiredAgentCount and BaseAgents are
        /// all reassigned by each agent manager before they are read, so nothing from an earlier
        /// run carries over.
        /// </summary>
        public static readonly MemberGetter GetDesiredAgentsPerHostile = typeof(GSAI).DelegateForGetFieldValue(
        "DesiredAgentsPerHostile");

        public static MemberSetter SetDesiredAgentsPerHostile = typeof(GSAI).DelegateForSetFieldValue(
        "DesiredAgentsPerHostile");

        private int DesiredAgentsPerHostile
        {
            get
            {
                return (int)GetDesiredAgentsPerHostile(this);
            }
            set
            {
                SetDesiredAgentsPerHostile(this, value);
            }
        }

        public static readonly MemberGetter GetDesiredAgentsPerNeutral = typeof(GSAI).DelegateForGetFieldValue(
        "DesiredAgentsPerNeutral");

        public static MemberSetter SetDesiredAgentsPerNeutral = typeof(GSAI).DelegateForSetFieldValue(
        "DesiredAgentsPerNeutral");

        private int DesiredAgentsPerNeutral
        {
            get
            {
                return (int)GetDesiredAgentsPerNeutral(this);
            }
            set
            {
                SetDesiredAgentsPerNeutral(this, value);
            }
        }

        /// <summary>
        /// DesiredAgentCount is rebuilt from zero in each agent manager: demand per rival empire is
        /// summed first and BaseAgents is added last.
        /// </summary>
        public static readonly MemberGetter GetDesiredAgentCount = typeof(GSAI).DelegateForGetFieldValue(
        "DesiredAgentCount");

        public static MemberSetter SetDesiredAgentCount = typeof(GSAI).DelegateForSetFieldValue(
        "DesiredAgentCount");

        private int DesiredAgentCount
        {
            get
            {
                return (int)GetDesiredAgentCount(this);
            }
            set
            {
                SetDesiredAgentCount(this, value);
            }
        }

        /// <summary>
        /// BaseAgents is half the planet count, rounded down by integer division; for example 7
        /// planets give 3.
        /// </summary>
        public static readonly MemberGetter GetBaseAgents = typeof(GSAI).DelegateForGetFieldValue(
        "BaseAgents");

        public static MemberSetter SetBaseAgents = typeof(GSAI).DelegateForSetFieldValue(
        "BaseAgents");

        private int BaseAgents
        {
            get
            {
                return (int)GetBaseAgents(this);
            }
            set
            {
                SetBaseAgents(this, value);
            }
        }

        /// <summary>
        /// Only a getter exists for the base's empire field; nothing here reassigns it.
        /// </summary>
        public static readonly MemberGetter Getempire = typeof(GSAI).DelegateForGetFieldValue(
        "empire");

        /// <summary>
        /// Every planner reads the owning empire through this property, so each use is a reflected
        /// field read.
        /// </summary>
        private Empire empire
        {
            get
            {
                return (Empire)Getempire(this);
            }
        }

        /// <summary>
        /// Delegate for GSAI's FindTaxRateToReturnAmount; the Type array with one float picks the
        /// overload taking a single float.
        /// </summary>
        public static readonly MethodInvoker FindTaxRateToReturnAmountInvoker = typeof(GSAI).DelegateForCallMethod(
        "FindTaxRateToReturnAmount", new Type[] {
            typeof(float)
        });

        /// <summary>
        /// Boxes the amount into an object array and unboxes the float result; RunMilitaryPlanner
        /// and RunEconomicPlanner turn amounts into tax rates through it.
        /// </summary>
        private float FindTaxRateToReturnAmount(float Amount)
        {
            return (float)FindTaxRateToReturnAmountInvoker(this, new object[]{Amount});
        }
    
        /// <summary>
        /// Proxies for the base's research strategy field, which RunResearchPlanner switches on and
        /// sets back to Random when its scripted path yields no usable topic.
        /// </summary>
        public static readonly MemberGetter Getres_strat = typeof(GSAI).DelegateForGetFieldValue(
        "res_strat");

        public static MemberSetter Setres_strat = typeof(GSAI).DelegateForSetFieldValue(
        "res_strat");

        private ResearchStrategy res_strat
        {
            get
            {
                return (ResearchStrategy)Getres_strat(this);
            }
            set
            {
                Setres_strat(this, value);
            }
        }

        /// <summary>
        /// Declaration order gives Random the value 0 and Scripted the value 1; RunResearchPlanner
        /// handles these two and returns for any other value.
        /// </summary>
        private enum ResearchStrategy
        {
            Random,
            Scripted
        }

        /// <summary>
        /// MarkedForExploration holds systems already handed out; AssignExplorationTarget leaves
        /// them out of its candidates and adds each target it returns.
        /// </summary>
        public static readonly MemberGetter GetMarkedForExploration = typeof(GSAI).DelegateForGetFieldValue(
        "MarkedForExploration");

        public static MemberSetter SetMarkedForExploration = typeof(GSAI).DelegateForSetFieldValue(
        "MarkedForExploration");

        private List<SolarSystem> MarkedForExploration
        {
            get
            {
                return (List<SolarSystem>)GetMarkedForExploration(this);
            }
            set
            {
                SetMarkedForExploration(this, value);
            }
        }

        /// <summary>
        /// Heap-size ceiling, in thousands of bytes, above which RunMilitaryPlanner queues no
        /// warship goals; 200000 matches 200,000,000 bytes as reported by GC.GetTotalMemory. It is
        /// public, static and writable.
        /// </summary>
        public static int SizeLimiter = 200000;

        /// <summary>
        /// Passes the empire to the base constructor; all per-empire state lives in base fields
        /// reached through the proxies above.
        /// </summary>
        public GremlinGSAI(Empire e)
            : base(e)
        {
        }

        /// <summary>
        /// Tally for one ship design: a count plus unit cost, unit upkeep and summed experience and
        /// level, with helpers that scale by Count.
        /// </summary>
        public class ShipConstructionList
        {
            public string Hull = "";
            public string Name = "";
            public string Role= "";
            public int Count;
            public float offS;
            public float techS;
            public float Cost;
            public float totalExp;
            public int totalLevel;
            public float MaintenanceCost;
            /// <summary>
            /// Average of summed level and experience per ship; for example totalLevel 6 and
            /// totalExp 4 over Count 5 give 2. With both totals zero it returns 0 without dividing.
            /// </summary>
            public float AvgExperience()
            {
                if(totalLevel >0 || totalExp >0)
                  return (totalLevel + totalExp) / Count;
                return 0;
            }

            /// <summary>
            /// Upkeep for all Count ships of the design; for example 1.5 each times 4 ships gives
            /// 6.
            /// </summary>
            public float Totalmaintenance()
            {
                return MaintenanceCost * Count;
            }

            public float totalCost()
            {
                return Cost * Count;
            }
        }

        /// <summary>
        /// Returns the name of a warship design to queue, or null. Capacity is the spare income the
        /// caller can still spend on upkeep. Counts of existing ships set the wanted number per
        /// class, and tiers are tried in order: capitals, cruisers, bombers, frigates, small ships,
        /// then any hangar design. The first tier that yields a candidate returns a
        /// strength-weighted random pick.
        /// </summary>
        private string GetAShip(float Capacity)
        {
            // Per-class weights; these defaults hold when no frigate, cruiser or battleship tech
            // is unlocked, and the tech checks below overwrite them.
            float fighters =  7;
            float corvettes = 7;
            float frigates =  5;
            float cruisers = 3;
            // numberOfFighters is raised for every counted ship of any listed role, not only
            // fighters, and every class goal below is scaled from it.
            float numberOfFighters = 0;
            float numberOfCorvettes = 0;
            float numberOfFrigates = 0;
            float numberOfCruisers = 0;
            float numberOfCapitals = 0;
            float BombCount = 0;
            // GetShips() is indexed afresh on each pass, and null entries are skipped.
            for (int i = 0; i < empire.GetShips().Count; i++)
            {
                Ship ship = empire.GetShips()[i];
                if (ship == null)
                    continue;
                // Ships with a Mothership are left out of the class counts but can still add to
                // BombCount below.
                if (ship.Mothership == null)
                {
                    switch (ship.Role)
                    {
                        case "fighter":
                            numberOfCorvettes++;//we count fighters as corvettes
                            numberOfFighters++;
                            break;
                        case "corvette":
                            numberOfCorvettes++;
                            numberOfFighters++;
                            break;
                        case "frigate":
                            numberOfFrigates++;
                            numberOfFighters++;
                            break;
                        case "cruiser":
                            numberOfCruisers++;
                            numberOfFighters++;
                            break;
                        case "capital":
                            numberOfCapitals++;
                            numberOfFighters++;
                            break;
                        case "carrier":
                            numberOfCapitals++;
                            numberOfFighters++;
                            break;
                    }
                }
                // The bomber count covers all ships, hangar craft included.
                if (ship.BombBays.Count > 0)
                    BombCount++;
            }


            // Tier flags are 0 or 1, read through fixed keys in the empire's tech dictionary.
            int battleships = Convert.ToInt32(empire.GetTDict()["Battleships"].Unlocked);
            int cruiserTech = Convert.ToInt32(empire.GetTDict()["Cruisers"].Unlocked);
            int frigateTech = Convert.ToInt32(empire.GetTDict()["FrigateConstruction"].Unlocked);
            // With ModSupport on, unlocked techs named BattleshipConstruction, CruiserConstruction
            // or FrigateConstruction also count, and the matching fixed key is marked Unlocked in
            // the empire's dictionary, so later calls find it directly.
            if(Properties.Settings.Default.ModSupport) // add hard to detect techs
                foreach (KeyValuePair<string, TechEntry> entry in empire.GetTDict())
                {
                    // Scanning stops once all three flags are set.
                    if (battleships > 0 && cruiserTech > 0 && frigateTech > 0)
                        break;
                    if (!entry.Value.Unlocked)
                        continue;
                    if (battleships == 0 && entry.Value.GetTech().Name == "BattleshipConstruction")
                    {
                        battleships = 1;
                        empire.GetTDict()["Battleships"].Unlocked= true;
                    }
                    else if (cruiserTech == 0 && entry.Value.GetTech().Name == "CruiserConstruction")
                    {
                       cruiserTech = 1;
                       empire.GetTDict()["Cruisers"].Unlocked= true;
                    }
                    else if(frigateTech == 0 && entry.Value.GetTech().Name == "FrigateConstruction")
                    {
                        frigateTech = 1;
                        empire.GetTDict()["FrigateConstruction"].Unlocked = true;
                    }
                }
            // The highest unlocked tier sets all four weights. With battleships the fighter weight
            // is 0, so the corvette goal below falls back to the corvette weight of 6.
            if (battleships > 0)
            {
                fighters = 0;
                corvettes = 6;
                frigates = 3;
                cruisers = 1;
            }
            else if (cruiserTech>0)
            {
                fighters = 0;
                corvettes = 5;
                frigates = 2;
                cruisers = 0;
            }
            else if (frigateTech>0)
            {
                fighters = 7;
                corvettes = 3;
                frigates = 0;
                cruisers = 0;
            }
            // If any buildable design has a hangar that can hold ships, the frigate and cruiser
            // weights drop by 0.2, and a design with a troop bay takes off another 0.1; with
            // battleships, cruisers becomes 1 - 0.2 - 0.1 = 0.7.
            if(empire.ShipsWeCanBuild.Where(hangars => ResourceManager.ShipsDict[hangars].GetHangars().Where(module => module.MaximumHangarShipSize>0).Count()>0).Count() > 0)
            {
                cruisers = cruisers - .2f;
                frigates = frigates - .2f;
            }
            if(empire.ShipsWeCanBuild.Where(hangars => ResourceManager.ShipsDict[hangars].GetHangars().Where(module => module.IsTroopBay).Count() > 0).Count() > 0)
            {
                cruisers = cruisers - .1f;
                frigates = frigates - .1f;
            }
            // Per 20 ships, the fighter weight, or the corvette weight when fighters are 0.
            float goalCorvettes = numberOfFighters / 20 * (fighters != 0 ? fighters : corvettes);
            // With no tier tech and 40 counted ships: corvettes 40/20*7 = 14, frigates 40/10*7 =
            // 28, cruisers 40/10*5 = 20, capitals 40/10*3 = 12. Each goal uses the weight of the
            // next smaller class.
            float goalFrigates = numberOfFighters / 10 * corvettes;
            float goalCruisers = numberOfFighters / 10 * frigates;
            // The int casts truncate, so 3.2 wanted capitals becomes 3.
            int desiredCorvettes = (int)goalCorvettes;
            int desiredFrigates = (int)goalFrigates;
            int desiredCruisers = (int)goalCruisers;
            int desiredCapitals = (int)(numberOfFighters / 10 * cruisers);
            // Without frigate tech, more than 50 corvette-class ships, fighters included, means
            // nothing more is queued.
            if (frigateTech == 0 && numberOfCorvettes > 50)
                return null;
            {
                string ship = null;
                // One candidate list is shared by all tiers and is not cleared between them.
                var List = new List<Ship>();
                // Capitals and carriers are considered only when battleship tech is set and fewer
                // capital-class ships exist than wanted.
                if (battleships == 1 && numberOfCapitals < desiredCapitals)
                {
                    foreach (string unit in empire.ShipsWeCanBuild)
                    {
                        // A candidate needs positive strength, upkeep within Capacity, and the
                        // ability to warp. Either its FTL draw (PowerDraw times the empire's FTL
                        // drain modifier) fits within PowerFlowMax, or PowerStoreMax over the
                        // shortfall, times velocityMaximum, beats the minimumWarpRange setting.
                        // For example, store 1000, draw 60, flow 50 and speed 200 give 1000/10*200
                        // = 20000.
                        if ((ResourceManager.ShipsDict[unit].Role == "capital" || ResourceManager.ShipsDict[unit].Role == "carrier")
                            && (ResourceManager.ShipsDict[unit].BaseStrength > 0 && Capacity >= ResourceManager.ShipsDict[unit].GetMaintCost())
                            && ResourceManager.ShipsDict[unit].BaseCanWarp
                            && ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax
                                || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange))
                        {
                            List.Add(ResourceManager.ShipsDict[unit]);
                        }
                    }
                    if (List.Count > 0)
                    {
                        // Weighted roll: with strengths 10, 30 and 60 the total is 100. A roll of
                        // 45 passes the cumulative sums 10 and 40 and stops at 100, picking the
                        // third design, so stronger designs are picked more often.
                        var orderedShips1 = List.OrderBy(candidate => candidate.BaseStrength);
                        float cost1 = 0f;
                        foreach (var Ship2 in orderedShips1)
                        {
                            cost1 = cost1 + Ship2.BaseStrength;
                        }
                        float roll = RandomMath.RandomBetween(0f, cost1);
                        float cost = 0f;
                        foreach (Ship Ship in orderedShips1)
                        {
                            cost = cost + Ship.BaseStrength;
                            // The test is strict. If the strengths sum to 0, cost stays 0 and a
                            // non-negative roll is never beaten, so no design is returned here and
                            // control moves to the next tier.
                            if (cost > roll)
                            {
                                ship = Ship.Name;
                                return ship;
                            }
                        }
                    }
                }
                // Cruiser tier: runs when cruiser tech is set and cruisers are below goal. It
                // accepts zero-strength designs (>= 0) and also requires IsWarpCapable.
                if (cruiserTech == 1 && numberOfCruisers<desiredCruisers)
                {
                    foreach (string unit in empire.ShipsWeCanBuild)
                    {
                        if (ResourceManager.ShipsDict[unit].Role == "cruiser")
                        {
                            if ((ResourceManager.ShipsDict[unit]).BaseStrength >= 0 && Capacity >= ResourceManager.ShipsDict[unit].GetMaintCost() && ResourceManager.ShipsDict[unit].BaseCanWarp  && ResourceManager.ShipsDict[unit].IsWarpCapable)
                            {
                                if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax
                                    || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                                {
                                    List.Add(ResourceManager.ShipsDict[unit]);
                                }
                            }
                        }
                    }
                    // If no cruiser qualifies, the buildable list is refreshed through
                    // UpdateShipsWeCanBuild and scanned once more with the same filters.
                    if (List.Count == 0)
                    {
                        empire.UpdateShipsWeCanBuild();

                        foreach (string unit in empire.ShipsWeCanBuild)
                        {
                            if (ResourceManager.ShipsDict[unit].Role == "cruiser")
                            {
                                if ((ResourceManager.ShipsDict[unit]).BaseStrength >= 0 && Capacity >= ResourceManager.ShipsDict[unit].GetMaintCost() && ResourceManager.ShipsDict[unit].BaseCanWarp  && ResourceManager.ShipsDict[unit].IsWarpCapable)
                                {
                                    if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax
                                        || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                                        {
                                        List.Add(ResourceManager.ShipsDict[unit]);
                                    }
                                }
                            }
                        }
                    }
                    if (List.Count > 0)
                    {
                        // Only cruisers with the top tech score stay in the draw; for example
                        // scores 40, 55 and 55 leave the two 55 designs.
                        int techScore = 0;
                        foreach (Ship CruiserShip in List)
                        {

                            int score = CruiserShip.GetTechScore();
                            if (score> techScore)
                            {
                                techScore = score;
                            }

                        }

                        var Apply = new List<Ship>();
                        foreach (var candidate in List)
                        {
                            if (candidate.GetTechScore() < techScore)           
                                Apply.Add(candidate);
                        }
                        foreach (var ap in Apply)
                        {
                            List.Remove(ap);
                        }
                        // Every remaining cruiser passed the BaseCanWarp filter, so this stable
                        // ordering keeps list order before the strength-weighted roll.
                        var orderedShips1 = List.OrderBy(candidate => candidate.BaseCanWarp);
                        float cost1 = 0f;
                        foreach (var Ship2 in orderedShips1)
                        {
                            cost1 = cost1 + Ship2.BaseStrength;
                        }
                        float roll = RandomMath.RandomBetween(0f, cost1);
                        float cost = 0f;
                        foreach (Ship Ship in orderedShips1)
                        {
                            cost = cost + Ship.BaseStrength;
                            if (cost > roll)
                            {
                                ship = Ship.Name;
                                return ship;
                            }
                        }
                    }
                }
                // Bomber tier: the bomber count is compared with desiredCorvettes. Any design with
                // a bomb bay, positive strength, upkeep strictly below Capacity and the ability to
                // warp qualifies.
                if (BombCount < desiredCorvettes)
                {  
                    foreach (string unit in empire.ShipsWeCanBuild)
                    {
                        if (ResourceManager.ShipsDict[unit].BombBays.Count>0 && ResourceManager.ShipsDict[unit].BaseStrength > 0 && ResourceManager.ShipsDict[unit].GetMaintCost() < Capacity)
                        {
                            if (ResourceManager.ShipsDict[unit].BaseCanWarp && ResourceManager.ShipsDict[unit].IsWarpCapable)
                            {
                                if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax
                                        || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                                {
                                    List.Add(ResourceManager.ShipsDict[unit]);
                                }
                            }
                        }
                    }
                    if (List.Count > 0)
                    {
                        var orderedShips1 = List.OrderBy(candidate => candidate.BaseStrength);
                        float cost1 = 0f;
                        foreach (var Ship2 in orderedShips1)
                        {
                            cost1 = cost1 + Ship2.BaseStrength;
                        }
                        float roll = RandomMath.RandomBetween(0f, cost1);
                        float cost = 0f;
                        foreach (Ship Ship in orderedShips1)
                        {
                            cost = cost + Ship.BaseStrength;
                            if (cost > roll)
                            {
                                ship = Ship.Name;
                                return ship;
                            }
                        }
                    }
                }

                // Frigate tier: unlike the tiers above, it does not check upkeep against Capacity.
                if (frigateTech ==1 && numberOfFrigates<desiredFrigates)
                {
                    foreach (string unit in empire.ShipsWeCanBuild)
                    {
                        if (ResourceManager.ShipsDict[unit].Role == "frigate")
                        {
                            if ((ResourceManager.ShipsDict[unit]).BaseStrength > 0
                                && ResourceManager.ShipsDict[unit].BaseCanWarp && ResourceManager.ShipsDict[unit].IsWarpCapable)
                            {
                                if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax 
                                    || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                                {
                                    List.Add(ResourceManager.ShipsDict[unit]);
                                }
                            }
                        }
                    }
                    if (List.Count > 0)
                    {
                        var orderedShips1 = List.OrderBy(candidate => candidate.BaseStrength);
                        float cost1 = 0f;
                        foreach (var Ship2 in orderedShips1)
                        {
                            cost1 = cost1 + Ship2.BaseStrength;
                        }
                        float roll = RandomMath.RandomBetween(0f, cost1);
                        float cost = 0f;
                        foreach (Ship Ship in orderedShips1)
                        {
                            cost = cost + Ship.BaseStrength;
                            if (cost > roll)
                            {
                                ship = Ship.Name;
                                return ship;
                            }
                        }
                    }
                }

                // The small-ship tier has no count check, so when the tiers above return nothing,
                // any buildable fighter, scout or corvette that can warp is drawn; upkeep is not
                // checked.
                foreach (string unit in empire.ShipsWeCanBuild) //find scout
                {
                    if (ResourceManager.ShipsDict[unit].Role == "fighter" || ResourceManager.ShipsDict[unit].Role == "scout" || ResourceManager.ShipsDict[unit].Role == "corvette")
                    {
                        if ((ResourceManager.ShipsDict[unit]).BaseStrength > 0 && ResourceManager.ShipsDict[unit].BaseCanWarp && ResourceManager.ShipsDict[unit].IsWarpCapable)
                        {
                            if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax 
                                || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                            {
                                List.Add(ResourceManager.ShipsDict[unit]);
                            }
                        }
                    }
                }
                if (List.Count > 0)
                {
                    var orderedShips1 = List.OrderBy(candidate => candidate.BaseStrength);
                    float cost1 = 0f;
                    foreach (var Ship2 in orderedShips1)
                    {
                        cost1 = cost1 + Ship2.BaseStrength;
                    }
                    float roll = RandomMath.RandomBetween(0f, cost1);
                    float cost = 0f;
                    foreach (Ship Ship in orderedShips1)
                    {
                        cost = cost + Ship.BaseStrength;
                        if (cost > roll)
                        {
                            ship = Ship.Name;
                            return ship;
                        }
                    }
                }
                // Last resort: any design with a ship-holding hangar, positive strength and the
                // ability to warp.
                foreach (string unit in empire.ShipsWeCanBuild) //find any carrier
                {
                    if (ResourceManager.ShipsDict[unit].GetHangars().Where(module => module.MaximumHangarShipSize > 0).Count() > 0)
                    {
                        if (ResourceManager.ShipsDict[unit].BaseStrength > 0 && ResourceManager.ShipsDict[unit].BaseCanWarp  && ResourceManager.ShipsDict[unit].IsWarpCapable)
                        {
                            if ((empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw) <= ResourceManager.ShipsDict[unit].PowerFlowMax 
                                || ResourceManager.ShipsDict[unit].PowerStoreMax / (empire.data.FTLPowerDrainModifier * ResourceManager.ShipsDict[unit].PowerDraw - ResourceManager.ShipsDict[unit].PowerFlowMax) * ResourceManager.ShipsDict[unit].velocityMaximum > Properties.Settings.Default.minimumWarpRange)
                            {
                                List.Add(ResourceManager.ShipsDict[unit]);
                            }
                        }
                    }
                }
                if (List.Count > 0)
                {
                    var orderedShips1 = List.OrderBy(candidate => candidate.BaseStrength);
                    float cost1 = 0f;
                    foreach (var Ship2 in orderedShips1)
                    {
                        cost1 = cost1 + Ship2.BaseStrength;
                    }
                    float roll = RandomMath.RandomBetween(0f, cost1);
                    float cost = 0f;
                    foreach (Ship Ship in orderedShips1)
                    {
                        cost = cost + Ship.BaseStrength;
                        if (cost > roll)
                        {
                            ship = Ship.Name;
                            return ship;
                        }
                    }
                }
                // Null means no design fit; RunMilitaryPlanner stops queuing when it gets null.
                return null;
            }
        }

        /// <summary>
        /// Dispatches on the diplomatic personality name. Cunning, Aggressive and Xenophobic share
        /// one manager, Honorable and Pacifist share another, Ruthless has its own, and any other
        /// name runs no agent logic.
        /// </summary>
        private void RunAgentManager2()
        {
            switch (empire.data.DiplomaticPersonality.Name)
            {
                case "Cunning":
                    DoCunningAgentManager();
                    break;
                case "Ruthless":
                    DoAggRuthAgentManager();
                    break;
                case "Aggressive":
                    DoCunningAgentManager();
                    break;
                case "Honorable":
                    DoHonPacAgentManager();
                    break;
                case "Xenophobic":
                    DoCunningAgentManager();
                    break;
                case "Pacifist":
                    DoHonPacAgentManager();
                    break;
            }
        }

        /// <summary>
        /// Agent manager for the Cunning group. It sizes the wanted spy count from income and
        /// relations, hires at most one agent per call, sends idle low-level agents to training,
        /// then gives idle agents missions against a random known rival until the busy target is
        /// met.
        /// </summary>
        private void DoCunningAgentManager()
        {
            // Sizing example: income 40 gives 40*0.10+1 = 5 agents per hostile rival and 40*0.05+1
            // = 3 per neutral one. With 10 planets BaseAgents is 5, so two hostile and one neutral
            // rival want 5+5+3+5 = 18.
            int averageNetIncome = (int)empire.GetAverageNetIncome();
            BaseAgents = empire.GetPlanets().Count / 2;
            DesiredAgentsPerHostile = (int)(averageNetIncome * 0.10f) + 1;
            DesiredAgentsPerNeutral = (int)(averageNetIncome * 0.05f) + 1;
            DesiredAgentCount = 0;
            foreach (KeyValuePair<Empire, Relationship> Relationship  in empire.GetRelations())
            {
                // Unknown, faction and defeated empires add no demand, and postures other than
                // Hostile and Neutral add none either.
                if (!Relationship.Value.Known || Relationship.Key.isFaction || Relationship.Key.data.Defeated)
                    continue;

                if (Relationship.Value.Posture == Posture.Hostile)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerHostile;

                if (Relationship.Value.Posture == Posture.Neutral)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerNeutral;
            }
            DesiredAgentCount = DesiredAgentCount + BaseAgents;
            // Agent slots cap the roster: one per planet that can build infantry, plus 2 when any
            // planet has a Capital City building.
            int agentSlots = (empire.GetPlanets().Where(canBuildTroops => canBuildTroops.CanBuildInfantry()).Count());
            if (empire.GetPlanets().Where(canBuildTroops => canBuildTroops.BuildingList.Any(building => building.Name == "Capital City")).Count()>0)
            {
                agentSlots = agentSlots+2;
            }
            // Hiring needs 300 money but costs 250, so at least 50 stays in the treasury; only one
            // agent is hired per call.
            if (empire.data.AgentList.Count < DesiredAgentCount && empire.Money >= 300f && empire.data.AgentList.Count < agentSlots)
            {
                // use the spy names of the empire's own race when available
                string GetNames = File.Exists("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt") ? File.ReadAllText("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt")
                    : File.ReadAllText("Content/NameGenerators/spynames_Humans.txt");
                
                // The name file is read on every hire and split on commas, and
                // AgentComponent.GetName chooses the name from those pieces.
                var names = GetNames.Split(',');
                var agent = new Agent
                {
                    Name = AgentComponent.GetName(names)
                };
                empire.data.AgentList.Add(agent);
                empire.Money = empire.Money - 250f;
            }
            // busyAgents counts agents on any mission other than Defending or Undefined, checked
            // before this loop's training order for the same agent.
            int busyAgents = 0;
            foreach (Agent agent in empire.data.AgentList)
            {
                if (agent.Mission != AgentMission.Defending && agent.Mission != AgentMission.Undefined)
                {
                    busyAgents = busyAgents + 1;
                }
                // Only Defending agents below level 2 go to training, and only while money is
                // above 50.
                if (agent.Mission != AgentMission.Defending || agent.Level >= 2 || empire.Money <= 50f)
                {
                    continue;
                }
                agent.AssignMission(AgentMission.Training, empire, "");
            }
            // Busy target: agent count minus 0.6 per planet, truncated; 10 agents and 10 planets
            // give 4. When the result is zero or negative, busyAgents already meets it and no
            // missions are handed out.
            int desiredBusyAgents = (int)(empire.data.AgentList.Count - empire.GetPlanets().Count * 0.6); 
            foreach (Agent agent in empire.data.AgentList)
            {
                // Idle agents get missions only while the busy target is unmet and money is above
                // 250.
                if (agent.Mission != AgentMission.Defending && agent.Mission != AgentMission.Undefined || busyAgents >= desiredBusyAgents || empire.Money <= 250f )
                {
                    continue;
                }
                // Candidate targets are rebuilt for each agent: known, non-faction, undefeated
                // empires with a Neutral or Hostile posture.
                var OtherEmpires = new List<Empire>();
                foreach (KeyValuePair<Empire, Relationship> relation in empire.GetRelations())
                {
                    if (!relation.Value.Known || relation.Key.isFaction || relation.Key.data.Defeated || 
                        (relation.Value.Posture != Posture.Neutral && relation.Value.Posture != Posture.Hostile))
                    {
                        continue;
                    }
                    OtherEmpires.Add(relation.Key);
                }
                // With no candidate target, no later agent can get one either, so the loop ends.
                if (OtherEmpires.Count <= 0)
                {
                    break;
                }

                // Missions go into a list and one is drawn uniformly, so a mission added by
                // several rules is drawn more often. From the war rules alone, a level 8 agent
                // gets six entries, two of them Robbery.
                var PossibleMissions = new List<AgentMission>();
                Empire Enemy = OtherEmpires[HelperFunctions.GetRandomIndex( OtherEmpires.Count)];

                if (empire.GetRelations()[Enemy].AtWar)
                {
                    if (agent.Level >= 8)
                    {
                        PossibleMissions.Add(AgentMission.InciteRebellion);
                        PossibleMissions.Add(AgentMission.Assassinate);
                        PossibleMissions.Add(AgentMission.Robbery);
                        PossibleMissions.Add(AgentMission.StealTech);
                    }
                    if (agent.Level >= 4)
                    {
                        PossibleMissions.Add(AgentMission.Sabotage);
                        PossibleMissions.Add(AgentMission.Robbery);
                    }
                    if (agent.Level < 4)
                    {
                        PossibleMissions.Add(AgentMission.Sabotage);
                        // Robbery for agents below level 4 is added only when money is under 50
                        // per planet, for example under 500 with 10 planets.
                        if (empire.Money < 50 * empire.GetPlanets().Count)
                            PossibleMissions.Add(AgentMission.Robbery);
                    }
                }
                if (empire.GetRelations()[Enemy].Posture == Posture.Hostile)
                {
                    if (agent.Level >= 8)
                    {
                        PossibleMissions.Add(AgentMission.StealTech);
                        PossibleMissions.Add(AgentMission.Assassinate);
                        PossibleMissions.Add(AgentMission.Robbery);
                    }
                    if (agent.Level >= 4)
                    {
                        PossibleMissions.Add(AgentMission.Sabotage);
                        if (empire.Money < 50 * empire.GetPlanets().Count)
                            PossibleMissions.Add(AgentMission.Robbery);
                    }
                    if (agent.Level < 4 && empire.Money  < 50*empire.GetPlanets().Count)
                        PossibleMissions.Add(AgentMission.Robbery);
                }
                if (empire.GetRelations()[Enemy].Posture == Posture.Neutral || empire.GetRelations()[Enemy].Posture == Posture.Friendly)
                {
                    if (agent.Level >= 8)
                    {
                        PossibleMissions.Add(AgentMission.StealTech);
                        PossibleMissions.Add(AgentMission.Assassinate);
                        PossibleMissions.Add(AgentMission.Robbery);
                        PossibleMissions.Add(AgentMission.Sabotage);
                    }
                    if (agent.Level >= 4 && empire.Money  < 50*empire.GetPlanets().Count)
                        PossibleMissions.Add(AgentMission.Robbery);
                    if (agent.Level < 4 && empire.Money  < 50*empire.GetPlanets().Count)
                        PossibleMissions.Add(AgentMission.Robbery);
                }
                // Detected spies from the target add Assassinate for agents of level 4 or more, on
                // top of any other entries.
                if (empire.GetRelations()[Enemy].SpiesDetected > 0 && agent.Level >= 4)
                {
                    PossibleMissions.Add(AgentMission.Assassinate);
                }
                if (PossibleMissions.Count > 0)
                {
                    // The target is passed to AssignMission by its trait name.
                    AgentMission mission = PossibleMissions[HelperFunctions.GetRandomIndex(PossibleMissions.Count)];
                    agent.AssignMission(mission, empire, Enemy.data.Traits.Name);
                    busyAgents = busyAgents + 1;
                }
            }
        }

        /// <summary>
        /// Agent manager for Ruthless. Same flow as the Cunning one, with lower demand per rival
        /// (8% and 3% of income), no Capital City bonus to slots, and a busy target of agent count
        /// minus half the planet count. Missions go only against rivals at war or hostile, or with
        /// detected spies.
        /// </summary>
        private void DoAggRuthAgentManager()
        {
            int averageNetIncome = (int)empire.GetAverageNetIncome();
            // For example, income 50 gives 50*0.08+1 = 5 per hostile rival and 50*0.03+1 = 2 per
            // neutral one.
            DesiredAgentsPerHostile = (int)(averageNetIncome * 0.08f) + 1;
            DesiredAgentsPerNeutral = (int)(averageNetIncome * 0.03f) + 1;
            BaseAgents = empire.GetPlanets().Count / 2;
            DesiredAgentCount = 0;
            foreach (KeyValuePair<Empire, Relationship> Relationship  in empire.GetRelations())
            {
                if (!Relationship.Value.Known || Relationship.Key.isFaction || Relationship.Key.data.Defeated)
                    continue;
                if (Relationship.Value.Posture == Posture.Hostile)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerHostile;
                if (Relationship.Value.Posture == Posture.Neutral)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerNeutral;
            }
            DesiredAgentCount = DesiredAgentCount + BaseAgents;
            // Slots are one per planet that can build infantry, with no Capital City bonus, so an
            // empire without such planets hires no agents here.
            int agentSlots = (empire.GetPlanets().Where(canBuildTroops => canBuildTroops.CanBuildInfantry()).Count());
            if (empire.data.AgentList.Count < DesiredAgentCount && empire.Money >= 300f && empire.data.AgentList.Count < agentSlots)
            {
                // use the spy names of the empire's own race when available
                string GetNames = File.Exists("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt") ? File.ReadAllText("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt")
                    : File.ReadAllText("Content/NameGenerators/spynames_Humans.txt");
                var names = GetNames.Split(',');
                var agent = new Agent
                {
                    Name = AgentComponent.GetName(names)
                };
                empire.data.AgentList.Add(agent);
                empire.Money = empire.Money - 250f;
            }
            int busyAgents = 0;
            foreach (Agent Agent in empire.data.AgentList)
            {
                if (Agent.Mission != AgentMission.Defending && Agent.Mission != AgentMission.Undefined)
                {
                    busyAgents = busyAgents + 1;
                }
                if (Agent.Mission != AgentMission.Defending || Agent.Level >= 2 || empire.Money <= 50f)
                {
                    continue;
                }
                Agent.AssignMission(AgentMission.Training, empire, "");
            }
            // Busy target: agents minus half the planets, truncated; 10 agents and 8 planets give
            // 6.
            int desiredBusyAgents = (int)(empire.data.AgentList.Count - empire.GetPlanets().Count * 0.5);
            foreach (Agent Agent in empire.data.AgentList)
            {
                if (Agent.Mission != AgentMission.Defending && Agent.Mission != AgentMission.Undefined || busyAgents >= desiredBusyAgents || empire.Money <= 250f)
                {
                    continue;
                }
                var OtherEmpire = new List<Empire>();
                foreach (KeyValuePair<Empire, Relationship> KeyValuePair in empire.GetRelations())
                {
                    if (!KeyValuePair.Value.Known || KeyValuePair.Key.isFaction || KeyValuePair.Key.data.Defeated || 
                        (KeyValuePair.Value.Posture != Posture.Neutral && KeyValuePair.Value.Posture != Posture.Hostile))
                    {
                        continue;
                    }
                    OtherEmpire.Add(KeyValuePair.Key);
                }
                if (OtherEmpire.Count <= 0)
                {
                    break;
                }

                var OtherEmpireMissions = new List<AgentMission>();
                Empire Enemy = OtherEmpire[HelperFunctions.GetRandomIndex(OtherEmpire.Count)];

                // Against a rival that is both at war and Hostile, both rule sets apply, so a
                // level 4 agent gets Robbery and Sabotage twice each.
                if (empire.GetRelations()[Enemy].AtWar)
                {
                    if (Agent.Level >= 8)
                    {
                        OtherEmpireMissions.Add(AgentMission.InciteRebellion);
                        OtherEmpireMissions.Add(AgentMission.Assassinate);
                        OtherEmpireMissions.Add(AgentMission.StealTech);
                    }
                    if (Agent.Level >= 4)
                    {
                        OtherEmpireMissions.Add(AgentMission.Robbery);
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                    }
                    if (Agent.Level < 4)
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                }
                if (empire.GetRelations()[Enemy].Posture == Posture.Hostile)
                {
                    if (Agent.Level >= 8)
                    {
                        OtherEmpireMissions.Add(AgentMission.StealTech);
                        OtherEmpireMissions.Add(AgentMission.Assassinate);
                    }
                    if (Agent.Level >= 4)
                    {
                        OtherEmpireMissions.Add(AgentMission.Robbery);
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                    }
                    if (Agent.Level < 4)
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                }
                if (empire.GetRelations()[Enemy].SpiesDetected > 0 && Agent.Level >= 4)
                {
                    OtherEmpireMissions.Add(AgentMission.Assassinate);
                }
                // A neutral rival not at war and with no detected spies gives an empty list, and
                // the agent stays idle this call.
                if (OtherEmpireMissions.Count <= 0)
                {
                    continue;
                }
                AgentMission mission = OtherEmpireMissions[HelperFunctions.GetRandomIndex(OtherEmpireMissions.Count)];
                Agent.AssignMission(mission, empire, Enemy.data.Traits.Name);
                busyAgents = busyAgents + 1;
            }
        }

        /// <summary>
        /// Agent manager for Honorable and Pacifist. It has the lowest demand (5% and 2% of
        /// income), trains only while money is above 200, assigns missions only while money is
        /// above 300, and uses a busy target of agents minus 0.75 per planet. Missions go only
        /// against rivals at war or with detected spies.
        /// </summary>
        private void DoHonPacAgentManager()
        {
            int averageNetIncome = (int)empire.GetAverageNetIncome();
            // For example, income 60 gives 60*0.05+1 = 4 per hostile rival and 60*0.02+1 = 2 per
            // neutral one.
            DesiredAgentsPerHostile = (int)(averageNetIncome * 0.05f) + 1;
            DesiredAgentsPerNeutral = (int)(averageNetIncome * 0.02f) + 1;
            DesiredAgentCount = 0;
            BaseAgents = empire.GetPlanets().Count / 2;
            foreach (KeyValuePair<Empire, Relationship> Relationship  in empire.GetRelations())
            {
                if (!Relationship.Value.Known || Relationship.Key.isFaction || Relationship.Key.data.Defeated)
                    continue;

                if (Relationship.Value.Posture == Posture.Hostile)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerHostile;

                if (Relationship.Value.Posture == Posture.Neutral)
                    DesiredAgentCount = DesiredAgentCount + DesiredAgentsPerNeutral;
            }
            DesiredAgentCount = DesiredAgentCount + BaseAgents;
            int agentSlots = (empire.GetPlanets().Where(canBuildTroops => canBuildTroops.CanBuildInfantry()).Count());
            if (empire.GetPlanets().Where(canBuildTroops => canBuildTroops.BuildingList.Any(building => building.Name == "Capital City")).Count() > 0)
            {
                agentSlots = agentSlots+2;
            }
            if (empire.data.AgentList.Count < DesiredAgentCount && empire.Money >= 300f && empire.data.AgentList.Count < agentSlots)
            {
                // use the spy names of the empire's own race when available
                string GetNames = File.Exists("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt") ? File.ReadAllText("Content/NameGenerators/spynames_" + empire.data.Traits.ShipType + ".txt")
                    : File.ReadAllText("Content/NameGenerators/spynames_Humans.txt");
                var names = GetNames.Split(',');
                var agent = new Agent
                {
                    Name = AgentComponent.GetName(names)
                };
                empire.data.AgentList.Add(agent);
                empire.Money = empire.Money - 250f;
            }
            int busyAgents = 0;
            foreach (Agent Agent in empire.data.AgentList)
            {
                if (Agent.Mission != AgentMission.Defending && Agent.Mission != AgentMission.Undefined)
                {
                    busyAgents = busyAgents + 1;
                }
                if (Agent.Mission != AgentMission.Defending || Agent.Level >= 2 || empire.Money <= 200f)
                {
                    continue;
                }
                Agent.AssignMission(AgentMission.Training, empire, "");
            }
            // For example, 12 agents and 8 planets give 12 - 6 = 6 busy agents wanted.
            int desiredBusyAgents = (int)(empire.data.AgentList.Count - empire.GetPlanets().Count * 0.75); 
            foreach (Agent Agent in empire.data.AgentList)
            {
                if (Agent.Mission != AgentMission.Defending && Agent.Mission != AgentMission.Undefined || busyAgents >= desiredBusyAgents || empire.Money <= 300f)
                {
                    continue;
                }
                var OtherEmpire = new List<Empire>();
                foreach (KeyValuePair<Empire, Relationship> KeyValuePair in empire.GetRelations())
                {
                    if (!KeyValuePair.Value.Known || KeyValuePair.Key.isFaction || KeyValuePair.Key.data.Defeated || 
                        (KeyValuePair.Value.Posture != Posture.Neutral && KeyValuePair.Value.Posture != Posture.Hostile))
                    {
                        continue;
                    }
                    OtherEmpire.Add(KeyValuePair.Key);
                }
                if (OtherEmpire.Count <= 0)
                {
                    break;
                }

                var OtherEmpireMissions = new List<AgentMission>();
                Empire Enemy = OtherEmpire[HelperFunctions.GetRandomIndex(OtherEmpire.Count)];

                // Only a war adds offensive missions. Level 8 agents get four entries plus a
                // second Sabotage through the level 4 rule; below level 4, war alone adds nothing.
                if (empire.GetRelations()[Enemy].AtWar)
                {
                    if (Agent.Level >= 8)
                    {
                        OtherEmpireMissions.Add(AgentMission.InciteRebellion);
                        OtherEmpireMissions.Add(AgentMission.Assassinate);
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                        OtherEmpireMissions.Add(AgentMission.Robbery);
                    }
                    if (Agent.Level >= 4)
                    {
                        OtherEmpireMissions.Add(AgentMission.Sabotage);
                    }
                }
                if (empire.GetRelations()[Enemy].SpiesDetected > 0 && Agent.Level >= 4)
                {
                    OtherEmpireMissions.Add(AgentMission.Assassinate);
                }
                if (OtherEmpireMissions.Count <= 0)
                {
                    continue;
                }
                AgentMission mission = OtherEmpireMissions[HelperFunctions.GetRandomIndex(OtherEmpireMissions.Count)];
                Agent.AssignMission(mission, empire, Enemy.data.Traits.Name);
                busyAgents = busyAgents + 1;
            }
        }

        /// <summary>
        /// Picks an unexplored system for the querying ship and records it in MarkedForExploration
        /// so later callers get a different one. When nothing is left, it clears that ship's order
        /// queue and returns null.
        /// </summary>
        public SolarSystem AssignExplorationTarget(Ship queryingShip)
        {
            var potentials = new List<SolarSystem>();
            foreach (SolarSystem system in UniverseScreen.SolarSystemList)
            {
                if (system.ExploredDict[empire])
                    continue;
                potentials.Add(system);
            }
            // Systems already handed out are dropped even though they are still unexplored.
            foreach (SolarSystem marked in MarkedForExploration)
            {
                potentials.Remove(marked);
            }
            // Candidates are sorted nearest first by distance from the empire's weighted center.
            // The query is deferred and is evaluated again each time it is enumerated.
            IOrderedEnumerable<SolarSystem> sortedList = potentials.OrderBy(system => Vector2.Distance(empire.GetWeightedCenter(), system.Position));
            if (sortedList.Count() <= 0)
            {
                queryingShip.GetAI().OrderQueue.Clear();
                return null;
            }
            // The fallback is the nearest system, even if it has combat or lies far from the ship.
            SolarSystem target = sortedList.OrderBy(furthest => Vector2.Distance(empire.GetWeightedCenter(), furthest.Position)).FirstOrDefault();
            foreach (SolarSystem nearest in sortedList)
            {
                if (nearest.CombatInSystem)
                    continue;
                float distanceToShip = Vector2.Distance(queryingShip.Center, nearest.Position);
                float distanceToCenter = Vector2.Distance(empire.GetWeightedCenter(), nearest.Position);
                // A system is skipped when the ship is more than 50000 farther from it than the
                // center is; at 30000 from the center and 90000 from the ship it fails, since
                // 90000 > 80000.
                if (distanceToShip > distanceToCenter + 50000f)
                    continue;
                target = nearest;
                break;
            }
            MarkedForExploration.Add(target);
            return target;
        }

        /// <summary>
        /// Chooses a research topic only when none is set. Random mode draws from the available
        /// techs with a bias toward the middle of a sorted list. Scripted mode follows the empire's
        /// strategy path and switches res_strat to Random when that path gives no usable topic.
        /// </summary>
        private void RunResearchPlanner()
        {
            if (empire.ResearchTopic != "")
                return;
            // Only wars with non-faction empires count; atWar feeds only the scripted path's
            // MissileTheory rule.
            bool atWar = false;
            foreach (KeyValuePair<Empire, Relationship> relation in empire.GetRelations())
            {
                if (relation.Key.isFaction || !relation.Value.AtWar)
                    continue;
                atWar = true;
                break;
            }
            switch (res_strat)
            {
                case ResearchStrategy.Random:
                {
                    var available = new List<string>();
                    foreach (KeyValuePair<string, Technology> tech in ResourceManager.TechTree)
                    {
                        if (!empire.HavePreReq(tech.Key))
                            continue;
                        // Secret techs are offered only once they are discovered.
                        if (ResourceManager.TechTree[tech.Key].Secret && !empire.GetTDict()[tech.Key].Discovered)
                            continue;
                        available.Add(tech.Key);
                    }
                    if (available.Count <= 0)
                        return;
                    // The index is the truncated average of ten draws over 0 to Count+0.99, so it
                    // clusters near the middle; with 20 techs, draws summing to 103 give index 10.
                    // The clamp keeps the index in range.
                    int index = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        index = index + (int)RandomMath.RandomBetween(0f, available.Count + 0.99f);
                    }
                    index = index / 10;
                    if (index > available.Count - 1)
                        index = available.Count - 1;
                    // Techs are ordered by how many buildings they unlock, then by cost, and the
                    // drawn index picks from that order.
                    empire.ResearchTopic = available
                        .OrderBy(buildings => ResourceManager.TechTree[buildings].BuildingsUnlocked.Count)
                        .ThenBy(cost => ResourceManager.TechTree[cost].Cost)
                        .ElementAt(index);
                    return;
                }
                case ResearchStrategy.Scripted:
                    break;
                default:
                    return;
            }
            // Scripted path: at war, MissileTheory comes first if present and still locked;
            // otherwise the first locked tech in TechPath becomes the topic.
            if (empire.getResStrat() != null)
            {
                if (atWar && empire.GetTDict().ContainsKey("MissileTheory") && !empire.GetTDict()["MissileTheory"].Unlocked)
                {
                    empire.ResearchTopic = "MissileTheory";
                    return;
                }
                foreach (EconomicResearchStrategy.Tech tech in empire.getResStrat().TechPath)
                {
                    if (empire.GetTDict()[tech.id].Unlocked)
                        continue;
                    empire.ResearchTopic = tech.id;
                    break;
                }
            }
            // If the topic is ArmorTheory and it is already unlocked, Point Defense is taken
            // instead while that is locked.
            if (empire.ResearchTopic == "ArmorTheory" && empire.GetTDict()[empire.ResearchTopic].Unlocked && !empire.GetTDict()["Point Defense"].Unlocked)
            {
                empire.ResearchTopic = "Point Defense";
            }
            // Each fallback only switches res_strat to Random and does not clear ResearchTopic.
            // Because of the early return at the top, the random draw happens on a later call
            // where the topic is empty.
            if (empire.getResStrat() == null || empire.ResearchTopic == "")
            {
                res_strat = ResearchStrategy.Random;
                return;
            }
            if (!empire.GetTDict().ContainsKey(empire.ResearchTopic))
            {
                res_strat = ResearchStrategy.Random;
                return;
            }
            // A topic whose prerequisites are met is kept; otherwise the strategy drops to Random.
            if (empire.HavePreReq(empire.ResearchTopic))
                return;
            res_strat = ResearchStrategy.Random;
        }

        /// <summary>
        /// Walks the non-deleted designs this empire can build. Platforms go to hulls, stations
        /// other than Shipyard go to both hulls and list, and every other role except construction
        /// goes to list; a Shipyard station ends up in list.
        /// </summary>
        public void UpdateShipsWecouldBuild()
        {
            var hulls = new List<string>();
            var list = new List<string>();

            foreach (KeyValuePair<string, Ship> entry in ResourceManager.ShipsDict)
            {
                Ship ship = entry.Value;
                if (ship.Deleted || !WeCanBuildThis(entry.Key))
                    continue;
                
                if (ship.Role == "platform" || (ship.Role == "station" && ship.Name != "Shipyard"))
                {
                    hulls.Add(entry.Key);
                    if (ship.Role == "station" && ship.Name != "Shipyard")
                        list.Add(entry.Key);
                }
                else if (ship.Role != "construction")
                    list.Add(entry.Key);
            }
        }

        /// <summary>
        /// A design counts as buildable when it exists and has ship data, is not orbital defense,
        /// has its hull present and true in the empire's hull dictionary, and has every installed
        /// module true in the module dictionary. Slots whose UID is "Dummy" or null are not
        /// checked.
        /// </summary>
        public bool WeCanBuildThis(string ship)
        {
            if (!ResourceManager.ShipsDict.ContainsKey(ship))
                return false;
            ShipData hull = ResourceManager.ShipsDict[ship].GetShipData();
            if (hull == null)
                return false;
            if (hull.IsOrbitalDefense)
                return false;
            if (!empire.GetHDict().ContainsKey(hull.Hull))
                return false;
            if (!empire.GetHDict()[hull.Hull])
                return false;
            foreach (ModuleSlotData moduleSlotData in hull.ModuleSlotList)
            {
                if (moduleSlotData.InstalledModuleUID == "Dummy")
                    continue;
                if (moduleSlotData.InstalledModuleUID != null && !empire.GetMDict()[moduleSlotData.InstalledModuleUID])
                    return false;
            }
            return true;
        }

        public void test()
        {
        }

        /// <summary>
        /// Runs the planners for one update. Rebel factions and defeated empires do nothing. AO
        /// entries are refreshed and updated first, and the player's empire runs expansion and
        /// infrastructure only with AutoColonize or AutoBuild on. Every empire that gets past the
        /// first check runs the defensive force pool, but only AI empires run the planners that
        /// follow.
        /// </summary>
        private void RunManagers()
        {
            if (empire.data.IsRebelFaction || empire.data.Defeated)
            {
                return;
            }
            ManageAOs();
            foreach (AO aO in AreasOfOperations)
            {
                aO.Update();
            }
            // The player's empire is the one named by the universe's PlayerLoyalty.
            if (empire != EmpireManager.GetEmpireByName(empire.GetUS().PlayerLoyalty) || empire.AutoColonize)
            {
                RunExpansionPlanner2();
            }
            if (empire != EmpireManager.GetEmpireByName(empire.GetUS().PlayerLoyalty) || empire.AutoBuild)
            {
                RunInfrastructurePlanner();
            }
            DefensiveCoordinator.ManageForcePool();
            if (empire != EmpireManager.GetEmpireByName(empire.GetUS().PlayerLoyalty))
            {
                // These run only for AI empires, in this order on each call.
                RunEconomicPlanner();
                RunDiplomaticPlanner();
                RunMilitaryPlanner();
                RunResearchPlanner();
                RunForcePoolManager();
                RunAgentManager2();
                RunWarPlanner();
            }
        }

        /// <summary>
        /// Plans the fleet. It runs the ground planner, caps warship goals by shipyards, sets an
        /// upkeep budget from estimated income, and scraps ships when the deficit eats the
        /// treasury. It then queues warships through GetAShip, guards colony goals, and finally
        /// evaluates all military tasks under the task lock.
        /// </summary>
        private void RunMilitaryPlanner()
        {
            RunGroundPlanner();
            numberOfShipGoals = 0;
            foreach (Planet planet in empire.GetPlanets())
            {
                // Each shipyard planet with at least 2 net production per turn allows 3 queued
                // warship goals; four such planets allow 12.
                if (!planet.HasShipyard || planet.GetNetProductionPerTurn() < 2f)
                {
                    continue;
                }
                numberOfShipGoals = numberOfShipGoals + 3;
            }
            // goalIncome adds up the upkeep of warships and construction ships still in the queue.
            // shipGoalCount counts the queued warship goals.
            float goalIncome = 0f;
            float shipGoalCount = 0f;
            foreach (Goal goal in Goals)
            {
                if (goal.GoalName == "BuildOffensiveShips")
                {
                    goalIncome = goalIncome + ResourceManager.ShipsDict[goal.ToBuildUID].GetMaintCost();
                    shipGoalCount = shipGoalCount + 1f;
                }
                if (goal.GoalName != "BuildConstructionShip")
                {
                    continue;
                }
                goalIncome = goalIncome + ResourceManager.ShipsDict[goal.ToBuildUID].GetMaintCost();
            }
            // warCount is a flag that is true if any relation is at war.
            bool warCount = empire.GetRelations().Where(war => war.Value.AtWar).Count() > 0;
            // angerCount adds relations with anger above trust to those with any threat, so one
            // rival can count twice.
            int angerCount = empire.GetRelations().Where(angry => angry.Value.TotalAnger > angry.Value.Trust).Count();
            angerCount = angerCount + (empire.GetRelations().Where(angry => angry.Value.Threat > 0.0f).Count());
            // The base's FindTaxRateToReturnAmount result for the queued upkeep; a value above
            // 0.35 switches the threshold below to the treasury.
            float maintenancePercentageOfMilitaryShips = FindTaxRateToReturnAmount(goalIncome);
            // Tax rate used for the income estimate: at war, 0.25 plus 0.05 per angry count; at
            // peace, 0.1 plus 0.1 per count. Two angry relations give 0.35 at war and 0.3 at
            // peace.
            float maintenenceRatioToPlanets = warCount ? 0.25f + (angerCount * 0.05f) : 0.1f + (angerCount * 0.1f); 
            float estimatedIncome = empire.EstimateIncomeAtTaxRate(maintenenceRatioToPlanets);
            float netWithoutShipMaintenance = estimatedIncome - goalIncome;
            // totalIncome starts as the negated net. When net is zero or negative, or the rate
            // found above exceeds 0.35, it becomes minus the treasury instead.
            float totalIncome = -netWithoutShipMaintenance;
            if (totalIncome >= 0.0f || maintenancePercentageOfMilitaryShips > 0.35f)
                totalIncome = -empire.Money;
            // Scrapping runs when net is at or below that threshold: Money 100 with net -150 gives
            // -150 <= -100, while net -50 with the same money does not. With positive net and the
            // 0.35 rule, it needs a treasury at or below minus net.
            if (netWithoutShipMaintenance <= totalIncome)
            {
                // temp is the upkeep of ships already in the Scrap state, and it counts toward the
                // amount to shed.
                float temp = 0f;
                foreach (Ship ship in empire.GetShips())
                    if (ship.GetAI().State == AIState.Scrap)
                        temp = temp + ship.GetMaintCost();

                if (temp < Math.Abs(netWithoutShipMaintenance))
                {
                    float scrappedMaintenance = 0f;
                    // Ships are scrapped lowest tech score first. Fleet ships are spared unless
                    // money is below minus GrossTaxes. Hangar craft, freighters, construction
                    // ships, platforms, stations, troop ships, ships in combat and resupplying
                    // ships are always spared.
                    foreach (Ship ship in empire.GetShips().OrderBy(s => s.GetTechScore()))
                    {
                        bool scrapAllowed = ship.fleet == null;
                        if (empire.Money < -empire.GrossTaxes)
                            scrapAllowed = true;
                        if (ship.Mothership != null
                            || ship.Role == "freighter"
                            || ship.Role == "construction"
                            || ship.Role == "platform"
                            || ship.Role == "station"
                            || !scrapAllowed
                            || ship.InCombat
                            || ship.Role == "troop"
                            || ship.GetAI().State == AIState.Resupply)
                            continue;
                        // Even when allowed, a fleet ship is ordered to scrap only if its fleet
                        // has no task, and only ships with upkeep above 0 are ordered.
                        if (ship.fleet == null || ship.fleet.Task == null)
                        {
                            float maint_cost = ship.GetMaintCost();
                            if (maint_cost > 0)
                            {
                                ship.GetAI().OrderScrapShip();
                                scrappedMaintenance = scrappedMaintenance + maint_cost;
                            }
                        }
                        // Stops once scrapped plus pending upkeep reaches |net| plus the
                        // threshold. Net -150 with threshold -100 gives 50, so ships of 20, 15 and
                        // 18 upkeep, with none pending, stop after the third at 53.
                        if (scrappedMaintenance + temp >= Math.Abs(netWithoutShipMaintenance) + totalIncome)
                            break;
                    }
                }
            }
            // A positive threshold, or a required rate above the estimate rate, turns the
            // threshold into its absolute value; a treasury of 500 turns -500 into 500, and the
            // loop below then needs net above 500.
            if (totalIncome > 0 || maintenancePercentageOfMilitaryShips > maintenenceRatioToPlanets)
                totalIncome = Math.Abs(totalIncome);
            // Net is estimated again after the scrap orders, at the same tax rate.
            netWithoutShipMaintenance = empire.EstimateIncomeAtTaxRate(maintenenceRatioToPlanets) - goalIncome;
            // Heap size is sampled once, in thousands of bytes, and is not rechecked while goals
            // are queued.
            var totalMemory = (int)GC.GetTotalMemory(false);
            totalMemory = totalMemory / 1000;
            // Each pass gives GetAShip the remaining net as capacity, subtracts the chosen
            // design's upkeep and counts the goal. Frigate and small-ship picks ignore capacity,
            // so the shipyard cap on shipGoalCount can be what ends the loop.
            while (netWithoutShipMaintenance > totalIncome && shipGoalCount < numberOfShipGoals && totalMemory < SizeLimiter)
            {
                string shipName = GetAShip(netWithoutShipMaintenance);
                if (shipName == null)
                {
                    break;
                }
                var goal = new Goal(shipName, "BuildOffensiveShips", empire)
                {
                    type = GoalType.BuildShips
                };
                Goals.Add(goal);
                netWithoutShipMaintenance = netWithoutShipMaintenance - ResourceManager.ShipsDict[shipName].GetMaintCost();
                shipGoalCount = shipGoalCount + 1f;
            }
            // Iterates a copy of Goals because removals are queued. A held colonize goal whose
            // planet now has an owner runs CheckClaim for each relation, is queued for removal,
            // and queues removal of every military task that holds its guid.
            foreach (Goal Goal in Goals.ToArray())
            {
                if (Goal.type != GoalType.Colonize || Goal.Held)
                {
                    if (Goal.type != GoalType.Colonize || !Goal.Held || Goal.GetMarkedPlanet().Owner == null)
                        continue;
                    foreach (var rel in empire.GetRelations())
                    {
                        empire.GetGSAI().CheckClaim(rel, Goal.GetMarkedPlanet());
                    }
                    Goals.QueuePendingRemoval(Goal);
                    Monitor.Enter(GlobalStats.TaskLocker);
                    try
                    {
                        foreach (MilitaryTask MilitaryTask in TaskList)
                        {
                            foreach (Guid Guid in MilitaryTask.HeldGoals)
                            {
                                if (Guid != Goal.guid)
                                    continue;
                                TaskList.QueuePendingRemoval(MilitaryTask);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(GlobalStats.TaskLocker);
                    }
                    continue;
                }
                // An unheld colonize goal with a marked planet gets a MilitaryTask of radius
                // 125000 when a threat pin with strength above 0, from an empire at war with this
                // one, lies within 75000 of the planet. The own-empire test runs before the
                // relations lookup, and at most one task is added per goal per call.
                if (Goal.GetMarkedPlanet() == null)
                {
                    continue;
                }
                foreach (var pin in ThreatMatrix.Pins.Where(pin =>
                Vector2.Distance(Goal.GetMarkedPlanet().Position, pin.Value.Position) < 75000f &&
                EmpireManager.GetEmpireByName(pin.Value.EmpireName) != empire &&
                pin.Value.Strength > 0.0f && empire.GetRelations()[EmpireManager.GetEmpireByName(pin.Value.EmpireName)].AtWar))
                {
                    var tGoals = new List<Goal>
                    {
                        Goal
                    };

                    var militaryTask = new MilitaryTask(Goal.GetMarkedPlanet().Position, 125000f, tGoals, empire);
                    Monitor.Enter(GlobalStats.TaskLocker);
                    try
                    {
                        TaskList.Add(militaryTask);
                    }
                    finally
                    {
                        Monitor.Exit(GlobalStats.TaskLocker);
                    }
                    break;
                }
            }

            // Aggressive, Ruthless and Expansionist empires guard every unheld colonize goal with
            // a DefendClaim task of radius 75000, unless a DefendClaim or ClearArea task already
            // targets the planet.
            if (empire.data.DiplomaticPersonality.Name == "Aggressive" ||
                empire.data.DiplomaticPersonality.Name == "Ruthless" ||
                empire.data.EconomicPersonality.Name == "Expansionist")
            {
                foreach (Goal Goal in Goals)
                {
                    if (Goal.type != GoalType.Colonize || Goal.Held || Goal.GetMarkedPlanet() == null)
                    {
                        continue;
                    }
                    bool noClaimTask = true;
                    Monitor.Enter(GlobalStats.TaskLocker);
                    try
                    {
                        foreach (MilitaryTask MilitaryTask1 in TaskList)
                        {
                            // A DefendClaim or ClearArea task on the goal's planet already
                            // covers it.
                            if (MilitaryTask1.type != MilitaryTask.TaskType.DefendClaim &&
                                MilitaryTask1.type != MilitaryTask.TaskType.ClearAreaOfEnemies ||
                                Goal.GetMarkedPlanet() != null &&
                                MilitaryTask1.TargetPlanetGuid != Goal.GetMarkedPlanet().guid)
                            {
                                continue;
                            }
                            noClaimTask = false;
                            break;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(GlobalStats.TaskLocker);
                    }
                    if (!noClaimTask)
                    {
                        continue;
                    }


                    // All task fields are set before the task is added, and TargetPlanetGuid is
                    // what the duplicate check above compares.
                    var militaryTask = new MilitaryTask
                    {
                        AO = Goal.GetMarkedPlanet().Position
                    };
                    militaryTask.SetEmpire(empire);
                    militaryTask.AORadius = 75000f;
                    militaryTask.SetTargetPlanet(Goal.GetMarkedPlanet());
                    militaryTask.TargetPlanetGuid = Goal.GetMarkedPlanet().guid;
                    militaryTask.type = MilitaryTask.TaskType.DefendClaim;
                    Monitor.Enter(GlobalStats.TaskLocker);
                    try
                    {
                        TaskList.Add(militaryTask);
                    }
                    finally
                    {
                        Monitor.Exit(GlobalStats.TaskLocker);
                    }
                }
            }
            // Removals queued above are applied only now, so the second loop still saw those
            // goals; they are Held and were skipped there.
            Goals.ApplyPendingRemovals();
            Monitor.Enter(GlobalStats.TaskLocker);
            try
            {
                // AssaultPlanet tasks are sorted into six buckets: tough nut or not, crossed with
                // a target in an owned system, within an AO radius, or remote. All other task
                // types are evaluated in the final pass.
                var toughNutTasks = new List<MilitaryTask>();
                var militaryTasks = new List<MilitaryTask>();
                var tasks = new List<MilitaryTask>();
                var remoteTasks = new List<MilitaryTask>();
                foreach (MilitaryTask MilitaryTask2 in TaskList)
                {
                    if (MilitaryTask2.type != MilitaryTask.TaskType.AssaultPlanet)
                    {
                        continue;
                    }
                    if (MilitaryTask2.IsToughNut)
                    {
                        toughNutTasks.Add(MilitaryTask2);
                    }
                    else if (!empire.GetOwnedSystems().Contains(MilitaryTask2.GetTargetPlanet().system))
                    {
                        bool inAO = false;
                        // The target planet is matched by reference in PlanetsDict, then tested
                        // against each AO; the first AO whose radius contains it puts the task in
                        // the in-AO bucket.
                        foreach (KeyValuePair<Guid, Planet> keyValuePair in Ship.universeScreen.PlanetsDict)
                        {
                            if (MilitaryTask2.GetTargetPlanet() != keyValuePair.Value)
                            {
                                continue;
                            }
                            foreach (AO aO in AreasOfOperations)
                            {
                                if (Vector2.Distance(keyValuePair.Value.Position, aO.Position) >= aO.Radius)
                                {
                                    continue;
                                }
                                tasks.Add(MilitaryTask2);
                                inAO = true;
                                break;
                            }
                            break;
                        }
                        if (inAO)
                        {
                            continue;
                        }
                        remoteTasks.Add(MilitaryTask2);
                    }
                    else
                    {
                        militaryTasks.Add(MilitaryTask2);
                    }
                }
                var tasksWithinDefendRange = new List<MilitaryTask>();
                var tasksWithinDefendRange2 = new List<MilitaryTask>();
                var remoteToughTasks = new List<MilitaryTask>();
                foreach (MilitaryTask MilitaryTask3 in toughNutTasks)
                {
                    if (!empire.GetOwnedSystems().Contains(MilitaryTask3.GetTargetPlanet().system))
                    {
                        bool inAO = false;
                        foreach (KeyValuePair<Guid, Planet> kvpair in Ship.universeScreen.PlanetsDict)
                        {
                            if (MilitaryTask3.GetTargetPlanet() != kvpair.Value)
                            {
                                continue;
                            }
                            foreach (AO AO1 in AreasOfOperations)
                            {
                                if (Vector2.Distance(kvpair.Value.Position, AO1.Position) >= AO1.Radius)
                                {
                                    continue;
                                }
                                tasksWithinDefendRange2.Add(MilitaryTask3);
                                inAO = true;
                                break;
                            }
                            break;
                        }
                        if (inAO)
                        {
                            continue;
                        }

                        remoteToughTasks.Add(MilitaryTask3);
                    }
                    else
                    {
                        tasksWithinDefendRange.Add(MilitaryTask3);
                    }
                }
                // Buckets are evaluated in a fixed order: tough targets inside AOs, tough targets
                // in owned systems, remote tough targets, then normal targets inside AOs, in owned
                // systems, and remote. Both tough groups outside owned systems must pass the score
                // gate.
                foreach (MilitaryTask t in tasksWithinDefendRange2)
                {
                    // only assault planets of empires we are at war with and clearly outscore
                    if (t.GetTargetPlanet().Owner != null && t.GetTargetPlanet().Owner != empire &&
                        empire.GetRelations()[t.GetTargetPlanet().Owner].ActiveWar != null &&
                        empire.TotalScore > t.GetTargetPlanet().Owner.TotalScore * 1.5f)
                    {
                        // Score gate example: a score of 300 against an owner at 200 fails, since
                        // 300 is not above 200*1.5 = 300; 301 passes.
                        t.Evaluate(empire);
                    }
                }
                foreach (var t in tasksWithinDefendRange)
                {
                    t.Evaluate(empire);
                }
                foreach (var t in remoteToughTasks)
                {
                    // only assault planets of empires we are at war with and clearly outscore
                    if (t.GetTargetPlanet().Owner != null && t.GetTargetPlanet().Owner != empire &&
                        empire.GetRelations()[t.GetTargetPlanet().Owner].ActiveWar != null &&
                        empire.TotalScore > t.GetTargetPlanet().Owner.TotalScore * 1.5f)
                    {
                        t.Evaluate(empire);
                    }
                }
                foreach (var t in tasks)
                {
                    t.Evaluate(empire);
                }
                foreach (var t in militaryTasks)
                {
                    t.Evaluate(empire);
                }
                foreach (var t in remoteTasks)
                {
                    t.Evaluate(empire);
                }
                // Final pass: every non-assault task is evaluated, and assault or glass tasks
                // whose target has no owner, or is owned by this empire, are ended.
                foreach (var t in TaskList)
                {
                    if (t.type != MilitaryTask.TaskType.AssaultPlanet)
                    {
                        t.Evaluate(empire);
                    }
                    if (t.type == MilitaryTask.TaskType.AssaultPlanet || t.type == MilitaryTask.TaskType.GlassPlanet)
                    {
                        if (t.GetTargetPlanet().Owner == null || t.GetTargetPlanet().Owner == empire)
                        {
                            t.EndTask();
                        }
                    }
                }
                // Tasks queued in TasksToAdd are appended, and pending removals applied, while the
                // lock is still held.
                TaskList.AddRange(TasksToAdd);
                TasksToAdd.Clear();
                TaskList.ApplyPendingRemovals();
            }
            finally
            {
                Monitor.Exit(GlobalStats.TaskLocker);
            }
        }

        /// <summary>
        /// Sets the tax rate. Below a reserve of 50 per development level, it uses the base's rate
        /// for 10% of |GrossTaxes|, plus 0.1 when the current rate is 0.5 or more. At or above the
        /// reserve, it uses the base's rate for an amount of 0. Development levels 3, 3 and 4 give
        /// a reserve of 500.
        /// </summary>
        private void RunEconomicPlanner()
        {
            float money = empire.Money;
            float moneyReserve = 50f * empire.GetPlanets().Sum(development => development.developmentLevel);

            float taxRateToRecoverCost;
            if (money < moneyReserve)
            {
                taxRateToRecoverCost = FindTaxRateToReturnAmount(Math.Abs(empire.GrossTaxes * 0.1f));



                if (empire.data.TaxRate >= 0.5f)
                    taxRateToRecoverCost = taxRateToRecoverCost + 0.1f;

                empire.data.TaxRate = taxRateToRecoverCost;
                return;
            }
            {
            
                float taxRateToDepletePlusRecover = FindTaxRateToReturnAmount(0f);
                empire.data.TaxRate = taxRateToDepletePlusRecover;
            }
        }

        /// <summary>
        /// Builds space roads between owned systems and queues subspace projector goals on their
        /// nodes. For AI empires it also removes roads that lost an end, cancels their projector
        /// goals and returns invested production to planets.
        /// </summary>
        private void RunInfrastructurePlanner2()
        {
            float spaceRoadMaintenance;
            IOrderedEnumerable<SolarSystem> solarSystems;
            foreach (SolarSystem solarSystem in empire.GetOwnedSystems())
            {
                solarSystems = empire.GetOwnedSystems().OrderBy(otherSystem =>
                    Vector2.Distance(otherSystem.Position, solarSystem.Position));

                foreach (SolarSystem system in solarSystems)
                {
                    if (system != solarSystem)
                    {
                        // A system that is already the origin or destination of any road gets no
                        // new road. So in its own pass a system gains at most one road, to the
                        // nearest owned system that passes the cost check.
                        bool noRoadYet = true;
                        foreach (SpaceRoad spaceRoad in empire.SpaceRoadsList)
                        {
                            if (spaceRoad.GetOrigin() == solarSystem || spaceRoad.GetDestination() == solarSystem)
                            {
                                noRoadYet = false;
                            }
                        }
                        if (!noRoadYet)
                        {
                            continue;
                        }
                        // The road is built before the cost check so its projector count can be
                        // priced; it is not added if it is unaffordable.
                        var road = new SpaceRoad(system, solarSystem, empire);
                        spaceRoadMaintenance = 0f; // space roads can get really expensive to maintain
                        foreach (Goal goal in Goals)
                        {
                            if (goal.GoalName == "BuildOffensiveShips")
                            {
                                spaceRoadMaintenance = spaceRoadMaintenance +
                                                       ResourceManager.ShipsDict[goal.ToBuildUID].GetMaintCost();
                            }
                            if (goal.GoalName != "BuildConstructionShip")
                            {
                                continue;
                            }
                            spaceRoadMaintenance = spaceRoadMaintenance +
                                                   ResourceManager.ShipsDict[goal.ToBuildUID].GetMaintCost();
                        }
                        // Affordability: estimated income (the empire's own tax rate for the
                        // player, 0.2 otherwise) minus queued build upkeep minus 0.24 per
                        // projector must exceed 0.5; for example 10 - 6 - 12*0.24 = 1.12 passes.
                        float diff = (empire.EstimateIncomeAtTaxRate(
                                         (empire == EmpireManager.GetEmpireByName(
                                             Ship.universeScreen.PlayerLoyalty)
                                             ? empire.data.TaxRate
                                             : 0.2f)) -
                                     spaceRoadMaintenance) - 0.24f * road.NumberOfProjectors;
                        // if not enough $ to cover the buildup, unaffordable
                        if (!(diff <= 0.5f))
                        {
                            empire.SpaceRoadsList.Add(road);
                        }
                    }
                }
            }
            var deadRoads = new List<SpaceRoad>();
            foreach (SpaceRoad spaceRoad1 in empire.SpaceRoadsList)
            {
                // A road is dead when either end system no longer lists this empire as an owner.
                if (!spaceRoad1.GetOrigin().OwnerList.Contains(empire) ||
                    !spaceRoad1.GetDestination().OwnerList.Contains(empire))
                {
                    deadRoads.Add(spaceRoad1);
                }
                else
                {
                    foreach (RoadNode roadNode in spaceRoad1.RoadNodesList)
                    {
                        if (roadNode.Platform != null && roadNode.Platform.Active)
                        {
                            continue;
                        }
                        // A node gets a projector goal only if no deep-space construction goal
                        // sits at exactly its position and it lies outside every border node
                        // radius.
                        bool spacePossible = true;
                        foreach (Goal Goal in Goals)
                        {
                            if (Goal.type != GoalType.DeepSpaceConstruction || Goal.BuildPosition != roadNode.Position)
                            {
                                continue;
                            }
                            spacePossible = false;
                        }
                        // BorderNodes is read while GlobalStats.BorderNodeLocker is held.
                        Monitor.Enter(GlobalStats.BorderNodeLocker);
                        try
                        {
                            foreach (Empire.InfluenceNode InfluenceNode in empire.BorderNodes)
                            {
                                if (Vector2.Distance(roadNode.Position, InfluenceNode.Position) >=
                                    InfluenceNode.Radius) continue;
                                spacePossible = false;
                            }
                        }
                        finally
                        {
                            Monitor.Exit(GlobalStats.BorderNodeLocker);
                        }
                        if (!spacePossible) continue;
                        var goal = new Goal(roadNode.Position, "Subspace Projector", empire);
                        Goals.Add(goal);
                    }
                }
            }
            // Dead-road cleanup runs only for AI empires, so the player's dead roads stay in the
            // list.
            if (empire != Ship.universeScreen.player)
            {
                foreach (SpaceRoad spaceRoad2 in deadRoads)
                {
                    empire.SpaceRoadsList.Remove(spaceRoad2);
                    foreach (RoadNode roadNode1
                        in spaceRoad2.RoadNodesList.Where(node => node.Platform == null ||
                                                                  node.Platform != null &&
                                                                  !node.Platform.Active)
                    )
                    {
                        // Goals.Where is enumerated lazily, so removals are queued and applied
                        // after each node's goals are handled.
                        foreach (Goal goal1 in Goals.Where(candidate =>
                            candidate.type == GoalType.DeepSpaceConstruction &&
                            candidate.BuildPosition == roadNode1.Position))
                        {
                            Goals.QueuePendingRemoval(goal1);
                            foreach (Planet planet in empire.GetPlanets())
                            {
                                foreach (QueueItem queueItem in planet.ConstructionQueue)
                                {
                                    if (queueItem.Goal != goal1)
                                    {
                                        continue;
                                    }
                                    // Production put into a cancelled projector goes back to the
                                    // planet's store, capped at MAX_STORAGE; 80 stored plus 30
                                    // invested with a cap of 100 leaves 100.
                                    planet.ProductionHere = planet.ProductionHere +
                                                                    queueItem.productionTowards;
                                    if (planet.ProductionHere > planet.MAX_STORAGE)
                                    {
                                        planet.ProductionHere = planet.MAX_STORAGE;
                                    }
                                    planet.ConstructionQueue.QueuePendingRemoval(queueItem);
                                }
                                planet.ConstructionQueue.ApplyPendingRemovals();
                            }
                        }
                        Goals.ApplyPendingRemovals();
                    }
                }
            }
        }

        /// <summary>
        /// Drops threat pins that sensors cover but that no longer match an active ship; pins
        /// outside every sensor node are kept.
        /// </summary>
        private void UpdateThreatMatrix()
        {
            var removeList = new List<KeyValuePair<Guid, ThreatMatrix.Pin>>();
            foreach (KeyValuePair<Guid, ThreatMatrix.Pin> pin in ThreatMatrix.Pins)
            {
                bool removePin = true;
                bool inSensorRange = false;
                Monitor.Enter(GlobalStats.SensorNodeLocker);
                try
                {
                    // Sensor nodes are tested in parallel, and the threads only ever write true to
                    // the shared flag, so any node covering the pin marks it in range.
                    Parallel.ForEach(empire.SensorNodes, delegate(Empire.InfluenceNode node)
                                 {
                                     if (Vector2.Distance(node.Position, pin.Value.Position) > node.Radius)
                                     {
                                         return;
                                     }
                                     inSensorRange = true;
                                 }
                        );
                }
                finally
                {
                    Monitor.Exit(GlobalStats.SensorNodeLocker);
                }
                if (!inSensorRange)
                {
                    removePin = false;
                }
                else
                {
                    // A pin whose key is not found among master ship GUIDs keeps removePin true and is
                    // removed.
                    int index = 0;
                    // Linear search of the master ship list by guid: a matching active ship keeps
                    // the pin, a matching inactive ship removes it.
                    while (index < empire.GetUS().MasterShipList.Count)
                    {
                        if (pin.Key != empire.GetUS().MasterShipList[index].guid)
                        {
                            index++;
                        }
                        else
                        {
                            if (empire.GetUS().MasterShipList[index].Active)
                            {
                                removePin = false;
                                break;
                            }
                            removePin = true;
                            break;
                        }
                    }
                }
                if (!removePin)
                {
                    continue;
                }
                removeList.Add(pin);
            }
            // Removal waits until the pass over Pins is finished.
            foreach (KeyValuePair<Guid, ThreatMatrix.Pin> Guid in removeList)
            {
                ThreatMatrix.Pins.Remove(Guid.Key);
            }
            removeList.Clear();
        }

        /// <summary>
        /// Queues at most one troop goal per call, when owned ground strength is below the need and
        /// fewer "Build Troop" goals exist than two per AO entry.
        /// </summary>
        private void RunGroundPlanner()
        {
            // Need is 300 per development level, scaled by 1 + GroundCombatModifier, times 1.25 on
            // Hard or 1.5 on Brutal; levels summing to 10 with modifier 0.25 on Hard give
            // 3000*1.25*1.25 = 4687.5.
            float groundForcesNeeded = empire.GetPlanets().Sum(develop => develop.developmentLevel) * 300;
            groundForcesNeeded = groundForcesNeeded + groundForcesNeeded * empire.data.Traits.GroundCombatModifier;
            if (Ship.universeScreen.GameDifficulty == UniverseData.GameDifficulty.Hard)
                groundForcesNeeded = groundForcesNeeded * 1.25f;
            if (Ship.universeScreen.GameDifficulty == UniverseData.GameDifficulty.Brutal)
                groundForcesNeeded = groundForcesNeeded * 1.5f;

            numberTroopGoals =  AreasOfOperations.Count * 2;
            float currentGroundStrength = 0;

            foreach (Planet planet in empire.GetPlanets())
            {
                foreach (Troop troop in planet.TroopsHere)
                {
                    // Only this empire's own troops on its planets count.
                    if (troop == null || troop.GetOwner() == null || troop.GetOwner() != empire) continue;
                    currentGroundStrength = currentGroundStrength + troop.Strength;
                }
            }
            for (int i = 0; i < empire.GetShips().Count; i++)
            {
                Ship ship = empire.GetShips()[i];
                if (ship == null)
                    continue;
                // Troops aboard ships count when the ship is smaller than 30 or carries a troop
                // bay; larger ships without one are skipped.
                if (ship.Size >= 30 && ship.GetHangars().Where(assault => assault.IsTroopBay).Count() <= 0)
                    continue;
                for (int j = 0; j < ship.TroopList.Count; j++)
                {

                    Troop troop = ship.TroopList[j];
                    if (troop == null) continue;
                    currentGroundStrength = currentGroundStrength + troop.Strength;
                }
            }
            int numberTroopsBeingBuilt = 0;
            for (int k = 0; k < Goals.Count; k++)
            {
                Goal goal = Goals[k];
                if (goal == null || goal.GoalName != "Build Troop") continue;
                numberTroopsBeingBuilt++;
            }
            if (currentGroundStrength < groundForcesNeeded && numberTroopsBeingBuilt < numberTroopGoals)
            {
                var infantryPlanets = new List<Planet>();
                var cumProductionPotential = 0f;

                // Build sites are the planets of AO entries that allow infantry, weighted by net
                // production.
                foreach (AO AO in AreasOfOperations)
                {
                    if (AO.GetPlanet().AllowInfantry)
                    {
                        infantryPlanets.Add(AO.GetPlanet());
                        cumProductionPotential = cumProductionPotential + AO.GetPlanet().GetNetProductionPerTurn();
                    }
                }
                if (infantryPlanets.Count > 0)
                {
                    // Production-weighted pick: net productions 5 and 15 give a roll over 0 to 20,
                    // and rolls strictly between 0 and 5 choose the first planet. Because the
                    // tests are strict, a roll on a boundary chooses nothing and no troop is
                    // queued, and a planet with no positive production is never chosen.
                    float random = RandomMath.RandomBetween(0f, cumProductionPotential);
                    Planet buildTroopPlanet = null;
                    float tally = 0f;

                    foreach (Planet planet in infantryPlanets)
                    {
                        if (random > tally && random < tally + planet.GetNetProductionPerTurn())
                        {
                            buildTroopPlanet = planet;
                            break;
                        }
                        else
                        {
                            tally = tally + planet.GetNetProductionPerTurn();
                        }
                    }
                    if (buildTroopPlanet != null)
                    {
                        var troop = new List<string>();
                        foreach (var key in ResourceManager.TroopsDict)
                        {
                            if (empire.WeCanBuildTroop(key.Key))
                            {
                                troop.Add(key.Key);

                            }
                        }
                        if (troop.Count > 0)
                        {
                            // Troop type index: a truncated draw over 0 to Count+0.75, then
                            // clamped. With 4 types the last one gets [3, 4.75), 1.75 of 4.75, so
                            // it is drawn most often.
                            int troopIndex = (int)RandomMath.RandomBetween(0f, troop.Count + 0.75f);
                            if (troopIndex > troop.Count - 1)
                            {
                                troopIndex = troop.Count - 1;
                            }
                            if(troopIndex<0)
                            {
                                troopIndex = 0;
                            }
                            var goal = new Goal(ResourceManager.TroopsDict[troop[troopIndex]], empire, buildTroopPlanet);
                            Goals.Add(goal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one MarkForColonization goal per call while colony goals are below the limit. It
        /// ranks explored planets near the population-weighted center, picks the best ideal planet
        /// that has no goal on it, and refills DesiredPlanets with the lower-value options.
        /// </summary>
        private void RunExpansionPlanner2()
        {
            int singleColonyCount = 0;
            foreach (Goal Goal in Goals)
            {
                if (Goal.type != GoalType.Colonize || Goal.GetMarkedPlanet() == null)
                    continue;
                // A goal whose target system holds any faction ship nets zero, so three goals with
                // one in such a system count as 2.
                if (Goal.GetMarkedPlanet().ParentSystem.ShipList.Where(ship => ship.loyalty != null && ship.loyalty.isFaction).Count() > 0)
                    singleColonyCount--;
                singleColonyCount++;
            }

            // The limit is desired_ColonyGoals plus the economic personality's ColonyGoalsPlus, or
            // plus 0 when there is no personality.
            if (singleColonyCount < desired_ColonyGoals +
                (empire.data.EconomicPersonality != null ? empire.data.EconomicPersonality.ColonyGoalsPlus : 0))
            {
                Planet GoalPlanet = null;
                var PositionsAvg = new Vector2();
                int countPositions = 0;
                foreach (Planet planet in empire.GetPlanets())
                {
                    // The average position is weighted by population, one sample per 1000
                    // population. If no planet has 1000 population, the planets' plain average
                    // stands in.
                    for (int i = 0; i < planet.Population / 1000; i++)
                    {
                        PositionsAvg = PositionsAvg + planet.Position;
                        countPositions = countPositions + 1;
                    }
                }
                PositionsAvg = countPositions > 0 ? PositionsAvg / countPositions
                    : empire.GetPlanets().Aggregate(Vector2.Zero, (sum, planet) => sum + planet.Position) / empire.GetPlanets().Count;
                var idealColonys = new List<Goal.PlanetRanker>();
                var priorityColonys = new List<Goal.PlanetRanker>();
                foreach (SolarSystem system in UniverseScreen.SolarSystemList)
                {
                    bool combat = true;
                    if (!empire.isFaction && empire.data != null && empire.data.DiplomaticPersonality != null)
                    {
                        // At war and not Honorable: every explored system is allowed. Otherwise
                        // other personalities than Aggressive, Ruthless and Cunning skip systems
                        // held by empires that aren't allies.
                        if (empire.GetRelations().Where(war => war.Value.AtWar).Count() > 0 && empire.data.DiplomaticPersonality.Name != "Honorable")
                        { 
                        }
                        else if (empire.data.DiplomaticPersonality.Name != "Aggressive" && empire.data.DiplomaticPersonality.Name != "Ruthless" && empire.data.DiplomaticPersonality.Name != "Cunning")
                        {
                            foreach (Empire otherEmpires in system.OwnerList)
                            {
                                if (otherEmpires != empire && !otherEmpires.isFaction && !empire.GetRelations()[otherEmpires].Treaty_Alliance)
                                {
                                    combat = false;
                                    break;
                                }
                            }
                        }
                    }
                    // Systems that fail the diplomatic check, or are unexplored, are skipped
                    // whole.
                    if (!combat || !system.ExploredDict[empire])
                        continue;

                    foreach (Planet planet in system.PlanetList)
                    {
                        bool colonizePossible = true;
                        foreach (Goal Goal in Goals)
                        {
                            if (Goal.type != GoalType.Colonize || Goal.GetMarkedPlanet() != planet)
                                continue;
                            colonizePossible = false;
                        }
                        if (!colonizePossible)
                            continue;
                        // When AO entries exist, a planet farther than 2.15 radii from the nearest
                        // AO is skipped, so radius 100000 allows 215000; with no AO entries,
                        // distance sets no limit.
                        var foundAO = empire.GetGSAI().AreasOfOperations.OrderBy(ao => Vector2.Distance(planet.Position, ao.Position));
                        if (foundAO.Count() > 0)
                        {
                            var getAO = foundAO.First();
                            if (Vector2.Distance(planet.Position, getAO.Position) > getAO.Radius * 2.15f)
                                continue;
                        }
                        int commodityPresent = 0;
                        foreach (Building building in planet.BuildingList)
                        {
                            if (!building.IsCommodity)
                                continue;
                            commodityPresent = commodityPresent + 1;
                        }
                        // Ideal list: explored, unowned planets that are habitable, or any
                        // explored unowned planet for Cybernetic races.
                        if (planet.ExploredDict[empire])
                        {
                            if (planet.habitable || empire.data.Traits.Cybernetic != 0)
                            {
                                if (planet.Owner == null)
                                {
                                    //no colonizing in orbit of a threat.
                                    if (empire == EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty) && ThreatMatrix.PingRadarStr(planet.Position, 50000f, empire) > 0f)
                                        continue;

                                    var planetHomeSystem = new Goal.PlanetRanker();
                                    planetHomeSystem.Distance = Vector2.Distance(PositionsAvg, planet.Position);
                                    // Value is divided by distance/400000, floored at 1, so
                                    // planets within 400000 of the center carry no penalty. At
                                    // 800000, commodity 1, richness 0.8, fertility 1.0 and max
                                    // population 3000 give (1+0.8+1+3)/2 = 2.9.
                                    float distancePenalty = planetHomeSystem.Distance / 400000f;
                                    if (distancePenalty < 1.0f)
                                        distancePenalty = 1.0f;
                                    planetHomeSystem.planet = planet;


                                    if (empire.data.Traits.Cybernetic != 0)
                                    {
                                        // Cybernetic races skip planets with richness below 0.5
                                        // unless some owned planet is not both exporting and at
                                        // 70% or more of production storage. Their value leaves
                                        // fertility out.
                                        if (planet.MineralRichness < 0.5f)
                                        {
                                            bool industryExists = false;
                                            foreach (Planet empirePlanet in empire.GetPlanets())
                                            {
                                                if (empirePlanet.ProductionHere >= empirePlanet.MAX_STORAGE * 0.7f &&
                                                    empirePlanet.ps == Planet.GoodState.EXPORT) continue;
                                                industryExists = true;
                                                break;
                                            }
                                            if (!industryExists)
                                                continue;
                                        }
                                        planetHomeSystem.PV = (commodityPresent + planet.MineralRichness +
                                                      (planet.MaxPopulation / 1000)) / distancePenalty;
                                    }
                                    else
                                    {
                                        planetHomeSystem.PV =
                                            (commodityPresent + planet.MineralRichness +
                                             (planet.Fertility + (planet.MaxPopulation / 1000))) / distancePenalty;
                                    }
                                    // Barren planets qualify with a commodity, Biospheres, or
                                    // richness 0.5 for Cybernetic races. Other planets qualify
                                    // with a commodity, fertility of 0.5 or more, Aeroponics or
                                    // cyber richness, and otherwise only while some planet exports
                                    // food above 70% of storage.
                                    if (planet.Type == "Barren")
                                    {
                                        if (commodityPresent > 0 || empire.GetTDict()["Biospheres"].Unlocked ||
                                            empire.data.Traits.Cybernetic != 0 && planet.MineralRichness >= 0.5)
                                        {
                                            idealColonys.Add(planetHomeSystem);
                                        }
                                    }
                                    else if (commodityPresent > 0 || planet.Fertility >= 0.5f ||
                                             empire.GetTDict()["Aeroponics"].Unlocked ||
                                             empire.data.Traits.Cybernetic != 0 && planet.MineralRichness >= 0.5)
                                    {
                                        idealColonys.Add(planetHomeSystem); //Ideal planet for expansion
                                    }
                                    else
                                    {
                                        foreach (Planet food in empire.GetPlanets())
                                        {
                                            if (food.FoodHere <= food.MAX_STORAGE * 0.7f || food.fs != Planet.GoodState.EXPORT)
                                                continue;
                                            idealColonys.Add(planetHomeSystem); //Ideal planet for expansion
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Second ranking: every explored habitable planet not owned by this
                        // empire, planets of other owners included, goes to priorityColonys unless
                        // the player's empire detects a threat within 50000.
                        if (planet.ExploredDict[empire]) //Almost the same as the one above but for planets we don't have a bonus for but still would consider exploit.
                            if (planet.habitable && planet.Owner != empire)
                            {
                                if (empire != EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty) ||
                                    !(ThreatMatrix.PingRadarStr(planet.Position, 50000f, empire) > 0.0f))
                                {
                                    var planetLowValue = new Goal.PlanetRanker();
                                    planetLowValue.Distance = Vector2.Distance(PositionsAvg, planet.Position);
                                    float distancePenalty = planetLowValue.Distance / 400000f;
                                    if (distancePenalty < 1.0f)
                                        distancePenalty = 1.0f;
                                    planetLowValue.planet = planet;

                                    if (empire.data.Traits.Cybernetic != 0)
                                    {
                                        planetLowValue.PV = (commodityPresent + planet.MineralRichness +
                                                      (planet.MaxPopulation / 1000)) / distancePenalty;
                                    }
                                    else
                                    {
                                        planetLowValue.PV =
                                            (commodityPresent + planet.MineralRichness +
                                             (planet.Fertility + (planet.MaxPopulation / 1000))) / distancePenalty;
                                    }

                                    if (planet.Type == "Barren")
                                    {
                                        if (commodityPresent > 0 || empire.GetTDict()["Biospheres"].Unlocked ||
                                            empire.data.Traits.Cybernetic != 0 && planet.MineralRichness >= 0.5)
                                        {
                                            // Here planet.Type is "Barren", so the first test
                                            // holds: a qualifying barren planet is queued only
                                            // when some planet exports food above 90% of storage,
                                            // while one without those qualifiers skips this block
                                            // and is queued below.
                                            if (!(planet.Type != "Barren") ||
                                                (planet.Fertility < 0.5 &&
                                                 !empire.GetTDict()["Aeroponics"].Unlocked &&
                                                 empire.data.Traits.Cybernetic == 0))
                                            {
                                                foreach (Planet food in empire.GetPlanets())
                                                {
                                                    if (food.FoodHere <= food.MAX_STORAGE * 0.9f || food.fs != Planet.GoodState.EXPORT)
                                                        continue;
                                                    priorityColonys.Add(planetLowValue);
                                                    break;
                                                }
                                                continue;
                                            }
                                            priorityColonys.Add(planetLowValue);
                                            continue;
                                        }
                                    }
                                    priorityColonys.Add(planetLowValue);
                                }
                            }
                    }
                }
                // Takes the ideal entry with the highest PV above 0 that has no goal on its planet
                // and no held goal in its system; on a tie the earlier entry stays.
                if (idealColonys.Count > 0)
                {
                    Planet planetJump = null;
                    float pv = 0.0f;
                    foreach (Goal.PlanetRanker ran in idealColonys)
                    {
                        if (ran.PV <= pv)
                            continue;

                        bool colonizePossible = true;
                        foreach (Goal Goal in Goals)
                        {
                            if (Goal.GetMarkedPlanet() == null || Goal.GetMarkedPlanet() != ran.planet)
                            {
                                // a held goal in the same system blocks this planet
                                if (!Goal.Held || Goal.GetMarkedPlanet() == null ||
                                    Goal.GetMarkedPlanet().system != ran.planet.system)
                                    continue;
                                colonizePossible = false;
                                break;
                            }
                            colonizePossible = false;
                            break;//a goal already exists for this planet
                        }
                        if (!colonizePossible)
                            continue;

                        planetJump = ran.planet;
                        pv = ran.PV;

                    }
                    GoalPlanet = planetJump;
                }
                if (priorityColonys.Count > 0)
                {
                    // DesiredPlanets is replaced with the priority planets, highest PV first.
                    DesiredPlanets.Clear();
                    var Targets = priorityColonys.OrderByDescending(ran => ran.PV);
                    for (int i = 0; i < priorityColonys.Count; i++)
                    {
                        DesiredPlanets.Add(Targets.ElementAt(i).planet);
                    }
                }
                // The chosen planet is checked once more for a colonize goal before a
                // MarkForColonization goal is added.
                if (GoalPlanet != null)
                {
                    bool noColonyGoal = true;
                    foreach (Goal Goal in Goals)
                    {
                        if (Goal.type != GoalType.Colonize || Goal.GetMarkedPlanet() != GoalPlanet)
                            continue;
                        noColonyGoal = false;
                    }
                    if (noColonyGoal)
                    {
                        var goal2 = new Goal(GoalPlanet, empire)
                        {
                            GoalName = "MarkForColonization"
                        };
                        Goals.Add(goal2);
                        singleColonyCount++;
                    }
                }
            }
        }


        /// <summary>
        /// Maintains the AO list. It recounts threat for each AO and drops AO entries whose planet
        /// changed owner. It then adds AO entries, with a radius of 20% of universe width, on the
        /// most productive shipyard planets that lie at least that far from every existing AO
        /// planet.
        /// </summary>
        public void ManageAOs()
        {
            float defenseDepth = Empire.universeScreen.Size.X * .2f;
            var lostAOs = new List<AO>();

            foreach (AO areasOfOperation in AreasOfOperations)
            {
                areasOfOperation.ThreatLevel = 0;
                // Threat is reset on each call and raised by 1 for each AO of an undefeated empire
                // at war that lies within twice this AO's radius.
                if (areasOfOperation.GetPlanet().Owner != empire)
                    lostAOs.Add(areasOfOperation);
                foreach (Empire empire1 in EmpireManager.EmpireList)
                {
                    if (empire1 == empire || empire1.data.Defeated || !empire.GetRelations()[empire1].AtWar)
                        continue;
                    foreach (AO aO in empire1.GetGSAI().AreasOfOperations)
                    {
                        if (!(Vector2.Distance(areasOfOperation.Position, aO.Position) < areasOfOperation.Radius * 2))
                        {
                            continue;
                        }
                        areasOfOperation.ThreatLevel = areasOfOperation.ThreatLevel + 1;
                    }
                }
            }
            foreach (AO item in lostAOs)
            {
                AreasOfOperations.Remove(item);
            }
            var candidatePlanets = new List<Planet>();
            foreach (Planet planet in empire.GetPlanets())
            {
                // Candidates need a shipyard, maximum production potential above 5, and no AO of
                // their own yet.
                if (planet.GetMaxProductionPotential() <= 5f ||
                    !planet.HasShipyard)
                {
                    continue;
                }
                bool hasAO = false;
                foreach (AO existing in AreasOfOperations)
                {
                    if (existing.GetPlanet() != planet)
                    {
                        continue;
                    }
                    hasAO = true;
                    break;
                }
                if (hasAO)
                {
                    continue;
                }
                candidatePlanets.Add(planet);
            }
            if (candidatePlanets.Count == 0)
            {
                return;
            }
            IOrderedEnumerable<Planet> planets =
                from planet in candidatePlanets
                orderby planet.GetMaxProductionPotential() descending
                select planet;
            // Candidates go highest potential first, and AO entries added in this loop count for
            // later candidates: with a depth of 1,000,000, a planet 600,000 from an AO added this
            // pass is skipped.
            foreach (Planet planet in planets)
            {
                bool farEnough = true;
                foreach (AO current in AreasOfOperations)
                {
                    if (Vector2.Distance(current.GetPlanet().Position, planet.Position) >= defenseDepth)
                    {
                        continue;
                    }
                    farEnough = false;
                    break;
                }
                if (!farEnough)
                {
                    continue;
                }
                var aO = new AO(planet, defenseDepth);
                AreasOfOperations.Add(aO);
            }
        }

        private void RunForcePoolManager()
        {
        }
    }
}
