/*
 * Applies the effects of exploration-event outcomes to empires: artifacts, money and research or
 * production bonuses, tech unlocks, buildings, troops and ships. Each entry point picks one
 * Outcome from a PotentialOutcomes list by adding up each outcome's Chance until the running total
 * reaches a random roll. It then mutates that shared Outcome object (chosen planet, artifact,
 * WeHadIt, fallback money) and applies it to the game state. TriggerOutcome2 applies a given
 * outcome to one empire, and TriggerPlanetEvent2 does the same for an event found on a planet.
 * GremlinEvents drives universe-wide random events, reading keyword flags from the outcome's
 * DescriptionText to choose targets and spawn rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ship_Game;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Event subclass whose methods all work on the static ResourceManager, EmpireManager and
    /// UniverseScreen collections rather than on per-instance state, apart from PotentialOutcomes
    /// read in TriggerPlanetEvent2.
    /// </summary>
    public class GremlinExplorationEvent : Ship_Game.ExplorationEvent
    {
        /// <summary>
        /// Returns a random index in 0..Count-1 by truncating a float drawn between 0 and Count +
        /// 0.95, then clamping the top value. With Count 4 the draw is at most 4.95, which
        /// truncates to 0..4, and 4 is clamped to 3. A Count of 0 gives -1, so the callers below
        /// only use it when their list has at least one entry.
        /// </summary>
        public static int GetRandomIndex(int Count)
        {
            var result = (int) Ship_Game.RandomMath.RandomBetween(0f, Count + 0.95f);
            if (result > Count - 1)
            {
                result = Count - 1;
            }
            return result;
        }

        /// <summary>
        /// Applies an already chosen outcome to the Triggerer empire without rolling, in this
        /// order: secret tech, Armageddon flag, artifact, tech unlock, money and bonuses, random
        /// planet with building, troops, and ships. The artifact step must run before the money
        /// step, because its empty-pool fallback sets MoneyGranted, which is only paid out further
        /// down.
        /// </summary>
        public void TriggerOutcome2(Ship_Game.Empire Triggerer, Ship_Game.Outcome triggeredOutcome)
        {
            // Revealing a secret tech marks both the "Secret" entry and the named tech as
            // discovered in the empire's tech dictionary.
            if (triggeredOutcome.SecretTechDiscovered != null)
            {
                Triggerer.GetTDict()["Secret"].Discovered = true;
                Triggerer.GetTDict()[triggeredOutcome.SecretTechDiscovered].Discovered = true;
            }
            // This sets a global flag that affects the whole game, not only Triggerer, and nothing
            // here ever clears it.
            if (triggeredOutcome.BeginArmageddon)
            {
                Ship_Game.GlobalStats.RemnantArmageddon = true;
            }
            if (triggeredOutcome.GrantArtifact)
            {
                // Only artifacts not yet marked Discovered in the global ArtifactsDict are
                // eligible. Discovery is global, so an artifact taken by any empire is never
                // handed out again through this path.
                List<Ship_Game.Artifact> unseenArtifacts = new List<Ship_Game.Artifact>();
                foreach (
                    System.Collections.Generic.KeyValuePair<string, Ship_Game.Artifact> artifact in
                        Ship_Game.ResourceManager.ArtifactsDict)
                {
                    if (artifact.Value.Discovered)
                    {
                        continue;
                    }
                    unseenArtifacts.Add(artifact.Value);
                }
                // When every artifact is already discovered, the outcome pays 500 money instead.
                // This value is written onto the outcome object and added to Money at the money
                // step further down.
                if (unseenArtifacts.Count <= 0)
                {
                    triggeredOutcome.MoneyGranted = 500;
                }
                else
                {
                    // Picks a random artifact index the same way GetRandomIndex does, but with a
                    // 0.8 margin. With 3 candidates the draw is at most 3.8, which truncates to
                    // 0..3, and 3 is clamped to 2.
                    int index = (int) Ship_Game.RandomMath.RandomBetween(0f, unseenArtifacts.Count + 0.8f);
                    if (index > unseenArtifacts.Count - 1)
                    {
                        index = unseenArtifacts.Count - 1;
                    }
                    // The artifact goes into the empire's owned list and is also marked Discovered
                    // in the global dictionary, which takes it out of every later candidate list.
                    Triggerer.data.OwnedArtifacts.Add(unseenArtifacts[index]);
                    Ship_Game.ResourceManager.ArtifactsDict[unseenArtifacts[index].Name].Discovered = true;
                    // The artifact is stored on the outcome so that the bonus checks below, and
                    // anything that later reads the outcome, see which artifact was granted.
                    triggeredOutcome.SetArtifact(unseenArtifacts[index]);
                    // Each positive artifact modifier is added scaled by the empire's Spiritual
                    // trait, as mod + mod × Spiritual. For example, a DiplomacyMod of 0.2 with
                    // Spiritual 0.5 adds 0.3. A modifier of zero or below is skipped entirely.
                    if (triggeredOutcome.GetArtifact().DiplomacyMod > 0f)
                    {
                        Triggerer.data.Traits.DiplomacyMod =
                            Triggerer.data.Traits.DiplomacyMod + triggeredOutcome.GetArtifact().DiplomacyMod +
                            triggeredOutcome.GetArtifact().DiplomacyMod*Triggerer.data.Traits.Spiritual;
                    }
                    // The empire-wide fertility bonus gets the plain FertilityMod, while each
                    // planet the empire owns right now gets the Spiritual-scaled amount added to
                    // its current Fertility. Planets gained later get only what the empire bonus
                    // gives them.
                    if (triggeredOutcome.GetArtifact().FertilityMod > 0f)
                    {
                        Triggerer.data.EmpireFertilityBonus =
                            Triggerer.data.EmpireFertilityBonus + triggeredOutcome.GetArtifact().FertilityMod;
                        foreach (Ship_Game.Planet p in Triggerer.GetPlanets())
                        {
                            p.Fertility = p.Fertility + triggeredOutcome.GetArtifact().FertilityMod +
                                                  triggeredOutcome.GetArtifact().FertilityMod*
                                                  Triggerer.data.Traits.Spiritual;
                        }
                    }
                    // The remaining modifiers (ground combat, module HP, flat money, production,
                    // reproduction, research, sensors, shield penetration) follow the same
                    // positive-only, Spiritual-scaled pattern, each on its own field of data or
                    // data.Traits.
                    if (triggeredOutcome.GetArtifact().GroundCombatMod > 0f)
                    {
                        Triggerer.data.Traits.GroundCombatModifier =
                            Triggerer.data.Traits.GroundCombatModifier + triggeredOutcome.GetArtifact().GroundCombatMod +
                            triggeredOutcome.GetArtifact().GroundCombatMod*Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().ModuleHPMod > 0f)
                    {
                        Triggerer.data.Traits.ModHpModifier = Triggerer.data.Traits.ModHpModifier +
                                                      triggeredOutcome.GetArtifact().ModuleHPMod +
                                                      triggeredOutcome.GetArtifact().ModuleHPMod*
                                                      Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().PlusFlatMoney > 0f)
                    {
                        Triggerer.data.FlatMoneyBonus = Triggerer.data.FlatMoneyBonus +
                                                        triggeredOutcome.GetArtifact().PlusFlatMoney +
                                                        triggeredOutcome.GetArtifact().PlusFlatMoney*
                                                        Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().ProductionMod > 0f)
                    {
                        Triggerer.data.Traits.ProductionMod = Triggerer.data.Traits.ProductionMod +
                                                      triggeredOutcome.GetArtifact().ProductionMod +
                                                      triggeredOutcome.GetArtifact().ProductionMod*
                                                      Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().ReproductionMod > 0f)
                    {
                        Triggerer.data.Traits.ReproductionMod = Triggerer.data.Traits.ReproductionMod +
                                                          triggeredOutcome.GetArtifact().ReproductionMod +
                                                          triggeredOutcome.GetArtifact().ReproductionMod*
                                                          Triggerer.data.Traits.Spiritual;
                    }
                    // The artifact's research bonus stacks with the outcome's ScienceBonus, which
                    // is added to the same ResearchMod field a few steps later.
                    if (triggeredOutcome.GetArtifact().ResearchMod > 0f)
                    {
                        Triggerer.data.Traits.ResearchMod = Triggerer.data.Traits.ResearchMod + triggeredOutcome.GetArtifact().ResearchMod +
                                                  triggeredOutcome.GetArtifact().ResearchMod*
                                                  Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().SensorMod > 0f)
                    {
                        Triggerer.data.SensorModifier = Triggerer.data.SensorModifier +
                                                        triggeredOutcome.GetArtifact().SensorMod +
                                                        triggeredOutcome.GetArtifact().SensorMod*
                                                        Triggerer.data.Traits.Spiritual;
                    }
                    if (triggeredOutcome.GetArtifact().ShieldPenBonus > 0f)
                    {
                        Triggerer.data.ShieldPenBonusChance = Triggerer.data.ShieldPenBonusChance +
                                                                    triggeredOutcome.GetArtifact().ShieldPenBonus +
                                                                    triggeredOutcome.GetArtifact().ShieldPenBonus*
                                                                    Triggerer.data.Traits.Spiritual;
                    }
                }
            }
            // WeHadIt records on the outcome whether the tech was already unlocked before this
            // event. UnlockTech is only called when it was not.
            if (triggeredOutcome.UnlockTech != null)
            {
                if (!Triggerer.GetTDict()[triggeredOutcome.UnlockTech].Unlocked)
                {
                    Triggerer.UnlockTech(triggeredOutcome.UnlockTech);
                    triggeredOutcome.WeHadIt = false;
                }
                else
                {
                    triggeredOutcome.WeHadIt = true;
                }
            }
            // Money and the two trait bonuses are plain additions with no Spiritual scaling.
            // Outcome values are added as they are, so a negative value would take away.
            Triggerer.Money = Triggerer.Money + triggeredOutcome.MoneyGranted;
            Triggerer.data.Traits.ResearchMod = Triggerer.data.Traits.ResearchMod + triggeredOutcome.ScienceBonus;
            Triggerer.data.Traits.ProductionMod = Triggerer.data.Traits.ProductionMod + triggeredOutcome.IndustryBonus;
            // The tile stays null unless a random planet is chosen below, and the troop spawn
            // further down depends on it being set.
            Ship_Game.PlanetGridSquare tile = null;
            // Candidate planets come from every solar system in the universe and must be habitable
            // and have no owner.
            if (triggeredOutcome.SelectRandomPlanet)
            {
                List<Ship_Game.Planet> potentialplanets = new List<Ship_Game.Planet>();
                foreach (Ship_Game.SolarSystem ss in Ship_Game.UniverseScreen.SolarSystemList)
                {
                    foreach (Ship_Game.Planet p in ss.PlanetList)
                    {
                        if (!p.habitable || p.Owner != null)
                        {
                            continue;
                        }
                        potentialplanets.Add(p);
                    }
                }
                // The outcome is shared, so a planet picked on an earlier roll is dropped first.
                triggeredOutcome.SetPlanet(null);
                if (potentialplanets.Count > 0)
                {
                    // SetPlanet is only called with a real planet when at least one candidate
                    // exists. Otherwise the planet stays null from the reset above, and the
                    // building, troop and ship steps are skipped.
                    triggeredOutcome.SetPlanet(potentialplanets[GetRandomIndex(potentialplanets.Count)]);
                }
                if (triggeredOutcome.GetPlanet() != null)
                {
                    // The building and troops are anchored to the tile at index 17 of the chosen
                    // planet's TilesList.
                    tile = triggeredOutcome.GetPlanet().TilesList[17];
                    if (triggeredOutcome.SpawnBuildingOnPlanet != null)
                    {
                        // A building is spawned only when the outcome names one.
                        // AssignBuildingToSpecificTile places it on the fixed anchor tile.
                        Ship_Game.Building b = Ship_Game.ResourceManager.GetBuilding(triggeredOutcome.SpawnBuildingOnPlanet);
                        triggeredOutcome.GetPlanet().AssignBuildingToSpecificTile(b, tile);
                    }
                }
            }
            // Troops spawn only when a planet was chosen in this call, because tile is set only
            // inside that branch.
            if (tile != null && triggeredOutcome.GetPlanet() != null && triggeredOutcome.TroopsToSpawn != null)
            {
                foreach (var item in triggeredOutcome.TroopsToSpawn)
                {
                    // Each troop name is looked up in TroopsDict, created for the "Unknown"
                    // empire, and then handed to "The Remnant". So the placed troops belong to
                    // "The Remnant".
                    Ship_Game.Troop newtroop = Ship_Game.ResourceManager.CreateTroop(
                        Ship_Game.ResourceManager.TroopsDict[item], Ship_Game.EmpireManager.GetEmpireByName("Unknown"));
                    newtroop.SetOwner(Ship_Game.EmpireManager.GetEmpireByName("The Remnant"));
                    // If no tile near the anchor is free, AssignTroopToTile is used as the
                    // fallback placement on the same planet.
                    if (!triggeredOutcome.GetPlanet().AssignTroopToNearestAvailableTile(newtroop, tile))
                    {
                        triggeredOutcome.GetPlanet().AssignTroopToTile(newtroop);
                    }
                }
            }
            // The ships spawned here come from RemnantShipsToSpawn. SpawnFleetInOrbitOfPlanet only
            // acts as a null check gating this step.
            if (triggeredOutcome.GetPlanet() != null && triggeredOutcome.SpawnFleetInOrbitOfPlanet != null)
            {
                foreach (var item in triggeredOutcome.RemnantShipsToSpawn)
                {
                    Ship_Game.Gameplay.Ship s = Ship_Game.ResourceManager.CreateShipAt(item,
                                                                        Ship_Game.EmpireManager.GetEmpireByName(
                                                                            "The Remnant"), triggeredOutcome.GetPlanet(),
                                                                        true);
                    // Every ship spawned this way is owned by "The Remnant" and starts in the
                    // Exterminate AI state.
                    s.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                }
            }
        }

        /// <summary>
        /// Resolves an event triggered on planet p at the grid square eventLocation. It rolls an
        /// outcome from this event's PotentialOutcomes, applies it to Triggerer and the planet, and
        /// shows a popup when Triggerer is the player.
        /// </summary>
        public void TriggerPlanetEvent2(Ship_Game.Planet p, Ship_Game.Empire Triggerer,
            Ship_Game.PlanetGridSquare eventLocation, Ship_Game.Empire PlayerEmpire, Ship_Game.UniverseScreen screen)
        {
            // The roll is a whole number from 0 to 100. Outcomes are matched on the running Chance
            // total, so with Chances 20, 30 and 50, a roll of 15 picks the first, 45 picks the
            // second (45 > 20 but 45 ≤ 50), and 100 picks the third.
            int howLucky = (int) Ship_Game.RandomMath.RandomBetween(0f, 100f);
            // If the roll is higher than every running total, this fresh Outcome is kept and
            // applied instead of any listed one.
            Ship_Game.Outcome triggeredOutcome = new Ship_Game.Outcome();
            int cumulativeChance = 0;
            foreach (Ship_Game.Outcome outcome in this.PotentialOutcomes)
            {
                cumulativeChance += outcome.Chance;
                if (howLucky > cumulativeChance)
                {
                    continue;
                }
                // The chosen outcome is the shared object from PotentialOutcomes, so values set on
                // it below, such as the 500 money fallback, stay on it for later rolls of this
                // event.
                triggeredOutcome = outcome;
                break;
            }
            if (triggeredOutcome != null)
            {
                if (triggeredOutcome.SecretTechDiscovered != null)
                {
                    Triggerer.GetTDict()["Secret"].Discovered = true;
                    Triggerer.GetTDict()[triggeredOutcome.SecretTechDiscovered].Discovered = true;
                }
                // The artifact grant works the same way as in TriggerOutcome2, including the
                // 500-money fallback, which is paid out in the money step after the building
                // changes.
                if (triggeredOutcome.GrantArtifact)
                {
                    List<Ship_Game.Artifact> unseenArtifacts = new List<Ship_Game.Artifact>();
                    foreach (
                        System.Collections.Generic.KeyValuePair<string, Ship_Game.Artifact> artifact in
                            Ship_Game.ResourceManager.ArtifactsDict)
                    {
                        if (artifact.Value.Discovered)
                        {
                            continue;
                        }
                        unseenArtifacts.Add(artifact.Value);
                    }
                    if (unseenArtifacts.Count <= 0)
                    {
                        triggeredOutcome.MoneyGranted = 500;
                    }
                    else
                    {
                        int index = (int) Ship_Game.RandomMath.RandomBetween(0f, unseenArtifacts.Count + 0.8f);
                        if (index > unseenArtifacts.Count - 1)
                        {
                            index = unseenArtifacts.Count - 1;
                        }
                        Triggerer.data.OwnedArtifacts.Add(unseenArtifacts[index]);
                        Ship_Game.ResourceManager.ArtifactsDict[unseenArtifacts[index].Name].Discovered = true;
                        triggeredOutcome.SetArtifact(unseenArtifacts[index]);
                        if (triggeredOutcome.GetArtifact().DiplomacyMod > 0f)
                        {
                            Triggerer.data.Traits.DiplomacyMod =
                                Triggerer.data.Traits.DiplomacyMod + triggeredOutcome.GetArtifact().DiplomacyMod +
                                triggeredOutcome.GetArtifact().DiplomacyMod*Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().FertilityMod > 0f)
                        {
                            Triggerer.data.EmpireFertilityBonus =
                                Triggerer.data.EmpireFertilityBonus + triggeredOutcome.GetArtifact().FertilityMod;
                            foreach (Ship_Game.Planet ownedPlanet in Triggerer.GetPlanets())
                            {
                                ownedPlanet.Fertility = ownedPlanet.Fertility + triggeredOutcome.GetArtifact().FertilityMod +
                                                      triggeredOutcome.GetArtifact().FertilityMod*
                                                      Triggerer.data.Traits.Spiritual;
                            }
                        }
                        if (triggeredOutcome.GetArtifact().GroundCombatMod > 0f)
                        {
                            Triggerer.data.Traits.GroundCombatModifier =
                                Triggerer.data.Traits.GroundCombatModifier +
                                triggeredOutcome.GetArtifact().GroundCombatMod +
                                triggeredOutcome.GetArtifact().GroundCombatMod*Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().ModuleHPMod > 0f)
                        {
                            Triggerer.data.Traits.ModHpModifier = Triggerer.data.Traits.ModHpModifier +
                                                          triggeredOutcome.GetArtifact().ModuleHPMod +
                                                          triggeredOutcome.GetArtifact().ModuleHPMod*
                                                          Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().PlusFlatMoney > 0f)
                        {
                            Triggerer.data.FlatMoneyBonus = Triggerer.data.FlatMoneyBonus +
                                                            triggeredOutcome.GetArtifact().PlusFlatMoney +
                                                            triggeredOutcome.GetArtifact().PlusFlatMoney*
                                                            Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().ProductionMod > 0f)
                        {
                            Triggerer.data.Traits.ProductionMod = Triggerer.data.Traits.ProductionMod +
                                                          triggeredOutcome.GetArtifact().ProductionMod +
                                                          triggeredOutcome.GetArtifact().ProductionMod*
                                                          Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().ReproductionMod > 0f)
                        {
                            Triggerer.data.Traits.ReproductionMod = Triggerer.data.Traits.ReproductionMod +
                                                              triggeredOutcome.GetArtifact().ReproductionMod +
                                                              triggeredOutcome.GetArtifact().ReproductionMod*
                                                              Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().ResearchMod > 0f)
                        {
                            Triggerer.data.Traits.ResearchMod = Triggerer.data.Traits.ResearchMod +
                                                      triggeredOutcome.GetArtifact().ResearchMod +
                                                      triggeredOutcome.GetArtifact().ResearchMod*
                                                      Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().SensorMod > 0f)
                        {
                            Triggerer.data.SensorModifier = Triggerer.data.SensorModifier +
                                                            triggeredOutcome.GetArtifact().SensorMod +
                                                            triggeredOutcome.GetArtifact().SensorMod*
                                                            Triggerer.data.Traits.Spiritual;
                        }
                        if (triggeredOutcome.GetArtifact().ShieldPenBonus > 0f)
                        {
                            Triggerer.data.ShieldPenBonusChance = Triggerer.data.ShieldPenBonusChance +
                                                                        triggeredOutcome.GetArtifact().ShieldPenBonus +
                                                                        triggeredOutcome.GetArtifact().ShieldPenBonus*
                                                                        Triggerer.data.Traits.Spiritual;
                        }
                    }
                }
                // Planet selection is the same as in TriggerOutcome2: a random habitable, unowned
                // planet anywhere in the universe, with the building and troops anchored on its
                // tile at index 17.
                Ship_Game.PlanetGridSquare tile = null;
                if (triggeredOutcome.SelectRandomPlanet)
                {
                    List<Ship_Game.Planet> potentialplanets = new List<Ship_Game.Planet>();
                    foreach (Ship_Game.SolarSystem ss in Ship_Game.UniverseScreen.SolarSystemList)
                    {
                        foreach (Ship_Game.Planet candidate in ss.PlanetList)
                        {
                            if (!candidate.habitable || candidate.Owner != null)
                            {
                                continue;
                            }
                            potentialplanets.Add(candidate);
                        }
                    }
                    // The outcome is shared, so a planet picked on an earlier roll is dropped first.
                    triggeredOutcome.SetPlanet(null);
                    if (potentialplanets.Count > 0)
                    {
                        triggeredOutcome.SetPlanet(potentialplanets[GetRandomIndex(potentialplanets.Count)]);
                    }
                    if (triggeredOutcome.GetPlanet() != null)
                    {
                        tile = triggeredOutcome.GetPlanet().TilesList[17];
                        if (triggeredOutcome.SpawnBuildingOnPlanet != null)
                        {
                            Ship_Game.Building b = Ship_Game.ResourceManager.GetBuilding(triggeredOutcome.SpawnBuildingOnPlanet);
                            triggeredOutcome.GetPlanet().AssignBuildingToSpecificTile(b, tile);
                        }
                    }
                }
                // When a random planet was picked, the spawned troops go to that planet under "The
                // Remnant". When no planet was picked, they are handled in the branch further
                // down.
                if (tile != null && triggeredOutcome.GetPlanet() != null && triggeredOutcome.TroopsToSpawn != null)
                {
                    foreach (var item in triggeredOutcome.TroopsToSpawn)
                    {
                        Ship_Game.Troop newtroop = Ship_Game.ResourceManager.CreateTroop(
                            Ship_Game.ResourceManager.TroopsDict[item], Ship_Game.EmpireManager.GetEmpireByName("Unknown"));
                        newtroop.SetOwner(Ship_Game.EmpireManager.GetEmpireByName("The Remnant"));
                        if (!triggeredOutcome.GetPlanet().AssignTroopToNearestAvailableTile(newtroop, tile))
                        {
                            triggeredOutcome.GetPlanet().AssignTroopToTile(newtroop);
                        }
                    }
                }
                // Friendly ships are always created at the event planet p for Triggerer and added
                // to its force pool, whether or not a random planet was chosen.
                foreach (var item in triggeredOutcome.FriendlyShipsToSpawn)
                {
                    Triggerer.ForcePoolAdd(Ship_Game.ResourceManager.CreateShipAt(item, Triggerer, p, true));
                }
                // Hostile ships and troops go to the event planet itself only when no random
                // planet is set on the outcome.
                if (triggeredOutcome.GetPlanet() == null)
                {
                    foreach (var item in triggeredOutcome.RemnantShipsToSpawn)
                    {
                        // These Remnant ships appear at p and start in Exterminate.
                        Ship_Game.Gameplay.Ship s = Ship_Game.ResourceManager.CreateShipAt(item,
                                                                            Ship_Game.EmpireManager.GetEmpireByName(
                                                                                "The Remnant"), p, true);
                        s.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                    }
                    if (triggeredOutcome.TroopsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.TroopsToSpawn)
                        {
                            // In this branch the troops stay with the "Unknown" empire and are
                            // placed on p near the event square, falling back to any tile.
                            Ship_Game.Troop newtroop = Ship_Game.ResourceManager.CreateTroop(
                                Ship_Game.ResourceManager.TroopsDict[item], Ship_Game.EmpireManager.GetEmpireByName("Unknown"));
                            newtroop.SetOwner(Ship_Game.EmpireManager.GetEmpireByName("Unknown"));
                            if (!p.AssignTroopToNearestAvailableTile(newtroop, eventLocation))
                            {
                                p.AssignTroopToTile(newtroop);
                            }
                        }
                    }
                }
                // WeHadIt is stored on the outcome before it is passed to the EventPopup at the
                // end of this method.
                if (triggeredOutcome.UnlockTech != null)
                {
                    if (!Triggerer.GetTDict()[triggeredOutcome.UnlockTech].Unlocked)
                    {
                        Triggerer.UnlockTech(triggeredOutcome.UnlockTech);
                        triggeredOutcome.WeHadIt = false;
                    }
                    else
                    {
                        triggeredOutcome.WeHadIt = true;
                    }
                }
                // Removal comes before replacement, so a replacement building placed below is not
                // removed by the same outcome.
                if (triggeredOutcome.RemoveTrigger)
                {
                    p.BuildingList.Remove(eventLocation.building);
                    eventLocation.building = null;
                }
                // After any removal, GetBuilding(ReplaceWith) supplies the building that takes the
                // event square, and the building is also added to p.BuildingList so the planet
                // tracks it.
                if (triggeredOutcome.ReplaceWith != "")
                {
                    eventLocation.building = Ship_Game.ResourceManager.GetBuilding(triggeredOutcome.ReplaceWith);
                    p.BuildingList.Add(eventLocation.building);
                }
                // This runs after the artifact step, so the 500 fallback set there is included in
                // MoneyGranted.
                Triggerer.Money = Triggerer.Money + triggeredOutcome.MoneyGranted;
                Triggerer.data.Traits.ResearchMod = Triggerer.data.Traits.ResearchMod + triggeredOutcome.ScienceBonus;
                Triggerer.data.Traits.ProductionMod = Triggerer.data.Traits.ProductionMod + triggeredOutcome.IndustryBonus;
                // Granted troops belong to Triggerer and are placed on the event planet near the
                // event square, or on any tile when no nearby one is free.
                if (triggeredOutcome.TroopsGranted != null)
                {
                    foreach (var item in triggeredOutcome.TroopsGranted)
                    {
                        Ship_Game.Troop newtroop = Ship_Game.ResourceManager.CreateTroop(
                            Ship_Game.ResourceManager.TroopsDict[item], Triggerer);
                        newtroop.SetOwner(Triggerer);
                        if (!p.AssignTroopToNearestAvailableTile(newtroop, eventLocation))
                        {
                            p.AssignTroopToTile(newtroop);
                        }
                    }
                }
            }
            // Only the player's empire sees the popup and alert sound. AI-triggered events apply
            // their effects silently.
            if (Triggerer == PlayerEmpire)
            {
                screen.ScreenManager.AddScreen(new Ship_Game.EventPopup(screen, PlayerEmpire, this, triggeredOutcome));
                Ship_Game.AudioManager.PlayCue("sd_notify_alert");
            }
        }

        /// <summary>
        /// Runs one random universe event from explorationEvent's outcomes. The outcome's
        /// DescriptionText keywords decide where things spawn. Effects are split between two
        /// empires: spawnEmpire, named by SpawnFleetInOrbitOfPlanet, receives the artifact and
        /// tech, while recipient, a random active empire, receives money and bonuses and is the
        /// raid target.
        /// </summary>
        public void GremlinEvents(Ship_Game.UniverseScreen screen, Ship_Game.ExplorationEvent explorationEvent)
        {
            // Summing five draws gives a roll that can reach 1000, so outcome Chance values here
            // are weighed against that wider range. As a sum of several draws, the roll lands near
            // the middle more often than at either end.
            int howLucky = (int) (Ship_Game.RandomMath.RandomBetween(0f, 200f) +
                                  Ship_Game.RandomMath.RandomBetween(0f, 200f) +
                                  Ship_Game.RandomMath.RandomBetween(0f, 200f) +
                                  Ship_Game.RandomMath.RandomBetween(0f, 200f) +
                                  Ship_Game.RandomMath.RandomBetween(0f, 200f));
            Ship_Game.Outcome triggeredOutcome = new Ship_Game.Outcome();
            int cumulativeChance = 0;
            // Selection uses running totals as in TriggerPlanetEvent2. With Chances 300 and 400, a
            // roll of 250 picks the first, 650 picks the second, and 800 picks neither.
            foreach (Ship_Game.Outcome outcome in explorationEvent.PotentialOutcomes)
            {
                cumulativeChance += outcome.Chance;
                if (howLucky > cumulativeChance)
                {
                    continue;
                }
                triggeredOutcome = outcome;
                break;
            }
            // The event ends here when the selected outcome has a Chance of 0. If no running total
            // reached the roll, the fresh Outcome created above is the one tested.
            if (triggeredOutcome.Chance == 0)
            {
                return;
            }
            // Keywords are matched case-insensitively anywhere in DescriptionText and act as
            // independent flags. The pairs do not contain each other: "solarSystemUncontrolled"
            // does not contain "solarSystemControlled", and "planetUnownedOnly" does not contain
            // "planetOwnedOnly".
            bool habitableOnly = triggeredOutcome.DescriptionText.IndexOf("planetHabitableOnly", StringComparison.OrdinalIgnoreCase) >= 0;
            bool unownedOnly = triggeredOutcome.DescriptionText.IndexOf("planetUnownedOnly", StringComparison.OrdinalIgnoreCase) >= 0;
            bool ownedOnly = triggeredOutcome.DescriptionText.IndexOf("planetOwnedOnly", StringComparison.OrdinalIgnoreCase) >= 0;
            bool asteroidsOnly = triggeredOutcome.DescriptionText.IndexOf("solarSystemAsteroidsOnly", StringComparison.OrdinalIgnoreCase) >= 0;
            bool uncontrolled = triggeredOutcome.DescriptionText.IndexOf("solarSystemUncontrolled", StringComparison.OrdinalIgnoreCase) >= 0;
            bool controlled = triggeredOutcome.DescriptionText.IndexOf("solarSystemControlled", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isBase = triggeredOutcome.DescriptionText.IndexOf("newbase", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isRaid = triggeredOutcome.DescriptionText.IndexOf("pirateRaid", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isSneakAttack = triggeredOutcome.DescriptionText.IndexOf("pirateSneakAttack", StringComparison.OrdinalIgnoreCase) >= 0;
            bool uniqueSpawn = triggeredOutcome.DescriptionText.IndexOf("UniqueSpawn", StringComparison.OrdinalIgnoreCase) >= 0;
            //This is a special scenario that returns and does not proceed forward, so checking it on it's own
            if (uniqueSpawn)
            {
                // Any existing ship in MasterShipList whose Name equals a listed ship name, from
                // either list, cancels the whole event.
                foreach (string shipToSpawn in triggeredOutcome.RemnantShipsToSpawn)
                {
                    if (screen.MasterShipList.Where(name => name.Name == shipToSpawn).Count() > 0){ return; }
                }
                foreach (string shipToSpawn in triggeredOutcome.FriendlyShipsToSpawn)
                {
                    if (screen.MasterShipList.Where(name => name.Name == shipToSpawn).Count() > 0){ return; }
                }
            }

            // The spawning empire is looked up by the name stored in SpawnFleetInOrbitOfPlanet. It
            // owns every spawned troop and ship outside the Corsairs branch, and it receives the
            // artifact and tech effects.
            Ship_Game.Empire spawnEmpire = Ship_Game.EmpireManager.GetEmpireByName(triggeredOutcome.SpawnFleetInOrbitOfPlanet);
            Ship_Game.Empire recipient = null;

            // The query is deferred, so it is evaluated again by both Count() and ElementAt(). It
            // keeps only empires that are not defeated and are not factions.
            var activeEmpires = from empire in Ship_Game.EmpireManager.EmpireList
                                where !empire.data.Defeated
                                where !empire.isFaction
                                select empire;
            // HelperFunctions.GetRandomIndex picks one of the active empires as the recipient.
            recipient = activeEmpires.ElementAt(HelperFunctions.GetRandomIndex(activeEmpires.Count()));

            if (triggeredOutcome.GrantArtifact)
            {
                List<Ship_Game.Artifact> unseenArtifacts = new List<Ship_Game.Artifact>();
                foreach (
                    System.Collections.Generic.KeyValuePair<string, Ship_Game.Artifact> artifact in
                        Ship_Game.ResourceManager.ArtifactsDict)
                {
                    if (artifact.Value.Discovered)
                    {
                        continue;
                    }
                    unseenArtifacts.Add(artifact.Value);
                }
                if (unseenArtifacts.Count <= 0)
                {
                    triggeredOutcome.MoneyGranted = 500;
                }
                else
                {
                    int index = (int) Ship_Game.RandomMath.RandomBetween(0f, unseenArtifacts.Count + 0.8f);
                    if (index > unseenArtifacts.Count - 1)
                    {
                        index = unseenArtifacts.Count - 1;
                    }
                    // Unlike in the other two methods, the artifact and its Spiritual-scaled
                    // bonuses go to spawnEmpire, not to the recipient. Scaling uses spawnEmpire's
                    // own Spiritual trait.
                    spawnEmpire.data.OwnedArtifacts.Add(unseenArtifacts[index]);
                    Ship_Game.ResourceManager.ArtifactsDict[unseenArtifacts[index].Name].Discovered = true;
                    triggeredOutcome.SetArtifact(unseenArtifacts[index]);
                    if (triggeredOutcome.GetArtifact().DiplomacyMod > 0f)
                    {
                        spawnEmpire.data.Traits.DiplomacyMod =
                            spawnEmpire.data.Traits.DiplomacyMod + (triggeredOutcome.GetArtifact().DiplomacyMod +
                            triggeredOutcome.GetArtifact().DiplomacyMod*spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().FertilityMod > 0f)
                    {
                        spawnEmpire.data.EmpireFertilityBonus =
                            spawnEmpire.data.EmpireFertilityBonus + triggeredOutcome.GetArtifact().FertilityMod;
                        foreach (Ship_Game.Planet p in spawnEmpire.GetPlanets())
                        {
                            p.Fertility = p.Fertility + (triggeredOutcome.GetArtifact().FertilityMod +
                                                  triggeredOutcome.GetArtifact().FertilityMod*
                                                  spawnEmpire.data.Traits.Spiritual);
                        }
                    }
                    if (triggeredOutcome.GetArtifact().GroundCombatMod > 0f)
                    {
                        spawnEmpire.data.Traits.GroundCombatModifier =
                            spawnEmpire.data.Traits.GroundCombatModifier + (triggeredOutcome.GetArtifact().GroundCombatMod +
                            triggeredOutcome.GetArtifact().GroundCombatMod*spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().ModuleHPMod > 0f)
                    {
                        spawnEmpire.data.Traits.ModHpModifier = spawnEmpire.data.Traits.ModHpModifier +
                                                      (triggeredOutcome.GetArtifact().ModuleHPMod +
                                                      triggeredOutcome.GetArtifact().ModuleHPMod*
                                                      spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().PlusFlatMoney > 0f)
                    {
                        spawnEmpire.data.FlatMoneyBonus = spawnEmpire.data.FlatMoneyBonus +
                                                        (triggeredOutcome.GetArtifact().PlusFlatMoney +
                                                        triggeredOutcome.GetArtifact().PlusFlatMoney*
                                                        spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().ProductionMod > 0f)
                    {
                        spawnEmpire.data.Traits.ProductionMod = spawnEmpire.data.Traits.ProductionMod +
                                                      (triggeredOutcome.GetArtifact().ProductionMod +
                                                      triggeredOutcome.GetArtifact().ProductionMod*
                                                      spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().ReproductionMod > 0f)
                    {
                        spawnEmpire.data.Traits.ReproductionMod = spawnEmpire.data.Traits.ReproductionMod +
                                                          (triggeredOutcome.GetArtifact().ReproductionMod +
                                                          triggeredOutcome.GetArtifact().ReproductionMod*
                                                          spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().ResearchMod > 0f)
                    {
                        spawnEmpire.data.Traits.ResearchMod = spawnEmpire.data.Traits.ResearchMod + (triggeredOutcome.GetArtifact().ResearchMod +
                                                  triggeredOutcome.GetArtifact().ResearchMod*
                                                  spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().SensorMod > 0f)
                    {
                        spawnEmpire.data.SensorModifier = spawnEmpire.data.SensorModifier +
                                                        (triggeredOutcome.GetArtifact().SensorMod +
                                                        triggeredOutcome.GetArtifact().SensorMod*
                                                        spawnEmpire.data.Traits.Spiritual);
                    }
                    if (triggeredOutcome.GetArtifact().ShieldPenBonus > 0f)
                    {
                        spawnEmpire.data.ShieldPenBonusChance = spawnEmpire.data.ShieldPenBonusChance +
                                                                    (triggeredOutcome.GetArtifact().ShieldPenBonus +
                                                                    triggeredOutcome.GetArtifact().ShieldPenBonus*
                                                                    spawnEmpire.data.Traits.Spiritual);
                    }
                }
            }
            // Money, including the 500 fallback from an empty artifact pool, and the flat research
            // and production bonuses all go to the recipient.
            recipient.Money = recipient.Money + triggeredOutcome.MoneyGranted;
            recipient.data.Traits.ResearchMod = recipient.data.Traits.ResearchMod + triggeredOutcome.ScienceBonus;
            recipient.data.Traits.ProductionMod = recipient.data.Traits.ProductionMod + triggeredOutcome.IndustryBonus;
            // Secret tech discovery and the tech unlock below apply to spawnEmpire, and WeHadIt
            // reflects that empire's tech state.
            if (triggeredOutcome.SecretTechDiscovered != null)
            {
                spawnEmpire.GetTDict()["Secret"].Discovered = true;
                spawnEmpire.GetTDict()[triggeredOutcome.SecretTechDiscovered].Discovered = true;
            }
            if (triggeredOutcome.UnlockTech != null)
            {
                if (!spawnEmpire.GetTDict()[triggeredOutcome.UnlockTech].Unlocked)
                {
                    spawnEmpire.UnlockTech(triggeredOutcome.UnlockTech);
                    triggeredOutcome.WeHadIt = false;
                }
                else
                {
                    triggeredOutcome.WeHadIt = true;
                }
            }
            // Both stay null unless the selection below finds a target. Later spawn steps test
            // them to decide where, or whether, anything appears.
            Ship_Game.Gameplay.Asteroid spawnAsteroid = null;
            Ship_Game.PlanetGridSquare eventLocation = null;
            // Selection runs when the outcome asks for a random planet or carries the asteroid
            // keyword. Solar systems are filtered first, then either asteroids or planets are
            // gathered from the ones that pass.
            if (triggeredOutcome.SelectRandomPlanet || asteroidsOnly)
            {
                List<Ship_Game.Planet> potentialplanets = new List<Ship_Game.Planet>();
                List<Ship_Game.Gameplay.Asteroid> potentialasteroids = new List<Ship_Game.Gameplay.Asteroid>();

                foreach (Ship_Game.SolarSystem ss in Ship_Game.UniverseScreen.SolarSystemList)
                {
                    // "Controlled" skips systems with no owners, and "uncontrolled" skips systems
                    // with any owner. If both flags are set, no system passes.
                    if (controlled && ss.OwnerList.Count() == 0) { continue; }
                    if (uncontrolled && ss.OwnerList.Count() > 0) { continue; }
                    // With the asteroid flag, systems without asteroids are skipped, and from the
                    // rest only asteroids are collected while their planets are ignored. So no
                    // planet can be chosen in asteroid mode.
                    if (asteroidsOnly && ss.AsteroidsList.Count() == 0) { continue; }
                    if (asteroidsOnly)
                    {
                        foreach(Ship_Game.Gameplay.Asteroid a in ss.AsteroidsList) { potentialasteroids.Add(a); }
                        continue;
                    }
                    foreach (Ship_Game.Planet p in ss.PlanetList)
                    {
                        // The planet flags combine as AND filters. For example, habitable plus
                        // unowned keeps only habitable planets with no owner.
                        if (habitableOnly && !p.habitable) { continue; }
                        if (unownedOnly && p.Owner != null) { continue; }
                        // ownedOnly keeps only the recipient's own planets.
                        if (ownedOnly && p.Owner != recipient) { continue; }
                        potentialplanets.Add(p);
                    }
                }
                // The outcome is shared, so a planet picked on an earlier roll is dropped first.
                triggeredOutcome.SetPlanet(null);
                if (potentialplanets.Count > 0)
                {
                    triggeredOutcome.SetPlanet(potentialplanets[HelperFunctions.GetRandomIndex(potentialplanets.Count)]);
                }
                // Asteroids are only collected in asteroid mode, so spawnAsteroid is non-null only
                // when asteroidsOnly is set and a matching system had asteroids.
                if (potentialasteroids.Count > 0)
                {
                    spawnAsteroid = potentialasteroids[HelperFunctions.GetRandomIndex(potentialasteroids.Count)];
                }
                if (triggeredOutcome.GetPlanet() != null)
                {
                    //Buildings are only placed on the selected planet when habitable planets were requested
                    if (habitableOnly)
                    {
                        // eventLocation is set only here, so troop spawning in the non-Corsairs
                        // branch requires habitableOnly and a chosen planet.
                        eventLocation = triggeredOutcome.GetPlanet().TilesList[17];
                        if (triggeredOutcome.SpawnBuildingOnPlanet != null)
                        {
                            Ship_Game.Building b = Ship_Game.ResourceManager.GetBuilding(triggeredOutcome.SpawnBuildingOnPlanet);
                            triggeredOutcome.GetPlanet().AssignBuildingToSpecificTile(b, eventLocation);
                        }
                    }

                }
            }
            // An outcome whose spawning empire is named "Corsairs" takes this branch, where ships
            // are owned by "Corsairs" and positioned at a pirate base or an asteroid.
            if (triggeredOutcome.SpawnFleetInOrbitOfPlanet == "Corsairs")
            {
                Ship_Game.Gameplay.Ship asteroidBase = null;
                // A new base is built only for a "newbase" outcome with a chosen asteroid, when
                // MasterShipList already holds a ship with Role "platform", and when the outcome
                // is not a unique spawn.
                if (isBase && spawnAsteroid != null)
                {
                    if (screen.MasterShipList.Where(name => name.Role == "platform").Count() > 0 && !uniqueSpawn) 
                    { 
                        asteroidBase = Ship_Game.ResourceManager.CreateShipAtPoint("Corsair Asteroid Base", Ship_Game.EmpireManager.GetEmpireByName("Corsairs"), spawnAsteroid.Position);
                    }
                }
                //It's possible no new base was created, but there are existing bases to use
                if (asteroidBase == null)
                {
                    // The fallback picks a random existing Corsairs ship with Role "platform". If
                    // there is none, asteroidBase stays null and no ships spawn at a base.
                    var possibleasteroidbases = from piratebases in Ship_Game.EmpireManager.GetEmpireByName("Corsairs").GetShips()
                                                where piratebases.Role == "platform"
                                                select piratebases;

                    if (possibleasteroidbases.Count() > 0)
                    {
                        asteroidBase = possibleasteroidbases.ElementAtOrDefault(HelperFunctions.GetRandomIndex(possibleasteroidbases.Count()));
                    }
                }
                    
                // Unless the outcome is a sneak attack, ships spawn at the base's position. Ships
                // from RemnantShipsToSpawn are set to Exterminate, while friendly-list ships keep
                // their default state.
                if (asteroidBase != null && !isSneakAttack)
                {
                    if (triggeredOutcome.RemnantShipsToSpawn != null)
                    {
                        foreach (string item in triggeredOutcome.RemnantShipsToSpawn)
                        {
                            Ship_Game.Gameplay.Ship s = Ship_Game.ResourceManager.CreateShipAtPoint(item, Ship_Game.EmpireManager.GetEmpireByName("Corsairs"), asteroidBase.Position);
                            s.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                        }
                    }
                    if (triggeredOutcome.FriendlyShipsToSpawn != null)
                    {
                        foreach (string item in triggeredOutcome.FriendlyShipsToSpawn)
                        {
                            Ship_Game.ResourceManager.CreateShipAtPoint(item, Ship_Game.EmpireManager.GetEmpireByName("Corsairs"), asteroidBase.Position);
                        }
                    }

                }
                // A sneak attack spawns the same two lists at the chosen asteroid instead of at a
                // base. The asteroid-mode flag must be set, or no asteroid could have been chosen.
                if (isSneakAttack && spawnAsteroid != null)
                {
                    if (asteroidsOnly)
                    {
                        if (triggeredOutcome.RemnantShipsToSpawn != null)
                        {
                            foreach (string item in triggeredOutcome.RemnantShipsToSpawn)
                            {
                                Ship_Game.Gameplay.Ship s = Ship_Game.ResourceManager.CreateShipAtPoint(item, Ship_Game.EmpireManager.GetEmpireByName("Corsairs"), spawnAsteroid.Position);
                                s.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                            }
                        }
                        if (triggeredOutcome.FriendlyShipsToSpawn != null)
                        {
                            foreach (string item in triggeredOutcome.FriendlyShipsToSpawn)
                            {
                                Ship_Game.ResourceManager.CreateShipAtPoint(item, Ship_Game.EmpireManager.GetEmpireByName("Corsairs"), spawnAsteroid.Position);
                            }
                        }

                    }
                }
                // The raid check runs after the spawning above, so ships just created count toward
                // the Corsairs having any ships. The recipient is then the target of a SkirmishWar
                // declaration.
                if (isRaid && Ship_Game.EmpireManager.GetEmpireByName("Corsairs").GetShips().Count() > 0)
                {
                    Ship_Game.EmpireManager.GetEmpireByName("Corsairs").GetGSAI().DeclareWarFromEvent(recipient, Ship_Game.WarType.SkirmishWar);
                }
            }
            else
            {
                // && binds tighter than ||, so this reads as (random planet chosen) or (asteroid
                // mode with an asteroid chosen). If SelectRandomPlanet is set but no planet
                // matched the filters, neither this block nor the one at the end spawns anything.
                if (triggeredOutcome.SelectRandomPlanet && triggeredOutcome.GetPlanet() != null || asteroidsOnly && spawnAsteroid != null)
                {
                    // Troops need eventLocation, which is only set for habitableOnly planet picks.
                    // They are placed near that anchor tile, or on any tile when no nearby one is
                    // free.
                    if (eventLocation != null && triggeredOutcome.TroopsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.TroopsToSpawn)
                        {
                            Ship_Game.Troop newtroop = Ship_Game.ResourceManager.CreateTroop(Ship_Game.ResourceManager.TroopsDict[item], spawnEmpire);
                            newtroop.SetOwner(spawnEmpire);
                            if (!triggeredOutcome.GetPlanet().AssignTroopToNearestAvailableTile(newtroop, eventLocation))
                            {
                                triggeredOutcome.GetPlanet().AssignTroopToTile(newtroop);
                            }
                        }
                    }
                    if (triggeredOutcome.RemnantShipsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.RemnantShipsToSpawn)
                        {
                            // In asteroid mode, hostile ships appear at the asteroid and keep
                            // their default AI state. At a chosen planet they are created in orbit
                            // and set to Exterminate.
                            if (asteroidsOnly)
                            {
                                if (spawnAsteroid != null)
                                {
                                Ship_Game.ResourceManager.CreateShipAtPoint(item,spawnEmpire,spawnAsteroid.Position);
                                }
                            }
                            else if (triggeredOutcome.GetPlanet() != null && triggeredOutcome.SelectRandomPlanet)
                            {
                                Ship_Game.Gameplay.Ship remnantShip = Ship_Game.ResourceManager.CreateShipAt(item, spawnEmpire, triggeredOutcome.GetPlanet(),true);
                                remnantShip.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                            }
                        }
                    }
                    // Friendly-list ships belong to spawnEmpire and are set to SystemDefender,
                    // whether they appear at the asteroid or at the chosen planet.
                    if (triggeredOutcome.FriendlyShipsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.FriendlyShipsToSpawn)
                        {
                            if (asteroidsOnly)
                            {
                                if (spawnAsteroid != null)
                                {
                                    Ship_Game.Gameplay.Ship friendlyShip = Ship_Game.ResourceManager.CreateShipAtPoint(item, spawnEmpire, spawnAsteroid.Position);
                                    friendlyShip.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.SystemDefender;
                                }
                            }
                            else if (triggeredOutcome.SelectRandomPlanet && triggeredOutcome.GetPlanet() != null)
                            {
                                Ship_Game.Gameplay.Ship friendlyShip = Ship_Game.ResourceManager.CreateShipAt(item, spawnEmpire, triggeredOutcome.GetPlanet(), true);
                                friendlyShip.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.SystemDefender;
                            }
                        }
                    }
                }
                // With no planet or asteroid targeting at all, both ship lists spawn near the
                // recipient's weighted center. Hostile ships get Exterminate, friendly ones
                // AwaitingOrders.
                if (!triggeredOutcome.SelectRandomPlanet && !asteroidsOnly)
                {
                    if (triggeredOutcome.RemnantShipsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.RemnantShipsToSpawn)
                        {
                            // Each ship gets its own offset, drawn independently on each axis
                            // between -500000 and 500000, so ships from one outcome scatter across
                            // a square around the recipient's weighted center.
                            Ship_Game.Gameplay.Ship remnantShip = Ship_Game.ResourceManager.CreateShipAtPoint(item, spawnEmpire, recipient.GetWeightedCenter() + new Microsoft.Xna.Framework.Vector2((float) Ship_Game.RandomMath.RandomBetween(-500000f, 500000f), (float) Ship_Game.RandomMath.RandomBetween(-500000f, 500000f)));
                            remnantShip.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.Exterminate;
                        }
                    }
                    if (triggeredOutcome.FriendlyShipsToSpawn != null)
                    {
                        foreach (var item in triggeredOutcome.FriendlyShipsToSpawn)
                        {
                            Ship_Game.Gameplay.Ship friendlyShip = Ship_Game.ResourceManager.CreateShipAtPoint(item, spawnEmpire, recipient.GetWeightedCenter() + new Microsoft.Xna.Framework.Vector2((float)Ship_Game.RandomMath.RandomBetween(-500000f, 500000f), (float)Ship_Game.RandomMath.RandomBetween(-500000f, 500000f)));
                            friendlyShip.GetAI().DefaultAIState = Ship_Game.Gameplay.AIState.AwaitingOrders;
                        }
                    }
                }
            }
        }
    }
}
