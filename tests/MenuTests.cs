/*
 * Tests for menus and overlays. They cover drawing the rule options screen, building the
 * load-designs list from ship designs and WIP files, and toolbar hotkeys and buttons on the empire
 * overlay. Host.Get, Host.Set and Host.Call reach members by name, so the tests can put controls
 * in place and read internal lists. Static state changed here, such as an environment variable,
 * GlobalStats.TakingInput or fonts, is restored or checked within the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
using Ship_Game.Gameplay;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class MenuTests
    {
        [Fact]
        public void RuleOptionsDrawLoadsTheFontsThenDrawsTitleTextControlsAndTheTooltipLast()
        {
            Host.Start();
            if (Game1.Instance == null)
                new Game1();
            var screens = new ScreenManager();
            var options = new RuleOptionsScreen();
            screens.AddScreen(options);
            // Replaces the named controls with fixed rectangles and labels, so the drawn strings
            // are known in advance.
            Host.Set(options, "MainMenu", new Menu2(new Rectangle(100, 100, 600, 400)));
            Host.Set(options, "FTLPenaltySlider", new FloatSlider(new Rectangle(140, 200, 270, 50), "Slider"));
            Host.Set(options, "close", new CloseButton(new Rectangle(660, 110, 20, 20)));
            Host.Get<List<Checkbox>>(options, "Checkboxes").AddRange(new[]
            {
                new Checkbox(new Vector2(140, 260), "First", null, null),
                new Checkbox(new Vector2(140, 280), "Second", null, null)
            });
            // The tooltip is expected to be drawn after all other text, so "Tip" comes last.
            ToolTip.CreateTooltip("Tip", screens, "R");
            // Clearing the font shows that Draw loads it itself, as the first assertion checks.
            Fonts.Arial20Bold = null;

            options.Draw(new GameTime());

            Assert.NotNull(Fonts.Arial20Bold);
            Assert.Equal(new[] { "Advanced Gremlin Rule Options", "Token 2289", "Slider", "First", "Second", "Tip" },
                screens.SpriteBatch.DrawnStrings);
        }

        [Fact]
        public void ResetSLListsBuildablePlayerDesignsUnderTheirRolesThenUnlockedWipDesigns()
        {
            Host.Start();
            // A random folder under the temp path keeps each run's WIP files apart. It is deleted
            // in the finally block.
            string config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The folder that the design list reads under the user's application data.
            string wip = Path.Combine(config, "StarDrive", "WIP");
            Directory.CreateDirectory(wip);
            // "Draft" uses a hull the player has unlocked and "Locked" one they have not, so only
            // Draft should appear under WIP.
            foreach (var draft in new[] { new ShipData { Name = "Draft", Hull = "Open" }, new ShipData { Name = "Locked", Hull = "Shut" } })
                using (FileStream file = File.Create(Path.Combine(wip, draft.Name + ".xml")))
                    ResourceManager.serializer_shipdata.Serialize(file, draft);
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // The old value is saved first so the finally block can put it back for later tests.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                var player = new Empire(new EmpireData { Traits = { Name = "Us" } }, true);
                EmpireManager.EmpireList.Clear();
                EmpireManager.EmpireList.Add(player);
                player.GetHDict()["Open"] = true;
                player.GetHDict()["Shut"] = false;
                ResourceManager.ShipsDict.Clear();
                // Besides the listed designs, "Gone" is deleted, "Theirs" is not a player design
                // and "Unbuilt" is left out of ShipsWeCanBuild, so none of them should appear. The
                // two platforms give the "platform" header, with no entries under it.
                foreach (var ship in new[]
                {
                    new Ship { Name = "Plain", Role = "fighter", IsPlayerDesign = true },
                    new Ship { Name = "Reserved", Role = "fighter", IsPlayerDesign = true, reserved = true },
                    new Ship { Name = "Saved", Role = "fighter", IsPlayerDesign = true, FromSave = true },
                    new Ship { Name = "Gone", Role = "fighter", IsPlayerDesign = true, Deleted = true },
                    new Ship { Name = "Theirs", Role = "frigate" },
                    new Ship { Name = "Unbuilt", Role = "cruiser", IsPlayerDesign = true },
                    new Ship { Name = "Subspace Projector", Role = "platform", IsPlayerDesign = true },
                    new Ship { Name = "Shipyard", Role = "platform", IsPlayerDesign = true }
                })
                {
                    ResourceManager.ShipsDict.Add(ship.Name, ship);
                    if (ship.Name != "Unbuilt")
                        player.ShipsWeCanBuild.Add(ship.Name);
                }
                var overlay = new EmpireUIOverlay(player, null, new UniverseScreen { PlayerLoyalty = "Us" });
                var designs = new LoadDesigns(new ShipDesignScreen(overlay));

                Host.Call(designs, "ResetSL");

                var entries = Host.Get<ScrollList>(designs, "ShipDesigns").Entries;
                Assert.Equal(new[] { "fighter", "platform", "WIP" }, entries.Select(e => ((ModuleHeader)e.item).Text));
                Assert.Equal(new[] { ("Plain", true), ("Reserved", false), ("Saved", false) },
                    entries[0].SubEntries.Select(e => (((Ship)e.item).Name, e.Cancel)));
                Assert.Empty(entries[1].SubEntries);
                Assert.Equal(("Draft", true), entries[2].SubEntries.Select(e => (((ShipData)e.item).Name, e.Cancel)).Single());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Directory.Delete(config, true);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ToolbarHotkeysOpenTheirScreensUnlessTakingInputAndAClickedButtonOpensItsScreen(bool takingInput)
        {
            Host.Start();
            var screens = new ScreenManager();
            var universe = new UniverseScreen();
            screens.AddScreen(universe);
            Ship.universeScreen = universe;
            var overlay = new EmpireUIOverlay(new Empire(), null, universe);
            var shipyard = new Button { Rect = new Rectangle(0, 0, 50, 20), launches = "Shipyard" };
            // Budget starts hovered with the mouse outside it, so handling input should return it
            // to Normal while shipyard becomes Hover.
            var budget = new Button { Rect = new Rectangle(60, 0, 50, 20), launches = "Budget", State = PressState.Hover };
            Host.Get<List<Button>>(overlay, "Buttons").AddRange(new[] { shipyard, budget });
            Mouse.State = new MouseState(10, 10, 0, ButtonState.Released, ButtonState.Released);
            var keys = new KeyboardState(Keys.R, Keys.T, Keys.Y, Keys.U, Keys.I, Keys.O, Keys.P);
            GlobalStats.TakingInput = takingInput;
            try
            {
                overlay.HandleInput(new InputState { CurrentKeyboardState = keys, InGameSelect = true });
            }
            finally
            {
                // TakingInput is static, so it is reset even when HandleInput throws.
                GlobalStats.TakingInput = false;
            }

            Type[] hotkeyScreens = takingInput ? new Type[0] : new[] { typeof(ResearchScreenNew), typeof(BudgetScreen),
                typeof(ShipDesignScreen), typeof(EmpireScreen), typeof(MainDiplomacyScreen), typeof(GameplayMMScreen), typeof(InGameWiki) };
            // Skip(1) passes over the universe screen added first, and the button's
            // ShipDesignScreen is expected after any hotkey screens.
            Assert.Equal(hotkeyScreens.Concat(new[] { typeof(ShipDesignScreen) }), screens.screens.Skip(1).Select(s => s.GetType()));
            if (!takingInput)
                Assert.Equal(("Token 2304", "Token 2303"), screens.screens.OfType<InGameWiki>().Select(w => (w.TitleText, w.MiddleText)).Single());
            Assert.Same(overlay, ((ShipDesignScreen)screens.screens.Last()).EmpireUI);
            Assert.Equal((PressState.Hover, PressState.Normal), (shipyard.State, budget.State));
            // The tooltip left shown is expected to be the shipyard button's, with hotkey "Y".
            Assert.Equal(("Token 2297", "Y"), (ToolTip.Text, ToolTip.Hotkey));
        }
    }
}
