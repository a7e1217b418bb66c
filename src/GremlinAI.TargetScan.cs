/*
 * Decides whether an AI-controlled ship enters combat and which hostile ship it should fight, and
 * also dispatches resupply shuttles from supply bays. SetCombatStatus picks a scan centre and
 * radius, calls ScanForCombatTargets2, and keeps its result as Target only when no priority target
 * is held. It then either clears combat for non-combat roles and states, or pushes a DoCombat goal
 * to the front of the order queue. ScanForCombatTargets2 rebuilds the shared FriendliesNearby,
 * PotentialTargets and NearbyShips lists and the BadGuysNear flag on every call, then scores
 * candidates with CombatAI weights and makes the best one, or the nearest for platforms, the
 * Target.
 */
using Ship_Game;
using Ship_Game.Gameplay;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Stardrive_RalreVex.Mods
{
    partial class GremlinAI : ArtificialIntelligence
    {

        /// <summary>
        /// The elapsed time is not read here. Combat is only switched on when Target is set and the
        /// ship is not already in combat; a ship already in combat keeps its timer and orders.
        /// </summary>
        private void SetCombatStatus(float elapsedTime)
        {
            // The default scan covers 30000 units around the ship. With sensor targeting, a
            // carried ship scans from its mothership's position and range, and a free ship uses
            // its own sensor range plus 10000 inside its borders.
            float radius = 30000;
            Vector2 position = Owner.Center;
            if (UseSensorsForTargets)
            {
                if (Owner.Mothership != null)
                {
                    position = Owner.Mothership.Center;
                    radius = Owner.Mothership.SensorRange;
                }
                else
                {
                    radius = Owner.SensorRange;
                    if (Owner.inborders) radius += 10000;
                }
            }
            if (Owner.fleet != null)
            {
                // Both branches behave the same: the scan always runs to refresh the nearby lists,
                // but its result replaces Target only when no priority target is held, so a
                // priority target is not overwritten.
                if (!hasPriorityTarget)
                    Target = ScanForCombatTargets2(position, radius);
                else
                    ScanForCombatTargets2(position, radius);
            }
            else if (!hasPriorityTarget)
                Target = ScanForCombatTargets2(position, radius);
            else
                ScanForCombatTargets2(position, radius);
            // Resupplying ships leave combat at once, with the timer zeroed, before any combat
            // goal can be queued.
            if (this.State == AIState.Resupply)
            {
                Owner.InCombatTimer = 0f;
                Owner.InCombat = false;
                return;
            }
            // Non-combat roles, freighters with cargo space, ships told to ignore combat and the
            // supply shuttles launched below are kept out of combat, even though the scan above
            // may have given them a Target.
            if ((this.Owner.Role == "freighter" && this.Owner.CargoSpace_Max > 0f) || this.Owner.Role == "scout"
                || this.Owner.Role == "construction" || this.Owner.Role == "troop" || this.IgnoreCombat
                || this.State == AIState.Resupply || this.State == AIState.ReturnToHangar
                || this.State == AIState.Colonize || this.Owner.VanityName == "Resupply Shuttle")
            {
                Owner.InCombatTimer = 0f;
                Owner.InCombat = false;
                return;
            }
            // A ship warping in formation only breaks off to fight once it is within 15000 units
            // of its slot, which is the fleet position plus its FleetOffset. Farther out, it
            // returns and keeps warping.
            if (Owner.fleet != null && State == AIState.FormationWarp)
            {
                bool breakout = true;
                if (Owner.fleet != null && this.State == AIState.FormationWarp && Vector2.Distance(this.Owner.Center, Owner.fleet.Position + Owner.FleetOffset) < 15000f)
                {
                    breakout = false;
                }
                if (breakout)
                    return;
            }
            if (Owner.fleet != null)
            {
                // Caches this ship's fleet data node; node keeps its previous value if the ship is
                // not found.
                foreach (FleetDataNode node in Owner.fleet.DataNodes)
                {
                    if (node.GetShip() == Owner)
                    {
                        this.node = node;
                        break;
                    }
                }
            }
            if (this.Target != null && !this.Owner.InCombat)
            {
                Owner.InCombat = true;
                Owner.InCombatTimer = 15f;
                // With no priority order, DoCombat goes to the front of the queue through one of
                // the first two branches. With a priority order, it is added only when the queue
                // is empty and the ship is not making attack runs. The 15 second timer is set
                // either way.
                if (!this.HasPriorityOrder && this.OrderQueue.Count > 0 && this.OrderQueue.ElementAt(0).Plan != Plan.DoCombat)
                {
                    ShipGoal g = new ShipGoal(Plan.DoCombat, Vector2.Zero, 0.0f);
                    this.State = AIState.Combat;
                    this.OrderQueue.AddFirst(g);
                }
                else if (!this.HasPriorityOrder)
                {
                    ShipGoal g = new ShipGoal(Plan.DoCombat, Vector2.Zero, 0.0f);
                    this.State = AIState.Combat;
                    this.OrderQueue.AddFirst(g);
                }
                else if (this.HasPriorityOrder && this.CombatState != CombatState.AttackRuns && this.OrderQueue.Count == 0)
                {
                    ShipGoal g = new ShipGoal(Plan.DoCombat, Vector2.Zero, 0.0f);
                    this.State = AIState.Combat;
                    this.OrderQueue.AddFirst(g);
                }
            }
            else if (this.Target == null)
            {
                this.Owner.InCombat = false;
                return;
            }
        }

        /// <summary>
        /// Returns the chosen target, or null when nothing qualifies. Target itself is updated
        /// here, so callers that ignore the return value still see it change.
        /// </summary>
        public GameplayObject ScanForCombatTargets2(Vector2 Position, float Radius)
        {
            BadGuysNear = false;
            FriendliesNearby.Clear();
            PotentialTargets.Clear();
            NearbyShips.Clear();
            // A lost priority target is replaced by the head of TargetQueue, so priority mode
            // lasts while queued targets remain.
            if (this.hasPriorityTarget && this.Target == null)
            {
                this.hasPriorityTarget = false;
                if (this.TargetQueue.Count > 0)
                {
                    this.hasPriorityTarget = true;
                    this.Target = this.TargetQueue.First();
                }
            }
            if (this.Target != null)
            {
                // A target belonging to the ship's own empire is dropped along with its priority
                // flag.
                if ((this.Target as Ship).loyalty == this.Owner.loyalty)
                {
                    this.Target = null;
                    this.hasPriorityTarget = false;
                }
                else if ((Vector2.Distance(Position, this.Target.Center) > Radius && !this.Intercepting || this.Target is Ship && !(this.Target as Ship).inSensorRange))
                {
                    this.Target = null;
                    Owner.InCombat = false;
                    Owner.InCombatTimer = 0f;
                    if (!this.HasPriorityOrder && (Owner.loyalty != ArtificialIntelligence.universeScreen.player))
                        this.State = AIState.AwaitingOrders;
                    return this.Target;
                }
            }
            // Engagement distance is two thirds of the longest weapon range: a 3000 range gives
            // 1980. The distance bonus further down uses this value.
            CombatAI.PreferredEngagementDistance = Owner.maxWeaponsRange * 0.66f;
            if (EscortTarget == null || !EscortTarget.Active)
            {
                // Without a live escort target, each active ship within Radius of the ship itself,
                // not of the scan position, is sorted into friendlies or candidates. Candidates
                // must be at war with this empire, or either side must be a faction, and they must
                // be closer than 15000.
                foreach (Ship item in GetNearby(Owner).Select(item => item as Ship).Where(item => item != null && item.Active && !item.dying && Vector2.Distance(Owner.Center, item.Center) <= Radius))
                {
                    Ship nearbyShip = item as Ship;
                    if (nearbyShip != null && nearbyShip.Active && !nearbyShip.dying)
                    {
                        if (nearbyShip.loyalty == Owner.loyalty)
                        {
                            FriendliesNearby.Add(nearbyShip);
                        }
                        else if ((nearbyShip.loyalty != Owner.loyalty && Owner.loyalty.GetRelations()[nearbyShip.loyalty].AtWar || (Owner.loyalty.isFaction || nearbyShip.loyalty.isFaction)) && Vector2.Distance(Owner.Center, nearbyShip.Center) < 15000.0)
                        {
                            ShipWeight potentialTarget = new ShipWeight();
                            potentialTarget.ship = nearbyShip;
                            potentialTarget.weight = 1f;
                            NearbyShips.Add(potentialTarget);
                            PotentialTargets.Add(nearbyShip);
                            BadGuysNear = true;
                        }
                    }
                }
            }
            else
            {
                // While escorting, candidates are the escorted ship's own target plus any
                // non-allied ship targeting the escorted ship, with no radius limit. The escort's
                // target is weighted but not added to PotentialTargets.
                if (this.EscortTarget.GetAI().Target != null)
                {
                    ShipWeight potentialTarget = new ShipWeight();
                    potentialTarget.ship = this.EscortTarget.GetAI().Target as Ship;
                    potentialTarget.weight = 1f;
                    NearbyShips.Add(potentialTarget);
                }
                List<GameplayObject> ships = GetNearby(Owner);
                for (int i = 0; i < ships.Count; i++)
                {
                    Ship nearbyShip = ships[i] as Ship;
                    if (nearbyShip != null && nearbyShip.Active && !nearbyShip.dying)
                    {
                        if (nearbyShip.loyalty == Owner.loyalty)
                        {
                            FriendliesNearby.Add(nearbyShip);
                        }
                        else if (nearbyShip.loyalty != Owner.loyalty && nearbyShip.GetAI().Target != null && nearbyShip.GetAI().Target == EscortTarget)
                        {
                            ShipWeight potentialTarget = new ShipWeight();
                            potentialTarget.ship = nearbyShip;
                            potentialTarget.weight = 1f;
                            NearbyShips.Add(potentialTarget);
                            BadGuysNear = true;
                            PotentialTargets.Add(nearbyShip);
                        }
                    }
                }
            }
            // A live priority target ends the scan early: it is returned unchanged, so no shuttles
            // launch and no weights are computed. It counts as a potential target only when
            // hostile.
            if (this.Target != null && !this.Target.Active)
            {
                this.Target = null;
                this.hasPriorityTarget = false;
            }
            else if (this.Target != null && (this.Target.Active && this.hasPriorityTarget))
            {
                if ((Owner.loyalty.GetRelations()[(this.Target as Ship).loyalty].AtWar || Owner.loyalty.isFaction || (this.Target as Ship).loyalty.isFaction))
                {
                    PotentialTargets.Add(this.Target as Ship);
                    BadGuysNear = true;
                }
                return this.Target;
            }


            // Shuttles are sent only when this ship has a supply bay and is not at warp or
            // spooling.
            if (this.Owner.GetHangars().Where(hangar => hangar.IsSupplyBay).Count() > 0 && this.Owner.engineState != Ship.MoveState.Warp && !this.Owner.isSpooling)
            {
                IOrderedEnumerable<Ship> preferredTargets = null;
                if (this.Owner.Role == "station" || this.Owner.Role == "platform")
                {
                    // Stations and platforms serve any ship of their empire within ten times their
                    // sensor range. The order puts ships without supply bays first, then lower
                    // ordnance regeneration, then nearer 10000-unit distance bands, then less
                    // missing ordnance. For example, 12000 gives (12000+9999)/10000 = 2.2, which
                    // truncates to band 2.
                    preferredTargets = (from ship in this.Owner.loyalty.GetShips()
                        where Vector2.Distance(this.Owner.Center, ship.Center) < 10f * this.Owner.SensorRange
                            && ship != this.Owner
                            && ship.engineState != Ship.MoveState.Warp && ship.Mothership == null
                            && ship.OrdinanceMax > 0f
                            && ship.Ordinance / ship.OrdinanceMax < 0.5
                            && !ship.IsTethered()
                        orderby ship.HasSupplyBays,
                            ship.OrdAddedPerSecond,
                            System.Math.Truncate((Vector2.Distance(this.Owner.Center, ship.Center) + 9999.0) / 10000.0), // round up to closest 10k
                            ship.OrdinanceMax - ship.Ordinance
                        select ship);
                }
                else
                {
                    // Other carriers only serve ships found in FriendliesNearby by this scan,
                    // using 5000-unit bands: 4000 gives (4000+4999)/5000 = 1.8, which truncates to
                    // 1, and 5001 gives 2.
                    preferredTargets = (from ship in this.FriendliesNearby
                                        where ship != this.Owner
                                            && ship.engineState != Ship.MoveState.Warp && ship.Mothership == null
                                            && ship.OrdinanceMax > 0f
                                            && ship.Ordinance / ship.OrdinanceMax < 0.5
                                            && !ship.IsTethered()
                                        orderby ship.HasSupplyBays,
                                            ship.OrdAddedPerSecond,
                                            System.Math.Truncate((Vector2.Distance(this.Owner.Center, ship.Center) + 4999.0) / 5000.0), // round up to closest 5k
                                            ship.OrdinanceMax - ship.Ordinance
                                        select ship);
                }
                // preferredTargets is a deferred query, so each Count, Skip and First re-runs it
                // against current ordnance values. i indexes the target now being served, and ord
                // counts ordnance already sent to it.
                if (preferredTargets.Count() > 0)
                {
                    int i = 0;
                    float ord = 0;
                    foreach (ShipModule hangar in this.Owner.GetHangars().Where(hangar => hangar.IsSupplyBay))
                    {
                        // if the ship was released from a previous resupply order then here is the syntax that checks against the number of preferredtargets
                        if (hangar.GetHangarShip() != null)
                        {
                            // A shuttle not currently ferrying is given target i with a fresh
                            // SupplyShip goal. If the list has no entry at i, the shuttle is
                            // removed instead.
                            if (hangar.GetHangarShip().GetAI().State != AIState.Ferrying)
                            {
                                if (preferredTargets.Skip(i).Count() > 0)
                                {
                                    ShipGoal firstGoal = new ShipGoal(Plan.SupplyShip, Vector2.Zero, 0.0f);
                                    hangar.GetHangarShip().GetAI().EscortTarget = preferredTargets.Skip(i).First();
                                    hangar.GetHangarShip().GetAI().IgnoreCombat = true;
                                    hangar.GetHangarShip().GetAI().OrderQueue.Clear();
                                    hangar.GetHangarShip().GetAI().OrderQueue.AddLast(firstGoal);
                                    // set the ship to the resupply state
                                    hangar.GetHangarShip().GetAI().State = AIState.Ferrying;

                                }
                                else
                                {
                                    hangar.GetHangarShip().QueueTotalRemoval();
                                }

                            }
                            else
                            {
                                // A ferrying shuttle already headed to target i counts 50 against
                                // that target. Since ord is then at least 50, the sum exceeds 0.5,
                                // so i moves to the next target and ord resets.
                                if (preferredTargets.Skip(i).Count() > 0 && hangar.GetHangarShip().GetAI().EscortTarget == preferredTargets.Skip(i).First())
                                {
                                    ord += 50;
                                    if (ord + preferredTargets.Skip(i).First().Ordinance / preferredTargets.Skip(i).First().OrdinanceMax > 0.5 )
                                    {
                                        i +=1; 
                                        ord = 0;
                                    }
                                }

                            }
                        }

                        else if (hangar.Active && !(hangar.hangarTimer > 0.0f) && !(this.Owner.Ordinance < 50))
                        {
                            //if the ship was not released, wait the hangartimer and then go on with the logic
                            if (preferredTargets.Skip(i).Count() > 0)
                            {
                                // An empty, active bay whose timer has run out launches a shuttle
                                // only while the carrier holds at least 50 ordnance. The shuttle
                                // is built from the empire's starting scout design, and the break
                                // limits this to one launch per scan.
                                ord += 50;
                                Ship resupplier = ResourceManager.CreateShipFromHangar(this.Owner.loyalty.data.StartingScout, this.Owner.loyalty, this.Owner.Center, this.Owner);
                                resupplier.VanityName = "Resupply Shuttle";
                                resupplier.Role = "supply";
                                resupplier.GetAI().IgnoreCombat = true;
                                resupplier.GetAI().DefaultAIState = AIState.Flee;
                                // The star system's RNG sets the launch direction when the ship is
                                // in a system, otherwise the deep-space RNG does. The carrier's
                                // velocity is added, and a result above the shuttle's maximum is
                                // rescaled to its speed.
                                RandomThreadMath rng = this.Owner.GetSystem() != null ? this.Owner.GetSystem().RNG : ArtificialIntelligence.universeScreen.DeepSpaceRNG;
                                Vector2 launchVelocity = rng.RandomDirection() * resupplier.speed + this.Owner.Velocity;
                                resupplier.Velocity = launchVelocity;
                                if (resupplier.Velocity.Length() > resupplier.velocityMaximum)
                                    resupplier.Velocity = Vector2.Normalize(resupplier.Velocity) * resupplier.speed;
                                float ordCost = 50f;
                                // The 50 ordnance taken from the carrier is the load recorded in
                                // the goal's VariableNumber.
                                this.Owner.Ordinance = this.Owner.Ordinance - 50f;
                                hangar.SetHangarShip(resupplier);
                                ShipGoal firstGoal = new ShipGoal(Plan.SupplyShip, Vector2.Zero, 0.0f);
                                resupplier.GetAI().EscortTarget = preferredTargets.Skip(i).First();
                                firstGoal.VariableNumber = ordCost;
                                resupplier.GetAI().IgnoreCombat = true;
                                resupplier.GetAI().OrderQueue.Clear();
                                resupplier.GetAI().OrderQueue.AddLast(firstGoal);
                                resupplier.GetAI().State = AIState.Ferrying;
                                break;

                            }
                        }
                    }
                }
            }

            // A shuttle, identified by its VanityName, removes itself once it has no mothership.
            if (this.Owner.VanityName == "Resupply Shuttle" && this.Owner.Mothership == null)
            {
                this.Owner.QueueTotalRemoval();
            }

            // Same-empire entries are only queued for removal here; ApplyPendingRemovals runs
            // before sorting.
            foreach (ShipWeight shipWeight in NearbyShips)
            {
                if (shipWeight.ship.loyalty == Owner.loyalty)
                {
                    NearbyShips.QueuePendingRemoval(shipWeight);
                    continue;
                }
                // Bonuses add to the base weight of 1. Sizes of exactly 30 or 100 fall outside all
                // three size bands and get no size bonus.
                if (shipWeight.ship.Health / shipWeight.ship.HealthMax < 0.5f)
                    shipWeight.weight += CombatAI.VultureWeight;
                if (shipWeight.ship.Size < 30)
                    shipWeight.weight += CombatAI.SmallAttackWeight;
                if (shipWeight.ship.Size > 30 && shipWeight.ship.Size < 100)
                    shipWeight.weight += CombatAI.MediumAttackWeight;
                if (shipWeight.ship.Size > 100)
                    shipWeight.weight += CombatAI.LargeAttackWeight;
                float distance = Vector2.Distance(shipWeight.ship.Center, Owner.Center);
                // With a 1980 preferred distance, a ship at 2300 gains 2.5, one at 6000 loses 2.5,
                // and one at 4000 is unchanged.
                if (distance <= CombatAI.PreferredEngagementDistance + 500f && distance > CombatAI.PreferredEngagementDistance - 500f)
                    shipWeight.weight += 2.5f;
                else if (distance > 5000f)
                    shipWeight.weight -= 2.5f;
                // The candidate being scored gains the bonus once for each nearby enemy targeting
                // this ship, so every candidate rises by the same amount.
                foreach (ShipWeight otherShip in NearbyShips)
                {
                    if (otherShip.ship.loyalty != Owner.loyalty && otherShip.ship.GetAI().Target == Owner)
                        shipWeight.weight += 0.2f * CombatAI.SelfDefenseWeight;
                }
            }

            // Platforms ignore the weights and take the nearest remaining candidate.
            if (this.Owner.Role == "platform")
            {
                NearbyShips.ApplyPendingRemovals();
                IEnumerable<ShipWeight> sortedByDistance = NearbyShips.OrderBy(potentialTarget => Vector2.Distance(Owner.Center, potentialTarget.ship.Center));
                if (sortedByDistance.Count() > 0)
                    this.Target = sortedByDistance.ElementAt(0).ship;
                return this.Target;
            }
            // Other ships take the highest weight. With no candidates, Target keeps whatever value
            // it held after the checks above.
            NearbyShips.ApplyPendingRemovals();
            IEnumerable<ShipWeight> sortedByWeight = NearbyShips.OrderByDescending(potentialTarget => potentialTarget.weight);
            if (sortedByWeight.Count() > 0)
                this.Target = sortedByWeight.ElementAt(0).ship;
            return this.Target;
        }
    }
}
