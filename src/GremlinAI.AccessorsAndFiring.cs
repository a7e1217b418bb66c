/*
 * Gives GremlinAI by-name access to private fields and methods of the game's
 * ArtificialIntelligence through Fasterflect delegates, and runs weapon fire for the owner ship.
 * FireOnTarget is called with the elapsed time. It triggers ready repair drones, drops an inactive
 * target and holds fire against empires at peace. Within range it picks a fireTarget for each
 * ready weapon: an intercept-tagged projectile for point defence, otherwise a random qualifying
 * module of the target ship. It then leads that target and fires. When neither ship is in the view
 * frustum and full simulation is off, FireOnTargetNonVisible applies damage directly instead of
 * spawning shots.
 */
using Ship_Game;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game.Gameplay;
using Fasterflect;

namespace Stardrive_RalreVex.Mods
{
	internal partial class GremlinAI : ArtificialIntelligence
	{       
        
        public static Boolean WarpRestriction = false;
        public static Boolean WarpRestrictionInNeutral = false;
        public static Boolean UseSensorsForTargets = false;


        /// <summary>
        /// These delegates read and write private fields of the base ArtificialIntelligence by
        /// name, so a renamed field in the game breaks this when the type is first loaded. The
        /// properties with the same names in GremlinAI.cs read and write through them.
        /// </summary>
        public static readonly MemberGetter GetfindNewPosTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("findNewPosTimer");

        /// <summary>
        /// Each setter pairs with the getter above it. Fasterflect's MemberSetter takes the AI
        /// object and the new value as object, so a value of the wrong type fails only when the
        /// setter is called.
        /// </summary>
        public static MemberSetter SetfindNewPosTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("findNewPosTimer");

        public static readonly MemberGetter GetOrbitPos =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("OrbitPos");

        public static MemberSetter SetOrbitPos =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("OrbitPos");

        public static readonly MemberGetter GetOrbitalAngle =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("OrbitalAngle");

        public static MemberSetter SetOrbitalAngle =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("OrbitalAngle");

        public static readonly MemberGetter GetawaitClosest =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("awaitClosest");

        public static MemberSetter SetawaitClosest =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("awaitClosest");

		/// <summary>
		/// Binds the base class's DoRepairDroneLogic(Weapon, float) by name. The Type array selects
		/// that exact parameter list.
		/// </summary>
		private static readonly MethodInvoker doRepairDroneLogicInvoker =
            typeof(ArtificialIntelligence)
	            .DelegateForCallMethod(
            		"DoRepairDroneLogic",
            		new Type[]
            		{
                		typeof(Weapon),
                		typeof(float)
            		});
		
        /// <summary>
        /// Binds SpatialManager.GetNearby(Ship) by name. The invoker takes the SpatialManager
        /// instance first and the Ship inside the argument array.
        /// </summary>
        private static readonly MethodInvoker GetNearbyInvoker =
            typeof (SpatialManager)
                .DelegateForCallMethod(
                    "GetNearby",
                    new Type[]
                    {
                        typeof (Ship)
                    });

        public static readonly MemberGetter GetTryRepairsTimer =
	        typeof(ArtificialIntelligence)
		        .DelegateForGetFieldValue("TryRepairsTimer");

        public static MemberSetter SetTryRepairsTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("TryRepairsTimer");

        public static readonly MemberGetter GetNode =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("node");

        public static MemberSetter SetNode =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("node");

        public static readonly MemberGetter GetFinalFacingVector =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("FinalFacingVector");

        public static MemberSetter SetFinalFacingVector =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("FinalFacingVector");

        public static readonly MemberGetter GetDesiredFacing =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("DesiredFacing");

        public static MemberSetter SetDesiredFacing =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("DesiredFacing");

        public static readonly MemberGetter GetfireTarget =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("fireTarget");

        public static MemberSetter SetfireTarget =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("fireTarget");

        public static readonly MemberGetter GetScanForThreatTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("ScanForThreatTimer");

        public static MemberSetter SetScanForThreatTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("ScanForThreatTimer");

        public static readonly MemberGetter GetrunTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("runTimer");

        public static MemberSetter SetrunTimer =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("runTimer");

        public static readonly MemberGetter GetAttackRunStarted =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("AttackRunStarted");

        public static MemberSetter SetAttackRunStarted =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("AttackRunStarted");

