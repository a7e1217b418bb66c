/*
 * Runs the GremlinAI ship behaviours that one queued ShipGoal triggers: colonizing, rebasing or
 * landing troops, boarding and resupplying ships, refitting, deploying platforms, mining
 * asteroids, and moving food, production or passengers between the start and end planets. Each
 * handler reads Owner, OrderQueue, State and the start, end, EscortTarget or OrbitTarget fields
 * set by earlier orders. It then finishes its task by changing planet or empire data, or hands
 * control back by queuing the next ShipGoal or calling a base-class Order method. Ships used up by
 * their task, such as colony, troop, supply, refit and construction ships, end by calling
 * Owner.QueueTotalRemoval. Writes to an empire's owned-planet list and to relations are wrapped in
 * GlobalStats.OwnedPlanetsLock. findPointFromAngleAndDistance converts a compass-style angle into
 * a point around a centre.
 */
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Stardrive_RalreVex.Mods
{
    partial class GremlinAI : ArtificialIntelligence
    {
        /// <summary>
        /// Turns TargetPlanet into a colony of the ship's empire and then consumes the ship. If the
        /// ship is still more than 2000 units away, the current goal is dropped and a fresh
        /// colonization order is issued, so the approach starts again. If the planet is already
        /// owned or not habitable, any ColonizeGoal is advanced and queued for removal, and the
        /// ship goes idle with an empty queue.
        /// </summary>
        void Colonize(Planet TargetPlanet)
        {
            if (Vector2.Distance(Owner.Center, TargetPlanet.Position) > 2000.0f)
            {
                // The current goal is removed before re-ordering so that OrderColonization can
                // queue its own steps without the stale one ahead of them.
                OrderQueue.RemoveFirst();
                base.OrderColonization(TargetPlanet);
                State = AIState.Colonize;
                return;
            }
            if ((TargetPlanet.Owner != null) || (!TargetPlanet.habitable))
            {
                if (ColonizeGoal != null)
                {
                    // Step is bumped before the goal is queued for removal, so the goal is no
                    // longer at the step that sent this ship.
                    ColonizeGoal.Step++;
                    Owner.loyalty.GetGSAI().Goals.QueuePendingRemoval(ColonizeGoal);
                }
                State = AIState.AwaitingOrders;
                OrderQueue.Clear();
                return;
            }
            ColonizeTarget = TargetPlanet;
            // Ownership is set and the empire is added to the system's OwnerList before
            // AssessColonyNeeds runs. The shared-system check near the end relies on that list.
            ColonizeTarget.Owner = Owner.loyalty;
            ColonizeTarget.system.OwnerList.Add(Owner.loyalty);
            ColonizeTarget.colonyType = Owner.loyalty.AssessColonyNeeds(ColonizeTarget);
            if (Owner.loyalty == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
            {
                universeScreen.NotificationManager.AddColonizedNotification(ColonizeTarget, EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty));
                // The player's colonies always start as the plain Colony type, which replaces the
                // assessed type chosen just above.
                ColonizeTarget.colonyType = Planet.ColonyType.Colony;
            }
            var lockObject = GlobalStats.OwnedPlanetsLock;
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with a ref flag reports whether the lock was really acquired, so
                // the finally block releases it only in that case.
                Monitor.Enter(lockObject, ref lockTaken);
                Owner.loyalty.AddPlanet(ColonizeTarget);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
            ColonizeTarget.InitializeSliders(Owner.loyalty);
            ColonizeTarget.ExploredDict[Owner.loyalty] = true;
            // Tracks building names already placed from this ship's colony modules. Two modules
            // that deploy the same building therefore install it only once.
            List<string> ItemsToInstall = new List<string>();
            foreach (ModuleSlot slot in Owner.ModuleSlotList)
            {
                if ((slot.module != null) && (slot.module.ModuleType == ShipModuleType.Colony) && (slot.module.DeployBuildingOnColonize != null) && !(ItemsToInstall.Contains(slot.module.DeployBuildingOnColonize)))
                {
                    Building template = ResourceManager.GetBuilding(slot.module.DeployBuildingOnColonize);
                    bool placeBuilding = true;
                    // A unique building is skipped when the planet's BuildingList already holds
                    // one with the same Name.
                    if (template.Unique)
                    {
                        foreach (Building b in ColonizeTarget.BuildingList)
                        {
                            if (b.Name != template.Name)
                            {
                                continue;
                            }
                            placeBuilding = false;
                            break;
                        }
                    }
                    if (placeBuilding)
                    {
                        ItemsToInstall.Add(slot.module.DeployBuildingOnColonize);
                        ColonizeTarget.BuildingList.Add(template);
                        ColonizeTarget.AssignBuildingToTileOnColonize(template);
                    }
                }
            }
            var Items = new List<Troop>();
            int num = 0;
            // Every carried troop is assigned to a planet tile. The return value of
            // AssignTroopToTile is ignored, so every troop counts as unloaded.
            while (num < Owner.TroopList.Count)
            {
                TargetPlanet.AssignTroopToTile(Owner.TroopList[num]);
                Items.Add(Owner.TroopList[num]);
                num++;
            }
            // Troops are removed only after the indexed walk is finished, so the walk's indices do
            // not shift during the pass.
            foreach (Troop p in Items)
            {
                Owner.TroopList.Remove(p);
            }
            // The empire's fertility bonus is added to TerraformPoints once, at the moment of
            // colonization.
            ColonizeTarget.TerraformPoints = ColonizeTarget.TerraformPoints + Owner.loyalty.data.EmpireFertilityBonus;
            ColonizeTarget.Crippled_Turns = 0;
            // Snapshots are keyed by the star date formatted with "#.0". For example, StarDate
            // 1000.45 becomes "1000.5". Each snapshot is then indexed by the empire's position in
            // EmpireList. The event text and the map node are recorded only when a snapshot exists
            // for the current date.
            if (StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
            {
                StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(Owner.loyalty)].Events.Add(string.Concat(Owner.loyalty.data.Traits.Name, " colonized ", ColonizeTarget.Name));
                NRO NRO = new NRO()
                {
                    Node = ColonizeTarget.Position,
                    Radius = 300000f,
                    StarDateMade = universeScreen.StarDate
                };
                StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(Owner.loyalty)].EmpireNodes.Add(NRO);
            }
            // Only the first Colonize goal marked on this planet is removed. Removal is queued
            // during the foreach and applied afterwards, because Goals must not change while it is
            // being enumerated.
            foreach (Goal thegoal in Owner.loyalty.GetGSAI().Goals)
            {
                if (thegoal.type != GoalType.Colonize || thegoal.GetMarkedPlanet() != ColonizeTarget)
                {
                    continue;
                }
                Owner.loyalty.GetGSAI().Goals.QueuePendingRemoval(thegoal);
                break;
            }
            Owner.loyalty.GetGSAI().Goals.ApplyPendingRemovals();
            // A count above 1 means another empire was already in this system. Each foreign owner
            // of a planet there that has relations with us but no open-borders treaty loses 20
            // relationship points.
            if (ColonizeTarget.system.OwnerList.Count > 1)
            {
                foreach (Planet p1 in ColonizeTarget.system.PlanetList)
                {
                    if (p1.Owner == ColonizeTarget.Owner || p1.Owner == null)
                    {
                        continue;
                    }
                    var LockObject = GlobalStats.OwnedPlanetsLock;
                    var LockTaken = false;
                    try
                    {
                        Monitor.Enter(LockObject, ref LockTaken);
                        if (p1.Owner.GetRelations().ContainsKey(Owner.loyalty) && !p1.Owner.GetRelations()[Owner.loyalty].Treaty_OpenBorders)
                        {
                            p1.Owner.DamageRelationship(Owner.loyalty, "Colonized Owned System", 20f, p1);
                        }
                    }
                    finally
                    {
                        if (LockTaken)
                        {
                            Monitor.Exit(LockObject);
                        }
                    }
                }
            }
            // The cargo of each colony module seeds the new colony. Food goes to FoodHere,
            // equipment to ProductionHere and colonists to Population. For example, two modules
            // carrying 50 colonists each add 100 population.
            foreach (ModuleSlot slot in Owner.ModuleSlotList)
            {
                if (slot.module.ModuleType != ShipModuleType.Colony)
                {
                    continue;
                }
                ColonizeTarget.FoodHere = ColonizeTarget.FoodHere + (float)slot.module.numberOfFood;
                ColonizeTarget.ProductionHere = ColonizeTarget.ProductionHere + (float)slot.module.numberOfEquipment;
                ColonizeTarget.Population = ColonizeTarget.Population + (float)slot.module.numberOfColonists;
            }
            Owner.QueueTotalRemoval();
        }

        /// <summary>
        /// Moves the ship's troop onto the goal planet and removes the ship. A ship with no troops
        /// is removed at once. If AssignTroopToTile refuses the first troop, nothing changes.
        /// </summary>
        private void DoRebase(ShipGoal Goal)
        {
            if (Owner.TroopList.Count == 0)
            {
                Owner.QueueTotalRemoval();
                return;
            }
            if (Goal.TargetPlanet.AssignTroopToTile(Owner.TroopList[0]))
            {
                Owner.TroopList.Clear();
                Owner.QueueTotalRemoval();
            }
        }

        /// <summary>
        /// Sets SystemToDefend to the ship's current system if none was given, then idles in place
        /// through AwaitOrders.
        /// </summary>
        private void DoSystemDefense(float elapsedTime)
        {
            if (SystemToDefend == null)
            {
                SystemToDefend = Owner.GetSystem();
            }
            AwaitOrders(elapsedTime);
        }

        /// <summary>
        /// Called after ore is delivered. It clears the queue and restarts the mining cycle through
        /// OrderMineAsteroids.
        /// </summary>
        private void DoOreDrop(float elapsedTime)
        {
            OrderQueue.Clear();
            base.OrderMineAsteroids();
        }

        /// <summary>
        /// Runs at the start planet of a passenger route. Any leftover food or production in the
        /// hold is first unloaded there, then the hold is filled with colonists. Finally a move to
        /// the end planet is ordered, followed by a queued DropoffPassengers goal.
        /// </summary>
        private void PickupPassengers()
        {
            if (Owner.GetCargo()["Production"] > 0f)
            {
                start.ProductionHere = start.ProductionHere + Owner.GetCargo()["Production"];
                Owner.GetCargo()["Production"] = 0f;
            }
            if (Owner.GetCargo()["Food"] > 0f)
            {
                start.FoodHere = start.FoodHere + Owner.GetCargo()["Food"];
                Owner.GetCargo()["Food"] = 0f;
            }
            // Adds one Colonists_1000 unit per pass until CargoSpace_Used reaches CargoSpace_Max.
            // Each unit takes PassengerModifier population from the start planet.
            while (Owner.CargoSpace_Used < Owner.CargoSpace_Max)
            {
                Owner.AddGood("Colonists_1000", 1);
                start.Population = start.Population - Owner.loyalty.data.Traits.PassengerModifier;
            }
            OrderQueue.RemoveFirst();
            // The move order is issued before DropoffPassengers is appended, so the drop-off runs
            // only after arrival.
            OrderMoveTowardsPosition(end.Position, 0f, new Vector2(0f, -1f), true);
            State = AIState.PassengerTransport;
            OrderQueue.AddLast(new ShipGoal(Plan.DropoffPassengers, Vector2.Zero, 0f));
        }

        /// <summary>
        /// Converts each carried Colonists_1000 unit back into PassengerModifier population on the
        /// end planet. The result is capped at MaxPopulation plus MaxPopBonus, then the next
        /// transport run is ordered.
        /// </summary>
        private void DropoffPassengers()
        {
            while (Owner.GetCargo()["Colonists_1000"] > 0f)
            {
                Owner.GetCargo()["Colonists_1000"] -= 1f;
                end.Population = end.Population + Owner.loyalty.data.Traits.PassengerModifier;
            }
            // For example, with MaxPopulation 10000, MaxPopBonus 2000 and Population 12500 after
            // unloading, the population is cut back to 12000. The colonists over the cap are lost.
            if (end.Population > end.MaxPopulation + end.MaxPopBonus)
            {
                end.Population = end.MaxPopulation + end.MaxPopBonus;
            }
            OrderQueue.RemoveFirst();
            OrderTransportPassengers();
        }

        /// <summary>
        /// Builds the structure named by the goal's ToBuildUID at BuildPosition and consumes the
        /// constructor ship. A goal tethered to a planet is first re-checked against the planet's
        /// current position plus TetherOffset.
        /// </summary>
        private void DoDeploy(ShipGoal shipgoal)
        {
            if (shipgoal.goal == null)
            {
                return;
            }
            // A tethered build point moves with its planet. If the ship is more than 200 units
            // from the current point, BuildPosition is updated and the deep-space build order is
            // issued again instead of building now.
            if (shipgoal.goal.TetherTarget != Guid.Empty && Vector2.Distance(universeScreen.PlanetsDict[shipgoal.goal.TetherTarget].Position + shipgoal.goal.TetherOffset, Owner.Center) > 200f)
            {
                shipgoal.goal.BuildPosition = universeScreen.PlanetsDict[shipgoal.goal.TetherTarget].Position + shipgoal.goal.TetherOffset;
                base.OrderDeepSpaceBuild(shipgoal.goal);
                return;
            }
            Ship space = ResourceManager.CreateShipAtPoint(shipgoal.goal.ToBuildUID, Owner.loyalty, shipgoal.goal.BuildPosition);
            // If the ship cannot be created, the method returns early, which leaves both the goal
            // and the constructor in place.
            if (space == null)
            {
                return;
            }
            // Any road node sitting exactly at the build position gets the new ship as its
            // Platform. When a snapshot exists for today, a node with a 300000 radius is also
            // recorded for the empire.
            foreach (SpaceRoad r in Owner.loyalty.SpaceRoadsList)
            {
                foreach (RoadNode rn in r.RoadNodesList)
                {
                    if (rn.Position != shipgoal.goal.BuildPosition)
                    {
                        continue;
                    }
                    rn.Platform = space;
                    if (!StatTracker.SnapshotsDict.ContainsKey(universeScreen.StarDate.ToString("#.0")))
                    {
                        continue;
                    }
                    NRO NRO = new NRO()
                    {
                        Node = rn.Position,
                        Radius = 300000f,
                        StarDateMade = universeScreen.StarDate
                    };
                    StatTracker.SnapshotsDict[universeScreen.StarDate.ToString("#.0")][EmpireManager.EmpireList.IndexOf(Owner.loyalty)].EmpireNodes.Add(NRO);
                }
            }
            if (shipgoal.goal.TetherTarget != Guid.Empty)
            {
                space.TetherToPlanet(universeScreen.PlanetsDict[shipgoal.goal.TetherTarget]);
                space.TetherOffset = shipgoal.goal.TetherOffset;
            }
            // The goal is removed directly from Goals, since no enumeration of that list is in
            // progress here.
            Owner.loyalty.GetGSAI().Goals.Remove(shipgoal.goal);
            Owner.QueueTotalRemoval();
        }

        /// <summary>
        /// Loads the trade good named by FoodOrProd at the start planet. Any other cargo is first
        /// returned to the planet, with colonists converted back at PassengerModifier per unit. A
        /// planet holding less than 10 of the good is skipped by asking for a new trade route.
        /// </summary>
        private void PickupGoods()
        {
            if (FoodOrProd == "Food")
            {
                if (Owner.GetCargo()["Production"] > 0f)
                {
                    start.ProductionHere = start.ProductionHere + Owner.GetCargo()["Production"];
                    Owner.GetCargo()["Production"] = 0f;
                }
                if (Owner.GetCargo()["Colonists_1000"] > 0f)
                {
                    start.Population = start.Population + (Owner.GetCargo()["Colonists_1000"] * Owner.loyalty.data.Traits.PassengerModifier);
                    Owner.GetCargo()["Colonists_1000"] = 0f;
                }
                if (start.FoodHere < 10f)
                {
                    OrderTrade();
                }
                else
                {
                    // Loads one unit per pass until the planet's stock is used up or no whole unit
                    // of free space remains. For example, with CargoSpace_Max 30.7,
                    // CargoSpace_Used 0 and FoodHere 12, twelve units are taken.
                    while ((start.FoodHere <= 0f ? false : ((int)Owner.CargoSpace_Max - (int)Owner.CargoSpace_Used) > 0))
                    {
                        Owner.AddGood("Food", 1);
                        start.FoodHere = start.FoodHere - 1f;
                    }
                    // The ship heads to a random point 500 units from the end planet. It uses the
                    // current system's RNG, or the deep-space RNG when the ship is outside any
                    // system.
                    OrderMoveTowardsPosition(end.Position + (Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomDirection() * 500f, 0f, new Vector2(0f, -1f), true);
                    OrderQueue.AddLast(new ShipGoal(Plan.DropOffGoods, Vector2.Zero, 0f));
                    State = AIState.DropOffGoods;
                }
            }
            else if (FoodOrProd != "Prod")
            {
                OrderTrade();
            }
            else
            {
                if (Owner.GetCargo()["Food"] > 0f)
                {
                    start.FoodHere = start.FoodHere + Owner.GetCargo()["Food"];
                    Owner.GetCargo()["Food"] = 0f;
                }
                if (Owner.GetCargo()["Colonists_1000"] > 0f)
                {
                    start.Population = start.Population + (Owner.GetCargo()["Colonists_1000"] * Owner.loyalty.data.Traits.PassengerModifier);
                    Owner.GetCargo()["Colonists_1000"] = 0f;
                }
                if (start.ProductionHere < 10f)
                {
                    OrderTrade();
                }
                else
                {
                    while ((start.ProductionHere <= 0f ? false : ((int)Owner.CargoSpace_Max - (int)Owner.CargoSpace_Used) > 0))
                    {
                        Owner.AddGood("Production", 1);
                        start.ProductionHere = start.ProductionHere - 1f;
                    }
                    OrderMoveTowardsPosition(end.Position + (Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomDirection() * 500f, 0f, new Vector2(0f, -1f), true);
                    OrderQueue.AddLast(new ShipGoal(Plan.DropOffGoods, Vector2.Zero, 0f));
                    State = AIState.DropOffGoods;
                }
            }
            // State is set to DropOffGoods after every branch, including those that only called
            // OrderTrade.
            State = AIState.DropOffGoods;
        }

        /// <summary>
        /// Unloads the carried good into the end planet, as far as MAX_STORAGE allows, and then
        /// asks for the next trade run. Mercantile empires earn trade money equal to
        /// CargoSpace_Used times the Mercantile trait, counted before anything is unloaded.
        /// </summary>
        private void DropoffGoods()
        {
            if (Owner.loyalty.data.Traits.Mercantile > 0f)
            {
                Owner.loyalty.AddTradeMoney(Owner.CargoSpace_Used * Owner.loyalty.data.Traits.Mercantile);
            }
            if (FoodOrProd == "Food")
            {
                // Free space is measured with both values truncated to integers. For example, with
                // MAX_STORAGE 100 and FoodHere 80.6, amount is 20.
                int amount = (int)end.MAX_STORAGE - (int)end.FoodHere;
                // When the whole load fits, the hold is emptied. Otherwise only amount is moved.
                // For example, FoodHere 80 with 30 carried gives amount 20, so the planet reaches
                // 100 and 10 food stays aboard.
                if (end.FoodHere + Owner.CargoSpace_Used <= end.MAX_STORAGE)
                {
                    end.FoodHere = end.FoodHere + (float)((int)Owner.CargoSpace_Used);
                    Owner.GetCargo()["Food"] = 0f;
                }
                else
                {
                    end.FoodHere = end.FoodHere + (float)amount;
                    Owner.GetCargo()["Food"] -= (float)amount;
                }
            }
            else if (FoodOrProd == "Prod")
            {
                int amount = (int)end.MAX_STORAGE - (int)end.ProductionHere;
                if (end.ProductionHere + Owner.CargoSpace_Used <= end.MAX_STORAGE)
                {
                    end.ProductionHere = end.ProductionHere + (float)((int)Owner.CargoSpace_Used);
                    Owner.GetCargo()["Production"] = 0f;
                }
                else
                {
                    end.ProductionHere = end.ProductionHere + (float)amount;
                    Owner.GetCargo()["Production"] -= (float)amount;
                }
            }
            OrderTrade();
            State = AIState.DropOffGoods;
        }

        /// <summary>
        /// While the hold is not full, a countdown timer ticks down by elapsedTime. When the hold
        /// is full or the timer has run out, the ship heads for the empire's nearest planet and a
        /// MineAsteroidDrop goal aimed at it is queued.
        /// </summary>
        private void DoMineAsteroids(float elapsedTime)
        {
            if (Owner.CargoSpace_Used != Owner.CargoSpace_Max && countdown > 0.0f)
            {
                countdown -= elapsedTime;
            }
            else
            {
                // Sorting by distance to Owner.Center makes the first element the closest owned
                // planet. An empire with no planets leaves the ship awaiting orders.
                var nearest = Owner.loyalty.GetPlanets().OrderBy(planet => Vector2.Distance(Owner.Center, planet.Position));
                if (nearest.Count() <= 0)
                {
                    State = AIState.AwaitingOrders;
                    return;
                }
                var first = nearest.First();
                OrderMoveTowardsPosition(first.Position, 0f, -Vector2.UnitY, false);
                // IgnoreCombat is set so that fights along the way do not interrupt the delivery
                // trip.
                IgnoreCombat = true;
                var shipGoal = new ShipGoal(Plan.MineAsteroidDrop, Vector2.Zero, 0f) { TargetPlanet = first };
                OrderQueue.AddLast(shipGoal);
            }
        }

        /// <summary>
        /// Flies toward EscortTarget and, once within 300 units, moves this ship's first troop
        /// aboard if the target has free troop capacity. The ship is then removed. A full target is
        /// orbited instead, and the check runs again on each call. A missing or inactive target
        /// clears the queue.
        /// </summary>
        private void DoTroopToShip(float elapsedTime)
        {
            if (EscortTarget == null || !EscortTarget.Active)
            {
                OrderQueue.Clear();
                return;
            }
            MoveTowardsPosition(EscortTarget.Center, elapsedTime);
            if (Vector2.Distance(Owner.Center, EscortTarget.Center) < 300f)
            {
                if (EscortTarget.TroopCapacity > EscortTarget.TroopList.Count)
                {
                    EscortTarget.TroopList.Add(Owner.TroopList[0]);
                    Owner.QueueTotalRemoval();
                    return;
                }
                OrbitShip(EscortTarget, elapsedTime);
            }
        }

        /// <summary>
        /// Assault shuttle behaviour. The ship marks its target as a priority and thrusts toward
        /// EscortTarget. Within 1000 units it transfers its first troop into the target and removes
        /// itself. A target that is now friendly sends it back to its hangar.
        /// </summary>
        private void DoBoardShip(float elapsedTime)
        {
            hasPriorityTarget = true;
            State = AIState.BoardShip;
            if (EscortTarget == null || !EscortTarget.Active)
            {
                OrderQueue.Clear();
                return;
            }
            if (EscortTarget.loyalty == Owner.loyalty)
            {
                base.OrderReturnToHangar();
                return;
            }
            ThrustTowardsPosition(EscortTarget.Center, elapsedTime, Owner.speed);
            float distanceToshipCenter = Vector2.Distance(Owner.Center, EscortTarget.Center);
            if (distanceToshipCenter < 1000f)
            {
                if (Owner.TroopList.Count > 0)
                {
                    EscortTarget.TroopList.Add(Owner.TroopList[0]);
                    Owner.QueueTotalRemoval();
                    return;
                }
            }
            else if (distanceToshipCenter > 10000f && Owner.Mothership != null && Owner.Mothership.GetAI().CombatState == CombatState.AttackRuns)
            {
                base.OrderReturnToHangar();
            }
        }

        /// <summary>
        /// Flies to EscortTarget and, within 300 units, adds goal.VariableNumber ordnance, capped
        /// at OrdinanceMax. The supply ship is then removed. A missing or inactive target recalls
        /// it to the hangar instead.
        /// </summary>
        private void DoSupplyShip(float elapsedTime, ShipGoal goal)
        {
            if (EscortTarget == null || !EscortTarget.Active)
            {
                OrderQueue.Clear();
                base.OrderReturnToHangar();
                return;
            }
            ThrustTowardsPosition(EscortTarget.Center, elapsedTime, Owner.speed);
            if (Vector2.Distance(Owner.Center, EscortTarget.Center) < 300f)
            {
                EscortTarget.Ordinance = EscortTarget.Ordinance + goal.VariableNumber;
                if (EscortTarget.Ordinance > EscortTarget.OrdinanceMax)
                {
                    EscortTarget.Ordinance = EscortTarget.OrdinanceMax;
                }
                OrderQueue.Clear();
                Owner.QueueTotalRemoval();
                if (Owner.Mothership != null)
                {
                    // Each of the mothership's hangars that launched this ship has hangarTimer set
                    // to 1. That hangar's launch timer is then at 1 rather than whatever value it
                    // held.
                    foreach (ShipModule hangar in Owner.Mothership.GetHangars())
                    {
                        if (hangar.GetHangarShip() != Owner)
                        {
                            continue;
                        }
                        hangar.hangarTimer = 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Refits by putting a refit QueueItem for the design named in goal.VariableString into
        /// OrbitTarget's construction queue, then removing this ship. If that design has no ship
        /// data, the ship instead goes idle with an empty queue.
        /// </summary>
        private void DoRefit(float elapsedTime, ShipGoal goal)
        {
            QueueItem qi = new QueueItem()
            {
                isShip = true,
                productionTowards = 0f,
                sData = ResourceManager.ShipsDict[goal.VariableString].GetShipData()
            };
            if (qi.sData == null)
            {
                OrderQueue.Clear();
                State = AIState.AwaitingOrders;
                return;
            }

            // Cost is the price difference between the two designs, floored at 0, plus 10 times
            // the game pace. For example, 500 against 350 at pace 1 gives 150 + 10 = 160. A
            // cheaper target design still costs 10 at pace 1.
            int upgradeCost = (int)(ResourceManager.ShipsDict[goal.VariableString].GetCost(Owner.loyalty) - Owner.GetCost(Owner.loyalty));
            if (upgradeCost < 0)
            {
                upgradeCost = 0;
            }
            upgradeCost = upgradeCost + (10 * (int)UniverseScreen.GamePaceStatic);
            qi.Cost = (float)upgradeCost;
            qi.isRefit = true;
            if (Owner.fleet != null)
            {
                // A fleet member keeps its place. The fleet node that points at this ship is
                // linked through GoalGUID to a new FleetRequisition goal, which carries the node's
                // FleetOffset over to the new ship. First throws if no node matches the ship.
                FleetDataNode fdn = Owner.fleet.DataNodes.Where((FleetDataNode thenode) => thenode.GetShip() == Owner).First();

                Goal g = new Goal()
                {
                    beingBuilt = ResourceManager.ShipsDict[goal.VariableString],
                    GoalName = "FleetRequisition"
                };
                g.Step = 1;
                g.beingBuilt.fleet = Owner.fleet;
                g.beingBuilt.RelativeFleetOffset = fdn.FleetOffset;
                fdn.GoalGUID = g.guid;
                g.SetFleet(Owner.fleet);
                g.SetPlanetWhereBuilding(OrbitTarget);
                Owner.loyalty.GetGSAI().Goals.Add(g);
                qi.Goal = g;
            }
            OrbitTarget.ConstructionQueue.Add(qi);
            Owner.QueueTotalRemoval();
        }

        /// <summary>
        /// Orbits the goal planet while trying to land troops within 3500 units. A troop-role ship
        /// lands only its first troop and removes itself once that troop is accepted. Other ships
        /// unload every troop they carry. A ship with no troops drops its priority order and clears
        /// its queue.
        /// </summary>
        private void DoLandTroop(float elapsedTime, ShipGoal goal)
        {
            DoOrbit(goal.TargetPlanet, elapsedTime);
            if (Owner.Role == "troop" && Owner.TroopList.Count > 0)
            {
                if (Vector2.Distance(goal.TargetPlanet.Position, Owner.Center) < 3500f && goal.TargetPlanet.AssignTroopToTile(Owner.TroopList[0]))
                {
                    Owner.QueueTotalRemoval();
                    return;
                }
            }
            else
            {
                if (Owner.TroopList.Count <= 0)
                {
                    if (Owner.loyalty == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                    {
                        // HadPO is set only for the player's ships, when their priority order ends
                        // because no troops are left.
                        HadPO = true;
                    }
                    HasPriorityOrder = false;
                    OrderQueue.Clear();
                    return;
                }
                List<Troop> Items = new List<Troop>();
                // The ship stays in service after unloading. All troops are assigned first and
                // then removed from TroopList, whether or not each assignment was accepted.
                if (Vector2.Distance(goal.TargetPlanet.Position, Owner.Center) < 3500f)
                {
                    int num = 0;
                    while (num < Owner.TroopList.Count)
                    {
                        goal.TargetPlanet.AssignTroopToTile(Owner.TroopList[num]);
                        Items.Add(Owner.TroopList[num]);
                        num++;
                    }
                    foreach (Troop p in Items)
                    {
                        Owner.TroopList.Remove(p);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the point at radius distance from center along the given angle in degrees, by
        /// passing the arguments to findPointFromAngleAndDistance in its own order.
        /// </summary>
        Vector2 GeneratePointOnCircle(float angle, Vector2 center, float radius)
        {
            return findPointFromAngleAndDistance(center, angle, radius);
        }

        /// <summary>
        /// Angles are in degrees, measured clockwise from straight up, which is negative Y in
        /// screen coordinates. The angle is split by quadrant, and sine and cosine give the
        /// vertical and horizontal offsets. For example, angle 30 and distance 100 give an adjusted
        /// angle of 60°, vertical 86.6 and horizontal 50, so the point is (X+50, Y-86.6).
        /// </summary>
        Vector2 findPointFromAngleAndDistance(Vector2 position, float angle, float distance)
        {
            float radianAngle;
            Vector2 newPoint = new Vector2(0, 0);
            float originalAngle = angle;
            float originalDistance = distance;
            int quadrant = 0;
            float verticalDistance = 0.0f; float horizontalDistance = 0.0f;

            // One turn is removed, so an input from 360 up to just under 720 maps into the 0–360
            // range.
            if (originalAngle >= 360)
            {
                originalAngle = originalAngle - 360;
            }

            if (originalAngle < 90)
            {
                radianAngle = (90 - originalAngle);
                radianAngle = (radianAngle * 3.14159265359f) / 180;
                verticalDistance = (originalDistance * (float)Math.Sin(radianAngle));
                horizontalDistance = (originalDistance * (float)Math.Cos(radianAngle));
                quadrant = 1;
            }
            else if (originalAngle > 90 && originalAngle < 180)
            {
                radianAngle = (originalAngle - 90);
                radianAngle = (radianAngle * 3.14159265359f) / 180;
                verticalDistance = (originalDistance * (float)Math.Sin(radianAngle));
                horizontalDistance = (originalDistance * (float)Math.Cos(radianAngle));
                quadrant = 2;
            }
            else if (originalAngle > 180 && originalAngle < 270)
            {
                radianAngle = (270 - originalAngle);
                radianAngle = (radianAngle * 3.14159265359f) / 180;
                verticalDistance = (originalDistance * (float)Math.Sin(radianAngle));
                horizontalDistance = (originalDistance * (float)Math.Cos(radianAngle));
                quadrant = 3;
            }
            else if (originalAngle > 270 && originalAngle < 360)
            {
                radianAngle = (originalAngle - 270);
                radianAngle = (radianAngle * 3.14159265359f) / 180;
                verticalDistance = (originalDistance * (float)Math.Sin(radianAngle));
                horizontalDistance = (originalDistance * (float)Math.Cos(radianAngle));
                quadrant = 4;
            }

            // Exact multiples of 90 match none of the open quadrant ranges except 0. They are set
            // directly here: 0 is up, 90 is +X, 180 is +Y and 270 is -X. Angle 0 is also handled
            // by quadrant 1, which gives the same point.
            if (originalAngle == 0)
            {
                newPoint.X = position.X;
                newPoint.Y = position.Y - originalDistance;
            }

            if (originalAngle == 90)
            {
                newPoint.X = position.X + originalDistance;
                newPoint.Y = position.Y;
            }

            if (originalAngle == 180)
            {
                newPoint.X = position.X;
                newPoint.Y = position.Y + originalDistance;
            }

            if (originalAngle == 270)
            {
                newPoint.X = position.X - originalDistance;
                newPoint.Y = position.Y;
            }

            // The quadrant decides the signs. Quadrants 1 and 2 move toward +X, quadrants 3 and 4
            // toward -X, quadrants 2 and 3 toward +Y, and quadrants 1 and 4 toward -Y.
            if (quadrant == 1)
            {
                newPoint.X = position.X + horizontalDistance;
                newPoint.Y = position.Y - (verticalDistance);
            }
            else if (quadrant == 2)
            {
                newPoint.X = position.X + horizontalDistance;
                newPoint.Y = position.Y + (verticalDistance);
            }
            else if (quadrant == 3)
            {
                newPoint.X = position.X - horizontalDistance;
                newPoint.Y = position.Y + (verticalDistance);
            }
            else if (quadrant == 4)
            {
                newPoint.X = position.X - horizontalDistance;
                newPoint.Y = position.Y - (verticalDistance);
            }

            return newPoint;
        }
    }
}
