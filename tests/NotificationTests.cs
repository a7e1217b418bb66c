/*
 * Tests for the notification manager, covering its sliding and pausing, timed and random events,
 * ship-style setup and mouse handling. The Manager helper resets the static timers, the event
 * table and the empire list, then registers the player and the two drone designs before building a
 * manager at a given star date. Notice and Event build notices and single-outcome events whose
 * money grants show which events ran. Static settings and the shared random source are restored in
 * finally blocks.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Mods;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// These fields are new for each test, because xUnit builds a new instance per test. Static
        /// state still carries over and is reset in Manager.
        /// </summary>
        private readonly ScreenManager screens = new ScreenManager();
        private readonly UniverseScreen universe = new UniverseScreen { PlayerLoyalty = "Player" };
        private readonly Empire player = new Empire(new EmpireData { Traits = { Name = "Player" } }, true);

        private NotificationManager Manager(float starDate)
        {
            Host.Start();
            // The timers are static, so they are zeroed or a previous test's values would suppress
            // or fire checks.
            GremlinNotificationManager.Timer = 0;
            GremlinNotificationManager.FastTimer = 0;
            ResourceManager.EventsDict.Clear();
            ResourceManager.ShipsDict["Heavy Drone"] = new Ship();
            ResourceManager.ShipsDict["Xeno Fighter"] = new Ship();
            EmpireManager.EmpireList.Clear();
            EmpireManager.EmpireList.Add(player);
            universe.StarDate = starDate;
            screens.AddScreen(universe);
            return new NotificationManager(screens, universe);
        }

        private static ExplorationEvent Event(int money)
        {
            var evt = new ExplorationEvent();
            evt.PotentialOutcomes.Add(new Outcome { MoneyGranted = money });
            return evt;
        }

        private static Notification Notice(string action, int y, int slot) => new Notification
        {
            Action = action,
            ReferencedItem1 = action == "LoadEvent" ? Event(40) : null,
            ClickRect = new Rectangle(0, y, 64, 64),
            DestinationRect = new Rectangle(0, slot, 64, 64)
        };

        /// <summary>
        /// A left click has the left button pressed in the last state and released in the current
        /// one. A right click has the right button pressed in the current state.
        /// </summary>
        private static InputState Click(bool left, int y) => new InputState
        {
            LastMouseState = new MouseState(10, y, 0, left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released),
            CurrentMouseState = new MouseState(10, y, 0, ButtonState.Released, left ? ButtonState.Released : ButtonState.Pressed)
        };

        [Fact]
        public void UpdateSlidesNoticesIntoTheirSlots()
        {
            NotificationManager manager = Manager(1000f);
            Notification notice = Notice(null, 0, 530);
            manager.NotificationList.Add(notice);

            // After half a second the notice is expected part way, at Y 82, and after a second
            // half-second at its slot, at Y 530.
            manager.Update(0.5f);
            Assert.Equal(82, notice.ClickRect.Y);
            manager.Update(0.5f);
            Assert.Equal(530, notice.ClickRect.Y);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpdatePausesOnceANoticeReachesItsSlotWithThePauseOption(bool pauseOption)
        {
            NotificationManager manager = Manager(1000f);
            universe.Paused = false;
            universe.viewState = UniverseScreen.UnivScreenState.SectorView;
            manager.NotificationList.Add(Notice(null, 0, 530));
            Settings.Default.OptionNotificationMod = true;
            Settings.Default.OptionNotificationModPause = pauseOption;
            try
            {
                // After 0.1 seconds the notice has not reached its slot, so nothing pauses. After
                // one more second it has, and the universe pauses only with the pause option.
                manager.Update(0.1f);
                Assert.False(universe.Paused);
                manager.Update(1f);
                Assert.Equal(pauseOption, universe.Paused);
            }
            finally
            {
                Settings.Default.OptionNotificationMod = false;
                Settings.Default.OptionNotificationModPause = false;
            }
        }

        [Fact]
        public void UpdateRunsTheStarDateEventOnceAndTheRandomEventOnEachFastCheck()
        {
            NotificationManager manager = Manager(1012.5f);
            ResourceManager.EventsDict["1012"] = Event(100);
            ResourceManager.EventsDict["RandomEvent"] = Event(1);

            manager.Update(0f);
            Assert.Equal(101f, player.Money);
            Assert.Equal(2, screens.screens.OfType<EventPopup>().Count());

            universe.StarDate = 1012.75f;
            manager.Update(0f);
            Assert.Equal(102f, player.Money);
        }

        [Fact]
        public void FirstUpdateOfEachManagerGivesTheDronesTheRemnantStyle()
        {
            NotificationManager first = Manager(1001f);
            first.Update(0f);
            Assert.Equal("Remnant", ResourceManager.ShipsDict["Heavy Drone"].shipData.ShipStyle);
            Assert.Equal("Remnant", ResourceManager.ShipsDict["Xeno Fighter"].shipData.ShipStyle);

            ResourceManager.ShipsDict["Xeno Fighter"].shipData.ShipStyle = "Xeno";
            // The same manager does not reapply the style on later updates, but a new manager does
            // on its first update.
            first.Update(0f);
            Assert.Equal("Xeno", ResourceManager.ShipsDict["Xeno Fighter"].shipData.ShipStyle);
            new NotificationManager(screens, universe).Update(0f);
            Assert.Equal("Remnant", ResourceManager.ShipsDict["Xeno Fighter"].shipData.ShipStyle);
        }

        [Fact]
        public void ASecondGameInTheSessionStartsItsOwnTimers()
        {
            // Runs one game at star date 1500. The new manager at 1000 is still expected to run
            // GameStart and the random event, giving 50 + 1 = 51.
            Manager(1500f).Update(0f);
            ResourceManager.EventsDict["GameStart"] = Event(50);
            ResourceManager.EventsDict["RandomEvent"] = Event(1);
            universe.StarDate = 1000f;

            new NotificationManager(screens, universe).Update(0f);

            Assert.Equal(51f, player.Money);
        }

        [Fact]
        public void PiratesRaidTheWeakestLivingEmpireNeverThemselvesOrTheDefeated()
        {
            Manager(1000f);
            var corsairs = new Empire(new EmpireData { Traits = { Name = "Corsairs" } }, false);
            // The corsairs and a defeated empire are placed ahead of the player, so the player is
            // the only empire left to raid.
            EmpireManager.EmpireList.InsertRange(0, new[] { corsairs, new Empire(new EmpireData { Defeated = true }, false) });
            var barren = new Planet();
            player.GetOwnedSystems().Add(new SolarSystem { PlanetList = { barren } });
            System.Random random = RandomMath.Random;
            // RandomMath.Random is shared, so a fixed roll of 0.05 is set for this call only and
            // the original is put back in finally.
            RandomMath.Random = new FixedRandom(0.05);
            try
            {
                new GremlinNotificationManager(screens, universe).DoRandomEvents();
            }
            finally
            {
                RandomMath.Random = random;
            }

            // The corsairs get a base and a gunship, and the base is tethered to the player's only
            // planet.
            Assert.Equal(new[] { "Corsair Asteroid Base", "Captured Gunship" }, corsairs.GetShips().Select(s => s.Name));
            Assert.Same(barren, corsairs.GetShips()[0].GetTether());
        }

        [Fact]
        public void StarDate1000RunsGameStartAndRaisesCapitalsWithStartingRichness()
        {
            NotificationManager manager = Manager(1000f);
            ResourceManager.EventsDict["GameStart"] = Event(50);
            // With the option on, the capital's richness goes from 0.5 to 2. A planet without
            // "Capital City" keeps 0.5.
            var capital = new Planet { MineralRichness = 0.5f, BuildingList = { new Building { Name = "Capital City" } } };
            var colony = new Planet { MineralRichness = 0.5f, BuildingList = { new Building { Name = "Mine" } } };
            player.GetPlanets().AddRange(new[] { capital, colony });
            Settings.Default.OptionStartingRichness = true;
            try
            {
                manager.Update(0f);
            }
            finally
            {
                Settings.Default.OptionStartingRichness = false;
            }

            Assert.Equal(50f, player.Money);
            Assert.Single(screens.screens.OfType<EventPopup>());
            Assert.Equal(2f, capital.MineralRichness);
            Assert.Equal(0.5f, colony.MineralRichness);
        }

        [Fact]
        public void LeftClickDismissesTheNoticeRunsItsActionAndRestacksTheRest()
        {
            NotificationManager manager = Manager(1000f);
            Notification clicked = Notice("LoadEvent", 530, 530);
            Notification other = Notice(null, 460, 460);
            manager.NotificationList.AddRange(new[] { clicked, other });

            // The click at Y 550 falls in the clicked notice's rectangle, which spans 530 to 594.
            // That notice is removed and its event runs, giving 40, and the other notice moves up
            // to the freed slot at 530.
            Assert.True(manager.HandleInput(Click(true, 550)));

            Assert.Same(other, Assert.Single(manager.NotificationList));
            Assert.Single(screens.screens.OfType<EventPopup>());
            Assert.Equal(40f, player.Money);
            Assert.Equal(new Rectangle(0, 530, 64, 64), other.DestinationRect);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RightClickDismissesAllButEventNoticesAndUnpausesWithThePauseOption(bool pauseOption)
        {
            NotificationManager manager = Manager(1000f);
            Notification loadEvent = Notice("LoadEvent", 460, 460);
            manager.NotificationList.AddRange(new[] { Notice("SnapToPlanet", 460, 530), loadEvent });
            universe.Paused = true;
            Settings.Default.OptionNotificationMod = true;
            Settings.Default.OptionNotificationModPause = pauseOption;
            try
            {
                Assert.True(manager.HandleInput(Click(false, 480)));
            }
            finally
            {
                Settings.Default.OptionNotificationMod = false;
                Settings.Default.OptionNotificationModPause = false;
            }

            Assert.Same(loadEvent, Assert.Single(manager.NotificationList));
            Assert.Equal(530, loadEvent.DestinationRect.Y);
            Assert.Equal(!pauseOption, universe.Paused);
        }
    }
}
