/*
 * Checks that Game2 starts with the mod loading screen and moves on to the mod main menu, whose
 * version text holds the mod version exactly once.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Ship_Game;
using Stardrive_RalreVex.Mods;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class StartTests
    {
        [Fact]
        public void Game2OpensTheModLoadingScreenThenTheModMainMenuWithItsVersionOnce()
        {
            Host.Start();
            using (var game = new Game2())
            {
                // LoadContent and Update are not public, so Host.Call invokes them.
                Host.Call(game, "LoadContent");
                Host.Call(game, "Update", new GameTime());
                Assert.IsType<GGameLoadingScreen>(Assert.Single(game.screenManager.screens));
                Assert.True(Fonts.Loaded);

                Host.Call(game, "Update", new GameTime());
                Host.Call(game, "Update", new GameTime());
                Assert.IsType<GremlinMainMenuScreen>(Assert.Single(game.screenManager.screens));

                // A second menu is built so the next assertions show the version line is not
                // appended again.
                new GremlinMainMenuScreen();
                Assert.EndsWith("\n" + Form1.Version, MainMenuScreen.Version);
                Assert.Single(MainMenuScreen.Version.Split('\n'), line => line == Form1.Version);
            }
        }
    }
}
