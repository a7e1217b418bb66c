/*
 * Runs single empire-AI managers over tiny hand-built universes and checks what they leave behind:
 * goals, roads, taxes, research, agents, scrapping and threat pins. The universe lives in static
 * lists and dictionaries, such as EmpireManager.EmpireList, UniverseScreen.SolarSystemList and
 * ResourceManager's ship, tech and troop tables, so every test starts with NewUniverse to clear
 * them. Helper order matters: AiEmpire links relations only with empires already listed, and
 * NewSystem and NewPlanet mark exploration only for those, so empires are made before the map.
 * Managers are private GSAI methods called by name through Host.Call, and static settings a test
 * changes are restored in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Mods;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class EmpireAITests
    {
        /// <summary>
        /// Clears the static state left by earlier tests. It then installs a fresh universe, one
        /// million units along each axis with player loyalty Player, as both Empire's and Ship's
        /// static universeScreen.
        /// </summary>
        private static void NewUniverse()
        {
            Host.Start();
            EmpireManager.EmpireList.Clear();
            UniverseScreen.SolarSystemList.Clear();
            ResourceManager.ShipsDict.Clear();
            ResourceManager.TechTree.Clear();
            ResourceManager.TroopsDict.Clear();
            var universe = new UniverseScreen { PlayerLoyalty = "Player", Size = new Vector2(1000000f) };
            Empire.universeScreen = universe;
            Ship.universeScreen = universe;
        }

        /// <summary>
        /// Builds an AI empire with the given money (1000 by default) and a GSAI placed in its
        /// private GSAI field. It also gets entries for Battleships, Cruisers and
        /// FrigateConstruction that carry only a UID. Relations are added in both directions with
        /// each empire already listed, each named after the other side, before this empire joins
        /// the list.
        /// </summary>
        private static Empire AiEmpire(string name, string personality, float money = 1000f)
        {
            var empire = new Empire(new EmpireData(), false) { Money = money };
            empire.data.Traits.Name = name;
            empire.data.DiplomaticPersonality = new DTrait { Name = personality };
            empire.data.EconomicPersonality = new ETrait { Name = "Generalists" };
            Host.Set(empire, "GSAI", new GSAI(empire));
            foreach (string tech in new[] { "Battleships", "Cruisers", "FrigateConstruction" })
                empire.GetTDict()[tech] = new TechEntry { UID = tech };
            foreach (Empire other in EmpireManager.EmpireList)
            {
                empire.GetRelations()[other] = new Relationship(other.data.Traits.Name);
                other.GetRelations()[empire] = new Relationship(name);
            }
            EmpireManager.EmpireList.Add(empire);
            return empire;
        }

        // Explored by every empire made so far.
        private static SolarSystem NewSystem(float x)
        {
            var system = new SolarSystem { Position = new Vector2(x, 0f) };
            foreach (Empire e in EmpireManager.EmpireList)
                system.ExploredDict[e] = true;
            UniverseScreen.SolarSystemList.Add(system);
            return system;
        }

        /// <summary>
        /// Adds a habitable planet of population 1000 at its system's position, explored by every
        /// existing empire. With an owner, the planet is also entered in the owner's planets, the
        /// system's owner list and the owner's systems, so all three views agree.
        /// </summary>
        private static Planet NewPlanet(SolarSystem system, Empire owner, float fertility = 1f)
        {
            var planet = new Planet { Position = system.Position, system = system, ParentSystem = system, Owner = owner, habitable = true, Fertility = fertility, Population = 1000f };
            foreach (Empire e in EmpireManager.EmpireList)
                planet.ExploredDict[e] = true;
            system.PlanetList.Add(planet);
            if (owner != null)
            {
                owner.GetPlanets().Add(planet);
                system.OwnerList.Add(owner);
                owner.GetOwnedSystems().Add(system);
            }
            return planet;
        }

        // A warp-capable design (5 power flow, 100 stored) whose upkeep is what the mod's GetMaintCost gives its role.
        private static Ship Design(Empire owner, string name, string role, float maintenance, float powerDraw = 0f, float velocity = 0f)
        {
            var ship = new Ship { Name = name, Role = role, loyalty = owner, shipData = new ShipData(), Maintenance = maintenance, BaseStrength = 10f, BaseCanWarp = true, IsWarpCapable = true,
                PowerDraw = powerDraw, PowerFlowMax = 5f, PowerStoreMax = 100f, velocityMaximum = velocity };
            // Keyed by name alone. When several empires call Design with the same name, ShipsDict
            // keeps only the last design, while each empire's ShipsWeCanBuild still lists the
            // name.
            ResourceManager.ShipsDict[name] = ship;
            owner.ShipsWeCanBuild.Add(name);
            return ship;
        }

        /// <summary>
        /// Registers a tech-tree node whose Name equals its UID and whose LeadsTo lists the given
        /// follow-up techs.
        /// </summary>
        private static void Tech(string uid, params string[] leadsTo)
        {
            var tech = new Technology { UID = uid, Name = uid };
            foreach (string next in leadsTo)
                tech.LeadsTo.Add(new Technology.LeadsToTech { UID = next });
            ResourceManager.TechTree[uid] = tech;
        }

        /// <summary>
        /// One AI turn: the private RunManagers method on the empire's GSAI.
        /// </summary>
        private static void Turn(Empire empire) => Host.Call(empire.GetGSAI(), "RunManagers");

        [Fact]
        public void TurnRunsEveryPlannerWithAreasOfOperationBeforeExpansion()
        {
            NewUniverse();
            Empire ai = AiEmpire("AI", "Cunning");
            ai.data.TaxRate = 0.6f;
            SolarSystem a = NewSystem(0f), b = NewSystem(100000f);
            Planet home = NewPlanet(a, ai);
            home.HasShipyard = home.AllowInfantry = true;
            home.MaxProductionPotential = 10f;
            home.NetProductionPerTurn = 5f;
            home.developmentLevel = 1;
            home.GrossMoneyPT = NewPlanet(b, ai).GrossMoneyPT = 100f;
            Planet near = NewPlanet(NewSystem(150000f), null);
            NewPlanet(NewSystem(700000f), null, fertility: 10f);
            // Only one colony goal is wanted. Of the two free planets, the expected pick is the
            // nearer one at 150000, not the fertility-10 one at 700000.
            Host.Set(ai.GetGSAI(), "desired_ColonyGoals", 1);
            Design(ai, "Corvette", "corvette", 0.35f);
            Tech("Start", "Next");
            Tech("Next");
            ai.GetTDict()["Start"] = new TechEntry { UID = "Start", Unlocked = true };
            ai.GetTDict()["Next"] = new TechEntry { UID = "Next" };

            Turn(ai);

            GSAI gsai = ai.GetGSAI();
            // Expected after one turn: one area of operation on the shipyard world, a road from b
            // to a, and the tax cut from 0.6 to 0. Also three corvette orders, research moving
            // past the unlocked Start to Next, one agent hired, and money down from 1000 to 750.
            Assert.Same(home, Assert.Single(gsai.AreasOfOperations).GetPlanet());
            Assert.Same(near, Assert.Single(gsai.Goals, g => g.type == GoalType.Colonize).GetMarkedPlanet());
            SpaceRoad road = Assert.Single(ai.SpaceRoadsList);
            Assert.Equal((b, a), (road.GetOrigin(), road.GetDestination()));
            Assert.Equal(0f, ai.data.TaxRate);
            Assert.Equal(3, gsai.Goals.Count(g => g.GoalName == "BuildOffensiveShips" && g.ToBuildUID == "Corvette"));
            Assert.Equal("Next", ai.ResearchTopic);
            Assert.Single(ai.data.AgentList);
            Assert.Equal(750f, ai.Money);
        }

        [Fact]
        public void ExpansionAddsTheBestColonyGoalsUpToTheDesiredCountByPersonality()
        {
            NewUniverse();
            Empire rival = AiEmpire("Rival", "Cunning");
            Empire ruthless = AiEmpire("Ruthless One", "Ruthless");
            Empire pacifist = AiEmpire("Pacifist One", "Pacifist");
            ruthless.data.EconomicPersonality.ColonyGoalsPlus = 1;
            NewPlanet(NewSystem(0f), ruthless);
            NewPlanet(NewSystem(10000f), pacifist);
            SolarSystem rivalSystem = NewSystem(50000f);
            NewPlanet(rivalSystem, rival);
            Planet best = NewPlanet(rivalSystem, null, fertility: 3f);
            Planet second = NewPlanet(rivalSystem, null, fertility: 2f);
            Planet free = NewPlanet(NewSystem(-50000f), null);

            // Ruthless sits at 0 and the pacifist at 10000. Both are asked for one colony goal,
            // and ruthless gets one more through ColonyGoalsPlus. Three runs each show that later
            // runs add nothing once the count is reached.
            foreach (Empire empire in new[] { ruthless, pacifist })
            {
                Host.Set(empire.GetGSAI(), "desired_ColonyGoals", 1);
                for (int turn = 0; turn < 3; turn++)
                    Host.Call(empire.GetGSAI(), "RunExpansionPlanner");
            }

            // Ruthless takes the two most fertile planets (3, then 2) even though they share the
            // rival's system. The pacifist takes only the free planet at -50000, which is farther
            // away (60000 against 40000) but in a system no rival holds.
            Assert.Equal(new[] { best, second }, ruthless.GetGSAI().Goals.Select(g => g.GetMarkedPlanet()));
            Assert.Equal(new[] { free }, pacifist.GetGSAI().Goals.Select(g => g.GetMarkedPlanet()));
            Assert.All(ruthless.GetGSAI().Goals, g => Assert.Equal("MarkForColonization", g.GoalName));
        }

        [Fact]
        public void MilitaryPicksWarshipsByTierScrapsWhenBrokeAndStopsAtTheSizeLimiter()
        {
            NewUniverse();
            Empire rich = AiEmpire("Rich", "Cunning");
            Empire broke = AiEmpire("Broke", "Cunning", money: -0.5f);
            Empire capped = AiEmpire("Capped", "Ruthless");
            broke.GrossTaxes = 0.1f;
            // Each empire gets a home shipyard, ten corvettes and the three designs. The two
            // cruisers differ only in velocity (100 or 1000), and the warp-range test below tells
            // them apart by that alone.
            foreach (Empire empire in EmpireManager.EmpireList)
            {
                Planet home = NewPlanet(NewSystem(0f), empire);
                home.HasShipyard = true;
                home.NetProductionPerTurn = 5f;
                home.GrossMoneyPT = empire == broke ? 0f : 200f;
                empire.GetTDict()["CruiserHulls"] = new TechEntry { UID = "CruiserHulls", Unlocked = true };
                Design(empire, "Corvette", "corvette", 0.35f);
                Design(empire, "ShortCruiser", "cruiser", 2.5f, powerDraw: 10f, velocity: 100f);
                Design(empire, "LongCruiser", "cruiser", 2.5f, powerDraw: 10f, velocity: 1000f);
                for (int i = 0; i < 10; i++)
                    empire.AddShip(new Ship { Role = "corvette", loyalty = empire, shipData = new ShipData() });
            }
            // With battleships the capital tier takes no cruiser, not even a strong one lacking the power to warp.
            rich.GetTDict()["Battleships"].Unlocked = true;
            // Design overwrote the dictionary entry for each empire, so this strength boost lands
            // on the single ShortCruiser record that every empire's name points to.
            ResourceManager.ShipsDict["ShortCruiser"].BaseStrength = 1e9f;
            capped.GetGSAI().Goals.Add(new Goal { type = GoalType.Colonize });
            Tech("Cruisers");
            Tech("Battleships");
            ResourceManager.TechTree["CruiserHulls"] = new Technology { UID = "CruiserHulls", Name = "CruiserConstruction" };
            // Drops the ten corvettes added above. The broke empire then owns just the four ships
            // added next, in the order newest, freighter, older, oldest, with TechScore 3, 0, 2,
            // 1.
            broke.GetShips().Clear();
            var oldest = new Ship { Role = "cruiser", Maintenance = 2.5f, TechScore = 1 };
            var older = new Ship { Role = "cruiser", Maintenance = 2.5f, TechScore = 2 };
            var newest = new Ship { Role = "cruiser", Maintenance = 2.5f, TechScore = 3 };
            var freighter = new Ship { Role = "freighter", Maintenance = 0.2f, TechScore = 0 };
            foreach (Ship ship in new[] { newest, freighter, older, oldest })
            {
                ship.loyalty = broke;
                ship.shipData = new ShipData();
                broke.AddShip(ship);
            }
            // A pending LongCruiser order, expected to remain the broke empire's only goal after
            // its turn.
            broke.GetGSAI().Goals.Add(new Goal("LongCruiser", "BuildOffensiveShips", broke));
            Settings.Default.ModSupport = true;
            Settings.Default.minimumWarpRange = 10000f;
            try
            {
                Turn(rich);
                Turn(broke);
                // The zero limit applies only to the capped empire's turn. The finally block
                // restores it and both Settings values so that later tests start from those values
                // again.
                GremlinGSAI.SizeLimiter = 0;
                Turn(capped);
            }
            finally
            {
                Settings.Default.ModSupport = false;
                Settings.Default.minimumWarpRange = 0f;
                GremlinGSAI.SizeLimiter = 200000;
            }

            // ModSupport finds the cruiser hulls under another tech's name; only the cruiser with the warp range qualifies.
            Assert.True(rich.GetTDict()["Cruisers"].Unlocked);
            Assert.Equal(new[] { "LongCruiser", "LongCruiser", "LongCruiser" }, rich.GetGSAI().Goals.Select(g => g.ToBuildUID));
            // Broke: the lowest-tech warships are scrapped until the deficit is covered; nothing new is ordered.
            Assert.Equal(new[] { false, false, true, true }, new[] { newest, freighter, older, oldest }.Select(s => s.GetAI().State == AIState.Scrap));
            Assert.Single(broke.GetGSAI().Goals);
            // Ruthless: a colony goal without a planet gets no claim task.
            Assert.Equal(GoalType.Colonize, Assert.Single(capped.GetGSAI().Goals).type);
            Assert.Empty(capped.GetGSAI().TaskList);
        }

        [Fact]
        public void EconomySetsTaxesAndResearchPicksTheNextTechByStrategy()
        {
            NewUniverse();
            Empire broke = AiEmpire("Broke", "Cunning", money: 10f);
            Empire rich = AiEmpire("Rich", "Cunning");
            Tech("Start", "Next");
            Tech("Base", "Other");
            Tech("Next");
            Tech("Other");
            foreach (Empire empire in EmpireManager.EmpireList)
            {
                NewPlanet(NewSystem(0f), empire).developmentLevel = 1;
                empire.data.TaxRate = 0.6f;
                empire.GrossTaxes = 100f;
                foreach (string uid in ResourceManager.TechTree.Keys)
                    empire.GetTDict()[uid] = new TechEntry { UID = uid, Unlocked = uid == "Base" || uid == "Start" && empire == broke };
            }
            var script = new EconomicResearchStrategy();
            script.TechPath.Add(new EconomicResearchStrategy.Tech { id = "Start" });
            script.TechPath.Add(new EconomicResearchStrategy.Tech { id = "Next" });
            // Only the broke empire gets a script, whose path runs Start then Next.
            Host.Set(broke, "economicResearchStrategy", script);
            // res_strat is private and its enum type is reached only through reflection, so
            // Scripted is parsed by name against the field's own type.
            FieldInfo strategy = typeof(GSAI).GetField("res_strat", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (Empire empire in EmpireManager.EmpireList)
                strategy.SetValue(empire.GetGSAI(), Enum.Parse(strategy.FieldType, "Scripted"));

            Turn(broke);
            Turn(rich);
            // Without a script the rich empire falls back to the random strategy, which picks on the next turn.
            Assert.Equal(("", "Random"), (rich.ResearchTopic, strategy.GetValue(rich.GetGSAI()).ToString()));
            Turn(rich);

            // Under 50 money per development level: a tax to recover 10% of gross taxes, plus 10% from 50% up.
            // The host's tax solver stands in as 0.
            Assert.Equal(0.1f, broke.data.TaxRate);
            Assert.Equal(0f, rich.data.TaxRate);
            // The broke empire follows its script past the unlocked Start to Next and stays
            // Scripted. The rich one, now Random, lands on Other.
            Assert.Equal("Next", broke.ResearchTopic);
            Assert.Equal("Scripted", strategy.GetValue(broke.GetGSAI()).ToString());
            Assert.Equal("Other", rich.ResearchTopic);
        }

        [Fact]
        public void AgentManagerHiresWithTheRaceNamesAndSendsSpiesByPersonality()
        {
            NewUniverse();
            Empire rival = AiEmpire("Rival", "Cunning");
            Empire cunning = AiEmpire("Schemers", "Cunning");
            Empire honorable = AiEmpire("Knights", "Honorable");
            cunning.data.Traits.ShipType = "TestRace";
            // Both empires see the same rival as Known and Hostile and have 40 average net income.
            // Each has two infantry-capable planets, one of them holding a Capital City, and two
            // level-4 agents already hired.
            foreach (Empire empire in new[] { cunning, honorable })
            {
                empire.GetRelations()[rival].Known = true;
                empire.GetRelations()[rival].Posture = Posture.Hostile;
                Host.Set(empire, "averageNetIncome", 40f);
                SolarSystem system = NewSystem(0f);
                NewPlanet(system, empire).AllowInfantry = true;
                Planet capital = NewPlanet(system, empire);
                capital.AllowInfantry = true;
                capital.BuildingList.Add(new Building { Name = "Capital City" });
                empire.data.AgentList.Add(new Agent { Name = "First", Level = 4 });
                empire.data.AgentList.Add(new Agent { Name = "Second", Level = 4 });
            }
            // A one-name list for the cunning empire's ShipType TestRace, so its new agent must be
            // called Zed. The honorable empire has no ShipType set here, and its new agent is
            // expected to take a name from the Humans list. The file is deleted in finally.
            string raceNames = "Content/NameGenerators/spynames_TestRace.txt";
            File.WriteAllText(raceNames, "Zed");
            try
            {
                Host.Call(cunning.GetGSAI(), "RunAgentManager");
                Host.Call(honorable.GetGSAI(), "RunAgentManager");
            }
            finally
            {
                File.Delete(raceNames);
            }

            // Both hire one agent for 250 and train it; only the cunning one sends a spy to a rival that is hostile but not at war.
            Assert.Equal(("Zed", AgentMission.Training), (cunning.data.AgentList[2].Name, cunning.data.AgentList[2].Mission));
            Assert.Equal((AgentMission.Sabotage, "Rival"), (cunning.data.AgentList[0].Mission, cunning.data.AgentList[0].TargetEmpire));
            Assert.Equal(AgentMission.Defending, cunning.data.AgentList[1].Mission);
            Assert.Contains(honorable.data.AgentList[2].Name, File.ReadAllText("Content/NameGenerators/spynames_Humans.txt").Split(','));
            Assert.Equal(AgentMission.Training, honorable.data.AgentList[2].Mission);
            Assert.All(honorable.data.AgentList.Take(2), a => Assert.Equal(AgentMission.Defending, a.Mission));
            Assert.Equal(new[] { 750f, 750f }, new[] { cunning.Money, honorable.Money });
        }

        [Fact]
        public void InfrastructureLaysRoadsAndProjectorsAndScoutsGetTheNearestUnclaimedSystem()
        {
            NewUniverse();
            Empire ai = AiEmpire("AI", "Cunning");
            SolarSystem a = NewSystem(0f), b = NewSystem(100000f), c = NewSystem(400000f), lost = NewSystem(500000f);
            Planet home = NewPlanet(a, ai);
            home.GrossMoneyPT = 100f;
            home.ProductionHere = 80f;
            home.MAX_STORAGE = 100f;
            NewPlanet(b, ai);
            NewPlanet(c, ai);
            // The old road from c to b carries three nodes. Open has no platform and lies outside
            // the borders, inBorders sits at the centre of a 1000-radius border node, and built
            // already has a platform.
            var open = new RoadNode { Position = new Vector2(200000f, 0f) };
            var inBorders = new RoadNode { Position = new Vector2(300000f, 0f) };
            var built = new RoadNode { Position = new Vector2(350000f, 0f), Platform = new Ship() };
            var oldRoad = new SpaceRoad(c, b, ai) { RoadNodesList = { open, inBorders, built } };
            // The lost system has no planet. The road toward it, the projector goal on its node
            // and the queue item building that projector are all expected to go.
            var lostNode = new RoadNode { Position = new Vector2(450000f, 0f) };
            var lostRoad = new SpaceRoad(c, lost, ai) { RoadNodesList = { lostNode } };
            ai.SpaceRoadsList.Add(oldRoad);
            ai.SpaceRoadsList.Add(lostRoad);
            ai.BorderNodes.Add(new Empire.InfluenceNode { Position = inBorders.Position, Radius = 1000f });
            var lostProjector = new Goal(lostNode.Position, "Subspace Projector", ai);
            ai.GetGSAI().Goals.Add(lostProjector);
            home.ConstructionQueue.Add(new QueueItem { Goal = lostProjector, productionTowards = 30f });

            Host.Call(ai.GetGSAI(), "RunInfrastructurePlanner");

            // Expected: the old road kept first, the lost road replaced by a new road from b to a,
            // one projector goal at the open node only, and an empty queue. The 80 production plus
            // the 30 already spent would make 110; the expected 100 equals MAX_STORAGE.
            Assert.Equal(2, ai.SpaceRoadsList.Count);
            Assert.Same(oldRoad, ai.SpaceRoadsList[0]);
            Assert.Equal((b, a), (ai.SpaceRoadsList[1].GetOrigin(), ai.SpaceRoadsList[1].GetDestination()));
            Goal projector = Assert.Single(ai.GetGSAI().Goals);
            Assert.Equal((open.Position, "Subspace Projector"), (projector.BuildPosition, projector.ToBuildUID));
            Assert.Empty(home.ConstructionQueue);
            Assert.Equal(100f, home.ProductionHere);

            // Second part, on a fresh map. The system at -10000 is explored, the one at -20000 is
            // unexplored but already marked, and those at -30000 and -40000 are unexplored. The
            // scout sits at -5000.
            UniverseScreen.SolarSystemList.Clear();
            SolarSystem claimed = NewSystem(-20000f), nearest = NewSystem(-30000f), next = NewSystem(-40000f);
            NewSystem(-10000f).ExploredDict[ai] = true;
            claimed.ExploredDict[ai] = nearest.ExploredDict[ai] = next.ExploredDict[ai] = false;
            Host.Get<System.Collections.Generic.List<SolarSystem>>(ai.GetGSAI(), "MarkedForExploration").Add(claimed);
            var scout = new Ship { Center = new Vector2(-5000f, 0f) };
            // The scout carries a DoCombat order. Its queue is expected to stay non-empty after it
            // gets a target, and to be emptied when no system is left.
            scout.GetAI().OrderQueue.AddLast(new ArtificialIntelligence.ShipGoal(ArtificialIntelligence.Plan.DoCombat, Vector2.Zero, 0f));

            // The nearest unexplored, unmarked system goes to the scout. A second ship then gets
            // the one at -40000, and a third call finds none and returns null.
            Assert.Same(nearest, ai.GetGSAI().AssignExplorationTarget(scout));
            Assert.Same(next, ai.GetGSAI().AssignExplorationTarget(new Ship()));
            Assert.NotEmpty(scout.GetAI().OrderQueue);
            Assert.Null(ai.GetGSAI().AssignExplorationTarget(scout));
            Assert.Empty(scout.GetAI().OrderQueue);
        }

        [Fact]
        public void ThreatMatrixDropsPinsSeenToBeStale()
        {
            NewUniverse();
            Empire ai = AiEmpire("AI", "Cunning");
            // One sensor node of radius 1000 at the origin: the pins at 100, 200 and 300 lie
            // inside it, and the pin at 5000 lies outside.
            ai.SensorNodes.Add(new Empire.InfluenceNode { Position = Vector2.Zero, Radius = 1000f });
            var active = new Ship();
            var destroyed = new Ship { Active = false };
            var unseen = new Ship { Active = false };
            ai.GetUS().MasterShipList.AddRange(new[] { active, destroyed, unseen });
            var pins = ai.GetGSAI().ThreatMatrix.Pins;
            pins[active.guid] = new ThreatMatrix.Pin { Position = new Vector2(100f, 0f) };
            pins[destroyed.guid] = new ThreatMatrix.Pin { Position = new Vector2(200f, 0f) };
            pins[unseen.guid] = new ThreatMatrix.Pin { Position = new Vector2(5000f, 0f) };
            Guid gone = Guid.NewGuid();
            pins[gone] = new ThreatMatrix.Pin { Position = new Vector2(300f, 0f) };

            Host.Call(ai.GetGSAI(), "UpdateThreatMatrix");

            // Kept: the active ship seen in range and the inactive ship outside sensor range.
            // Dropped: the inactive ship inside range and the guid that matches no ship in
            // MasterShipList. OrderBy puts unseen last because false sorts before true.
            Assert.Equal(new[] { active.guid, unseen.guid }, pins.Keys.OrderBy(k => k == unseen.guid));
        }
    }
}
