/*
 * Runs one owned planet's turn with its own rules for governing, harvesting, growth, bombing and
 * construction, built on the game's Planet type. Several private fields of the base Planet are
 * reached through Fasterflect getter and setter delegates. These are built once per type and
 * wrapped in properties, so reads and writes land in the base object's own fields.
 * UpdateOwnedPlanet drives a turn: it ticks counters, refreshes the development text, services
 * ships in orbit and terraforms. It then runs DoGoverning between two UpdateIncomes calls,
 * regenerates shields, and finally harvests, spends production through ApplyProductiontoQueue and
 * grows population, in that order. DropBomb2 resolves a single bomb hit, AssignTroopToTile places
 * troops (including those the queue finishes), and a static per-planet flag keeps the empty-queue
 * warning from repeating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ship_Game;
using Ship_Game.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Point = System.Drawing.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Works on the same planet state that base Planet code uses: accessible members such as
    /// queues, stocks, worker shares and the trade states fs and ps are used directly, and private
    /// ones through the reflected properties below.
    /// </summary>
    class GremlinPlanet : Planet

    {
        //
        // Properties
        //
        public static bool TrainAgents = false;
        public static bool StartingRichness = false;


        /// <summary>
        /// Fasterflect resolves the base Planet field by its name string once, when this class is
        /// initialized, and returns a delegate that reads it from any instance. The name must match
        /// the field in Planet exactly, and the same pattern repeats for each reflected field
        /// below.
        /// </summary>
        private static readonly Fasterflect.MemberGetter PlusFoodPerColonistGetter = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "PlusFoodPerColonist");
        private float PlusFoodPerColonist
        {
            // The delegate returns object, so this is an unboxing cast. It works only if the base
            // field's type is exactly float, because unboxing to a different numeric type throws
            // InvalidCastException. No setter is defined, so this class reads the value but cannot
            // change it.
            get { return (float)PlusFoodPerColonistGetter(this); }
        }  
        
        
        private static readonly Fasterflect.MemberGetter Getshield = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "shield");
        private static readonly Fasterflect.MemberSetter Setshield = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "shield");
        /// <summary>
        /// Wraps the base object's shield effect. DropBomb2 reads and changes its rotation, radius,
        /// texture values and light in place, but only when the planet's shields are up.
        /// </summary>
        private Shield shield
        {
            get { return (Shield)Getshield(this); }
            set { Setshield(this, value); }
        }


        private static readonly Fasterflect.MemberGetter GetBuildingsCanBuild = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "BuildingsCanBuild");
        private static readonly Fasterflect.MemberSetter SetBuildingsCanBuild = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "BuildingsCanBuild");
        /// <summary>
        /// Holds the buildings the planet may build. Most governor branches read it right after
        /// calling GetBuildingsWeCanBuildHere. The cybernetic max-build check reads it as it stands
        /// before that branch's own later call.
        /// </summary>
        private List<Ship_Game.Building> BuildingsCanBuild
        {
            get { return (List<Ship_Game.Building>)GetBuildingsCanBuild(this); }
            set { SetBuildingsCanBuild(this, value); }
        }


        private static readonly Fasterflect.MemberGetter GetResourcesDict = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "ResourcesDict");
        private static readonly Fasterflect.MemberSetter SetResourcesDict = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "ResourcesDict");
        /// <summary>
        /// Planet stock of each trade good, keyed by name. AffectNearbyShips, HarvestResources and
        /// the ship-completion step all index it directly, so a good name with no entry makes the
        /// Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, float> ResourcesDict
        {
            get { return (Dictionary<string, float>)GetResourcesDict(this); }
            set { SetResourcesDict(this, value); }
        }


        private static readonly Fasterflect.MemberGetter GetTurnsSinceTurnover = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "TurnsSinceTurnover");
        private static readonly Fasterflect.MemberSetter SetTurnsSinceTurnover = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "TurnsSinceTurnover");
        /// <summary>
        /// Turn counter read and written through the base field. UpdateOwnedPlanet adds one each
        /// turn, and DropBomb2 starts its automatic war only once the counter is above 10.
        /// </summary>
        private int TurnsSinceTurnover
        {
            get { return (int)GetTurnsSinceTurnover(this); }
            set { SetTurnsSinceTurnover(this, value); }
        }


        private static readonly Fasterflect.MemberGetter GetUpdateTimer = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "UpdateTimer");
        private static readonly Fasterflect.MemberSetter SetUpdateTimer = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "UpdateTimer");
        /// <summary>
        /// Base update countdown. UpdateOwnedPlanet stores 10 here each turn, after the shield step
        /// and before harvesting.
        /// </summary>
        private float UpdateTimer
        {
            get { return (float)GetUpdateTimer(this); }
            set { SetUpdateTimer(this, value); }
        }


        private static readonly Fasterflect.MemberGetter Getunfed = Fasterflect.FieldExtensions.DelegateForGetFieldValue(typeof(Planet), "unfed");
        private static readonly Fasterflect.MemberSetter Setunfed = Fasterflect.FieldExtensions.DelegateForSetFieldValue(typeof(Planet), "unfed");
        /// <summary>
        /// The turn's food shortfall (production shortfall for cybernetic owners), held as zero or
        /// a negative number. HarvestResources writes it and GrowPopulation turns it into
        /// population loss, so the two must run in that order.
        /// </summary>
        private float unfed
        {
            get { return (float)Getunfed(this); }
            set { Setunfed(this, value); }
        }

        //
        // Methods
        //

        private float CalculateFarmerPercentForSurplus(float desiredSurplus)
        {
            // Finds the smallest farmer share, in steps of 0.01, whose net food reaches
            // desiredSurplus, using the same food formula as DetermineIfSelfSufficient. Example:
            // Population 4000, Fertility 1, no food bonuses and consumption 2 give food = 4w - 2.
            // At w near 0.50 food is 0, below a target of 0.01; at about 0.51 it is 0.04, so about
            // 0.51 is returned. Shares are float sums of 0.01 and so only approximate.
            float workers = 0f;
            // With zero fertility the method returns a share of 0 and leaves fs untouched. Callers
            // that split 1 - FarmerPercentage then give the whole population to other jobs.
            if (Fertility == 0f) return 0f;

            while (workers < 1f)
            {
                workers += 0.01f;
                // Output scales with population in thousands: the farming share, times Population
                // / 1000, times the per-colonist yield of fertility plus any building bonus.
                float food = workers * Population / 1000f * (Fertility + PlusFoodPerColonist);
                food += FlatFoodAdded;
                // The percent bonus is applied after the flat bonus, so it also multiplies the
                // flat food. Consumption is subtracted only after both bonuses.
                food += FoodPercentAdded * food;
                food -= consumption;
                if (food >= desiredSurplus) return workers;
            }
            // Reached when even the whole population cannot meet the target. Food is then marked
            // for import and half the population is put on farming as a fixed fallback.
            fs = Planet.GoodState.IMPORT;
            return 0.50f;
        }


        private bool DetermineIfSelfSufficient()
        {
            // Same formula with every colonist farming. It returns true only when the result is
            // strictly positive, so an exact break-even counts as not self-sufficient.
            float food = 1f * Population / 1000f * (Fertility + PlusFoodPerColonist);
            food += FlatFoodAdded;
            food += FoodPercentAdded * food;
            food -= consumption;

            if (food > 0f)
                return true;
            else
                return false;
        }


        private float CalculateCyberneticPercentForSurplus(float desiredSurplus)
        {
            // Production counterpart of the farmer search, used for cybernetic owners, who consume
            // production instead of food. Example: Population 3000, MineralRichness 1, no bonuses,
            // consumption 1, tax 0.25 and target 2 give prod = (3w - 1) * 0.75, which first
            // reaches 2 near w = 0.89. Besides returning the share, it sets ps: EXPORT when the
            // target is met, IMPORT when it is not.
            float workers = 0f;
            while (workers < 1f)
            {
                workers += 0.01f;
                float prod = workers * Population / 1000f * (MineralRichness + PlusProductionPerColonist);
                prod += PlusFlatProductionPerTurn;
                prod += ProductionPercentAdded * prod;
                prod -= consumption;
                // Tax is taken from what remains after consumption. On a negative figure this
                // shrinks the deficit rather than deepening it.
                prod -= Owner.data.TaxRate * prod;
                if (prod >= desiredSurplus)
                {
                    ps = Planet.GoodState.EXPORT;
                    return workers;
                }
            }
            ps = Planet.GoodState.IMPORT;
            // On failure the loop's final value is returned. Because of float accumulation it is
            // at or just above 1, so DoGoverning clamps it before use.
            return workers;
        }        
        
        
       
        /// <summary>
        /// Resolves one bomb reaching the planet. Bombs from the owner are ignored; any other hit
        /// puts the planet in combat. With shields down, the planet loses population and has a
        /// square struck, and it may die or trigger the weapon's special action. With shields up,
        /// the shield is drawn and drained. Owner can be null here and is checked before the war
        /// and death steps.
        /// </summary>
        public void DropBomb2(Bomb bomb)
        {
            if (bomb.owner == Owner) return;
           // Only the player's bombs can start this automatic defensive war. It also needs an
           // owner not already at war with the bomber and more than 10 turns since the planet
           // changed hands.
           if (Owner != null && !Owner.GetRelations()[bomb.owner].AtWar && TurnsSinceTurnover > 10 && EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) == bomb.owner) 
            {
                Owner.GetGSAI().DeclareWarOn(bomb.owner, WarType.DefensiveWar);
            }
            // The combat timer restarts at 10 on every hit, shielded or not.
            CombatTimer = 10;
            #region bombing target without shields
            if (ShieldStrengthCurrent <= 0f)
            {
                // A draw below 75 sends the hit to a random grid square rather than an occupied
                // one. So roughly one hit in four aims at a square with a building or troops.
                float chance = RandomMath.RandomBetween(0f, 100f);
                bool didDamage = true;
                if (chance < 75f)
                {
                    didDamage = false;
                }
                // Every unshielded hit kills population, whatever the draw above: the weapon's
                // BombPopulationKillPerHit times 1000. Example: a value of 0.5 removes 500.
                Population -= 1000 * ResourceManager.WeaponsDict[bomb.WeaponName].BombPopulationKillPerHit;
                AudioEmitter emitter = new AudioEmitter
                {
                    Position = bomb.Position
                };
                // Sound and explosion effects play only when the camera is at system view or
                // closer and the system is visible. The damage below happens either way.
                if (universeScreen.viewState <= UniverseScreen.UnivScreenState.SystemView && system.isVisible)
                {
                    Cue cue = AudioManager.GetCue("sd_bomb_impact_01");
                    cue.Apply3D(universeScreen.listener, emitter);
                    cue.Play();
                    ExplosionManager.AddExplosionNoFlames(bomb.Position, 200f, 7.5f, 0.6f);
                    universeScreen.flash.AddParticleThreadB(bomb.Position, Vector3.Zero);
                    for (int i = 0; i < 50; i++)
                    {
                        universeScreen.explosionParticles.AddParticleThreadB(bomb.Position, Vector3.Zero);
                    }
                }
                // The OrbitalDrop object only carries the chosen grid square, in its Target field,
                // for the rest of the method.
                OrbitalDrop target = new OrbitalDrop();
                List<PlanetGridSquare> PotentialTargets = new List<PlanetGridSquare>();
                if (didDamage)
                {
                    // Candidates are squares with a building or with any troops. If none exist,
                    // the hit falls back to a random square.
                    foreach (PlanetGridSquare pgs in TilesList)
                    {
                        if (pgs.building != null || pgs.TroopsHere.Count > 0)
                        {
                            PotentialTargets.Add(pgs);
                        }
                    }
                    if (PotentialTargets.Count <= 0)
                    {
                        didDamage = false;
                    }
                    else
                    {

                        // The draw covers 0 up to Count + 1. The clamp on the next line maps
                        // anything at or past the last index onto the last candidate, keeping the
                        // index inside the list.
                        int TargetIndex = (int)RandomMath.RandomBetween(0f, (float)PotentialTargets.Count + 1f);
                        if (TargetIndex > (PotentialTargets.Count - 1)) TargetIndex = PotentialTargets.Count - 1;
                        target.Target = PotentialTargets[TargetIndex];
                    }
                }
                if (!didDamage)
                {
                    // Picks a random square: x in 0..4 and y in 0..6 after clamping. They are
                    // matched against the square's coordinates crossed over (square x against y,
                    // square y against x), so squares with x from 0 to 6 and y from 0 to 4 can be
                    // hit.
                    int x = (int)RandomMath.RandomBetween(0f, 5f);
                    int y = (int)RandomMath.RandomBetween(0f, 7f);
                    if (x > 4) x = 4;
                    if (y > 6) y = 6;
                    foreach (PlanetGridSquare pGS in TilesList)
                    {
                        if (pGS.x == y && pGS.y == x)
                        {
                            target.Target = pGS;
                            break;
                        }
                    }
                }
                // Troops take precedence over a building on the same square. Only the first troop
                // is hurt, by a random amount between the weapon's troop damage bounds. At zero
                // strength it is removed from the planet's troop list and the square's list is
                // cleared.
                if (target.Target.TroopsHere.Count > 0)
                {
                    Troop soldier = target.Target.TroopsHere[0];
                    soldier.Strength -= (int)RandomMath.RandomBetween((float)ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Min, (float)ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Max);
                    if (target.Target.TroopsHere[0].Strength <= 0)
                    {
                        TroopsHere.Remove(target.Target.TroopsHere[0]);
                        target.Target.TroopsHere.Clear();
                    }
                }
                else if (target.Target.building != null)
                {
                    Building building = target.Target.building;
                    // Buildings take hard damage between the weapon's bounds. CombatStrength is
                    // pulled down to Strength only for buildings that already had combat strength.
                    // A destroyed building leaves its square uninhabitable and without a
                    // biosphere.
                    building.Strength -= (int)RandomMath.RandomBetween((float)ResourceManager.WeaponsDict[bomb.WeaponName].BombHardDamageMin, (float)ResourceManager.WeaponsDict[bomb.WeaponName].BombHardDamageMax);
                    if (target.Target.building.CombatStrength > 0)
                    {
                        target.Target.building.CombatStrength = target.Target.building.Strength;
                    }
                    if (target.Target.building.Strength <= 0)
                    {
                        BuildingList.Remove(target.Target.building);
                        target.Target.building = null;
                        target.Target.Habitable = false;
                        target.Target.highlighted = false;
                        target.Target.Biosphere = false;
                    }
                }
                // The small explosion is shown only while the player's combat screen is showing
                // this planet. It is added under GlobalStats.ExplosionLocker, the lock taken
                // around that shared explosion list.
                if (universeScreen.workersPanel is CombatScreen && universeScreen.LookingAtPlanet && ((universeScreen.workersPanel as CombatScreen).p == this))
                {
                    AudioManager.PlayCue("Explo1");
                    CombatScreen.SmallExplosion explosion = new CombatScreen.SmallExplosion(4)
                    {
                        grid = target.Target.ClickRect
                    };
                    lock (GlobalStats.ExplosionLocker)
                    {
                        (universeScreen.workersPanel as CombatScreen).Explosions.Add(explosion);
                    }
                }
                // Population can go negative from the subtraction above. It is clamped to zero
                // here and the planet is released; the player is told only when the player has
                // explored it.
                if (Population <= 0)
                {
                    Population = 0;
                    if (Owner != null)
                    {
                        Owner.GetPlanets().Remove(this);
                        if (ExploredDict[EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty)])
                        {
                            universeScreen.NotificationManager.AddPlanetDiedNotification(this, EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty));
                        }
                        // The owner is dropped from the system's owner list only when no other
                        // planet in the system still belongs to them.
                        bool remove = true;
                        if (Owner != null)
                        {
                            foreach (Planet p in system.PlanetList)
                            {
                                if (p.Owner == Owner && p != this)
                                {
                                    remove = false;
                                }
                            }
                            if (remove)
                            {
                                system.OwnerList.Remove(Owner);
                            }
                        }
                        // The queue is emptied and ownership dropped. Returning here also skips
                        // the weapon's special action for a planet that has just died.
                        ConstructionQueue.Clear();
                        Owner = null;
                        #region BombTargeted Planet is now Gone
                        return;
                        #endregion

                    }
                }
                #region HardCodedAction Section
                // A weapon may name a special action, and only one case is handled. On a planet
                // owned by the empire named in that case, its soft troops are handed to the bomber
                // and given that empire's troop name and description tokens. An achievement is
                // set, and saved if the set call returns true. Any other action name falls through
                // and does nothing.
                if (ResourceManager.WeaponsDict[bomb.WeaponName].HardCodedAction != null)
                {
                    switch (ResourceManager.WeaponsDict[bomb.WeaponName].HardCodedAction)
                    {
                        case "Free Owlwoks":
                            if (Owner != null && Owner == EmpireManager.GetEmpireByName("Cordrazine Collective"))
                            {
                                for (int i = 0; i < TroopsHere.Count; i++)
                                {
                                    if (TroopsHere[i].GetOwner()== EmpireManager.GetEmpireByName("Cordrazine Collective") && TroopsHere[i].TargetType == "Soft")
                                    {
                                        if (SteamManager.SetAchievement("Owlwoks_Freed"))
                                        {
                                            SteamManager.SaveAllStatAndAchievementChanges();
                                        }
                                        TroopsHere[i].SetOwner(bomb.owner);
                                        TroopsHere[i].Name = Localizer.Token(EmpireManager.GetEmpireByName("Cordrazine Collective").data.TroopNameIndex);
                                        TroopsHere[i].Description = Localizer.Token(EmpireManager.GetEmpireByName("Cordrazine Collective").data.TroopDescriptionIndex);
                                    }
                                }
                            }
                            return;
                    }
                }
                #endregion HardCodedAction Section
            }
            #endregion BombingTarget without shields
            else
            {
                #region BombingTarget with Shields Up.
                // Shielded hits do no ground damage. They only position and light the shield
                // effect, spray sparks, and drain shield strength.
                AudioEmitter emitter = new AudioEmitter
                {
                    Position = shield.Center
                };
                if (universeScreen.viewState <= UniverseScreen.UnivScreenState.SystemView)
                {
                    Cue cue = AudioManager.GetCue("sd_impact_shield_01");
                    cue.Apply3D(universeScreen.listener, emitter);
                    cue.Play();
                }
                // Turns the shield effect to face the bomb from the planet's position.
                // findAngleToTarget's result is converted from degrees to radians.
                shield.Rotation = MathHelper.ToRadians(HelperFunctions.findAngleToTarget(Position, new Vector2(bomb.Position.X, bomb.Position.Y)));
                shield.displacement = 0f;
                shield.texscale = 2.8f;
                shield.Radius = SO.WorldBoundingSphere.Radius + 100f;
                // Displacement and texture scale are each written more than once. The values that
                // remain are 0.085 times a draw in 1..10 (0.085 to 0.85) and 2.8 minus 0.185 times
                // a draw (about 0.95 to 2.615).
                shield.displacement = 0.085f * RandomMath.RandomBetween(1f, 10f);
                shield.texscale = 2.8f;
                shield.texscale = 2.8f - 0.185f * RandomMath.RandomBetween(1f, 10f);
                shield.Center = new Vector3(Position.X, Position.Y, 2500f);
                shield.pointLight.World = bomb.GetWorld();
                shield.pointLight.DiffuseColor = new Vector3(0.5f, 0.5f, 1f);
                shield.pointLight.Radius = 50f;
                shield.pointLight.Intensity = 8f;
                shield.pointLight.Enabled = true;
                // Unit direction from the shield's centre to the bomb. Each spark's velocity
                // multiplies it component-wise by a random vector within plus or minus 25, so the
                // sparks spread around that direction.
                Vector3 velocitynormalized = Vector3.Normalize(bomb.Position - shield.Center);
                if (universeScreen.viewState <= UniverseScreen.UnivScreenState.SystemView)
                {
                    universeScreen.flash.AddParticleThreadB(bomb.Position, Vector3.Zero);
                    for (int i = 0; i < 200; i++)
                    {
                        Vector3 velocity = velocitynormalized * new Vector3(RandomMath.RandomBetween(-25f, 25f), RandomMath.RandomBetween(-25f, 25f), RandomMath.RandomBetween(-25f, 25f));
                        universeScreen.sparks.AddParticleThreadB(bomb.Position, velocity);
                    }
                }
                // Shield strength drops by the weapon's maximum troop damage and is floored at
                // zero. Example: shield 50 with a max of 30 leaves 20, and the next hit leaves 0.
                // Any later hit then takes the unshielded path, because that test is less than or
                // equal to zero.
                ShieldStrengthCurrent = ShieldStrengthCurrent - ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Max;
                if (ShieldStrengthCurrent < 0f)
                {
                    ShieldStrengthCurrent = 0f;
                }
                #endregion

            }
        }//end of single bomb drop handling
       

        #region AdjustResearchForProfit
        /// <summary>
        /// Shifts colonists from research to production while the colony runs at a loss after taxes
        /// and maintenance. At a tax rate of 15% or less it changes nothing and returns 0.
        /// Otherwise it moves a tenth of the starting researcher share to workers per step, for up
        /// to ten steps, re-estimating after each. Example: researchers at 0.5 move in steps of
        /// 0.05, so a colony still losing money after ten steps ends with no researchers and 0.5
        /// more workers. The callers in this class discard the return value.
        /// </summary>
        private float AdjustResearchForProfit()
        {
            if (Owner.data.TaxRate <= .15f)
                return 0;
            float colonyProfit = EstimateNetWithWorkerPct(Owner.data.TaxRate, WorkerPercentage, ResearcherPercentage);

            // Income is the estimate raised by the owner's tax trait, and maintenance is the
            // planet's total raised by the maintenance trait. Example: profit 10, TaxMod 0.2,
            // maintenance 8 and MaintMod 0.25 give 12 - 10 = 2.
            float moneyAfterTaxes = colonyProfit + (Owner.data.Traits.TaxMod * colonyProfit) - (TotalMaintenanceCostsPerTurn + (TotalMaintenanceCostsPerTurn * Owner.data.Traits.MaintMod));

            // The step is fixed from the researcher share before any change, so ten steps move at
            // most that whole share, within float error.
            float amountToChange = ResearcherPercentage / 10;
            for (int i = 0; i < 10; i++)
            {
                if (moneyAfterTaxes <= 0)
                {
                    WorkerPercentage = WorkerPercentage + amountToChange;
                    ResearcherPercentage = ResearcherPercentage - amountToChange;
                    colonyProfit = EstimateNetWithWorkerPct(Owner.data.TaxRate, WorkerPercentage, ResearcherPercentage);
                    moneyAfterTaxes = colonyProfit + (Owner.data.Traits.TaxMod * colonyProfit) - (TotalMaintenanceCostsPerTurn + (TotalMaintenanceCostsPerTurn * Owner.data.Traits.MaintMod));
                }
            }
            // EstimateTaxes runs once at the owner's rate after any reassignment, whether or not a
            // share moved.
            EstimateTaxes(Owner.data.TaxRate);
            return moneyAfterTaxes;
        }
        #endregion

        /// <summary>
        /// Services each ship of the owner within 5000 units while the planet has a shipyard. It
        /// refills power and ordnance and, under the hardcore ruleset, tops up cargo from planet
        /// stock. It repairs damaged modules and, out of combat, lets the planet's troops board.
        /// Ships come from the system's ship list by index, and null entries are skipped.
        /// </summary>
        private void AffectNearbyShips()
        {
            for (int index = 0; index < this.system.ShipList.Count; ++index)
            {
                Ship ship = this.system.ShipList[index];
                if (ship != null && ship.loyalty == this.Owner && this.HasShipyard && Vector2.Distance(this.Position, ship.Position) <= 5000.0)
                {
                    ship.PowerCurrent = ship.PowerStoreMax;
                    ship.Ordinance = ship.OrdinanceMax;
                    if (GlobalStats.HardcoreRuleset)
                    {
                        foreach (KeyValuePair<string, float> keyValuePair in ship.GetMaxGoods())
                        {
                            if (ship.GetCargo()[keyValuePair.Key] >= keyValuePair.Value)
                                continue;
                            // Goods move one unit at a time while the planet has stock and the
                            // hold is short. A final gap under 1 is moved as the exact remainder.
                            // Example: a hold with max 5 holding 2.5, and a planet with 10. Two
                            // steps of 1 bring the hold to 4.5, then 0.5 moves, leaving the planet
                            // 7.5.
                            while (this.ResourcesDict[keyValuePair.Key] > 0.0 && ship.GetCargo()[keyValuePair.Key] < ship.GetMaxGoods()[keyValuePair.Key])
                            {
                                #region FLEET SUPPLY BEING EPENSIVE
                                //  added equals to readjust the goods with only taking what is need from the planet
                                if ((double)keyValuePair.Value - (double)ship.GetCargo()[keyValuePair.Key] < 1)
                                {
                                    this.ResourcesDict[keyValuePair.Key] = this.ResourcesDict[keyValuePair.Key] - (keyValuePair.Value - ship.GetCargo()[keyValuePair.Key]);
                                    ship.GetCargo()[keyValuePair.Key] = ship.GetCargo()[keyValuePair.Key] + (keyValuePair.Value - ship.GetCargo()[keyValuePair.Key]);
                                    continue;
                                }
                                #endregion
                                this.ResourcesDict[keyValuePair.Key] = this.ResourcesDict[keyValuePair.Key] - 1;
                                ship.GetCargo()[keyValuePair.Key] = ship.GetCargo()[keyValuePair.Key] + 1;
                            }
                        }
                    }
                    // Repair waits until the ship has not been hit recently. Modules are visited
                    // highest BonusRepairRate first, then those with a power radius. Every damaged
                    // module gains 10 health, capped at its maximum.
                    if (ship.Health < ship.HealthMax && ship.LastHitTimer <= 0.0)
                    {
                        foreach (ModuleSlot moduleSlot in ship.ModuleSlotList.OrderByDescending(slot => slot.module.BonusRepairRate).ThenByDescending(slot => slot.module.PowerRadius > 0))
                        {
                            if ((double)moduleSlot.module.Health / (double)moduleSlot.module.HealthMax < 1.0)
                            {
                                moduleSlot.module.Health += 10f;
                                if ((double)moduleSlot.module.Health / (double)moduleSlot.module.HealthMax > 1.0)
                                    moduleSlot.module.Health = moduleSlot.module.HealthMax;
                            }
                        }
                    }
                    // Boarding needs either the system or the ship out of combat, and the planet
                    // must hold only the owner's troops. The first troop of each square boards
                    // until the ship's capacity is reached. Each boarding troop is removed from
                    // both its square and the planet's list.
                    if (ParentSystem.combatTimer <= 0f || ship.InCombatTimer <= 0f)
                    {
                        if (TroopsHere.Count() > 0 && TroopsHere.Where(troop => !(troop.GetOwner() == Owner)).Count() == 0)
                        {
                            foreach (PlanetGridSquare planetGridSquare in this.TilesList)
                            {
                                if (ship.TroopList.Count >= ship.TroopCapacity) break;
                                if (planetGridSquare.TroopsHere.Count > 0 && planetGridSquare.TroopsHere[0].GetOwner() == Owner)
                                {
                                    Troop troop = planetGridSquare.TroopsHere[0];
                                    ship.TroopList.Add(troop);
                                    planetGridSquare.TroopsHere.Clear();
                                    TroopsHere.Remove(troop);
                                }
                            }
                        }
                    }
                }
            }
        }//end of AffectNearbyShips

        /// <summary>
        /// Derives a development level from density (Population / 1000) and builds the matching
        /// localized description. The bands are: up to 0.5 is level 1, up to 2 level 2, up to 5
        /// level 3, up to 10 level 4, and above 10 level 5. Example: Population 3000 gives density
        /// 3 and level 3. With MaxPopulation 4000 the maximum density is 4, under 5, so token 1773
        /// is appended. UpdateOwnedPlanet copies the result into Description.
        /// </summary>
        private void UpdateDevelopmentStatus()
        {
            this.Density = (this.Population / 1000f);
            float maxDensity = this.MaxPopulation / 1000f;
            if ((Density) <= 0.5f)
            {
                this.developmentLevel = 1;
                this.DevelopmentStatus = Localizer.Token(1763);
                // At level 1 the suffix depends on the maximum density and on whether the type is
                // Barren. A maximum between 0.5 and 2 adds no suffix.
                if (maxDensity >= 2f && Type != "Barren")
                    this.DevelopmentStatus += Localizer.Token(1764);
                else
                if (maxDensity >= 2f && Type == "Barren")
                    this.DevelopmentStatus += Localizer.Token(1765);
                else if (maxDensity < 0.5f && Type != "Barren")
                    this.DevelopmentStatus += Localizer.Token(1766);
                else if (maxDensity < 0.5f && Type == "Barren")
                    this.DevelopmentStatus += Localizer.Token(1767);
            }
            else
            if ((double)this.Density > 0.5 && (double)this.Density <= 2.0)
            {
                this.developmentLevel = 2;
                this.DevelopmentStatus = Localizer.Token(1768);
                if (maxDensity >= 2.0)
                    this.DevelopmentStatus += Localizer.Token(1769);
                else
                if (maxDensity < 2.0)
                    this.DevelopmentStatus += Localizer.Token(1770);
            }
            else if ((double)this.Density > 2.0 && (double)this.Density <= 5.0)
            {
                this.developmentLevel = 3;
                this.DevelopmentStatus = Localizer.Token(1771);
                if (maxDensity >= 5.0)
                    this.DevelopmentStatus += Localizer.Token(1772);
                else
                if (maxDensity < 5.0)
                    this.DevelopmentStatus += Localizer.Token(1773);
            }
            else if ((double)this.Density > 5.0 && (double)this.Density <= 10.0)
            {
                this.developmentLevel = 4;
                this.DevelopmentStatus = Localizer.Token(1774);
            }
            else if ((double)this.Density > 10.0)
            {
                this.developmentLevel = 5;
                this.DevelopmentStatus = Localizer.Token(1775);
            }
                // At most one of these three suffixes is added, the first that matches. The tests,
                // in order: net production of 10 or more with a shipyard; fertility of 2 or more
                // with net food above MaxPopulation; research above 5.
                if ((double)this.NetProductionPerTurn >= 10.0 && this.HasShipyard)
                    this.DevelopmentStatus += Localizer.Token(1776);
                else
                if ((double)this.Fertility >= 2.0 && (double)this.NetFoodPerTurn > (double)this.MaxPopulation)
                    this.DevelopmentStatus += Localizer.Token(1777);
                else if ((double)this.NetResearchPerTurn > 5.0)
                    this.DevelopmentStatus += Localizer.Token(1778);
            // A planet allowing infantry with more than 6 troops gets one more suffix, whatever
            // the checks above chose.
            if (this.AllowInfantry && this.TroopsHere.Count > 6)
                this.DevelopmentStatus += Localizer.Token(1779);
        }//end of Update development


        /// <summary>
        /// Settles the turn's consumption into storage, runs building resource conversions, and
        /// adds ore extracted and research. Non-cybernetic owners eat food: NetFoodPerTurn is
        /// reduced by consumption in place and added to FoodHere, which is clamped to MAX_STORAGE.
        /// A negative result becomes unfed. Example: FoodHere 3, net 4 and consumption 10 give net
        /// -6 and FoodHere -3, so unfed is -3 and FoodHere is 0.
        /// </summary>
        private void HarvestResources()
        {
            this.unfed = 0.0f;
            #region food and production harvest
            if (this.Owner.data.Traits.Cybernetic <= 0)
            {
                this.NetFoodPerTurn -= this.consumption;
                this.FoodHere += this.NetFoodPerTurn;
                if ((double)this.FoodHere > (double)this.MAX_STORAGE)
                {
                    this.unfed = 0.0f;
                    this.FoodHere = this.MAX_STORAGE;
                }
                else if ((double)this.FoodHere < 0.0)
                {
                    this.unfed = this.FoodHere;
                    this.FoodHere = 0.0f;
                }
            }
            else
            {
                // Cybernetic owners store no food and consume production. NetProductionPerTurn is
                // reduced in place, so the construction step later this turn spends the
                // after-consumption figure. Storage is touched here only when that figure is
                // negative, and a shortfall below zero becomes unfed.
                this.FoodHere = 0.0f;
                this.NetProductionPerTurn -= this.consumption;
                if ((double)this.NetProductionPerTurn < 0.0)
                    this.ProductionHere += this.NetProductionPerTurn;
                if ((double)this.ProductionHere > (double)this.MAX_STORAGE)
                {
                    this.unfed = 0.0f;
                    this.ProductionHere = this.MAX_STORAGE;
                }
                else if ((double)this.ProductionHere < 0.0)
                {
                    this.unfed = this.ProductionHere;
                    this.ProductionHere = 0.0f;
                }
            }
            #endregion consumption and storage update.
            #region harvesting Resources from buildings
            // A building that creates a resource does so in one of three ways. It converts a
            // consumed resource when enough stock exists; it produces outright when it needs no
            // commodity; or it produces once per matching commodity building when its commodity is
            // present. Example: with two commodity buildings of the required name, the output is
            // added twice.
            foreach (Building building in this.BuildingList)
            {
                if (building.ResourceCreated != null)
                {
                    if (building.ResourceConsumed != null)
                    {
                        if ((double)this.ResourcesDict[building.ResourceConsumed] >= (double)building.ConsumptionPerTurn)
                        {
                            this.ResourcesDict[building.ResourceConsumed] = this.ResourcesDict[building.ResourceConsumed] - building.ConsumptionPerTurn;
                            this.ResourcesDict[building.ResourceCreated] = this.ResourcesDict[building.ResourceCreated] + building.OutputPerTurn;
                        }
                    }
                    else if (building.CommodityRequired == null)
                    {
                        this.ResourcesDict[building.ResourceCreated] = this.ResourcesDict[building.ResourceCreated] + building.OutputPerTurn;
                    }
                    else if (this.CommoditiesPresent.Contains(building.CommodityRequired))
                    {
                        foreach (Building commodity in this.BuildingList)
                        {
                            if (commodity.IsCommodity && commodity.Name == building.CommodityRequired)
                                this.ResourcesDict[building.ResourceCreated] = this.ResourcesDict[building.ResourceCreated] + building.OutputPerTurn;
                        }
                    }
                }
            }
            #endregion harvesting resources
            #region TotaloreExtracted Update
            // Ore extracted grows by net production unless storage would reach MAX_STORAGE this
            // turn while the queue is empty.
            if ((double)this.ProductionHere + (double)this.NetProductionPerTurn < (double)this.MAX_STORAGE || this.ConstructionQueue.Count > 0)
                this.TotalOreExtracted += this.NetProductionPerTurn;
            // The planet's research for the turn goes straight into the owner's research total.
            this.Owner.Research += this.NetResearchPerTurn;
            #endregion totaloreExtracted update
        }//end of HarvestResources
        /// <summary>
        /// Sends the turn's net production to the first queue item. When exporting with room in
        /// storage, three quarters go to the queue and a quarter to storage. Example: net 8, stored
        /// 90 and MAX_STORAGE 100 give 98, which fits, so 6 go to the queue and 2 to storage. When
        /// not exporting, or when storage would overflow, the whole amount goes to the queue.
        /// </summary>
        private void ApplyProductionTowardsConstruction()
        {
            if (ps != GoodState.EXPORT)
                ApplyProductiontoQueue(NetProductionPerTurn, 0);
            else if ( ProductionHere + NetProductionPerTurn <= MAX_STORAGE)
            {
                ApplyProductiontoQueue(.75f * NetProductionPerTurn, 0);
                ProductionHere += .25f * NetProductionPerTurn;
            }
            else ApplyProductiontoQueue(NetProductionPerTurn, 0);

            // ApplyProductiontoQueue can add overflow to storage, so the cap is applied after it.
            if (ProductionHere > MAX_STORAGE)
                ProductionHere = MAX_STORAGE;
        }//end of applyProductionTowardsConstruction

        /// <summary>
        /// Changes population by one turn of growth, or by starvation loss when the harvest left a
        /// shortfall. Growth is BaseReproductiveRate times Population, clamped to the trait maximum
        /// (only if non-zero) and the trait minimum, both times 1000. The flat bonus is added, then
        /// ReproductionMod scales the total. Example: a rate of 0.01 on 5000 gives 50; with no
        /// clamp hit and ReproductionMod 0.5, growth is 75.
        /// </summary>
        private void GrowPopulation()
        {
            if (Owner != null)
            {
                float growth = Owner.data.BaseReproductiveRate * Population;
                if (growth > (Owner.data.Traits.PopGrowthMax * 1000f) && Owner.data.Traits.PopGrowthMax != 0f)
                    growth = Owner.data.Traits.PopGrowthMax * 1000f;
                if (growth < Owner.data.Traits.PopGrowthMin * 1000f)
                    growth = Owner.data.Traits.PopGrowthMin * 1000f;
                growth += PlusFlatPopulationPerTurn;
                growth += Owner.data.Traits.ReproductionMod * growth;
                // Any shortfall replaces growth: population changes by ten times unfed, which is
                // negative. Example: unfed of -3 removes 30.
                if (Math.Abs(unfed) > 0f)
                {
                    float pops = unfed * 10f;
                    Population += pops;
                }
                else
                {
                    Population += growth;
                    // The cap test adds growth a second time, so population is clamped once it comes
                    // within one turn's growth of the limit.
                    if ((Population + growth) > (MaxPopulation + MaxPopBonus))
                    {
                        Population = MaxPopulation + MaxPopBonus;
                    }
                }
                // Population of an owned planet never ends below 100, even after starvation.
                if (Population < 100f)
                {
                    Population = 100f;
                }
            }
        }//end of GrowPopulation

        /// <summary>
        /// Runs the automatic governor for the planet's colony type. Non-cybernetic owners branch
        /// on Core, Industrial, Research, Agricultural and Military. Each branch sets worker shares
        /// and trade states, queues an Outpost if needed, and adds buildings while fewer than two
        /// are queued. Cybernetic owners use one production-driven branch instead. Afterwards,
        /// population buildings and terraformers that have served their use are scrapped. Owner
        /// must be set, since it is dereferenced without a null check.
        /// </summary>
        public void DoGoverning()
        {
            // Colony-type planets are left wholly to the player: the method returns before any
            // assignment or cleanup.
            if (colonyType == ColonyType.Colony) return;

            if (Owner.data.Traits.Cybernetic <= 0)
            {
                #region Governor Non-Cybernetic Logic
                switch (colonyType)
                {
                    #region Governor Core World - FARMING FOCUS
                    case ColonyType.Core:
                        {
                            // Max Food if needed, first after food storage is not full and food is not left over
                            FarmerPercentage = this.CalculateFarmerPercentForSurplus(.5f);

                            // Booooost IN food import priority  
                            if (this.NetFoodPerTurn - this.consumption < 0 && this.FoodHere / this.MAX_STORAGE < .75  )
                            {
                                // When net food after consumption is negative and storage is under
                                // 75%, farmers aim for a slight surplus. The rest split 40%
                                // workers, 60% researchers. Example: farmers at 0.3 leave 0.7,
                                // giving 0.28 workers and 0.42 researchers.
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(.01f);
                                float remainingPop = 1 - FarmerPercentage;
                                this.WorkerPercentage = remainingPop * .4f;
                                this.ResearcherPercentage = remainingPop * .6f;
                            }
                            else if (FoodHere >= MAX_STORAGE * 0.25)
                                this.fs = GoodState.EXPORT;
                            else
                                this.fs = GoodState.STORE;

                            // Below 95% of capacity, including the bonus, food is marked for
                            // import, overriding the state just chosen.
                            if ( (Population / (MaxPopulation + MaxPopBonus)) < .95)
                                fs = GoodState.IMPORT;

                            // A self-sufficient planet below 95% with more than 1 food stored may
                            // run a food deficit of 0.5. The remaining colonists are split evenly
                            // and food is imported.
                            if (DetermineIfSelfSufficient() && FoodHere > 1 && (Population / (MaxPopulation + MaxPopBonus)) < .95)
                            {
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(-.5f);
                                float remainingPop = 1 - FarmerPercentage;
                                WorkerPercentage = remainingPop / 2;
                                ResearcherPercentage = remainingPop / 2;
                                fs = GoodState.IMPORT;
                            }
                            else if ((this.ProductionHere / MAX_STORAGE) > .75)
                            {
                                // With production storage above 75%, food storage of 75% or more
                                // means no farmers and an even split. Otherwise farmers cover a
                                // slight surplus and the rest split evenly.
                                if (this.FoodHere / this.MAX_STORAGE >= .75)
                                {
                                    this.FarmerPercentage = 0;
                                    this.WorkerPercentage = .5f;
                                    this.ResearcherPercentage = .5f;
                                }
                                else
                                {
                                    FarmerPercentage = this.CalculateFarmerPercentForSurplus(.01f);
                                    float remainingPop = 1 - FarmerPercentage;
                                    WorkerPercentage = remainingPop / 2;
                                    ResearcherPercentage = remainingPop / 2;
                                }
                            }
                            else if (this.FoodHere / MAX_STORAGE <= 0.75)
                            {
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(.01f);
                                float remainingPop = 1 - FarmerPercentage;
                                // With food at or below 75% of storage, farmers cover a slight
                                // surplus and the rest go three to one, workers to researchers.
                                // Example: 0.8 left gives 0.6 and 0.2.
                                WorkerPercentage = (remainingPop / 4) * 3;
                                ResearcherPercentage = remainingPop / 4;
                            }
                            else
                            {
                                FarmerPercentage = 0f;
                                WorkerPercentage = .7f;
                                ResearcherPercentage = .3f;
                            }
                            #region Governor Money Logic
                            // When gross income is below maintenance, on a planet with mineral
                            // richness of 0.75 or production per colonist of 1 or more,
                            // AdjustResearchForProfit moves researchers to work.
                            if (GrossMoneyPT - TotalMaintenanceCostsPerTurn < 0)
                            {
                                if (this.MineralRichness >= .75f || PlusProductionPerColonist >= 1f)
                                {
                                    if (ResearcherPercentage > 0f)
                                    {
                                        AdjustResearchForProfit();
                                    }
                                }
                            }
                            #endregion
                            // force building of shipyard if none is available.
                            if (Shipyards.Count == 0 && Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty)
                                && Owner.GetTDict()["Shipyards"].Unlocked == true && Owner.MoneyLastTurn > 5f && NetProductionPerTurn > 4)
                            {
                                // AI owners only. The planet must have no shipyard, Shipyards must
                                // be unlocked, money last turn must exceed 5 and net production
                                // must exceed 4. If no shipyard ship is queued, one is added,
                                // costed for this owner and multiplied by
                                // UniverseScreen.GamePaceStatic; the Military and cybernetic
                                // branches queue it without that factor.
                                bool shipyardFound = false;
                                foreach (QueueItem queueItem in ConstructionQueue)
                                {
                                    if (!queueItem.isShip || !queueItem.sData.IsShipyard) continue;
                                    shipyardFound = true;
                                    break;
                                }
                                if (!shipyardFound)
                                {
                                    QueueItem AIShipyard = new QueueItem
                                    {
                                        isShip = true,
                                        sData = ResourceManager.ShipsDict["Shipyard"].GetShipData(),
                                        Cost = ResourceManager.ShipsDict["Shipyard"].GetCost(Owner) * UniverseScreen.GamePaceStatic
                                    };
                                    ConstructionQueue.Add(AIShipyard);
                                }

                            }                                
                            #region Production state depends on having a space port
                            // ps ends EXPORT exactly when a Space Port stands here: every other
                            // building sets IMPORT, until a Space Port sets EXPORT and stops the
                            // loop. With no buildings, ps keeps its previous value.
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name != "Space Port")
                                {
                                    ps = GoodState.IMPORT;
                                }
                                else
                                {
                                    ps = GoodState.EXPORT;
                                    break;
                                }
                            }

                            #endregion
                            // A planet under 1000 population producing under 2 imports production
                            // regardless of any Space Port.
                            if (NetProductionPerTurn < 2 && Population / 1000f < 1f)
                                ps = GoodState.IMPORT;

                            float buildingsInCQ = 0f;
                            bool TerraformerInCQ = false;
                            // The first two checks exclude each other, so each queued building
                            // counts once here. The other branches count a queued Biospheres
                            // twice.
                            foreach (QueueItem queueItem in ConstructionQueue)
                            {
                                if(queueItem.isBuilding && queueItem.Building.Name != "Biospheres")
                                {
                                    buildingsInCQ++;
                                }
                                if(queueItem.isBuilding && queueItem.Building.Name == "Biospheres")
                                {
                                    buildingsInCQ++;
                                }
                                if (queueItem.isBuilding && queueItem.Building.Name == "Biospheres")
                                {
                                    // This flag is set by a queued Biospheres here and by a
                                    // standing Terraformer below. Either one makes the pick skip
                                    // Terraformer.
                                    TerraformerInCQ = true;
                                }
                            }
                            #region Build First Outpost if capital is not already built, outpost is placed first.
                            // True while neither an Outpost nor a Capital City stands here, so an
                            // Outpost gets queued.
                            bool needsOutpost = true;
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name == "Outpost" || building.Name == "Capital City")
                                {
                                    needsOutpost = false;
                                }if(building.Name == "Terraformer")
                                {
                                    TerraformerInCQ = true;
                                }
                            }
                            if (needsOutpost)
                            {
                                // Prevents queuing a second Outpost while one is already waiting.
                                bool outpostFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                                    {
                                        outpostFound = true;
                                        break;
                                    }
                                }
                                if (!outpostFound)
                                {
                                    this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                                }
                            }
                            #endregion Adding of Outpost
                            // With fewer than two buildings queued, one building is picked.
                            // Population buildings are skipped once Population passes 1000 or a
                            // quarter of MaxPopulation. Fertility-reducing buildings, Biospheres
                            // and Deep Core Mine are always skipped, and Terraformer is skipped
                            // unless fertility is under 1 and the flag above is clear. The first
                            // production building or Outpost reached wins outright; until then the
                            // cheapest is kept. Example: a 60-cost lab followed by an 80-cost mine
                            // yields the mine.
                            if (buildingsInCQ < 2)
                            {
                                this.GetBuildingsWeCanBuildHere();
                                Building cheapest = null;
                                float cost = 99999f;
                                foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                                {
                                    if (buildingsCanBuild.PlusFlatPopulation > 0 && Population > 1000f)
                                        continue;                         
                                    if (buildingsCanBuild.MinusFertilityOnBuild > 0 || buildingsCanBuild.Name == "Biospheres")
                                        continue;
                                    if (buildingsCanBuild.Name == "Terraformer" && (TerraformerInCQ || !(Fertility < 1)))
                                        continue;
                                    if (buildingsCanBuild.Name == "Deep Core Mine")
                                        continue;
                                    if (buildingsCanBuild.PlusFlatPopulation > 0 && Population / MaxPopulation > 0.25f)
                                        continue;
                                    if (buildingsCanBuild.PlusFlatProductionAmount > 0.0f || buildingsCanBuild.PlusProdPerColonist > 0.0f || buildingsCanBuild.Name == "Outpost")
                                    {
                                        cost = buildingsCanBuild.Cost;
                                        cheapest = buildingsCanBuild;
                                        break;
                                    }
                                    if ((double)buildingsCanBuild.Cost >= (double)cost)
                                        continue;
                                    cost = buildingsCanBuild.Cost;
                                    cheapest = buildingsCanBuild;

                                }
                                                                
                                // A pick is queued when estimated income at a 25% tax rate covers
                                // its maintenance. A build-once building must also be absent from
                                // every queue of the owner's planets.
                                if (cheapest != null && (Owner.EstimateIncomeAtTaxRate(.25f) - cheapest.Maintenance > 0))
                                {
                                    bool notQueuedElsewhere = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        // A build-once building is skipped while any of the
                                        // owner's planets has it queued.
                                        for (int i = 0; i < Owner.GetPlanets().Count; i++)
                                        {
                                            if (!Owner.GetPlanets()[i].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            notQueuedElsewhere = false;
                                            break;
                                        }
                                    }
                                    if (notQueuedElsewhere)
                                    {
                                        AddBuildingToCQ(cheapest);
                                    }
                                }
                                else if (cheapest != null && (cheapest.PlusFlatProductionAmount > 0 || cheapest.PlusProdPerColonist > 0))
                                {
                                    // An unaffordable pick is still queued if it adds production,
                                    // under the same build-once rule.
                                    bool notQueuedElsewhere = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int i = 0; i < Owner.GetPlanets().Count; i++)
                                        {
                                            if (!Owner.GetPlanets()[i].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            notQueuedElsewhere = false;
                                            break;
                                        }
                                    }
                                    if (notQueuedElsewhere)
                                        AddBuildingToCQ(cheapest);
                                }
                                else if (Owner.GetTDict()["Biospheres"].Unlocked && MineralRichness >= 1 && Fertility >= 1)
                                {
                                    // With no pick, or with an unaffordable pick that adds no
                                    // production, a Biospheres is tried. The planet must have
                                    // mineral richness and fertility of 1 or more and be above 95%
                                    // of capacity. Player planets test income at their own tax
                                    // rate; AI planets test at 50%.
                                    if (Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                                    {
                                        if (Population / (MaxPopulation + MaxPopBonus) > 0.95f && Owner.EstimateIncomeAtTaxRate(Owner.data.TaxRate) - ResourceManager.BuildingsDict["Biospheres"].Maintenance > 0)
                                        {
                                            TryBiosphereBuild(ResourceManager.BuildingsDict["Biospheres"], new QueueItem());
                                        }
                                    }
                                    else if (Population / (MaxPopulation + MaxPopBonus) > 0.95f && Owner.EstimateIncomeAtTaxRate(.5f) - ResourceManager.BuildingsDict["Biospheres"].Maintenance > 0)
                                    {
                                        TryBiosphereBuild(ResourceManager.BuildingsDict["Biospheres"], new QueueItem());
                                    }
                                }
                            }
                            #region Reprioritize Spaceport and Outpost in CQ for new colonies
                            // The head of the queue decides. A building at index 0 ends the loop,
                            // after spending stored production if it is an Outpost or adds flat
                            // production. Before that point, any production building or Outpost
                            // found further back is moved to the front. Example: [ship, mine]
                            // starts with a ship, so the mine moves up, giving [mine, ship]. Next
                            // turn the mine at the head draws on stored production.
                            int queueIndex = 0;
                            while (queueIndex < ConstructionQueue.Count)
                            {
                                QueueItem qi = ConstructionQueue[queueIndex];
                                if (queueIndex == 0 && qi.isBuilding)
                                {
                                    if (qi.Building.Name == "Outpost" || qi.Building.PlusFlatProductionAmount > 0)
                                    {
                                        ApplyStoredProduction();
                                    }
                                    break;
                                }
                                if (qi.isBuilding && (qi.Building.PlusFlatProductionAmount > 0 || qi.Building.PlusProdPerColonist > 0 || qi.Building.Name == "Outpost"))
                                {
                                    // The queue is rebuilt through a linked list so that only the
                                    // item's position changes. Since queueIndex still moves forward, the
                                    // next index skips the item that was shifted down.
                                    LinkedList<QueueItem> list = new LinkedList<QueueItem>();
                                    foreach (QueueItem item in ConstructionQueue)
                                    {
                                        list.AddLast(item);
                                    }
                                    list.Remove(qi);
                                    list.AddFirst(qi);
                                    ConstructionQueue.Clear();
                                    foreach (QueueItem reorderedItem in list)
                                    {
                                        ConstructionQueue.Add(reorderedItem);
                                    }
                                }
                                queueIndex++;
                            }
                            #endregion Reprioritize Spaceport and Outpost in CQ
                            // Stored production is also spent when storage is within 15 of full
                            // and either at least 50 is stored or production is imported.
                            if ((ProductionHere >= 50 || ps == GoodState.IMPORT) && this.MAX_STORAGE - ProductionHere <= 15)
                                ApplyStoredProduction();
                            break;
                        }
                    #endregion
                    #region Governor Industrial World - PRODUCTION FOCUS
                    case ColonyType.Industrial:
                        {
                            // Industrial planets import food and put everyone to work. Production
                            // is exported once 20 or more is stored.
                            fs = GoodState.IMPORT;
                            FarmerPercentage = 0.0f;
                            WorkerPercentage = 1f;
                            ResearcherPercentage = 0.0f;
                            if ((double)ProductionHere >= 20.0)
                                ps = GoodState.EXPORT;
                            else
                                ps = GoodState.IMPORT;
                            if (FoodHere <= consumption)
                            {
                                // When stored food does not cover consumption, farmers cover a
                                // slight surplus and everyone else works.
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(.01f);
                                // cover people with farmers instead
                                WorkerPercentage = 1f - FarmerPercentage;
                                ResearcherPercentage = 0f;
                            }
                           
                            float buildingsInCQ = 0.0f;
                            foreach (QueueItem queueItem in ConstructionQueue)
                            {
                                if (queueItem.isBuilding)
                                    ++buildingsInCQ;
                                if (queueItem.isBuilding && queueItem.Building.Name == "Biospheres")
                                    ++buildingsInCQ;
                            }

                            #region Build First Outost if capital is not already built, outpost is placed first.
                            bool needsOutpost = true;
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name == "Outpost" || building.Name == "Capital City")
                                {
                                    needsOutpost = false;
                                }
                            }
                            if (needsOutpost)
                            {
                                bool outpostFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                                    {
                                        outpostFound = true;
                                        break;
                                    }
                                }
                                if (!outpostFound)
                                {
                                    this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                                }
                            }
                            #endregion Adding of Outpost
                            // Looks only at the first production building in the buildable list.
                            // maxBuildFound is true when BuildingList holds it 9 or fewer times by
                            // == comparison. It is false when the list holds it more often, or
                            // when no such building exists.
                            bool maxBuildFound = false;
                            this.GetBuildingsWeCanBuildHere();
                            foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                            {
                                if (buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.PlusProdPerRichness > 0)
                                {
                                    int count = 0;
                                    foreach (Building building in this.BuildingList)
                                    {
                                        if (building == buildingsCanBuild)
                                            ++count;
                                    }
                                    if (count <= 9)
                                    {
                                        maxBuildFound = true;
                                        break;
                                    }
                                    maxBuildFound = false;
                                    break;
                                }
                            }
                            // When maxBuildFound is true and a production building is already
                            // queued, the production pick below is skipped. Otherwise it may run.
                            bool buildFound = true;
                            if (maxBuildFound)
                            {
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && (queueItem.Building.PlusFlatProductionAmount > 0 || queueItem.Building.PlusProdPerColonist > 0 || queueItem.Building.PlusProdPerRichness > 0))
                                    {
                                        buildFound = false;
                                        break;
                                    }
                                }
                            }
                            if (buildFound && buildingsInCQ < 2.0)
                            {
                                Building cheapest = null;
                                foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                                {
                                    // The first production or storage building listed becomes the
                                    // pick, with no cost comparison.
                                    if (buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.PlusProdPerRichness > 0 || buildingsCanBuild.StorageAdded > 0)
                                    {
                                        cheapest = buildingsCanBuild;
                                        break;
                                    }
                                }
                                if (cheapest != null && (double)this.Owner.EstimateIncomeAtTaxRate(0.25f) - (double)cheapest.Maintenance > 0.0)
                                {
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                    {
                                        this.AddBuildingToCQ(cheapest);
                                        // Counting the new item lets the general pick below see
                                        // it. Example: one building already queued plus this one
                                        // makes 2, so that pick is skipped.
                                        ++buildingsInCQ;
                                    }
                                }
                                else if (cheapest != null && (cheapest.PlusFlatProductionAmount > 0 || cheapest.PlusProdPerColonist > 0 || cheapest.PlusProdPerRichness > 0 && MineralRichness > 1.5f))
                                {
                                    // && binds tighter than ||, so the richness-above-1.5
                                    // condition applies only to the per-richness bonus, not to the
                                    // flat or per-colonist ones.
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                        this.AddBuildingToCQ(cheapest);
                                }
                            }
                            if (buildingsInCQ < 2.0)
                            {
                                Building cheapest = null;
                                float cost = 99999f;
                                // This pick iterates the list that GetBuildingsWeCanBuildHere
                                // returns. A production, tax, Space Port or Outpost building wins
                                // outright, except a Space Port while net production is under 2,
                                // which is skipped. Otherwise the cheapest building with combat,
                                // research, food, credit or storage benefits is kept.
                                foreach (Building buildingsCanBuild in this.GetBuildingsWeCanBuildHere())
                                {
                                    if (buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusTaxPercentage > 0 || buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.Name == "Space Port" ||
                                        buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.Name == "Outpost")
                                    {
                                        if ((buildingsCanBuild.Name == "Space Port") && (this.GetNetProductionPerTurn() < 2)) continue;
                                        cost = buildingsCanBuild.Cost;
                                        cheapest = buildingsCanBuild;
                                        break;
                                    }
                                    if (buildingsCanBuild.Cost >= cost)
                                        continue;
                                    if (buildingsCanBuild.CombatStrength > 0 || buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusFlatResearchAmount > 0 || buildingsCanBuild.PlusFlatFoodAmount > 0
                                        || buildingsCanBuild.Name == "Space Port" || buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.Name == "Outpost" || buildingsCanBuild.CreditsPerColonist > 0 || buildingsCanBuild.StorageAdded > 0)
                                    {
                                        if (buildingsCanBuild.Name != "Space Port" || BuildingList.Count >= 2)
                                        {
                                            cost = buildingsCanBuild.Cost;
                                            cheapest = buildingsCanBuild;
                                        }
                                    }
                                }
                                if (cheapest != null && (double)this.Owner.EstimateIncomeAtTaxRate(0.25f) - (double)cheapest.Maintenance > 0.0)
                                {
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                        this.AddBuildingToCQ(cheapest);
                                }
                            }

                            // Stored production is spent on the queue when storage is within 15 of
                            // full.
                            if (MAX_STORAGE - ProductionHere <= 15)
                                ApplyStoredProduction();
                            break;
                        }
                    #endregion
                    #region Governor Research World - RESEARCH FOCUS
                    case ColonyType.Research:
                        {
                            // Research planets import both goods and put everyone into research.
                            // Some move to farming when stored food does not cover consumption.
                            fs = GoodState.IMPORT;
                            ps = GoodState.IMPORT;
                            FarmerPercentage = 0.0f;
                            WorkerPercentage = 0.0f;
                            ResearcherPercentage = 1f;
                            if (FoodHere <= consumption)                                
                            {
                                FarmerPercentage = CalculateFarmerPercentForSurplus(.01f);
                                ResearcherPercentage = 1f - FarmerPercentage;
                            }

                            #region Governor Money Logic
                            if (GrossMoneyPT - TotalMaintenanceCostsPerTurn < 0)
                            {
                                if (this.MineralRichness >= .75f || PlusProductionPerColonist >= 1f)
                                {
                                    if (ResearcherPercentage > 0f)
                                    {
                                        AdjustResearchForProfit();
                                    }
                                }
                            }
                            #endregion
                            float buildingsInCQ = 0;
                            foreach (QueueItem queueItem in ConstructionQueue)
                            {
                                if (queueItem.isBuilding)
                                    ++buildingsInCQ;
                                if (queueItem.isBuilding && (queueItem.Building.Name == "Biospheres"))
                                    ++buildingsInCQ;
                            }

                            #region Build First Outost if capital is not already built, outpost is placed first.
                            bool needsOutpost = true;
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name == "Outpost" || building.Name == "Capital City")
                                {
                                    needsOutpost = false;
                                }
                            }
                            if (needsOutpost)
                            {
                                bool outpostFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                                    {
                                        outpostFound = true;
                                        break;
                                    }
                                }
                                if (!outpostFound)
                                {
                                    this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                                }
                            }
                            #endregion Adding of Outpost
                            if (buildingsInCQ < 2)
                            {
                                this.GetBuildingsWeCanBuildHere();
                                Building cheapest = null;
                                float cost = 99999f;
                                // Flat production or an Outpost wins outright. Otherwise the
                                // cheapest building with any of the listed defence, research,
                                // food, storage, credit or tax benefits is kept.
                                foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                                {
                                    if (buildingsCanBuild.PlusFlatProductionAmount > 0.0f || buildingsCanBuild.Name == "Outpost")
                                    {
                                        cost = buildingsCanBuild.Cost;
                                        cheapest = buildingsCanBuild;
                                        break;
                                    }
                                    if (buildingsCanBuild.Cost >= cost)
                                        continue;
                                    if (buildingsCanBuild.CombatStrength > 0  
                                        || buildingsCanBuild.PlusResearchPerColonist > 0 || buildingsCanBuild.PlusFlatResearchAmount > 0 || buildingsCanBuild.PlusFlatFoodAmount > 0
                                        || buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.StorageAdded > 0 || buildingsCanBuild.Name == "Outpost" || buildingsCanBuild.CreditsPerColonist > 0 || buildingsCanBuild.StorageAdded > 0
                                        || buildingsCanBuild.PlusTaxPercentage > 0)
                                    {
                                        cost = buildingsCanBuild.Cost;
                                        cheapest = buildingsCanBuild;
                                    }
                                } 
                                
                                if (cheapest != null && (double)this.Owner.EstimateIncomeAtTaxRate(0.25f) - (double)cheapest.Maintenance > 0.0)
                                {
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                        this.AddBuildingToCQ(cheapest);
                                }
                            }
                            if (MAX_STORAGE - ProductionHere <= 15)
                                ApplyStoredProduction();                               
                            break;
                        }
                    #endregion
                    #region Governor Agricultural World - FOOD FOCUS
                    case ColonyType.Agricultural:
                        {
                            // Agricultural planets export food, import production and set every
                            // colonist to farming.
                            fs = GoodState.EXPORT;
                            ps = GoodState.IMPORT;
                            FarmerPercentage = 1f;
                            WorkerPercentage = 0.0f;
                            ResearcherPercentage = 0.0f;
                            // Exact equality is reachable because food storage is clamped to
                            // MAX_STORAGE exactly. With full storage, farmers only aim for zero
                            // surplus and the rest split evenly.
                            if (FoodHere == MAX_STORAGE)
                            {
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(0.0f);
                                float remainingPop = 1f - FarmerPercentage;

                                WorkerPercentage = remainingPop / 2f;
                                ResearcherPercentage = remainingPop / 2f;
                            }
                            // With production storage above 85%, workers go to zero and everyone
                            // not farming researches. Example: farmers at 1 leave 0 for research.
                            if (ProductionHere / MAX_STORAGE > 0.85f)
                            {
                                float remainingPop = 1f - FarmerPercentage;
                                WorkerPercentage = 0f;
                                ResearcherPercentage = remainingPop;
                            }
                            float buildingsInCQ = 0f;
                            bool terraformerInCons = false;
                            foreach (QueueItem queueItem in ConstructionQueue)
                            {
                                if (queueItem.isBuilding)
                                    ++buildingsInCQ;
                                if (queueItem.isBuilding && queueItem.Building.Name == "Biospheres")
                                    ++buildingsInCQ;
                                // A Terraformer counts here whether it is queued or, in the loop
                                // below, already built.
                                if (queueItem.isBuilding && queueItem.Building.Name == "Terraformer")
                                    terraformerInCons = true;
                            }

                            #region Build First Outost if capital is not already built, outpost is placed first.
                            bool needsOutpost = true;
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name == "Outpost" || building.Name == "Capital City")
                                {
                                    needsOutpost = false;
                                }
                                if (building.Name == "Terraformer")
                                    terraformerInCons = true;
                            }
                            if (needsOutpost)
                            {
                                bool outpostFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                                    {
                                        outpostFound = true;
                                        break;
                                    }
                                }
                                if (!outpostFound)
                                {
                                    this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                                }
                            }
                            #endregion Adding of Outpost
                            if (buildingsInCQ < 2)
                            {
                                GetBuildingsWeCanBuildHere();
                                Building cheapest = null;
                                float cost = 99999f;
                                foreach (Building building in BuildingsCanBuild)
                                {
                                    if (building.PlusFlatProductionAmount > 0 || building.Name == "Outpost")
                                    {
                                        cost = building.Cost;
                                        cheapest = building;
                                        break;
                                    }
                                    if (building.Cost >= cost)
                                        continue;
                                    // A Terraformer qualifies only while none is built or queued
                                    // and fertility is under 1.
                                    if (building.CombatStrength > 0 || building.PlusFoodPerColonist > 0 || building.PlusFlatFoodAmount > 0 || building.PlusFlatProductionAmount > 0 || building.PlusFlatResearchAmount > 0
                                    || building.StorageAdded > 0 || building.Name == "Outpost" || building.CreditsPerColonist > 0 || building.StorageAdded > 0 || (!terraformerInCons && building.Name == "Terraformer" && !(Fertility >= 1)) || building.PlusTaxPercentage > 0)
                                    {
                                        cost = building.Cost;
                                        cheapest = building;
                                    }
                                }                               
                                if (cheapest != null && (Owner.EstimateIncomeAtTaxRate(.25f) - cheapest.Maintenance > 0))
                                {
                                    bool notQueuedElsewhere = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int i = 0; i < Owner.GetPlanets().Count; i++)
                                        {
                                            if (!Owner.GetPlanets()[i].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            notQueuedElsewhere = false;
                                            break;
                                        }
                                    }
                                    if (notQueuedElsewhere)
                                    {
                                        AddBuildingToCQ(cheapest);
                                    }
                                }
                            }
                            if (MAX_STORAGE - ProductionHere <= 15)
                                ApplyStoredProduction();                               
                            break;
                        }
                    #endregion
                    #region Governor Military World - DEFENSE FOCUS
                    case ColonyType.Military:
                        {
                            fs = GoodState.IMPORT;
                            // Food is exported only when storage is within 25 of full.
                            if ((float)MAX_STORAGE - FoodHere < 25)
                                fs = GoodState.EXPORT; 
                            FarmerPercentage = 0.0f;
                            WorkerPercentage = 1f;
                            ResearcherPercentage = 0.0f;
                            if (FoodHere <= consumption)
                            {
                                FarmerPercentage = this.CalculateFarmerPercentForSurplus(.01f);
                                // cover people with farmers instead
                                WorkerPercentage = 1f - FarmerPercentage;
                                ResearcherPercentage = 0f;
                            }
                            if ((double)ProductionHere >= 20.0)
                                ps = GoodState.EXPORT;
                            else
                                ps = GoodState.IMPORT;
                            float buildingsInCQ = 0.0f;
                            foreach (QueueItem queueItem in ConstructionQueue)
                            {
                                if (queueItem.isBuilding)
                                    ++buildingsInCQ;
                                if (queueItem.isBuilding && queueItem.Building.Name == "Biospheres")
                                    ++buildingsInCQ;
                            }

                            #region Build First Outost if capital is not already built, outpost is placed first.
                            bool needsOutpost = true;
                            foreach (Building building in BuildingList)
                            {
                                if (building.Name == "Outpost" || building.Name == "Capital City")
                                {
                                    needsOutpost = false;
                                }
                            }
                            if (needsOutpost)
                            {
                                bool outpostFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                                    {
                                        outpostFound = true;
                                        break;
                                    }
                                }
                                if (!outpostFound)
                                {
                                    this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                                }
                            }
                            #endregion Adding of Outpost
                            // AI-only shipyard. It needs no existing shipyard, Shipyards unlocked
                            // and gross income above 3, and it is costed without the pace factor
                            // used in the Core branch.
                            if (this.Owner != EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty) && this.Shipyards.Count == 0
                                && this.Owner.GetTDict()["Shipyards"].Unlocked == true && (double)this.GrossMoneyPT > 3.0)
                            {
                                bool shipyardFound = false;
                                foreach (QueueItem queueItem in this.ConstructionQueue)
                                {
                                    if (!queueItem.isShip || !queueItem.sData.IsShipyard)
                                        continue;
                                    shipyardFound = true;
                                    break;
                                }
                                if (!shipyardFound)
                                {
                                    QueueItem queueItem = new QueueItem()
                                    {
                                        isShip = true,
                                        sData = ResourceManager.ShipsDict["Shipyard"].GetShipData(),
                                        Cost = ResourceManager.ShipsDict["Shipyard"].GetCost(this.Owner)
                                    };
                                    this.ConstructionQueue.Add(queueItem);
                                }
                            }
                            if (buildingsInCQ < 2.0)
                            {
                                this.GetBuildingsWeCanBuildHere();
                                Building cheapest = null;
                                float cost = 99999f;
                                foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                                {
                                    // Any flat production, research or food building, Space Port,
                                    // per-colonist production, Outpost, credits or combat building
                                    // wins outright. The exception is a Space Port while net
                                    // production is under 2.
                                    if (buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusFlatResearchAmount > 0 || buildingsCanBuild.PlusFlatFoodAmount > 0 || buildingsCanBuild.Name == "Space Port" ||
                                        buildingsCanBuild.PlusProdPerColonist > 0 || buildingsCanBuild.Name == "Outpost" || buildingsCanBuild.CreditsPerColonist > 0 || buildingsCanBuild.CombatStrength > 0)
                                    {
                                        if((buildingsCanBuild.Name == "Space Port") && (this.GetNetProductionPerTurn() < 2)) continue;
                                        cost = buildingsCanBuild.Cost;
                                        cheapest = buildingsCanBuild;
                                        break;
                                    }
                                    if (buildingsCanBuild.Cost >= cost)
                                        continue;
                                    // A building that reaches this test has failed every check
                                    // above, so only one adding tax percentage or storage gets
                                    // past it. The cheapest such building is kept.
                                    if (buildingsCanBuild.PlusFlatProductionAmount <= 0.0f && buildingsCanBuild.PlusFlatResearchAmount <= 0.0f && buildingsCanBuild.PlusFlatFoodAmount <= 0.0f && buildingsCanBuild.Name != "Space Port" &&
                                        (buildingsCanBuild.PlusProdPerColonist <= 0.0f && buildingsCanBuild.Name != "Outpost") && (buildingsCanBuild.CreditsPerColonist <= 0 && buildingsCanBuild.CombatStrength <= 0) && buildingsCanBuild.PlusTaxPercentage <= 0 && buildingsCanBuild.StorageAdded <= 0)
                                        continue;
                                    if (buildingsCanBuild.CombatStrength > 0)
                                        continue;
                                    if ((buildingsCanBuild.Name == "Space Port") && BuildingList.Count < 2) continue;
                                    
                                    cost = buildingsCanBuild.Cost;
                                    cheapest = buildingsCanBuild;
                                }
                                if (cheapest != null && (double)this.Owner.EstimateIncomeAtTaxRate(0.25f) - (double)cheapest.Maintenance > 0.0)
                                {
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                        this.AddBuildingToCQ(cheapest);
                                }
                                else if (cheapest != null && (cheapest.PlusFlatProductionAmount > 0 || cheapest.PlusProdPerColonist > 0))
                                {
                                    bool canQueue = true;
                                    if (cheapest.BuildOnlyOnce)
                                    {
                                        for (int index = 0; index < this.Owner.GetPlanets().Count; ++index)
                                        {
                                            if (!this.Owner.GetPlanets()[index].BuildingInQueue(cheapest.Name))
                                            {
                                                continue;
                                            }
                                            canQueue = false;
                                            break;
                                        }
                                    }
                                    if (canQueue)
                                        this.AddBuildingToCQ(cheapest);
                                }
                            }

                            if (MAX_STORAGE - ProductionHere <= 15)
                                ApplyStoredProduction();
                            break;
                        }
                    #endregion
                }
                #endregion
            }
            else
            {
                #region Governor Cybernetic Logic
                // Cybernetic owners farm nothing. The worker share is searched to leave a
                // production surplus of 2, and everyone else researches. The search also sets ps,
                // and production is then exported whenever net production is above 5.
                FarmerPercentage = 0.0f;
                WorkerPercentage = CalculateCyberneticPercentForSurplus(2f);
                if (WorkerPercentage > 1)
                {// just in case workes are set higher then 1.
                    WorkerPercentage = 1; 
                }
                ResearcherPercentage = 1f - WorkerPercentage;
                if (NetProductionPerTurn > 5f)
                    ps = GoodState.EXPORT;
                
                float buildingsInCQ = 0;
                foreach (QueueItem queueItem in ConstructionQueue)
                {
                    if (queueItem.isBuilding)
                        ++buildingsInCQ;
                    if (queueItem.isBuilding && (queueItem.Building.Name == "Biospheres"))
                        ++buildingsInCQ;
                }

                #region Build First Outost if capital is not already built, outpost is placed first.
                bool needsOutpost = true;
                foreach (Building building in BuildingList)
                {
                    if (building.Name == "Outpost" || building.Name == "Capital City")
                    {
                        needsOutpost = false;
                    }
                }
                if (needsOutpost)
                {
                    bool outpostFound = false;
                    foreach (QueueItem queueItem in this.ConstructionQueue)
                    {
                        if (queueItem.isBuilding && queueItem.Building.Name == "Outpost")
                        {
                            outpostFound = true;
                            break;
                        }
                    }
                    if (!outpostFound)
                    {
                        this.AddBuildingToCQ(ResourceManager.GetBuilding("Outpost"));
                    }
                }
                #endregion Adding of Outpost
                // Same first-production-building count as the Industrial branch, here also
                // matching Space Port and Outpost. It reads BuildingsCanBuild as it stands, before
                // this branch's later call to GetBuildingsWeCanBuildHere.
                bool maxBuildFound = false;
                foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                {
                    if (buildingsCanBuild.PlusFlatProductionAmount > 0 || buildingsCanBuild.PlusProdPerColonist > 0 ||
                        buildingsCanBuild.Name == "Space Port" || buildingsCanBuild.PlusProdPerRichness > 0 || buildingsCanBuild.Name == "Outpost")
                    {
                        int count = 0;
                        foreach (Building building in this.BuildingList)
                        {
                            if (building == buildingsCanBuild)
                                ++count;
                        }
                        if (count <= 9)
                        {
                            maxBuildFound = true;
                            break;
                        }
                        maxBuildFound = false;
                        break;
                    }
                }

                bool buildFound = true;
                if (maxBuildFound)
                {
                    foreach (QueueItem queueItem in this.ConstructionQueue)
                    {
                        if (queueItem.isBuilding)
                        {
                            if (queueItem.Building.PlusFlatProductionAmount > 0 || queueItem.Building.PlusProdPerColonist > 0 ||
                                queueItem.Building.PlusProdPerRichness > 0)
                            {
                                buildFound = false;
                                break;
                            }
                        }
                    }
                }
                // AI-only shipyard. It needs no existing shipyard, Shipyards unlocked, gross
                // income above 5 and net production above 6.
                if (Owner != EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty) && Shipyards.Count == 0 && Owner.GetTDict()["Shipyards"].Unlocked == true
                    && GrossMoneyPT > 5f && NetProductionPerTurn > 6)
                {
                    bool shipyardFound = false;
                    foreach (QueueItem queueItem in this.ConstructionQueue)
                    {
                        if (!queueItem.isShip || !queueItem.sData.IsShipyard) continue;
                        shipyardFound = true;
                        break;
                    }
                    if (!shipyardFound)
                    {
                        var AIShipyard = new QueueItem
                        {
                            isShip = true,
                            sData = ResourceManager.ShipsDict["Shipyard"].GetShipData(),
                            Cost = ResourceManager.ShipsDict["Shipyard"].GetCost(Owner)
                        };
                        this.ConstructionQueue.Add(AIShipyard);
                    }
                }
                if (buildingsInCQ < 2 && buildFound)
                {
                    this.GetBuildingsWeCanBuildHere();
                    Building cheapest = null;
                    float cost = 99999f;
                    foreach (Building buildingsCanBuild in this.BuildingsCanBuild)
                    {
                        // Food buildings, Terraformer and Biospheres are never picked here, and
                        // population buildings are skipped above a quarter of capacity.
                        // Production, Space Port (with net production of at least 2) and Outpost
                        // win outright. Otherwise the cheapest remaining building is kept.
                        if (!(buildingsCanBuild.Name == "Terraformer") && buildingsCanBuild.PlusFlatFoodAmount <= 0
                            && buildingsCanBuild.PlusFoodPerColonist <= 0 && buildingsCanBuild.Name != "Biospheres")
                        {
                            if (buildingsCanBuild.PlusFlatPopulation > 0 && Population / MaxPopulation > 0.25f)
                                continue;
                                                                  
                            if (buildingsCanBuild.PlusFlatProductionAmount > 0.0f || buildingsCanBuild.PlusProdPerColonist > 0.0f ||
                                buildingsCanBuild.Name == "Space Port" || buildingsCanBuild.Name == "Outpost")
                            {
                                if (buildingsCanBuild.Name == "Space Port" && (GetNetProductionPerTurn() < 2)) continue;
                                cost = buildingsCanBuild.Cost;
                                cheapest = buildingsCanBuild;
                                break;
                            }
                            if ((double)buildingsCanBuild.Cost >= (double)cost)
                                continue;
                            if (!(buildingsCanBuild.Name == "Space Port") || this.BuildingList.Count >= 2)
                            {
                                cost = buildingsCanBuild.Cost;
                                cheapest = buildingsCanBuild;
                            }
                        }

                    }

                    // Affordability is tested at a 40% tax rate here, against 25% in the other
                    // branches.
                    if (cheapest != null && (Owner.EstimateIncomeAtTaxRate(.4f) - cheapest.Maintenance > 0))
                    {
                        bool notQueuedElsewhere = true;
                        if (cheapest.BuildOnlyOnce)
                        {
                            for (int i = 0; i < Owner.GetPlanets().Count; i++)
                            {
                                if (!Owner.GetPlanets()[i].BuildingInQueue(cheapest.Name))
                                {
                                    continue;
                                }
                                notQueuedElsewhere = false;
                                break;
                            }
                        }
                        if (notQueuedElsewhere)
                        {
                            AddBuildingToCQ(cheapest);
                        }
                    }
                    else if (Owner.GetTDict()["Biospheres"].Unlocked && MineralRichness >= 1f)
                    {
                        // Biospheres fallback as in Core, needing Biospheres unlocked and mineral
                        // richness of 1 or more but with no fertility test.
                        if (Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                        {
                            if (Population / (MaxPopulation + MaxPopBonus) > 0.95f && Owner.EstimateIncomeAtTaxRate(Owner.data.TaxRate) - ResourceManager.BuildingsDict["Biospheres"].Maintenance > 0)
                                TryBiosphereBuild(ResourceManager.BuildingsDict["Biospheres"], new QueueItem());
                        }
                        else if (Population / (MaxPopulation + MaxPopBonus) > 0.95f && Owner.EstimateIncomeAtTaxRate(.5f) - ResourceManager.BuildingsDict["Biospheres"].Maintenance > 0)
                            TryBiosphereBuild(ResourceManager.BuildingsDict["Biospheres"], new QueueItem());
                    }
                }
                // Here stored production is spent before the queue is reordered, the opposite
                // order to Core.
                if (((double)this.ProductionHere >= 50.0 || this.ps == GoodState.IMPORT) && (double)this.MAX_STORAGE - (double)this.ProductionHere <= 15.0)
                    this.ApplyStoredProduction();
                //Reprioritize Spaceport and Outpost in CQ for new colonies
                int queueIndex = 0;
                while (queueIndex < this.ConstructionQueue.Count)
                {
                    QueueItem queueItem = this.ConstructionQueue[queueIndex];
                    if (queueIndex == 0 && queueItem.isBuilding)
                    {
                        if (queueItem.Building.Name == "Outpost" || queueItem.Building.PlusFlatProductionAmount > 0)
                        {
                            this.ApplyStoredProduction();
                        }
                        break;
                    }
                    // Same move-to-front as Core, and it also lifts buildings with a per-richness
                    // production bonus.
                    if (queueItem.isBuilding && (queueItem.Building.PlusFlatProductionAmount > 0 || queueItem.Building.PlusProdPerColonist > 0 ||  queueItem.Building.Name == "Outpost" || queueItem.Building.PlusProdPerRichness > 0))
                    {
                        LinkedList<QueueItem> list = new LinkedList<QueueItem>();
                        foreach (QueueItem item in this.ConstructionQueue)
                        {
                            list.AddLast(item);
                        }
                        list.Remove(queueItem);
                        list.AddFirst(queueItem);
                        this.ConstructionQueue.Clear();
                        foreach (QueueItem reorderedItem in list)
                        {
                            this.ConstructionQueue.Add(reorderedItem);
                        }
                    }
                    ++queueIndex;
                }
                #endregion
            }
            
            #region Cleanup of population and terraforming buildings
            // Once Population passes 3000 or 75% of capacity, every population building that has
            // maintenance is scrapped. Example: 2500 of 3000 is 0.83, above 0.75. Matches are
            // collected before any ScrapBuilding call, so the enumeration of BuildingList finishes
            // first.
            if (Population > 3000 || Population / (MaxPopulation + MaxPopBonus) > .75f)
            {
                //List for removal of items from queue
                var removalList = new List<Building>();
                foreach (Building building in BuildingList)
                {

                    if (building.PlusFlatPopulation <= 0f || building.Maintenance <= 0) { continue; }
                    removalList.Add(building);
                }

                foreach (Building building in removalList)
                {
                    ScrapBuilding(building);
                }
            }
            // Cleanup of Terraformers
            if (Fertility >= 1)
            {
                //List for removal of items from queue
                var removalList = new List<Building>();
                foreach (Building building in BuildingList)
                {
                    // With fertility at 1 or above, terraforming buildings that cost maintenance
                    // are scrapped the same way.
                    if (building.PlusTerraformPoints <= 0.0f || building.Maintenance <= 0) { continue; }
                    removalList.Add(building);
                }
                foreach (Building building in removalList)
                {
                    this.ScrapBuilding(building);
                }
            }
            #endregion
        }//end of doGoverning

        /// <summary>
        /// Declared with new, so it hides rather than overrides the base method. It runs only when
        /// called through a GremlinPlanet reference, never through a Planet one.
        /// </summary>
        public new void UpdateOwnedPlanet()
        {
            ++TurnsSinceTurnover;
            // Crippled_Turns counts down by one a turn and stops at 0. ApplyProductiontoQueue does
            // nothing while it is positive.
            Crippled_Turns--;
            if (Crippled_Turns < 0) Crippled_Turns = 0;
            // Removals marked by earlier calls are applied before this turn reads the queue.
            ConstructionQueue.ApplyPendingRemovals();
            UpdateDevelopmentStatus();
            Description = DevelopmentStatus;
            AffectNearbyShips();
            // Terraform points accumulate. While they are positive and fertility is under 1,
            // fertility rises by TerraformToAdd each turn. Each planet type converts at its own
            // threshold: Barren above 0.01, Desert and Ice above 0.35, Steppe above 0.6, Swamp
            // above 0.75, Tundra above 0.95. Example: a Desert at 0.3 with 0.1 added reaches 0.4
            // and converts.
            TerraformPoints += TerraformToAdd;
            if ( TerraformPoints > 0 && Fertility < 1)
            {
                Fertility += TerraformToAdd;
                if (Type == "Barren" && Fertility > 0.01)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        // The old scene object is removed under GlobalStats.ObjectManagerLocker
                        // before planetType changes and Terraform runs. The lockTaken flag makes
                        // Monitor.Exit run only if the lock was actually acquired. Each type below
                        // repeats this pattern.
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 14;
                    Terraform();
                }
                else if (Type == "Desert" && Fertility > 0.35)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 18;
                    Terraform();
                }
                else if (Type == "Ice" && Fertility > 0.35)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 19;
                    Terraform();
                }
                else if (Type == "Swamp" && Fertility > 0.75)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 21;
                    Terraform();
                }
                else if (Type == "Steppe" && Fertility > 0.6)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 11;
                    Terraform();
                }
                else if ( Type == "Tundra" && Fertility > 0.95)
                {
                    object obj;
                    bool lockTaken;
                    obj = GlobalStats.ObjectManagerLocker;
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        universeScreen.ScreenManager.inter.ObjectManager.Remove((ISceneObject)SO);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(obj);
                    }
                    planetType = 22;
                    Terraform();
                }
                // Fertility gained from terraforming is capped at 1.
                if (Fertility > 1)
                {
                    Fertility = 1;
                }
            }
            // Incomes are computed before the governor so it sees current figures. They are
            // computed again after it, since the governor changes worker shares.
            UpdateIncomes();
            if (GovernorOn)
                DoGoverning();
            UpdateIncomes();
            // With the notification option on, the empty-queue warning fires once per empty spell
            // for the player's Colony, Core and Industrial planets, or for any ungoverned one. The
            // flag is cleared as soon as the queue holds something.
            if (Properties.Settings.Default.OptionNotificationMod && Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) && ConstructionQueue.Count <= 0 && !queueEmptySent)
            {
                if (colonyType == ColonyType.Colony || colonyType == ColonyType.Core || colonyType == ColonyType.Industrial || !GovernorOn)
                {
                    queueEmptySent = true;
                    // Icon rectangles stack upward from the bottom of the notification area. Y is
                    // the area's top plus its height, minus 70 per notification counting the new
                    // one. Example: area Y 100, height 600 and two existing notifications give 100
                    // + 600 - 210 = 490.
                    Notification notification = new Notification
                    {
                        RelevantEmpire = this.Owner,
                        Message = this.Name + " is not producing anything.",
                        ReferencedItem1 = this,
                        IconPath = "Planets/" + this.planetType,
                        Action = "SnapToPlanet",
                        ClickRect = new Rectangle(universeScreen.NotificationManager.NotificationArea.X, universeScreen.NotificationManager.NotificationArea.Y, 64, 64),
                        DestinationRect = new Rectangle(universeScreen.NotificationManager.NotificationArea.X, universeScreen.NotificationManager.NotificationArea.Y + universeScreen.NotificationManager.NotificationArea.Height - (universeScreen.NotificationManager.NotificationList.Count + 1) * 70, 64, 64)
                    };

                    AudioManager.PlayCue("sd_ui_notification_warning");
                    // The list is changed under GlobalStats.NotificationLocker, the lock taken
                    // around that shared list.
                    lock (GlobalStats.NotificationLocker)
                        universeScreen.NotificationManager.NotificationList.Add(notification);

                }
            }
            else if (Properties.Settings.Default.OptionNotificationMod && Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) && ConstructionQueue.Count > 0)
            {
                queueEmptySent = false;
            }

            #region Updating Shields and Bombing dammage if shield is still active
            // Shields regain 1 per turn. When above a tenth of maximum with no recent combat, they
            // also regain a further tenth. Example: maximum 100 at 50 becomes 51, then 61. At 5
            // they only reach 6.
            if (this.ShieldStrengthCurrent < this.ShieldStrengthMax)
            {
                this.ShieldStrengthCurrent = this.ShieldStrengthCurrent + 1f;
                if (this.ShieldStrengthCurrent > this.ShieldStrengthMax)
                {
                    this.ShieldStrengthCurrent = this.ShieldStrengthMax;
                }
                if (this.ShieldStrengthCurrent > this.ShieldStrengthMax / 10 && !this.RecentCombat)//faster regeneration of planetary shields
                {
                    this.ShieldStrengthCurrent += (this.ShieldStrengthMax / 10);
                }
            }
            if (this.ShieldStrengthCurrent > this.ShieldStrengthMax)
            {
                this.ShieldStrengthCurrent = this.ShieldStrengthMax;
            }
            #endregion updating bombing and shields values.
            this.UpdateTimer = 10;
            // Order matters here. Harvest settles consumption and sets unfed; construction then
            // spends the possibly reduced net production; growth reads unfed. The final clamps
            // catch anything these steps pushed over MAX_STORAGE.
            HarvestResources();
            ApplyProductionTowardsConstruction();
            GrowPopulation();
            if (FoodHere > MAX_STORAGE)
                FoodHere = MAX_STORAGE;
            if (ProductionHere > MAX_STORAGE)
                ProductionHere = MAX_STORAGE;

        }//end of updateonwer planet.        

        /// <summary>
        /// Places a troop on a random square that has troop room and either no building or a
        /// building without combat strength. Returns false and leaves the troop unplaced when no
        /// such square exists.
        /// </summary>
        public bool AssignTroopToTile(Troop t)
        {
            // try to assign to an empty open tile
            var list = new List<PlanetGridSquare>();
            foreach (PlanetGridSquare pgs in this.TilesList)
            {
                if (pgs.TroopsHere.Count < pgs.number_allowed_troops
                    && (pgs.building == null || pgs.building != null && pgs.building.CombatStrength == 0))
                {
                    list.Add(pgs);
                }
            }
            if (list.Count > 0)
            {
                // RandomBetween can return its upper bound, so the index is clamped to the last
                // entry the way it is in DropBomb2.
                int pos = (int)RandomMath.RandomBetween(0f, (float)list.Count);
                if (pos > list.Count - 1) pos = list.Count - 1;
                PlanetGridSquare pgs = list[pos];
                // Walks TilesList only to reach the same square picked above.
                foreach (PlanetGridSquare pGridSquare in this.TilesList)
                {
                    if (pGridSquare == pgs)
                    {
                        pGridSquare.TroopsHere.Add(t);
                        this.TroopsHere.Add(t);
                        t.SetPlanet(this);
                        // A building with an event trigger runs that event when the square's first
                        // troop belongs to a non-faction empire. The player's empire and the
                        // universe screen are passed along.
                        if (pGridSquare.building != null &&pGridSquare.building.EventTriggerUID != ""
                            && pGridSquare.TroopsHere.Count >0 && !pGridSquare.TroopsHere[0].GetOwner().isFaction)
                        {
                            ResourceManager.EventsDict[pGridSquare.building.EventTriggerUID].TriggerPlanetEvent
                                                     (this, pGridSquare.TroopsHere[0].GetOwner(), pGridSquare, 
                                                     EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty), universeScreen);                      
                        }
                         return true;
                    }
                }
            }
            return false;
        }//end of AssignTroopToTile

        /// <summary>
        /// Spends howMuch on the queue item at whichItem and stores any excess. It then settles the
        /// whole queue: troops with no free square are dropped and refunded, finished buildings,
        /// ships and troops are created, and unknown ship designs are refunded. A crippled planet,
        /// or one in recent combat, does nothing at all, and the production passed in is neither
        /// spent nor stored.
        /// </summary>
        public void ApplyProductiontoQueue(float howMuch, int whichItem)
        {
            if (Crippled_Turns > 0 || RecentCombat) return;
            // Rounded to one decimal with banker's rounding, so 2.25 becomes 2.2. A negative
            // amount then ends the call.
            howMuch = (float)Math.Round(howMuch, 1, MidpointRounding.ToEven);
            if (howMuch < 0 ) return;
            // When the queue has no item at whichItem, the amount goes to storage.
            if (ConstructionQueue.Count <= 0 || ConstructionQueue.Count <= whichItem)
            {
                ProductionHere += howMuch;
            }
            else
            {
                // Ships gain the ShipBuildingModifier bonus. Example: 10 with a modifier of 0.2
                // becomes 12.
                if (ConstructionQueue[whichItem].isShip) howMuch += howMuch * ShipBuildingModifier;
                // apply production only as much as needed.
                if ((this.ConstructionQueue[whichItem].productionTowards + howMuch)
                    >= this.ConstructionQueue[whichItem].Cost)
                {
                    // Only what the item still needs is used, and the excess goes to storage.
                    // Example: cost 100, progress 95 and 12 available leave 7 for storage.
                    howMuch -= this.ConstructionQueue[whichItem].Cost -
                               this.ConstructionQueue[whichItem].productionTowards;
                    this.ConstructionQueue[whichItem].productionTowards = this.ConstructionQueue[whichItem].Cost;
                    this.ProductionHere += howMuch;
                }
                else
                {
                    this.ConstructionQueue[whichItem].productionTowards += howMuch;
                    if (this.ConstructionQueue[whichItem].productionTowards >=
                       this.ConstructionQueue[whichItem].Cost)
                        this.ProductionHere +=
                            this.ConstructionQueue[whichItem].productionTowards -
                            this.ConstructionQueue[whichItem].Cost;
                }
            }
            // Every item is settled on each call, not only whichItem. Removals are marked with
            // QueuePendingRemoval and applied after the loop, so the loop keeps indexing the same
            // list.
            for (int index = 0; index < this.ConstructionQueue.Count; ++index)
            {
                QueueItem reWork = this.ConstructionQueue[index];
                if (reWork.isTroop)
                {
                    int freeTiles = 0;
                    foreach (PlanetGridSquare pgs in this.TilesList)
                    {
                        if (pgs.TroopsHere.Count < pgs.number_allowed_troops
                            && (pgs.building == null || pgs.building != null && pgs.building.CombatStrength == 0))
                        {
                            ++freeTiles;
                        }
                    }
                    // A troop item with no free square is dropped. If progress was made, it is
                    // refunded to storage (capped at MAX_STORAGE) and the square's QItem is
                    // cleared.
                    if (freeTiles < 1)
                    {
                        if ((double)reWork.productionTowards == 0)
                        {
                            this.ConstructionQueue.QueuePendingRemoval(reWork);
                        }
                        else
                        {
                            this.ProductionHere += reWork.productionTowards;
                            if ((double) this.ProductionHere > (double) this.MAX_STORAGE)
                                this.ProductionHere = this.MAX_STORAGE;
                            if (reWork.pgs != null)
                            {
                                reWork.pgs.QItem = null;
                            }
                            this.ConstructionQueue.QueuePendingRemoval(reWork);
                        }
                    }
                }
                if (reWork.isBuilding && (double) reWork.productionTowards >= (double) reWork.Cost)
                {
                    // A fresh building instance is added, and fertility falls by that building's
                    // MinusFertilityOnBuild, never below 0.
                    Building building = ResourceManager.GetBuilding(reWork.Building.Name);
                    this.BuildingList.Add(building);
                    this.Fertility -= ResourceManager.GetBuilding(reWork.Building.Name).MinusFertilityOnBuild;
                    if ((double) this.Fertility < 0.0)
                        this.Fertility = 0.0f;
                    if (reWork.pgs != null)
                    {
                        // A finished Biospheres makes its square habitable instead of occupying
                        // it.
                        if (reWork.Building == null || reWork.Building.Name != "Biospheres")
                        {
                            reWork.pgs.building = building;
                            reWork.pgs.QItem = null;
                        }
                        else
                        {
                            reWork.pgs.Habitable = true;
                            reWork.pgs.Biosphere = true;
                            reWork.pgs.building = null;
                            reWork.pgs.QItem = null;
                        }
                    }
                    if (reWork.Building.Name == "Space Port")
                    {
                        // Completing a Space Port wires up and loads the station and enables ship
                        // building. Any building with AllowShipBuilding also enables it.
                        this.Station.planet = this;
                        this.Station.ParentSystem = this.system;
                        this.Station.LoadContent(universeScreen.ScreenManager);
                        this.HasShipyard = true;
                    }
                    if (reWork.Building.AllowShipBuilding)
                        this.HasShipyard = true;
                    // A build event pops up only for the player's own planets.
                    if (building.EventOnBuild != null
                        && this.Owner != null
                        && this.Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                        universeScreen.ScreenManager.AddScreen(new EventPopup(universeScreen,
                                                                                               EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty),
                                                                                               ResourceManager.EventsDict[building.EventOnBuild],
                                                                                               ResourceManager.EventsDict[building.EventOnBuild].PotentialOutcomes[0],
                                                                                               true));

                    ConstructionQueue.QueuePendingRemoval(reWork);
                }
                else if (reWork.isShip && !ResourceManager.ShipsDict.ContainsKey(reWork.sData.Name))
                {
                    // A ship whose design is no longer in ShipsDict is removed, and its progress
                    // is refunded to storage.
                    ConstructionQueue.QueuePendingRemoval(reWork);
                    this.ProductionHere += reWork.productionTowards;
                    if ((double)this.ProductionHere > (double)this.MAX_STORAGE)
                        this.ProductionHere = this.MAX_STORAGE;
                }
                else
                {
                    Ship ship;
                    if (!reWork.isShip || reWork.productionTowards < reWork.Cost)
                    {
                        // A finished troop is created and placed. If no square takes it, the item
                        // stays queued. A placed troop advances its goal by one step.
                        if (reWork.isTroop && (double)reWork.productionTowards >= (double)reWork.Cost)
                        {
                            Troop newTroop = ResourceManager.CreateTroop(reWork.troop, this.Owner);
                            if (AssignTroopToTile(newTroop))
                            {
                                newTroop.SetOwner(this.Owner);                                    
                                if (reWork.Goal != null)
                                {
                                    Goal goal = reWork.Goal;
                                    ++goal.Step;
                                }
                                this.ConstructionQueue.QueuePendingRemoval(reWork);
                            }
                        }
                    }
                    else
                    {
                        // A finished ship is created and loaded from planet stock one unit at a
                        // time, while the planet still has stock and the hold still has room.
                        ship = ResourceManager.CreateShipAt(reWork.sData.Name, this.Owner, this, true);
                        ConstructionQueue.QueuePendingRemoval(reWork);
                        var list = ship.GetMaxGoods().Keys.ToList<string>();
                        foreach (string good in list)
                        {
                            while ((double)this.ResourcesDict[good] > 0.0 && (double)ship.GetCargo()[good] < ship.GetMaxGoods()[good])
                            {
                                this.ResourcesDict[good] = this.ResourcesDict[good] - 1f;
                                ship.AddGood(good, 1);
                            }
                        }
                        if (reWork.sData.Role == "station" || reWork.sData.Role == "platform")
                        {
                            // Stations and platforms sit on rings of four. The ring is
                            // Shipyards.Count / 4, the angle argument is Count * 90, and the
                            // radius is 2500 plus 2500 per ring. Example: 5 existing gives ring 1,
                            // angle 450 and radius 5000. They are then tethered and added to
                            // Shipyards.
                            int ringIndex = (this.Shipyards.Count) / 4;
                            ship.Position = this.Position + HelperFunctions.GeneratePointOnCircle(this.Shipyards.Count * 90, Vector2.Zero, 2500 + 2500 * ringIndex);
                            ship.Center = this.Position + HelperFunctions.GeneratePointOnCircle(this.Shipyards.Count * 90, Vector2.Zero, 2500 + 2500 * ringIndex);
                            ship.TetherToPlanet(this);
                            this.Shipyards.Add(ship.guid, ship);
                        }
                        if (reWork.Goal == null)
                        {
                            // A ship with no goal joins an AI owner's force pool, unless it is a
                            // station or platform. Player ships never join it here.
                            if ((reWork.sData.Role != "station" && reWork.sData.Role != "platform") && this.Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                                this.Owner.ForcePoolAdd(ship);
                        }
                        else if (reWork.Goal.GoalName == "BuildConstructionShip")
                        {
                            // A construction-ship goal gives the ship a deep-space build order,
                            // the construction role and its vanity name.
                            ship.GetAI().OrderDeepSpaceBuild(reWork.Goal);
                            ship.Role = "construction";
                            ship.VanityName = "Construction Ship";
                        }
                        else if (reWork.Goal.GoalName == "BuildDefensiveShips" || reWork.Goal.GoalName == "BuildOffensiveShips" || reWork.Goal.GoalName == "FleetRequisition")
                        {
                            // Fleet-building goals are told the ship is complete, after an AI
                            // owner pools the ship.
                            if (this.Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                                this.Owner.ForcePoolAdd(ship);
                            reWork.Goal.ReportShipComplete(ship);
                        }
                        else
                        {
                            // Any other goal simply advances one step.
                            Goal forCleanUp = reWork.Goal;
                            ++forCleanUp.Step;
                        }
                    }
                }
            }
            // Applies the removals marked during this call.
            this.ConstructionQueue.ApplyPendingRemovals();
        }//end of ApplyProductiontoQueue
       
        public bool queueEmptySent
        {
            // Stored in a static dictionary shared by all planets and guarded by its own lock. A
            // planet with no entry reads as already sent, so no warning fires until its queue has
            // held something at least once.
            get { lock (QueueEmptySentByPlanet) return QueueEmptySentByPlanet.TryGetValue(this, out bool sent) ? sent : true; }
            set { lock (QueueEmptySentByPlanet) QueueEmptySentByPlanet[this] = value; }
        }

        // this is the host's Planet at run time, so the flag is kept here, one per planet.
        private static readonly Dictionary<Planet, bool> QueueEmptySentByPlanet = new Dictionary<Planet, bool>();
    }
}
