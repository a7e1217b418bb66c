// Stand-in for the host game's screens and its game class: plain, only the members that the mod uses.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ship_Game
{
    public class Game1 : Game
    {
        public static Game1 Instance;
        public bool IsLoaded;
        public ScreenManager screenManager;

        public Game1()
        {
            Instance = this;
            screenManager = new ScreenManager();
        }

        protected override void LoadContent()
        {
            screenManager.AddScreen(new GameLoadingScreen());
            IsLoaded = true;
        }

        protected override void Update(GameTime gameTime)
        {
            screenManager.Update(gameTime);
        }
    }

    public class ScreenManager
    {
        public List<GameScreen> screens = new List<GameScreen>();
        public GraphicsDevice GraphicsDevice = new GraphicsDevice();

        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.LoadContent();
            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            screens.Remove(screen);
        }

        public void Update(GameTime gameTime)
        {
            foreach (GameScreen screen in screens.ToArray())
                screen.Update(gameTime, false, false);
        }

        public SpriteBatch SpriteBatch = new SpriteBatch(new GraphicsDevice());

        /// <summary>
        /// Has an empty body, so nothing is drawn.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
        }

        public SceneInterface inter = new SceneInterface();
    }

    public abstract class GameScreen
    {
        public ScreenManager ScreenManager { get; internal set; }

        public virtual void LoadContent()
        {
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
        }

        public void ExitScreen()
        {
            ScreenManager.RemoveScreen(this);
        }

        public byte TransitionAlpha { get; set; } = 255;

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    public class GameLoadingScreen : GameScreen
    {
        private bool ready;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!ready)
            {
                ResourceManager.LoadItAll();
                ready = true;
                return;
            }
            ScreenManager.AddScreen(new MainMenuScreen());
            ExitScreen();
        }
    }

    public class MainMenuScreen : GameScreen
    {
        public static string Version = "host game";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnPlayGame()
        {
            ScreenManager.AddScreen(new RaceDesignScreen(ScreenManager.GraphicsDevice, this));
        }
    }

    public static class Fonts
    {
        public static bool Loaded;

        public static void LoadContent(ContentManager content)
        {
            Loaded = true;
            Arial20Bold = new SpriteFont();
            Arial12Bold = new SpriteFont();
            Arial12 = new SpriteFont();
        }

        public static SpriteFont Arial12Bold;
        public static SpriteFont Arial12;
        public static SpriteFont Arial20Bold;
    }
}

namespace Ship_Game
{
    public class RaceDesignScreen : GameScreen
    {
        public enum GameMode
        {
            Sandbox
        }

        private MainMenuScreen mainMenu;
        private string GalaxySize = "Medium";
        private float StarNumModifier = 1f;
        private string EmpireToRemoveName;
        private int numOpponents = 7;
        private GameMode mode;
        private int GameScale = 1;
        private UniverseData.GameDifficulty difficulty = UniverseData.GameDifficulty.Normal;
        private string PlayerName = "United Federation";

        public RaceDesignScreen(GraphicsDevice device, MainMenuScreen mainMenu)
        {
            this.mainMenu = mainMenu;
        }

        private Empire CreatePlayerEmpire()
        {
            var data = new EmpireData();
            data.Traits.Name = PlayerName;
            return new Empire(data, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void OnEngage()
        {
            ScreenManager.AddScreen(new CreatingNewGameScreen(CreatePlayerEmpire(), GalaxySize, StarNumModifier, EmpireToRemoveName,
                numOpponents, mode, GameScale, difficulty, mainMenu));
            ExitScreen();
        }
    }

    public class CreatingNewGameScreen : GameScreen
    {
        private int numSystems;
        private string EmpireToRemoveName;
        private Empire playerEmpire;
        private UniverseData data = new UniverseData();
        private Vector2 GalacticCenter;
        private DiplomaticTraits dtraits = new DiplomaticTraits();
        private MainMenuScreen mmscreen;

        public CreatingNewGameScreen(Empire empire, string size, float StarNumModifier, string EmpireToRemoveName, int numOpponents,
            RaceDesignScreen.GameMode gamemode, int GameScale, UniverseData.GameDifficulty difficulty, MainMenuScreen mmscreen)
        {
            playerEmpire = empire;
            this.EmpireToRemoveName = EmpireToRemoveName;
            this.mmscreen = mmscreen;
        }

        public static Empire CreateRebelsFromEmpireData(EmpireData data, Empire parent)
        {
            return new Empire(new EmpireData(), false);
        }
    }
}
