/*
 * Replaces the diplomacy screen's agent panel drawing and input handling with versions that add
 * "Repeat Missions" and "Mute Spies" checkboxes and a hire limit. The base class's non-public
 * ScreenManager and selector fields are read and written through Fasterflect delegates wrapped in
 * private properties. Each frame, Draw2 recomputes the limit into the static spyLimitCount and
 * rebuilds both checkboxes. HandleInput2 reads that limit to allow or refuse recruiting, and it
 * sends input to the checkboxes only after Draw2 has created them. The checkbox state lives in the
 * static AutoTrain and SpyMute fields, which are bound through Ref getter/setter pairs.
 */
using Ship_Game;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game.Gameplay;
using System.IO;
using Fasterflect;

namespace Stardrive_RalreVex.Mods
{
    class GremlinAgentComponent : AgentComponent
    {
        /// <summary>
        /// Fasterflect builds this delegate once, when the type is initialised. It reads the base
        /// class field named "ScreenManager" from any instance passed in.
        /// </summary>
        static readonly MemberGetter GetScreenManager = typeof(AgentComponent).DelegateForGetFieldValue("ScreenManager");

        public static MemberSetter SetScreenManager = typeof(AgentComponent).DelegateForSetFieldValue("ScreenManager");
        static readonly MemberGetter Getselector = typeof(AgentComponent).DelegateForGetFieldValue("selector");

        public static MemberSetter Setselector = typeof(AgentComponent).DelegateForSetFieldValue("selector");

        /// <summary>
        /// Every read and write goes through the reflection delegates against this instance, so the
        /// panel uses the ScreenManager held by the base AgentComponent.
        /// </summary>
        private ScreenManager ScreenManager
        {
            get { return (ScreenManager)GetScreenManager(this); }
            set { SetScreenManager(this, value); }
        }

        private Selector selector
        {
            get { return (Selector)Getselector(this); }
            set { Setselector(this, value); }
        }
        /// <summary>
        /// These checkboxes are shared by all instances. They stay null until the first Draw2 call.
        /// </summary>
        static Checkbox CBAutoRepeat;
        static Checkbox cbSpyMute;
        /// <summary>
        /// Repeat Missions starts checked and Mute Spies starts unchecked.
        /// </summary>
        public static bool AutoTrain = true;
        public static bool SpyMute = false;
        /// <summary>
        /// Draw2 overwrites both values on every frame. spyLimitCount is the number of agents that
        /// can still be hired, and it never goes below 0.
        /// </summary>
        public static int empirePlanetSpys = 0;
        public static int spyLimitCount = 0;

        public GremlinAgentComponent(Rectangle r, MainDiplomacyScreen mdscreen) : base(r, mdscreen)
        {
        }

        /// <summary>
        /// The comparisons are strict, so a point on an edge counts as outside. For a rect with
        /// X=10 and Width=20, pos.X of 10 or 30 gives false, while 11 through 29 gives true.
        /// </summary>
        public static bool CheckIntersection(Rectangle rect, Vector2 pos)
        {
            if (pos.X > rect.X && pos.X < rect.X + rect.Width && pos.Y > rect.Y)
            {
                if (pos.Y < rect.Y + rect.Height)
                {
                    return true;
                }
            }
            return false;
        }