        public static readonly MemberGetter GetaiNewDir =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("aiNewDir");

        public static MemberSetter SetaiNewDir =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("aiNewDir");

        public static readonly MemberGetter GetAttackRunAngle =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("AttackRunAngle");

        public static MemberSetter SetAttackRunAngle =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("AttackRunAngle");

        public static readonly MemberGetter GetAttackVector =
			typeof(ArtificialIntelligence)
				.DelegateForGetFieldValue("AttackVector");

        public static MemberSetter SetAttackVector =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("AttackVector");

        public static readonly MemberGetter GetDistanceLast =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("DistanceLast");

        public static MemberSetter SetDistanceLast =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("DistanceLast");

        public static readonly MemberGetter GetColonizeGoal =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("ColonizeGoal");

        public static MemberSetter SetColonizeGoal =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("ColonizeGoal");

        public static readonly MemberGetter Getcountdown =
            typeof(ArtificialIntelligence)
	        	.DelegateForGetFieldValue("countdown");

        public static MemberSetter Setcountdown =
            typeof(ArtificialIntelligence)
	        	.DelegateForSetFieldValue("countdown");

		/// <summary>
		/// Nothing fires while the owner warps or is disabled. Repair drones are handled before any
		/// target checks, so they keep working with no target or during peace. The in-range path
		/// chooses and fires per weapon. Beyond range, only point defence reacts, to intercept
		/// projectiles.
		/// </summary>
		public void FireOnTarget(float elapsedTime)
		{
		    if (Owner.engineState == Ship.MoveState.Warp || Owner.disabled)
		    {
		        return;
		    }
			foreach (var weapon in Owner.Weapons)
            {
				if (weapon.timeToNextFire <= 0.0 && weapon.moduleAttachedTo.Powered && weapon.IsRepairDrone)
				{
                    DoRepairDroneLogic(weapon, elapsedTime);
				}
			}
				
			// An inactive target is dropped here so none of the later checks aim at it.
			if (this.Target != null && !this.Target.Active)
			{
				this.Target = null;
			}
			// The peace check applies only to non-faction owners and ship targets. The ContainsKey
			// test keeps the relations indexer from being used for an empire the owner has no
			// entry for.
			if (this.Target != null && this.Target is Ship && !this.Owner.loyalty.isFaction && this.Target != null&& this.Owner.loyalty.GetRelations().ContainsKey((this.Target as Ship).loyalty)
				&& this.Target != null&& this.Owner.loyalty.GetRelations()[(this.Target as Ship).loyalty].Treaty_Peace) // hold fire on peace treaty
			{
				return;
			}
            if (this.Target != null)
			{
				// The 2000-unit margin past maxWeaponsRange widens this branch. It ends in a
				// return, so the point-defence-only branch below runs only when the target is
				// farther away.
				if (Vector2.Distance(this.Owner.Center, this.Target.Center) <= Owner.maxWeaponsRange + 2000.0f) // far squadron out-of-range in combat
				{
					foreach (var weapon in Owner.Weapons)
					{
						if (!weapon.IsRepairDrone && weapon.timeToNextFire <= 0.0 && weapon.moduleAttachedTo.Powered)
						{
							// Full simulation, with lead and real projectiles, runs when either
							// ship is in the frustum or ForceFullSim is set. Otherwise the shot is
							// resolved abstractly by FireOnTargetNonVisible.
							if (this.Owner.InFrustum || (this.Target as Ship).InFrustum || GlobalStats.ForceFullSim)
							{
								// fireTarget is per weapon. It is cleared so a choice made for the
								// previous weapon cannot carry over.
								this.fireTarget = null;
								if (weapon.TruePD || weapon.Tag_PD)
								{
									if (Owner.GetSystem() != null)
									{
										// Point defence first checks projectiles from planets in
										// the current system that the owner's empire does not own.
										// The break leaves only one planet's list, so a match on a
										// later planet replaces an earlier one.
										foreach (Planet planet in Owner.GetSystem().PlanetList)
										{
											if (planet.Owner != Owner.loyalty)
											{
												foreach (Projectile projectile2 in planet.Projectiles)
												{
													if (!projectile2.weapon.Tag_Intercept)
													{
														continue;
													}
													if (this.Owner.CheckIfInsideFireArc(weapon, projectile2.Center))
													{
														this.fireTarget = projectile2;
														break;
													}
												}
											}
										}
									}
								}
								if (this.fireTarget == null) // Do not kill your own missile !
								{
									// TruePD weapons never take the main target; they only shoot
									// projectiles.
									if (this.Target != null && this.Owner.CheckIfInsideFireArc(weapon, (this.Target).Center) && !weapon.TruePD)
									{
										this.fireTarget = (this.Target);
										if (this.fireTarget is Ship)
										{
											if (!(this.fireTarget as Ship).dying)
											{
												// Collects active modules in slots with restriction
												// I. One of them becomes the aim point instead of
												// the ship's centre.
												List<ShipModule> nearby = new List<ShipModule>();
												foreach (ModuleSlot slot in (this.fireTarget as Ship).ModuleSlotList)
												{
													if (slot.Restrictions != Restrictions.I || !slot.module.Active)
													{
														continue;
													}
													nearby.Add(slot.module);
												}
												if (nearby.Count > 0)
												{
													// Rolls in [0, Count] and truncates, so each module
													// has an even share; an exact top roll is clamped to
													// the last index. With 4 modules a roll of 2.9 gives
													// index 2.
													int index = (int)((Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(0, 
														nearby.Count));
													if (index > nearby.Count - 1)
														index = nearby.Count - 1;
													this.fireTarget = nearby[index];
												}

											}
											else
											{
												// A dying target is cleared, and the break leaves
												// the weapon loop, so no remaining weapon fires this
												// update.
												this.Target = null;
												break;
											}
										}
									}
									else
									{
										// Reached when the main target is gone, out of this
										// weapon's arc, or the weapon is TruePD. The search moves
										// to PotentialTargets, first adding the main ship target
										// to that list and flagging enemies as near.
										if (this.Target != null && this.Target is Ship && !this.PotentialTargets.Contains(this.Target as Ship))
										{
											this.PotentialTargets.Add(this.Target as Ship);
											this.BadGuysNear = true;
										}
										foreach (Ship potentialTarget in this.PotentialTargets)
										{
											if (!potentialTarget.Active)
											{
												continue;
											}
											if (weapon.TruePD || weapon.Tag_PD)
											{
												foreach (Projectile projectile2  in (potentialTarget).Projectiles)
												{
													if (!projectile2.weapon.Tag_Intercept)
													{
														continue;
													}
													if (this.Owner.CheckIfInsideFireArc(weapon, projectile2.Center))
													{
														this.fireTarget = projectile2;
														break;
													}
												}
											}
											// Once a projectile has been chosen, every later ship
											// is skipped. Otherwise the first active ship in arc
											// is taken, which TruePD weapons never do.
											if (this.fireTarget != null || weapon.TruePD || !this.Owner.CheckIfInsideFireArc(weapon, potentialTarget.Center) || !potentialTarget.Active)
											{
												continue;
											}
											this.fireTarget = potentialTarget;
											List<ShipModule> nearby = new List<ShipModule>();
											foreach (ModuleSlot slot in (this.fireTarget as Ship).ModuleSlotList)
											{
												if (slot.Restrictions != Restrictions.I || !slot.module.Active)
												{
													continue;
												}
												nearby.Add(slot.module);
											}
											// With no eligible modules, the ship itself stays as
											// fireTarget.
											if (nearby.Count <= 0)
											{
												break;
											}
											// The roll spans 0 to Count + 0.85, and any result of
											// Count or more is clamped to the last index. That
											// gives the last module an extra 0.85 of range. With 4
											// modules, a roll of 4.3 truncates to 4 and is clamped
											// to index 3.
											int index = (int)((Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(0, nearby.Count + 0.85f)); 
											if (index > nearby.Count - 1)
												index = nearby.Count - 1;
											this.fireTarget = nearby[index];
											break;
										}

									}
								}
								if (this.fireTarget != null)
								{
									// The first lead pass estimates flight time from the straight
									// distance. The shot's velocity is the weapon's projectile
									// speed plus the owner's velocity. Example: a target 1000
									// units away, speed 500 and a still owner give 2 seconds, so a
									// target moving 100 per second is aimed 200 units ahead.
									float distance = Vector2.Distance(weapon.Center, (this.fireTarget).Center);
									Vector2 shotVelocity = Vector2.Normalize(this.findVectorToTarget(weapon.Center, (this.fireTarget).Center)) * weapon.ProjectileSpeed + this.Owner.Velocity;
									float flightTime = distance / shotVelocity.Length();
									Vector2 displacementVector = (this.fireTarget).Center;
									if (this.fireTarget is Projectile)
									{
										// The second pass recomputes distance and flight time
										// toward the first predicted point, then predicts again.
										// Owner velocity is subtracted because the shot velocity
										// already includes it.
										displacementVector = this.fireTarget.Center + this.fireTarget.Velocity * flightTime;
										displacementVector = displacementVector - this.Owner.Velocity * flightTime;
										distance = Vector2.Distance(weapon.Center, displacementVector);
										shotVelocity = Vector2.Normalize(this.findVectorToTarget(weapon.Center, displacementVector)) * weapon.ProjectileSpeed + this.Owner.Velocity;
										flightTime = distance / shotVelocity.Length();
										// For projectiles and ships, only 85% of the target's own
										// motion is led on the final prediction. Modules use their
										// parent ship's full velocity.
										displacementVector = this.fireTarget.Center + this.fireTarget.Velocity * flightTime * 0.85f;
										displacementVector = displacementVector - this.Owner.Velocity * flightTime;
									}
									else
									{
										// Neither Ship nor Projectile here means a ShipModule
										// chosen above, so its parent's velocity and position
										// drive the lead.
										if (!(this.fireTarget is Ship))
										{
											// A space bomb skips this weapon when one step of the
											// owner's velocity would carry it farther from the
											// target ship, that is, when the owner is moving away.
											if ((weapon.Tag_SpaceBomb && Vector2.Distance(this.Owner.Center, (this.fireTarget as ShipModule).GetParent().Center) < Vector2.Distance(this.Owner.Center + this.Owner.Velocity, (this.fireTarget as ShipModule).GetParent().Center)))
											{
												continue;
											}
											displacementVector = this.fireTarget.Center + (this.fireTarget as ShipModule).GetParent().Velocity * flightTime;
											displacementVector = displacementVector - this.Owner.Velocity * flightTime;
											distance = Vector2.Distance(weapon.Center, displacementVector);
											shotVelocity = Vector2.Normalize(this.findVectorToTarget(weapon.Center, displacementVector)) * weapon.ProjectileSpeed + this.Owner.Velocity;
											flightTime = distance / shotVelocity.Length();
											displacementVector = this.fireTarget.Center + (this.fireTarget as ShipModule).GetParent().Velocity * flightTime;
											displacementVector = displacementVector - this.Owner.Velocity * flightTime;
										}
										else
										{
											if ((weapon.Tag_SpaceBomb && Vector2.Distance(this.Owner.Center, (this.fireTarget).Center) < Vector2.Distance(this.Owner.Center + this.Owner.Velocity, (this.fireTarget).Center)))
											{
												continue;
											}
											displacementVector = this.fireTarget.Center + this.fireTarget.Velocity * flightTime;
											displacementVector = displacementVector - this.Owner.Velocity * flightTime;
											distance = Vector2.Distance(weapon.Center, displacementVector);
											shotVelocity = Vector2.Normalize(this.findVectorToTarget(weapon.Center, displacementVector)) * weapon.ProjectileSpeed + this.Owner.Velocity;
											flightTime = distance / shotVelocity.Length();
											displacementVector = this.fireTarget.Center + this.fireTarget.Velocity * flightTime * 0.85f;
											displacementVector = displacementVector - this.Owner.Velocity * flightTime;
										}
									}
									// Beams aim straight at the current centre with no lead. Other
									// non-missile shots use the predicted point, with Y negated
									// before normalising.
									if (weapon.isBeam)
									{
										weapon.FireTargetedBeam(this.fireTarget.Center, this.fireTarget);
									}
									else if (weapon.WeaponType != "Missile")
									{
										Vector2 tinv = this.findVectorToTarget(weapon.Center, displacementVector);
										tinv.Y = tinv.Y * -1f;
										weapon.Fire(Vector2.Normalize(tinv));
									}
									else if (weapon.moduleAttachedTo.facing != 0f)
									{
										// Missiles from modules with a non-zero facing are aimed
										// at the target's current centre, without lead.
										Vector2 tInv = this.findVectorToTarget(weapon.Center, (this.fireTarget).Center);
										tInv.Y = tInv.Y * -1f;
										weapon.FireMissile(Vector2.Normalize(tInv), (this.fireTarget));
									}
									else
									{
										// Missiles from modules with zero facing leave along the
										// owner's heading. Rotation 0 gives (0, -1), and rotation
										// pi/2 gives (1, 0).
										Vector2 toFacing = new Vector2((float)Math.Sin((double)this.Owner.Rotation), -((float)Math.Cos((double)this.Owner.Rotation)));
										weapon.FireMissile(toFacing, (this.fireTarget));
									}
								}
							}
							else
							{
								// Off-screen, the shot is resolved by FireOnTargetNonVisible
								// against the main Target.
								float seed =
                                    (this.Owner.GetSystem() != null ? this.Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(0f, 100f);								
								this.FireOnTargetNonVisible(weapon, this.Target);
							}
						}
					}
					return;
				}
				// Beyond range, only Tag_PD weapons fire, and only at intercept-tagged projectiles
				// from ships in PotentialTargets. Each weapon takes the first such projectile in
				// arc for each ship.
				foreach (Ship ship in this.PotentialTargets) // Out of range PD
				{
					foreach (Weapon weapon in this.Owner.Weapons)
					{
						if (!weapon.IsRepairDrone && weapon.Tag_PD && weapon.timeToNextFire <= 0.0 && weapon.moduleAttachedTo.Powered)
						{
							this.fireTarget = null;
							foreach (Projectile projectile2 in ship.Projectiles)
							{
								if (!projectile2.weapon.Tag_Intercept)
								{
									continue;
								}
								if (this.Owner.CheckIfInsideFireArc(weapon, projectile2.Center))
								{
									this.fireTarget = projectile2;
									break;
								}
							}
							if (this.fireTarget != null)
							{
								float distance = Vector2.Distance(weapon.Center, (this.fireTarget).Center);
								// Lead here uses the projectile speed alone, without adding the
								// owner's velocity as the in-range path does.
								float flightTime = distance / weapon.ProjectileSpeed;
								Vector2 displacementVector = (this.fireTarget).Center;
								if (this.fireTarget is Projectile)
								{
									displacementVector = (this.fireTarget).Center + (this.fireTarget).Velocity * flightTime;
									displacementVector = displacementVector - this.Owner.Velocity * flightTime;
									distance = Vector2.Distance(weapon.Center, displacementVector);
									flightTime = distance / weapon.ProjectileSpeed;
									displacementVector = this.fireTarget.Center + this.fireTarget.Velocity * flightTime * 0.85f;
									displacementVector = displacementVector - this.Owner.Velocity * flightTime;
									Vector2 aimVector = this.findVectorToTarget(weapon.Center, displacementVector);
									aimVector.Y = aimVector.Y * -1f;
									weapon.Fire(Vector2.Normalize(aimVector));
								}
							}
						}
					}
				}
			}
		}

        // Required for use with FireOnTarget
		private void FireOnTargetNonVisible(Weapon w, GameplayObject fireTarget)
		{

			// Costs are checked first. A shot the ship cannot afford leaves the weapon's timer
			// untouched, so it is tried again on the next call.
			if (this.Owner.Ordinance < w.OrdinanceRequiredToFire || this.Owner.PowerCurrent < w.PowerRequiredToFire)
			{
				return;
			}
			// The cooldown is set before the repair-drone exit, so a drone passed here only waits
			// out its delay and spends nothing.
			w.timeToNextFire = w.fireDelay;
			if (w.IsRepairDrone)
            {
				return;
            }
			Owner.Ordinance -= w.OrdinanceRequiredToFire;
			Owner.PowerCurrent = Owner.PowerCurrent - w.PowerRequiredToFire;
			if (fireTarget is Projectile)
            {
				// Projectiles take the raw DamageAmount, without the beam, salvo or explosive
				// scaling used for modules and ships.
				fireTarget.Damage(w.GetOwner(), w.DamageAmount);
				return;
            }
			// A target that is not a Projectile, Ship or ShipModule still costs ordnance and power
			// but takes no damage.
			if (!(fireTarget is Ship))
			{
				if (fireTarget is ShipModule)
				{
					w.timeToNextFire = w.fireDelay;
					// For module targets, the hit lands on the parent's external-slot module
					// nearest the owner, not on the module that was chosen.
					List<ModuleSlot> orderedExternals = (fireTarget as ShipModule).GetParent().ExternalSlots;
					IOrderedEnumerable<ModuleSlot> thisSlot = 
                        from slot in orderedExternals
						orderby Vector2.Distance(slot.module.Center, this.Owner.Center)
						select slot;
					// Every branch below uses the same scaling: beams ×90, salvos × SalvoCount
					// when it is positive, and explosive weapons halved. Example: 10 damage as a
					// beam with salvo 3 gives 2700, or 1350 if it also explodes.
					float DamageMod = w.DamageAmount;
					if (w.isBeam)
					{
						DamageMod *= 90f;
					}
					if (w.SalvoCount > 0)
					{
						DamageMod *= (float)w.SalvoCount;
					}
					if (w.explodes)
					{
						DamageMod /= 2f;
					}
					thisSlot.First().module.Damage(this.Owner, DamageMod);
					return;
				}
			}
			else
			{
				w.timeToNextFire = w.fireDelay;
				// A ship with no external slots is destroyed outright.
				if ((fireTarget as Ship).ExternalSlots.Count == 0)
				{
					(fireTarget as Ship).Die(null, true);
					return;
				}
				// With the ship's shields down, one active unshielded external module takes the
				// whole scaled hit.
				if ((fireTarget as Ship).shield_power <= 0.0)
				{
                    float seed =
                        (this.Owner.GetSystem() != null ? this.Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(0f, 100f);
                    // A roll above 50 with the first external slot unshielded hits from the back
                    // of the list, down to slot 0; if nothing matches no damage is done.
                    if (!(seed <= 50.0) && (fireTarget as Ship).ExternalSlots[0].module.shield_power <= 0.0)
					{
						for (int j = (fireTarget as Ship).ExternalSlots.Count - 1; j >= 0; j--)
						{
							if (!(fireTarget as Ship).ExternalSlots[j].module.Active || !((fireTarget as Ship).ExternalSlots[j].module.shield_power <= 0.0))
							{
								continue;
							}
							float DamageMod = w.DamageAmount;
							if (w.isBeam)
							{
								DamageMod *= 90f;
							}
							if (w.SalvoCount > 0)
							{
								DamageMod *= (float)w.SalvoCount;
							}
							if (w.explodes)
							{
								DamageMod /= 2f;
							}
							(fireTarget as Ship).ExternalSlots[j].module.Damage(this.Owner, DamageMod);
							return;
						}
						return;
					}
					else
					{
						// A roll of 50 or less, or a shielded first external module, scans from
						// the front for the first active unshielded module. If none is found, no
						// damage is done.
						for (int i = 0; i < (fireTarget as Ship).ExternalSlots.Count; i++)
						{
							if (!(fireTarget as Ship).ExternalSlots[i].module.Active || (fireTarget as Ship).ExternalSlots[i].module.shield_power > 0.0)
							{
								continue;
							}
							float DamageMod = w.DamageAmount;
							if (w.isBeam)
							{
								DamageMod *= 90f;
							}
							if (w.SalvoCount > 0)
							{
								DamageMod *= (float)w.SalvoCount;
							}
							if (w.explodes)
							{
								DamageMod /= 2f;
							}
							(fireTarget as Ship).ExternalSlots[i].module.Damage(this.Owner, DamageMod);
							return;
						}

					}
				}
				else
				{
					// With shields up, the first active shield that still has power absorbs the
					// whole scaled hit. If none qualifies, nothing is damaged.
					for (int i = 0; i < (fireTarget as Ship).GetShields().Count; i++)
					{
						if (!(fireTarget as Ship).GetShields()[i].Active || !((fireTarget as Ship).GetShields()[i].shield_power > 0.0f))
						{
							continue;
						}
						float DamageMod = w.DamageAmount;
						if (w.isBeam)
						{
							DamageMod *= 90f;
						}
						if (w.SalvoCount > 0)
						{
							DamageMod *= (float)w.SalvoCount;
						}
						if (w.explodes)
						{
							DamageMod /= 2f;
						}
						(fireTarget as Ship).GetShields()[i].Damage(this.Owner, DamageMod);
						return;
					}
				}
			}			    
						
		}
                
        /// <summary>
        /// True only when the given ship's AI state is Resupply.
        /// </summary>
        private static bool IsResupplying(Ship defender)
        {
           return defender.GetAI().State == AIState.Resupply;
        }

    }
}
