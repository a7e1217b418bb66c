using Fasterflect;
using Microsoft.Xna.Framework;
using Ship_Game;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// The host's loading screen, except that the mod's main menu opens where the host's would.
    /// </summary>
    public class GGameLoadingScreen : GameLoadingScreen
    {
        private static readonly MemberGetter Getready = typeof(GameLoadingScreen).DelegateForGetFieldValue("ready");

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The host loads its resources first; once it is ready it would open its own menu.
            if ((bool)Getready(this))
            {
                ScreenManager.AddScreen(new GremlinMainMenuScreen());
                ExitScreen();
                return;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
