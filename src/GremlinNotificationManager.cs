/*
 * Adds a spy report, click handling and timed game events on top of the game's
 * NotificationManager. It reaches the base class's private screen and ScreenManager fields, and
 * the UniverseScreen's MaxCamHeight field, through Fasterflect delegates built once in static
 * fields. GremlinUpdate builds a war-and-alliance report from the player's moles and posts it as a
 * notification. HandleInput dismisses clicked notifications, runs their actions and restacks the
 * rest, while Update2 fires date-driven events, applies first-update setup and slides
 * notifications into place. DoRandomEvents may plant Corsair ships near the weakest empire, and
 * the timers and option flags are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Stardrive_RalreVex.Properties;
using Ship_Game;
using Ship_Game.Gameplay;
using Fasterflect;

// ReSharper disable once CheckNamespace

namespace Stardrive_RalreVex.Mods {

    internal class GremlinNotificationManager : NotificationManager {
        
        /// <summary>
        /// Delegates bound to the base class's private screen field; the screen property below
        /// reads and writes through them on each access.
        /// </summary>
        public static readonly MemberGetter Getscreen = typeof (NotificationManager).DelegateForGetFieldValue( "screen" );
        public static MemberSetter Setscreen = typeof (NotificationManager).DelegateForSetFieldValue( "screen" );

        /// <summary>
        /// Same pattern for the base class's private ScreenManager field, used by HandleInput to
        /// open popups.
        /// </summary>
        public static readonly MemberGetter GetScreenManager = typeof (NotificationManager).DelegateForGetFieldValue( "ScreenManager" );
        public static readonly MemberSetter SetScreenManager = typeof (NotificationManager).DelegateForSetFieldValue( "ScreenManager" );

        /// <summary>
        /// Timer is the star date at which the next once-per-date check runs, and FastTimer is the
        /// date of the next 0.1-step event tick. Zero means not yet set, and Update2 resets both on
        /// a manager's first update.
        /// </summary>
        public static float Timer = 0;
        public static float FastTimer = 0;
        public static float CamStore = 0;
        /// <summary>
        /// Option flags read by Update2: AllOutWar turns relations hostile in the date-1000 block,
        /// RandomEvents enables the no-popup event, and Paused is set while notifications exist.
        /// </summary>
        public static bool AllOutWar = false;
        public static bool RandomEvents = false;
        public static bool Paused = false;

        /// <summary>
        /// Reflected access to MaxCamHeight on a UniverseScreen; CameraZoom decides whether Update2
        /// changes it on the first update.
        /// </summary>
        public static readonly MemberGetter Get_zoom = typeof (UniverseScreen).DelegateForGetFieldValue( "MaxCamHeight" );
        public static MemberSetter Set_zoom = typeof (UniverseScreen).DelegateForSetFieldValue( "MaxCamHeight" );
        public static bool CameraZoom = false; 
       
        public GremlinNotificationManager(ScreenManager ScreenManager, UniverseScreen screen) : base(ScreenManager, screen) {
            
        }
       
        // a reference to the UniverseScreen
        
        private UniverseScreen screen {
            get { return (UniverseScreen)Getscreen.Invoke(this); }  
            set { Setscreen.Invoke(this, value); }
        }

        private  ScreenManager ScreenManager {
            get { return (ScreenManager) GetScreenManager.Invoke(this); }
            set { SetScreenManager.Invoke(this, value); }
        }

       /// <summary>
       /// Reads and writes the field on the current screen, so it goes through the screen delegate
       /// first.
       /// </summary>
       private float MaxCamHeight {
           get { return (float) Get_zoom.Invoke(screen); }
           set { Set_zoom.Invoke(screen, value); }
        }

        /// <summary>
        /// Per-manager flag kept in the static dictionary. A manager with no entry reads as false,
        /// and both get and set lock the dictionary.
        /// </summary>
        public bool gamestart
        {
            get { lock (GameStartedByManager) return GameStartedByManager.TryGetValue(this, out bool value) ? value : false; }
            set { lock (GameStartedByManager) GameStartedByManager[this] = value; }
        }

        // this is the host's NotificationManager at run time, so the flag is kept here, one per manager.
        private static readonly Dictionary<NotificationManager, bool> GameStartedByManager = new Dictionary<NotificationManager, bool>();

        /// <summary>
        /// Builds one text block per empire the player has moles in, listing that empire's wars and
        /// alliances, and posts the whole report as a single notification unless an identical one
        /// is already listed.
        /// </summary>
        public void GremlinUpdate()
        {
            string wars = "";
            string alliances = "";
            string report = "";
            // The player's empire supplies the mole list and the name used to leave the player out
            // of the listed relations.
            Empire playerEmpire = EmpireManager.GetEmpireByName(screen.PlayerLoyalty);

            foreach (Empire empire in EmpireManager.EmpireList)
            {
                int count = 0;
                // count adds, for each of the player's moles, how many of this empire's planets
                // carry that mole's planet guid; moles on two of this empire's planets give 2.
                foreach (Mole mole in playerEmpire.data.MoleList)
                {
                    count += empire.GetPlanets().AsParallel().Count(moles => moles.guid == mole.PlanetGuid);
                }

                // Only empires the player has spied on are reported. With no moles anywhere, report
                // stays empty and no notification is added.
                if (count == 0)
                    continue;
                foreach (KeyValuePair<Empire, Relationship> Relations in empire.GetRelations())
                {
                    // Relations that are unknown, or that point at a faction, a defeated empire or
                    // the player's own empire (matched by name), are not listed.
                    if (!Relations.Value.Known || (Relations.Key.isFaction || Relations.Key.data.Defeated) ||
                        (Relations.Value.Name == playerEmpire.data.Traits.Name))
                        continue;
                    if (Relations.Value.AtWar)
                    {
                        wars = wars + (empire.data.Traits.Name + " at war with : " + Relations.Value.Name + " \n ");
                    }
                    if (Relations.Value.Treaty_Alliance)
                    {
                        alliances = alliances + (empire.data.Traits.Name + " allied with : " + Relations.Value.Name + " \n ");
                    }
                }
                // Wars are listed before alliances within each empire block, and a blank line
                // separates the blocks. wars and alliances are cleared so one empire's lines never
                // carry into the next block.
                report = report + wars + alliances + "\n";
                wars = "";
                alliances = "";
            }

            // No empire had moles, so there is nothing to post.
            if (report == "") return;

            // An unchanged report is not posted twice; any change in a war or alliance gives
            // different text and a new notification.
            foreach (Notification existing in NotificationList)
            {
                if (existing.Message == report)
                    return;
            }

            // The click area starts at the top of the notification area and Update2 slides it down
            // to DestinationRect. With two notifications already listed, the destination sits 3×70
            // = 210 pixels above the area's bottom edge.
            var notification = new Notification
            {
                Message = report,
                IconPath = "NewUI/icon_planet_terran_01_mid",
                ClickRect =
                    new Rectangle(NotificationArea.X, NotificationArea.Y, 64, 64),
                DestinationRect =
                    new Rectangle(NotificationArea.X, NotificationArea.Y + NotificationArea.Height - (NotificationList.Count + 1)*70,
                                  64, 64)
            };
            // The add happens under the shared notification lock, the same lock HandleInput and
            // Update2 take while walking the list.
            lock (GlobalStats.NotificationLocker)
            {
                 NotificationList.Add(notification);
            }
        }

        /// <summary>
        /// Handles the mouse for all notifications and returns true when a click dismissed one, so
        /// the caller can treat the input as used.
        /// </summary>
        public bool HandleInput(InputState input) {

            bool handled = false;
            // The mouse position is tested against each notification's ClickRect, which moves as
            // the notification slides.
            var cursorPosition = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            bool pendingRemoval = false;
            lock (GlobalStats.NotificationLocker)
            {
                for (int i = 0; i < NotificationList.Count; i++)
                {
                    Notification notification = NotificationList[i];
                    // Moving the cursor off a notification hides its message again.
                    if (!HelperFunctions.CheckIntersection(notification.ClickRect, cursorPosition))
                    {
                        notification.ShowMessage = false;
                    }
                    else
                    {
                        // A left click counts on the frame the button is released after being
                        // pressed, so one click acts once.
                        if (input.CurrentMouseState.LeftButton == ButtonState.Released &&
                            input.LastMouseState.LeftButton == ButtonState.Pressed)
                        {

                            // Removal is only queued, so the index loop stays valid; the queue is
                            // applied after the loop.
                            NotificationList.QueuePendingRemoval(notification);
                            pendingRemoval = true;
                            var key = notification.Action;
                            if (key != null)
                            {
                                // The action string picks what the click opens. A notification
                                // with no action, or with an action not listed here, is just
                                // dismissed.
                                switch (key)
                                {
                                    case "SnapToPlanet"
                                        :
                                        SnapToPlanet(notification.ReferencedItem1 as Planet);
                                        break;
                                    case "SnapToSystem"
                                        :
                                        SnapToSystem(notification.ReferencedItem1 as SolarSystem);
                                        break;
                                    case "CombatScreen"
                                        :
                                        SnapToCombat(notification.ReferencedItem1 as Planet);
                                        break;
                                    // Opens the event popup with the event's first outcome and
                                    // also applies that outcome to the player's empire.
                                    case "LoadEvent"
                                        :
                                        ScreenManager.AddScreen(new EventPopup(screen,
                                                                               EmpireManager.GetEmpireByName(
                                                                                   screen.PlayerLoyalty),
                                                                               notification.ReferencedItem1 as
                                                                               ExplorationEvent,
                                                                               (notification.ReferencedItem1 as
                                                                                ExplorationEvent).PotentialOutcomes[0]));
                                        (notification.ReferencedItem1 as ExplorationEvent)
                                            .TriggerOutcome(EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                                            (notification.ReferencedItem1 as ExplorationEvent)
                                                                .PotentialOutcomes[0]);
                                        break;
                                    case "ResearchScreen"
                                        :
                                        ScreenManager.AddScreen(new ResearchPopup(screen,
                                                                                  new Rectangle(0, 0, 600, 600),
                                                                                  notification.ReferencedItem1 as
                                                                                  string));
                                        break;
                                }
                            }
                            handled = true;
                        }


                        // A right-button press dismisses a notification without running its
                        // action, except for LoadEvent notifications. When both notification-mod
                        // pause settings are on, it also unpauses the screen that Update2 paused.
                        if (input.CurrentMouseState.RightButton == ButtonState.Pressed &&
                            input.LastMouseState.RightButton == ButtonState.Released && notification.Action != "LoadEvent")
                        {
                            
                            AudioManager.PlayCue("sub_bass_whoosh");
                            NotificationList.QueuePendingRemoval(notification);
                            pendingRemoval = true;
                            handled = true;
                            if ((Settings.Default.OptionNotificationMod && Settings.Default.OptionNotificationModPause))
                            {
                                screen.Paused = false;
                            }
                        }
                        // The hovered notification shows its message, even one just queued for
                        // removal this frame.
                        notification.ShowMessage = true;
                    }
                }
            }

            lock (GlobalStats.NotificationLocker)
            {
                // Queued removals from this frame are applied here, after the walk over the list
                // has finished.
                NotificationList.ApplyPendingRemovals();

                if (pendingRemoval)
                {
                    // Restacks the remaining notifications from the bottom, 70 pixels apart: index
                    // 0 sits 70 above the bottom edge and index 2 sits 210 above it. Resetting the
                    // transition time makes Update2 slide each one again from its current Y, while
                    // only the X of the click area is snapped.
                    for (int i = 0; i < NotificationList.Count; i++)
                    {
                        Notification notification = NotificationList[i];
                        notification.DestinationRect =
                            new Rectangle(NotificationArea.X,
                                          NotificationArea.Y + NotificationArea.Height - (i + 1)*70, 64, 64);
                        notification.transitionElapsedTime = 0;
                        notification.ClickRect = new Rectangle(NotificationArea.X, notification.ClickRect.Y,
                                                               notification.ClickRect.Width,
                                                               notification.ClickRect.Height);
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// Per-frame step: runs 0.1-date event ticks, first-update setup, once-per-date events,
        /// then the notification slide animation and auto-pause.
        /// </summary>
        public void Update2(float elapsedTime)
        {

            // A manager's first update starts a new or loaded game, so the timers of an earlier game
            // in this session are dropped.
            if (!gamestart)
                Timer = FastTimer = 0;
            // Timer starts at the current star date, so the once-per-date block below runs on the
            // first update.
            if (Timer == 0)
                Timer = screen.StarDate;

            #region Events

            // With FastTimer at 0 and star date 1000.0, it becomes 1000.2; once the date reaches
            // 1000.2 it moves to 1000.3, and so on.
            if (FastTimer <= screen.StarDate)
            {
                if (FastTimer == 0)
                    FastTimer = screen.StarDate + 0.2f;
                else
                    FastTimer = screen.StarDate + 0.1f;

                // If a RandomEvent is defined, its popup opens and its first outcome is applied on
                // every tick.
                if (ResourceManager.EventsDict.ContainsKey("RandomEvent"))
                {
                    ExplorationEvent randomEvent = ResourceManager.EventsDict["RandomEvent"];
                    screen.ScreenManager.AddScreen(new EventPopup(screen, EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                                           randomEvent,
                                                           randomEvent.PotentialOutcomes[0]));
                    randomEvent.TriggerOutcome(EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                               randomEvent.PotentialOutcomes[0]);
                }

                // The no-popup event is handed to GremlinExplorationEvent only when RandomEvents
                // is on.
                if (ResourceManager.EventsDict.ContainsKey("RandomEventNoPop") && RandomEvents)
                {
                    var events = new GremlinExplorationEvent();
                    events.GremlinEvents(screen, ResourceManager.EventsDict["RandomEventNoPop"]);
                }
            }


            // First-update setup, run once per manager because the flag is set straight away.
            if (!gamestart)
            {
                gamestart = true;
                if (CameraZoom)
                {
                    // At a scale below 2 the camera height grows by a quarter, so 10,000,000
                    // becomes 12,500,000, while 20,000,000 would become 25,000,000 and is held at
                    // 23,000,000. The checks are separate, and a scale that meets both ends at
                    // 7,000,000.
                    if (UniverseScreen.GameScaleStatic < 2)
                    {
                        MaxCamHeight *= 1.25f;
                        if (MaxCamHeight > 23000000)
                        {
                            MaxCamHeight = 23000000;
                        }
                    }
                    if (UniverseScreen.GameScaleStatic > 1)
                        MaxCamHeight = 7000000;
                }

                // These two designs are switched to the Remnant style on each manager's first
                // update.
                ResourceManager.ShipsDict["Heavy Drone"].shipData.ShipStyle = "Remnant";
                ResourceManager.ShipsDict["Xeno Fighter"].shipData.ShipStyle = "Remnant";
        }

            // Once-per-date block; Timer is moved one date ahead at its end.
            if (Timer <= screen.StarDate){
                // Runs only while Timer equals exactly 1000, as when the first update sees star
                // date 1000.
                if (Timer == 1000)
                {
                    // The GameStart event opens its popup and has its first outcome applied to the
                    // player's empire.
                    if (ResourceManager.EventsDict.ContainsKey("GameStart"))
                    {
                        ExplorationEvent evt = ResourceManager.EventsDict["GameStart"];
                        screen.ScreenManager.AddScreen(new EventPopup(screen, EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                                               evt,
                                                               evt.PotentialOutcomes[0]));
                        evt.TriggerOutcome(EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                           evt.PotentialOutcomes[0]);
                    }

                    foreach (Empire empire in EmpireManager.EmpireList)
                    {
                        if (AllOutWar)
                        {
                            foreach (KeyValuePair<Empire, Relationship> relationship in empire.GetRelations())
                            {
                                if (relationship.Key.isFaction || relationship.Key.data.Defeated)
                                    continue;
                                // Every relation to a non-faction, undefeated empire is made
                                // hostile, with very low trust and high anger.
                                relationship.Value.Posture = Posture.Hostile;
                                relationship.Value.Trust = -500;
                                relationship.Value.TotalAnger = 1000;
                                relationship.Value.Anger_DiplomaticConflict = 500;
                                relationship.Value.Anger_FromShipsInOurBorders = 500;
                                relationship.Value.Anger_MilitaryConflict = 500;
                                relationship.Value.Anger_TerritorialConflict = 500;
                            }
                        }

                        // With OptionStartingRichness on, each owned planet that has a Capital
                        // City building and mineral richness below 2 is raised to 2.
                        if (Settings.Default.OptionStartingRichness){
                            foreach (Planet planet in empire.GetPlanets())
                            {
                                foreach (var building in planet.BuildingList)
                                {
                                    if ((building.Name != "Capital City") || (planet.MineralRichness >= 2)) continue;
                                    planet.MineralRichness = 2;
                                    break;
                                }
                            }
                        }
                    }

                }

                // The event key is the date cut to a whole number, so star date 1003.4 looks up
                // "1003"; Timer then becomes 1004.4, so the next check uses "1004".
                var starDate = (int) screen.StarDate;
                if (ResourceManager.EventsDict.ContainsKey(starDate.ToString()))
                {
                    ExplorationEvent evt = ResourceManager.EventsDict[starDate.ToString()];
                    screen.ScreenManager.AddScreen(new EventPopup(screen, EmpireManager.GetEmpireByName(screen.PlayerLoyalty), evt,
                                                           evt.PotentialOutcomes[0]));
                    evt.TriggerOutcome(EmpireManager.GetEmpireByName(screen.PlayerLoyalty),
                                       evt.PotentialOutcomes[0]);
                }
                Timer = screen.StarDate + 1f;
            }

            #endregion

            lock (GlobalStats.NotificationLocker)
            {
                for (int i = 0; i < NotificationList.Count; i++)
                {
                    Notification notification = NotificationList[i];
                    notification.transitionElapsedTime += elapsedTime;

                    // The slide weight grows with the square of elapsed time over duration:
                    // halfway through the transition the weight is 0.25, so movement starts
                    // slowly.
                    float slideWeight =
                        ((float) Math.Pow(notification.transitionElapsedTime / notification.transDuration,
                                          2));
                    notification.ClickRect.Y =
                        (int) MathHelper.SmoothStep(notification.ClickRect.Y, notification.DestinationRect.Y,
                                                    slideWeight);
                    // With both pause settings on, a view state above 1 and the notification at or
                    // past its destination, the game is paused until a right-click dismissal
                    // clears it.
                    if ((Settings.Default.OptionNotificationMod &&
                         Settings.Default.OptionNotificationModPause)
                        && (int) screen.viewState > 1 && notification.ClickRect.Y >= notification.DestinationRect.Y)
                    {
                        screen.Paused = true;
                        
                    }
                    // The static Paused flag becomes true whenever the list holds any notification
                    // during this update.
                    Paused = true;
                }
            }

        }

        /// <summary>
        /// At random, places a Corsair gunship at an uninhabitable planet in the weakest empire's
        /// least defended system, adds an asteroid base there if none is tethered to that planet,
        /// and sometimes declares war.
        /// </summary>
        public void DoRandomEvents()
        {

            // The raid goes ahead only when GetRandomIndex(25) returns 1.
            if (HelperFunctions.GetRandomIndex(25) != 1) return;

            Empire corsairs = EmpireManager.GetEmpireByName("Corsairs");
            if (corsairs.data.Defeated) return;

            // Defeated empires, factions and the Corsairs themselves are never raided.
            Empire targetEmpire =
                EmpireManager.EmpireList
                    .Where(empire => !empire.data.Defeated && !empire.isFaction && empire != corsairs)
                    .OrderBy(empire => empire.GetForcePoolStrength())
                    .FirstOrDefault();

            // From the target's systems that hold at least one uninhabitable planet, the one where
            // the target has the least strength present is chosen.
            SolarSystem piratetarget =
                targetEmpire.GetOwnedSystems().AsParallel()
                    .Where(system => system.PlanetList.Count(planet => !planet.habitable) > 0)
                    .OrderBy(system => system.GetActualStrengthPresent(targetEmpire))
                    .FirstOrDefault();
            if (piratetarget == null)
                return;

            Planet uninhabitableTarget = piratetarget.PlanetList.Where(planet => !planet.habitable).FirstOrDefault();
            if (uninhabitableTarget == null)
                return;

            BatchRemovalCollection<Ship> Ships = corsairs.GetShips();

            //get asteroid base near the target
            Ship corsairasteroidbase = Ships.Where(ship => ship.GetTether() == uninhabitableTarget).FirstOrDefault();
            // A new base is created and tethered only when no Corsair ship is already tethered to
            // the planet, which keeps one base per planet.
            if (corsairasteroidbase == null)
            {
               Ship newBase = ResourceManager.CreateShipAt("Corsair Asteroid Base",EmpireManager.GetEmpireByName("Corsairs"),
                                    uninhabitableTarget, true);
                newBase.TetherToPlanet(uninhabitableTarget);
            }
        
            // A gunship is added on every raid that gets this far, whether or not a base already
            // existed.
            ResourceManager.CreateShipAt("Captured Gunship",EmpireManager.GetEmpireByName("Corsairs"),
                                    uninhabitableTarget, true);

            // Only when GetRandomIndex(5) returns 1 do the Corsairs declare a skirmish war on the
            // target.
            if (HelperFunctions.GetRandomIndex(5) == 1)
            {
                corsairs.GetGSAI().DeclareWarFromEvent(targetEmpire, WarType.SkirmishWar);
            }
        }
    }
}
