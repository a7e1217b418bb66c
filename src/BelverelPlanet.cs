/*
 * Runs a colony governor, services ships in orbit and resolves bomb hits for a planet, reading
 * private fields of the base Planet through cached reflection delegates. DoGoverning2 splits the
 * population among farmers, workers and researchers from food and production balances. It then
 * scraps buildings that no longer pay off, moves flat-production buildings to the front of the
 * construction queue and adds at most one building per call from a fixed priority list. For
 * player-owned military colonies with an empty queue it calls RequisitionShip to fill an empty
 * fleet slot. DropBomb2 either drains the shield or kills population and damages a random tile,
 * and clears the owner once population reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game;
using Ship_Game.Gameplay;
using EmpireManager = Ship_Game.EmpireManager;
using Enum = System.Enum;
using Fasterflect;
using Planet = Ship_Game.Planet;
using PlanetGridSquare = Ship_Game.PlanetGridSquare;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using String = System.String;
using StringBuilder = System.Text.StringBuilder;
using BatchRemovalCollection = Ship_Game.BatchRemovalCollection<Ship_Game.QueueItem>;

// ReSharper disable InconsistentlySynchronizedField
// ReSharper disable PossibleNullReferenceException
// ReSharper disable PossibleLossOfFraction
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable UnusedMember.Local

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Hides several Planet members with `new`. Callers holding a plain Planet reference still
    /// reach the base members, and only code typed as BelverelPlanet reaches these.
    /// </summary>
    class BelverelPlanet : Planet
    {
        public static bool TrainAgents = false;
        public static bool StartingRichness = false;

        /// <summary>
        /// Fasterflect builds these getter and setter delegates once, when the type is initialised,
        /// bound by name to fields declared on Planet. Every instance then uses them to reach base
        /// state that is not otherwise accessible here.
        /// </summary>
        static readonly MemberGetter PlusFoodPerColonistGetter =
            typeof(Planet).DelegateForGetFieldValue("PlusFoodPerColonist");

        static readonly MemberGetter Getshield = typeof(Planet).DelegateForGetFieldValue("shield");
        static readonly MemberSetter Setshield = typeof(Planet).DelegateForSetFieldValue("shield");

        static readonly MemberGetter GetTurnsSinceTurnover =
            typeof(Planet).DelegateForGetFieldValue("TurnsSinceTurnover");

        static readonly MemberGetter GetResourcesDict = typeof(Planet).DelegateForGetFieldValue("ResourcesDict");
        static readonly MemberSetter SetResourcesDict = typeof(Planet).DelegateForSetFieldValue("ResourcesDict");

        /// <summary>
        /// Reads and writes go straight to the base Planet's field through the delegates. Code in
        /// this class and in the base therefore work on the same Shield object.
        /// </summary>
        private new Shield shield { get => (Shield)Getshield(this); set => Setshield(this, value); }
        /// <summary>
        /// The cast unboxes the field value, so the underlying field must really be a float. The
        /// same applies to the int cast below.
        /// </summary>
        private float PlusFoodPerColonist => (float)PlusFoodPerColonistGetter(this);
        private int TurnsSinceTurnover => (int)GetTurnsSinceTurnover(this);
        /// <summary>
        /// Returns the base's own dictionary object, not a copy. Changing an entry, as the cargo
        /// transfer in AffectNearbyShips does, changes the planet's stock directly.
        /// </summary>
        private Dictionary<string, float> ResourcesDict { get=> (Dictionary<string, float>)GetResourcesDict(this);
			set => SetResourcesDict(this, value); }


        private bool DetermineIfSelfSufficient()
        {
            // Assumes the whole population farms: population in thousands times per-colonist
            // yield. Flat food is added next, then the percentage bonus applies to the sum.
            // Example: 4000 colonists, Fertility 1, PlusFoodPerColonist 0.5 gives 6. Adding 2 flat
            // gives 8, a 25% bonus gives 10, and consumption 4 leaves 6, so the result is true.
            float food = 1f * this.Population / 1000f * (this.Fertility + this.PlusFoodPerColonist);
            float foodWithFlat = this.FlatFoodAdded + food;
            food = this.FoodPercentAdded * foodWithFlat + foodWithFlat;
            food = food - this.consumption;
            return food > 0f;
        }

        /// <summary>
        /// Scans farmer shares in 0.01 steps and returns the first share whose surplus reaches
        /// desiredSurplus. Example: 2000 colonists, Fertility 1, no bonuses, consumption 1 and
        /// desiredSurplus 0 give food = share*2 - 1, which first reaches 0 near share 0.5.
        /// </summary>
        private new float CalculateFarmerPercentForSurplus(float desiredSurplus)
        {
            float workers = 0f;
            // With zero Fertility no scan runs and 0 is returned, even when PlusFoodPerColonist
            // alone would yield food.
            if (this.Fertility == 0f)
            {
                return 0f;
            }

            // At most 100 passes. Float rounding can leave workers just below 1 after the hundredth
            // step, which allows one more pass.
            do
            {
                workers += 0.01f;
                float food = workers * this.Population / 1000f * (this.Fertility + this.PlusFoodPerColonist);
                float foodWithFlat = this.FlatFoodAdded + food;
                food = this.FoodPercentAdded * foodWithFlat + foodWithFlat;
                food = food - this.consumption;
                if (food >= desiredSurplus)
                {
                    return workers;
                }
            } while (workers < 1f);

            // No share up to the full population reaches the target. The planet is marked as a
            // food importer and half the population is returned as farmers.
            this.fs = GoodState.IMPORT;
            return 0.5f;
        }

        /// <summary>
        /// Moves population from research to work until money after taxes turns positive. Money
        /// after taxes is profit*(1+TaxMod) minus maintenance*(1+MaintMod).
        /// </summary>
        private float AdjustResearchForProfit()
        {
            float colonyProfit = base.EstimateNetWithWorkerPct(this.Owner.data.TaxRate, this.WorkerPercentage,
                this.ResearcherPercentage);
            float moneyAfterTaxes = colonyProfit + this.Owner.data.Traits.TaxMod * colonyProfit -
                         (this.TotalMaintenanceCostsPerTurn +
                          this.TotalMaintenanceCostsPerTurn * this.Owner.data.Traits.MaintMod);
            // Each step is one tenth of the starting research share, so ten steps can move all of
            // it into work. Example: a research share of 0.4 moves 0.04 per step.
            float amountToChange = this.ResearcherPercentage / 10f;
            for (int i = 0; i < 10 && moneyAfterTaxes <= 0f; i++)
            {
                this.WorkerPercentage += amountToChange;
                this.ResearcherPercentage -= amountToChange;
                colonyProfit = base.EstimateNetWithWorkerPct(this.Owner.data.TaxRate, this.WorkerPercentage,
                    this.ResearcherPercentage);
                moneyAfterTaxes = colonyProfit + this.Owner.data.Traits.TaxMod * colonyProfit -
                       (this.TotalMaintenanceCostsPerTurn +
                        this.TotalMaintenanceCostsPerTurn * this.Owner.data.Traits.MaintMod);
            }

            // Taxes are re-estimated with whatever shares the loop left, after the adjustment
            // finishes.
            base.EstimateTaxes(this.Owner.data.TaxRate);
            return moneyAfterTaxes;
        }

        private float AdjustResearchForProfit2()
        {
            // Same adjustment as AdjustResearchForProfit, but at a tax rate of 0.15 or less it
            // returns 0 and changes no shares.
            if (this.Owner.data.TaxRate <= 0.15f)
                return 0;

            float colonyProfit = base.EstimateNetWithWorkerPct(this.Owner.data.TaxRate, this.WorkerPercentage,
                this.ResearcherPercentage);
            float moneyAfterTaxes = colonyProfit + this.Owner.data.Traits.TaxMod * colonyProfit -
                         (this.TotalMaintenanceCostsPerTurn +
                          this.TotalMaintenanceCostsPerTurn * this.Owner.data.Traits.MaintMod);
            float amountToChange = this.ResearcherPercentage / 10f;
            for (int i = 0; i < 10 && moneyAfterTaxes <= 0f; i++)
            {
                this.WorkerPercentage += amountToChange;
                this.ResearcherPercentage -= amountToChange;
                colonyProfit = base.EstimateNetWithWorkerPct(this.Owner.data.TaxRate, this.WorkerPercentage,
                    this.ResearcherPercentage);
                moneyAfterTaxes = colonyProfit + this.Owner.data.Traits.TaxMod * colonyProfit -
                       (this.TotalMaintenanceCostsPerTurn +
                        this.TotalMaintenanceCostsPerTurn * this.Owner.data.Traits.MaintMod);
            }

            base.EstimateTaxes(this.Owner.data.TaxRate);
            return moneyAfterTaxes;
        }

        /// <summary>
        /// Each ship in the system gets two services. Owned ships within 5000 units of a planet
        /// with a shipyard are resupplied and repaired, and then any owned ship may pick up surplus
        /// garrison troops.
        /// </summary>
        private new void AffectNearbyShips()
        {
            for (int i = 0; i < this.system.ShipList.Count; i++)
            {
                Ship ship = this.system.ShipList[i];
                // The resupply and repair branch needs a shipyard on this planet and the owner's
                // ship within 5000 units. The troop pickup below does not depend on either.
                if (ship != null && ship.loyalty == this.Owner && this.HasShipyard &&
                    Vector2.Distance(this.Position, ship.Position) <= 5000f)
                {
                    // Power and ordnance are refilled to maximum at once. Cargo is topped up from
                    // the planet's stock below.
                    ship.PowerCurrent = ship.PowerStoreMax;
                    ship.Ordinance = ship.OrdinanceMax;
                    foreach (KeyValuePair<string, float> item in ship.GetMaxGoods())
                    {
                        if (!(ship.GetCargo()[item.Key] >= item.Value))
                        {
                            // Moves goods one unit per pass and sends a smaller last step when
                            // less than one unit is missing. Example: capacity 10 and cargo 7.5
                            // move 1, then 1, then 0.5. The loop also stops once the planet's
                            // stock is no longer above zero.
                            while (this.ResourcesDict[item.Key] > 0f && ship.GetCargo()[item.Key] < item.Value)
                            {
                                if (item.Value - ship.GetCargo()[item.Key] < 1f)
                                {
                                    this.ResourcesDict[item.Key] -= item.Value - ship.GetCargo()[item.Key];
                                    ship.GetCargo()[item.Key] += item.Value - ship.GetCargo()[item.Key];
                                }
                                else
                                {
                                    this.ResourcesDict[item.Key] -= 1f;
                                    ship.GetCargo()[item.Key] += 1f;
                                }
                            }
                        }
                    }

                    // Repair runs only while the ship is damaged and its LastHitTimer has run out,
                    // so ships still under fire are not repaired here.
                    if (ship.Health < ship.HealthMax && ship.LastHitTimer <= 0f)
                    {
                        // Module order is highest BonusRepairRate first, then modules with a
                        // PowerRadius. Every damaged module is visited and gains 10 health, capped
                        // at its maximum.
                        foreach (ModuleSlot moduleSlot in from slot in ship.ModuleSlotList
                            orderby slot.module.BonusRepairRate descending,
                                slot.module.PowerRadius > 0 descending
                            select slot)
                        {
                            if (moduleSlot.module.Health / moduleSlot.module.HealthMax < 1f)
                            {
                                moduleSlot.module.Health += 10f;
                                if (moduleSlot.module.Health / moduleSlot.module.HealthMax > 1f)
                                {
                                    moduleSlot.module.Health = moduleSlot.module.HealthMax;
                                }
                            }
                        }
                    }
                }

                // These guards decide whether troops may board: the owner's ship, no enemies near,
                // the ship's troops not deployed, and no foreign troops on the planet.
                if (ship.loyalty != this.Owner || ship.GetAI().BadGuysNear)
                {
                    continue;
                }

                if (ship.TroopsOut)
                {
                    continue;
                }

                if (this.TroopsHere.Where(troop => troop.GetOwner() != this.Owner).Count() != 0)
                {
                    continue;
                }

                // Troops leave only while the planet holds more of the owner's troops than the
                // ship already carries. Example: 3 on the planet and 3 aboard means none board.
                if (this.TroopsHere.Where(troop => troop.GetOwner() == this.Owner).Count() <=
                    ship.TroopList.Count)
                {
                    continue;
                }

                if (this.TroopsHere.Where(troop => troop.GetOwner() == this.Owner).Count() <= 0)
                {
                    continue;
                }

                // Walks the tiles in order and takes the first troop of each owner-held tile until
                // the ship's TroopCapacity is reached. The tile's troop list is emptied and the
                // troop is removed from the planet's own list, so it exists only aboard the ship.
                foreach (PlanetGridSquare planetGridSquare in this.TilesList)
                {
                    if (ship.TroopList.Count >= ship.TroopCapacity)
                    {
                        break;
                    }

                    if (planetGridSquare.TroopsHere.Count <= 0 || planetGridSquare.TroopsHere[0].GetOwner() != this.Owner)
                    {
                        continue;
                    }

                    Troop troop = planetGridSquare.TroopsHere[0];
                    ship.TroopList.Add(troop);
                    planetGridSquare.TroopsHere.Clear();
                    this.TroopsHere.Remove(troop);
                }
            }
        }

        public void DoGoverning2()
        {
            // For owners other than the player, every building with combat strength and upkeep has
            // its maintenance set to zero on each call.
            if (this.Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
            {
                foreach (Building item in
                    from building in this.BuildingList
                    where building.CombatStrength > 0 && building.Maintenance > 0f
                    select building)
                {
                    item.Maintenance = 0f;
                }
            }

    #region Governer!!!
            try
            {
                // Colony-type planets are left to manual control, and none of the governor steps
                // below run for them.
                if (this.colonyType == ColonyType.Colony)
                    return;

                // True while the owner has a tech that is discovered but not yet unlocked. The
                // scrapping step and the research-building step both depend on it.
                bool techLeftToResearch =
                    (from tech in this.Owner.GetTDict().Values
                        where !tech.Unlocked && tech.Discovered
                        select tech).Any<TechEntry>();
                // All three shares start at zero, and each branch below sets only the shares it
                // uses. Any share a branch leaves alone stays at zero.
                this.FarmerPercentage = 0f;
                this.WorkerPercentage = 0f;
                this.ResearcherPercentage = 0f;
                // Cybernetic owners eat production rather than food. flatProduction is after bonuses
                // and tax, fullWorkerProduction is the output if the whole population worked, and
                // the worker share aims to cover consumption plus 2.
                if (this.Owner.data.Traits.Cybernetic > 0)
                {
                    float flatProduction = this.PlusFlatProductionPerTurn + this.PlusFlatProductionPerTurn * this.ProductionPercentAdded;
                    flatProduction = flatProduction + flatProduction * this.Owner.data.Traits.ProductionMod;
                    flatProduction = flatProduction - flatProduction * this.Owner.data.TaxRate;
                    float fullWorkerProduction = this.Population / 1000f * (this.MineralRichness + this.PlusProductionPerColonist);
                    fullWorkerProduction = fullWorkerProduction + fullWorkerProduction * this.ProductionPercentAdded;
                    fullWorkerProduction = fullWorkerProduction + fullWorkerProduction * this.Owner.data.Traits.ProductionMod;
                    fullWorkerProduction = fullWorkerProduction - fullWorkerProduction * this.Owner.data.TaxRate;
                    // Example: consumption 5, flat production 1 and full-worker production 8 give
                    // (5-1+2)/8 = 0.75. The next steps raise this to 0.875 and leave 0.125 for
                    // research. If full-worker production is 0, the division gives infinity or
                    // NaN, and both lead to all workers.
                    this.WorkerPercentage = (this.consumption - flatProduction + 2f) / fullWorkerProduction;
                    if (this.WorkerPercentage > 1f || float.IsNaN(this.WorkerPercentage) ||
                        this.Owner.ResearchTopic == "")
                    {
                        this.WorkerPercentage = 1f;
                    }
                    else
                    {
                        if (this.WorkerPercentage < 0f)
                        {
                            this.WorkerPercentage = 0f;
                        }

                        // Moves half of the remaining population into work on top of the
                        // break-even share, then gives the rest to research.
                        this.WorkerPercentage += (1f - this.WorkerPercentage) / 2f;
                        this.ResearcherPercentage = 1f - this.WorkerPercentage;
                    }

                    // Uses the shares just set. Below 5 net production the planet imports
                    // production.
                    this.NetProductionPerTurn = flatProduction - this.consumption + fullWorkerProduction * this.WorkerPercentage;
                    this.ps = this.NetProductionPerTurn < 5f ? GoodState.IMPORT : GoodState.EXPORT;
                    // A planet that produces almost nothing calls ApplyStoredProduction when the
                    // queue has work, the owner holds more than 500 money and storage is over 40%
                    // full.
                    if ((double) this.NetProductionPerTurn < 1.0 && this.ConstructionQueue.Count > 0 &&
                        (double) this.Owner.Money > 500.0 && (double) this.ProductionHere / MAX_STORAGE > 0.4)
                    {
                        ApplyStoredProduction();
                    }
                }
                else
                {
                    // Flat food with its percentage bonus, and the food the whole population would
                    // grow if every colonist farmed.
                    float flatFood = this.FlatFoodAdded + this.FlatFoodAdded * this.FoodPercentAdded;
                    float fullFarmerFood = this.Population / 1000f * (this.Fertility + this.PlusFoodPerColonist);
                    // The break-even farmer share exactly covers consumption. It is NaN only for
                    // 0/0, and plus or minus infinity when there is no per-colonist food but the
                    // flat food falls short of or exceeds consumption.
                    float breakEvenFarmers = (this.consumption - flatFood) / fullFarmerFood;
                    if (this.colonyType == ColonyType.Core || this.colonyType == ColonyType.Military ||
                        this.colonyType == ColonyType.Agricultural ||
                        this.Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                    {
                        // These colony types, and every colony not owned by the player, export a
                        // good once its store is more than a quarter full and import it otherwise.
                        this.fs = ((double) this.FoodHere / MAX_STORAGE > 0.25
                            ? GoodState.EXPORT
                            : GoodState.IMPORT);
                        this.ps = ((double) this.ProductionHere / MAX_STORAGE > 0.25
                            ? GoodState.EXPORT
                            : GoodState.IMPORT);
                        // When the break-even share is NaN, the planet has no per-colonist food
                        // and its flat food exactly meets consumption. No farmers are set, and the
                        // population goes to work, or is split evenly with research when a topic
                        // is set.
                        if (float.IsNaN(breakEvenFarmers) && this.Owner.ResearchTopic == "")
                        {
                            this.WorkerPercentage = 1f;
                        }
                        else if (float.IsNaN(breakEvenFarmers))
                        {
                            this.WorkerPercentage = 0.5f;
                            this.ResearcherPercentage = 0.5f;
                        }
                        else if ((double) this.FoodHere / MAX_STORAGE < 0.25)
                        {
                            // Below a quarter of storage, the whole population farms and the
                            // worker and research shares stay at zero.
                            this.FarmerPercentage = 1f;
                        }
                        else
                        {
                            // Farms more as storage empties. Example: storage 60% full and
                            // break-even 0.3 give 1 - 0.6 + 0.3 = 0.7, which is then clamped to
                            // between 0 and 1.
                            this.FarmerPercentage = 1f - this.FoodHere / MAX_STORAGE + breakEvenFarmers;
                            if (this.FarmerPercentage > 1f)
                            {
                                this.FarmerPercentage = 1f;
                            }

                            if (this.FarmerPercentage < 0f)
                            {
                                this.FarmerPercentage = 0f;
                            }

                            if (this.Owner.ResearchTopic == "")
                            {
                                this.WorkerPercentage = 1f - this.FarmerPercentage;
                            }
                            else if (this.Owner.data.TaxRate < 0.2 && this.ConstructionQueue.Count == 0)
                            {
                                this.ResearcherPercentage = 1f - this.FarmerPercentage;
                            }
                            else
                            {
                                this.WorkerPercentage = (1f - this.FarmerPercentage) / 2f;
                                this.ResearcherPercentage =
                                    1f - this.FarmerPercentage - this.WorkerPercentage;
                            }
                        }
                    }
                    else if (this.colonyType == ColonyType.Research &&
                             this.Owner.ResearchTopic != "")
                    {
                        this.fs = GoodState.IMPORT;
                        // Production is exported only when less than 20 units of storage space
                        // remain free.
                        this.ps = this.MAX_STORAGE - this.ProductionHere < 20f
                            ? GoodState.EXPORT
                            : GoodState.IMPORT;
                        this.ResearcherPercentage = 1f;
                        // Research colonies farm only when consumption exceeds stored food, and
                        // then only at the clamped break-even share. A Research colony whose owner
                        // has no research topic falls through to the worker branch below.
                        if (this.consumption > this.FoodHere && !float.IsNaN(breakEvenFarmers))
                        {
                            this.FarmerPercentage = breakEvenFarmers;
                            if (this.FarmerPercentage > 1f)
                            {
                                this.FarmerPercentage = 1f;
                            }

                            if (this.FarmerPercentage < 0f)
                            {
                                this.FarmerPercentage = 0f;
                            }

                            this.ResearcherPercentage = 1f - this.FarmerPercentage;
                        }
                    }
                    else
                    {
                        this.fs = GoodState.IMPORT;
                        // Every other colony type works full time and exports production once more
                        // than 20 units are stored.
                        this.ps = (double) this.ProductionHere > 20.0 ? GoodState.EXPORT : GoodState.IMPORT;
                        this.WorkerPercentage = 1f;
                        if (this.consumption > this.FoodHere && !float.IsNaN(breakEvenFarmers))
                        {
                            this.FarmerPercentage = breakEvenFarmers;
                            if (this.FarmerPercentage > 1f)
                            {
                                this.FarmerPercentage = 1f;
                            }

                            if (this.FarmerPercentage < 0f)
                            {
                                this.FarmerPercentage = 0f;
                            }

                            this.WorkerPercentage = 1f - this.FarmerPercentage;
                        }
                    }
                }

                // Iterates over a copy of BuildingList, so the list itself can change while
                // buildings are scrapped.
                foreach (Building building in this.BuildingList.ToList<Building>())
                {
                    // Terraformers with upkeep go once Fertility reaches 1. Food buildings go on
                    // cybernetic planets. Population buildings with upkeep go above 75% of maximum
                    // population. Research buildings with upkeep go once nothing is left to
                    // research.
                    if (building.PlusTerraformPoints > 0f && building.Maintenance > 0f && this.Fertility >= 1f)
                    {
                        this.ScrapBuilding(building);
                    }

                    if (this.Owner.data.Traits.Cybernetic > 0 &&
                        ((double) building.PlusFlatFoodAmount > 0.0 || (double) building.PlusFoodPerColonist > 0.0))
                    {
                        this.ScrapBuilding(building);
                    }

                    if ((double) building.PlusFlatPopulation > 0.0 && building.Maintenance > 0f &&
                        (double) this.Population / (this.MaxPopulation + this.MaxPopBonus) > 0.75)
                    {
                        this.ScrapBuilding(building);
                    }

                    if (!techLeftToResearch && (double) building.PlusResearchPerColonist > 0.0 && building.Maintenance > 0f)
                    {
                        this.ScrapBuilding(building);
                    }
                }

                // Set once any item that is not a flat-production building has been seen ahead of
                // the first one.
                bool otherItemFirst = false;

                foreach (QueueItem queueItem1 in this.ConstructionQueue)
                {
                    if (queueItem1.isBuilding && (double) queueItem1.Building.PlusFlatProductionAmount > 0.0)
                    {
                        // The first flat-production building already leads the queue when nothing
                        // else came before it, so the order is kept.
                        if (!otherItemFirst)
                            break;
                        // Rebuilds the queue with every flat-production building first, in their
                        // old relative order, followed by the rest, and renumbers them from 0.
                        // Example: [Ship A, Mine B, Farm C, Mine D] becomes [B, D, A, C] numbered
                        // 0 to 3.
                        BatchRemovalCollection queueItemList1 = new BatchRemovalCollection();
                        List<QueueItem> queueItemList2 = new List<QueueItem>();
                        int num6 = 0;
                        foreach (QueueItem queueItem2 in this.ConstructionQueue)
                        {
                            if (queueItem2.isBuilding && (double) queueItem2.Building.PlusFlatProductionAmount > 0)
                            {
                                queueItem2.QueueNumber = num6++;
                                queueItemList1.Add(queueItem2);
                            }
                            else
                                queueItemList2.Add(queueItem2);
                        }

                        foreach (QueueItem queueItem2 in queueItemList2)
                        {
                            queueItem2.QueueNumber = num6++;
                            queueItemList1.Add(queueItem2);
                        }

                        this.ConstructionQueue = queueItemList1;
                        // Breaking here ends the scan of the old queue right after the field has
                        // been replaced by the new one.
                        break;
                    }
                    else
                        otherItemFirst = true;
                }

                // While a flat-production building is being built, all colonists work and
                // production is imported. Stored production is used when the owner holds over 350
                // money.
                if (this.ConstructionQueue.Count > 0 && this.ConstructionQueue[0].isBuilding &&
                    (double) this.ConstructionQueue[0].Building.PlusFlatProductionAmount > 0.0)
                {
                    this.FarmerPercentage = 0f;
                    this.ResearcherPercentage = 0f;
                    this.WorkerPercentage = 1f;
                    this.ps = GoodState.IMPORT;
                    if ((double) this.Owner.Money > 350.0)
                        this.ApplyStoredProduction();
                    
                }

                // For colonies not owned by the player, a fully paid troop item at the head of the
                // queue is turned into a troop on this planet here.
                if (this.ConstructionQueue.Count > 0 && this.ConstructionQueue[0].isTroop &&
                    (double) this.ConstructionQueue[0].productionTowards >=
                    (double) this.ConstructionQueue[0].Cost && this.Owner != EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                {
                    Troop troop = ResourceManager.CreateTroop(this.ConstructionQueue[0].troop, this.Owner);
                    // If a tile is found, the item is queued for removal and any goal linked to it
                    // moves one step forward.
                    if (this.AssignTroopToTile(troop))
                    {
                        this.ConstructionQueue.QueuePendingRemoval(this.ConstructionQueue[0]);
                        troop.SetOwner(this.Owner);
                        if (this.ConstructionQueue[0].Goal != null)
                        {
                            this.ConstructionQueue[0].Goal.Step = this.ConstructionQueue[0].Goal.Step + 1;
                        }
                    }
                    else
                    {
                        // With no free tile, the production spent on the troop goes back into
                        // storage, capped at MAX_STORAGE. The item is then removed and its tile
                        // link cleared.
                        this.ProductionHere = this.ProductionHere + this.ConstructionQueue[0].productionTowards;
                        if (this.ProductionHere > this.MAX_STORAGE)
                            this.ProductionHere = this.MAX_STORAGE;
                        if (this.ConstructionQueue[0].pgs != null)
                            this.ConstructionQueue[0].pgs.QItem = null;
                        this.ConstructionQueue.Remove(this.ConstructionQueue[0]);
                        this.ConstructionQueue.ApplyPendingRemovals();
                    }

                    this.ConstructionQueue.ApplyPendingRemovals();
                }

                // Collects buildings the governor may queue. flatProductionCandidates raises the
                // queue length at which no new building is added.
                List<Building> buildingList = new List<Building>();
                int flatProductionCandidates = 0;
                foreach (Building buildingsWeCanBuildHere in this.GetBuildingsWeCanBuildHere())
                {
                    // Read as (A and B) or C. A building that lowers fertility is only allowed
                    // when richness is at least 0.5, and the planet's Fertility is at most 1 or
                    // the owner is cybernetic. Buildings that do not lower fertility always pass
                    // this test.
                    if ((!(this.Fertility > 1.0f) || this.Owner.data.Traits.Cybernetic > 0) &&
                        !(this.MineralRichness < 0.5) || (double) buildingsWeCanBuildHere.MinusFertilityOnBuild <= 0.0)
                    {
                        // Excludes buildings tied to events, buildings already in the queue and,
                        // for cybernetic owners, anything that adds food.
                        if (string.IsNullOrEmpty(buildingsWeCanBuildHere.EventOnBuild) &&
                            string.IsNullOrEmpty(buildingsWeCanBuildHere.EventTriggerUID) &&
                            !this.BuildingInQueue(buildingsWeCanBuildHere.Name) &&
                            (this.Owner.data.Traits.Cybernetic <= 0 ||
                             (double) buildingsWeCanBuildHere.PlusFlatFoodAmount <= 0.0 &&
                             (double) buildingsWeCanBuildHere.PlusFoodPerColonist <= 0.0))
                        {
                            // This counts flat-production candidates while a building other than
                            // Biospheres heads the queue. Each one raises the queue limit checked
                            // below.
                            if ((double) buildingsWeCanBuildHere.PlusFlatProductionAmount > 0.0 &&
                                this.ConstructionQueue.Count > 0 && this.ConstructionQueue[0].isBuilding &&
                                this.ConstructionQueue[0].Building.Name != "Biospheres")
                            {
                                ++flatProductionCandidates;
                            }

                            if ((double) buildingsWeCanBuildHere.PlusFlatProductionAmount > 0.0 &&
                                this.ConstructionQueue.Count > 0 && this.ConstructionQueue[0].isBuilding &&
                                this.ConstructionQueue[0].Building.Name == "Biospheres")
                            {
                                // With Biospheres at the head of the queue, each flat-production
                                // candidate switches the planet to all workers and calls
                                // ApplyStoredProduction. Unlike the step above, this has no money
                                // check.
                                this.FarmerPercentage = 0f;
                                this.ResearcherPercentage = 0f;
                                this.WorkerPercentage = 1f;
                                this.ps = GoodState.IMPORT;
                                ApplyStoredProduction();
                            }

                            buildingList.Add(buildingsWeCanBuildHere);
                        }
                    }
                }

                // Example: a queue of 3, headed by a building other than Biospheres, with two
                // flat-production candidates gives a limit of 4. One more building may still be
                // added.
                if (this.ConstructionQueue.Count >= 2 + flatProductionCandidates)
                    return;
                // Priority list: each category below queues its first matching candidate and ends
                // the call, so at most one of these buildings is added per call. Terraformers
                // qualify only while Fertility is under 1 and no terraforming is pending.
                foreach (Building building in buildingList.Where(building => building.PlusFlatProductionAmount > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                foreach (Building building in buildingList.Where(building =>
                    (double) building.PlusTerraformPoints > 0 && (double) Fertility < 1 &&
                    (double) TerraformToAdd <= 0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                foreach (Building building in buildingList.Where(building => building.StorageAdded > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                foreach (Building building in buildingList.Where(building => building.PlusFlatResearchAmount > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                if (this.Owner.data.Traits.Cybernetic <= 0)
                {
                    foreach (Building building in buildingList.Where(building => building.PlusFlatFoodAmount > 0.0))
                    {
                        this.AddBuildingToCQ(building);
                        return;
                    }
                }

                foreach (Building building in buildingList.Where(building => building.PlusProdPerColonist > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                if (this.Owner.data.Traits.Cybernetic <= 0)
                {
                    foreach (Building building in buildingList.Where(building => building.PlusFoodPerColonist > 0.0)
                    )
                    {
                        this.AddBuildingToCQ(building);
                        return;
                    }
                }

                foreach (Building building in buildingList.Where(building => building.PlusProdPerRichness > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                foreach (Building building in buildingList.Where(building =>
                    building.CreditsPerColonist > 0.0 || building.PlusTaxPercentage > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                foreach (Building building in buildingList.Where(building => building.CombatStrength > 0.0))
                {
                    this.AddBuildingToCQ(building);
                    return;
                }

                // Reached only when none of the categories above had a candidate. A shipyard
                // counts as present when one is built or a shipyard ship is already queued.
                bool shipyardFound = this.Shipyards.Count > 0;
                if (!shipyardFound)
                {
                    if (this.ConstructionQueue.Any(item => item.isShip && item.sData.IsShipyard))
                    {
                        shipyardFound = true;
                    }
                }

                // Queues a shipyard when its tech is unlocked, net production is over 15 and the
                // owner earned more than 6 last turn. The cost is scaled by game pace, and the
                // method continues afterwards.
                if (!shipyardFound && this.Owner.GetTDict()["Shipyards"].Unlocked &&
                    NetProductionPerTurn > 15 && Owner.MoneyLastTurn > 6)
                {
                    QueueItem queueItem = new QueueItem
                    {
                        isShip = true,
                        sData = ResourceManager.ShipsDict["Shipyard"].GetShipData(),
                        Cost = ResourceManager.ShipsDict["Shipyard"].GetCost(this.Owner) *
                               UniverseScreen.GamePaceStatic
                    };
                    this.ConstructionQueue.Add(queueItem);
                }

                // Population buildings are considered only below 40% of maximum population,
                // counting MaxPopBonus.
                if (this.Population / (this.MaxPopulation + this.MaxPopBonus) < 0.4)
                {
                    foreach (Building building in buildingList.Where(building => building.PlusFlatPopulation > 0.0)
                    )
                    {
                        this.AddBuildingToCQ(building);
                        return;
                    }
                }

                // Research buildings are skipped on Industrial colonies and once there is nothing
                // left to research.
                if (techLeftToResearch &&
                    this.colonyType != ColonyType.Industrial)
                {
                    foreach (Building building in buildingList.Where(building => building.PlusResearchPerColonist > 0f)
                    )
                    {
                        this.AddBuildingToCQ(building);
                        return;
                    }
                }

                // Biospheres are queued only on rich worlds: Fertility 2 or more, richness 2 or
                // more, or both together 3.5 or more. The loop breaks instead of returning, so the
                // military check below still runs.
                if (this.Fertility >= 2.0 || this.MineralRichness >= 2.0 ||
                    this.Fertility + this.MineralRichness >= 3.5)
                {
                    foreach (Building building in buildingList.Where(building =>
                        building.Name == "Biospheres"))
                    {
                        this.AddBuildingToCQ(building);
                        break;
                    }
                }

                // A player-owned military colony with nothing queued fills one empty fleet slot.
                if (this.Owner == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) &&
                    this.ConstructionQueue.Count == 0 &&
                    this.colonyType == ColonyType.Military)
                    this.RequisitionShip();
            }
            catch (Exception ex)
            {
                // Any exception in the governor closes the game and shows the exception and any
                // inner exception in a message box.
                Game1.Instance.Exit();
                System.Windows.Forms.MessageBox.Show(ex + "\n" + (ex.InnerException != null
                                      ? ex.InnerException.ToString()
                                      : ""));
            }
    #endregion
        }

        /// <summary>
        /// Adds at most one ship per call to this planet's queue. The ship fills the first empty
        /// slot of the owner's first fleet whose name is not one of the nine listed.
        /// </summary>
        public void RequisitionShip()
        {
            foreach (var fleet in Owner.GetFleetsDict().Values)
            {
                if (fleet.Name != "First Fleet" && fleet.Name != "Second Fleet" && fleet.Name != "Third Fleet" &&
                    fleet.Name != "Forth Fleet" && fleet.Name != "Fifth Fleet" && fleet.Name != "Sixth Fleet" &&
                    fleet.Name != "Seventh Fleet" && fleet.Name != "Eight Fleet" && fleet.Name != "Ninth Fleet")
                {
                    foreach (FleetDataNode node in fleet.DataNodes)
                    {
                        // A slot counts as empty when it has no ship and no goal GUID. Storing the
                        // new goal's GUID on the node keeps the same slot from being requisitioned
                        // again on later calls.
                        if (node.GetShip() == null && node.GoalGUID == Guid.Empty)
                        {
                            Goal g = new Goal
                            {
                                ToBuildUID = node.ShipName,
                                empire = this.Owner,
                                beingBuilt = ResourceManager.ShipsDict[node.ShipName],
                                GoalName = "FleetRequisition"
                            };
                            g.SetFleet(fleet);
                            node.GoalGUID = g.guid;
                            g.SetPlanetWhereBuilding(this);
                            // The item is appended at the end of the queue, numbered by the
                            // current count. Its goal starts at step 1 and is added to the owner's
                            // AI goals, so the goal and the queue item refer to each other.
                            ConstructionQueue.Add(new QueueItem
                            {
                                isShip = true,
                                QueueNumber = ConstructionQueue.Count,
                                sData = g.beingBuilt.GetShipData(),
                                Goal = g,
                                Cost = g.beingBuilt.GetCost(Owner)
                            });
                            g.Step = 1;
                            Owner.GetGSAI().Goals.Add(g);
                            return;
                        }
                    }
                }
            }
        }

        public void DropBomb2(Bomb bomb)
        {
            // A bomb never harms its own owner's planet.
            if (bomb.owner == this.Owner)
                return;
            // A planet that changed hands more than 10 turns ago and is not at war with the bomber
            // declares a defensive war, but only when the bomber is the player.
            if (this.Owner != null && !this.Owner.GetRelations()[bomb.owner].AtWar && this.TurnsSinceTurnover > 10 &&
                EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty) == bomb.owner)
                this.Owner.GetGSAI().DeclareWarOn(bomb.owner, WarType.DefensiveWar);
            if ((double) this.ShieldStrengthCurrent <= 0.0)
            {
                // Three quarters of rolls, those under 75, turn the hit into a random-tile strike.
                // Population loss below happens on every hit while the shield is down.
                double chance = RandomMath.RandomBetween(0.0f, 100f);
                bool didDamage = true;
                if (chance < 75.0)
                    didDamage = false;
                // The weapon's population kill is counted in thousands of colonists.
                this.Population -= 1000f * ResourceManager.WeaponsDict[bomb.WeaponName].BombPopulationKillPerHit;
                AudioEmitter audioEmitter = new AudioEmitter();
                audioEmitter.Position = bomb.Position;
                // Sound and particle effects play only at ship view or closer and only while the
                // system is visible. The damage itself does not depend on this.
                if (universeScreen.viewState <= UniverseScreen.UnivScreenState.ShipView && system.isVisible)
                {
                    Cue soundEffect = AudioManager.GetCue("sd_bomb_impact_01");
                    soundEffect.Apply3D(universeScreen.listener, audioEmitter);
                    soundEffect.Play();
                    ExplosionManager.AddExplosionNoFlames(bomb.Position, 200f, 7.5f, 0.6f);
                    universeScreen.flash.AddParticleThreadB(bomb.Position, Vector3.Zero);
                    for (int index = 0; index < 50; ++index)
                        universeScreen.explosionParticles.AddParticleThreadB(bomb.Position, Vector3.Zero);
                }

                OrbitalDrop orbitalDrop = new OrbitalDrop();
                List<PlanetGridSquare> planetGridSquareList = new List<PlanetGridSquare>();
                if (didDamage)
                {
                    foreach (PlanetGridSquare planetGridSquare in this.TilesList)
                    {
                        if (planetGridSquare.building != null || planetGridSquare.TroopsHere.Count > 0)
                            planetGridSquareList.Add(planetGridSquare);
                    }

                    if (planetGridSquareList.Count <= 0)
                        didDamage = false;
                    else
                    {
                        // The roll spans one value more than there are tiles, and the top value is
                        // clamped to the last index. Example: 3 tiles give rolls 0 to 3, and both
                        // 2 and 3 pick the last tile.
                        int index = (int) RandomMath.RandomBetween(0.0f, (float) (planetGridSquareList.Count + 1));
                        if (index > planetGridSquareList.Count - 1)
                            index = planetGridSquareList.Count - 1;
                        orbitalDrop.Target = planetGridSquareList[index];
                    }
                }

                if (!didDamage)
                {
                    // Picks a grid cell by random coordinates clamped to 0-4 and 0-6. The 0-6
                    // value is matched against a tile's x and the 0-4 value against its y.
                    int x = (int) RandomMath.RandomBetween(0.0f, 5f);
                    int y = (int) RandomMath.RandomBetween(0.0f, 7f);
                    if (x > 4)
                        x = 4;
                    if (y > 6)
                        y = 6;
                    foreach (PlanetGridSquare planetGridSquare in this.TilesList)
                    {
                        if (planetGridSquare.x == y && planetGridSquare.y == x)
                        {
                            orbitalDrop.Target = planetGridSquare;
                            break;
                        }
                    }
                }

                // A troop on the tile takes the damage before any building there. A troop whose
                // strength falls to 0 or below is removed from both the tile and the planet.
                if (orbitalDrop.Target.TroopsHere.Count > 0)
                {
                    Troop troop = orbitalDrop.Target.TroopsHere[0];
                    troop.Strength -=
                        (int) RandomMath.RandomBetween(
                            (float) ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Min,
                            (float) ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Max);
                    if (orbitalDrop.Target.TroopsHere[0].Strength <= 0)
                    {
                        this.TroopsHere.Remove(orbitalDrop.Target.TroopsHere[0]);
                        orbitalDrop.Target.TroopsHere.Clear();
                    }
                }
                else if (orbitalDrop.Target.building != null)
                {
                    orbitalDrop.Target.building.Strength -=
                        (int) RandomMath.RandomBetween(
                            (float) ResourceManager.WeaponsDict[bomb.WeaponName].BombHardDamageMin,
                            (float) ResourceManager.WeaponsDict[bomb.WeaponName].BombHardDamageMax);
                    // Combat buildings keep CombatStrength equal to their remaining Strength.
                    if (orbitalDrop.Target.building.CombatStrength > 0)
                        orbitalDrop.Target.building.CombatStrength = orbitalDrop.Target.building.Strength;
                    if (orbitalDrop.Target.building.Strength <= 0)
                    {
                        // A destroyed building leaves its tile uninhabitable and without a
                        // biosphere.
                        this.BuildingList.Remove(orbitalDrop.Target.building);
                        orbitalDrop.Target.building = (Building) null;
                        orbitalDrop.Target.Habitable = false;
                        orbitalDrop.Target.highlighted = false;
                        orbitalDrop.Target.Biosphere = false;
                    }
                }

                // When the player is viewing this planet's combat screen, a small explosion is
                // drawn on the hit tile. It is added under GlobalStats.ExplosionLocker, the lock
                // held around that explosions list.
                if (universeScreen.workersPanel is CombatScreen && universeScreen.LookingAtPlanet &&
                    (universeScreen.workersPanel as CombatScreen).p == this)
                {
                    AudioManager.PlayCue("Explo1");
                    CombatScreen.SmallExplosion smallExplosion =
                        new CombatScreen.SmallExplosion(4) {grid = orbitalDrop.Target.ClickRect};
                    lock (GlobalStats.ExplosionLocker)
                        (universeScreen.workersPanel as CombatScreen).Explosions.Add(smallExplosion);
                }

                // At zero population the planet is removed from its owner. If the player has
                // explored it, the player is notified. The owner is dropped from the system when
                // no other planet there belongs to it, the queue is cleared and the planet is left
                // unowned.
                if ((double) Population <= 0)
                {
                    Population = 0;
                    if (Owner != null)
                    {
                        Owner.GetPlanets().Remove(this);
                        if (ExploredDict[EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty)])
                        {
                            universeScreen.NotificationManager.AddPlanetDiedNotification(this,
                                EmpireManager.GetEmpireByName((universeScreen.PlayerLoyalty)));
                        }
                        bool remove = true;
                        if (Owner != null)
                        {
                            foreach (var planet in system.PlanetList)
                                if (planet.Owner == Owner && planet != this)
                                    remove = false;
                            if (remove)
                                system.OwnerList.Remove(Owner);
                        }

                        ConstructionQueue.Clear();
                        Owner = (Empire) null;
                        return;
                    }
                }

                // The "Free Owlwoks" action applies only to planets owned by the named empire. Its
                // soft troops switch to the bomber and take that empire's localized troop name and
                // description, a Steam achievement is set, and the method returns.
                if (ResourceManager.WeaponsDict[bomb.WeaponName].HardCodedAction != null)
                {
                    string str = ResourceManager.WeaponsDict[bomb.WeaponName].HardCodedAction;
                    if (str != null && str == "Free Owlwoks" && Owner != null)
                    {
                        if (Owner == EmpireManager.GetEmpireByName("Cordrazine Collective"))
                        {
                            for (int index = 0; index < this.TroopsHere.Count; ++index)
                            {
                                if (this.TroopsHere[index].GetOwner() ==
                                    EmpireManager.GetEmpireByName("Cordrazine Collective") &&
                                    this.TroopsHere[index].TargetType == "Soft")
                                {
                                    if (SteamManager.SetAchievement("Owlwoks_Freed"))
                                        SteamManager.SaveAllStatAndAchievementChanges();
                                    this.TroopsHere[index].SetOwner(bomb.owner);
                                    this.TroopsHere[index].Name =
                                        Localizer.Token(EmpireManager.GetEmpireByName("Cordrazine Collective").data
                                                            .TroopNameIndex);
                                    this.TroopsHere[index].Description =
                                        Localizer.Token(EmpireManager.GetEmpireByName("Cordrazine Collective").data
                                                            .TroopDescriptionIndex);
                                }
                            }

                            return;
                        }
                    }
                }
            }
            else
            {
                // With the shield up, the hit drains the shield instead of the surface, and
                // population and tiles are left untouched.
                if ((universeScreen.viewState <= UniverseScreen.UnivScreenState.ShipView))
                {
                    var emitter = new AudioEmitter();
                    emitter.Position = shield.Center;
                    Cue cue = AudioManager.GetCue("sd_impact_shield_01");
                    cue.Apply3D(universeScreen.listener, emitter);
                    cue.Play();
                }
                // Turns the shield effect toward the bomb. findAngleToTarget returns degrees,
                // which are converted to radians here.
                this.shield.Rotation =
                    MathHelper.ToRadians(findAngleToTarget(this.Position, new Vector2(bomb.Position.X, bomb.Position.Y)));
                this.shield.displacement = 0.0f;
                this.shield.texscale = 2.8f;
                this.shield.Radius = (float) ((double) this.SO.WorldBoundingSphere.Radius + 100.0);
                this.shield.displacement = 0.085f * RandomMath.RandomBetween(1f, 10f);
                this.shield.texscale = 2.8f;
                this.shield.texscale = 2.8f - 0.185f * RandomMath.RandomBetween(1f, 10f);
                this.shield.Center = new Vector3(Position.X, Position.Y, 2500f);
                this.shield.pointLight.World = bomb.GetWorld();
                this.shield.pointLight.DiffuseColor = new Vector3(0.5f, 0.5f, 1f);
                this.shield.pointLight.Radius = 50f;
                this.shield.pointLight.Intensity = 8f;
                this.shield.pointLight.Enabled = true;
                // Sparks scatter along the direction from the shield centre to the bomb, each
                // component scaled by a random factor between -25 and 25.
                Vector3 velocitynormalized = Vector3.Normalize(bomb.Position - this.shield.Center);
                if (universeScreen.viewState <= UniverseScreen.UnivScreenState.ShipView)
                {
                    universeScreen.flash.AddParticleThreadB(bomb.Position, Vector3.Zero);
                    for (int index = 0; index < 200; ++index)
                        universeScreen.sparks.AddParticleThreadB(bomb.Position, velocitynormalized *
                                                                                new Vector3(
                                                                                    RandomMath.RandomBetween(
                                                                                        -25f, 25f),
                                                                                    RandomMath.RandomBetween(
                                                                                        -25f, 25f),
                                                                                    RandomMath.RandomBetween(
                                                                                        -25f,
                                                                                        25f)));
                }

                // The shield loses the weapon's maximum troop damage and is floored at 0. The next
                // bomb after that reaches the surface.
                this.ShieldStrengthCurrent =
                    this.ShieldStrengthCurrent -
                    ResourceManager.WeaponsDict[bomb.WeaponName].BombTroopDamage_Max;
                if ((double) this.ShieldStrengthCurrent < 0.0)
                    this.ShieldStrengthCurrent = 0.0f;
            }
        }

        // ReSharper restore all InconsistentlySynchronizedField
        // ReSharper restore all PossibleNullReferenceException
        // ReSharper restore all PossibleLossOfFraction
        // ReSharper restore any FieldCanBeMadeReadOnly.Local
        // ReSharper restore any UnusedMember.Local


        public static float findAngleToTarget(Vector2 origin, Vector2 target)
        {
            float gradient;

            float targX = target.X;
            float targY = target.Y;
            float origX = origin.X;
            float origY = origin.Y;

            // Returns degrees from 0 up to 360, measured clockwise from straight up, with y
            // growing downward. Examples: (1,-1) gives 45, (1,1) gives 135, (-1,1) gives 225 and
            // (-1,-1) gives 315.
            float angle = 0.0f;

            // The quadrant tests use strict comparisons, so the divisions never divide by zero.
            // Points on an axis are handled by the checks further down.
            if (targX > origX && targY < origY)
            {
                gradient = (float)Math.Atan((targY - origY) / (targX - origX));
                gradient = (gradient * 180.0f) / (float)Math.PI;

                angle = 90.0f - Math.Abs(gradient);
            }
            else if (targX > origX && targY > origY)
            {
                gradient = (float)Math.Atan((targY - origY) / (targX - origX));
                angle = 90.0f + ((gradient * 180.0f) / (float)Math.PI);
            }
            else if (targX < origX && targY > origY)
            {
                gradient = (float)Math.Atan((targY - origY) / (targX - origX));
                gradient = (gradient * 180.0f) / (float)Math.PI;

                angle = 270.0f - Math.Abs(gradient);
                // The left-side results are negated here, and the final Math.Abs makes them
                // positive again.
                angle = -angle;
            }
            else if (targX < origX && targY < origY)
            {
                gradient = (float)Math.Atan((targY - origY) / (targX - origX));

                angle = 270.0f + ((gradient * 180.0f) / (float)Math.PI);
                angle = -angle;
            }

            // Straight up gives 0, right 90, down 180 and left 270. A target at the origin matches
            // no case and keeps 0.
            if (targX == origX && targY < origY)
            {
                angle = 0;
            }
            else if (targX > origX && targY == origY)
            {
                angle = 90;
            }
            else if (targX == origX && targY > origY)
            {
                angle = 180;
            }
            else if (targX < origX && targY == origY)
            {
                angle = 270;
            }

            if (float.IsNaN(angle))
                return 0.0f;

            return (float) Math.Abs(angle);
        }
    }
}
