/*
 * Sets up a new game by subclassing the base new-game screen and reaching its non-public fields
 * through cached Fasterflect getter and setter delegates, each pair wrapped in a private property.
 * Because the base constructor runs first, the values this constructor writes through those
 * properties replace what the base set. The constructor resets global game state, loads diplomatic
 * traits from the base content folder and initializes the player empire. It then recomputes the
 * system count and map size from the size name, star modifier, game scale and the bigger-universe
 * setting. LoadDiplomaticTraits can later reload the traits from the active mod path.
 */
using System.Collections.Generic;
using System.IO;
using Ship_Game;
using Ship_Game.Gameplay;
using Stardrive_RalreVex.Properties;
using Fasterflect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Stardrive_RalreVex.Mods
{
    class GremlinCreatingNewGameScreen : CreatingNewGameScreen
    {
        /// <summary>
        /// The delegates are built once per type and shared by all instances; each string must
        /// match a field name declared on the base screen.
        /// </summary>
        private static readonly MemberGetter GetnumSystems = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("numSystems");
        private static readonly MemberGetter GetEmpireToRemoveName = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("EmpireToRemoveName");
        private static readonly MemberGetter GetplayerEmpire = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("playerEmpire");
        private static readonly MemberGetter Getdata = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("data");
        private static readonly MemberGetter GetGalacticCenter = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("GalacticCenter");
        private static readonly MemberGetter GetDiplomaticTraits = typeof (CreatingNewGameScreen)
            .DelegateForGetFieldValue("dtraits");

        MainMenuScreen mmscreen;
        UniverseData.GameDifficulty difficulty;
        /// <summary>
        /// Unlike the other delegates this setter is public, so code outside this class can replace
        /// the traits object of any base screen instance.
        /// </summary>
        public static readonly MemberSetter SetDiplomaticTraits = typeof (CreatingNewGameScreen)
            .DelegateForSetFieldValue("dtraits");
        private static MemberSetter SetnumSystems =
            typeof (CreatingNewGameScreen).DelegateForSetFieldValue("numSystems");
        private static MemberSetter SetEmpireToRemoveName =
            typeof (CreatingNewGameScreen).DelegateForSetFieldValue("EmpireToRemoveName");
        private static MemberSetter SetplayerEmpire =
            typeof (CreatingNewGameScreen).DelegateForSetFieldValue("playerEmpire");
        private static MemberSetter Setdata = typeof (CreatingNewGameScreen).DelegateForSetFieldValue("data");
        private static MemberSetter SetGalacticCenter =
            typeof (CreatingNewGameScreen).DelegateForSetFieldValue("GalacticCenter");

        private RaceDesignScreen.GameMode mode;
        private int numOpponents;
        /// <summary>
        /// Each property unboxes the getter's object result or passes the value to the setter, so
        /// an assignment here changes the field that the base screen's own code reads.
        /// </summary>
        private int numSystems
        {
            get => (int) GetnumSystems(this);
            set => SetnumSystems(this, value);
        }

        private string EmpireToRemoveName
        {
            get => (string) GetEmpireToRemoveName(this);
            set => SetEmpireToRemoveName(this, value);
        }

        private Empire playerEmpire
        {
            get => (Empire) GetplayerEmpire(this);
            set => SetplayerEmpire(this, value);
        }

        private UniverseData data
        {
            get => (UniverseData) Getdata(this);
            set => Setdata(this, value);
        }

        private Vector2 GalacticCenter
        {
            get => (Vector2) GetGalacticCenter(this);
            set => SetGalacticCenter(this, value);
        }

        private DiplomaticTraits dtraits
        {
            get => (DiplomaticTraits) GetDiplomaticTraits(this);
            set => SetDiplomaticTraits(this, value);
        }

        /// <summary>
        /// Clears the list on the current traits object, then replaces the whole object with one
        /// read from the mod path; the GremlinEmpire flag is set only if that read succeeds, so a
        /// missing file leaves it unset and the old list emptied.
        /// </summary>
        public void LoadDiplomaticTraits()
        {
            dtraits.DiplomaticTraitsList.Clear();
            var xmlSerializer = new XmlSerializer(typeof (DiplomaticTraits));
            using (FileStream stream = new FileInfo(ResourceManager.WhichModPath + "/Diplomacy/DiplomaticTraits.xml").OpenRead())
                dtraits = (DiplomaticTraits) xmlSerializer.Deserialize(stream);

            GremlinEmpire.dTraitsLoaded = true;
        }

        private float scale = 1;

        public GremlinCreatingNewGameScreen(Empire empire, string size, float StarNumModifier, string EmpireToRemoveName, int numOpponents,
           RaceDesignScreen.GameMode gamemode, int GameScale, UniverseData.GameDifficulty difficulty, GremlinMainMenuScreen mmscreen)
            : base(empire, size, StarNumModifier, EmpireToRemoveName, numOpponents, gamemode, GameScale, difficulty, mmscreen)
        {

            // Remnant counters, artifact discovery and the active random event are static or
            // shared state that would otherwise carry over from a previous game.
            GlobalStats.RemnantArmageddon = false;
            GlobalStats.RemnantKills = 0;
            this.mmscreen = mmscreen;
            foreach (KeyValuePair<string, Artifact> a in ResourceManager.ArtifactsDict)
            {
                a.Value.Discovered = false;
            }

            RandomEventManager.ActiveEvent = null;
            this.difficulty = difficulty;
            scale = GameScale;

            this.mode = gamemode;
            this.numOpponents = numOpponents;
            this.EmpireToRemoveName = EmpireToRemoveName;
            // The global empire list is emptied here, and the player empire is added back near the
            // end of the constructor.
            EmpireManager.EmpireList.Clear();

            // This reads from the base Content folder, not the mod path that LoadDiplomaticTraits
            // uses.
            var xmlSerializer = new XmlSerializer(typeof (DiplomaticTraits));
            using (FileStream stream = new FileInfo("Content/Diplomacy/DiplomaticTraits.xml").OpenRead())
                dtraits = (DiplomaticTraits) xmlSerializer.Deserialize(stream);

            ResourceManager.LoadEncounters();
            playerEmpire = empire;
            // Initialize runs before the auto colony ship, freighter and scout choices are copied
            // from the empire's default designs.
            empire.Initialize();
            empire.data.CurrentAutoColony = empire.data.DefaultColonyShip;
            empire.data.CurrentAutoFreighter = empire.data.DefaultSmallTransport;
            empire.data.CurrentAutoScout = empire.data.StartingScout;

            // A fresh UniverseData replaces the one the base constructor built, carrying the
            // current FTL and gravity well settings.
            data = new UniverseData
            {
                FTLSpeedModifier = GlobalStats.FTLInSystemModifier,
                GravityWells = GlobalStats.PlanetaryGravityWells
            };
            // universe size defines the size of the game map dimensions that can be created with the star number modifier

            var universeMultiplier = Settings.Default.OptionBiggerUniverse;

            // Any size string not listed leaves numSystems at the value the base set and data.Size
            // at the Vector2 default, which the scaling below keeps at zero.
            switch (size)
            {
                case "Tiny":
                    // The universe multiplier goes into StarNumModifier, so the system count
                    // scales with it as well as the map size; the int cast truncates toward zero.
                    StarNumModifier = StarNumModifier * universeMultiplier;
                    // Example: Tiny with modifier 1.5 and universeMultiplier 2 gives (int)(16*3) = 48
                    // systems.
                    numSystems = (int) (16*StarNumModifier);
                    data.Size = new Vector2(3500000, 3500000);
                    break;
                case "Small":
                    StarNumModifier = StarNumModifier * universeMultiplier;
                    numSystems = (int) (30*StarNumModifier);
                    data.Size = new Vector2(7300000, 7300000);
                    break;
                case "Medium":
                    StarNumModifier = StarNumModifier * universeMultiplier;
                    numSystems = (int) (50*StarNumModifier);
                    data.Size = new Vector2(9350000, 9350000);
                    break;
                case "Large":
                    StarNumModifier = StarNumModifier * universeMultiplier;
                    numSystems = (int) (75*StarNumModifier);
                    data.Size = new Vector2(13350000, 13350000);
                    break;
                case "Epic":
                    StarNumModifier = StarNumModifier * universeMultiplier;
                    numSystems = (int) (100*StarNumModifier);
                    data.Size = new Vector2(18000000, 18000000);
                    break;

            }
            // Example: Medium with GameScale 2 and universeMultiplier 2 gives 9350000*4 = 37400000
            // per side.
            data.Size = data.Size * GameScale * universeMultiplier;
            data.EmpireList.Add(empire);
            EmpireManager.EmpireList.Add(empire);
            // The center is taken from the scaled size, so it has to follow the multiplication
            // above.
            this.GalacticCenter = new Vector2(this.data.Size.X / 2f, this.data.Size.Y / 2f);
            // Snapshots from an earlier game are cleared so statistics start fresh.
            StatTracker.SnapshotsDict.Clear();
        }
    }
}
