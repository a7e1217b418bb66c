// Stand-in for the host game's saving and loading: the save data, the save and the load, and the file helpers they call.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Ship_Game.SavedGame
{
    public class SavedGame
    {
        public SavedGame(UniverseScreen screenToSave, string SaveAs)
        {
            var data = new UniverseSaveData
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                SaveAs = SaveAs,
                PlayerLoyalty = screenToSave.PlayerLoyalty,
                StarDate = screenToSave.StarDate,
                campos = new Vector2(screenToSave.camPos.X, screenToSave.camPos.Y),
                camheight = screenToSave.camHeight,
                GamePacing = UniverseScreen.GamePaceStatic,
                GameScale = UniverseScreen.GameScaleStatic,
                RemnantKills = GlobalStats.RemnantKills,
                RemnantArmageddon = GlobalStats.RemnantArmageddon,
                Snapshots = StatTracker.SnapshotsDict
            };
            // DoSave has an empty body, so nothing is written to disk; the game's version writes
            // this data to a save file.
            DoSave(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSave(object info)
        {
        }
    }

    public class UniverseSaveData
    {
        public string path;
        public string SaveAs;
        public string PlayerLoyalty;
        public float StarDate;
        public Vector2 campos;
        public float camheight;
        public float GamePacing;
        public float GameScale;
        public int RemnantKills;
        public bool RemnantArmageddon;
        public SerializableDictionary<string, SerializableDictionary<int, Snapshot>> Snapshots;
    }

    public class HeaderData
    {
        public string PlayerName;
        public string StarDate;
        public DateTime Time;
        public string RealDate;
        public string SaveName;
        public string ModName;
    }
}

namespace Ship_Game
{
    public class LoadUniverseScreen : GameScreen
    {
        private Vector2 camPos;
        private float camHeight;
        private float GamePace = 1f;
        private float GameScale = 1f;
        private string PlayerLoyalty;
        private ManualResetEvent GateKeeper = new ManualResetEvent(false);
        private SavedGame.UniverseSaveData savedData;

        public LoadUniverseScreen(FileInfo activeFile)
        {
            // DecompressFile has an empty body, so nothing is read from the file and the fields
            // keep their defaults.
            DecompressFile(this, new DoWorkEventArgs(activeFile));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DecompressFile(object info, DoWorkEventArgs e)
        {
        }
    }

    public class ModEntry
    {
        public string ModPath;
    }
}