        public void Draw2()
        {
            // The fonts are loaded lazily the first time the panel is drawn without them.
            if (Fonts.Arial12Bold == null)
            {
                Fonts.LoadContent(Game1.Instance.Content);
            }
            Primitives2D.FillRectangle(ScreenManager.SpriteBatch, SubRect, Color.Black);
            AgentSL.Draw(ScreenManager.SpriteBatch);
            RecruitButton.Draw(ScreenManager);
            // The 21x20 money icon sits 200 px right of the recruit button. It is centred
            // vertically: for a button with Y=100 and Height=30, the icon's Y is 100+15-10=105.
            Rectangle icon_rect = new Rectangle(RecruitButton.r.X + 200, RecruitButton.r.Y + RecruitButton.r.Height / 2 - 10, 21, 20);
            ScreenManager.SpriteBatch.Draw(ResourceManager.TextureDict["NewUI/icon_money"], icon_rect, Color.White);
            // The text is placed so its line is centred on the icon's middle (icon Y + 10).
            Vector2 costpos = new Vector2(icon_rect.X + 25, icon_rect.Y + 10 - Fonts.Arial12Bold.LineSpacing / 2);
            // This cost label matches the 250 that HandleInput2 checks and deducts.
            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12Bold, "250", costpos, Color.White);
            Ref<bool> autoTrainRef = new Ref<bool>((() => AutoTrain), delegate (bool x)
            {
                AutoTrain = x;
            });
            Vector2 autoRepeatPos = new Vector2(icon_rect.X, icon_rect.Y - 20);
            // A new checkbox is built every frame. Its checked state survives because it reads and
            // writes the static field through the Ref.
            CBAutoRepeat = new Checkbox(autoRepeatPos, "Repeat Missions", autoTrainRef, Fonts.Arial12);
            Ref<bool> spyMuteRef = new Ref<bool>((() => SpyMute), delegate (bool x)
            {
                SpyMute = x;
            });
            Vector2 spyMutePos = new Vector2(icon_rect.X, icon_rect.Y + 20);
            cbSpyMute = new Checkbox(spyMutePos, "Mute Spies", spyMuteRef, Fonts.Arial12);
            CBAutoRepeat.Draw(ScreenManager);
            cbSpyMute.Draw(ScreenManager);
            Rectangle lock_rect = new Rectangle(RecruitButton.r.X, RecruitButton.r.Y + RecruitButton.r.Height + 5, 21, 20);
            ScreenManager.SpriteBatch.Draw(ResourceManager.TextureDict["NewUI/icon_lock"], lock_rect, Color.White);
            Vector2 lockpos = new Vector2(lock_rect.X + 25, lock_rect.Y + 10 - Fonts.Arial12Bold.LineSpacing / 2);
            // The count starts with the player's planets that can build infantry.
            empirePlanetSpys = EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).GetPlanets().Where(canBuildTroops => canBuildTroops.CanBuildInfantry()).Count();
            // If any planet has a "Capital City" building, 2 is added once. Example: 3 infantry
            // planets plus a capital gives 5; with 4 agents, spyLimitCount is 1.
            if (EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).GetPlanets().Where(canBuildTroops => canBuildTroops.BuildingList.Any(building => building.Name == "Capital City")).Count() > 0)
            {
                empirePlanetSpys += 2;
            }
            spyLimitCount = empirePlanetSpys - EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).data.AgentList.Count;
            // This clamp runs after spyLimitCount has been computed, so the number shown is never
            // below 0.
            if (spyLimitCount < 0) spyLimitCount = 0;
            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12Bold, "For Hire : " + spyLimitCount.ToString(), lockpos, Color.White);
            // Only the rows currently scrolled into view are drawn, from indexAtTop up to
            // entriesToDisplay rows or the end of the list.
            for (int j = AgentSL.indexAtTop; j < AgentSL.Entries.Count && j < AgentSL.indexAtTop + AgentSL.entriesToDisplay; j++)
            {
                // An exception in one row stops the drawing of that row only. The loop then moves
                // on to the next entry.
                try
                {
                    ScrollList.Entry e = AgentSL.Entries[j];
                    Agent a = e.item as Agent;
                    Rectangle nameplate = new Rectangle(e.clickRect.X, e.clickRect.Y, 25, 26);
                    ScreenManager.SpriteBatch.Draw(ResourceManager.TextureDict["UI/icon_spy"], nameplate, Color.White);
                    Vector2 namepos = new Vector2(nameplate.X + 30, nameplate.Y);
                    ScreenManager.SpriteBatch.DrawString(Fonts.Arial12Bold, a.Name, namepos, Color.White);
                    namepos.Y += (Fonts.Arial12Bold.LineSpacing + 2);
                    string label = Localizer.Token(a.MissionNameIndex);
                    ScreenManager.SpriteBatch.DrawString(Fonts.Arial12, label, namepos, Color.Gray);
                    // Level stars are right-aligned and step 12 px left per level. For level 3,
                    // they start at width-18, width-30 and width-42 from the row's X.
                    for (int i = 0; i < a.Level; i++)
                    {
                        Rectangle star = new Rectangle(e.clickRect.X + e.clickRect.Width - 18 - 12 * i, e.clickRect.Y, 12, 11);
                        ScreenManager.SpriteBatch.Draw(ResourceManager.TextureDict["UI/icon_star"], star, Color.White);
                    }
                    // A Defending agent shows only its name and mission label, with no target and
                    // no turn count.
                    if ((e.item as Agent).Mission != AgentMission.Defending)
                    {
                        // The target empire's plural name is shown for missions with a non-empty
                        // target empire, except Training and Undercover. Undercover agents instead
                        // show the planet found in PlanetsDict by TargetGUID.
                        if ((e.item as Agent).TargetEmpire != "" && (e.item as Agent).Mission != AgentMission.Training && (e.item as Agent).Mission != AgentMission.Undercover)
                        {
                            Vector2 tempPos = namepos;
                            tempPos.X += 75f;
                            label = Localizer.Token(2199) + ": " + EmpireManager.GetEmpireByName((e.item as Agent).TargetEmpire).data.Traits.Plural;
                            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12, label, tempPos, Color.Gray);
                        }
                        else if ((e.item as Agent).TargetGUID != Guid.Empty && (e.item as Agent).Mission == AgentMission.Undercover)
                        {
                            Vector2 tempPos = namepos;
                            tempPos.X += 75f;
                            label = Localizer.Token(2199) + ": " + Ship.universeScreen.PlanetsDict[(e.item as Agent).TargetGUID].Name;
                            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12, label, tempPos, Color.Gray);
                        }
                        // The turns remaining are shown for every mission except Defending and
                        // Undercover.
                        if ((e.item as Agent).Mission != AgentMission.Undercover)
                        {
                            Vector2 tempPos = namepos;
                            tempPos.X += 193f;
                            label = Localizer.Token(2200) + ": " + (e.item as Agent).TurnsRemaining;
                            ScreenManager.SpriteBatch.DrawString(Fonts.Arial12, label, tempPos, Color.Gray);
                        }
                    }
                }
                catch
                {
                }
            }
            // selector is set by HandleInput2 when the cursor is over a visible agent row.
            if (selector != null)
            {
                selector.Draw();
            }
            // The operations list and its black backing are drawn only after an agent has been
            // selected.
            if (SelectedAgent != null)
            {
                Primitives2D.FillRectangle(ScreenManager.SpriteBatch, OpsSubRect, Color.Black);
                OpsSL.Draw(ScreenManager.SpriteBatch);
                for (int k = OpsSL.indexAtTop; k < OpsSL.Entries.Count && k < OpsSL.indexAtTop + OpsSL.entriesToDisplay; k++)
                {
                    try
                    {
                        ScrollList.Entry e = OpsSL.Entries[k];
                        (e.item as MissionEntry).Draw(ScreenManager, e.clickRect);
                    }
                    catch
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Input is sent to the agent list, then to the ops list if an agent is selected.
        /// Recruiting, hover and selection follow, then the mission entries, and the checkboxes
        /// come last.
        /// </summary>
        public void HandleInput2(InputState input)
        {
            AgentSL.HandleInput(input);
            if (SelectedAgent != null)
            {
                OpsSL.HandleInput(input);
            }
            if (CheckIntersection(RecruitButton.r, input.CursorPosition))
            {
                ToolTip.CreateTooltip(Localizer.Token(2180), ScreenManager);
            }
            if (RecruitButton.HandleInput(input))
            {
                // Recruiting is refused with a sound when money is under 250 or no hire slots
                // remain. The slot count comes from the most recent Draw2, not from a fresh count
                // here.
                if (EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).Money < 250 || spyLimitCount <= 0)
                {
                    AudioManager.PlayCue("UI_Misc20");
                }
                else
                {
                    Empire player = EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty);
                    player.Money -= 250f;
                    string s;
                    // Spy names are read from a file chosen by the empire's ShipType trait. If
                    // that file does not exist, the Humans name file is used.
                    if (File.Exists(string.Concat(new string[]
                    {
                        "Content/NameGenerators/spynames_",
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).data.Traits.ShipType,
                        ".txt"
                    })))
                    {
                        s = File.ReadAllText(string.Concat(new string[]
                        {
                            "Content/NameGenerators/spynames_",
                            EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).data.Traits.ShipType,
                            ".txt"
                        }));
                    }
                    else
                    {
                        s = File.ReadAllText("Content/NameGenerators/spynames_Humans.txt");
                    }
                    // The name file is treated as one comma-separated list.
                    string[] Names = s.Split(new char[]
                    {
                        ','
                    });
                    Agent a = new Agent();
                    a.Name = AgentComponent.GetName(Names);
                    // The new agent is added both to the empire's AgentList and to the visible
                    // scroll list. It then starts on Training with an empty target.
                    EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).data.AgentList.Add(a);
                    AgentSL.AddItem(a);
                    a.AssignMission(AgentMission.Training, player, "");
                }
            }
            // The highlight is cleared on every pass and recreated only while the cursor is over a
            // visible agent row, so it follows the hover.
            selector = null;
            for (int i = AgentSL.indexAtTop; i < AgentSL.Entries.Count && i < AgentSL.indexAtTop + AgentSL.entriesToDisplay; i++)
            {
                try
                {
                    ScrollList.Entry e = AgentSL.Entries[i];
                    if (CheckIntersection(e.clickRect, input.CursorPosition))
                    {
                        selector = new Selector(ScreenManager, e.clickRect);
                        // A click selects the hovered agent. It then re-initialises every mission
                        // entry in OpsSL, including rows that are not visible, before playing the
                        // accept cue.
                        if (input.InGameSelect)
                        {
                            SelectedAgent = e.item as Agent;
                            foreach (ScrollList.Entry op in OpsSL.Entries)
                            {
                                (op.item as MissionEntry).Initialize();
                            }
                            AudioManager.PlayCue("sd_ui_accept_alt3");
                        }
                    }
                }
                catch
                {
                }
            }
            if (SelectedAgent != null)
            {
                // Every visible mission entry receives input. Hovering a row shows that mission's
                // description, unless the cursor is over its DoMission button, which shows token
                // 2198 instead.
                for (int j = OpsSL.indexAtTop; j < OpsSL.Entries.Count && j < OpsSL.indexAtTop + OpsSL.entriesToDisplay; j++)
                {
                    try
                    {
                        ScrollList.Entry e = OpsSL.Entries[j];
                        (e.item as MissionEntry).HandleInput(input);
                        if (CheckIntersection(e.clickRect, input.CursorPosition))
                        {
                            if (!CheckIntersection((e.item as MissionEntry).DoMission.Rect, input.CursorPosition))
                            {
                                ToolTip.CreateTooltip(Localizer.Token((e.item as MissionEntry).DescriptionIndex), ScreenManager);
                            }
                            else
                            {
                                ToolTip.CreateTooltip(Localizer.Token(2198), Ship.universeScreen.ScreenManager);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The checkboxes are skipped until Draw2 has created them at least once.
            if (CBAutoRepeat != null && cbSpyMute != null)
            {
                CBAutoRepeat.HandleInput(input);
                cbSpyMute.HandleInput(input);
            }
        }
    }
}
