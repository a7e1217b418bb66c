/*
 * Re-implements several routines of a base ship type for a derived ship: warp engagement with
 * territory limits and fighter recall, a combat strength estimate, stat setup from modules, upkeep
 * cost, assault shuttle launch, fire-arc and range tests, a status overlay and FTL speed.
 * Base-class fields that the methods need (FTL count and speed, troopsOut, MaxGoodStorageDict and
 * the Jump cue) are reached through Fasterflect getter and setter delegates, built once in static
 * fields and wrapped in private properties, so method bodies read them like ordinary members.
 * InitializeStatus2 fills the totals that GetStrength, GetMaintCost and GetFTLSpeed later read, so
 * it must run first. The three CheckIfInsideFireArc overloads share one bearing calculation and
 * all take weapon reach from modifyRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fasterflect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Ship subclass whose public methods stand in for base-ship routines and read base state
    /// through reflection accessors.
    /// </summary>
    class GremlinShip : Ship
    {
        /// <summary>
        /// Each delegate takes the ship instance as its target and returns the field value boxed as
        /// object, so the properties below must cast it.
        /// </summary>
        private static readonly MemberGetter GetFTLCount = typeof (Ship).DelegateForGetFieldValue("FTLCount");

        private static MemberSetter SetFTLCount =
            typeof (Ship).DelegateForSetFieldValue("FTLCount");

        private static readonly MemberGetter FTLSpeedGet = typeof (Ship).DelegateForGetFieldValue("FTLSpeed");

        private static MemberSetter SetFTLSpeed = typeof (Ship).DelegateForSetFieldValue("FTLSpeed");

        /// <summary>
        /// Unboxing with (int) needs the base field to really be an int; any other type makes the
        /// getter throw an InvalidCastException.
        /// </summary>
        private int FTLCount
        {
            get { return (int) GetFTLCount(this); }
            set { SetFTLCount(this, value); }
        }

        private float FTLSpeed
        {
            get { return (float) FTLSpeedGet(this); }
            set { SetFTLSpeed(this, value); }
        }

        private bool troopsOut
        {
            get { return (bool) GettroopsOut(this); }
            set { SettroopsOut(this, value); }
        }

        public bool FleetFighters;

        public static readonly MemberGetter GettroopsOut =
            typeof (Ship).DelegateForGetFieldValue("troopsOut");

        public static MemberSetter SettroopsOut = typeof (Ship).DelegateForSetFieldValue("troopsOut");

        /// <summary>
        /// InitializeStatus2 adds to this dictionary with +=, so a key must already be present
        /// before a module storing that good is counted.
        /// </summary>
        private Dictionary<string, float> MaxGoodStorageDict
        {
            get { return (Dictionary<string, float>) GetMaxGoodStorageDict(this); }
            set { SetMaxGoodStorageDict(this, value); }
        }

        public static readonly MemberGetter GetMaxGoodStorageDict =
            typeof (Ship).DelegateForGetFieldValue("MaxGoodStorageDict");

        public static MemberSetter SetMaxGoodStorageDict =
            typeof (Ship).DelegateForSetFieldValue("MaxGoodStorageDict");

        /// <summary>
        /// The owning empire's own warp-start cue wins when set. Otherwise the cue is chosen by
        /// size: Size 40 gives the small cue, 351 the large one, and 60 or 350 fall to
        /// "sd_warp_start_02" because both bounds are strict.
        /// </summary>
        private string GetStartWarpCue()
        {
            if (loyalty.data.WarpStart != null)
                return loyalty.data.WarpStart;
            if (Size < 60)
                return "sd_warp_start_small";
            if (Size > 350)
                return "sd_warp_start_large";
            return "sd_warp_start_02";
        }

        /// <summary>
        /// Runs the checks in order (territory limit, spooling guard, fighter recall, drive
        /// capability, power) and returns at the first one that blocks. When all pass, it plays the
        /// start cue and sets isSpooling, so a later call returns at once until spooling is cleared
        /// elsewhere.
        /// </summary>
        public void EngageStarDrive2()
        {
            // The territory limit applies only while GremlinAI.WarpRestriction is on, the ship is
            // not already inhibited and debug mode is off. It blocks jumps that start outside the
            // owner's borders in a system that is either unowned (when neutral space is
            // restricted) or owned by empires that give the ship's owner no open-borders treaty.
            if (GremlinAI.WarpRestriction && !Inhibited && !universeScreen.Debug)
            {
                SolarSystem system = GetSystem();
                if (!inborders && system != null)
                {
                    int ownerCount = system.OwnerList.Count();
                    if (ownerCount == 0 && GremlinAI.WarpRestrictionInNeutral)
                    {
                        Inhibited = true;
                        InhibitedTimer = 10f;
                        return;
                    }
                    Empire openBordersEmpire =
                        system.OwnerList.Where(empire => empire.GetRelations()[loyalty].Treaty_OpenBorders)
                            .FirstOrDefault();
                    // With ownerCount 0 and the neutral limit off, this test fails and the jump
                    // goes ahead. With one or more owners and no open-borders treaty, the ship is
                    // inhibited for 10 timer units.
                    if (openBordersEmpire == null && ownerCount > 0)
                    {
                        Inhibited = true;
                        InhibitedTimer = 10f;
                        return;
                    }
                }
            }
            // Returning here while already spooling stops the jump timer and start cue from being
            // reset on every call.
            if (isSpooling)
                return;
            if (RecallFightersBeforeFTL && GetHangars().Count > 0)
            {
                bool fightersOut = false;
                // Recall is considered only when the move target is more than 7500 units away;
                // shorter hops leave fighters where they are.
                float distance = Vector2.Distance(Center, GetAI().MovePosition);
                {
                    // workingSpeed starts at twice the carrier's speed and drops to the speed of
                    // the slowest launched hangar ship looked at. Ships beyond sensor range still
                    // lower it, because their speed is read before the range test.
                    float workingSpeed = speed*2f;
                    if (distance > 7500f)
                    {
                        fightersOut = true;
                        // The loop ends with fightersOut true only when it reaches a live, working
                        // hangar ship within sensor range, then breaks. Supply bays, empty bays,
                        // distant ships and disabled or dying ships each clear the flag and move
                        // on, so if the last hangar is skipped the result is false.
                        foreach (var slot in GetHangars())
                        {
                            if (slot.IsSupplyBay)
                            {
                                fightersOut = false;
                                continue;
                            }
                            if (slot.GetHangarShip() == null)
                            {
                                fightersOut = false;
                                continue;
                            }
                            Ship hangarShip = slot.GetHangarShip();
                            if (hangarShip.speed < workingSpeed)
                            {
                                workingSpeed = hangarShip.speed;
                            }
                            float dist = Vector2.Distance(hangarShip.Center, Center);
                            if (dist > SensorRange)
                            {
                                fightersOut = false;
                                continue;
                            }
                            if (hangarShip.disabled || hangarShip.dying || hangarShip.EnginesKnockedOut)
                            {
                                fightersOut = false;
                                // A disabled, dying or engine-less hangar ship gets a 10-unit
                                // scuttle timer, but only if no timer is running yet.
                                if (slot.GetHangarShip().ScuttleTimer == 0)
                                {
                                    slot.GetHangarShip().ScuttleTimer = 10f;
                                }
                                continue;
                            }
                            fightersOut = true;
                            break;
                        }
                    }
                    // While recovery is unfinished the jump is deferred and the carrier slows
                    // down. For example, own speed 400 and slowest fighter 300 gives 800 > 300, so
                    // speed becomes 75. The next call tries again.
                    if (fightersOut)
                    {
                        RecoverAssaultShips();
                        RecoverFighters();
                        if (!DoneRecovering())
                        {
                            if (speed*2f > workingSpeed)
                            {
                                speed = workingSpeed*0.25f;
                            }
                            return;
                        }
                    }
                }
            }
            // A ship without a warp drive may only "jump" by afterburner, and only if that is
            // faster than its sublight speed. A warp-capable ship bails out while its afterburner
            // is on.
            if (!IsWarpCapable)
            {
                if (engineState == MoveState.Warp)
                    return;
                if (GetAfterBurnerSpeed() <= GetSTLSpeed())
                    return;
            }
            else if (engineState == MoveState.AfterBurner)
                return;
            // Spooling needs more than 10% of stored power; the +0.01 keeps the division defined
            // when PowerStoreMax is 0. For example, 50 out of 400 gives 0.125 and passes.
            if ((engineState == MoveState.Warp || engineState == MoveState.Sublight) && !isSpooling)
                if (PowerCurrent/(PowerStoreMax + 0.01f) > 0.1f)
                {
                    // The cue plays only if none of the three stock start cues is already
                    // sounding, the camera is within 100000 units, and the ship's own Jump cue is
                    // not playing. This avoids stacking the same sound.
                    if (!AudioManager.GetCue("sd_warp_start_large").IsPlaying &&
                        !AudioManager.GetCue("sd_warp_start_small").IsPlaying &&
                        !AudioManager.GetCue("sd_warp_start_02").IsPlaying &&
                        Vector2.Distance(Center,
                            new Vector2(universeScreen.camPos.X, universeScreen.camPos.Y)) < 100000f)
                        if (Jump == null || Jump != null && !Jump.IsPlaying)
                        {
                            // The cue is positioned with the ship's listener and emitter before
                            // Play, so it is heard in 3D.
                            Jump = AudioManager.GetCue(GetStartWarpCue());
                            Jump.Apply3D(audioListener, emitter);
                            Jump.Play();
                        }
                    // Spooling starts and the jump timer resets even when no sound was played.
                    isSpooling = true;
                    ResetJumpTimer();
                }
        }

        /// <summary>
        /// Counts only modules that are not dummies and are powered and active. Offense comes from
        /// weapon damage rates and launched craft; defense comes from shields and health spread
        /// over the module count and is capped at offense.
        /// </summary>
        public float GetStrength()
        {
            float offense = 0f;
            float defense = 0f;
            int modules = ModuleSlotList.Count;
            bool hasHangarModule = false;
            bool hasWeaponModule = false;
            foreach (ModuleSlot slot in ModuleSlotList)
            {
                if (!slot.module.isDummy && slot.module.Powered && slot.module.Active)
                {
                    ShipModule module = slot.module;
                    // Projectile damage per second is DamageAmount / fireDelay, and explosive
                    // weapons count 75% of it. For example, 20 damage every 0.5 s gives 40, or 30
                    // if explosive. Beams are rated at a flat DamageAmount × 18.
                    if (module.InstalledWeapon != null)
                    {
                        hasWeaponModule = true;
                        float basepower = 0f;
                        Weapon w = module.InstalledWeapon;
                        if (!w.explodes)
                            basepower += (!w.isBeam)
                                ? w.DamageAmount*(1f/w.fireDelay)
                                : w.DamageAmount*18f;
                        else
                        {
                            basepower += w.DamageAmount*(1f/w.fireDelay)*0.75f;
                        }
                        // Point defense with some power, and any weapon under 1000 range, is
                        // divided by 2 plus 0.01 per unit of range short of 1000. Range 600 gives
                        // a divisor of 6, so 40 becomes about 6.67; a point-defense weapon with
                        // range 1000 or more is just halved.
                        if ((basepower > 0f && w.TruePD) || w.Range < 1000f)
                        {
                            float pdpenalty = 0f;
                            if (w.Range < 1000f)
                            {
                                pdpenalty = (1000f - w.Range)*0.01f;
                            }
                            basepower /= 2f + pdpenalty;
                        }
                        // EMP adds 20% of its per-second rate, applied after the point-defense
                        // division, so it is never penalised by it.
                        if (w.EMPDamage > 0f)
                        {
                            basepower += w.EMPDamage*(1f/w.fireDelay)*0.2f;
                        }
                        offense += basepower;
                    }
                    // Only combat hangars count: the launched design's BaseStrength is added, or a
                    // flat 300 when the UID is not in ShipsDict.
                    if (module.hangarShipUID != null && (!module.IsSupplyBay && !module.IsTroopBay))
                    {
                        hasHangarModule = true;
                        Ship hangarship = new Ship();
                        ResourceManager.ShipsDict.TryGetValue(module.hangarShipUID, out hangarship);
                        if (hangarship != null)
                        {
                            offense += hangarship.BaseStrength;
                        }
                        else
                        {
                            offense += 300f;
                        }
                    }
                    // Both defense terms are divided by the total slot count. For example, with
                    // 100 slots, an armor module with 200 health and XSIZE 2 adds 200 × 2 / 400 =
                    // 1.
                    defense += module.shield_power*((module.shield_radius*0.05f)/modules);
                    defense += module.Health*(((module.ModuleType == ShipModuleType.Armor) ? module.XSIZE : 1f)/((modules)*4));
                }
            }
            // A ship with no weapons or combat hangars has offense 0, which with the cap below
            // makes the whole result 0.
            if (!hasHangarModule && !hasWeaponModule)
                offense = 0;
            // Capping defense at offense means the strength is never more than twice the offense.
            if (defense > offense)
                defense = offense;
            return offense + defense;
        }

        /// <summary>
        /// Clears the running totals, picks which troop types to crew with, then adds up every
        /// slot's module stats. Speed, rotation and the full health and shield values are set from
        /// those totals at the end.
        /// </summary>
        public void InitializeStatus2()
        {
            // Mass is seeded from the Size value held before this call; Size is cleared just below
            // and recounted one per slot.
            Mass = 0f;
            Mass += Size;
            Thrust = 0f;
            PowerStoreMax = 0f;
            PowerFlowMax = 0f;
            PowerDraw = 0f;
            shield_max = 0f;
            shield_power = 0f;
            armor_max = 0f;
            CrewRequired = 0;
            CrewSupplied = 0;
            WarpMassCapacity = 0f;
            Size = 0;
            number_alive_modules = 0;
            velocityMaximum = 0f;
            speed = 0f;
            SensorRange = 0f;
            OrdinanceMax = 0f;
            OrdAddedPerSecond = 0f;
            rotationRadiansPerSecond = 0f;
            Health = 0f;
            TroopCapacity = 0;
            MechanicalBoardingDefense = 0f;
            TroopBoardingDefense = 0f;
            string possibletroop = "Wyvern";
            string possibletank = "Wyvern";
            string softtarget = "Wyvern";
            if (loyalty != null)
            {
                // When the owner has any troop type enabled, the choices are: the highest soft
                // attack as the regular troop, the highest hard attack as the tank, and the lowest
                // soft attack as the soft target.
                if (loyalty.GetTrDict().Where(value => value.Value).Count() > 0)
                {
                    possibletroop =
                        ResourceManager.TroopsDict.Where(troop => loyalty.GetTrDict()[troop.Key])
                            .OrderByDescending(strength => strength.Value.SoftAttack)
                            .First()
                            .Key;
                    possibletank =
                        ResourceManager.TroopsDict.Where(troop => loyalty.GetTrDict()[troop.Key])
                            .OrderByDescending(strength => strength.Value.HardAttack)
                            .First()
                            .Key;
                    softtarget = ResourceManager.TroopsDict.Where(troop => loyalty.GetTrDict()[troop.Key])
                            .OrderBy(strength => strength.Value.SoftAttack)
                            .First()
                            .Key;
                    // If the strongest and weakest soft attacker are the same type (for example,
                    // only one type is enabled), the regular troop is replaced by the tank pick.
                    if (possibletroop == softtarget)
                    {
                        possibletroop = possibletank;
                    }
                }
            }
            foreach (ModuleSlot slot in ModuleSlotList)
            {
                // Internal slots are counted both as total and as alive; GetMaintCost compares the
                // two to scale upkeep for damage.
                if (slot.Restrictions == Restrictions.I)
                {
                    number_Internal_modules += 1f;
                    number_Alive_Internal_modules += 1f;
                }
                if (slot.module.ModuleType == ShipModuleType.Colony)
                {
                    isColonyShip = true;
                }
                // Only goods found in GoodsDict and not marked IsCargo add to the per-good storage
                // limits.
                if (slot.module.ResourceStorageAmount > 0f &&
                    ResourceManager.GoodsDict.ContainsKey(slot.module.ResourceStored) &&
                    (!ResourceManager.GoodsDict[slot.module.ResourceStored].IsCargo))
                {
                    MaxGoodStorageDict[slot.module.ResourceStored] += slot.module.ResourceStorageAmount;
                }
                for (int i = 0; i < slot.module.TroopsSupplied; i++)
                {
                    // The troop-bay count is taken over the whole ship and recomputed for each
                    // troop supplied.
                    int hangarbays = ModuleSlotList.Where(hangarbay => hangarbay.module.IsTroopBay).Count();
                    if (hangarbays < TroopList.Count())
                    {
                        if (TroopList.Where(trooptype => trooptype.Name == possibletank).Count() <= hangarbays/2)
                        {
                            TroopList.Add(ResourceManager.CreateTroop(ResourceManager.TroopsDict[possibletank], loyalty));
                            
                        }
                        else
                        {
                            TroopList.Add(ResourceManager.CreateTroop(ResourceManager.TroopsDict[possibletroop], loyalty));
                        }
                    }
                    else
                    {
                        TroopList.Add(
                            ResourceManager.CreateTroop(ResourceManager.TroopsDict[softtarget], loyalty));
                    }
                }
                // Sensor range is the best single module's range, not a sum.
                if (slot.module.SensorRange > SensorRange)
                {
                    SensorRange = slot.module.SensorRange;
                }
                TroopCapacity += slot.module.TroopCapacity;
                MechanicalBoardingDefense += slot.module.MechanicalBoardingDefense;
                if (MechanicalBoardingDefense < 1f)
                {
                    MechanicalBoardingDefense = 1f;
                }
                // Hangar slots copy their SlotOptions into hangarShipUID; GetStrength uses that
                // UID to look up the launched design.
                if (slot.module.ModuleType == ShipModuleType.Hangar)
                {
                    slot.module.hangarShipUID = slot.SlotOptions;
                    if (slot.module.IsTroopBay)
                        HasTroopBay = true;
                }
                mass += slot.module.Mass;
                WarpMassCapacity += slot.module.WarpMassCapacity;
                Thrust += slot.module.thrust;
                PowerStoreMax += slot.module.PowerStoreMax;
                if (loyalty != null)
                {
                    // Power store modules get the owner's fuel cell bonus on top of their base:
                    // 100 base with a 0.2 modifier gives 120 capacity.
                    if (slot.module.ModuleType == ShipModuleType.PowerStore)
                        PowerStoreMax += loyalty.data.FuelCellModifier*slot.module.PowerStoreMax;
                }
                PowerCurrent += slot.module.PowerStoreMax;
                PowerFlowMax += slot.module.PowerFlowMax;
                shield_max += slot.module.shield_power_max;
                // Shields and stored power start full, from the same per-module maximums.
                shield_power += slot.module.shield_power_max;
                if (slot.module.ModuleType == ShipModuleType.Armor)
                {
                    armor_max += slot.module.HealthMax;
                }
                Size += 1;
                number_alive_modules += 1;
                CargoSpace_Max += slot.module.Cargo_Capacity;
                OrdinanceMax += slot.module.OrdinanceCapacity;
                Ordinance += slot.module.OrdinanceCapacity;
                PowerDraw += slot.module.PowerDraw;
                Health += slot.module.HealthMax;
            }
            // Each carried troop is bound to this ship and its owner, and its strength adds to
            // troop boarding defense.
            foreach (Troop t in TroopList)
            {
                t.SetOwner(loyalty);
                t.SetShip(this);
                TroopBoardingDefense += t.Strength;
            }

            // TroopList.Count()/10 is integer division: fewer than 10 troops multiply by 1, and
            // 10–19 troops by 2.
            MechanicalBoardingDefense *= 1 + (TroopList.Count()/10);
            if (MechanicalBoardingDefense < 1f)
            {
                MechanicalBoardingDefense = 1f;
            }
            HealthMax = Health;
            // Speed is thrust divided by mass, and turn rate is that speed divided by the slot
            // count. For example, thrust 5000 and mass 250 give 20, and 40 slots give 0.5 rad/s.
            // Both are float divisions, so Size 0 yields infinity or NaN rather than an exception.
            velocityMaximum = Thrust/mass;
            speed = velocityMaximum;
            rotationRadiansPerSecond = speed/Size;
            ShipMass = mass;
            shield_power = shield_max;
        }

        /// <summary>
        /// Ships with no role, the "Remnant" style, no owner data or the owner's prototype cost
        /// nothing. Other ships take a per-role base cost, which may then be raised by the optional
        /// maintenance multiplier.
        /// </summary>
        public float GetMaintCost()
        {
            float cost = 0f;
            if (Role == null || GetShipData().ShipStyle == "Remnant" || loyalty == null || loyalty.data == null ||
                loyalty.data.PrototypeShip == Name)
                return 0f;
            if (Name == "Subspace Projector")
                return !loyalty.isFaction && loyalty.data.Privatization ? 0.1f : 0.2f;
            switch (Role)
            {
                case "freighter":
                    // Size/50 is integer division. Sizes 0–49 cost 0.2, 50–99 cost 0.3 and 100–249
                    // cost 0.4. From 250 up the cost is the whole quotient, so 300 costs 6.
                    switch (Size/50)
                    {
                        case 0:
                            cost = 0.2f;
                            break;
                        case 1:
                            cost = 0.3f;
                            break;
                        case 2:
                        case 3:
                        case 4:
                            cost = 0.4f;
                            break;
                        default:
                            cost = Size/50;
                            break;
                    }
                    // Under privatization, a non-faction freighter with fewer weapons than 10% of
                    // its size pays half. For example, Size 120 with 5 weapons (under 12) goes
                    // from 0.4 to 0.2.
                    if (loyalty != null && !loyalty.isFaction && loyalty.data.Privatization &&
                        (Weapons.Count() < Size*0.1f)) cost *= 0.5f;
                    break;
                case "platform":
                    cost = loyalty != null && !loyalty.isFaction && loyalty.data.Privatization ? 0.1f : 0.2f;
                    break;
                case "fighter":
                    // Small craft carried by a mothership cost nothing; the stand-alone cost
                    // applies only without one.
                    cost = Mothership != null ? 0f : 0.2f;
                    break;
                case "corvette":
                    cost = Mothership != null ? 0f : 0.35f;
                    break;
                case "scout":
                    cost = Mothership != null ? 0f : 0.1f;
                    break;
                case "frigate":
                    cost = Mothership != null ? 0f : 1f;
                    break;
                case "cruiser":
                    cost = 2.5f;
                    break;
                case "carrier":
                    cost = 4f;
                    break;
                case "capital":
                    cost = 6f;
                    break;
                case "station":
                    cost = 6f;
                    // A tethered "Shipyard" is multiplied by the number of shipyards at its tether
                    // beyond the ShipYardExploit setting. With a setting of 2 and 4 shipyards, 6
                    // becomes 12.
                    if (Name == "Shipyard" && IsTethered())
                    {
                        if (
                            GetTether().Shipyards.Where(shipyard => shipyard.Value.Name == "Shipyard").Count() >
                            Properties.Settings.Default.ShipYardExploit)
                            cost *=
                                GetTether()
                                    .Shipyards.Where(shipyard => shipyard.Value.Name == "Shipyard")
                                    .Count() - Properties.Settings.Default.ShipYardExploit;
                    }
                    break;
                // Any other role returns 0 here, before the multiplier below.
                default:
                    return 0f;
            }
            // The multiplier applies only when the setting is above 1.0. Being cloaked, in
            // borders, in orbit or cloaking outside borders lowers it, decloaking doubles it and
            // internal damage raises it.
            if (Properties.Settings.Default.OptionIncreaseShipMaintenance > 1.0M)
            {
                var modifier = (float) Properties.Settings.Default.OptionIncreaseShipMaintenance;
                if (isCloaked || inborders)
                {
                    modifier *= 0.25f;
                    if (inborders)
                        modifier *= 0.75f;
                    if (GetAI().inOrbit)
                        modifier *= 0.25f;
                }
                if (isCloaking && !isCloaked && !inborders)
                {
                    modifier *= 0.5f;
                }
                if (isDecloaking)
                {
                    modifier *= 2.0f;
                }
                if (number_Alive_Internal_modules < number_Internal_modules)
                {
                    // Example: 10 internal modules with 8 alive gives 2 - 0.8 = 1.2. With every
                    // internal module lost it gives 2, which clamps to 1.5.
                    float damageRatio = 2 - (number_Alive_Internal_modules/number_Internal_modules);
                    if (damageRatio > 1.5f)
                        damageRatio = 1.5f;
                    if (damageRatio < 1f)
                        damageRatio = 1f;
                    modifier *= damageRatio;
                }
                // The floor of 1 means the discounts can only bring upkeep back down to the base
                // cost. For example, setting 3, in borders and in orbit gives 3 × 0.25 × 0.75 ×
                // 0.25 ≈ 0.14, which becomes 1.
                if (modifier < 1f)
                    modifier = 1f;
                cost *= modifier;
            }
            return cost;
        }

        /// <summary>
        /// Launches boarding parties from troop bays that have no ship out and whose hangar timer
        /// has run out. Because the troop count is part of the filter, launching stops as soon as
        /// TroopList is empty.
        /// </summary>
        public void ScrambleAssaultShips()
        {
            // Filtering runs slot by slot as the loop goes, so each slot sees the troops that the
            // launches before it left, and each launch takes the first troop in the list.
            foreach (ModuleSlot item in ModuleSlotList.Where(slot => (slot.module != null && slot.module.ModuleType == ShipModuleType.Hangar && slot.module.IsTroopBay && TroopList.Count > 0 && slot.module.GetHangarShip() == null && slot.module.hangarTimer <= 0.0f)))
            {
                item.module.LaunchBoardingParty(TroopList[0]);
                TroopList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Bearing: Atan2(x, y) with swapped arguments, converted as 180 minus degrees, gives 0 for
        /// a target toward −Y, 90 toward +X, 180 toward +Y and 270 toward −X.
        /// </summary>
        public bool CheckIfInsideFireArc(Weapon w, Vector3 PickedPos)
        {
            Vector2 pos = new Vector2(PickedPos.X, PickedPos.Y);
            float wLeftArcFacing2;
            float wFOF = w.moduleAttachedTo.FieldOfFire/2f;
            Vector2 targetDistance2 = pos - w.Center;
            float targetFacingTan = (float)Math.Atan2(targetDistance2.X, targetDistance2.Y);
            wLeftArcFacing2 = 180f - MathHelper.ToDegrees(targetFacingTan);
            // Weapon facing is the module facing plus the ship's rotation, wrapped by a single
            // subtraction of 360.
            float wFacing = w.moduleAttachedTo.facing + MathHelper.ToDegrees(Rotation);
            if (wFacing > 360f)
                wFacing = wFacing - 360f;
            float facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            // If the plain difference is too wide, both angles are moved into the range −180 to
            // 180 and compared again, which handles the wrap at 0/360. For example, bearing 350
            // and facing 10 first differ by 340; after mapping they are −10 and 10, a difference
            // of 20, which is inside a half-arc of 30.
            if (facingDifference > wFOF)
            {
                if (wLeftArcFacing2 > 180f)
                    wLeftArcFacing2 = -1f*(360f - wLeftArcFacing2);
                if (wFacing > 180f)
                    wFacing = -1f*(360f - wFacing);
                facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            }
            // Slip is extra range allowed beyond the weapon's reach. In short-range combat with
            // max weapon range under 2000 and a salvo weapon, it becomes the ship's speed. This
            // overload measures from the ship's Position.
            float slip = 50f;
            if (GetAI().CombatState == CombatState.ShortRange && maxWeaponsRange < 2000f && w.SalvoCount > 0)
            {
                slip = speed;
            }
            if (facingDifference < wFOF &&
                Vector2.Distance(Position, pos) < modifyRange(w) + slip)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Same arc test as the Vector3 overload, but it counts each call in GlobalStats and
        /// measures distance from the weapon's module. Slip is speed times the remaining salvo
        /// time: speed 200 with SalvoTimer 0.5 allows 100.
        /// </summary>
        public bool CheckIfInsideFireArc(Weapon w, Vector2 PickedPos)
        {
            GlobalStats.WeaponArcChecks++;
            float wLeftArcFacing2;
            float wFOF = w.moduleAttachedTo.FieldOfFire/2f;
            Vector2 targetDistance2 = PickedPos - w.Center;
            float targetFacingTan = (float)Math.Atan2(targetDistance2.X, targetDistance2.Y);
            wLeftArcFacing2 = 180f - MathHelper.ToDegrees(targetFacingTan);
            float wFacing = w.moduleAttachedTo.facing + MathHelper.ToDegrees(Rotation);
            if (wFacing > 360f)
                wFacing = wFacing - 360f;
            float facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            if (facingDifference > wFOF)
            {
                if (wLeftArcFacing2 > 180f)
                    wLeftArcFacing2 = -1f*(360f - wLeftArcFacing2);
                if (wFacing > 180f)
                    wFacing = -1f*(360f - wFacing);
                facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            }
            float slip = 50f;
            if (GetAI().CombatState == CombatState.ShortRange && maxWeaponsRange < 2000f && w.SalvoTimer > 0f)
            {
                slip = speed*w.SalvoTimer;
            }
            if (facingDifference < wFOF &&
                Vector2.Distance(w.moduleAttachedTo.Center, PickedPos) < modifyRange(w) + slip)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static form for a given rotation with a fixed slip of 50, so it needs neither the ship's
        /// AI state nor its speed.
        /// </summary>
        public static bool CheckIfInsideFireArc(Weapon w, Vector2 PickedPos, float Rotation)
        {
            float wLeftArcFacing2;
            float wFOF = w.moduleAttachedTo.FieldOfFire/2f;
            Vector2 targetDistance2 = PickedPos - w.Center;
            float targetFacingTan = (float)Math.Atan2(targetDistance2.X, targetDistance2.Y);
            wLeftArcFacing2 = 180f - MathHelper.ToDegrees(targetFacingTan);
            float wFacing = w.moduleAttachedTo.facing + MathHelper.ToDegrees(Rotation);
            if (wFacing > 360f)
                wFacing = wFacing - 360f;
            float facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            if (facingDifference > wFOF)
            {
                if (wLeftArcFacing2 > 180f)
                    wLeftArcFacing2 = -1f*(360f - wLeftArcFacing2);
                if (wFacing > 180f)
                    wFacing = -1f*(360f - wFacing);
                facingDifference = Math.Abs(wLeftArcFacing2 - wFacing);
            }
            if (facingDifference < wFOF &&
                Vector2.Distance(w.moduleAttachedTo.Center, PickedPos) < modifyRange(w) + 50)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each tag the weapon carries adds Range times that tag's empire range bonus. The bonuses
        /// add up rather than compound: range 1000 with Beam 0.1 and Energy 0.2 gives 1300. The
        /// owner's WeaponTags must hold an entry for every tag set on the weapon.
        /// </summary>
        public static float modifyRange(Weapon w)
        {
            float modifier = w.Range;
            if (w.Tag_Beam)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Beam"].Range;
            if (w.Tag_Energy)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Energy"].Range;
            if (w.Tag_Explosive)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Explosive"].Range;
            if (w.Tag_Guided)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Guided"].Range;
            if (w.Tag_Hybrid)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Hybrid"].Range;
            if (w.Tag_Intercept)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Intercept"].Range;
            if (w.Tag_Kinetic)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Kinetic"].Range;
            if (w.Tag_Missile)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Missile"].Range;
            if (w.Tag_Railgun)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Railgun"].Range;
            if (w.Tag_Cannon)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Cannon"].Range;
            if (w.Tag_PD)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["PD"].Range;
            if (w.Tag_SpaceBomb)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Spacebomb"].Range;
            if (w.Tag_BioWeapon)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["BioWeapon"].Range;
            if (w.Tag_Drone)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Drone"].Range;
            if (w.Tag_Subspace)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Subspace"].Range;
            if (w.Tag_Warp)
                modifier += w.Range*w.GetOwner().loyalty.data.WeaponTags["Warp"].Range;
            return modifier;
        }

        public void RenderOverlay(SpriteBatch spriteBatch, Rectangle where, bool ShowModules)
        {
            if (ResourceManager.HullsDict.ContainsKey(GetShipData().Hull))
            {
                // With a selection graphic and modules hidden, the hull picture is drawn shifted 2
                // pixels right, and a shield layer is drawn over it while shields are up.
                if (ResourceManager.HullsDict[GetShipData().Hull].SelectionGraphic != "" && !ShowModules)
                {
                    var destination = where;
                    destination.X = destination.X + 2;
                    spriteBatch.Draw(
                        ResourceManager.TextureDict["SelectionBox Ships/" +
                                                    ResourceManager.HullsDict[GetShipData().Hull].SelectionGraphic],
                        destination, Color.White);
                    if (shield_power > 0f)
                    {
                        // shield_percent scales alpha from 0 to 255; 0.5 gives 127.5, which the
                        // byte cast truncates to 127.
                        var alpha = (float)(255.0*shield_percent);
                        spriteBatch.Draw(
                            ResourceManager.TextureDict["SelectionBox Ships/" +
                                                        ResourceManager.HullsDict[GetShipData().Hull].SelectionGraphic +
                                                        "_shields"], destination,
                            new Color(Color.White, (byte)alpha));
                    }
                }
            }
            // From here on the module grid is drawn, either because modules were asked for or
            // because the hull has no selection graphic.
            if (!ShowModules && ResourceManager.HullsDict[GetShipData().Hull].SelectionGraphic != "") return;
            if (ModuleSlotList.Count == 0) return;
            // Width and height span the slot positions plus one 16-unit cell. AreaSize is the
            // number of cells along the longer side plus one: X from 0 to 160 gives 176, so 12.
            float width =
                ModuleSlotList.OrderBy(slot => slot.Position.X).Last().Position.X -
                ModuleSlotList.OrderBy(slot => slot.Position.X).First().Position.X + 16;
            float height =
                ModuleSlotList.OrderBy(slot => slot.Position.Y).Last().Position.Y -
                ModuleSlotList.OrderBy(slot => slot.Position.Y).First().Position.Y + 16;
            int AreaSize = 0;
            if (width > height)
            {
                AreaSize = (int) width/16 + 1;
            }
            else
            {
                AreaSize = (int) height/16 + 1;
            }
            // where.Width/AreaSize is integer division: width 100 with 12 cells gives 8. The
            // result is capped at 10 pixels per cell.
            float gridSquareSize = where.Width/AreaSize;
            if (gridSquareSize < 2f)
            {
                gridSquareSize = (float) where.Width/AreaSize;
            }
            if (gridSquareSize > 10)
            {
                gridSquareSize = 10f;
            }
            Parallel.ForEach(ModuleSlotList, (moduleSlot, state) =>
            {
                // Each module's XMLPosition is offset by a fixed (264, 264), turned into 16-unit
                // cells and scaled to pixels relative to the centre of where.
                Vector2 ModulePos = moduleSlot.module.XMLPosition - new Vector2(264, 264);
                ModulePos = new Vector2(ModulePos.X/16, ModulePos.Y/16)*gridSquareSize;
                if (Math.Abs(ModulePos.X) > where.Width/2 || Math.Abs(ModulePos.Y) > where.Height/2)
                {
                    gridSquareSize = where.Width/(AreaSize + 10);
                    state.Break();
                }
                else
                    return;
            });
            foreach (ModuleSlot moduleSlot in ModuleSlotList)
            {
                Vector2 ModulePos = moduleSlot.module.XMLPosition - new Vector2(264, 264);
                ModulePos = new Vector2(ModulePos.X/16, ModulePos.Y/16)*gridSquareSize;
                var rect = new Rectangle(where.X + where.Width/2 + (int) ModulePos.X,
                    where.Y + where.Height/2 + (int) ModulePos.Y, (int) gridSquareSize, (int) gridSquareSize);
                Color c = Color.Green;
                // Colour by health fraction: 0.9 and up green, 0.65 and up green-yellow, 0.45 and
                // up yellow, under 0.15 red, and orange-red for the rest. For example, 0.3 is
                // orange-red.
                if (moduleSlot.module.Health/moduleSlot.module.HealthMax >= 0.9f)
                {
                    c = Color.Green;
                }
                else if (moduleSlot.module.Health/moduleSlot.module.HealthMax >= 0.65f)
                {
                    c = Color.GreenYellow;
                }
                else if (moduleSlot.module.Health/moduleSlot.module.HealthMax >= 0.45f)
                {
                    c = Color.Yellow;
                }
                else if (moduleSlot.module.Health/moduleSlot.module.HealthMax < 0.15f)
                {
                    c = (moduleSlot.module.Health/moduleSlot.module.HealthMax > 0.15f || moduleSlot.module.Health <= 0f)
                        ? Color.Red
                        : Color.Red;
                }
                else
                {
                    c = Color.OrangeRed;
                }
                Primitives2D.FillRectangle(spriteBatch, rect, c);
            }
        }

        /// <summary>
        /// Thrust speed is WarpThrust/Mass raised by the empire's FTLModifier. The base class FTL
        /// speed, boosted by FTLBonus and divided by FTLCount, counts only while mass is within
        /// warp capacity. The larger of the two wins. For example, 100000/50 × 1.5 = 3000 against
        /// 20000 × 1.25 / 2 = 12500 returns 12500.
        /// </summary>
        public float GetFTLSpeed()
        {
            float workingfast = WarpThrust/Mass + WarpThrust/Mass*loyalty.data.FTLModifier;
            float ftlspeed;
            if (FTLCount > 0 && Mass <= WarpMassCapacity)
            {
                ftlspeed = (float) (FTLSpeed*(1.0 + loyalty.data.FTLBonus)/FTLCount);
            }
            else
            {
                ftlspeed = 0.0f;
            }
            if (workingfast >= ftlspeed)
            {
                return workingfast;
            }
            else
            {
                return ftlspeed;
            }
        }

        /// <summary>
        /// Accessors for the base class Jump cue, which EngageStarDrive2 reads and replaces. Static
        /// initializers all run before any instance exists, so declaring JumpGetter after the
        /// property does not matter.
        /// </summary>
        private static MemberSetter JumpSetter = typeof (Ship).DelegateForSetFieldValue("Jump");

        private Cue Jump
        {
            get { return (Cue) JumpGetter(this); }
            set { JumpSetter(this, value); }
        }

        private static readonly MemberGetter JumpGetter = typeof (Ship).DelegateForGetFieldValue("Jump");
    }
}
