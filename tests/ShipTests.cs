/*
 * Tests the game's own Ship class after Host.Start applies the mod's redirects, covering stat
 * rebuilding, maintenance cost and star drive start. Fixtures build bare ships with a fresh
 * Empire. Private fields such as TetheredTo, MaxGoodStorageDict, Jump and the FTL state are read
 * or written through Host reflection. Maintenance tests change the static Settings.Default, so the
 * raised-settings test restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class ShipTests
    {
        /// <summary>
        /// Every ship built here gets a fresh Empire as loyalty, and its name defaults to empty.
        /// </summary>
        private static Ship OfRole(string role, string name = "") => new Ship { Role = role, Name = name, loyalty = new Empire() };

        /// <summary>
        /// Builds a station named Shipyard tethered to a planet holding five shipyards under fresh
        /// Guid keys. TetheredTo is private, so Host.Set writes it.
        /// </summary>
        private static Ship ShipyardAmongFive()
        {
            var planet = new Planet();
            for (int i = 0; i < 5; i++)
                planet.Shipyards[Guid.NewGuid()] = new Ship { Name = "Shipyard" };
            Ship yard = OfRole("station", "Shipyard");
            Host.Set(yard, "TetheredTo", planet);
            return yard;
        }

        [Fact]
        public void InitializeStatusRebuildsStatsAndFillsTroopBaysWithUnlockedTroops()
        {
            Host.Start();
            // Clearing the shared troop table leaves the two troops below as the only candidates.
            ResourceManager.TroopsDict.Clear();
            ResourceManager.TroopsDict["Rifles"] = new Troop { Name = "Rifles", SoftAttack = 10, HardAttack = 1 };
            ResourceManager.TroopsDict["Tanks"] = new Troop { Name = "Tanks", SoftAttack = 1, HardAttack = 10 };
            ResourceManager.GoodsDict["Food"] = new Good();
            var empire = new Empire();
            empire.data.FuelCellModifier = 0.5f;
            empire.GetTrDict()["Rifles"] = true;
            empire.GetTrDict()["Tanks"] = true;
            var ship = new Ship { loyalty = empire };
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Mass = 30, thrust = 600, PowerStoreMax = 100, ModuleType = ShipModuleType.PowerStore, SensorRange = 5000 } });
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Mass = 20, shield_power_max = 40, SensorRange = 8000, ResourceStored = "Food", ResourceStorageAmount = 25 } });
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Mass = 10, ModuleType = ShipModuleType.Hangar, IsTroopBay = true, TroopsSupplied = 3, TroopCapacity = 4 } });
            var storage = Host.Get<Dictionary<string, float>>(ship, "MaxGoodStorageDict");
            // Zeroing Food first lets the assertion show that InitializeStatus fills it from the
            // module's 25.
            storage["Food"] = 0f;

            ship.InitializeStatus();

            // Mass sums 30, 20 and 10, and the asserted top speed of 10 is 600 thrust over that
            // 60.
            Assert.Equal(60f, ship.ShipMass);
            Assert.Equal(10f, ship.velocityMaximum);
            // 150 is the single 100-point store raised by half, the fuel cell modifier set above.
            Assert.Equal(150f, ship.PowerStoreMax);
            Assert.Equal(40f, ship.shield_max);
            // Sensor range takes the larger of 5000 and 8000, not their sum.
            Assert.Equal(8000f, ship.SensorRange);
            Assert.Equal(4, ship.TroopCapacity);
            Assert.Equal(25f, storage["Food"]);
            // Up to one troop a bay: the weakest soft attacker; beyond that, the best soft attacker once tanks fill half the bays.
            Assert.Equal(new[] { "Tanks", "Tanks", "Rifles" }, ship.TroopList.Select(t => t.Name));
        }

        [Fact]
        public void MaintenanceAtDefaultSettingsGoesByRoleAndShipyardsBeyondTwo()
        {
            Host.Start();
            // At the default limit of two, three of the five tethered shipyards lie beyond it.
            Settings.Default.ShipYardExploit = 2;
            Settings.Default.OptionIncreaseShipMaintenance = 1m;
            Ship freighter = OfRole("freighter");
            freighter.Size = 120;
            Ship decloaking = OfRole("cruiser");
            decloaking.isDecloaking = true;

            Assert.Equal(0.4f, freighter.GetMaintCost());
            Assert.Equal(2.5f, decloaking.GetMaintCost());
            Assert.Equal(18f, ShipyardAmongFive().GetMaintCost());
        }

        [Fact]
        public void RaisedSettingsCountShipyardsBeyondTheNewLimitAndRaiseTheCostOutsideBorders()
        {
            Host.Start();
            // A limit of four leaves one of the five shipyards beyond it, and the expected
            // shipyard cost falls from 18 to 12.
            Settings.Default.ShipYardExploit = 4;
            Settings.Default.OptionIncreaseShipMaintenance = 2m;
            // Settings.Default is shared static state, so the finally block restores the defaults
            // even when an assertion fails.
            try
            {
                Ship inBorders = OfRole("cruiser");
                inBorders.inborders = true;
                Ship decloaking = OfRole("cruiser");
                decloaking.isDecloaking = true;

                Assert.Equal(5f, OfRole("cruiser").GetMaintCost());
                Assert.Equal(2.5f, inBorders.GetMaintCost());
                Assert.Equal(10f, decloaking.GetMaintCost());
                Assert.Equal(12f, ShipyardAmongFive().GetMaintCost());
            }
            finally
            {
                Settings.Default.ShipYardExploit = 2;
                Settings.Default.OptionIncreaseShipMaintenance = 1m;
            }
        }

        [Fact]
        public void EngageStarDriveSpoolsWithTheStartCueAndFtlSpeedComesFromTheDrives()
        {
            Host.Start();
            Ship.universeScreen = new UniverseScreen();
            var ship = new Ship { loyalty = new Empire(), Size = 30, IsWarpCapable = true, PowerCurrent = 50f, PowerStoreMax = 100f };

            ship.EngageStarDrive();

            Assert.True(ship.isSpooling);
            Cue jump = Host.Get<Cue>(ship, "Jump");
            Assert.Equal("sd_warp_start_small", jump.Name);
            Assert.True(jump.IsPlaying);

            ship.loyalty.data.FTLBonus = 0.5f;
            ship.WarpThrust = 1000f;
            ship.Mass = 100f;
            ship.WarpMassCapacity = 200f;
            // FTLCount and FTLSpeed are private, so Host.Set writes them directly.
            Host.Set(ship, "FTLCount", 2);
            Host.Set(ship, "FTLSpeed", 30000f);
            Assert.Equal(22500f, ship.GetFTLSpeed());
        }
    }
}
