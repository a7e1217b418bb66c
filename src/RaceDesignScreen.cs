/*
 * Replaces the engage step of the host's race design screen. The player's choices are read from
 * the host's private fields through reflection delegates, and the player empire is built by the
 * host's private CreatePlayerEmpire. All of these go to GremlinCreatingNewGameScreen, together
 * with the mod's main menu, before this screen exits.
 */
using System;
using Fasterflect;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// The host's race design screen, except that engaging starts the mod's creating screen, which
    /// returns to the mod's main menu.
    /// </summary>
    public class RaceDesignScreen : Ship_Game.RaceDesignScreen
    {
        /// <summary>
        /// The player's choices live in private fields of the host's screen, reached by name.
        /// </summary>
        private static readonly MemberGetter GetGalaxySize = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("GalaxySize");
        private static readonly MemberGetter GetStarNumModifier = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("StarNumModifier");
        private static readonly MemberGetter GetEmpireToRemoveName = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("EmpireToRemoveName");
        private static readonly MemberGetter GetnumOpponents = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("numOpponents");
        private static readonly MemberGetter Getmode = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("mode");
        private static readonly MemberGetter GetGameScale = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("GameScale");
        private static readonly MemberGetter Getdifficulty = typeof(Ship_Game.RaceDesignScreen).DelegateForGetFieldValue("difficulty");
        /// <summary>
        /// The empty Type array selects the overload of CreatePlayerEmpire that takes no
        /// parameters.
        /// </summary>
        private static readonly MethodInvoker CreatePlayerEmpireInvoker = typeof(Ship_Game.RaceDesignScreen).DelegateForCallMethod(
            "CreatePlayerEmpire", new Type[] {
            });

        /// <summary>
        /// The menu is kept from the constructor because the new-game screen started in OnEngage
        /// needs it.
        /// </summary>
        private GremlinMainMenuScreen mainMenu;

        public RaceDesignScreen(GraphicsDevice device, GremlinMainMenuScreen mainMenu)
            : base(device, mainMenu)
        {
            this.mainMenu = mainMenu;
        }

        public override void OnEngage()
        {
            var playerEmpire = (Empire)CreatePlayerEmpireInvoker.Invoke(this);
            // Each getter returns the field's value as object, and the casts unbox it, which needs
            // the exact stored type: a field holding a double would make (float) throw
            // InvalidCastException here.
            ScreenManager.AddScreen(new GremlinCreatingNewGameScreen(playerEmpire, (string)GetGalaxySize(this), (float)GetStarNumModifier(this),
                (string)GetEmpireToRemoveName(this), (int)GetnumOpponents(this), (GameMode)Getmode(this), (int)GetGameScale(this),
                (UniverseData.GameDifficulty)Getdifficulty(this), mainMenu));
            ExitScreen();
        }
    }
}
