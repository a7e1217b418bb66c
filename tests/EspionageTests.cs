/*
 * Tests for the espionage panel opened from the diplomacy screen. The Panel helper builds two
 * registered empires, "Us" for the player and "Them" as the selected target, and registers the
 * icon textures that drawing looks up. Each test then draws, clicks or selects through the
 * returned AgentComponent and checks the player's money, agent list and mission entries. ClickOn
 * aims a selecting click at the centre of a rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;
using Ship_Game.Gameplay;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class EspionageTests
    {
        /// <summary>
        /// Creates a Game1 only when none exists, because later tests reuse the running instance.
        /// It replaces the static empire list with exactly the two empires and points
        /// Ship.universeScreen at a universe that is loyal to "Us". The panel is built on a
        /// diplomacy screen whose SelectedEmpire is "Them", which is where missions later take
        /// their target from.
        /// </summary>
        private static (AgentComponent, Empire) Panel(float money)
        {
            Host.Start();
            if (Game1.Instance == null)
                new Game1();
            var player = new Empire { Money = money };
            player.data.Traits.Name = "Us";
            player.data.Traits.ShipType = "Humans";
            var them = new Empire();
            them.data.Traits.Name = "Them";
            EmpireManager.EmpireList.Clear();
            EmpireManager.EmpireList.AddRange(new[] { player, them });
            Ship.universeScreen = new UniverseScreen { PlayerLoyalty = "Us" };
            var screens = new ScreenManager();
            var mdscreen = new MainDiplomacyScreen { SelectedEmpire = them };
            screens.AddScreen(mdscreen);
            // Each icon gets a fresh texture entry, so the panel can look any of them up in
            // TextureDict while drawing.
            foreach (string icon in new[] { "NewUI/icon_money", "NewUI/icon_lock", "UI/icon_spy", "UI/icon_star" })
                ResourceManager.TextureDict[icon] = new Texture2D();
            return (new AgentComponent(new Rectangle(0, 0, 300, 300), mdscreen), player);
        }

        /// <summary>
        /// The click lands on the rectangle's centre, so a button only has to contain its own
        /// centre to be hit.
        /// </summary>
        private static InputState ClickOn(Rectangle r) => new InputState { CursorPosition = new Vector2(r.Center.X, r.Center.Y), InGameSelect = true };

        /// <summary>
        /// With a capital, three planets and one agent, the panel is expected to offer 3 more
        /// hires. Without a capital and with three agents, it offers none.
        /// </summary>
        [Theory]
        [InlineData(true, 1, "For Hire : 3")]
        [InlineData(false, 3, "For Hire : 0")]
        public void DrawShowsTheAgentsAndHowManyMoreCanBeHired(bool capital, int agents, string forHire)
        {
            var (panel, player) = Panel(0f);
            player.GetPlanets().Add(new Planet { AllowInfantry = true });
            player.GetPlanets().Add(new Planet { AllowInfantry = true });
            var plain = new Planet();
            if (capital)
                plain.BuildingList.Add(new Building { Name = "Capital City" });
            player.GetPlanets().Add(plain);
            for (int i = 0; i < agents; i++)
            {
                var agent = new Agent { Name = "Agent " + i };
                player.data.AgentList.Add(agent);
                // Agents go both into the empire's list and into the panel's scroll list, because
                // Draw renders the names from the scroll list.
                panel.AgentSL.AddItem(agent);
            }
            SpriteBatch batch = panel.mdscreen.ScreenManager.SpriteBatch;
            batch.Begin();
            // The font is cleared before drawing, so Draw runs without a preloaded Arial12Bold.
            Fonts.Arial12Bold = null;

            panel.Draw();

            Assert.Contains(forHire, batch.DrawnStrings);
            Assert.All(player.data.AgentList, agent => Assert.Contains(agent.Name, batch.DrawnStrings));
        }

        /// <summary>
        /// 300 minus the 250 recruit price leaves 50, with one agent hired. At 200 the player
        /// cannot pay, so money and both lists stay unchanged.
        /// </summary>
        [Theory]
        [InlineData(300f, 1, 50f)]
        [InlineData(200f, 0, 200f)]
        public void RecruitingTakes250AndTrainsANamedAgent(float money, int hired, float moneyLeft)
        {
            var (panel, player) = Panel(money);
            player.GetPlanets().Add(new Planet { AllowInfantry = true });
            // Draw runs before the click, which is aimed at the centre of RecruitButton.r as it
            // stands after drawing.
            panel.Draw();

            panel.HandleInput(ClickOn(panel.RecruitButton.r));

            Assert.Equal(moneyLeft, player.Money);
            Assert.Equal(hired, player.data.AgentList.Count);
            Assert.Equal(hired, panel.AgentSL.Entries.Count);
            if (hired == 1)
            {
                Assert.Equal("Ash", player.data.AgentList[0].Name);
                Assert.Equal(AgentMission.Training, player.data.AgentList[0].Mission);
            }
        }

        /// <summary>
        /// Recon costs 75, which fits within the 100 held, and is expected to be available.
        /// Assassinate costs 250, which exceeds it, and is not.
        /// </summary>
        [Fact]
        public void SelectingAnAgentSetsEveryMissionForItsTargetAndMoney()
        {
            var (panel, player) = Panel(100f);
            var agent = new Agent { Name = "Ash", Mission = AgentMission.Undercover };
            panel.AgentSL.AddItem(agent);
            var recon = new MissionEntry(AgentMission.Recon, panel);
            var assassinate = new MissionEntry(AgentMission.Assassinate, panel);
            panel.OpsSL.AddItem(recon);
            panel.OpsSL.AddItem(assassinate);

            panel.HandleInput(ClickOn(panel.AgentSL.Entries[0].clickRect));

            Assert.Same(agent, panel.SelectedAgent);
            Assert.True(recon.Available);
            Assert.Equal((50, 75), (recon.turns, recon.cost));
            Assert.False(assassinate.Available);
            Assert.Equal((100, 250), (assassinate.turns, assassinate.cost));
        }

        [Fact]
        public void ClickingAMissionAssignsItToTheSelectedAgent()
        {
            var (panel, player) = Panel(100f);
            panel.SelectedAgent = new Agent { Name = "Ash", Mission = AgentMission.Undercover };
            var recon = new MissionEntry(AgentMission.Recon, panel);
            // The mission button's rectangle is set by hand, so the click lands at (425, 10)
            // without a prior Draw.
            recon.DoMission.Rect = new Rectangle(400, 0, 50, 20);

            recon.HandleInput(ClickOn(recon.DoMission.Rect));

            Assert.Equal(AgentMission.Recon, panel.SelectedAgent.Mission);
            // The target comes from the diplomacy screen's SelectedEmpire that Panel set up.
            Assert.Equal("Them", panel.SelectedAgent.TargetEmpire);
        }
    }
}
