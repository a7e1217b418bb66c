/*
 * Runs single ArtificialIntelligence behaviours on ships built in isolation and checks how they
 * change the ship, its orders, its targets and nearby planets. NewEmpire and NewShip build the
 * pieces, and Host reaches members by name. Run calls an AI method by name with the test's
 * arguments, mostly an elapsed time of 1 or 0.5 seconds. Enemies sets up two empires at war, with
 * one armed ship targeting an enemy straight ahead at a chosen distance. Tests that add to shared
 * registries, such as ResourceManager.ShipsDict or the spatial manager's collidable objects, undo
 * that in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Xunit;
using Plan = Ship_Game.Gameplay.ArtificialIntelligence.Plan;
using ShipGoal = Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal;

namespace Stardrive_RalreVex.Tests
{
    public class ShipAITests
    {
        private static Empire NewEmpire(string name)
        {
            var e = new Empire();
            e.data.Traits.Name = name;
            // A GSAI is stored on the empire by name through Host. The deploy test reads its goals
            // back through e.GetGSAI().
            Host.Set(e, "GSAI", new GSAI(e));
            return e;
        }

        private static Ship NewShip(Empire e, float x = 0f, float y = 0f)
        {
            Host.Start();
            // Each new ship resets ArtificialIntelligence.universeScreen to a fresh screen whose
            // player loyalty is "Player".
            ArtificialIntelligence.universeScreen = new UniverseScreen { PlayerLoyalty = "Player" };
            // A speed of 100 and a turn rate of 1 radian per second set the scale that the
            // movement and rotation tests expect. The huge Range lets course plotting go straight
            // to a target, and the projector tests lower it to 1000.
            var ship = new Ship { loyalty = e, Center = new Vector2(x, y), Position = new Vector2(x, y), speed = 100f, velocityMaximum = 100f, rotationRadiansPerSecond = 1f, Range = 1000000f };
            // Cargo entries start at zero for the three goods that the transport and mining tests
            // read.
            foreach (string good in new[] { "Food", "Production", "Colonists_1000" })
                ship.GetCargo()[good] = 0f;
            return ship;
        }

        /// <summary>
        /// Run invokes an AI method by name, with the test's arguments, on the ship's own AI.
        /// </summary>
        private static object Run(Ship ship, string method, params object[] args) => Host.Call(ship.GetAI(), method, args);

        /// <summary>
        /// Goals get a speed limit of 100, matching the ship's speed.
        /// </summary>
        private static ShipGoal Goal(Plan plan, float x = 0f, float y = 0f) => new ShipGoal(plan, new Vector2(x, y), 0f) { SpeedLimit = 100f };

        /// <summary>
        /// Each planet has one grid tile and a fresh system of its own.
        /// </summary>
        private static Planet NewPlanet(float x, float y) => new Planet { Position = new Vector2(x, y), system = new SolarSystem(), TilesList = { new PlanetGridSquare() } };

        private static ShipModule Module(Ship parent) => new ShipModule { Parent = parent, installedSlot = new ModuleSlot() };

        [Fact]
        public void OreDropClearsTheOrders()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.MineAsteroidDrop));

            // Dropping ore ends the MineAsteroidDrop order, leaving the queue empty.
            Run(ship, "DoOreDrop", 1f);

            Assert.Empty(ship.GetAI().OrderQueue);
        }

        [Fact]
        public void SystemDefenseTakesTheShipsSystemAndPicksItsNearestPlanet()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.system = new SolarSystem();
            Planet far = NewPlanet(0f, 9000f), near = NewPlanet(0f, 3000f);
            ship.system.PlanetList.AddRange(new[] { far, near });

            // The ship's own system becomes the one to defend. Of the planets at 9000 and 3000,
            // the one at 3000 is expected as the nearest.
            Run(ship, "DoSystemDefense", 1f);

            Assert.Same(ship.system, ship.GetAI().SystemToDefend);
            Assert.Same(near, Host.Get<Planet>(ship.GetAI(), "awaitClosest"));
        }

        [Fact]
        public void RebaseLandsTheTroopAndRemovesTheShip()
        {
            Ship ship = NewShip(NewEmpire("A"));
            var troop = new Troop();
            ship.TroopList.Add(troop);
            Planet planet = NewPlanet(0f, 0f);

            // Rebasing moves the troop from the ship onto the target planet and takes the ship out
            // of play.
            Run(ship, "DoRebase", new ShipGoal(Plan.DoCombat, Vector2.Zero, 0f) { TargetPlanet = planet });

            Assert.Contains(troop, planet.TroopsHere);
            Assert.Empty(ship.TroopList);
            Assert.False(ship.Active);
        }

        [Fact]
        public void ScrappingNearThePlanetGivesHalfTheCostAsProduction()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.Cost = 100f;
            Planet planet = NewPlanet(0f, 1000f);

            // Scrapping a ship that cost 100 gives 50 production to the planet.
            Run(ship, "ScrapShip", 1f, new ShipGoal(Plan.DoCombat, Vector2.Zero, 0f) { TargetPlanet = planet });

            Assert.Equal(50f, planet.ProductionHere);
            Assert.False(ship.Active);
        }

        [Fact]
        public void ReturningToTheHangarHandsTheTroopBackAndFreesTheHangar()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e, 0f, 500f), mother = NewShip(e);
            mother.TroopCapacity = 2;
            ShipModule hangar = Module(mother);
            hangar.hangarTimerConstant = 30f;
            hangar.SetHangarShip(ship);
            mother.Hangars.Add(hangar);
            ship.Mothership = mother;
            var troop = new Troop();
            ship.TroopList.Add(troop);

            // The returning ship hands its troop to the mothership. The hangar is freed and its
            // timer reset to the constant of 30.
            Run(ship, "DoReturnToHangar", 1f);

            Assert.Contains(troop, mother.TroopList);
            Assert.Null(hangar.GetHangarShip());
            Assert.Equal(30f, hangar.hangarTimer);
            Assert.False(ship.Active);
        }

        [Fact]
        public void TroopToShipMovesTheTroopAcross()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e, 0f, 100f), target = NewShip(e);
            target.TroopCapacity = 1;
            ship.TroopList.Add(new Troop());
            ship.GetAI().EscortTarget = target;

            // With room for one troop on the target, the troop moves across and the carrying ship
            // is removed.
            Run(ship, "DoTroopToShip", 1f);

            Assert.Single(target.TroopList);
            Assert.False(ship.Active);
        }

        [Fact]
        public void BoardingPutsTheTroopAboardTheEnemy()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, 500f), enemy = NewShip(NewEmpire("B"));
            ship.TroopList.Add(new Troop());
            ship.GetAI().EscortTarget = enemy;

            // Boarding puts the troop on the enemy ship and sets the AI to BoardShip with a
            // priority target.
            Run(ship, "DoBoardShip", 1f);

            Assert.Single(enemy.TroopList);
            Assert.True(ship.GetAI().hasPriorityTarget);
            Assert.Equal(AIState.BoardShip, ship.GetAI().State);
            Assert.False(ship.Active);
        }

        [Fact]
        public void SupplyShipDeliversOrdnanceUpToTheMaximum()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e, 0f, 100f), target = NewShip(e), mother = NewShip(e);
            target.Ordinance = 80f;
            target.OrdinanceMax = 100f;
            ShipModule hangar = Module(mother);
            hangar.SetHangarShip(ship);
            mother.Hangars.Add(hangar);
            ship.Mothership = mother;
            ship.GetAI().EscortTarget = target;

            // The target holds 80 of 100 ordnance and 50 is on offer, so it is topped up to 100.
            // The hangar that launched the supply ship gets a timer of 1.
            Run(ship, "DoSupplyShip", 1f, new ShipGoal(Plan.SupplyShip, Vector2.Zero, 0f) { VariableNumber = 50f });

            Assert.Equal(100f, target.Ordinance);
            Assert.Equal(1f, hangar.hangarTimer);
            Assert.False(ship.Active);
        }

        [Fact]
        public void TroopShipLandsItsTroopOnThePlanet()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, 3000f);
            ship.Role = "troop";
            var troop = new Troop();
            ship.TroopList.Add(troop);
            Planet planet = NewPlanet(0f, 0f);

            // The troop ship starts 3000 from the planet. Its troop is still expected to land, and
            // the ship to leave play.
            Run(ship, "DoLandTroop", 1f, new ShipGoal(Plan.InvadeOrbital, Vector2.Zero, 0f) { TargetPlanet = planet });

            Assert.Contains(troop, planet.TroopsHere);
            Assert.False(ship.Active);
        }

        [Fact]
        public void AssaultOrderQueuesAnOrbitalInvasion()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.DoCombat));
            Planet planet = NewPlanet(0f, 0f);

            // The existing DoCombat order is replaced by a single InvadeOrbital order aimed at the
            // planet.
            ship.GetAI().OrderAssaultPlanet(planet);

            ShipGoal goal = Assert.Single(ship.GetAI().OrderQueue);
            Assert.Equal(Plan.InvadeOrbital, goal.Plan);
            Assert.Same(planet, goal.TargetPlanet);
            Assert.Equal(AIState.AssaultPlanet, ship.GetAI().State);
        }

        [Fact]
        public void MoveOrderQueuesTurnMoveStopAndFacing()
        {
            Ship ship = NewShip(NewEmpire("A"));

            // A move with a final facing queues five plans in order: turn, move, stop, apply the
            // facing, and turn again. It leaves one waypoint, the destination.
            ship.GetAI().OrderMoveTowardsPosition(new Vector2(0f, -5000f), 0f, new Vector2(0f, -1f), true);

            Assert.Equal(new Vector2(0f, -5000f), Assert.Single(ship.GetAI().ActiveWayPoints));
            Assert.Equal(new[] { Plan.RotateToFaceMovePosition, Plan.MoveToWithin1000, Plan.StopAtEndOfMove, Plan.ApplyFinalMovementFacing, Plan.RotateToFaceMovePosition },
                ship.GetAI().OrderQueue.Select(g => g.Plan).ToArray());
            Assert.Equal(AIState.MoveTo, ship.GetAI().State);
        }

        [Fact]
        public void CourseOutOfRangeGoesThroughTheEmpiresProjector()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            ship.Range = 1000f;
            Ship projector = NewShip(e, 0f, -900f);
            projector.Name = "Subspace Projector";
            e.AddShip(projector);

            // With a range of 1000, the destination 10000 away is out of reach, so the course
            // first goes to the empire's projector 900 away.
            Run(ship, "PlotCourseToNew", new Vector2(0f, -10000f), Vector2.Zero);

            Assert.Equal(new[] { new Vector2(0f, -900f), new Vector2(0f, -10000f) }, ship.GetAI().ActiveWayPoints);
        }

        [Fact]
        public void CourseOutOfRangeWithoutProjectorGoesThroughTheEmpiresPlanet()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            ship.Range = 1000f;
            e.GetPlanets().Add(NewPlanet(0f, -900f));

            // With no projector, the empire's planet 900 away serves as the stop on the way.
            Run(ship, "PlotCourseToNew", new Vector2(0f, -10000f), Vector2.Zero);

            Assert.Equal(new[] { new Vector2(0f, -900f), new Vector2(0f, -10000f) }, ship.GetAI().ActiveWayPoints);
        }

        [Fact]
        public void StoppingEndsTheMove()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.Velocity = new Vector2(0f, 100f);
            ship.VelocityLast = new Vector2(0f, 50f);
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.StopAtEndOfMove));

            // Stopping zeroes the velocity and removes the stop order.
            Run(ship, "Stop", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Equal(Vector2.Zero, ship.Velocity);
            Assert.Empty(ship.GetAI().OrderQueue);
        }

        [Fact]
        public void BackwardsThrustStopsAShipMovingAwayFromItsGoal()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.Velocity = new Vector2(0f, 100f);
            ship.GetAI().HasPriorityOrder = true;
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.StopAtEndOfMove, 0f, -5000f));

            // The ship moves at +y, away from a goal at -5000. Backwards thrust halts it, empties
            // the queue and clears the priority order.
            Run(ship, "StopWithBackwardsThrust", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Equal(Vector2.Zero, ship.Velocity);
            Assert.Empty(ship.GetAI().OrderQueue);
            Assert.False(ship.GetAI().HasPriorityOrder);
        }

        [Fact]
        public void BackwardsThrustWithinReachOfTheGoalEndsOnlyThatOrder()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.Velocity = new Vector2(0f, -100f);
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.StopAtEndOfMove, 0f, -100f));
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.ApplyFinalMovementFacing));

            // The ship moves at -y and reaches the goal 100 away within the step. Only the stop
            // order is removed, and the facing order stays.
            Run(ship, "StopWithBackwardsThrust", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Equal(Plan.ApplyFinalMovementFacing, Assert.Single(ship.GetAI().OrderQueue).Plan);
            Assert.Equal(Vector2.Zero, ship.Velocity);
        }

        [Fact]
        public void RotatePlansTurnTheShipTowardTheirGoal()
        {
            Ship toMove = NewShip(NewEmpire("A")), toFacing = NewShip(toMove.loyalty), toVelocity = NewShip(toMove.loyalty);
            toVelocity.Velocity = new Vector2(100f, 0f);

            // Each rotation runs for 0.5 seconds at 1 radian per second, so every ship is expected
            // to turn by 0.5 radians toward its goal.
            Run(toMove, "RotateToFaceMovePosition", 0.5f, Goal(Plan.RotateToFaceMovePosition, 1000f, 0f));
            Run(toFacing, "RotateToDesiredFacing", 0.5f, new ShipGoal(Plan.RotateToDesiredFacing, Vector2.Zero, MathHelper.PiOver2));
            Run(toVelocity, "RotateInLineWithVelocity", 0.5f, Goal(Plan.RotateToFaceMovePosition));

            Assert.Equal(0.5f, toMove.Rotation, 4);
            Assert.Equal(0.5f, toFacing.Rotation, 4);
            Assert.Equal(0.5f, toVelocity.Rotation, 4);
        }

        [Fact]
        public void MoveWithin1000EndsNearTheLastWaypoint()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, 1000f);
            ship.GetAI().ActiveWayPoints.Enqueue(Vector2.Zero);
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.MoveToWithin1000));

            // The ship is 1000 from the last waypoint. The order ends and the ship is left
            // thrusting.
            Run(ship, "MoveToWithin1000", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Empty(ship.GetAI().OrderQueue);
            Assert.True(ship.isThrusting);
        }

        [Fact]
        public void FleetMoveWithin1000EndsAtTheFleetSlot()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, 500f);
            ship.engineState = Ship.MoveState.Warp;
            ship.GetAI().OrderQueue.AddLast(new ShipGoal(Plan.MoveToWithin1000, Vector2.Zero, 0f) { fleet = new Fleet() });

            // A fleet move 500 from its slot ends the order and drops the engines from warp to
            // sublight.
            Run(ship, "MoveToWithin1000Fleet", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Empty(ship.GetAI().OrderQueue);
            Assert.Equal(Ship.MoveState.Sublight, ship.engineState);
        }

        [Fact]
        public void FinalApproachEndsWithinOneSecondOfTravel()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, 290f);
            ship.Velocity = new Vector2(0f, -300f);
            ship.GetAI().OrderQueue.AddLast(new ShipGoal(Plan.MoveToWithin1000, Vector2.Zero, 0f) { SpeedLimit = 300f });

            // The ship is 290 away and closing at 300 per second, so it arrives within one step.
            // The order ends, and 290 is kept as DistanceLast.
            Run(ship, "MakeFinalApproach", 1f, ship.GetAI().OrderQueue.First.Value);

            Assert.Empty(ship.GetAI().OrderQueue);
            Assert.Equal(290f, Host.Get<float>(ship.GetAI(), "DistanceLast"));
        }

        [Fact]
        public void FleetFinalApproachGoesOnWhileTheSlotComesCloserAndEndsThere()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.GetAI().OrderQueue.AddLast(new ShipGoal(Plan.MoveToWithin1000, Vector2.Zero, 0f) { fleet = new Fleet() });
            ShipGoal goal = ship.GetAI().OrderQueue.First.Value;

            // The slot comes closer with each step, from 600 to 500, so the order stays. At 50 it
            // is expected to end, and DistanceLast reads 0 afterwards.
            foreach (float y in new[] { 600f, 500f, 50f })
            {
                Assert.Single(ship.GetAI().OrderQueue);
                ship.Center = new Vector2(0f, y);
                Run(ship, "MakeFinalApproachFleet", 1f, goal);
            }

            Assert.Empty(ship.GetAI().OrderQueue);
            Assert.Equal(0f, Host.Get<float>(ship.GetAI(), "DistanceLast"));
        }

        [Fact]
        public void OrbitAdvancesAroundThePlanetAndSlowsTheShip()
        {
            Ship ship = NewShip(NewEmpire("A"), 0f, -2500f);
            ship.speed = 500f;

            // A ship 2500 from the planet is expected to end one step with an orbital angle of 15,
            // a position timer of 1.5 and its speed cut from 500 to 100.
            Run(ship, "DoOrbit", NewPlanet(0f, 0f), 1f);

            Assert.Equal(15f, Host.Get<float>(ship.GetAI(), "OrbitalAngle"));
            Assert.Equal(1.5f, Host.Get<float>(ship.GetAI(), "findNewPosTimer"));
            Assert.Equal(100f, ship.speed);
        }

        [Fact]
        public void MiningWithAFullHoldHeadsForTheNearestPlanet()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            Planet far = NewPlanet(0f, 9000f), near = NewPlanet(0f, 3000f);
            e.GetPlanets().AddRange(new[] { far, near });

            // With the cargo space left at its defaults, mining queues a drop at the nearer of the
            // empire's planets, the one at 3000, and ignores combat.
            Run(ship, "DoMineAsteroids", 1f);

            ShipGoal drop = ship.GetAI().OrderQueue.Last.Value;
            Assert.Equal(Plan.MineAsteroidDrop, drop.Plan);
            Assert.Same(near, drop.TargetPlanet);
            Assert.True(ship.GetAI().IgnoreCombat);
        }

        [Fact]
        public void DeployBuildsThePlatformAndEndsTheGoal()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            // ShipsDict is shared, so the test entry is removed in the finally block.
            ResourceManager.ShipsDict["Test Platform"] = new Ship { Name = "Test Platform" };
            try
            {
                var goal = new Goal { ToBuildUID = "Test Platform", BuildPosition = new Vector2(10f, 20f) };
                e.GetGSAI().Goals.Add(goal);

                // Deploying builds the platform at the goal's build position as the empire's only
                // ship, removes the goal and takes the deploying ship out of play.
                Run(ship, "DoDeploy", new ShipGoal(Plan.DoCombat, Vector2.Zero, 0f) { goal = goal });

                Ship platform = Assert.Single(e.GetShips());
                Assert.Equal("Test Platform", platform.Name);
                Assert.Equal(new Vector2(10f, 20f), platform.Center);
                Assert.Empty(e.GetGSAI().Goals);
                Assert.False(ship.Active);
            }
            finally
            {
                ResourceManager.ShipsDict.Remove("Test Platform");
            }
        }

        [Fact]
        public void RefitQueuesThePriceDifferenceAtThePlanetOnlyForADesignWithData()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.Cost = 420f;
            ship.GetAI().OrbitTarget = NewPlanet(0f, 0f);
            UniverseScreen.GamePaceStatic = 1f;
            ResourceManager.ShipsDict["Test Refit"] = new Ship { Cost = 500f, shipData = null };
            try
            {
                // While the refit design has no shipData, nothing is queued and the ship stays
                // active.
                Run(ship, "DoRefit", 1f, new ShipGoal(Plan.DoCombat, Vector2.Zero, 0f) { VariableString = "Test Refit" });
                Assert.Empty(ship.GetAI().OrbitTarget.ConstructionQueue);
                Assert.True(ship.Active);

                ResourceManager.ShipsDict["Test Refit"].shipData = new ShipData();
                // Once the design has data, one refit item costing 90 is queued at the orbited
                // planet and the old ship leaves play.
                Run(ship, "DoRefit", 1f, new ShipGoal(Plan.DoCombat, Vector2.Zero, 0f) { VariableString = "Test Refit" });

                QueueItem item = Assert.Single(ship.GetAI().OrbitTarget.ConstructionQueue);
                Assert.Equal(90f, item.Cost);
                Assert.True(item.isRefit);
                Assert.False(ship.Active);
            }
            finally
            {
                ResourceManager.ShipsDict.Remove("Test Refit");
            }
        }

        [Fact]
        public void ColonizingTakesThePlanetAndUnloadsTheColonyModule()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e, 0f, 1000f);
            Planet planet = NewPlanet(0f, 0f);
            planet.habitable = true;
            planet.Population = 10f;
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { ModuleType = ShipModuleType.Colony, numberOfColonists = 5f, numberOfFood = 3f } });
            var troop = new Troop();
            ship.TroopList.Add(troop);

            // Colonizing gives the planet to the empire and lands the troop. The module's 5
            // colonists and 3 food take the population from 10 to 15 and the food from 0 to 3.
            Run(ship, "Colonize", planet);

            Assert.Same(e, planet.Owner);
            Assert.Contains(planet, e.GetPlanets());
            Assert.Contains(troop, planet.TroopsHere);
            Assert.Equal(15f, planet.Population);
            Assert.Equal(3f, planet.FoodHere);
            Assert.False(ship.Active);
        }

        [Fact]
        public void PassengersAreLoadedFromTheStartPlanet()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.CargoSpace_Max = 3f;
            ship.GetAI().start = NewPlanet(0f, 0f);
            ship.GetAI().start.Population = 100f;
            ship.GetAI().end = NewPlanet(0f, -5000f);
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.PickupGoods));

            // Cargo space of 3 takes 3 colonists, so the start planet drops from 100 to 97. A
            // DropoffPassengers order is queued next.
            Run(ship, "PickupPassengers");

            Assert.Equal(3f, ship.GetCargo()["Colonists_1000"]);
            Assert.Equal(97f, ship.GetAI().start.Population);
            Assert.Equal(Plan.DropoffPassengers, ship.GetAI().OrderQueue.Last.Value.Plan);
            Assert.Equal(AIState.PassengerTransport, ship.GetAI().State);
        }

        [Fact]
        public void PassengersUnloadUpToTheEndPlanetsMaximum()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.GetCargo()["Colonists_1000"] = 3f;
            ship.GetAI().start = NewPlanet(0f, 0f);
            ship.GetAI().end = NewPlanet(0f, -5000f);
            ship.GetAI().end.Population = 9f;
            ship.GetAI().end.MaxPopulation = 10f;
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.DropoffPassengers));

            // All 3 colonists leave the ship, but the end planet only rises from 9 to its maximum
            // of 10.
            Run(ship, "DropoffPassengers");

            Assert.Equal(0f, ship.GetCargo()["Colonists_1000"]);
            Assert.Equal(10f, ship.GetAI().end.Population);
        }

        [Fact]
        public void FoodIsLoadedAtTheStartForTheEnd()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.CargoSpace_Max = 5f;
            ship.GetAI().FoodOrProd = "Food";
            ship.GetAI().start = NewPlanet(0f, 0f);
            ship.GetAI().start.FoodHere = 20f;
            ship.GetAI().end = NewPlanet(0f, -5000f);

            // Cargo space of 5 takes 5 of the 20 food at the start planet. A DropOffGoods order
            // follows.
            Run(ship, "PickupGoods");

            Assert.Equal(5f, ship.GetCargo()["Food"]);
            Assert.Equal(15f, ship.GetAI().start.FoodHere);
            Assert.Equal(Plan.DropOffGoods, ship.GetAI().OrderQueue.Last.Value.Plan);
            Assert.Equal(AIState.DropOffGoods, ship.GetAI().State);
        }

        [Fact]
        public void FoodIsUnloadedUpToTheStorageAndTheRestStaysAboard()
        {
            Ship ship = NewShip(NewEmpire("A"));
            ship.GetCargo()["Food"] = 20f;
            ship.CargoSpace_Used = 20f;
            ship.GetAI().FoodOrProd = "Food";
            ship.GetAI().end = NewPlanet(0f, 0f);
            ship.GetAI().end.MAX_STORAGE = 100f;
            ship.GetAI().end.FoodHere = 90.5f;

            // The expected 10 unloaded takes the planet from 90.5 to 100.5, and the other 10 of
            // the 20 stay aboard.
            Run(ship, "DropoffGoods");

            Assert.Equal(100.5f, ship.GetAI().end.FoodHere);
            Assert.Equal(10f, ship.GetCargo()["Food"]);
            Assert.Equal(AIState.DropOffGoods, ship.GetAI().State);
        }

        [Fact]
        public void PassengerTransportPicksTheNearerPlanetToStartAndTheOtherToEnd()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            Planet near = NewPlanet(0f, -2000f), far = NewPlanet(0f, -9000f);
            near.Population = 2000f;
            far.Population = 200f;
            near.MaxPopulation = far.MaxPopulation = 4000f;
            e.GetPlanets().AddRange(new[] { far, near });

            // The planet at 2000 holds half its maximum and becomes the start. The far one, with
            // 200 of 4000, becomes the end.
            ship.GetAI().OrderTransportPassengers();

            Assert.Same(near, ship.GetAI().start);
            Assert.Same(far, ship.GetAI().end);
            Assert.Equal(Plan.PickupGoods, ship.GetAI().OrderQueue.Last.Value.Plan);
            Assert.Equal(AIState.Orbit, ship.GetAI().State);
        }

        [Fact]
        public void ColonistsAreTakenToAHalfEmptyPlanetNotAFullNearerOne()
        {
            Empire e = NewEmpire("A");
            Ship ship = NewShip(e);
            ship.GetCargo()["Colonists_1000"] = 3f;
            Planet full = NewPlanet(0f, -2000f), empty = NewPlanet(0f, -9000f);
            full.Population = full.MaxPopulation = empty.MaxPopulation = 1000f;
            empty.Population = 100f;
            e.GetPlanets().AddRange(new[] { full, empty });

            // With colonists already aboard, the end is the planet holding 100 of 1000 rather than
            // the nearer one that is full.
            ship.GetAI().OrderTransportPassengers();

            Assert.Same(empty, ship.GetAI().end);
        }

        private static (Ship, Ship) Enemies(float distance)
        {
            Empire a = NewEmpire("A"), b = NewEmpire("B");
            // War is set in both directions so that each empire treats the other as hostile.
            a.GetRelations()[b] = new Relationship { AtWar = true };
            b.GetRelations()[a] = new Relationship { AtWar = true };
            Ship ship = NewShip(a), enemy = NewShip(b, 0f, -distance);
            enemy.inSensorRange = true;
            // One weapon on a module of the ship, a weapons range of 2000 and the enemy as the
            // current target set up the combat tests.
            ship.Weapons.Add(new Weapon { Owner = ship, moduleAttachedTo = Module(ship), ProjectileSpeed = 1000f });
            ship.maxWeaponsRange = 2000f;
            ship.GetAI().Target = enemy;
            return (ship, enemy);
        }

        [Fact]
        public void ArtilleryBacksOffWhenClosingInsideItsRange()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.Velocity = new Vector2(0f, -10f);

            // The enemy is 1000 away, inside the 2000 range. The expected velocity differs from
            // the starting -10 by 100, the ship's speed over a one-second step.
            Run(ship, "DoNonFleetArtillery", 1f);

            Assert.Equal(new Vector2(0f, 90f), ship.Velocity);
        }

        [Fact]
        public void AttackRunStartsCloseToTheTarget()
        {
            var (ship, enemy) = Enemies(100f);
            ship.Radius = enemy.Radius = 50f;

            // The enemy is 100 away and both radii are 50, so the run starts and its timer
            // advances by the one second elapsed.
            Run(ship, "DoAttackRun", 1f);

            Assert.True(Host.Get<bool>(ship.GetAI(), "AttackRunStarted"));
            Assert.Equal(1f, Host.Get<float>(ship.GetAI(), "runTimer"));
        }

        [Fact]
        public void HoldPositionStopsAShipMovingAlongItsHeading()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.Velocity = new Vector2(0f, -50f);

            // The ship is moving toward the enemy along its heading, and holding position is
            // expected to bring it to rest.
            Run(ship, "DoHoldPositionCombat", 1f);

            Assert.Equal(Vector2.Zero, ship.Velocity);
        }

        [Fact]
        public void AssaultShipSendsItsTroopShipsToBoardAStrongerTroopTarget()
        {
            var (ship, enemy) = Enemies(1000f);
            enemy.Role = "frigate";
            enemy.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Powered = true, InstalledWeapon = new Weapon { DamageAmount = 10f, fireDelay = 1f, Range = 1000f } } });
            enemy.MechanicalBoardingDefense = 2f;
            ship.TroopList.Add(new Troop { Strength = 10f });
            Ship troopShip = NewShip(ship.loyalty);
            troopShip.Role = "troop";
            ShipModule bay = Module(ship);
            bay.SetHangarShip(troopShip);
            ship.Hangars.Add(bay);

            // The ship's troop of strength 10 outweighs the enemy's boarding defense of 2, so the
            // hangar's troop ship is sent to escort the enemy.
            Run(ship, "DoAssaultShipCombat", 1f);

            Assert.Same(enemy, troopShip.GetAI().EscortTarget);
        }

        [Fact]
        public void EvadeTurnsAwayFromTheEnemy()
        {
            var (ship, enemy) = Enemies(1000f);
            enemy.Center = new Vector2(1000f, 0f);
            ship.GetAI().NearbyShips.Add(new ShipWeight { ship = enemy });

            // The enemy is at +x. Over 0.5 seconds at 1 radian per second, the ship is expected to
            // turn 0.5 radians the other way.
            Run(ship, "DoEvadeCombat", 0.5f);

            Assert.Equal(-0.5f, ship.Rotation, 4);
            Assert.True(ship.isTurning);
        }

        [Fact]
        public void CombatInTheOrbitRightStanceCirclesTheTarget()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.GetAI().CombatState = CombatState.OrbitRight;

            // Orbiting right around an enemy 1000 ahead is expected to give an orbit point at (0,
            // -2500), 1500 beyond the enemy, and to mark the ship in combat.
            Run(ship, "DoCombat", 1f);

            Assert.Equal(AIState.Combat, ship.GetAI().State);
            Assert.True(ship.InCombat);
            Vector2 orbitPos = Host.Get<Vector2>(ship.GetAI(), "OrbitPos");
            Assert.Equal(0f, orbitPos.X, 3);
            Assert.Equal(-2500f, orbitPos.Y, 3);
        }

        [Fact]
        public void CombatInASystemSendsTheAssaultShipsToTheEnemyPlanet()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.system = new SolarSystem();
            Planet planet = NewPlanet(0f, 5000f);
            planet.Owner = enemy.loyalty;
            ship.system.PlanetList.Add(planet);
            ship.TroopList.Add(new Troop { Owner = ship.loyalty });
            Ship troopShip = NewShip(ship.loyalty);
            ShipModule bay = Module(ship);
            bay.IsTroopBay = true;
            bay.SetHangarShip(troopShip);
            ship.Hangars.Add(bay);

            // The enemy's planet lies in the ship's system, so the troop bay's ship is ordered
            // into orbit there with a single InvadeOrbital order.
            Run(ship, "DoCombat", 1f);

            Assert.Same(planet, troopShip.GetAI().OrbitTarget);
            Assert.Equal(Plan.InvadeOrbital, Assert.Single(troopShip.GetAI().OrderQueue).Plan);
        }

        [Fact]
        public void FiringOnScreenAimsAtAnInternalModuleOfTheTarget()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.InFrustum = true;
            ship.Weapons[0].Range = 2000f;
            ship.Weapons[0].moduleAttachedTo.Powered = true;
            ship.Weapons[0].moduleAttachedTo.FieldOfFire = 90f;
            ShipModule inner = Module(enemy);
            enemy.ModuleSlotList.Add(new ModuleSlot { module = inner, Restrictions = Restrictions.I });

            Run(ship, "FireOnTarget", 1f);

            Assert.Same(inner, Host.Get<GameplayObject>(ship.GetAI(), "fireTarget"));
        }

        [Fact]
        public void FiringOffScreenDamagesTheFirstPoweredShield()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.Ordinance = 100f;
            var w = new Weapon { Owner = ship, fireDelay = 2f, DamageAmount = 7f, OrdinanceRequiredToFire = 5f, isBeam = true, SalvoCount = 2, explodes = true };
            enemy.shield_power = 10f;
            enemy.ExternalSlots.Add(new ModuleSlot { module = Module(enemy) });
            ShipModule down = Module(enemy), up = Module(enemy);
            up.shield_power = 5f;
            enemy.Shields.AddRange(new[] { down, up });

            // Off screen, the shield with power is expected to take the hit, ending at -630
            // health, while the unpowered one stays at 0. One shot costs 5 of the 100 ordnance,
            // and the next shot waits the 2-second fire delay.
            Run(ship, "FireOnTargetNonVisible", w, enemy);

            Assert.Equal(-630f, up.Health);
            Assert.Equal(0f, down.Health);
            Assert.Equal(95f, ship.Ordinance);
            Assert.Equal(2f, w.timeToNextFire);
        }

        [Fact]
        public void ScanPrefersTheWeightedTargetAmongTheEnemies()
        {
            var (ship, small) = Enemies(1000f);
            ship.GetAI().Target = null;
            Ship large = NewShip(small.loyalty, 0f, 1000f);
            small.Size = 20;
            large.Size = 150;
            ship.GetAI().CombatAI.LargeAttackWeight = 3f;
            // The projectile and the scanning ship itself are not counted as potential targets, so
            // only the two enemy ships remain.
            UniverseScreen.ShipSpatialManager.CollidableObjects.AddRange(new GameplayObject[] { ship, small, large, new Projectile() });
            try
            {
                // A LargeAttackWeight of 3 makes the size 150 ship the pick over the size 20 one.
                // The scanning ship lists itself among the friendlies nearby.
                var target = ship.GetAI().ScanForCombatTargets(ship.Center, 30000f);

                Assert.Same(large, target);
                Assert.Equal(2, ship.GetAI().PotentialTargets.Count);
                Assert.Contains(ship, ship.GetAI().FriendliesNearby);
            }
            finally
            {
                // The spatial manager is shared, so its objects are cleared even when an assertion
                // fails.
                UniverseScreen.ShipSpatialManager.CollidableObjects.Clear();
            }
        }

        [Fact]
        public void ScanAtSublightSendsAShuttleToAFriendLowOnOrdnance()
        {
            Empire e = NewEmpire("A");
            Ship carrier = NewShip(e), friend = NewShip(e, 0f, 1000f);
            carrier.Ordinance = 100f;
            ShipModule bay = Module(carrier);
            bay.IsSupplyBay = bay.Active = true;
            carrier.Hangars.Add(bay);
            friend.OrdinanceMax = 100f;
            UniverseScreen.ShipSpatialManager.CollidableObjects.AddRange(new[] { carrier, friend });
            try
            {
                // The friend has no ordnance against a maximum of 100. The supply bay launches a
                // shuttle escorting it, and 50 of the carrier's 100 ordnance goes with the
                // shuttle.
                carrier.GetAI().ScanForCombatTargets(carrier.Center, 30000f);

                Assert.Same(friend, bay.GetHangarShip().GetAI().EscortTarget);
                Assert.Equal(50f, carrier.Ordinance);
            }
            finally
            {
                UniverseScreen.ShipSpatialManager.CollidableObjects.Clear();
            }
        }

        [Fact]
        public void CombatStatusTakesTheEnemyAsTargetAndQueuesCombat()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.GetAI().Target = null;
            ship.GetAI().OrderQueue.AddLast(Goal(Plan.MoveToWithin1000));
            UniverseScreen.ShipSpatialManager.CollidableObjects.AddRange(new[] { ship, enemy });
            try
            {
                // The enemy in the scan becomes the target. A 15-second combat timer starts, and
                // DoCombat goes ahead of the pending move order.
                Run(ship, "SetCombatStatus", 1f);

                Assert.Same(enemy, ship.GetAI().Target);
                Assert.True(ship.InCombat);
                Assert.Equal(15f, ship.InCombatTimer);
                Assert.Equal(Plan.DoCombat, ship.GetAI().OrderQueue.First.Value.Plan);
                Assert.Equal(AIState.Combat, ship.GetAI().State);
            }
            finally
            {
                UniverseScreen.ShipSpatialManager.CollidableObjects.Clear();
            }
        }

        [Fact]
        public void CombatStatusKeepsAFreighterOutOfCombat()
        {
            var (ship, enemy) = Enemies(1000f);
            ship.GetAI().Target = null;
            ship.Role = "freighter";
            ship.CargoSpace_Max = 10f;
            ship.InCombat = true;
            UniverseScreen.ShipSpatialManager.CollidableObjects.AddRange(new[] { ship, enemy });
            try
            {
                // A freighter with cargo space still takes the enemy as its target. It is not
                // marked in combat and gets no combat order.
                Run(ship, "SetCombatStatus", 1f);

                Assert.Same(enemy, ship.GetAI().Target);
                Assert.False(ship.InCombat);
                Assert.Empty(ship.GetAI().OrderQueue);
            }
            finally
            {
                UniverseScreen.ShipSpatialManager.CollidableObjects.Clear();
            }
        }
    }
}
