/*
 * Gives a ship AI two orders. The first is a manual move that plots a waypoint path and rebuilds
 * the goal queue from it. The second is a colonist-transport order that picks planets by rounded
 * travel time and population, then queues a move plus a pickup or drop-off goal. The transport
 * order calls the move order first and appends its own goal after, relying on the move to have
 * cleared and refilled the queue. Access to the waypoint list is guarded by the shared
 * GlobalStats.WayPointLock.
 */
using Ship_Game;
using Ship_Game.Gameplay;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Stardrive_RalreVex.Mods
{
    partial class GremlinAI : ArtificialIntelligence
    {
        /// <summary>
        /// Drops any target, plots a path to the position, and replaces the goal queue with goals
        /// built from that path.
        /// </summary>
        new public void OrderMoveTowardsPosition(Vector2 position, float desiredFacing, Vector2 fVec,
            bool ClearOrders)   // This function is mostly meant for GUI ship movement - to reset the AI in case the automatic AI has taken control. Behaviour is a bit different on the GUI side.
        {
            Target = (Ship_Game.Gameplay.Ship)null;
            this.hasPriorityTarget = false;

            Vector2 vectorToTarget = HelperFunctions.FindVectorToTarget(this.Owner.Center, position);
            vectorToTarget = Vector2.Normalize(vectorToTarget);

            Vector2 forward = new Vector2((float)Math.Sin((double)this.Owner.Rotation), -(float)Math.Cos((double)this.Owner.Rotation));
            Vector2 right;
            right.X = -forward.Y;
            right.Y = forward.X;

            // Acos of the dot of two unit vectors gives the angle in radians (0 to pi), not a dot
            // product; 0.2 rad is about 11.5 degrees. If the position equals the ship's centre,
            // normalizing a zero vector gives NaN, the comparison is false and no hyperspace
            // return happens.
            float forwardDotProduct = (float)Math.Acos((double)Vector2.Dot(vectorToTarget, forward));
            float rightDotProduct = Vector2.Dot(vectorToTarget, right);

            if (forwardDotProduct > .2f)    // if not already in position
            {
                this.Owner.HyperspaceReturn();
            }
            // The goal queue is always emptied. Waypoints are only emptied when ClearOrders is
            // true; otherwise the new path is appended after the last existing waypoint.
            this.OrderQueue.Clear();
            if (ClearOrders)
            {
                bool lockTaken = false;
                try
                {
                    // The lockTaken form means Exit runs only if Enter actually acquired the lock.
                    Monitor.Enter((object)GlobalStats.WayPointLock, ref lockTaken);
                    this.ActiveWayPoints.Clear();
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit((object)GlobalStats.WayPointLock);
                }
            }
            // Only ships of the player's empire get HasPriorityOrder set.
            if (ArtificialIntelligence.universeScreen != null && (this.Owner.loyalty == EmpireManager.GetEmpireByName(ArtificialIntelligence.universeScreen.PlayerLoyalty)))
            {
                this.HasPriorityOrder = true;
            }
            this.State = AIState.MoveTo;
            this.MovePosition = position;
            try
            {
                // If plotting throws, the waypoint list is emptied, so the loop below adds no
                // goals and the ship is left in MoveTo with an empty queue.
                PlotCourseToNew(position, this.ActiveWayPoints.Count > 0 ? this.ActiveWayPoints.Last<Vector2>() : this.Owner.Center);
            }
            catch
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)GlobalStats.WayPointLock, ref lockTaken);
                    this.ActiveWayPoints.Clear();
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit((object)GlobalStats.WayPointLock);
                }
            }

            FinalFacingVector = fVec;
            DesiredFacing = desiredFacing;


            bool lockTaken1 = false;
            try
            {
                Monitor.Enter(GlobalStats.WayPointLock, ref lockTaken1);
                // For one waypoint the goal sequence is rotate toward it, move to within 1000, stop,
                // apply final facing, rotate to face the move position. Only the first waypoint gets
                // the leading rotate. Only the last gets the stop and the two facing goals.
                for (int i = 0; i < this.ActiveWayPoints.Count; i++)
                {

                    Vector2 point = this.ActiveWayPoints.ToArray()[i];
                    if (i != 0)
                    {
                        // Middle waypoints get only a move goal, capped at the ship's current
                        // speed.
                        Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal moveOrder = new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.MoveToWithin1000, point, desiredFacing);
                        moveOrder.SpeedLimit = (float)this.Owner.speed;
                        this.OrderQueue.AddLast(moveOrder);
                    }
                    else
                    {
                        this.OrderQueue.AddLast(new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.RotateToFaceMovePosition, point, 0.0f));
                        Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal moveOrder = new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.MoveToWithin1000, point, desiredFacing);
                        moveOrder.SpeedLimit = (float)this.Owner.speed;
                        this.OrderQueue.AddLast(moveOrder);
                    }
                    // For three waypoints the queue ends up as Rotate, Move p0, Move p1, Move p2,
                    // Stop, ApplyFinalFacing, Rotate: seven goals.
                    if (i == this.ActiveWayPoints.Count - 1)
                    {
                        Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal stopAtEndOfMove = new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.StopAtEndOfMove, point, desiredFacing);
                        stopAtEndOfMove.SpeedLimit = (float)this.Owner.speed;
                        this.OrderQueue.AddLast(stopAtEndOfMove);
                        Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal finishMove = new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.ApplyFinalMovementFacing, point, 0.0f);
                        finishMove.SpeedLimit = (float)this.Owner.speed;
                        this.OrderQueue.AddLast(finishMove);

                        // Unlike the leading rotate, which uses 0, this one carries desiredFacing.
                        this.OrderQueue.AddLast(new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.RotateToFaceMovePosition, point, desiredFacing));
                    }
                }
            }
            finally
            {
                if (lockTaken1)
                    Monitor.Exit(GlobalStats.WayPointLock);
            }
        }


        /// <summary>
        /// Branches on carried colonists. With colonists it picks a drop-off planet. Without them
        /// it picks both a pickup planet and a later drop-off. The start and end fields carry these
        /// choices between calls.
        /// </summary>
        new public void OrderTransportPassengers2()
        {
            // Adds the key with zero so the indexer on the next check cannot throw.
            if (!Owner.GetCargo().ContainsKey("Colonists_1000"))
            {
                Owner.GetCargo().Add("Colonists_1000", 0);
            }

            if (Owner.GetCargo()["Colonists_1000"] > 0)
            {
                List<Planet> destinations = new List<Planet>();
                foreach (Planet p in Owner.loyalty.GetPlanets())
                {
                    // With no area of operation every empire planet is a candidate. Otherwise only
                    // planets inside a rectangle count. A planet in two overlapping rectangles is
                    // added twice, which does not change which one sorts first.
                    if (Owner.AreaOfOperation.Count <= 0)
                    {
                        // Requires the planet to be more than half empty: MaxPopulation 4000 with
                        // Population 1500 gives 2500 > 2000, so it qualifies. The planet the
                        // colonists came from is excluded.
                        if (p.MaxPopulation - p.Population > 0.5 * p.MaxPopulation && (p != start))
                        {
                            destinations.Add(p);
                        }
                    }
                    else
                        foreach (Rectangle rect in Owner.AreaOfOperation)
                        {
                            if (GremlinAgentComponent.CheckIntersection(rect, p.Position))
                                if (p.MaxPopulation - p.Population > 0.5 * p.MaxPopulation && (p != start))
                                {
                                    destinations.Add(p);
                                }
                        }
                }
                if (destinations.Count > 0)
                    end = destinations.OrderBy((dest => (Math.Ceiling(Vector2.Distance(Owner.Position, dest.Position) / (Owner.GetFTLSpeed() + 1))))).ThenBy((dest =>
                    {
                        return dest.Population / (float)dest.MaxPopulation;
                    })).FirstOrDefault<Ship_Game.Planet>();

                // This clear matters when end is null: the ship is then left with no goals.
                OrderQueue.Clear();

                if (end != null)
                {
                    // The move sets MoveTo, and State is then overwritten with Orbit. DropOffGoods
                    // lands after the move's final rotate goal.
                    OrderMoveTowardsPosition(end.Position, 0.0f, new Vector2(0.0f, -1f), true);
                    State = AIState.Orbit;
                    OrderQueue.AddLast(new Ship_Game.Gameplay.ArtificialIntelligence.ShipGoal(Ship_Game.Gameplay.ArtificialIntelligence.Plan.DropOffGoods, Vector2.Zero, 0f));
                }
            }
            else //pick a planet to pick the cargo up from
            {
                OrderQueue.Clear();

                List<Planet> destinations = new List<Planet>();
                foreach (Planet p in Owner.loyalty.GetPlanets())
                {

                    if (Owner.AreaOfOperation.Count <= 0)
                    {
                        // Pickup sources need more than 1500 population. Outside an area of
                        // operation, the current end planet is also excluded.
                        if (p.Population > 1500 && (p != end))
                        {
                            destinations.Add(p);
                        }
                    }
                    else
                        foreach (Rectangle rect in Owner.AreaOfOperation)
                        {
                            if (GremlinAgentComponent.CheckIntersection(rect, p.Position))
                                if (p.Population > 1500)
                                {
                                    destinations.Add(p);
                                }
                        }
                }
                if (destinations.Count > 0)
                    start = destinations.OrderBy((dest => (Math.Ceiling(Vector2.Distance(Owner.Position, dest.Position) / (Owner.GetFTLSpeed() + 1))))).ThenBy((dest =>
                    {
                        // The tie-break favours the planet with the least free room in absolute
                        // terms.
                        return dest.MaxPopulation - dest.Population;
                    })).FirstOrDefault<Ship_Game.Planet>();

                // A second pass chooses where the colonists will go. It skips start and needs a
                // planet over half empty with under 1000 population.
                destinations = new List<Planet>();
                foreach (Planet p in Owner.loyalty.GetPlanets())
                {
                    if (p != start)
                    {

                        if (Owner.AreaOfOperation.Count <= 0)
                        {
                            if (p.MaxPopulation - p.Population > 0.5 * p.MaxPopulation && p.Population < 1000)
                            {
                                destinations.Add(p);
                            }
                        }
                        else
                            foreach (Rectangle rect in Owner.AreaOfOperation)
                            {
                                if (GremlinAgentComponent.CheckIntersection(rect, p.Position))
                                    if (p.MaxPopulation - p.Population > 0.5 * p.MaxPopulation && p.Population < 1000 && (p != start))
                                    {
                                        destinations.Add(p);
                                    }
                            }
                    }
                }
                if (destinations.Count > 0)
                    end = destinations.OrderBy((dest => (Math.Ceiling(Vector2.Distance(Owner.Position, dest.Position) / (Owner.GetFTLSpeed() + 1))))).ThenBy((dest =>
                    {
                        return dest.Population / (float)dest.MaxPopulation;
                    })).FirstOrDefault<Ship_Game.Planet>();

                // When a pass finds no candidate, start or end keeps its value from an earlier
                // call. The move is ordered only when both are set.
                if (start != null && end != null)
                {
                    OrderMoveTowardsPosition(start.Position, 0.0f, new Vector2(0.0f, -1f), true);
                    // The pickup is appended after the move goals, so it runs once the ship
                    // reaches start.
                    OrderQueue.AddLast(new ShipGoal(Plan.PickupGoods, Vector2.Zero, 0.0f));
                }
                // State becomes Orbit even when no move was ordered, leaving the ship with an
                // empty queue.
                State = AIState.Orbit;
            }
        }
    }
}
