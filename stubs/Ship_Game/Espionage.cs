// Stand-in for the host game's espionage panel and its mission entries: plain state and plain bodies.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public class MainDiplomacyScreen : GameScreen
    {
        public Empire SelectedEmpire;

        public MainDiplomacyScreen()
        {
        }

        public MainDiplomacyScreen(UniverseScreen screen)
        {
        }
    }

    public class AgentComponent
    {
        public MainDiplomacyScreen mdscreen;
        public Agent SelectedAgent;
        public Rectangle SubRect;
        public Rectangle OpsSubRect;
        public ScrollList AgentSL;
        public ScrollList OpsSL;
        public TextButton RecruitButton;
        private ScreenManager ScreenManager;
        private Selector selector;

        public AgentComponent(Rectangle r, MainDiplomacyScreen mdscreen)
        {
            this.mdscreen = mdscreen;
            ScreenManager = mdscreen.ScreenManager;
            SubRect = r;
            OpsSubRect = new Rectangle(r.X + r.Width, r.Y, r.Width, r.Height);
            AgentSL = new ScrollList(SubRect, 30);
            OpsSL = new ScrollList(OpsSubRect, 30);
            RecruitButton = new TextButton(new Rectangle(r.X, r.Y + r.Height, 180, 30));
        }

        public static string GetName(string[] names) => names[0];

        /// <summary>
        /// Draws nothing here, unlike the game's agent panel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Draw()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleInput(InputState input)
        {
        }
    }

    public class MissionEntry
    {
        public AgentMission TheMission;
        public bool Available;
        public int turns;
        public int cost;
        public int NameIndex;
        public int DescriptionIndex;
        public UIButton DoMission = new UIButton();
        private AgentComponent Component;

        public MissionEntry(AgentMission am, AgentComponent parent)
        {
            TheMission = am;
            Component = parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleInput(InputState input)
        {
        }

        public void Draw(ScreenManager ScreenManager, Rectangle clickRect)
        {
        }
    }
}
