/*
 * Routes the player's top-bar overlay input. The hotkeys R, T, Y, U, I, O and P, and clicks on the
 * bar's buttons, push a screen onto the universe screen's ScreenManager. Hovering a button shows a
 * tooltip and updates its press state. The base class keeps the mouse states and the button list
 * in its own fields, and this subclass reads and writes that same storage through Fasterflect
 * delegates. HandleInput stores the mouse state on entry and again on exit, so each call can
 * compare against the state from the call before.
 */
using System.Collections.Generic;
using Fasterflect;
using Ship_Game;
using Ship_Game.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Stardrive_RalreVex.Mods
{
    public class GEmpireUIOverlay: EmpireUIOverlay
    {
        public GEmpireUIOverlay(Empire playerEmpire, GraphicsDevice device, UniverseScreen screen) : base(playerEmpire,device,screen)
        {
        }

        /// <summary>
        /// Fasterflect builds this delegate once per type from the field name "currentMouse" on
        /// EmpireUIOverlay; it returns the value as object, hence the cast in the property below.
        /// </summary>
        static readonly Fasterflect.MemberGetter GetcurrentMouse = typeof(EmpireUIOverlay).DelegateForGetFieldValue("currentMouse");
        /// <summary>
        /// Reading or assigning this property goes straight to the base class field, so base code
        /// that uses currentMouse sees what HandleInput stores here.
        /// </summary>
        MouseState currentMouse
        {
            get { return (MouseState)GetcurrentMouse(this); }
            set { SetcurrentMouse(this, value); }
        }
        static Fasterflect.MemberSetter SetcurrentMouse = typeof(EmpireUIOverlay).DelegateForSetFieldValue("currentMouse");
        
        /// <summary>
        /// Same pattern for the base class's button list; the property hands back the base field's
        /// list itself, so state changes on its buttons are seen by the base class.
        /// </summary>
        static readonly Fasterflect.MemberGetter GetButtons = typeof(EmpireUIOverlay).DelegateForGetFieldValue("Buttons");
        List<Button> Buttons
        {
            get { return (List<Button>)GetButtons(this); }
            set { SetButtons(this, value); }
        }
        static Fasterflect.MemberSetter SetButtons = typeof(EmpireUIOverlay).DelegateForSetFieldValue("Buttons");

        /// <summary>
        /// Holds the mouse state from the end of the previous HandleInput call; the Down test below
        /// depends on it.
        /// </summary>
        static readonly Fasterflect.MemberGetter GetpreviousMouse = typeof(EmpireUIOverlay).DelegateForGetFieldValue("previousMouse");
        MouseState previousMouse
        {
            get { return (MouseState)GetpreviousMouse(this); }
            set { SetpreviousMouse(this, value); }
        }
        static Fasterflect.MemberSetter SetpreviousMouse = typeof(EmpireUIOverlay).DelegateForSetFieldValue("previousMouse");
        

        /// <summary>
        /// Keyboard shortcuts are checked first, then every button is tested against the cursor for
        /// hover, press and click; previousMouse is refreshed last.
        /// </summary>
        public void HandleInput(InputState input)
        {
            // Stored before anything reads it, because CursorPosition and the Down test both use
            // this frame's value.
            currentMouse = Mouse.GetState();
            Vector2 CursorPosition = new Vector2(currentMouse.X, currentMouse.Y);
            // Each shortcut tests only whether the key is held in the current keyboard state, and
            // all of them are skipped whenever GlobalStats.TakingInput is true.
            if (input.CurrentKeyboardState.IsKeyDown(Keys.R) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new ResearchScreenNew(this));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.T) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new BudgetScreen(Ship.universeScreen));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.Y) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new ShipDesignScreen(this));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.U) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new EmpireScreen(Ship.universeScreen.ScreenManager, this));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.I) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new MainDiplomacyScreen(Ship.universeScreen));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.O) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("echo_affirm");
                this.screen.ScreenManager.AddScreen(new GameplayMMScreen(Ship.universeScreen));
            }
            if (input.CurrentKeyboardState.IsKeyDown(Keys.P) && !GlobalStats.TakingInput)
            {
                AudioManager.PlayCue("sd_ui_tactical_pause");
                // The wiki window is a fixed 750 by 600 rectangle anchored at the top-left corner.
                InGameWiki wiki = new InGameWiki(new Rectangle(0, 0, 750, 600))
                {
                    TitleText = Localizer.Token(2304),
                    MiddleText = Localizer.Token(2303)
                };
                this.screen.ScreenManager.AddScreen(wiki);
            }
            foreach (Button b in this.Buttons)
            {
                // A button not under the cursor falls back to Normal, which is what lets the hover
                // sound play again when the cursor next enters it.
                if (!HelperFunctions.CheckIntersection(b.Rect, CursorPosition))
                {
                    b.State = PressState.Normal;
                }
                else
                {
                    string launches = b.launches;
                    if (launches != null)
                    {
                        if (launches == "Research")
                        {
                            // If the player's ResearchTopic is a key of TechTree, the tooltip
                            // shows that tech's localized name from NameIndex; otherwise it shows
                            // token 341.
                            string topicName = ResourceManager.TechTree.ContainsKey(Ship.universeScreen.player.ResearchTopic)
                                ? Localizer.Token(ResourceManager.TechTree[Ship.universeScreen.player.ResearchTopic].NameIndex)
                                : Localizer.Token(341);
                            // The tooltip is token 2306, a blank line, then token 1405, a colon
                            // and the topic name; the last argument is the same letter as the
                            // keyboard shortcut for this target.
                            ToolTip.CreateTooltip(Localizer.Token(2306) +
                                "\n\n" +
                                Localizer.Token(1405) + ": " +
                                topicName,
                                Ship.universeScreen.ScreenManager, "R");
                        }
                        else if (launches == "Budget")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2305), Ship.universeScreen.ScreenManager, "T");
                        }
                        else if (launches == "Main Menu")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2301), Ship.universeScreen.ScreenManager, "O");
                        }
                        else if (launches == "Shipyard")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2297), Ship.universeScreen.ScreenManager, "Y");
                        }
                        else if (launches == "Empire")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2298), Ship.universeScreen.ScreenManager, "U");
                        }
                        else if (launches == "Diplomacy")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2299), Ship.universeScreen.ScreenManager, "I");
                        }
                        else if (launches == "?")
                        {
                            ToolTip.CreateTooltip(Localizer.Token(2302), Ship.universeScreen.ScreenManager, "P");
                        }
                    }
                    // The sound plays only when the button was Normal, that is, on the first frame
                    // the cursor enters it.
                    if (b.State != PressState.Hover && b.State != PressState.Down)
                    {
                        AudioManager.PlayCue("mouse_over4");
                    }
                    b.State = PressState.Hover;
                    // Down needs the left button pressed in both this call and the previous one.
                    // For example, a press begun this frame leaves the button at Hover, and
                    // holding it into the next call turns it Down.
                    if (currentMouse.LeftButton == ButtonState.Pressed && previousMouse.LeftButton == ButtonState.Pressed)
                    {
                        b.State = PressState.Down;
                    }
                    // Hover state and tooltips above are updated on every call, but the launch
                    // actions below run only when input.InGameSelect is set.
                    if (!input.InGameSelect)
                    {
                        continue;
                    }

                    // A button with no launches value can still hover and highlight but opens
                    // nothing.
                    string clickTarget = b.launches;
                    if (clickTarget == null)
                    {
                        continue;
                    }

                    if (clickTarget == "Research")
                    {
                        AudioManager.PlayCue("echo_affirm");
                        screen.ScreenManager.AddScreen(new ResearchScreenNew(this));
                    }
                    else if (clickTarget == "Budget")
                    {
                        AudioManager.PlayCue("echo_affirm");
                        screen.ScreenManager.AddScreen(new BudgetScreen(screen));
                    }
                    else if (clickTarget == "Main Menu")
                    {
                        AudioManager.PlayCue("echo_affirm");
                        screen.ScreenManager.AddScreen(new GameplayMMScreen(screen));
                    }
                    else if (clickTarget == "Shipyard")
                    {
                        AudioManager.PlayCue("echo_affirm");
                        screen.ScreenManager.AddScreen(new ShipDesignScreen(this));
                    }
                    else if (clickTarget == "Empire")
                    {
                        // For Empire and Diplomacy the screen is added before the sound plays; the
                        // other targets play the sound first.
                        screen.ScreenManager.AddScreen(new EmpireScreen(screen.ScreenManager, this));
                        AudioManager.PlayCue("echo_affirm");
                    }
                    else if (clickTarget == "Diplomacy")
                    {
                        screen.ScreenManager.AddScreen(new MainDiplomacyScreen(screen));
                        AudioManager.PlayCue("echo_affirm");
                    }
                    else if (clickTarget == "?")
                    {
                        AudioManager.PlayCue("sd_ui_tactical_pause");
                        InGameWiki wiki = new InGameWiki(new Rectangle(0, 0, 750, 600))
                        {
                            TitleText = Localizer.Token(2304),
                            MiddleText = Localizer.Token(2303)
                        };
                        this.screen.ScreenManager.AddScreen(wiki);
                    }
                }
            }
            // Read again from the device rather than copied from currentMouse, and saved into the
            // base field so the next call's Down test compares against it.
            previousMouse = Mouse.GetState();
        }
    }
}
