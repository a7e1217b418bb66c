/*
 * Tests for exploration events and their outcomes. Each outcome is triggered directly against an
 * empire, through the galaxy event roller, or through troops landing on an event building. The
 * helpers register empires in the static EmpireList and build planets with 35 grid tiles at a
 * fixed position. Static lists that other code reads, such as UniverseScreen.SolarSystemList, are
 * cleared after use so later tests start empty.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class ExplorationEventTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own event with
        /// an empty PotentialOutcomes list.
        /// </summary>
        private readonly ExplorationEvent evt = new ExplorationEvent();

        /// <summary>
        /// Adding the empire to EmpireList lets outcome code find it by name. "The Remnant" is
        /// looked up this way when fleets and troops spawn.
        /// </summary>
        private static Empire Empire(string name)
        {
            var empire = new Empire(new EmpireData { Traits = { Name = name } }, false);
            EmpireManager.EmpireList.Add(empire);
            return empire;
        }

        private static Planet Planet(bool habitable, Empire owner)
        {
            var planet = new Planet { habitable = habitable, Owner = owner, Position = new Vector2(5f, 7f) };
            // There are 35 tiles, so a building placed in the middle lands at index 17, as the
            // remnant test checks.
            planet.TilesList.AddRange(Enumerable.Range(0, 35).Select(i => new PlanetGridSquare()));
            return planet;
        }

        public ExplorationEventTests()
        {
            Host.Start();
            // Clears empires left over from earlier tests, because the helper only ever adds to
            // the list.
            EmpireManager.EmpireList.Clear();
        }

        [Fact]
        public void OutcomeFlagsSecretTechsAndUnlocksTheTech()
        {
            Empire empire = Empire("Player");
            foreach (string uid in new[] { "Secret", "Stealth", "Lasers" })
                empire.GetTDict()[uid] = new TechEntry { UID = uid };
            ResourceManager.TechTree["Lasers"] = new Technology { UID = "Lasers" };
            var outcome = new Outcome { SecretTechDiscovered = "Stealth", UnlockTech = "Lasers" };

            evt.TriggerOutcome(empire, outcome);
            Assert.True(empire.GetTDict()["Secret"].Discovered && empire.GetTDict()["Stealth"].Discovered);
            Assert.True(empire.GetTDict()["Lasers"].Unlocked);
            Assert.False(outcome.WeHadIt);

            evt.TriggerOutcome(empire, outcome);
            Assert.True(outcome.WeHadIt);
        }

        [Fact]
        public void OutcomeGrantsAnUndiscoveredArtifactWithBonusesScaledBySpiritual()
        {
            Empire empire = Empire("Player");
            empire.data.Traits.Spiritual = 0.5f;
            Planet owned = Planet(true, empire);
            empire.GetPlanets().Add(owned);
            var artifact = new Artifact { Name = "Orb", DiplomacyMod = 0.1f, FertilityMod = 0.2f };
            ResourceManager.ArtifactsDict.Clear();
            ResourceManager.ArtifactsDict["Old"] = new Artifact { Name = "Old", Discovered = true, ResearchMod = 1f };
            ResourceManager.ArtifactsDict["Orb"] = artifact;

            evt.TriggerOutcome(empire, new Outcome { GrantArtifact = true });

            Assert.Same(artifact, Assert.Single(empire.data.OwnedArtifacts));
            Assert.True(artifact.Discovered);
            Assert.Equal(0.15f, empire.data.Traits.DiplomacyMod, 5);
            Assert.Equal(0.2f, empire.data.EmpireFertilityBonus, 5);
            Assert.Equal(0.3f, owned.Fertility, 5);
            Assert.Equal(0f, empire.data.Traits.ResearchMod);
        }

        [Fact]
        public void OutcomeAddsMoneyScienceAndIndustry()
        {
            Empire empire = Empire("Player");
            empire.Money = 10f;

            // Money is added to the 10 already held (10 + 100 = 110). The science and industry
            // bonuses land in ResearchMod and ProductionMod.
            evt.TriggerOutcome(empire, new Outcome { MoneyGranted = 100, ScienceBonus = 0.1f, IndustryBonus = 0.2f });

            Assert.Equal(110f, empire.Money);
            Assert.Equal(0.1f, empire.data.Traits.ResearchMod);
            Assert.Equal(0.2f, empire.data.Traits.ProductionMod);
        }

        [Fact]
        public void OutcomePutsABuildingRemnantTroopsAndShipsOnAnUnownedHabitablePlanet()
        {
            Empire player = Empire("Player");
            Empire("Unknown");
            Empire remnant = Empire("The Remnant");
            Planet target = Planet(true, null);
            var system = new SolarSystem { PlanetList = { Planet(true, player), Planet(false, null), target } };
            UniverseScreen.SolarSystemList.Clear();
            UniverseScreen.SolarSystemList.Add(system);
            ResourceManager.BuildingsDict["Ruins"] = new Building { Name = "Ruins" };
            ResourceManager.TroopsDict["Drone"] = new Troop { Name = "Drone" };
            var outcome = new Outcome
            {
                SelectRandomPlanet = true,
                SpawnBuildingOnPlanet = "Ruins",
                TroopsToSpawn = { "Drone" },
                SpawnFleetInOrbitOfPlanet = "The Remnant",
                RemnantShipsToSpawn = { "Guardian" }
            };

            evt.TriggerOutcome(player, outcome);
            // The static system list is cleared straight after the trigger, so the second trigger
            // finds no planet at all.
            UniverseScreen.SolarSystemList.Clear();

            Assert.Same(target, outcome.GetPlanet());
            Assert.Equal("Ruins", target.TilesList[17].building.Name);
            Assert.Same(target.TilesList[17].building, Assert.Single(target.BuildingList));
            Assert.Same(remnant, Assert.Single(target.TroopsHere).Owner);
            Ship guardian = Assert.Single(remnant.GetShips());
            Assert.Equal(AIState.Exterminate, guardian.GetAI().DefaultAIState);
            Assert.Equal(target.Position, guardian.Position);

            evt.TriggerOutcome(player, outcome);
            // A trigger that finds no matching planet clears the planet stored on the outcome from
            // the earlier run.
            Assert.Null(outcome.GetPlanet());
        }

        [Fact]
        public void GalaxyEventRolledAgainWithNoMatchingPlanetDropsTheEarlierPick()
        {
            Empire player = Empire("Player");
            Empire remnant = Empire("The Remnant");
            Planet target = Planet(true, null);
            UniverseScreen.SolarSystemList.Clear();
            UniverseScreen.SolarSystemList.Add(new SolarSystem { PlanetList = { target } });
            var outcome = new Outcome { Chance = 1000, DescriptionText = "planetHabitableOnly planetUnownedOnly", SelectRandomPlanet = true, SpawnFleetInOrbitOfPlanet = "The Remnant", RemnantShipsToSpawn = { "Guardian" } };
            evt.PotentialOutcomes.Add(outcome);
            var events = new Mods.GremlinExplorationEvent();

            events.GremlinEvents(new UniverseScreen(), evt);
            // Giving the target an owner leaves no matching planet for the second roll. The
            // earlier pick is dropped, and no second guardian spawns.
            target.Owner = player;
            events.GremlinEvents(new UniverseScreen(), evt);
            UniverseScreen.SolarSystemList.Clear();

            Assert.Null(outcome.GetPlanet());
            Assert.Single(remnant.GetShips());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TroopsOnAnEventBuildingRollAnOutcomeReplaceTheBuildingAndPopUpForThePlayerOnly(bool byPlayer)
        {
            Empire player = Empire("Player");
            Empire triggerer = byPlayer ? player : Empire("Other");
            var screens = new ScreenManager();
            var universe = new UniverseScreen();
            screens.AddScreen(universe);
            Planet planet = Planet(true, null);
            var tile = new PlanetGridSquare { building = new Building { Name = "Ancient Ruins" } };
            planet.BuildingList.Add(tile.building);
            ResourceManager.BuildingsDict["Crater"] = new Building { Name = "Crater" };
            ResourceManager.TroopsDict["Marine"] = new Troop { Name = "Marine" };
            evt.PotentialOutcomes.Add(new Outcome { Chance = 100, RemoveTrigger = true, ReplaceWith = "Crater", MoneyGranted = 10, TroopsGranted = { "Marine" } });

            evt.TriggerPlanetEvent(planet, triggerer, tile, player, universe);

            Assert.Equal("Crater", tile.building.Name);
            Assert.Same(tile.building, Assert.Single(planet.BuildingList));
            Assert.Equal(10f, triggerer.Money);
            Assert.Same(triggerer, Assert.Single(planet.TroopsHere).Owner);
            Assert.Equal(byPlayer, screens.screens.OfType<EventPopup>().Any());
        }
    }
}
