/*
 * Exercises an empire's turn update, startup, tech unlocking, first contact and ship visibility
 * against hand-built game objects. Most tests create empires with NewEmpire and then a universe
 * with NewUniverse, which resets the static lists and dictionaries that tests share. Each test
 * then drives one Empire method and checks the state it leaves behind. Host reads and writes
 * empire members by name, so tests can seed and inspect values such as the GSAI, the update timer
 * and the unlock dictionaries. Turn runs one player turn and is called only after the universe and
 * its systems exist.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Mods;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class EmpireTests
    {
        /// <summary>
        /// Attaches a GSAI through Host rather than calling Initialize, which the Initialize test
        /// covers on its own.
        /// </summary>
        private static Empire NewEmpire(string name, bool player)
        {
            var empire = new Empire(new EmpireData { Traits = new RacialTrait { Name = name } }, player);
            Host.Set(empire, "GSAI", new GSAI(empire));
            return empire;
        }

        // The first empire is the player's; every empire knows of every other one.
        private static UniverseScreen NewUniverse(params Empire[] empires)
        {
            // Host.Start runs before any screen is made. The static lists below outlive a test, so
            // each is cleared before it is refilled; a leftover empire, system or snapshot would
            // change the counts that later tests assert.
            Host.Start();
            var universe = new UniverseScreen { PlayerLoyalty = empires[0].data.Traits.Name };
            new ScreenManager().AddScreen(universe);
            // All three static universeScreen fields point at the new screen, so empire, planet
            // and ship code all see this one.
            Empire.universeScreen = Planet.universeScreen = Ship.universeScreen = universe;
            EmpireManager.EmpireList.Clear();
            EmpireManager.EmpireList.AddRange(empires);
            UniverseScreen.SolarSystemList.Clear();
            StatTracker.SnapshotsDict.Clear();
            // The nested loops create n*(n-1) relationships, six for three empires, each keyed by
            // the other empire and built with its name.
            foreach (Empire us in empires)
                foreach (Empire them in empires.Where(e => e != us))
                    us.GetRelations()[them] = new Relationship(them.data.Traits.Name);
            return universe;
        }

        /// <summary>
        /// Records whether the player has explored the system and adds it to the static
        /// SolarSystemList that NewUniverse cleared.
        /// </summary>
        private static SolarSystem NewSystem(string name, Empire player, bool explored)
        {
            var system = new SolarSystem { Name = name };
            system.ExploredDict[player] = explored;
            UniverseScreen.SolarSystemList.Add(system);
            return system;
        }

        private static void Turn(Empire empire)
        {
            // The timer is set to 0.5, below the one second passed to Update, and the tests rely
            // on this to run a full turn on each call.
            Host.Set(empire, "UpdateTimer", 0.5f);
            empire.Update(1f);
        }

        [Fact]
        public void UpdateRunsThePlayersTurn()
        {
            Empire player = NewEmpire("Player", true), ai = NewEmpire("AI", false), pirates = NewEmpire("Pirates", false);
            pirates.isFaction = true;
            UniverseScreen universe = NewUniverse(player, ai, pirates);
            SolarSystem sol = NewSystem("Sol", player, true);
            NewSystem("Far", player, false);
            // Home supplies the 10 gross income that is taxed in the comment below and the 3000
            // population that the snapshot records.
            var home = new Planet { Owner = player, system = sol, GrossMoneyPT = 10, Fertility = 1, MineralRichness = 0.5f, Population = 3000, MaxPopulation = 3000 };
            home.BuildingList.Add(new Building { Cost = 40 });
            player.GetPlanets().Add(home);
            ai.GetPlanets().Add(new Planet { Owner = ai });
            player.Money = 100;
            player.data.Traits.TaxMod = 0.5f;
            player.data.CounterIntelligenceBudget = 10;
            player.data.ScoreAverage = 1;
            player.AutoFreighters = player.AutoExplore = true;
            player.GetRelations()[ai].Treaty_Trade = true;
            player.GetRelations()[ai].Treaty_Trade_TurnsExisted = 16;
            // The AI starts with a penetration of 5 into the player, and the player's
            // counter-intelligence budget of 10 is expected to bring it down to 4.
            ai.GetRelations()[player].IntelligencePenetration = 5;
            var freighter = new Ship { Role = "freighter", CargoSpace_Max = 10, loyalty = player };
            // The freighter carries the player's only weapon, 25 damage every 0.5 seconds, and the
            // asserted MilitaryScore of 50 equals 25 / 0.5.
            freighter.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Powered = true, Active = true, InstalledWeapon = new Weapon { DamageAmount = 25, fireDelay = 0.5f, Range = 1000 } } });
            var scout = new Ship { Role = "scout", loyalty = player };
            var raider = new Ship { loyalty = pirates };
            player.AddShip(freighter);
            player.AddShip(scout);
            sol.ShipList.Add(raider);
            universe.MasterShipList.AddRange(new[] { freighter, scout, raider });
            // The hostiles dictionary is marked initialized and Sol is marked free of hostiles, so
            // the pirate raider in Sol's ship list is expected to raise exactly one notice naming
            // Sol and the pirates.
            Host.Set(player, "InitialziedHostilesDict", true);
            Host.Get<Dictionary<SolarSystem, bool>>(player, "HostilesPresent")[sol] = false;

            Turn(player);

            // Taxes 10 * 1.5, a 16-turn trade treaty -3 + 4, upkeep 0.2 (small freighter) + 0.1 (scout), counter-intelligence 10.
            Assert.Equal(105.7f, player.Money);
            Assert.Equal(4f, ai.GetRelations()[player].IntelligencePenetration);
            Assert.Equal(6, player.TotalScore);
            Assert.Equal(50f, player.MilitaryScore);
            Assert.Equal(AIState.SystemTrader, freighter.GetAI().State);
            Assert.Equal(AIState.ExploreSector, scout.GetAI().State);
            Notification invaded = Assert.Single(universe.NotificationManager.NotificationList);
            Assert.Same(sol, invaded.ReferencedItem1);
            Assert.Same(pirates, invaded.RelevantEmpire);
            // The raider belongs to the pirates and is not in the set; the player's two ships,
            // sorted by role, are what the player knows.
            Assert.Equal(new[] { freighter, scout }, player.KnownShips.OrderBy(s => s.Role));
            // One turn moves the star date forward by 0.1. The snapshot is looked up by the date
            // formatted as "#.0", here "1000.1", and it holds the player's 2 ships and 3000
            // population.
            Assert.Equal(1000.1f, universe.StarDate);
            Snapshot snapshot = StatTracker.SnapshotsDict[universe.StarDate.ToString("#.0")][0];
            Assert.Equal(2, snapshot.ShipCount);
            Assert.Equal(3000f, snapshot.Population);
            // The 0.5 that Turn set has been replaced by 5 once the turn has run.
            Assert.Equal(5f, Host.Get<float>(player, "UpdateTimer"));
        }

        /// <summary>
        /// Runs three turns with the notification option on and with it off; Vega becomes explored
        /// only between the first and second turns.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThePlayerIsToldOnceOfEachNewlyExploredSystemWhenTheOptionIsOn(bool option)
        {
            Empire player = NewEmpire("Player", true), ai = NewEmpire("AI", false);
            UniverseScreen universe = NewUniverse(player, ai);
            ai.GetPlanets().Add(new Planet { Owner = ai });
            SolarSystem sol = NewSystem("Sol", player, true), vega = NewSystem("Vega", player, false);
            var home = new Planet { Owner = player, system = sol };
            home.ExploredDict[player] = true;
            sol.PlanetList.Add(home);
            player.GetPlanets().Add(home);
            var vegaOne = new Planet { Name = "Vega I", Type = "Barren" };
            vegaOne.ExploredDict[player] = true;
            vegaOne.BuildingList.Add(new Building { Name = "Spice", IsCommodity = true });
            vega.PlanetList.Add(vegaOne);
            // NotifiedSystem is static and keyed by system name, so it is cleared to keep names
            // from earlier runs out of the key check at the end.
            GremlinEmpire.NotifiedSystem.Clear();
            Settings.Default.OptionNotificationMod = option;
            try
            {
                Turn(player);
                vega.ExploredDict[player] = true;
                Turn(player);
                Turn(player);
            }
            finally
            {
                // Settings.Default is shared by every test, so the finally block resets the option
                // even when a turn throws.
                Settings.Default.OptionNotificationMod = false;
            }

            Assert.Equal(1000.3f, universe.StarDate);
            List<Notification> notices = universe.NotificationManager.NotificationList;
            if (option)
            {
                Notification notice = Assert.Single(notices);
                Assert.Same(vega, notice.ReferencedItem1);
                // The message lists the count of each planet type, here 1 Barren, and each
                // commodity building with its planet, here Spice on Vega I.
                Assert.Equal("Vega system explored.\n1 Barren\nSpice on Vega I", notice.Message);
                // Sol is recorded without a notice, and Vega's notice is not repeated on the third
                // turn, so one notice stands against two recorded names.
                Assert.Equal(new[] { "Sol", "Vega" }, GremlinEmpire.NotifiedSystem.Keys.OrderBy(k => k));
            }
            else
            {
                Assert.Empty(notices);
                Assert.Empty(GremlinEmpire.NotifiedSystem);
            }
        }

        [Fact]
        public void InitializeMakesTheFleetsAndTheUnlocksFromTheResources()
        {
            // The resource dictionaries are static and shared. They are cleared so that Initialize
            // sees only the two techs, two hulls, one troop, one building and two modules added
            // below.
            Host.Start();
            ResourceManager.TechTree.Clear();
            ResourceManager.HullsDict.Clear();
            ResourceManager.TroopsDict.Clear();
            ResourceManager.BuildingsDict.Clear();
            ResourceManager.ShipModulesDict.Clear();
            // Root has RootNode set and is expected to be unlocked by Initialize, with its full
            // cost as progress; Later has no such flag and stays locked.
            var root = new Technology { UID = "Root", Name = "Root", Cost = 100, RootNode = 1 };
            root.HullsUnlocked.Add(new Technology.UnlockedHull { Name = "Frigate" });
            root.ModulesUnlocked.Add(new Technology.UnlockedMod { ModuleUID = "Laser" });
            root.BuildingsUnlocked.Add(new Technology.UnlockedBuilding { Name = "Farm" });
            root.TroopsUnlocked.Add(new Technology.UnlockedTroop { Name = "Marine", Type = "Human" });
            ResourceManager.TechTree["Root"] = root;
            ResourceManager.TechTree["Later"] = new Technology { UID = "Later", Name = "Later", Cost = 200 };
            ResourceManager.HullsDict["Frigate"] = new ShipData { Hull = "Frigate" };
            ResourceManager.HullsDict["Cruiser"] = new ShipData { Hull = "Cruiser" };
            ResourceManager.TroopsDict["Marine"] = new Troop();
            ResourceManager.BuildingsDict["Farm"] = new Building();
            ResourceManager.ShipModulesDict["Laser"] = new ShipModule();
            // Farm is also a module UID, but no tech unlocks it as a module, so it must stay out
            // of UnlockedModulesDict while the Farm building is unlocked.
            ResourceManager.ShipModulesDict["Farm"] = new ShipModule();
            // The Marine troop is unlocked for type Human, which matches this empire's ShipType.
            var empire = new Empire(new EmpireData { Traits = new RacialTrait { ShipType = "Human" }, EconomicPersonality = new ETrait { Name = "Expansionist" } }, false);

            empire.Initialize();

            Assert.NotNull(Host.Get<GSAI>(empire, "GSAI"));
            // No weapon tag is set before Initialize, yet Cannon is expected afterwards; the
            // UnlockTech test sets that tag by hand instead.
            Assert.Contains("Cannon", empire.data.WeaponTags.Keys);
            var fleets = Host.Get<Dictionary<int, Fleet>>(empire, "FleetsDict");
            Assert.Equal(Enumerable.Range(1, 99), fleets.Keys);
            Assert.Equal("1st fleet", fleets[1].Name);
            Assert.Same(empire, fleets[99].Owner);
            Assert.True(empire.GetTDict()["Root"].Unlocked);
            Assert.Equal(100f * UniverseScreen.GamePaceStatic, empire.GetTDict()["Root"].Progress);
            Assert.False(empire.GetTDict()["Later"].Unlocked);
            // Every hull in HullsDict gets a key, and only the unlocked ones are true; modules and
            // buildings list only their unlocked entries.
            Assert.Equal(new Dictionary<string, bool> { ["Frigate"] = true, ["Cruiser"] = false }, Host.Get<Dictionary<string, bool>>(empire, "UnlockedHullsDict"));
            Assert.Equal(new Dictionary<string, bool> { ["Laser"] = true }, Host.Get<Dictionary<string, bool>>(empire, "UnlockedModulesDict"));
            Assert.Equal(new Dictionary<string, bool> { ["Farm"] = true }, Host.Get<Dictionary<string, bool>>(empire, "UnlockedBuildingsDict"));
            Assert.True(empire.WeCanBuildTroop("Marine"));
            // The shipped Content/EconomicResearchStrategy/Expansionist.xml, in its order.
            Assert.Equal(new[] { "ArmorTheory", "MissileTheory", "HeavyFighterHull" }, empire.getResStrat().TechPath.Select(tech => tech.id));
        }

        [Fact]
        public void UnlockTechUnlocksItsItemsAndAddsItsBonusesOnce()
        {
            Empire player = NewEmpire("Player", true);
            NewUniverse(player);
            var guns = new Technology { UID = "Guns", Name = "Guns", Cost = 50 };
            guns.HullsUnlocked.Add(new Technology.UnlockedHull { Name = "Frigate", ShipType = "Human" });
            // Saucer is for ShipType Alien and this empire is Human, so only Frigate ends up in
            // the hull dictionary.
            guns.HullsUnlocked.Add(new Technology.UnlockedHull { Name = "Saucer", ShipType = "Alien" });
            guns.ModulesUnlocked.Add(new Technology.UnlockedMod { ModuleUID = "Laser" });
            guns.BuildingsUnlocked.Add(new Technology.UnlockedBuilding { Name = "Farm" });
            // Type ALL lets the Marine be built whatever the empire's ShipType is.
            guns.TroopsUnlocked.Add(new Technology.UnlockedTroop { Name = "Marine", Type = "ALL" });
            guns.BonusUnlocked.Add(new Technology.UnlockedBonus { BonusType = "Weapon_Damage", Tags = { "Cannon" }, Bonus = 2 });
            guns.BonusUnlocked.Add(new Technology.UnlockedBonus { BonusType = "Weapon_ShieldDamage", Tags = { "Cannon" }, Bonus = 3 });
            guns.BonusUnlocked.Add(new Technology.UnlockedBonus { BonusType = "Weapon_ArmorDamage", Tags = { "Cannon" }, Bonus = 4 });
            // This bonus has a name but no BonusType, and it is expected to set TaxMod to 0.25.
            guns.BonusUnlocked.Add(new Technology.UnlockedBonus { Name = "Tax Bonus", Bonus = 0.25f });
            ResourceManager.TechTree.Clear();
            ResourceManager.TechTree["Guns"] = guns;
            player.GetTDict()["Guns"] = new TechEntry { UID = "Guns" };
            player.data.Traits.ShipType = "Human";
            player.data.WeaponTags["Cannon"] = new WeaponTagModifier();
            player.data.ResearchQueue.Add("Guns");

            player.UnlockTech("Guns");
            // The second call must change nothing: the cannon bonuses stay at 2, 3 and 4 rather
            // than doubling, and Range stays 0 because no bonus targets it.
            player.UnlockTech("Guns");

            // Progress equals Cost times GamePaceStatic, here 50 times the pace.
            Assert.Equal(50f * UniverseScreen.GamePaceStatic, player.GetTDict()["Guns"].Progress);
            Assert.Equal(new Dictionary<string, bool> { ["Frigate"] = true }, Host.Get<Dictionary<string, bool>>(player, "UnlockedHullsDict"));
            Assert.True(Host.Get<Dictionary<string, bool>>(player, "UnlockedModulesDict")["Laser"]);
            Assert.True(Host.Get<Dictionary<string, bool>>(player, "UnlockedBuildingsDict")["Farm"]);
            Assert.True(player.WeCanBuildTroop("Marine"));
            WeaponTagModifier cannon = player.data.WeaponTags["Cannon"];
            Assert.Equal(new[] { 2f, 3f, 4f, 0f }, new[] { cannon.Damage, cannon.ShieldDamage, cannon.ArmorDamage, cannon.Range });
            Assert.Equal(0.25f, player.data.Traits.TaxMod);
            // Unlocking removes Guns from the research queue.
            Assert.Empty(player.data.ResearchQueue);
        }

        [Fact]
        public void FirstContactMakesBothEmpiresKnownAndShowsThePlayerTheDiplomacyScreen()
        {
            Empire player = NewEmpire("Player", true), ai = NewEmpire("AI", false);
            UniverseScreen universe = NewUniverse(player, ai);
            player.data.Traits.DiplomacyMod = 0.25f;
            ai.data.Traits.DiplomacyMod = 0.5f;

            // The expected strengths match 100 times the other side's DiplomacyMod: the player
            // toward the AI is 100 x 0.5 = 50, and the AI toward the player is 100 x 0.25 = 25.
            player.DoFirstContact(ai);

            Assert.True(player.GetRelations()[ai].Known);
            Assert.True(ai.GetRelations()[player].Known);
            Assert.Equal(50f, player.GetRelations()[ai].Strength);
            Assert.Equal(25f, ai.GetRelations()[player].Strength);
            // The screen opened for the player is the last one added to the screen manager.
            var diplomacy = Assert.IsType<DiplomacyScreen>(universe.ScreenManager.screens.Last());
            Assert.Same(ai, diplomacy.Them);
            Assert.Equal("First Contact", diplomacy.Which);
        }

        [Fact]
        public void UpdateKnownShipsAddsTheShipsInThePlayersBordersAndSensorRange()
        {
            Empire player = NewEmpire("Player", true), enemy = NewEmpire("Enemy", false), ally = NewEmpire("Ally", false);
            UniverseScreen universe = NewUniverse(player, enemy, ally);
            player.GetRelations()[ally].Treaty_OpenBorders = true;
            ally.BorderNodes.Add(new Empire.InfluenceNode { Position = new Vector2(0, 9000), Radius = 1000 });
            player.GetRelations()[enemy].Known = true;
            // The enemy is known and at war, so seen is expected to set Sol's danger timer to 120
            // and get a threat-matrix pin keyed by its guid.
            player.GetRelations()[enemy].AtWar = true;
            var sol = new SolarSystem { Name = "Sol" };
            // Own, at 500, is inside the player's 1000-radius border at the origin. Seen, at 3000,
            // and far, at 9000, are outside that border, but seen is within the 5000-radius sensor
            // node keyed to Sol. Guest sits at the centre of the ally's border node.
            player.BorderNodes.Add(new Empire.InfluenceNode { Radius = 1000 });
            player.SensorNodes.Add(new Empire.InfluenceNode { Radius = 5000, KeyedObject = sol });
            var own = new Ship { loyalty = player, Center = new Vector2(500, 0) };
            var seen = new Ship { loyalty = enemy, Center = new Vector2(3000, 0), system = sol };
            var far = new Ship { loyalty = enemy, Center = new Vector2(9000, 0) };
            var guest = new Ship { loyalty = player, Center = new Vector2(0, 9000) };
            universe.MasterShipList.AddRange(new[] { own, seen, far, guest });

            player.UpdateKnownShips();

            Assert.Equal(3, player.KnownShips.Count);
            Assert.Contains(own, player.KnownShips);
            Assert.Contains(seen, player.KnownShips);
            // An ally's open borders count as ours.
            Assert.True(own.inborders && guest.inborders && own.inSensorRange && seen.inSensorRange);
            Assert.False(far.inSensorRange);
            Assert.Equal(120f, sol.DangerTimer);
            // Seen is the only ship of another empire expected in the borders list.
            Assert.Equal(new[] { seen }, Host.Get<List<Ship>>(player, "UnownedShipsInOurBorders"));
            Assert.Equal(new[] { seen.guid }, Host.Get<GSAI>(player, "GSAI").ThreatMatrix.Pins.Keys);
        }
    }
}
