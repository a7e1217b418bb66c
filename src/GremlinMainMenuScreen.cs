/*
 * Extends the game's main menu so that the version text also shows Form1.Version, and adds a
 * new-game entry point that clears GremlinEmpire.NotifiedSystem and then opens either the mod's
 * race design screen or the stock one, depending on a saved setting.
 */
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Stardrive_RalreVex.Mods
{
    public class GremlinMainMenuScreen : Ship_Game.MainMenuScreen
    {
        /// <summary>
        /// This is static, so the version text is extended only on the first construction of this
        /// screen in the process, and later menus don't repeat the suffix.
        /// </summary>
        public static bool Ranonce = false;
        public GremlinMainMenuScreen()
            : base() 
        {
            if (!Ranonce)
                Ship_Game.MainMenuScreen.Version = Ship_Game.MainMenuScreen.Version +"\n"+ Form1.Version;
            Ranonce = true;
        }

        public void OnPlayGame2()
        {

            // The dictionary is replaced with an empty one before setup begins, so the new game
            // starts with no entries in it.
            GremlinEmpire.NotifiedSystem = new GremlinSerializableDictionary<string, bool>();
            if (Stardrive_RalreVex.Properties.Settings.Default.OptionMapChanges == true)
            {
                RaceDesignScreen SetupGame = new RaceDesignScreen(this.ScreenManager.GraphicsDevice, this);
                this.ScreenManager.AddScreen(SetupGame);
            }
            else
            {
                Ship_Game.RaceDesignScreen SetupGame = new Ship_Game.RaceDesignScreen(this.ScreenManager.GraphicsDevice, this);
                this.ScreenManager.AddScreen(SetupGame);
            }
        }

    }

}
