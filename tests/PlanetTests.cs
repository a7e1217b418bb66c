/*
 * Exercises a Planet's turn update, its notifications, its governor, its production queue and its
 * bombing, each against a small hand-built world. Each test starts from OwnedPlanet. That helper
 * rebuilds the shared empire list and points Planet and Ship at one new UniverseScreen, so a test
 * relies on this static state being set up again before it runs. Tests that change process-wide
 * state, such as the notification setting or RandomMath.Random, put it back in a finally block so
 * later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class PlanetTests
    {
        // An owned planet of 2500 colonists on a 7 by 5 grid; the owner is the player unless named otherwise.
        private static Planet OwnedPlanet(string owner = "Player")
        {
            Host.Start();
            // Planet and Ship are both pointed at this one screen, and its player loyalty is
            // "Player", so an owner left at the default counts as the player.
            var universe = new UniverseScreen { PlayerLoyalty = "Player" };
            Planet.universeScreen = universe;
            Ship.universeScreen = universe;
            var empire = new Empire();
            empire.data.Traits.Name = owner;
            // Clearing the list first leaves exactly one empire, the new owner, in EmpireManager
            // for the test.
            EmpireManager.EmpireList.Clear();
            EmpireManager.EmpireList.Add(empire);
            var system = new SolarSystem();
            var planet = new Planet { Name = "Terra", Owner = empire, system = system, ParentSystem = system, Population = 2500f, MaxPopulation = 5000f, Fertility = 0.5f, MAX_STORAGE = 100f };
            // The planet starts with a capital building. Tests that need an empty building list
            // clear it themselves.
            planet.BuildingList.Add(new Building { Name = "Capital City" });
            // Tiles are added with x as the outer loop, so index i holds x = i / 5 and y = i % 5.
            // For example, index 10 is tile (2, 0) and index 1 is tile (0, 1).
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 5; y++)
                    planet.TilesList.Add(new PlanetGridSquare { x = x, y = y });
            system.PlanetList.Add(planet);
            empire.GetPlanets().Add(planet);
            return planet;
        }

        [Fact]
        public void UpdateOwnedPlanetHarvestsGrowsBuildsGovernsAndRegeneratesShields()
        {
            Planet planet = OwnedPlanet();
            planet.Owner.data.BaseReproductiveRate = 0.01f;
            planet.NetFoodPerTurn = 5f;
            planet.consumption = 2f;
            planet.FoodHere = 10f;
            planet.NetProductionPerTurn = 4f;
            planet.NetResearchPerTurn = 2f;
            planet.ConstructionQueue.Add(new QueueItem { isBuilding = true, Building = new Building { Name = "Mine" }, Cost = 100f });
            planet.GovernorOn = true;
            planet.colonyType = Planet.ColonyType.Industrial;
            planet.WorkerPercentage = 0.3f;
            planet.ShieldStrengthMax = 100f;
            planet.ShieldStrengthCurrent = 50f;

            // The expected numbers line up with the inputs: 13 food is 10 stored plus 5 net minus
            // 2 consumed, and 2525 colonists is 2500 grown by the 0.01 reproductive rate. The 4
            // production reaches the queued Mine, and the 2 research reaches the owner.
            planet.UpdateOwnedPlanet();

            Assert.Equal(13f, planet.FoodHere);
            Assert.Equal(2f, planet.Owner.Research);
            Assert.Equal(2525f, planet.Population);
            Assert.Equal(4f, planet.ConstructionQueue[0].productionTowards);
            Assert.Equal(3, planet.developmentLevel);
            Assert.Equal("Token 1771Token 1772", planet.Description);
            // With the governor on for an Industrial colony, the worker share is expected to rise
            // from 0.3 to 1.
            Assert.Equal(1f, planet.WorkerPercentage);
            Assert.Equal(Planet.GoodState.IMPORT, planet.ps);
            Assert.Equal(61f, planet.ShieldStrengthCurrent);
        }

        [Fact]
        public void NotProducingNoticeComesOnceAnEmptyQueueFollowsAQueueThatHeldAnItem()
        {
            Planet planet = OwnedPlanet();
            Settings.Default.OptionNotificationMod = true;
            List<Notification> notices = Planet.universeScreen.NotificationManager.NotificationList;
            // Settings.Default is shared by the whole process, so the finally block turns the
            // option back off even when an assertion fails.
            try
            {
                // An update with an empty queue that has never held an item raises no notice.
                planet.UpdateOwnedPlanet();
                Assert.Empty(notices);

                planet.ConstructionQueue.Add(new QueueItem { isBuilding = true, Building = new Building { Name = "Mine" }, Cost = 100f });
                planet.UpdateOwnedPlanet();
                Assert.Empty(notices);

                planet.ConstructionQueue.Clear();
                // After the queue empties, two updates still leave a single notice. The notice
                // follows the change from holding an item to empty, not each empty turn.
                planet.UpdateOwnedPlanet();
                planet.UpdateOwnedPlanet();
                Notification notice = Assert.Single(notices);
                Assert.Equal("Terra is not producing anything.", notice.Message);
                Assert.Same(planet, notice.ReferencedItem1);
            }
            finally
            {
                Settings.Default.OptionNotificationMod = false;
            }
        }

        [Fact]
        public void DoGoverningSetsMilitarySharesAndQueuesOutpostShipyardAndProductionBuilding()
        {
            // The owner here is "Rivals", not the screen's "Player" loyalty.
            Planet planet = OwnedPlanet("Rivals");
            planet.colonyType = Planet.ColonyType.Military;
            planet.FoodHere = 10f;
            planet.GrossMoneyPT = 5f;
            planet.Owner.GrossTaxes = 10f;
            planet.Owner.GetTDict()["Shipyards"] = new TechEntry { Unlocked = true };
            // With no buildings on the planet and Shipyards unlocked, the governor is expected to
            // queue an Outpost first and then a Shipyard.
            planet.BuildingList.Clear();
            ResourceManager.BuildingsDict["Outpost"] = new Building { Name = "Outpost" };
            ResourceManager.ShipsDict["Shipyard"] = new Ship { Name = "Shipyard", shipData = new ShipData { Name = "Shipyard" } };
            // Host.Get returns the planet's BuildingsCanBuild list, so candidates can be added to
            // it directly. Of Lab and Mine, only Mine, the one with flat production, is expected
            // in the queue.
            Host.Get<List<Building>>(planet, "BuildingsCanBuild").AddRange(new[]
            {
                new Building { Name = "Lab", Cost = 10f },
                new Building { Name = "Mine", Cost = 50f, PlusFlatProductionAmount = 1f, Maintenance = 0.5f }
            });

            planet.DoGoverning();

            // A Military colony is expected to put its whole workforce on production and leave
            // farming and research at zero.
            Assert.Equal(new[] { 0f, 1f, 0f }, new[] { planet.FarmerPercentage, planet.WorkerPercentage, planet.ResearcherPercentage });
            Assert.Equal(Planet.GoodState.IMPORT, planet.fs);
            Assert.Equal(new[] { "Outpost", "Shipyard", "Mine" }, planet.ConstructionQueue.Select(q => q.isShip ? q.sData.Name : q.Building.Name));
        }

        [Fact]
        public void ApplyProductiontoQueueFinishesItemsAndLandsTroopsOnFreeTiles()
        {
            Planet planet = OwnedPlanet();
            // Only the first two tiles stay: (0, 0) becomes the fort and (0, 1) stays free.
            planet.TilesList.RemoveRange(2, planet.TilesList.Count - 2);
            PlanetGridSquare fort = planet.TilesList[0], free = planet.TilesList[1];
            fort.building = new Building { Name = "Fort", CombatStrength = 5 };
            var site = new PlanetGridSquare();
            ResourceManager.BuildingsDict["Mine"] = new Building { Name = "Mine", MinusFertilityOnBuild = 0.2f };
            var goal = new Goal();
            planet.ConstructionQueue.Add(new QueueItem { isTroop = true, troop = new Troop { Name = "Marines" }, Cost = 10f, productionTowards = 8f, Goal = goal });
            planet.ConstructionQueue.Add(new QueueItem { isBuilding = true, Building = new Building { Name = "Mine" }, Cost = 20f, productionTowards = 20f, pgs = site });

            // Five production finishes the troop, which needs 2 more to reach its cost of 10, and
            // the Mine is already at its cost of 20. The 3 left over are expected in
            // ProductionHere.
            planet.ApplyProductiontoQueue(5f, 0);

            Assert.Empty(planet.ConstructionQueue);
            Assert.Equal(3f, planet.ProductionHere);
            Troop troop = Assert.Single(free.TroopsHere);
            Assert.Equal("Marines", troop.Name);
            Assert.Equal(new[] { troop }, planet.TroopsHere);
            Assert.Empty(fort.TroopsHere);
            Assert.Equal(1, goal.Step);
            // The placed building is the very template stored in ResourceManager. Its 0.2
            // fertility penalty takes the planet from 0.5 to 0.3.
            Assert.Same(ResourceManager.BuildingsDict["Mine"], site.building);
            Assert.Contains(site.building, planet.BuildingList);
            Assert.Equal(0.3f, planet.Fertility, 5);
            // The fort tile holds a building and the other tile now holds the troop, so no tile is
            // left for one more troop.
            Assert.False(planet.AssignTroopToTile(new Troop()));
        }

        [Fact]
        public void DropBombHitsTheShieldWhileItHoldsThenATileItsBuildingAndItsTroops()
        {
            Planet planet = OwnedPlanet();
            var bomber = new Empire();
            planet.Owner.GetRelations()[bomber] = new Relationship();
            ResourceManager.WeaponsDict["Bomb"] = new Weapon { BombPopulationKillPerHit = 0.5f, BombTroopDamage_Min = 5, BombTroopDamage_Max = 20, BombHardDamageMin = 5, BombHardDamageMax = 5 };
            var bomb = new Bomb { owner = bomber, WeaponName = "Bomb" };
            // The barracks is tile (0, 0), the first in the list. The mine sits at index 10, which
            // is tile (2, 0).
            PlanetGridSquare barracks = planet.TilesList.Single(t => t.x == 0 && t.y == 0), mine = planet.TilesList[10];
            var troop = new Troop { Strength = 3f };
            barracks.TroopsHere.Add(troop);
            planet.TroopsHere.Add(troop);
            mine.building = new Building { Name = "Mine", Strength = 5 };
            planet.BuildingList.Add(mine.building);
            planet.ShieldStrengthCurrent = 50f;
            // The shared generator is saved here so the finally block can put it back after the
            // fixed values below.
            Random random = RandomMath.Random;
            try
            {
                // While the shield holds, a hit takes it from 50 to 30 and sets a combat timer of
                // 10, and no colonists die.
                planet.DropBomb(bomb);
                Assert.Equal(30f, planet.ShieldStrengthCurrent);
                Assert.Equal(10f, planet.CombatTimer);
                Assert.Equal(2500f, planet.Population);

                planet.ShieldStrengthCurrent = 0f;
                // With the generator fixed at 0.99, the bomb is expected to strike the mine tile.
                // The building is destroyed, removed from BuildingList and the tile made
                // uninhabitable, while the barracks troop survives.
                RandomMath.Random = new FixedRandom(0.99);
                planet.DropBomb(bomb);
                Assert.Null(mine.building);
                Assert.False(mine.Habitable);
                Assert.Equal(new[] { "Capital City" }, planet.BuildingList.Select(b => b.Name));
                Assert.Same(troop, Assert.Single(barracks.TroopsHere));

                // With the generator fixed at 0.0, the bomb strikes the barracks, the first tile.
                // Its troop is removed from the tile and from the planet, and 1000 colonists die.
                RandomMath.Random = new FixedRandom(0.0);
                planet.DropBomb(bomb);
                Assert.Empty(barracks.TroopsHere);
                Assert.Empty(planet.TroopsHere);
                Assert.Equal(1500f, planet.Population);

                planet.ExploredDict[planet.Owner] = false;
                planet.Population = 400f;
                // A bomb on 400 colonists is expected to leave none, and the planet then has no
                // owner.
                planet.DropBomb(bomb);
                Assert.Equal(0f, planet.Population);
                Assert.Null(planet.Owner);
            }
            finally
            {
                RandomMath.Random = random;
            }
        }
    }
}
