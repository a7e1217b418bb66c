using System;
using System.Windows.Forms;
using Stardrive_RalreVex.Mods;

namespace Stardrive_RalreVex
{
    internal static class Program
    {
        /// <summary>
        /// The mod's methods take the host's places before anything of the host runs; the launcher
        /// then shows the settings, and the game runs once Start is pressed.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            GremlinRedirects.Apply();
            Application.EnableVisualStyles();
            var launcher = new Form1();
            Application.Run(launcher);
            if (!launcher.StartGame)
                return;
            using (var game = new Game2())
                game.Run();
        }
    }
}
