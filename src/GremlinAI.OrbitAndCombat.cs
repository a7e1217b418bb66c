/*
 * Runs a ship's AI while it waits, orbits or fights, and resolves a weapon's shot as immediate
 * damage. AwaitOrders and AwaitOrdersPlayer pick a planet and cache it in awaitClosest, then pass
 * it to DoOrbit on later calls. DoCombat clears that cache, so a fresh planet is chosen after a
 * fight. Orbiting steers toward OrbitPos, a point on a circle around a planet or ship that moves
 * 15 degrees ahead whenever the ship gets close, with OrbitalAngle and findNewPosTimer carried
 * between calls. DoCombat checks the target, shares it with an idle mothership, handles resupply,
 * fighters and troop launches, then dispatches on CombatState. The TroopsOut property caches
 * whether assault craft are deployed, and its setter scrambles or recovers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    partial class GremlinAI : ArtificialIntelligence
    {
        /// <summary>
        /// Resolves one shot directly as damage, with no projectile travel. If the ship lacks
        /// ordinance or power, it returns without spending anything or resetting the cooldown. Past
        /// that check the cooldown is always reset, and every shot other than a repair drone's
        /// drains the weapon's ordinance and power cost. The target's type then decides where the
        /// damage lands.
        /// </summary>
        private void FireOnTargetNonVisible2(Weapon w, GameplayObject fireTarget)
        {
            if (Owner.Ordinance < w.OrdinanceRequiredToFire || Owner.PowerCurrent < w.PowerRequiredToFire)
            {
                return;
            }
            w.timeToNextFire = w.fireDelay;
            // Repair drones only get their cooldown reset here; they spend nothing and deal no
            // damage.
            if (w.IsRepairDrone)
            {
                return;
            }
            Owner.Ordinance = Owner.Ordinance - w.OrdinanceRequiredToFire;
            Owner.PowerCurrent = Owner.PowerCurrent - w.PowerRequiredToFire;
            // Projectiles take the unscaled DamageAmount, credited to the weapon's owner rather
            // than to this ship. None of the beam, salvo or explosive adjustments used below
            // apply.
            if (fireTarget as Projectile != null)
            {
                fireTarget.Damage(w.GetOwner(), w.DamageAmount);
                return;
            }
            if (fireTarget as Ship == null)
            {
                // A lone module target is hit through its parent ship: the parent's external slot
                // nearest this ship takes the damage, which need not be the targeted module
                // itself.
                ShipModule shipModule = fireTarget as ShipModule;
                if (shipModule != null)
                {
                    w.timeToNextFire = w.fireDelay;
                    List<ModuleSlot> externalSlots = shipModule.GetParent().ExternalSlots;
                    IOrderedEnumerable<ModuleSlot> slots = from slot in externalSlots
                                                           orderby Vector2.Distance(slot.module.Center, this.Owner.Center) ascending
                                                           select slot;
                    // Damage is scaled the same way in every branch below: beams times 90, salvos
                    // times SalvoCount when it is positive, explosive weapons halved. Example:
                    // DamageAmount 10 on a beam with SalvoCount 3 that explodes gives 10 × 90 =
                    // 900, × 3 = 2700, / 2 = 1350.
                    float damage = w.DamageAmount;
                    if (w.isBeam)
                    {
                        damage *= 90f;
                    }
                    if (w.SalvoCount > 0)
                    {
                        damage *= (float)w.SalvoCount;
                    }
                    if (w.explodes)
                    {
                        damage /= 2f;
                    }
                    slots.First<ModuleSlot>().module.Damage(Owner, damage);
                }
                return;
            }
            w.timeToNextFire = w.fireDelay;
            // A ship with no external slots has nothing to hit, so it is destroyed outright
            // instead.
            if ((fireTarget as Ship).ExternalSlots.Count == 0)
            {
                (fireTarget as Ship).Die(null, true);
                return;
            }
            // While the ship reports any shield power, the first active shield with charge absorbs
            // the whole shot. If none of its shields qualify, the shot is spent and the hull is
            // untouched.
            if ((fireTarget as Ship).shield_power > 0f)
            {
                for (int i = 0; i < (fireTarget as Ship).GetShields().Count; i++)
                {
                    if ((fireTarget as Ship).GetShields()[i].Active && (fireTarget as Ship).GetShields()[i].shield_power > 0f)
                    {
                        float damage = w.DamageAmount;
                        if (w.isBeam)
                        {
                            damage *= 90f;
                        }
                        if (w.SalvoCount > 0)
                        {
                            damage *= (float)w.SalvoCount;
                        }
                        if (w.explodes)
                        {
                            damage /= 2f;
                        }
                        (fireTarget as Ship).GetShields()[i].Damage(Owner, damage);
                        return;
                    }
                }
                return;
            }
            // The forward scan below picks the target about half the time, and always when the
            // first external slot's module is shielded; otherwise the reverse scan does. The draw
            // uses the current system's RNG, or the deep-space RNG outside a system. Indexing slot
            // 0 is valid because an empty slot list already returned above.
            if (((base.Owner.GetSystem() != null) ? base.Owner.GetSystem().RNG : ArtificialIntelligence.universeScreen.DeepSpaceRNG).RandomBetween(0f, 100f) <= 50f || (fireTarget as Ship).ExternalSlots[0].module.shield_power > 0f)
            {
                // Hits the first active, unshielded external module in slot order; if every module
                // is inactive or shielded, nothing is damaged.
                for (int j = 0; j < (fireTarget as Ship).ExternalSlots.Count; j++)
                {
                    if ((fireTarget as Ship).ExternalSlots[j].module.Active && (fireTarget as Ship).ExternalSlots[j].module.shield_power <= 0f)// Don't damage ShipModule if it has shields
                    {
                        float damage = w.DamageAmount;
                        if (w.isBeam)
                        {
                            damage *= 90f;
                        }
                        if (w.SalvoCount > 0)
                        {
                            damage *= (float)w.SalvoCount;
                        }
                        if (w.explodes)
                        {
                            damage /= 2f;
                        }
                        (fireTarget as Ship).ExternalSlots[j].module.Damage(Owner, damage);
                        return;
                    }
                }
                return;
            }
            // The reverse scan runs down to slot 0.
            for (int k = (fireTarget as Ship).ExternalSlots.Count - 1; k >= 0; k += -1)
            {
                // Same pick as the forward scan, but starting from the last slot, so hits land
                // from the other end of the slot list.
                if ((fireTarget as Ship).ExternalSlots[k].module.Active && (fireTarget as Ship).ExternalSlots[k].module.shield_power <= 0f)
                {
                    float damage = w.DamageAmount;
                    if (w.isBeam)
                    {
                        damage *= 90f;
                    }
                    if (w.SalvoCount > 0)
                    {
                        damage *= (float)w.SalvoCount;
                    }
                    if (w.explodes)
                    {
                        damage /= 2f;
                    }
                    (fireTarget as Ship).ExternalSlots[k].module.Damage(Owner, damage);
                    return;
                }
            }
        }

        /// <summary>
        /// Moves the ship around a planet by chasing a point 2500 units from the planet. That point
        /// is pushed 15 degrees ahead whenever the ship comes within 250 units of it. OrbitPos is
        /// only recomputed when findNewPosTimer runs out, every 1.5 seconds, so between refreshes
        /// the ship steers at a fixed point.
        /// </summary>
        private void DoOrbit2(Planet OrbitTarget, float elapsedTime)
        {
            if (this.findNewPosTimer > 0f)
            {
                this.findNewPosTimer -= elapsedTime;
            }
            else
            {
                // Example: with OrbitalAngle 350 and the ship already within 250 of the point, the
                // angle becomes 365, wraps to 5, and the point is rebuilt there.
                OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, OrbitTarget.Position, 2500f);
                if (Vector2.Distance(OrbitPos, Owner.Center) < 250f)
                {
                    OrbitalAngle += 15f;
                    if (this.OrbitalAngle >= 360f)
                    {
                        this.OrbitalAngle -= 360f;
                    }
                    OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, OrbitTarget.Position, 2500f);
                }
                this.findNewPosTimer = 1.5f;
            }
            float distance = Vector2.Distance(Owner.Center, this.OrbitPos);
            // Within 7500 of the orbit point the ship leaves warp. Outside bombardment it also
            // drops its priority order, and its speed field is lowered to 100, which stays lowered
            // after this call.
            if (distance < 7500f)
            {
                base.Owner.HyperspaceReturn();
                if (State != AIState.Bombard)
                {
                    this.HasPriorityOrder = false;
                    if (Owner.speed > 100)
                    {
                        Owner.speed = 100;
                    }
                }
                // Troop ships land their troops on an unowned planet, or switch to AssaultPlanet
                // first when the owner is an empire this ship's empire is at war with. The bare
                // OrbitTarget is the parameter, while this.OrbitTarget and base.OrbitTarget are
                // the inherited field, so these checks read both.
                if (Owner.Role == "troop" && this.OrbitTarget != null && Owner.loyalty != this.OrbitTarget.Owner)
                {
                    if (OrbitTarget.Owner == null)
                    {
                        base.OrderLandAllTroops(this.OrbitTarget);
                    }
                    else if (Owner.loyalty.GetRelations()[base.OrbitTarget.Owner].AtWar)
                    {
                        this.State = AIState.AssaultPlanet;
                        base.OrderLandAllTroops(this.OrbitTarget);
                    }
                }
            }
            // Far from the orbit point the ship travels at full speed.
            if (distance > 15000f)
            {
                this.ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed);
                return;
            }
            // Speed tiers by distance to the orbit point: beyond 15000, full speed; at 1000 or
            // less, at most 50, and no thrust while in warp. In between, ships faster than 1200
            // outside warp use speed / 3.5, and all others use half speed. Example: speed 1400 at
            // 5000 units gives 400.
            if (distance <= 1000f)
            {
                if (Owner.engineState != Ship.MoveState.Warp)
                {
                    this.ThrustTowardsPosition(this.OrbitPos, elapsedTime, (base.Owner.speed < 50f) ? base.Owner.speed : 50f);
                }
                return;
            }
            if (Owner.speed > 1200 && Owner.engineState != Ship.MoveState.Warp)
            {
                this.ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed / 3.5f);
                return;
            }
            this.ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed / 2f);
        }


        /// <summary>
        /// Orbits a planet like DoOrbit2, but moves the point on when the ship is within 1500 of it
        /// rather than 250, flags inOrbit when that happens, and leaves the speed field alone.
        /// AwaitOrders and AwaitOrdersPlayer call it with the cached awaitClosest planet.
        /// </summary>
        private void DoOrbit(Planet OrbitTarget, float elapsedTime)
        {
            if (this.findNewPosTimer > 0f)
            {
                this.findNewPosTimer -= elapsedTime;
            }
            else
            {
                OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, OrbitTarget.Position, 2500f);
                if (Vector2.Distance(OrbitPos, Owner.Center) < 1500f)
                {
                    OrbitalAngle += 15f;
                    if (this.OrbitalAngle >= 360f)
                    {
                        this.OrbitalAngle -= 360f;
                    }
                    OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, OrbitTarget.Position, 2500f);
                    // Reaching the orbit point once is enough to flag inOrbit.
                    if (!inOrbit)
                    {
                        inOrbit = true;
                    }
                }
                this.findNewPosTimer = 1.5f;
            }

            float distance = Vector2.Distance(Owner.Center, this.OrbitPos);
            if (distance < 7500f)
            {
                base.Owner.HyperspaceReturn();
                if (State != AIState.Bombard)
                {
                    this.HasPriorityOrder = false;
                }
                if (Owner.Role == "troop" && this.OrbitTarget != null && Owner.loyalty != this.OrbitTarget.Owner)
                {
                    if (OrbitTarget.Owner == null)
                    {
                        base.OrderLandAllTroops(this.OrbitTarget);
                    }
                    else if (Owner.loyalty.GetRelations()[base.OrbitTarget.Owner].AtWar)
                    {
                        this.State = AIState.AssaultPlanet;
                        base.OrderLandAllTroops(this.OrbitTarget);
                    }
                }
            }
            // Beyond 15000 the ship runs at full speed even in warp. Closer in, ships faster than
            // 150 are held to 150 outside warp and slower ones use their own speed. A ship still
            // in warp gets no thrust at all.
            if (distance > 15000f)
            {
                ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed);
                return;
            }
            if (Owner.speed > 150 && Owner.engineState != Ship.MoveState.Warp)
            {
                ThrustTowardsPosition(this.OrbitPos, elapsedTime, 150);
                return;
            }
            if (Owner.engineState != Ship.MoveState.Warp)
            {
                ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed);
            }
        }

        /// <summary>
        /// Player-ship idle behaviour: the first call only finds and caches the nearest planet in
        /// the whole universe, and later calls orbit that cached planet with DoOrbit. Priority
        /// orders are dropped on every call.
        /// </summary>
        private void AwaitOrdersPlayer(float elapsedTime)
        {
            HasPriorityOrder = false;
            if (awaitClosest != null)
            {
                DoOrbit(awaitClosest, elapsedTime);
                return;
            }
            var planets = new List<Planet>();
           
            // Every planet in PlanetsDict is considered, not just those in the current system, so
            // this scan grows with the size of the universe.
            foreach (var planet in ArtificialIntelligence.universeScreen.PlanetsDict)
                planets.Add(planet.Value);

            // Ties in distance keep the earlier planet, because LINQ OrderBy is a stable sort.
            IEnumerable<Planet> planetsInSystem =
                from planet in planets
                orderby Vector2.Distance(planet.Position, Owner.Center) ascending
                select planet;
            awaitClosest = planetsInSystem.First();
        }


        /// <summary>
        /// AI-ship idle behaviour: orbits the cached awaitClosest planet if one is set, otherwise
        /// picks one. Outside any system it takes the first planet of the nearest system its empire
        /// owns; inside a system it takes the closest planet there.
        /// </summary>
        private void AwaitOrders(float elapsedTime)
        {
           HasPriorityOrder = false;
            if (awaitClosest != null)
            {
                DoOrbit(awaitClosest, elapsedTime);
                return;
            }
           
            if (Owner.GetSystem() == null)
            {
                var ExploredSystems =
                    (from solarsystem in Owner.loyalty.GetOwnedSystems()
                     orderby Vector2.Distance(Owner.Center, solarsystem.Position) ascending
                     select solarsystem);
                // With no owned systems nothing is cached, so the search runs again on the next
                // call.
                if (ExploredSystems.Count<SolarSystem>() > 0)
                {
                    // PlanetList[0] is the first listed planet of that system, not necessarily its
                    // closest one.
                    DoOrbit(ExploredSystems.First<SolarSystem>().PlanetList[0], elapsedTime);
                    awaitClosest = ExploredSystems.First<SolarSystem>().PlanetList[0];
                }
            }
            else
            {
        
                // Linear nearest-planet scan. Starting at 999999 means only planets nearer than
                // that can be chosen, and orbiting begins on the next call once awaitClosest is
                // set.
                float nearestDistance = 999999;
                foreach (Planet planet in Owner.GetSystem().PlanetList)
                {
                    float distance = Vector2.Distance(Owner.Center, planet.Position);

                   
                    // The negated comparison equals distance < nearestDistance, so on a tie the
                    // earlier planet in PlanetList wins.
                    if (!(distance >= nearestDistance))
                    {
                        nearestDistance = distance;
                        awaitClosest = planet;
                    }
                }
            }
        }

        /// <summary>
        /// Circles a ship at full speed, rebuilding the orbit point on every call with no timer.
        /// When the point 1500 from ship.Center is within 1500 of this ship, the angle moves 15
        /// degrees and the new point is placed 2500 from ship.Position instead.
        /// </summary>
        private void OrbitShip(Ship ship, float elapsedTime)
        {
            this.OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, ship.Center, 1500f);
            if (Vector2.Distance(this.OrbitPos, base.Owner.Center) < 1500f)
            {
                this.OrbitalAngle += 15f;
                if (this.OrbitalAngle >= 360f)
                {
                    this.OrbitalAngle -= 360f;
                }
                this.OrbitPos = this.GeneratePointOnCircle(this.OrbitalAngle, ship.Position, 2500f);
            }
            this.ThrustTowardsPosition(this.OrbitPos, elapsedTime, base.Owner.speed);
        }


        /// <summary>
        /// Runs one combat tick. It refreshes the combat flags and ends combat if the target is
        /// gone, then shares the target and handles low ordinance. It closes distance and launches
        /// fighters and troops, and finally hands movement to the routine chosen by CombatState.
        /// </summary>
        private void DoCombat(float elapsedTime)
        {
            // Clearing the cached idle planet makes AwaitOrders pick a fresh one near wherever the
            // fight ends.
            awaitClosest = null; 
            this.State = AIState.Combat;
            base.Owner.InCombat = true;
            // The 15-second combat timer is renewed on every tick spent here.
            base.Owner.InCombatTimer = 15f;
            // An inactive target and a missing target end combat the same way. The state returns
            // to DefaultAIState, interception and queued orders are dropped, and the combat flags
            // are cleared.
            if (this.Target != null && !((this.Target as GameplayObject).Active))
            {
                Target = null; 
                this.State = DefaultAIState;
                this.Intercepting = false;
                this.OrderQueue.Clear();
                base.Owner.InCombat = false;
                base.Owner.InCombatTimer = 0f;
                return;
            }
            if (this.Target == null)
            {
                Target = null; 
                this.State = DefaultAIState;
                this.Intercepting = false;
                this.OrderQueue.Clear();
                base.Owner.InCombat = false;
                base.Owner.InCombatTimer = 0f;
                return;
            }
            // An active mothership with no target, no priority order and no priority target adopts
            // this ship's target and enters combat. A launched craft can thus pull its carrier
            // into the fight.
            if (base.Owner.Mothership != null && (base.Owner.Mothership as GameplayObject).Active
                && this.Target != null && (base.Owner.Mothership.GetAI().Target == null && 
                !base.Owner.Mothership.GetAI().HasPriorityOrder && 
                !base.Owner.Mothership.GetAI().hasPriorityTarget)) 
            {
                base.Owner.Mothership.GetAI().Target = this.Target;
                base.Owner.Mothership.GetAI().State = AIState.Combat;
                base.Owner.Mothership.InCombat = true;
                base.Owner.Mothership.InCombatTimer = 15f;
            }
            // Ordinance below 5 percent triggers resupply only when no nearby friendly with supply
            // bays holds at least 100 ordinance. Example: OrdinanceMax 200 and Ordinance 9 give
            // 0.045, so the ship leaves to resupply unless such a supplier is near. Ships with no
            // ordinance capacity skip this check.
            if (this.Owner.OrdinanceMax > 0f && this.Owner.Ordinance / this.Owner.OrdinanceMax < 0.05f && (from supply in this.FriendliesNearby
                                                                                                           where supply.HasSupplyBays && supply.Ordinance >= 100f
                                                                                                           select supply).Count<Ship>() == 0)
            {
                this.OrderResupplyNearest();
                return;
            }
            // Within 10000 of the target the ship drops out of warp and launches fighters, unless
            // its hangars are under manual control. Farther out it chases the target at full
            // speed. HoldPosition and Evade skip the chase and fall through to the rest of the
            // tick.
            if (Vector2.Distance(this.Target.Center, Owner.Center) < 10000f)
            {
                if (Owner.engineState != Ship.MoveState.Warp && Owner.GetHangars().Count > 0 && !Owner.ManualHangarOverride && !(Owner.FightersOut))
                {
                    Owner.FightersOut = true;
                }
                if (Owner.engineState == Ship.MoveState.Warp)
                {
                    Owner.HyperspaceReturn();
                }
            }
            else if (this.CombatState != CombatState.HoldPosition && this.CombatState != CombatState.Evade)
            {
                this.ThrustTowardsPosition(this.Target.Center, elapsedTime, base.Owner.speed);
                return;
            }
            // A ship with no weapons, no hangars, and no priority order or target switches itself
            // to Evade.
            if (!this.HasPriorityOrder && !this.hasPriorityTarget && this.Owner.Weapons.Count == 0 && this.Owner.GetHangars().Count == 0)
            {
                this.CombatState = CombatState.Evade;
            }

            if (Target == null) return;
            // Troop launches need a non-faction empire, a current system and no troops already
            // out. The ship also needs troop bays, at least one own troop aboard and no foreign
            // troops aboard. Reading TroopsOut can itself reset its cached flag.
            if (!Owner.loyalty.isFaction && Owner.GetSystem() != null && !TroopsOut)
            {
                if ((from troops in Owner.GetHangars()
                     where troops.IsTroopBay
                     select troops).Count<ShipModule>() > 0)
                {
                    if ((from troop in Owner.TroopList
                         where troop.GetOwner() == Owner.loyalty
                         select troop).Count<Troop>() > 0)
                    {
                        if ((from troop in Owner.TroopList
                             where troop.GetOwner() != Owner.loyalty
                             select troop).Count<Troop>() == 0)
                        {
                            
                            Planet closestP = null;
                            // Picks the planet in this system with the fewest troops among those
                            // owned by an empire at war with this one. Planets of empires not at
                            // war are skipped.
                            foreach (Planet p in from troops in Owner.GetSystem().PlanetList
                                                 where troops.Owner != null && troops.Owner != base.Owner.loyalty
                                                 orderby troops.TroopsHere.Count ascending
                                                 select troops)
                            {
                                if (Owner.loyalty.GetRelations()[p.Owner].AtWar)
                                {
                                    closestP = p;
                                    break;
                                }
                            }

                            
                            // TroopsOut is read again here, which reruns its getter checks.
                            if (!TroopsOut)
                            {

                                    if (closestP != null)
                                    {
                                        // Setting TroopsOut to true scrambles the assault ships;
                                        // each launched troop-bay craft is then ordered to assault
                                        // the chosen planet.
                                        TroopsOut = true;

                                       foreach (Ship ship in from troop in Owner.GetHangars()
                                                              where troop.IsTroopBay && troop.GetHangarShip() != null
                                                              select troop.GetHangarShip())
                                        {
                                            ship.GetAI().OrderAssaultPlanet(closestP);
                                        }
                                    }
                                    else
                                    {
                                        // Without a planet to invade, boarding is tried only
                                        // against frigates, carriers, corvettes, cruisers and
                                        // capitals. Any other target role sets TroopsOut to false,
                                        // which recovers the assault ships.
                                        if (Target != null
                                          && Target as Ship != null
                                          && ((Target as Ship).Role == "frigate"
                                          || (Target as Ship).Role == "carrier"
                                          || (Target as Ship).Role == "corvette"
                                          || (Target as Ship).Role == "cruiser"
                                          || (Target as Ship).Role == "capital"))
                                        {
                                        // Boarding starts when the number of troop bays × 60
                                        // reaches the target's MechanicalBoardingDefense. Example:
                                        // 3 bays give 180, enough against a defense of 150 but not
                                        // 200. When it falls short, nothing is launched or
                                        // recovered this tick.
                                        if ((from troop in Owner.GetHangars()
                                              where troop.IsTroopBay
                                              select troop).Count<ShipModule>() * 60 >= (Target as Ship).MechanicalBoardingDefense)
                                        {
                                            TroopsOut = true;
                                            foreach (ShipModule troop in Owner.GetHangars())
                                            {
                                                // Only hangar craft whose role is troop are sent to
                                                // board.
                                                if (troop.GetHangarShip() != null && 
                                                    Target != null && 
                                                    troop.GetHangarShip().Role == "troop")
                                                {
                                                    if ((Target as Ship).Role == "frigate" || 
                                                        (Target as Ship).Role == "carrier" 
                                                        || (Target as Ship).Role == "corvette" 
                                                        || (Target as Ship).Role == "cruiser" 
                                                        || (Target as Ship).Role == "capital")
                                                {
                                                    troop.GetHangarShip().GetAI().
                                                        OrderTroopToBoardShip(Target as Ship);
                                                }
                                                }
                                            }
                                        }
                                        }
                                        else
                                        {
                                            TroopsOut = false;
                                        }
                                    }

                                
                            }
                            
                        }
                    }
                }
            }
            // Hands manoeuvring to the routine for the current CombatState. Fleet ships use the
            // same routines, except that Evade does nothing for them, and unlisted states do
            // nothing in either case.
            if (base.Owner.fleet == null)
            {
                switch (this.CombatState)
                {
                    case CombatState.Artillery:
                        this.DoNonFleetArtillery(elapsedTime);
                        break;
                    case CombatState.OrbitLeft:
                        this.OrbitShipLeft((this.Target as Ship), elapsedTime);
                        break;
                    case CombatState.OrbitRight:
                        this.OrbitShip((this.Target as Ship), elapsedTime);
                        break;
                    case CombatState.AttackRuns:
                        this.DoAttackRun(elapsedTime);
                        break;
                    case CombatState.HoldPosition:
                        this.DoHoldPositionCombat(elapsedTime);
                        break;
                    case CombatState.Evade:
                        this.DoEvadeCombat(elapsedTime);
                        break;
                    case CombatState.AssaultShip:
                        this.DoAssaultShipCombat(elapsedTime);
                        break;
                    default:
                        break;
                }
            }
            else if (base.Owner.fleet != null)
            {                
                switch (this.CombatState)
                {
                    case CombatState.Artillery:
                        this.DoNonFleetArtillery(elapsedTime);
                        break;
                    case CombatState.OrbitLeft:
                        this.OrbitShipLeft((this.Target as Ship), elapsedTime);
                        break;
                    case CombatState.OrbitRight:
                        this.OrbitShip((this.Target as Ship), elapsedTime);
                        break;
                    case CombatState.AttackRuns:
                        this.DoAttackRun(elapsedTime);
                        break;
                    case CombatState.HoldPosition:
                        this.DoHoldPositionCombat(elapsedTime);
                        break;
                    case CombatState.Evade:
                    
                        break;
                    case CombatState.AssaultShip:
                        this.DoAssaultShipCombat(elapsedTime);
                        break;
                    default:
                        break;
                }
            }
            // If no target remains once the combat routine has run, the ship stops being flagged
            // as in combat; the combat timer keeps the value set above.
            if (this.Target == null)
            {
                base.Owner.InCombat = false;
            }
        }
        

        /// <summary>
        /// Reports whether assault craft count as deployed, caching the answer in troopsout. It is
        /// forced true when the owner already has troops out, carries no troops, has no troop bays
        /// or carries foreign troops, so callers will not launch in those cases.
        /// </summary>
        public bool TroopsOut
        {
            get
            {
                if (Owner.TroopsOut == true)
                {
                    troopsout = true; return true;
                }
                if (Owner.TroopList.Count == 0)
                {
                    troopsout = true; return true;
                }
                if ((Owner.GetHangars().Where(troopbay => troopbay.IsTroopBay)).Count() == 0)
                {
                    troopsout = true; return true;
                }
                if ((from loyalty in Owner.TroopList
                     where loyalty.GetOwner() != Owner.loyalty
                     select loyalty).Count<Troop>() > 0)
                {
                    troopsout = true; return true;
                }
                // A cached true is cleared once any troop bay whose hangarTimer has run down has
                // no craft or an inactive one, which allows a new launch. This writes the field
                // directly, so RecoverAssaultShips is not called here.
                if (troopsout == true)
                {
                    foreach (ShipModule thangars in Owner.GetHangars())
                    {
                        if (thangars.IsTroopBay)
                        {
                            if (thangars.GetHangarShip() == null || ((thangars != null 
                                && thangars.GetHangarShip() != null) && !thangars.GetHangarShip().Active))
                            {
                                if (thangars.hangarTimer <= 0f)
                                {
                                    troopsout = false; 
                                    break;
                                }
                            }
                        }
                    }
                }
                return troopsout;               
            }
            // Assigning also acts: true scrambles the assault ships and false recovers them. There
            // is no comparison, so setting the value it already holds still triggers the matching
            // call. The default case cannot be reached for a bool.
            set 
            {
                this.troopsout = value;
                switch (troopsout)
                {
                    case true:
                        
                        Owner.ScrambleAssaultShips();
                        break;
                    case false:
                        Owner.RecoverAssaultShips();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Makes planetary invasion the ship's only order. It sets the AssaultPlanet state and the
        /// inherited OrbitTarget field, then replaces the whole order queue with a single
        /// InvadeOrbital goal aimed at the planet.
        /// </summary>
        public void OrderAssaultPlanet(Planet p)
        {
            State = AIState.AssaultPlanet;
            this.OrbitTarget = p;
            ShipGoal goal =
                        new ArtificialIntelligence.ShipGoal(ArtificialIntelligence.Plan.InvadeOrbital, Vector2.Zero, 0f) { TargetPlanet = this.OrbitTarget };
            OrderQueue.Clear();
            OrderQueue.AddLast(goal);
        }
    }
}
