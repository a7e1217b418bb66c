/*
 * Saves a game through SavedGame, loads it back through LoadUniverseScreen, and checks which files
 * are written and which static values return. InTemporaryHome gives each test an empty save folder
 * under a throwaway config home. Afterwards it restores the environment variable, resets the
 * statics the tests change and deletes the folder. The first test clears those statics between
 * saving and loading, so each value it checks afterwards has to come from the files.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.SavedGame;
using Stardrive_RalreVex.Mods;
using Stardrive_RalreVex.Properties;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class SaveLoadTests
    {
        // The host saves under the user's application data folder; each test points it at a temporary home.
        private static void InTemporaryHome(Action<string> test)
        {
            // A random file name gives each test its own home folder, so parallel or earlier runs
            // leave nothing behind in it.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string saves = Path.Combine(home, "StarDrive", "Saved Games");
            // Creating the Headers subfolder also creates the save folder above it, so both exist
            // before the save writes into them.
            Directory.CreateDirectory(Path.Combine(saves, "Headers"));
            // On Linux and macOS, .NET takes the application data folder from XDG_CONFIG_HOME, so
            // setting it moves the save path under the temporary home. The previous value is kept
            // so it can be restored.
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                Host.Start();
                test(saves);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                // Every static that a test sets is put back to its default here, so a failing test
                // leaves no state for the next one.
                Settings.Default.OptionNotificationMod = false;
                GremlinEmpire.NotifiedSystem = new GremlinSerializableDictionary<string, bool>();
                GlobalStats.RemnantKills = 0;
                GlobalStats.RemnantArmageddon = false;
                UniverseScreen.GamePaceStatic = UniverseScreen.GameScaleStatic = 1f;
                StatTracker.SnapshotsDict = new SerializableDictionary<string, SerializableDictionary<int, Snapshot>>();
                Directory.Delete(home, true);
            }
        }

        private static string[] Files(string folder)
        {
            // Only file names are returned, in ordinal order, so comparisons against expected
            // arrays don't depend on the order the file system lists them.
            string[] names = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public void SaveThenLoadKeepsTheNotificationRecordAndTheUniverse()
        {
            InTemporaryHome(saves =>
            {
                Settings.Default.OptionNotificationMod = true;
                GremlinEmpire.NotifiedSystem = new GremlinSerializableDictionary<string, bool> { { "Sol", true }, { "Vega", true } };
                GlobalStats.RemnantKills = 4;
                GlobalStats.RemnantArmageddon = true;
                UniverseScreen.GamePaceStatic = 2f;
                UniverseScreen.GameScaleStatic = 3f;
                StatTracker.SnapshotsDict = new SerializableDictionary<string, SerializableDictionary<int, Snapshot>>
                    { { "1000.0", new SerializableDictionary<int, Snapshot> { { 0, new Snapshot(1000f) { ShipCount = 7 } } } } };
                // The camera is stored as a Vector3, and the load below is expected to keep only
                // its X and Y.
                var screen = new UniverseScreen { PlayerLoyalty = "United", StarDate = 1234.5f, camPos = new Vector3(10f, 20f, 30f), camHeight = 5000f };

                new SavedGame(screen, "t1");

                // With the option on, the save writes the compressed game and a "-belverel.xml"
                // companion holding the notification record. The header goes into the Headers
                // subfolder.
                Assert.Equal(new[] { "t1-belverel.xml", "t1.xml.gz" }, Files(saves));
                HeaderData header;
                using (var reader = File.OpenRead(Path.Combine(saves, "Headers", "t1.xml")))
                    header = (HeaderData)new XmlSerializer(typeof(HeaderData)).Deserialize(reader);
                Assert.Equal("United", header.PlayerName);
                Assert.Equal("1234.5", header.StarDate);
                var record = new GremlinSerializableDictionary<string, bool>();
                using (var reader = XmlReader.Create(Path.Combine(saves, "t1-belverel.xml")))
                    record.ReadXml(reader);
                Assert.Equal(new[] { "Sol", "Vega" }, record.Keys);

                // Every value checked after the load is reset here, so the load has to restore it
                // from the files.
                GremlinEmpire.NotifiedSystem.Clear();
                GlobalStats.RemnantKills = 0;
                GlobalStats.RemnantArmageddon = false;
                UniverseScreen.GamePaceStatic = UniverseScreen.GameScaleStatic = 1f;
                StatTracker.SnapshotsDict = new SerializableDictionary<string, SerializableDictionary<int, Snapshot>>();

                var load = new LoadUniverseScreen(new FileInfo(Path.Combine(saves, "t1.xml.gz")));

                Assert.Equal(new[] { "Sol", "Vega" }, GremlinEmpire.NotifiedSystem.Keys);
                Assert.True(GremlinEmpire.NotifiedSystem["Vega"]);
                Assert.Equal(4, GlobalStats.RemnantKills);
                Assert.True(GlobalStats.RemnantArmageddon);
                // The loaded camera position is the Vector2 (10, 20) from the saved Vector3, and
                // its height of 5000 comes back separately.
                Assert.Equal(new Vector2(10f, 20f), Host.Get<Vector2>(load, "camPos"));
                Assert.Equal(5000f, Host.Get<float>(load, "camHeight"));
                Assert.Equal(2f, Host.Get<float>(load, "GamePace"));
                Assert.Equal(3f, Host.Get<float>(load, "GameScale"));
                Assert.Equal("United", Host.Get<string>(load, "PlayerLoyalty"));
                Assert.Equal(2f, UniverseScreen.GamePaceStatic);
                Assert.Equal(3f, UniverseScreen.GameScaleStatic);
                Assert.Equal(7, StatTracker.SnapshotsDict["1000.0"][0].ShipCount);
                // A GateKeeper that is already set shows that loading finished during
                // construction. No uncompressed t1.xml is left in the save folder afterwards.
                Assert.True(Host.Get<System.Threading.ManualResetEvent>(load, "GateKeeper").WaitOne(0));
                Assert.False(File.Exists(Path.Combine(saves, "t1.xml")));
            });
        }

        [Fact]
        public void ASaveWithoutTheOptionHasNoCompanionAndLoadsWithAnEmptyRecord()
        {
            InTemporaryHome(saves =>
            {
                // With the option off, the save writes only the compressed game, even though the
                // record holds an entry.
                Settings.Default.OptionNotificationMod = false;
                GremlinEmpire.NotifiedSystem = new GremlinSerializableDictionary<string, bool> { { "Sol", true } };

                new SavedGame(new UniverseScreen(), "t2");

                Assert.Equal(new[] { "t2.xml.gz" }, Files(saves));

                var load = new LoadUniverseScreen(new FileInfo(Path.Combine(saves, "t2.xml.gz")));

                // Loading a save that has no companion empties the record, dropping the Sol entry
                // it still held from before the save.
                Assert.Empty(GremlinEmpire.NotifiedSystem);
                Assert.True(Host.Get<System.Threading.ManualResetEvent>(load, "GateKeeper").WaitOne(0));
            });
        }
    }
}
