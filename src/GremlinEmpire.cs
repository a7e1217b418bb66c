/*
 * Replaces the base Empire's per-frame and per-turn logic. It works on the base class's private
 * fields through Fasterflect delegates, wrapped in private properties. Update runs every frame: it
 * drains queued ships, refreshes ship contacts every 2 to 3.5 seconds through UpdateKnownShips,
 * and every 5 seconds runs a turn. On a turn the player empire also advances the star date,
 * records statistics snapshots and posts system-explored notifications, and then DoMoney and
 * TakeTurn run in that order. TakeTurn handles agents, debt, victory, defeat, rebellion, score,
 * research (through UnlockTech), relations, the GSAI update, counter-intelligence, freighters and
 * exploration. Initialize must run before any of this, since it creates the GSAI and fills the
 * fleet, technology and unlock tables those steps read.
 */
using Fasterflect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
using Ship_Game.Gameplay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Derives from Empire but declares its methods without override, so they run only when called
    /// through a reference typed as GremlinEmpire. A call through an Empire-typed reference, such
    /// as e.DoFirstContact below, reaches the base version instead.
    /// </summary>
    class GremlinEmpire : Empire
    {
        public static bool PreWarpEnabled;
        public static bool dTraitsLoaded = false;

        /// <summary>
        /// Static set of system names that have already produced a system-explored notification. It
        /// is shared by every GremlinEmpire instance, lasts for the life of the process, and is
        /// filled only in the player branch of Update. Entries are keyed by system name, so two
        /// systems with equal names share one entry.
        /// </summary>
        public static GremlinSerializableDictionary<string, bool> NotifiedSystem = new GremlinSerializableDictionary<string, bool>();
        #region Base Class redefintions

        //Empire Reflection
        private static readonly MemberGetter GeteconomicResearchStrategy = typeof(Empire).DelegateForGetFieldValue("economicResearchStrategy");
        /// <summary>
        /// The setter delegates are public and target typeof(Empire), so other code can write these
        /// base fields on any Empire, not only on a GremlinEmpire.
        /// </summary>
        public static MemberSetter SeteconomicResearchStrategy = typeof(Empire).DelegateForSetFieldValue("economicResearchStrategy");

        private static readonly MemberGetter GetGSAI = typeof(Empire).DelegateForGetFieldValue("GSAI");
        public static MemberSetter SetGSAI = typeof(Empire).DelegateForSetFieldValue("GSAI");            

        private static readonly MemberGetter GetFleetsDict = typeof(Empire).DelegateForGetFieldValue("FleetsDict");
        public static MemberSetter SetFleetsDict = typeof(Empire).DelegateForSetFieldValue("FleetsDict");

        private static readonly MemberGetter GetUnlockedHullsDict = typeof(Empire).DelegateForGetFieldValue("UnlockedHullsDict");
        public static MemberSetter SetUnlockedHullsDict = typeof(Empire).DelegateForSetFieldValue("UnlockedHullsDict");

        private static readonly MemberGetter GetUnlockedTroopDict = typeof(Empire).DelegateForGetFieldValue("UnlockedTroopDict");
        public static MemberSetter SetUnlockedTroopDict = typeof(Empire).DelegateForSetFieldValue("UnlockedTroopDict");

        private static readonly MemberGetter GetUnlockedBuildingsDict = typeof(Empire).DelegateForGetFieldValue("UnlockedBuildingsDict");
        public static MemberSetter SetUnlockedBuildingsDict = typeof(Empire).DelegateForSetFieldValue("UnlockedBuildingsDict");

        private static readonly MemberGetter GetUnlockedModulesDict = typeof(Empire).DelegateForGetFieldValue("UnlockedModulesDict");
        public static MemberSetter SetUnlockedModulesDict = typeof(Empire).DelegateForSetFieldValue("UnlockedModulesDict");

        private static readonly MemberGetter GetTechnologyDict = typeof(Empire).DelegateForGetFieldValue("TechnologyDict");
        public static MemberSetter SetTechnologyDict = typeof(Empire).DelegateForSetFieldValue("TechnologyDict");

        public static readonly MemberGetter GetShipsToAdd = typeof(Empire).DelegateForGetFieldValue("ShipsToAdd");
        public static readonly MemberSetter SetShipsToAdd = typeof(Empire).DelegateForSetFieldValue("ShipsToAdd");
       
        public static readonly MemberGetter GetisPlayer = typeof(Empire).DelegateForGetFieldValue("isPlayer");
        public static readonly MemberSetter SetisPlayer = typeof(Empire).DelegateForSetFieldValue("isPlayer");

        public static readonly MemberGetter GetupdateContactsTimer = typeof(Empire).DelegateForGetFieldValue("updateContactsTimer");
        public static readonly MemberSetter SetupdateContactsTimer = typeof(Empire).DelegateForSetFieldValue("updateContactsTimer");

        public static readonly MemberGetter GetUnownedShipsInOurBorders = typeof(Empire).DelegateForGetFieldValue("UnownedShipsInOurBorders");
        public static readonly MemberSetter SetUnownedShipsInOurBorders = typeof(Empire).DelegateForSetFieldValue("UnownedShipsInOurBorders");

        public static readonly MemberGetter GetUpdateTimer = typeof(Empire).DelegateForGetFieldValue("UpdateTimer");
        public static readonly MemberSetter SetUpdateTimer = typeof(Empire).DelegateForSetFieldValue("UpdateTimer");

        public static readonly MemberGetter GetInitialziedHostilesDict = typeof(Empire).DelegateForGetFieldValue("InitialziedHostilesDict");
        public static readonly MemberSetter SetInitialziedHostilesDict = typeof(Empire).DelegateForSetFieldValue("InitialziedHostilesDict");

        public static readonly MemberGetter GetOwnedPlanets = typeof(Empire).DelegateForGetFieldValue("OwnedPlanets");
        public static readonly MemberSetter SetOwnedPlanets = typeof(Empire).DelegateForSetFieldValue("OwnedPlanets");

        public static readonly MemberGetter GetRelationships = typeof(Empire).DelegateForGetFieldValue("Relationships");
        public static readonly MemberSetter SetRelationships = typeof(Empire).DelegateForSetFieldValue("Relationships");

        public static readonly MemberGetter GetHostilesPresent = typeof(Empire).DelegateForGetFieldValue("HostilesPresent");
        public static readonly MemberSetter SetHostilesPresent = typeof(Empire).DelegateForSetFieldValue("HostilesPresent");

        public static readonly MemberGetter GetOwnedShips = typeof(Empire).DelegateForGetFieldValue("OwnedShips");
        public static readonly MemberSetter SetOwnedShips = typeof(Empire).DelegateForSetFieldValue("OwnedShips");

        public static readonly MemberGetter GetnumberForAverage = typeof(Empire).DelegateForGetFieldValue("numberForAverage");
        public static readonly MemberSetter SetnumberForAverage = typeof(Empire).DelegateForSetFieldValue("numberForAverage");

        public static readonly MemberGetter GettotalShipMaintenance = typeof(Empire).DelegateForGetFieldValue("totalShipMaintenance");
        public static readonly MemberSetter SettotalShipMaintenance = typeof(Empire).DelegateForSetFieldValue("totalShipMaintenance");

        public static readonly MemberGetter GettotalBuildingMaintenance = typeof(Empire).DelegateForGetFieldValue("totalBuildingMaintenance");
        public static readonly MemberSetter SettotalBuildingMaintenance = typeof(Empire).DelegateForSetFieldValue("totalBuildingMaintenance");

        public GremlinEmpire() : base()
        {
        }

        #region Properties

        /// <summary>
        /// Each property below reads and writes the base field of the same name through the
        /// delegates above, passing this as the target, so the methods here can use base private
        /// state like their own fields. A compound assignment such as ++numberForAverage makes two
        /// delegate calls, one to get and one to set.
        /// </summary>
        private EconomicResearchStrategy economicResearchStrategy
        {
            get => (EconomicResearchStrategy)GeteconomicResearchStrategy(this);
            set { SeteconomicResearchStrategy(this, value); }
        }

        /// <summary>
        /// Created by Initialize; TakeTurn, AssessFreighterNeeds and AssignExplorationTasks read
        /// and append to its Goals list.
        /// </summary>
        private GSAI GSAI
        {
            get => (GSAI)GetGSAI(this);
            set { SetGSAI(this, value); }
        }

        /// <summary>
        /// Rebuilt by Initialize with keys 1 to 99.
        /// </summary>
        private Dictionary<int, Fleet> FleetsDict
        {
            get => (Dictionary<int, Fleet>)GetFleetsDict(this);
            set { SetFleetsDict(this, value); }
        }

        private Dictionary<string, bool> UnlockedHullsDict
        {
            get => (Dictionary<string, bool>)GetUnlockedHullsDict(this);
            set { SetUnlockedHullsDict(this, value); }
        }

        private Dictionary<string, bool> UnlockedTroopDict
        {
            get => (Dictionary<string, bool>)GetUnlockedTroopDict(this);
            set { SetUnlockedTroopDict(this, value); }
        }

        private Dictionary<string, bool> UnlockedBuildingsDict
        {
            get => (Dictionary<string, bool>)GetUnlockedBuildingsDict(this);
            set { SetUnlockedBuildingsDict(this, value); }
        }

        private Dictionary<string, bool> UnlockedModulesDict
        {
            get => (Dictionary<string, bool>)GetUnlockedModulesDict(this);
            set { SetUnlockedModulesDict(this, value); }
        }

        /// <summary>
        /// Holds one TechEntry per tech in ResourceManager.TechTree and is built by Initialize.
        /// TakeTurn and UnlockTech index it by tech UID, and the dictionary indexer throws
        /// KeyNotFoundException on an unknown key.
        /// </summary>
        private Dictionary<string, TechEntry> TechnologyDict
        {
            get => (Dictionary<string, TechEntry>)GetTechnologyDict(this);
            set { SetTechnologyDict(this, value); }
        }

        /// <summary>
        /// Drained and cleared by Update on every frame.
        /// </summary>
        private List<Ship> ShipsToAdd
        {
            get => (List<Ship>)GetShipsToAdd(this);
            set { SetShipsToAdd(this, value); }
        }

        /// <summary>
        /// Set to true for the player empire on every turn in TakeTurn; Update and UpdateKnownShips
        /// read it to choose player-only behaviour.
        /// </summary>
        private bool isPlayer
        {
            get => (bool)GetisPlayer(this);
            set { SetisPlayer(this, value); }
        }

        /// <summary>
        /// Seconds until the next contact refresh, counted down by Update.
        /// </summary>
        private float updateContactsTimer
        {
            get => (float)GetupdateContactsTimer(this);
            set { SetupdateContactsTimer(this, value); }
        }

        /// <summary>
        /// Cleared and refilled on each contact refresh; UpdateKnownShips locks the list itself
        /// while adding to it from worker threads.
        /// </summary>
        private List<Ship> UnownedShipsInOurBorders
        {
            get => (List<Ship>)GetUnownedShipsInOurBorders(this);
            set { SetUnownedShipsInOurBorders(this, value); }
        }

        /// <summary>
        /// Seconds until the next turn; Update resets it to 5 whenever a turn runs.
        /// </summary>
        private float UpdateTimer
        {
            get => (float)GetUpdateTimer(this);
            set { SetUpdateTimer(this, value); }
        }

        /// <summary>
        /// False until the first player turn fills HostilesPresent for every solar system; after
        /// that, AssessHostilePresence maintains it.
        /// </summary>
        private bool InitialziedHostilesDict
        {
            get => (bool)GetInitialziedHostilesDict(this);
            set { SetInitialziedHostilesDict(this, value); }
        }

        private List<Planet> OwnedPlanets
        {
            get => (List<Planet>)GetOwnedPlanets(this);
            set { SetOwnedPlanets(this, value); }
        }

        /// <summary>
        /// Indexed by other empires; the code here looks up ship loyalties in it directly.
        /// </summary>
        private Dictionary<Empire, Relationship> Relationships
        {
            get => (Dictionary<Empire, Relationship>)GetRelationships(this);
            set { SetRelationships(this, value); }
        }

        /// <summary>
        /// Per-system hostile flag. No code here ever sets it back to false, so each system raises
        /// the being-invaded notification at most once.
        /// </summary>
        private Dictionary<SolarSystem, bool> HostilesPresent
        {
            get => (Dictionary<SolarSystem, bool>)GetHostilesPresent(this);
            set { SetHostilesPresent(this, value); }
        }

        /// <summary>
        /// A batch-removal collection; removals queued during a frame take effect when Update calls
        /// ApplyPendingRemovals at its end.
        /// </summary>
        private BatchRemovalCollection<Ship> OwnedShips
        {
            get => (BatchRemovalCollection<Ship>)GetOwnedShips(this);
            set { SetOwnedShips(this, value); }
        }

        /// <summary>
        /// Incremented once per turn by DoMoney.
        /// </summary>
        private int numberForAverage
        {
            get => (int)GetnumberForAverage(this);
            set { SetnumberForAverage(this, value); }
        }

        /// <summary>
        /// Both maintenance totals are rebuilt from zero on every turn in DoMoney.
        /// </summary>
        private float totalShipMaintenance
        {
            get => (float)GettotalShipMaintenance(this);
            set { SettotalShipMaintenance(this, value); }
        }

        private float totalBuildingMaintenance
        {
            get => (float)GettotalBuildingMaintenance(this);
            set { SettotalBuildingMaintenance(this, value); }
        }

        #endregion Properties

        #region Must Methods

        /// <summary>
        /// Raises a being-invaded notification for each system holding an owned planet in which a
        /// hostile ship has newly appeared. A ship counts as hostile when it belongs to a faction
        /// or to an empire at war with this one.
        /// </summary>
        private void AssessHostilePresence()
        {
            // Collects the distinct systems that hold at least one owned planet; the Contains
            // check keeps a system with several planets from being scanned twice.
            List<SolarSystem> list = new List<SolarSystem>();
            foreach (Planet ownedPlanet in OwnedPlanets)
            {
                if (list.Contains(ownedPlanet.system))
                    continue;
                list.Add(ownedPlanet.system);
            }
            foreach (SolarSystem solarSystem in list)
            {
                foreach (Ship ship in solarSystem.ShipList)
                {
                    // The short-circuit order matters. Ships of this empire are skipped first, and
                    // a faction ship counts as hostile without the Relationships lookup, which
                    // throws KeyNotFoundException for a missing entry. The HostilesPresent indexer
                    // needs the system to have been added by the first-turn fill in Update.
                    if (ship.loyalty != this && (ship.loyalty.isFaction || Relationships[ship.loyalty].AtWar) 
                           && !HostilesPresent[solarSystem])
                    {
                        // The break stops scanning further ships in this system, and the flag set
                        // on the next line keeps later turns from repeating the notification.
                        universeScreen.NotificationManager.AddBeingInvadedNotification(solarSystem, ship.loyalty);
                        HostilesPresent[solarSystem] = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Settles one turn of money. It adds taxes, flat bonus and trade-treaty income, subtracts
        /// ship and building maintenance, and updates the lifetime totals on the way.
        /// </summary>
        private void DoMoney()
        {
            // The balance is saved before any change, so MoneyLastTurn reflects the start of this
            // turn.
            MoneyLastTurn = Money;
            ++numberForAverage;
            GrossTaxes = 0.0f;
            // Planets are read under the shared planet lock. The loop indexes by Count, so each
            // pass rereads the list size, and null entries are skipped.
            lock (GlobalStats.OwnedPlanetsLock)
            {
                for (int index = 0; index < OwnedPlanets.Count; ++index)
                {
                    Planet ownedPlanet = OwnedPlanets[index];
                    if (ownedPlanet != null)
                    {
                        ownedPlanet.UpdateIncomes();
                        // Taxes scale by 1 + TaxMod: GrossMoneyPT 10 with TaxMod 0.25 adds 12.5
                        // both to this turn's gross and to the lifetime total.
                        GrossTaxes += ownedPlanet.GrossMoneyPT + ownedPlanet.GrossMoneyPT * data.Traits.TaxMod;
                        TotalTaxesCollected += ownedPlanet.GrossMoneyPT + ownedPlanet.GrossMoneyPT * data.Traits.TaxMod;
                    }
                }
            }
            TradeMoneyAddedThisTurn = 0.0f;
            foreach (KeyValuePair<Empire, Relationship> relationship in Relationships)
            {
                if (relationship.Value.Treaty_Trade)
                {
                    // Each trade treaty starts at -3 per turn and gains 0.25 for every turn it has
                    // existed, capped at 3. At 0 turns it gives -3, at 12 turns 0, and at 24 or
                    // more 3, so a treaty costs money during its first 12 turns.
                    float treatyIncome = -3f + 0.25f * relationship.Value.Treaty_Trade_TurnsExisted;
                    if (treatyIncome > 3.0)
                        treatyIncome = 3f;
                    TradeMoneyAddedThisTurn += treatyIncome;
                }
            }
            // Both maintenance fields are reset here so they hold only this turn's costs.
            totalShipMaintenance = 0.0f;
            totalBuildingMaintenance = 0.0f;
            foreach (Ship ship in OwnedShips)
            {
                totalShipMaintenance += ship.GetMaintCost();
                // Cloak state is cleared on every owned ship once per turn.
                ship.isDecloaking = false;
                ship.isCloaked = false;
                ship.isDecloaking = false;
            }
            foreach (Planet ownedPlanet in OwnedPlanets)
            {
                ownedPlanet.UpdateOwnedPlanet();
                totalBuildingMaintenance += ownedPlanet.TotalMaintenanceCostsPerTurn;
            }
            // The base getter methods are called right after the two maintenance fields above are
            // rewritten; their sum is also added to the lifetime maintenance total.
            totalMaint = GetTotalBuildingMaintenance() + GetTotalShipMaintenance();
            AllTimeMaintTotal += totalMaint;
            // Net change for the turn is taxes plus flat bonus plus trade income minus
            // maintenance. For example, 12.5 + 2 + 3 - 10 gives +7.5.
            Money += GrossTaxes;
            Money += data.FlatMoneyBonus;
            Money += TradeMoneyAddedThisTurn;
            Money -= totalMaint;
        }

        /// <summary>
        /// Rebuilds tech, industrial and expansion scores from scratch each turn, while the
        /// military score is a running average. Every turn adds current fleet strength to
        /// data.MilitaryScoreTotal, which nothing here resets, and divides that total by
        /// data.ScoreAverage, which then grows by one.
        /// </summary>
        private void CalculateScore()
        {
            TotalScore = 0;
            TechScore = 0.0f;
            IndustrialScore = 0.0f;
            ExpansionScore = 0.0f;
            foreach (KeyValuePair<string, TechEntry> keyValuePair in TechnologyDict)
            {
                // Each unlocked tech adds its cost divided by 100, truncated to an integer first,
                // so a cost of 250 adds 2 and a cost of 99 adds nothing.
                if (keyValuePair.Value.Unlocked)
                    TechScore += (int)(ResourceManager.TechTree[keyValuePair.Key].Cost / 100.0);
            }
            foreach (Planet ownedPlanet in OwnedPlanets)
            {
                // Expansion adds fertility plus mineral richness plus population in thousands;
                // each building adds a twentieth of its cost, so a building costing 60 adds 3.
                ExpansionScore += ownedPlanet.Fertility + ownedPlanet.MineralRichness + ownedPlanet.Population / 1000f;
                foreach (Building building in ownedPlanet.BuildingList)
                    IndustrialScore += building.Cost / 20f;
            }
            for (int index = 0; index < OwnedShips.Count; ++index)
            {
                Ship ship = OwnedShips[index];
                if (ship != null)
                    data.MilitaryScoreTotal += ship.GetStrength();
            }
            // TotalScore is computed before the next line refreshes MilitaryScore, so it carries
            // the previous turn's average. Military strength counts at one hundredth, so 5000 adds
            // 50.
            TotalScore = (int)(MilitaryScore / 100f + IndustrialScore + TechScore + ExpansionScore);
            // Example: a running total of 3000 over an average count of 3 gives 1000; the divisor
            // is then incremented for the next turn.
            MilitaryScore = data.MilitaryScoreTotal / data.ScoreAverage;
            ++data.ScoreAverage;
        }

        /// <summary>
        /// Only empires already met are updated; each relationship is updated from this empire's
        /// side, with the other empire passed as the partner.
        /// </summary>
        private void UpdateRelationships()
        {
            foreach (KeyValuePair<Empire, Relationship> relationship in Relationships)
            {
                if (relationship.Value.Known)
                    relationship.Value.UpdateRelationship(this, relationship.Key);
            }
        }

        /// <summary>
        /// Splits idle freighters between trade and passenger duty, then queues build goals so each
        /// duty reaches a target of one ship per three owned planets. Ships already on duty and
        /// build goals already queued count toward the targets. Only freighter-role ships that are
        /// not colony ships and have cargo space take part.
        /// </summary>
        private void AssessFreighterNeeds()
        {
            var previousFreightersNone = 0;
            var previousFreightersPassengers = 0;
            var freighters = new List<Ship>();
            foreach (Ship ownedShip in OwnedShips)
            {
                if (ownedShip.Role != "freighter" || ownedShip.isColonyShip || ownedShip.CargoSpace_Max <= 0.0)
                    continue;
                // Ships already carrying passengers count toward the trade target below, and
                // supply-shuttle ships count toward the passenger target. Any other ship becomes a
                // candidate for new orders unless it is resupplying or being scrapped.
                if (ownedShip.GetAI() != null && ownedShip.GetAI().State == AIState.PassengerTransport)
                    ++previousFreightersPassengers;
                else if (ownedShip.GetAI() != null && ownedShip.GetAI().State == AIState.SupplyShuttle)
                    ++previousFreightersNone;
                else if (ownedShip.GetAI().State != AIState.Resupply && ownedShip.GetAI().State != AIState.Scrap)
                    freighters.Add(ownedShip);
            }
            // Integer division: 7 planets give a target of 2, and fewer than 3 planets give 0. The
            // passenger target on the next line uses the same formula.
            int numFreightersPlanetBalance = OwnedPlanets.Count / 3;
            int numFreighterShipsPassengerBalance = OwnedPlanets.Count / 3;
            // The trade count adds every pending IncreaseFreighters goal, so freighters still
            // being built are not requested again.
            int tradeFreighters = 0 + previousFreightersPassengers;
            foreach (Goal goal in GSAI.Goals)
            {
                if (goal.GoalName == "IncreaseFreighters")
                    ++tradeFreighters;
            }
            var list = new List<Ship>();            
            // Candidates receive trade orders one at a time, and the loop breaks when the running
            // count becomes equal to the target. Ordered ships go into list and are removed from
            // the candidate pool afterwards, because removing from freighters inside its own
            // foreach would throw.
            foreach(var freighter in freighters)
            {
                var ship = freighter;
                ship.GetAI().OrderTrade();
                list.Add(ship);
                ++tradeFreighters;
                if (tradeFreighters == numFreightersPlanetBalance)
                    break;
            }
            foreach (Ship ship in list)
                freighters.Remove(ship);
            list.Clear();
            // Any shortfall becomes one build goal per missing ship; a target of 2 with a count of
            // 0 queues two IncreaseFreighters goals.
            while (tradeFreighters < numFreightersPlanetBalance)
            {
                Goal goal = new Goal(this)
                {
                    GoalName = "IncreaseFreighters",
                    type = GoalType.BuildFreighters
                };
                GSAI.Goals.Add(goal);
                ++tradeFreighters;
            }
            // The passenger count starts from supply-shuttle ships and adds every pending
            // IncreasePassengerShips goal.
            int passengerShips = 0 + previousFreightersNone;
            foreach (Goal goal in GSAI.Goals)
            {
                if (goal.GoalName == "IncreasePassengerShips")
                    ++passengerShips;
            }   
            // Remaining candidates take passenger orders, breaking at equality with
            // numFreightersPlanetBalance, which holds the same value as the passenger target.
            foreach(var ship in freighters)
            {
                ship.GetAI().OrderTransportPassengers();
                list.Add(ship);
                ++passengerShips;
                if (passengerShips == numFreightersPlanetBalance)
                    break;
            }
            foreach (Ship ship in list)
                freighters.Remove(ship);
            list.Clear();
            // Passenger build goals also use GoalType.BuildFreighters and differ from trade goals
            // only by name.
            while (passengerShips < numFreighterShipsPassengerBalance)
            {
                Goal goal = new Goal(this)
                {
                    type = GoalType.BuildFreighters,
                    GoalName = "IncreasePassengerShips"
                };
                GSAI.Goals.Add(goal);
                ++passengerShips;
            }
            // Any candidate still unassigned is put on passenger transport too, so no eligible
            // idle freighter is left without orders.
            foreach (Ship ship in freighters)
                ship.GetAI().OrderTransportPassengers();
        }

        /// <summary>
        /// While any solar system is still unexplored by this empire, sends up to two
        /// computer-controlled scouts exploring each turn and queues a scout build goal when fewer
        /// than two were available. Once every system is explored, ships still exploring are
        /// rebased.
        /// </summary>
        private void AssignExplorationTasks()
        {
            bool unexploredLeft = false;
            // Stops at the first system this empire has not explored.
            foreach (SolarSystem solarSystem in UniverseScreen.SolarSystemList)
            {
                if (!solarSystem.ExploredDict[this])
                {
                    unexploredLeft = true;
                    break;
                }
            }
            if (!unexploredLeft)
            {
                // With nothing left to explore, every ship in ExploreSector state is ordered back
                // to the nearest base.
                foreach (Ship ownedShip in OwnedShips)
                {
                    if (ownedShip.GetAI().State == AIState.ExploreSector)
                        ownedShip.GetAI().OrderRebaseToNearest();
                }
            }
            else
            {
                int scoutsSent = 0;
                foreach (Ship ownedShip in OwnedShips)
                {
                    // The first two scout-role ships that are not player ships get DoExplore on
                    // every turn, whether or not they are already exploring.
                    if (scoutsSent >= 2)
                        break;
                    else if (ownedShip.Role == "scout"&& !ownedShip.isPlayerShip())
                    {
                        ownedShip.DoExplore();
                        ++scoutsSent;
                    }
                }
                // When no scout was available, one BuildScout goal is queued unless one is already
                // pending, and the method returns.
                if (scoutsSent == 0)
                {
                    bool noScoutGoal = true;
                    foreach (Goal goal in GSAI.Goals)
                    {
                        if (goal.type == GoalType.BuildScout)
                        {
                            noScoutGoal = false;
                            break;
                        }
                    }
                    if (noScoutGoal)
                    {
                        Goal goal = new Goal()
                        {
                            type = GoalType.BuildScout,
                            empire = this,
                            GoalName = "Build Scout"
                        };
                        GSAI.Goals.Add(goal);
                        return;
                    }
                }
                else if (scoutsSent < 2 && data.DiplomaticPersonality != null)
                {
                    // When exactly one scout was sent and the empire has a diplomatic personality,
                    // one BuildScout goal is queued if none is pending.
                    bool noScoutGoal = true;
                    foreach (Goal goal in GSAI.Goals)
                    {
                        if (goal.type == GoalType.BuildScout)
                        {
                            noScoutGoal = false;
                            break;
                        }
                    }
                    if (noScoutGoal)
                    {
                        Goal goal = new Goal()
                        {
                            type = GoalType.BuildScout,
                            empire = this,
                            GoalName = "Build Scout"
                        };
                        GSAI.Goals.Add(goal);
                    }
                    // noScoutGoal is not updated after the goal above is added, so an Expansionist
                    // empire with no pending goal queues two BuildScout goals in the same turn.
                    if (data.DiplomaticPersonality.Name == "Expansionist" && noScoutGoal)
                    {
                        Goal goal = new Goal()
                        {
                            type = GoalType.BuildScout,
                            empire = this,
                            GoalName = "Build Scout"
                        };
                        GSAI.Goals.Add(goal);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one turn for this empire after DoMoney, and the order of steps matters because
        /// later steps read earlier results. Debt turns are counted before the money warning and
        /// the rebellion check, the victory checks read TotalScore before CalculateScore refreshes
        /// it, and research advances before the GSAI update. The player empire and computer empires
        /// take different branches for defeat, victory and relationship updates. Factions return
        /// after the GSAI update and counter-intelligence.
        /// </summary>
        private void TakeTurn()
        {
            // Planets without an owner are gathered first and removed afterwards, because removing
            // from OwnedPlanets inside its own foreach would throw.
            List<Planet> list = new List<Planet>();
            foreach (Planet ownedPlanet in OwnedPlanets)
            {
                if (ownedPlanet.Owner == null)
                    list.Add(ownedPlanet);
            }
            foreach (Planet planet in list)
                OwnedPlanets.Remove(planet);
            for (int index = 0; index < data.AgentList.Count; ++index)
            {
                // Undercover agents and agents with no turns left are skipped. Every other agent
                // counts down and runs its mission on the turn its count reaches zero.
                if (data.AgentList[index].Mission != AgentMission.Undercover && data.AgentList[index].TurnsRemaining > 0)
                {
                    --data.AgentList[index].TurnsRemaining;
                    if (data.AgentList[index].TurnsRemaining == 0)
                        data.AgentList[index].DoMission(this);
                }
            }
            // Removals queued on the agent list take effect only here, after the index loop has
            // finished.
            data.AgentList.ApplyPendingRemovals();
            // Debt counter: each turn with negative money adds one, and each turn with money at or
            // above zero takes one off, floored at zero. Three negative turns followed by one
            // positive turn leave 2.
            if (Money >= 0.0)
            {
                --data.TurnsBelowZero;
                if (data.TurnsBelowZero < 0)
                    data.TurnsBelowZero = 0;
            }
            else
                ++data.TurnsBelowZero;
            float strength = 0.0f;
            // Fleet strength is summed for the snapshot. While a snapshot exists for the current
            // star date, each ship also adds one to this empire's ship count. Snapshots are keyed
            // by the star date formatted with one decimal, then by the empire's index in
            // EmpireList; rebel factions are not recorded.
            for (int index = 0; index < OwnedShips.Count; ++index)
            {
                Ship ownedShip = OwnedShips[index];
                strength += ownedShip.GetStrength();
                if (!data.IsRebelFaction && StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
                {
                    Snapshot snapshot = StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(this)];
                    ++snapshot.ShipCount;
                }
            }
            
            if (!data.IsRebelFaction && StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
            {
                StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(this)].MilitaryStrength = strength;
                StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(this)].TaxRate = data.TaxRate;
            }
            // Computer-controlled empires: a non-faction empire that has lost its last planet is
            // marked defeated and announced, and data.Defeated keeps the announcement from
            // repeating.
            if (this != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
            {
                if (OwnedPlanets.Count == 0 && !isFaction && !data.Defeated)
                {
                    SetAsDefeated();
                    if (EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) == this)
                    {
                        universeScreen.ScreenManager.AddScreen(new YouLoseScreen());
                        return;
                    }
                    universeScreen.NotificationManager.AddEmpireDiedNotification(this);
                }
                // Each owned planet's population is added to this empire's snapshot for the
                // current star date.
                foreach (Planet ownedPlanet in OwnedPlanets)
                {
                    if (!data.IsRebelFaction)
                    {
                        Snapshot snapshot1 = StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(this)];
                        snapshot1.Population += ownedPlanet.Population;
                    }
                }
            }
            else
            {
                // Player branch. After star date 1060, a player far ahead of the field can cause
                // two aggressive computer empires to merge. Any exception in this check is
                // swallowed so the turn continues.
                if (universeScreen.StarDate > 1060.0)
                {
                    try
                    {
                        float scoreSum = 0.0f;
                        float bestAIScore = 0.0f;
                        List<Empire> aggressiveEmpires = new List<Empire>();
                        foreach (Empire empire in EmpireManager.EmpireList)
                        {
                            if (!empire.isFaction && !empire.data.Defeated && empire != EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                            {
                                scoreSum += empire.TotalScore;
                                if (empire.TotalScore > (double)bestAIScore)
                                    bestAIScore = empire.TotalScore;
                                if (empire.data.DiplomaticPersonality.Name == "Aggressive" || empire.data.DiplomaticPersonality.Name == "Ruthless" || empire.data.DiplomaticPersonality.Name == "Xenophobic")
                                    aggressiveEmpires.Add(empire);
                            }
                        }
                        float totalScore = EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).TotalScore;
                        scoreSum += totalScore;
                        // The player qualifies by holding more than half the summed scores of all
                        // non-defeated, non-faction empires and more than twice the best computer
                        // score, and at least two Aggressive, Ruthless or Xenophobic empires must
                        // exist. Example: computer scores 100 and 80 with a player at 400 give a
                        // sum of 580, and 400 > 290 and 400 > 200.
                        if (totalScore > 0.5 * scoreSum && (double)(int)totalScore > bestAIScore * 2.0 && aggressiveEmpires.Count >= 2)
                        {
                            // The highest-scoring aggressive empire does the absorbing. Candidates
                            // are the other aggressive empires that know of it and score under
                            // 0.66 of its score, so below 66 when it has 100.
                            var firstEmpire = aggressiveEmpires.OrderByDescending(emp => emp.TotalScore).First();
                            List<Empire> weakerEmpires = new List<Empire>();
                            foreach (Empire empire in aggressiveEmpires)
                            {
                                if (empire != firstEmpire && empire.GetRelations()[firstEmpire].Known && firstEmpire.TotalScore * 0.660000026226044 > empire.TotalScore)
                                    weakerEmpires.Add(empire);
                            }
                            if (weakerEmpires.Count > 0)
                            {
                                // Among the candidates, the one whose relationship seen from the
                                // absorber has the highest GetStrength is chosen. The notification
                                // reports a surrender when the two are at war and a peaceful
                                // merger otherwise.
                                var weakestEmpire = weakerEmpires.OrderByDescending(emp => firstEmpire.GetRelations()[emp].GetStrength()).First();
                                if (firstEmpire.GetRelations()[weakestEmpire].AtWar)
                                    Ship.universeScreen.NotificationManager.AddSurrendered(firstEmpire, weakestEmpire);
                                else
                                    Ship.universeScreen.NotificationManager.AddPeacefulMergerNotification(firstEmpire, weakestEmpire);
                                firstEmpire.AbsorbEmpire(weakestEmpire);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Random events are advanced only from the player empire's turn.
                RandomEventManager.UpdateEvents();
                // isPlayer is set true here on each player turn; Update and UpdateKnownShips read
                // it.
                isPlayer = true;
                // The money warning fires only on the turn the debt counter equals 5 while money
                // is negative, not on later turns.
                if (data.TurnsBelowZero == 5 && Money < 0.0)
                    universeScreen.NotificationManager.AddMoneyWarning();
                // The player wins when no other non-faction empire owns any planet; the win screen
                // is shown and the turn ends early.
                bool playerWins = true;
                foreach (Empire empire in EmpireManager.EmpireList)
                {
                    if (empire.GetPlanets().Count > 0 && !empire.isFaction && empire != this)
                    {
                        playerWins = false;
                        break;
                    }
                }
                if (playerWins)
                {
                    universeScreen.ScreenManager.AddScreen(new YouWinScreen());
                    return;
                }
                foreach (Planet ownedPlanet in OwnedPlanets)
                {
                    if (!data.IsRebelFaction)
                    {
                        Snapshot snapshot1 = StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(this)];
                        snapshot1.Population += ownedPlanet.Population;
                    }
                    // A planet holding the win building also ends the game in victory with a
                    // localized message. This check runs inside the population loop, so planets
                    // later in the list are not added to that snapshot.
                    if (ownedPlanet.HasWinBuilding)
                    {
                        universeScreen.ScreenManager.AddScreen(new YouWinScreen(Localizer.Token(5085)));
                        return;
                    }
                }
            }

            // A rebellion fires only for the player, outside debug mode, when money is negative
            // and the debt counter is a positive multiple of 25 (25, 50, 75 and so on).
            if (data.TurnsBelowZero >= 25 && data.TurnsBelowZero % 25 == 0 && Money < 0.0 && !universeScreen.Debug 
                    && this == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
            {
                // The rebel empire is created once per empire data, named from the rebel names in
                // data, flagged as a faction, and given mutual relationships with every existing
                // empire. The foreach runs before the rebels are added to EmpireList, so they get
                // no relationship with themselves.
                if (!data.RebellionLaunched)
                {

                    var rebels = CreatingNewGameScreen.CreateRebelsFromEmpireData(data, this);
                    rebels.data.IsRebelFaction = true;
                    rebels.data.Traits.Name = data.RebelName;
                    rebels.data.Traits.Singular = data.RebelSing;
                    rebels.data.Traits.Plural = data.RebelPlur;
                    rebels.isFaction = true;

                    foreach(var emp in EmpireManager.EmpireList)
                    {
                        emp.GetRelations().Add(rebels, new Relationship(rebels.data.Traits.Name));
                        rebels.GetRelations().Add(emp, new Relationship(emp.data.Traits.Name));
                    }

                    EmpireManager.EmpireList.Add(rebels);
                    data.RebellionLaunched = true;
                }
                // Rebels are looked up by name, so later rebellions reuse the empire created the
                // first time.
                var rebelsEmp = EmpireManager.GetEmpireByName(data.RebelName);
                var troopsPlaced = 0;
                // Planets are sorted farthest first from the empire's weighted center; the
                // farthest planet gets the notification and the troops.
                var planetsByDistance = OwnedPlanets.OrderByDescending(planet => Vector2.Distance(GetWeightedCenter(), planet.Position));
                if (planetsByDistance.Count() > 0)
                {
                    Empire.universeScreen.NotificationManager.AddRebellionNotification(planetsByDistance.First(), rebelsEmp);
                    // Makes four passes. Each places the first troop type in TroopsDict that this
                    // empire can build, created under rebel ownership and given rebel troop names.
                    // The counter rises on every pass even when no type is buildable, so the loop
                    // always ends after four passes.
                    while (troopsPlaced < 4)
                    {
                        foreach (KeyValuePair<string, Troop> troop in ResourceManager.TroopsDict)
                        {
                            if (WeCanBuildTroop(troop.Key))
                            {
                                Troop troop1 = ResourceManager.CreateTroop(troop.Value, rebelsEmp);
                                troop1.Name = Localizer.Token(rebelsEmp.data.TroopNameIndex);
                                troop1.Description = Localizer.Token(rebelsEmp.data.TroopDescriptionIndex);
                                planetsByDistance.First().AssignTroopToTile(troop1);
                                break;
                            }
                        }
                        ++troopsPlaced;
                    }
                }
            }
            CalculateScore();
            // An empty ResearchTopic means nothing is being researched; in that case, the first
            // queued tech becomes the topic without leaving the queue.
            if (ResearchTopic != "")
            {
                float researchThisTurn = 0.0f;
                foreach (Planet ownedPlanet in OwnedPlanets)
                    researchThisTurn += ownedPlanet.NetResearchPerTurn;
                TechnologyDict[ResearchTopic].Progress += researchThisTurn;
                // Overflow is computed before UnlockTech, which resets Progress to exactly cost
                // times game pace. Example: cost 100, pace 1 and progress 90 plus 25 this turn
                // give 115, so 15 carries over.
                float carriedProgress = TechnologyDict[ResearchTopic].Progress - ResourceManager.TechTree[ResearchTopic].Cost * UniverseScreen.GamePaceStatic;
                if (TechnologyDict[ResearchTopic].Progress >= ResourceManager.TechTree[ResearchTopic].Cost * (double)UniverseScreen.GamePaceStatic)
                {
                    UnlockTech(ResearchTopic);
                    if (this == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                        universeScreen.NotificationManager.AddResearchComplete(ResearchTopic, this);
                    // The finished tech leaves the queue. The next one becomes the topic, receives
                    // the carried progress (15 in the example) and is removed from the queue.
                    data.ResearchQueue.Remove(ResearchTopic);
                    if (data.ResearchQueue.Count <= 0)
                        ResearchTopic = "";
                    else
                    {
                        ResearchTopic = data.ResearchQueue[0];
                        TechnologyDict[ResearchTopic].Progress += carriedProgress;
                        data.ResearchQueue.RemoveAt(0);
                    }
                    Research = 0.0f;
                }
            }
            else if (data.ResearchQueue.Count > 0)
                ResearchTopic = data.ResearchQueue[0];
            // Computer empires update every known relationship. The player empire updates
            // relations from the player side and gets the lose screen when it holds no planets.
            // Factions do neither.
            if (!isFaction && this != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                UpdateRelationships();
            else if (this == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
            {
                foreach (KeyValuePair<Empire, Relationship> relationship in Relationships)
                    relationship.Value.UpdatePlayerRelations(this, relationship.Key);
                if (OwnedPlanets.Count == 0)
                    universeScreen.ScreenManager.AddScreen(new YouLoseScreen());
            }
            if (isFaction)
                GSAI.FactionUpdate();
            else if (!data.Defeated)
                GSAI.Update(); // this is where the AI is updated.
            // Counter-intelligence is paid only when money exceeds the budget. Each other empire's
            // penetration of this one then falls by a tenth of the budget, floored at zero, so a
            // budget of 20 removes 2 per turn.
            if (Money > data.CounterIntelligenceBudget)
            {
                Money -= data.CounterIntelligenceBudget;
                foreach (KeyValuePair<Empire, Relationship> relationship in Relationships)
                {
                    relationship.Key.GetRelations()[this].IntelligencePenetration -= data.CounterIntelligenceBudget / 10f;
                    if (relationship.Key.GetRelations()[this].IntelligencePenetration < 0.0)
                        relationship.Key.GetRelations()[this].IntelligencePenetration = 0.0f;
                }
            }
            // Factions never manage freighters or exploration; the player does so only with the
            // matching automation setting turned on.
            if (isFaction)
                return;
            if (this != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) || AutoFreighters)
                AssessFreighterNeeds();
            if (this != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) || AutoExplore)
                AssignExplorationTasks();
        }

        /// <summary>
        /// Sets up the AI, fleets, technology entries and unlock tables for this empire; the update
        /// and research code in this class reads these tables, so it must run first. The fleet,
        /// tech and unlock dictionaries are cleared and rebuilt, so calling it again starts from
        /// scratch.
        /// </summary>
        public void Initialize()
        {
            GSAI = new GSAI(this);
            // Makes sure WeaponTags has a Cannon entry, adding a default modifier if it is absent.
            if (!data.WeaponTags.ContainsKey("Cannon"))
                data.WeaponTags.Add("Cannon", new WeaponTagModifier());
            FleetsDict.Clear();
            // Fleets are keyed 1 to 99. Keys 1 to 9 get ordinal names such as 1st fleet, while
            // keys from 10 upward match no case and get only the fleet suffix with an empty
            // prefix.
            for (int key = 1; key < 100; ++key)
            {
                Fleet fleet = new Fleet()
                {
                    Owner = this
                };
                string str = "";
                switch (key)
                {
                    case 0:
                        str = "10th";
                        break;
                    case 1:
                        str = "1st";
                        break;
                    case 2:
                        str = "2nd";
                        break;
                    case 3:
                        str = "3rd";
                        break;
                    case 4:
                        str = "4th";
                        break;
                    case 5:
                        str = "5th";
                        break;
                    case 6:
                        str = "6th";
                        break;
                    case 7:
                        str = "7th";
                        break;
                    case 8:
                        str = "8th";
                        break;
                    case 9:
                        str = "9th";
                        break;
                }
                fleet.Name = str + " fleet";
                FleetsDict.Add(key, fleet);
            }
            TechnologyDict.Clear();
            foreach (KeyValuePair<string, Technology> keyValuePair in ResourceManager.TechTree)
            {
                // Root-node techs start unlocked, and every entry starts with zero progress.
                TechEntry tech = new TechEntry()
                {
                    Progress = 0.0f,
                    UID = keyValuePair.Key,
                    Unlocked = keyValuePair.Value.RootNode == 1
                };
                // Factions and pre-warp races start with no root techs unlocked. An unlocked tech
                // has its progress set to full cost times game pace.
                if (isFaction || data.Traits.Prewarp == 1)
                    tech.Unlocked = false;
                if (tech.Unlocked)
                    tech.Progress = tech.GetTech().Cost * UniverseScreen.GamePaceStatic;
                // Secret root techs stay locked, except the one whose UID is Secret.
                if (tech.GetTech().Secret && tech.UID != "Secret" && tech.GetTech().RootNode == 1)
                    tech.Unlocked = false;
                // The tech named after the race's ShipType is always discovered, and unlocked when
                // it is a root node. Because this check comes after the faction and pre-warp
                // checks, that still applies to factions and pre-warp races.
                if (tech.GetTech().Name == data.Traits.ShipType)
                {
                    tech.Discovered = true;
                    if (tech.GetTech().RootNode == 1)
                        tech.Unlocked = true;
                }
                TechnologyDict.Add(keyValuePair.Key, tech);
                // Militaristic races also get HeavyFighterHull, Military and ArmorTheory unlocked
                // with full progress. TechEntry is a class (the code elsewhere mutates dictionary
                // values in place), so changes made after Add still reach the stored entry.
                if (data.Traits.Militaristic == 1)
                {
                    if (tech.UID == "HeavyFighterHull" || tech.UID == "Military" || tech.UID == "ArmorTheory")
                        tech.Unlocked = true;
                    if (tech.GetTech().Name == "HeavyFighterHull")
                        tech.Unlocked = true;
                    if (tech.Unlocked)
                        tech.Progress = tech.GetTech().Cost * UniverseScreen.GamePaceStatic;
                }
            }


            // The unlock tables start with every hull, troop, building and module marked locked;
            // hulls are keyed by their Hull value, and the others by their dictionary key.
            UnlockedHullsDict.Clear();
            foreach (KeyValuePair<string, ShipData> hulls in ResourceManager.HullsDict)
                UnlockedHullsDict.Add(hulls.Value.Hull, false);


            UnlockedTroopDict.Clear();
            foreach (KeyValuePair<string, Troop> troops in ResourceManager.TroopsDict)
                UnlockedTroopDict.Add(troops.Key, false);


            UnlockedBuildingsDict.Clear();
            foreach (KeyValuePair<string, Building> building in ResourceManager.BuildingsDict)
                UnlockedBuildingsDict.Add(building.Key, false);


            UnlockedModulesDict.Clear();
            foreach (KeyValuePair<string, ShipModule> shipModule in ResourceManager.ShipModulesDict)
            {
                // A module whose key is also a building key is left out of the module table.
                if (!UnlockedBuildingsDict.ContainsKey(shipModule.Key))
                    UnlockedModulesDict.Add(shipModule.Key, false);
            }


            // Each tech unlocked so far marks its buildings, modules, hulls and troops as
            // unlocked, and an indexer assignment adds any key that is missing. Hulls must match
            // this race's ShipType or have none; troops must match ShipType exactly.
            foreach (KeyValuePair<string, TechEntry> keyValuePair in TechnologyDict)
            {
                if (keyValuePair.Value.Unlocked)
                {
                    foreach (Technology.UnlockedBuilding unlockedBuilding in ResourceManager.TechTree[keyValuePair.Key].BuildingsUnlocked)
                        UnlockedBuildingsDict[unlockedBuilding.Name] = true;
                    foreach (Technology.UnlockedMod unlockedMod in ResourceManager.TechTree[keyValuePair.Key].ModulesUnlocked)
                        UnlockedModulesDict[unlockedMod.ModuleUID] = true;
                    foreach (Technology.UnlockedHull unlockedHull in ResourceManager.TechTree[keyValuePair.Key].HullsUnlocked)
                    {
                        if (unlockedHull.ShipType == data.Traits.ShipType || unlockedHull.ShipType == null)
                            UnlockedHullsDict[unlockedHull.Name] = true;
                    }
                    foreach (Technology.UnlockedTroop unlockedTroop in ResourceManager.TechTree[keyValuePair.Key].TroopsUnlocked)
                    {
                        if (unlockedTroop.Type == data.Traits.ShipType)
                            UnlockedTroopDict[unlockedTroop.Name] = true;
                    }
                }
            }
            // The buildable ship list is refreshed once the unlock tables are complete.
            UpdateShipsWeCanBuild();
            // The economic research strategy is read from Content/EconomicResearchStrategy/ plus
            // the personality name plus .xml. FileInfo.OpenRead throws if the file is missing, and
            // nothing is loaded for an empire without an economic personality.
            if (data.EconomicPersonality != null)
                using (FileStream stream = new FileInfo("Content/EconomicResearchStrategy/" + data.EconomicPersonality.Name + ".xml").OpenRead())
                    economicResearchStrategy = (EconomicResearchStrategy)ResourceManager.EconSerializer.Deserialize(stream);
        }

        /// <summary>
        /// Per-frame update driven by elapsed seconds. Contacts and turns run on their own
        /// countdown timers, so the frame rate changes how often Update runs but not how often
        /// turns happen.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Ships queued since the last frame are added, and computer empires also put them in
            // the force pool; the queue is cleared after the loop rather than inside it.
            foreach (Ship ship in ShipsToAdd)
            {
                AddShip(ship);
                if (!isPlayer)
                    ForcePoolAdd(ship);
            }
            ShipsToAdd.Clear();
            updateContactsTimer -= elapsedTime;
            // Contact refresh, skipped for defeated empires: borders are rebuilt, known ships and
            // ships in our borders are cleared, and then UpdateKnownShips refills both.
            if (updateContactsTimer <= 0.0f && !data.Defeated)
            {
                ResetBorders();
                bool gotLock = false;
                try
                {
                    // Monitor.Enter with a ref flag lets the finally block release the lock only
                    // if it was actually taken.
                    Monitor.Enter(GlobalStats.KnownShipsLock, ref gotLock);
                    KnownShips.Clear();
                }
                finally
                {
                    if (gotLock)
                        Monitor.Exit(GlobalStats.KnownShipsLock);
                }
                UnownedShipsInOurBorders.Clear();

                UpdateKnownShips();              

                // The next refresh waits a random 2 to 3.5 seconds.
                updateContactsTimer = RandomMath.RandomBetween(2f, 3.5f);
            }
            UpdateTimer -= elapsedTime;
            // Each turn lasts 5 seconds of elapsed time.
            if (UpdateTimer <= 0.0f)
            {
                // Only the player empire keeps the calendar. The star date rises 0.1 per turn and
                // is rounded to one decimal so repeated float additions do not drift, which keeps
                // the formatted snapshot keys and the 1000.1 equality test below consistent.
                if (this == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                {
                    universeScreen.StarDate += 0.1f;
                    universeScreen.StarDate = (float)Math.Round(universeScreen.StarDate, 1);
                    // A snapshot table is created for each star date, holding one Snapshot per
                    // non-rebel empire keyed by its index in EmpireList.
                    if (!StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
                        StatTracker.SnapshotsDict.Add(universeScreen.StarDate.ToString("#.0"), new SerializableDictionary<int, Snapshot>());
                    foreach (Empire empire in EmpireManager.EmpireList)
                    {
                        if (!empire.data.IsRebelFaction && !StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")].ContainsKey(EmpireManager.EmpireList.IndexOf(empire)))
                            StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")].Add(EmpireManager.EmpireList.IndexOf(empire), new Snapshot(universeScreen.StarDate));
                    }
                    // On star date 1000.1, every planet of every empire adds a node of radius
                    // 300000, tagged with the star date, to its owner's snapshot.
                    if (universeScreen.StarDate == 1000.1f)
                    {
                        foreach (Empire empire in EmpireManager.EmpireList)
                        {
                            foreach (Planet planet in empire.GetPlanets())
                            {
                                if (StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
                                {
                                    var influenceNode = new NRO()
                                    {
                                        Node = planet.Position,
                                        Radius = 300000f,
                                        StarDateMade = universeScreen.StarDate
                                    };
                                    StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(planet.Owner)].EmpireNodes.Add(influenceNode);
                                }
                            }
                        }
                    }
                    // On the first turn, HostilesPresent is filled for every solar system with
                    // whether a faction ship or a ship of an empire at war is present, without
                    // notifications. Later turns call AssessHostilePresence, which notifies only
                    // for systems with owned planets.
                    if (InitialziedHostilesDict)
                        AssessHostilePresence();
                    else
                    {
                        InitialziedHostilesDict = true;
                        foreach (SolarSystem solarSystem in UniverseScreen.SolarSystemList)
                        {
                            bool hostile = false;
                            foreach (Ship ship in solarSystem.ShipList)
                            {
                                if (ship.loyalty != this)
                                {
                                    if (ship.loyalty.isFaction || Relationships[ship.loyalty].AtWar)
                                        hostile = true;
                                }
                            }
                            HostilesPresent.Add(solarSystem, hostile);
                        }
                    }

                    // When the notification option is on and the set is empty, every system
                    // already fully explored is recorded without a notification, so only systems
                    // completed after this point are announced.
                    if (Stardrive_RalreVex.Properties.Settings.Default.OptionNotificationMod && NotifiedSystem.Count <= 0)
                    {
                        foreach (SolarSystem solarSystem in UniverseScreen.SolarSystemList)
                        {
                            if (solarSystem.ExploredDict[this])
                            {
                                var allPlanetsExplored = true;
                                foreach (Planet planet in solarSystem.PlanetList)
                                {
                                    if (!planet.ExploredDict[this])
                                    {
                                        allPlanetsExplored = false;
                                    }
                                }
                                if (!allPlanetsExplored)
                                {
                                    allPlanetsExplored = true;
                                }
                                else
                                {
                                    NotifiedSystem.Add(solarSystem.Name, true);
                                }
                            }
                        }
                    }

                    if (Stardrive_RalreVex.Properties.Settings.Default.OptionNotificationMod)
                    {
                        foreach (SolarSystem solarSystem in UniverseScreen.SolarSystemList)
                        {
                            // A system qualifies once the system and every one of its planets are
                            // explored by this empire and it has not been announced before.
                            if (!NotifiedSystem.ContainsKey(solarSystem.Name) && solarSystem.ExploredDict[this])
                            {
                                var allPlanetsExplored = true;
                                foreach (Planet planet in solarSystem.PlanetList)
                                {
                                    if (!planet.ExploredDict[this])
                                    {
                                        allPlanetsExplored = false;
                                    }
                                }
                                if (!allPlanetsExplored)
                                {
                                    allPlanetsExplored = true;
                                }
                                else
                                {
                                    var text = "";
                                    var dictionary = new Dictionary<string, int>();
                                    if (solarSystem.PlanetList.Count > 0)
                                    {
                                        foreach (Planet planet in solarSystem.PlanetList)
                                        {
                                            if (planet.Type == null)
                                            {
                                                planet.Type = "Other";
                                            }
                                            if (!dictionary.ContainsKey(planet.Type))
                                            {
                                                dictionary.Add(planet.Type, 1);
                                            }
                                            else
                                            {
                                                dictionary[planet.Type] = dictionary[planet.Type] + 1;
                                            }
                                        }
                                        foreach (KeyValuePair<string, int> keyValuePair in dictionary)
                                        {
                                            text = text + "\n" + keyValuePair.Value + " " + keyValuePair.Key;
                                        }
                                    }
                                    // The click area is the notification area's top-left corner.
                                    // The destination is placed 70 pixels higher for each
                                    // notification already in the list, measured up from the
                                    // bottom of the area.
                                    var notification = new Notification
                                    {
                                        RelevantEmpire = this,
                                        Message = solarSystem.Name + " system explored.",
                                        ReferencedItem1 = solarSystem,
                                        IconPath = "NewUI/icon_planet_terran_01_mid",
                                        Action = "SnapToSystem",
                                        ClickRect = new Rectangle(Planet.universeScreen.NotificationManager.NotificationArea.X, Planet.universeScreen.NotificationManager.NotificationArea.Y, 64, 64),
                                        DestinationRect = new Rectangle(Planet.universeScreen.NotificationManager.NotificationArea.X, Planet.universeScreen.NotificationManager.NotificationArea.Y + Planet.universeScreen.NotificationManager.NotificationArea.Height - (Planet.universeScreen.NotificationManager.NotificationList.Count + 1) * 70, 64, 64)
                                    };
                                    notification.Message += text;
                                    // Extra lines flag combat in progress, a system owned only by
                                    // other empires, and the first commodity building found on
                                    // each planet.
                                    if (solarSystem.combatTimer > 0f)
                                    {
                                        notification.Message += "\nCombat in system!!!";
                                    }
                                    if (solarSystem.OwnerList.Count > 0 && !solarSystem.OwnerList.Contains(this))
                                    {
                                        notification.Message += "\nContested system!!!";
                                    }
                                    foreach(var planet in solarSystem.PlanetList)
                                    {
                                        foreach(var building in planet.BuildingList)
                                        {
                                            if (building.IsCommodity)
                                            {
                                                notification.Message += $"\n{building.Name} on {planet.Name}";
                                                break;
                                            }
                                        }
                                    }
                                    AudioManager.PlayCue("sd_ui_notification_warning");
                                    // The notification list is shared, so the notification is
                                    // added under NotificationLocker.
                                    bool gotLock = false;
                                    try
                                    {
                                        Monitor.Enter(GlobalStats.NotificationLocker, ref gotLock);
                                        Planet.universeScreen.NotificationManager.NotificationList.Add(notification);
                                    }
                                    finally
                                    {
                                        if (gotLock)
                                            Monitor.Exit(GlobalStats.NotificationLocker);
                                    }
                                    // Recording the name here makes each system announce at most
                                    // once.
                                    NotifiedSystem.Add(solarSystem.Name, true);
                                }
                            }
                        }
                    }
                }
                // The turn timer resets before DoMoney and TakeTurn. Money is settled first so
                // that TakeTurn's debt counter sees this turn's balance.
                UpdateTimer = 5f;
                DoMoney();
                TakeTurn();
            }
            // Fleets update every frame, and ship removals queued during the frame take effect at
            // the end.
            UpdateFleets(elapsedTime);

            OwnedShips.ApplyPendingRemovals();
        }

        /// <summary>
        /// Rebuilds KnownShips after Update has cleared it. Foreign ships inside any of this
        /// empire's sensor nodes become known, and own ships are always known with their inborders
        /// flag recomputed. The scan runs in parallel over the master ship list, so shared lists
        /// are written under locks.
        /// </summary>
        public void UpdateKnownShips()
        {
            bool gotLock = false;
            try
            {
                Monitor.Enter(GlobalStats.KnownShipsLock, ref gotLock);

                // In debug mode the player sees every ship; the return inside try still runs
                // finally, which releases the lock.
                if (isPlayer && universeScreen.Debug)
                {
                    for (int i = 0; i < universeScreen.MasterShipList.Count; ++i)
                    {
                        Ship ship = universeScreen.MasterShipList[i];
                        ship.inSensorRange = true;
                        KnownShips.Add(ship);                        
                        GSAI.ThreatMatrix.UpdatePin(ship);
                    }
                    return; // ship knowledge is done, bail no other actions need to happen in debug mode
                }
            }
            finally
            {
                if (gotLock) Monitor.Exit(GlobalStats.KnownShipsLock);
            }

            // Each ship is handled by a Parallel.For iteration, so first contact and threat-matrix
            // updates may run off the calling thread.
            Parallel.For(0, universeScreen.MasterShipList.Count, i =>
            {
                Ship ship = universeScreen.MasterShipList[i];
                if (ship.loyalty != this)
                {
                    var addList = new List<Ship>();
                    bool addShip = false;
                    lock (GlobalStats.SensorNodeLocker)
                    {
                        bool inUniverseDetection = false;
                        bool inBorders = false;
                        // Sensor nodes are scanned under SensorNodeLocker, and only the first node
                        // covering the ship is examined. A ship from an empire not yet met
                        // triggers first contact there.
                        foreach (InfluenceNode node in SensorNodes)
                        {
                            if (Vector2.Distance(node.Position, ship.Center) >= node.Radius)
                                continue;

                            if (!Relationships[ship.loyalty].Known)                            
                                DoFirstContact(ship.loyalty);
                            

                            inUniverseDetection = true;
                            // A node counts as our borders when it belongs to a solar system, or
                            // to a ship that is itself in borders or named Subspace Projector.
                            if (node.KeyedObject is Ship && ((node.KeyedObject as Ship).inborders || (node.KeyedObject as Ship).Name == "Subspace Projector") || node.KeyedObject is SolarSystem)                            
                                inBorders = true;
                            
                            // Computer empires stop at detection; the player also marks the ship
                            // as in sensor range.
                            if (!isPlayer)
                                break;

                            ship.inSensorRange = true;                            
                            // Outside a system, or when neither side is a faction and the two are
                            // not at war, nothing more happens; otherwise the ship's system gets a
                            // 120-second danger timer.
                            if (ship.GetSystem() == null || !isFaction && !ship.loyalty.isFaction && !Relationships[ship.loyalty].AtWar)
                                break;

                            ship.GetSystem().DangerTimer = 120f;
                            break;
                        }

                        if (inUniverseDetection)
                        {
                            addList.Add(ship);
                            GSAI.ThreatMatrix.UpdatePin(ship);

                            // v1.30: Only add ships that are in our borders, subspace projectors or in systems we own.
                            if (inBorders)
                            {
                                lock (UnownedShipsInOurBorders)
                                    UnownedShipsInOurBorders.Add(ship);                                
                            }
                        }
                    }

                    // Known ships are added under both the global lock and a lock on the list
                    // itself.
                    if (addList.Count > 0)
                    {
                        lock (GlobalStats.KnownShipsLock)
                        {
                            foreach (Ship newKnown in addList)
                            {
                                lock (KnownShips)
                                    KnownShips.Add(newKnown);
                            }
                        }
                        addList.Clear();
                    }
                }
                else
                {
                    // Own ships: inborders starts false and becomes true if the ship lies inside
                    // one of this empire's border nodes; the loop after that checks treaty
                    // partners' borders.
                    ship.inborders = false;
                    lock (GlobalStats.KnownShipsLock)
                    {
                        lock (KnownShips)
                            KnownShips.Add(ship);
                    }
                    if (isPlayer)
                        ship.inSensorRange = true;
                    lock (GlobalStats.BorderNodeLocker)
                    {
                        foreach (InfluenceNode influenceNode in BorderNodes)
                        {
                            if (Vector2.Distance(influenceNode.Position, ship.Center) >= influenceNode.Radius)
                                continue;
                            ship.inborders = true;
                            break;
                        }
                        foreach (KeyValuePair<Empire, Relationship> relationship in Relationships)
                        {
                            // The borders of an empire we hold an open-borders treaty with count as ours.
                            if (relationship.Key == this || !relationship.Value.Treaty_OpenBorders)
                                continue;
                            foreach (InfluenceNode influenceNode in relationship.Key.BorderNodes)
                            {
                                if (Vector2.Distance(influenceNode.Position, ship.Center) >= influenceNode.Radius)
                                    continue;
                                ship.inborders = true;
                                break;
                            }
                        }
                    }
                }
            });            
        }

        /// <summary>
        /// Marks empire e as met, with the starting relationship strength set to e's diplomacy
        /// trait times 100, so DiplomacyMod 0.2 gives 20. Known is set before the reciprocal call,
        /// so any check of this side during that call already sees the contact. e.DoFirstContact
        /// reaches the base Empire version because e is typed Empire.
        /// </summary>
        public void DoFirstContact(Empire e)
        {
            Relationships[e].SetInitialStrength(e.data.Traits.DiplomacyMod * 100f);
            Relationships[e].Known = true;
            if (!e.GetRelations()[this].Known)
                e.DoFirstContact(this);
            try
            {
                // The player gets a diplomacy screen for a normal empire, or every First Contact
                // encounter defined for a faction. An ArgumentException raised while showing these
                // is swallowed.
                if (EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) == this && !e.isFaction)
                {
                    universeScreen.ScreenManager.AddScreen(new DiplomacyScreen(e, EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty), "First Contact"));
                }
                else if (EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) == this && e.isFaction)
                {
                    foreach (Encounter encounter in ResourceManager.Encounters)
                    {
                        if (encounter.Faction == e.data.Traits.Name && encounter.Name == "First Contact")
                        {
                            universeScreen.ScreenManager.AddScreen(new EncounterPopup(universeScreen, EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty), e, null, encounter));
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Unlocks a tech and applies everything it grants: buildings, modules, troops, hulls,
        /// discovery of ShipType follow-on techs, and racial or weapon bonuses. Bonuses add to data
        /// every time they run, so the early return for an already unlocked tech keeps them from
        /// being applied twice.
        /// </summary>
        public void UnlockTech(string techID)
        {
            if (TechnologyDict[techID].Unlocked)
                return;
            // Progress is set to exactly cost times game pace, which is why TakeTurn computes its
            // overflow before calling here.
            TechnologyDict[techID].Progress = TechnologyDict[techID].GetTech().Cost * UniverseScreen.GamePaceStatic;
            TechnologyDict[techID].Unlocked = true;
            foreach (Technology.UnlockedBuilding unlockedBuilding in ResourceManager.TechTree[techID].BuildingsUnlocked)
                UnlockedBuildingsDict[unlockedBuilding.Name] = true;
            // Non-root techs also reveal the techs they lead to whose name equals this race's
            // ShipType.
            if (ResourceManager.TechTree[techID].RootNode == 0)
            {
                foreach (Technology.LeadsToTech leadsToTech in ResourceManager.TechTree[techID].LeadsTo)
                {
                    if (TechnologyDict[leadsToTech.UID].GetTech().Name == data.Traits.ShipType)
                        TechnologyDict[leadsToTech.UID].Discovered = true;
                }
            }
            foreach (Technology.UnlockedMod unlockedMod in ResourceManager.TechTree[techID].ModulesUnlocked)
                UnlockedModulesDict[unlockedMod.ModuleUID] = true;
            foreach (Technology.UnlockedTroop unlockedTroop in ResourceManager.TechTree[techID].TroopsUnlocked)
            {
                // Troops open for this race's ShipType or for type ALL; hulls open for this
                // ShipType or when they have no ShipType.
                if (unlockedTroop.Type == data.Traits.ShipType || unlockedTroop.Type == "ALL")
                    UnlockedTroopDict[unlockedTroop.Name] = true;
            }
            foreach (Technology.UnlockedHull unlockedHull in ResourceManager.TechTree[techID].HullsUnlocked)
            {
                if (unlockedHull.ShipType == data.Traits.ShipType || unlockedHull.ShipType == null)
                    UnlockedHullsDict[unlockedHull.Name] = true;
            }
            foreach (Technology.UnlockedBonus unlockedBonus in ResourceManager.TechTree[techID].BonusUnlocked)
            {
                // The bonus key is BonusType, falling back to Name when BonusType is null or
                // empty. Most effects below accept either of two key strings.
                string str = unlockedBonus.BonusType;
                if (string.IsNullOrEmpty(str))
                    str = unlockedBonus.Name;
                // Weapon bonuses apply once per listed tag, and continue inside the switch moves
                // on to the next tag. Each tag needs an entry in data.WeaponTags, since the
                // indexer throws KeyNotFoundException otherwise. The key is still compared against
                // the general bonuses after the tag loop.
                if (unlockedBonus.Tags.Count > 0)
                {
                    foreach (string tag in unlockedBonus.Tags)
                    {
                        if (str != null)
                        {
                            switch (str)
                            {
                                case "Weapon_Speed":
                                    data.WeaponTags[tag].Speed += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_Damage":
                                    data.WeaponTags[tag].Damage += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_ExplosionRadius":
                                    data.WeaponTags[tag].ExplosionRadius += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_TurnSpeed":
                                    data.WeaponTags[tag].Turn += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_Rate":
                                    data.WeaponTags[tag].Rate += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_Range":
                                    data.WeaponTags[tag].Range += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_ShieldDamage":
                                    data.WeaponTags[tag].ShieldDamage += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_ArmorDamage":
                                    data.WeaponTags[tag].ArmorDamage += unlockedBonus.Bonus;
                                    continue;
                                case "Weapon_HP":
                                    data.WeaponTags[tag].HitPoints += unlockedBonus.Bonus;
                                    continue;
                                default:
                                    continue;
                            }
                        }
                    }
                }
                RacialTrait traits = data.Traits;
                if (str == "Xeno Compilers" || str == "Research Bonus")
                    traits.ResearchMod += unlockedBonus.Bonus;
                if (str == "Afterburner Bonus")
                    data.AfterBurnerSpeedModifier += unlockedBonus.Bonus;
                // Fighter level bonuses also raise every owned fighter's level at once, capped at
                // 5, so level 4 with a bonus of 2 becomes 5.
                if (str == "Top Guns" || str == "Bonus Fighter Levels")
                {
                    data.BonusFighterLevels += (int)unlockedBonus.Bonus;
                    foreach (Ship ownedShip in OwnedShips)
                    {
                        if (ownedShip.Role == "fighter")
                        {
                                ownedShip.Level += (int)unlockedBonus.Bonus;
                            if (ownedShip.Level >5)
                            {
                                ownedShip.Level = 5;
                            }                                
                        }                            
                    }
                }
                if (str == "Mass Reduction" || str == "Percent Mass Adjustment")
                    data.MassModifier += unlockedBonus.Bonus;
                if (str == "Resistance is Futile" || str == "Allow Assimilation")
                    data.Traits.Assimilators = true;
                if (str == "Cryogenic Suspension" || str == "Passenger Modifier")
                    traits.PassengerModifier += (int)unlockedBonus.Bonus;
                if (str == "ECM Bonus" || str == "Missile Dodge Change Bonus")
                    data.MissileDodgeChance += unlockedBonus.Bonus;
                // Set bonuses replace the value instead of adding to it.
                if (str == "Set FTL Speed")
                    data.FTLSpeed = unlockedBonus.Bonus;
                if (str == "Set FTL Drain Modifier")
                    data.FTLPowerDrainModifier = unlockedBonus.Bonus;
                if (str == "Super Soldiers" || str == "Troop Strength Modifier Bonus")
                    traits.GroundCombatModifier += unlockedBonus.Bonus;
                if (str == "Fuel Cell Upgrade" || str == "Fuel Cell Bonus")
                    data.FuelCellModifier += unlockedBonus.Bonus;
                if (str == "Trade Tariff" || str == "Bonus Money Per Trade")
                    traits.Mercantile += (int)unlockedBonus.Bonus;
                if (str == "Missile Armor" || str == "Missile HP Bonus")
                    data.MissileHPModifier += unlockedBonus.Bonus;
                if (str == "Hull Strengthening" || str == "Module HP Bonus")
                    traits.ModHpModifier += unlockedBonus.Bonus;
                if (str == "Kinetic Shield Penetration Chance Bonus")
                    data.KineticShieldPenBonusChance += unlockedBonus.Bonus;
                if (str == "Reaction Drive Upgrade" || str == "STL Speed Bonus")
                    data.SubLightModifier += unlockedBonus.Bonus;
                if (str == "Reactive Armor" || str == "Armor Explosion Reduction")
                    data.ExplosiveRadiusReduction += unlockedBonus.Bonus;
                if (str == "Slipstreams" || str == "In Borders FTL Bonus")
                    traits.InBordersSpeedBonus += unlockedBonus.Bonus;
                // FTL speed scales by 1 + bonus and is truncated to an integer, so 10 with a bonus
                // of 0.5 becomes 15.
                if (str == "StarDrive Enhancement" || str == "FTL Speed Bonus")
                    data.FTLModifier = (int)(data.FTLModifier + unlockedBonus.Bonus * (double)data.FTLModifier);
                if (str == "Warp Efficiency")
                    data.WarpEfficiencyBonus += unlockedBonus.Bonus;
                if (str == "Burner Efficiency")
                    data.BurnerEfficiencyBonus += unlockedBonus.Bonus;
                // FTL power drain shrinks by a fraction of its current value: 1.0 with a bonus of
                // 0.2 becomes 0.8, and a second such tech brings it to 0.64.
                if (str == "FTL Efficiency" || str == "FTL Efficiency Bonus")
                    data.FTLPowerDrainModifier -= unlockedBonus.Bonus * data.FTLPowerDrainModifier;
                if (str == "Spy Offense" || str == "Spy Offense Roll Bonus")
                    data.OffensiveSpyBonus += unlockedBonus.Bonus;
                if (str == "Spy Defense" || str == "Spy Defense Roll Bonus")
                    data.DefensiveSpyBonus += unlockedBonus.Bonus;
                if (str == "Increased Lifespans" || str == "Population Growth Bonus")
                    traits.ReproductionMod += unlockedBonus.Bonus;
                if (str == "Set Population Growth Min")
                    data.Traits.PopGrowthMin = unlockedBonus.Bonus;
                if (str == "Set Population Growth Max")
                    data.Traits.PopGrowthMax = unlockedBonus.Bonus;
                if (str == "Xenolinguistic Nuance" || str == "Diplomacy Bonus")
                    traits.DiplomacyMod += unlockedBonus.Bonus;
                if (str == "Ordnance Effectiveness" || str == "Ordnance Effectiveness Bonus")
                    data.OrdnanceEffectivenessBonus += unlockedBonus.Bonus;
                if (str == "Tachyons" || str == "Sensor Range Bonus")
                    data.SensorModifier += unlockedBonus.Bonus;
                if (str == "Privatization")
                    data.Privatization = true;
                if (str == "Armor Piercing" || str == "Armor Phasing")
                    data.ArmorPiercingBonus += (int)unlockedBonus.Bonus;
                if (str == "Kulrathi Might")
                    traits.ModHpModifier += unlockedBonus.Bonus;
                if (str == "Subspace Inhibition")
                    data.Inhibitors = true;
                if (str == "Production Bonus")
                    traits.ProductionMod += unlockedBonus.Bonus;
                // Construction and consumption bonuses subtract, which lowers the ship cost and
                // consumption modifiers.
                if (str == "Construction Bonus")
                    traits.ShipCostMod -= unlockedBonus.Bonus;
                if (str == "Consumption Bonus")
                    traits.ConsumptionModifier -= unlockedBonus.Bonus;
                if (str == "Tax Bonus")
                    traits.TaxMod += unlockedBonus.Bonus;
            }
            // Buildable ships are refreshed, and computer empires also trigger a refit check when
            // a universe screen exists.
            UpdateShipsWeCanBuild();
            if (universeScreen != null && this != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                GSAI.TriggerRefit();
            // A tech unlocked while still in the research queue is removed from it, whether or not
            // it was the current topic.
            if (!data.ResearchQueue.Contains(techID))
                return;
            data.ResearchQueue.Remove(techID);
        }

        #endregion Must Methods

        #endregion Base Class redefintions
    }
}
