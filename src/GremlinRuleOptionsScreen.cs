/*
 * Redraws the game's rule options screen under its own title, reaching the base class's private
 * menu, slider, close button and checkbox fields through Fasterflect getter and setter delegates.
 * The delegates are built once per type from field names, and each wrapping property casts what
 * they return. Draw loads fonts if needed, dims the back buffer, then draws the menu frame, the
 * title, wrapped localized text, the slider, the close button, the checkboxes and the tooltip
 * inside one sprite batch.
 */
using System.Collections.Generic;

using Fasterflect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
namespace Stardrive_RalreVex.Mods
{
    internal class GremlinRuleOptionsScreen: RuleOptionsScreen
    {
        /// <summary>
        /// Lookup is by field name string, so each string must match the base class's field name
        /// exactly.
        /// </summary>
        static readonly MemberGetter GetMainMenu =
            typeof(RuleOptionsScreen).DelegateForGetFieldValue("MainMenu");
        static MemberSetter SetMainMenu =
            typeof(RuleOptionsScreen).DelegateForSetFieldValue("MainMenu");

        /// <summary>
        /// Reads and writes go straight to the base instance's field, so a value assigned here
        /// replaces the one the base class uses.
        /// </summary>
        Menu2 MainMenu
        {
            get => (Menu2)GetMainMenu.Invoke(this);
            set => SetMainMenu(this, value);
        }
        static readonly MemberGetter GetFTLPenaltySlider = typeof(RuleOptionsScreen).DelegateForGetFieldValue("FTLPenaltySlider");
        static MemberSetter SetFTLPenaltySlider = typeof(RuleOptionsScreen).DelegateForSetFieldValue("FTLPenaltySlider");
        FloatSlider FTLPenaltySlider
        {
            get => (FloatSlider)GetFTLPenaltySlider.Invoke(this);
            set => SetFTLPenaltySlider(this, value);
        }
        static readonly MemberGetter Getclose = typeof(RuleOptionsScreen).DelegateForGetFieldValue("close");
        static MemberSetter Setclose = typeof(RuleOptionsScreen).DelegateForSetFieldValue("close");
        CloseButton close
        {
            get => (CloseButton)Getclose.Invoke(this);
            set => Setclose(this, value);
        }

        static readonly MemberGetter GetCheckboxes = typeof(RuleOptionsScreen).DelegateForGetFieldValue("Checkboxes");
        static MemberSetter SetCheckboxes = typeof(RuleOptionsScreen).DelegateForSetFieldValue("Checkboxes");
        List<Checkbox> Checkboxes
        {
            get => (List<Checkbox>)GetCheckboxes.Invoke(this);
            set => SetCheckboxes(this, value);
        }

        public override void Draw(GameTime gameTime)
        {
            // just in case somebody changed settings before we was activated
            if (Fonts.Arial20Bold == null)
                Fonts.LoadContent(Game1.Instance.Content);
            
            // For example, a TransitionAlpha of 255 gives 255 * 2 / 3 = 170, dimming the screen
            // behind the menu to two thirds.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            ScreenManager.SpriteBatch.Begin();
            MainMenu.Draw(Color.Black);

            // Text starts 40 pixels in from the menu's top-left corner, and each line moves down
            // by the font's line spacing plus 2.
            var pos = new Vector2(MainMenu.Menu.X + 40, MainMenu.Menu.Y + 40);
            ScreenManager.SpriteBatch.DrawString(Fonts.Arial20Bold, "Advanced Gremlin Rule Options", pos, Color.White);
            pos.Y += Fonts.Arial20Bold.LineSpacing + 2;

            string text = Localizer.Token(2289);
            // Wrapping to the menu width minus 80 leaves a 40-pixel margin on each side.
            text = HelperFunctions.parseText(Fonts.Arial12, text, MainMenu.Menu.Width - 80);
            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12, text, pos, Color.White);


            FTLPenaltySlider.DrawDecimal(ScreenManager);
            close.Draw(ScreenManager);
            foreach (Checkbox checkbox in Checkboxes)
            {
                checkbox.Draw(ScreenManager);
            }
            // The tooltip is drawn last so it sits above every other element before the batch
            // ends.
            ToolTip.Draw(ScreenManager);
            ScreenManager.SpriteBatch.End();

            
            
        }
    }
}
