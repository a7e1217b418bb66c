/*
 * Tests for starting a new game from the main menu. The map-changes setting decides whether the
 * mod's race design screen or the host's opens at screen index 1. Engaging the mod screen is
 * expected to replace it with the game-creation screen, set up with the galaxy size, a single
 * player empire and reset kill counts. Settings.Default values are shared across tests, so each
 * test sets the ones it reads.
 */
using Microsoft.Xna.Framework;
using Ship_Game;
using Stardrive_RalreVex.Mods;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class NewGameTests
    {
        private static (ScreenManager, MainMenuScreen) MainMenu()
        {
            Host.Start();
            var screens = new ScreenManager();
            var mainMenu = new MainMenuScreen();
            screens.AddScreen(mainMenu);
            return (screens, mainMenu);
        }

        [Fact]
        public void PlayGameWithMapChangesOpensTheModRaceDesignScreen()
        {
            var (screens, mainMenu) = MainMenu();
            // A leftover notified system checks that starting a new game empties the list.
            GremlinEmpire.NotifiedSystem.Add("Sol", true);
            Settings.Default.OptionMapChanges = true;

            mainMenu.OnPlayGame();

            Assert.Empty(GremlinEmpire.NotifiedSystem);
            Assert.IsType<Mods.RaceDesignScreen>(screens.screens[1]);
        }

        [Fact]
        public void PlayGameWithoutMapChangesOpensTheHostRaceDesignScreen()
        {
            var (screens, mainMenu) = MainMenu();
            Settings.Default.OptionMapChanges = false;

            mainMenu.OnPlayGame();

            Assert.IsType<Ship_Game.RaceDesignScreen>(screens.screens[1]);
        }

        [Theory]
        [InlineData("Medium", 150, 9350000f)]
        [InlineData("Tiny", 48, 3500000f)]
        public void EngagingTheModRaceDesignScreenCreatesTheModUniverse(string size, int systems, float side)
        {
            var (screens, mainMenu) = MainMenu();
            Settings.Default.OptionMapChanges = true;
            Settings.Default.OptionBiggerUniverse = 2f;
            GlobalStats.RemnantKills = 5;
            // An extra empire added before play is expected to be gone afterwards, leaving only
            // the player.
            EmpireManager.EmpireList.Add(new Empire());
            mainMenu.OnPlayGame();
            var raceDesign = (Mods.RaceDesignScreen)screens.screens[1];
            Host.Set(raceDesign, "GalaxySize", size);
            Host.Set(raceDesign, "StarNumModifier", 1.5f);
            Host.Set(raceDesign, "GameScale", 2);

            raceDesign.OnEngage();
            // The bigger-universe setting is put back after engaging so other tests read 1.
            Settings.Default.OptionBiggerUniverse = 1f;

            var creating = Assert.IsType<GremlinCreatingNewGameScreen>(screens.screens[1]);
            Assert.Equal(systems, Host.Get<int>(creating, "numSystems"));
            var data = Host.Get<UniverseData>(creating, "data");
            Assert.Equal(new Vector2(side * 4, side * 4), data.Size);
            Assert.Equal(data.Size / 2f, Host.Get<Vector2>(creating, "GalacticCenter"));
            Empire player = Assert.Single(EmpireManager.EmpireList);
            Assert.Same(player, Host.Get<Empire>(creating, "playerEmpire"));
            Assert.Equal(0, GlobalStats.RemnantKills);
            Assert.Contains(Host.Get<DiplomaticTraits>(creating, "dtraits").DiplomaticTraitsList, trait => trait.Name == "Aggressive");
            // The player's private FleetsDict is expected to hold 99 fleets once the game is
            // created.
            Assert.Equal(99, Host.Get<System.Collections.Generic.Dictionary<int, Ship_Game.Gameplay.Fleet>>(player, "FleetsDict").Count);
        }
    }
}
