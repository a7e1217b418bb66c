// Stand-in for the host game's in-game menus: rule options, the empire toolbar and the screens it opens, the ship design screen and its design list.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ship_Game
{
    public class RuleOptionsScreen : GameScreen
    {
        private Menu2 MainMenu;
        private FloatSlider FTLPenaltySlider;
        private CloseButton close;
        private List<Checkbox> Checkboxes = new List<Checkbox>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(GameTime gameTime)
        {
        }
    }

    public class EmpireUIOverlay
    {
        public UniverseScreen screen;
        private MouseState currentMouse;
        private MouseState previousMouse;
        private List<Button> Buttons = new List<Button>();

        public EmpireUIOverlay(Empire playerEmpire, GraphicsDevice device, UniverseScreen screen)
        {
            this.screen = screen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleInput(InputState input)
        {
        }
    }

    public class ResearchScreenNew : GameScreen
    {
        public ResearchScreenNew(EmpireUIOverlay empireUI)
        {
        }
    }

    public class BudgetScreen : GameScreen
    {
        public BudgetScreen(UniverseScreen screen)
        {
        }
    }

    public class EmpireScreen : GameScreen
    {
        public EmpireScreen(ScreenManager screenManager, EmpireUIOverlay empireUI)
        {
        }
    }

    public class GameplayMMScreen : GameScreen
    {
        public GameplayMMScreen(UniverseScreen screen)
        {
        }
    }

    public class InGameWiki : GameScreen
    {
        public string TitleText;
        public string MiddleText;

        public InGameWiki(Rectangle r)
        {
        }
    }

    public class ShipDesignScreen : GameScreen
    {
        public EmpireUIOverlay EmpireUI;

        public ShipDesignScreen(EmpireUIOverlay EmpireUI)
        {
            this.EmpireUI = EmpireUI;
        }
    }

    public class LoadDesigns : GameScreen
    {
        private ScrollList ShipDesigns = new ScrollList();
        private ShipDesignScreen screen;
        private bool ShowAllDesigns;

        public LoadDesigns(ShipDesignScreen screen)
        {
            this.screen = screen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetSL()
        {
        }
    }
}
