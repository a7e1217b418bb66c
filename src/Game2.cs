/*
 * Replaces the startup screen. On the first update after loading finishes, the screen stack is
 * emptied, a GGameLoadingScreen is pushed and fonts are loaded, and then the base update runs.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;
using Microsoft.Xna.Framework;
namespace Stardrive_RalreVex.Mods
{
    public class Game2 : Game1
    {
        public bool game2Loaded = false;
        public Game2():base()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // game2Loaded keeps this block to a single run.
            if (IsLoaded && !game2Loaded)
            {
                game2Loaded = true;
                this.screenManager.screens.Clear();  // hack: we must delete the standard menu screen
                screenManager.AddScreen(new GGameLoadingScreen());

                Fonts.LoadContent(Content);
            }

            base.Update(gameTime);
        }

    }
}
