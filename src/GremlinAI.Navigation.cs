/*
 * Steers a ship owned by this AI. It turns the ship with visual banking, thrusts with speed caps,
 * brakes, switches between warp and normal engines, and plots multi-leg courses. The movement
 * methods read and write Owner state each frame, scaling turn and thrust by elapsedTime, and some
 * of them dequeue the front of OrderQueue once their goal is met. Course plotting fills the
 * ActiveWayPoints queue under GlobalStats.WayPointLock, routing legs through the empire's Subspace
 * Projector ships and planets; ThrustTowardsPosition later reads that queue to decide when to
 * leave warp. All heading math uses the facing vector (sin Rotation, -cos Rotation), so Rotation 0
 * points along negative Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ship_Game;
using Microsoft.Xna.Framework;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    #region Base

    internal partial class GremlinAI : ArtificialIntelligence
    {

        #region Overrides

		//Turns towards the given direction and thrusts forward.
        private void MoveInDirection(Vector2 direction, float elapsedTime)
        {
            // With engines knocked out the ship neither turns nor gains speed, and its current
            // velocity is left as is.
            if (Owner.EnginesKnockedOut)
                return;
            Owner.isThrusting = true;
            Vector2 vectorToTarget = Vector2.Normalize(direction);
            // The unsigned angle to the target comes from Acos of the dot with facing, and the
            // turn side from the sign of the dot with the perpendicular. Example: Rotation 0 gives
            // facing (0,-1) and left (1,0); a direction of (1,0) yields angleDiff π/2 and
            // turnDirection +1, so Rotation grows toward π/2, where facing becomes (1,0).
            var facing = new Vector2((float)(Math.Sin((double)Owner.Rotation)), -(float)(Math.Cos((double)Owner.Rotation)));
            var angleDiff =
                (float)Math.Acos(Vector2.Dot(vectorToTarget, facing));
            Vector2 left = new Vector2(-facing.Y, facing.X);
            float turnDirection = Vector2.Dot(vectorToTarget, left) > 0.0 ? 1f : -1f;

            // Beyond about 0.22 radians the ship turns and banks. Inside that cone the bank is
            // levelled as in DeRotate. Thrust is applied either way, along the current facing.
            if ((angleDiff > .22f))
            {
                Owner.isTurning = true;
                // Min caps a positive step at angleDiff but leaves a negative step unbounded, so
                // the next check clamps that side too. Example: angleDiff 0.5, rate 2 rad/s and
                // elapsed 0.1 give ±0.2; with a rate of 50 a negative step would be -5 and becomes
                // -0.5.
                float desiredRotation = Math.Min(angleDiff, turnDirection * elapsedTime * Owner.rotationRadiansPerSecond);
                if (Math.Abs(desiredRotation) > angleDiff)
                    desiredRotation = desiredRotation <= 0.0 ? -angleDiff : angleDiff;
                // The bank rolls opposite to the turn sign by one yBankAmount per frame and stops
                // growing once yRotation reaches maxBank in that direction.
                if (desiredRotation > 0 && Owner.yRotation > -Owner.maxBank)
                {
                    Owner.yRotation -= Owner.yBankAmount;

                }
                else if (desiredRotation < 0 && Owner.yRotation < Owner.maxBank)
                {
                    Owner.yRotation += Owner.yBankAmount;
                }
                Owner.Rotation += desiredRotation;
               
            }
            else
            {
                if (Owner.yRotation > 0)
                {
                    Owner.yRotation -= Owner.yBankAmount;
                    if (Owner.yRotation < 0)
                    {
                        Owner.yRotation = 0;
                    }
                }
                else if (Owner.yRotation < 0)
                {
                    Owner.yRotation += Owner.yBankAmount;
                    if (Owner.yRotation > 0)
                    {
                        Owner.yRotation = 0;
                    }
                }
            }
            // Thrust adds speed × elapsedTime along the facing each frame; the whole velocity is
            // then rescaled to at most velocityMaximum, keeping its direction.
            Owner.Velocity += Vector2.Normalize(facing) * (elapsedTime * Owner.speed);
            if ((double)Owner.Velocity.Length() > (double)Owner.velocityMaximum)
                Owner.Velocity = Vector2.Normalize(Owner.Velocity) * Owner.velocityMaximum;
        }

        //Slows to a stop.
        private void Stop(float elapsedTime)
        {
            // Warp is dropped before any braking is computed.
            Owner.HyperspaceReturn();
            // A velocity longer than the one stored in VelocityLast means speed grew since that
            // value was recorded, so the ship is halted outright instead of braked.
            if (Owner.Velocity == Vector2.Zero || Owner.Velocity.Length() > Owner.VelocityLast.Length())
            {
                Owner.Velocity = Vector2.Zero;
                return;
            }
            Vector2 facing = new Vector2((float)(Math.Sin((double)Owner.Rotation)), -(float)(Math.Cos((double)Owner.Rotation)));
            // The ship stops at once when the remaining speed is within one frame of braking at
            // velocityMaximum per second; for example, speed 40, velocityMaximum 500 and elapsed
            // 0.1 give 0.08 ≤ 0.1. By operator precedence the second test is true unless facing.X
            // and Velocity.X are both strictly positive or both strictly negative. Reverse thrust
            // is therefore applied only when the ship moves with the X sign of its heading;
            // otherwise velocity is zeroed.
            if (Owner.Velocity.Length() / Owner.velocityMaximum <= elapsedTime ||
                (facing.X <= 0 || Owner.Velocity.X <= 0) &&
                (facing.X >= 0 || Owner.Velocity.X >= 0))
                Owner.Velocity = Vector2.Zero;
            else
                Owner.Velocity += Vector2.Normalize(-facing) * (elapsedTime * Owner.velocityMaximum);
        }

        //Slows to a stop
        private void Stop(float elapsedTime, ShipGoal Goal)
        {
            Owner.HyperspaceReturn();
            // The braking matches Stop(float), but the front order is removed only when the ship
            // is found already stopped or speeding up. A ship still decelerating keeps this order
            // for later frames.
            if (Owner.Velocity == Vector2.Zero || Owner.Velocity.Length() > Owner.VelocityLast.Length())
            {
                Owner.Velocity = Vector2.Zero;
                OrderQueue.RemoveFirst();
            }
            else
            {
                Vector2 facing = new Vector2((float)(Math.Sin((double)Owner.Rotation)), -(float)(Math.Cos((double)Owner.Rotation)));
                if (Owner.Velocity.Length() / Owner.velocityMaximum <= elapsedTime ||
                    (facing.X <= 0 || Owner.Velocity.X <= 0) &&
                    (facing.X >= 0 || Owner.Velocity.X >= 0))
                    Owner.Velocity = Vector2.Zero;
                else
                    Owner.Velocity += Vector2.Normalize(-facing) * (elapsedTime * Owner.velocityMaximum);
            }
        }

        //Rolls ship upright.
        private void DeRotate()
        {
            // Moves yRotation one yBankAmount toward zero and clamps at zero so it never
            // overshoots. For example, yRotation 0.05 with yBankAmount 0.1 becomes -0.05 and is
            // then set to 0.
            if (Owner.yRotation > 0)
            {
                Owner.yRotation -= Owner.yBankAmount;
                if (Owner.yRotation < 0)
                {
                    Owner.yRotation = 0;
                }
            }
            else if (Owner.yRotation < 0)
            {
                Owner.yRotation += Owner.yBankAmount;
                if (Owner.yRotation > 0)
                {
                    Owner.yRotation = 0;
                }
            }
        }


        //Moves to within 1000 units of fleet center.
        private void MoveToWithin1000Fleet(float elapsedTime, ShipGoal goal)
        {
            // The goal is this ship's slot, the fleet position plus its FleetOffset, not the fleet
            // position itself.
            float distance = Vector2.Distance(Owner.Center, goal.fleet.Position + Owner.FleetOffset);
            // Beyond 10000 units star drive is engaged and movement continues. Under 1000 units
            // the ship leaves warp and this order is finished. Between the two it just keeps
            // moving.
            if (distance > 10000.0f)
            {
                Owner.EngageStarDrive();
            }
            else if (distance < 1000)
            {
                Owner.HyperspaceReturn();
                OrderQueue.RemoveFirst();
                return;
            }
            MoveTowardsPosition(goal.fleet.Position + Owner.FleetOffset, elapsedTime, goal.SpeedLimit);
        }

        //Recursive Get Waypoints
        private void PlotCourseToNew2(Vector2 endPos, Vector2 startPos)
        {
            // A destination within Owner.CalculateRange() needs no intermediate stops and becomes
            // the only queued point.
            float distance = Vector2.Distance(startPos, endPos);
            if (distance <= Owner.CalculateRange())
            {
                // Every enqueue onto ActiveWayPoints here happens inside GlobalStats.WayPointLock,
                // so code that takes the same lock sees whole updates.
                lock (GlobalStats.WayPointLock)
                    ActiveWayPoints.Enqueue(endPos);
                return;
            }

            // Candidates are own-empire Subspace Projector ships strictly closer to endPos than
            // startPos is. A projector is skipped when the previously added one lies within 1.5
            // projector radii of it or within 3 radii of endPos, which thins out clustered
            // projectors.
            var wayPoints = new List<Vector2>();
                foreach (Ship ship in this.Owner.loyalty.GetShips())
                {
                    if (!(ship.Name == "Subspace Projector"))
                        continue;
                    if (!(Vector2.Distance(ship.Center, endPos) < distance))
                        continue;
                    if (wayPoints.Count <= 0 || (!(Vector2.Distance(wayPoints.Last(), ship.Center) <Empire.ProjectorRadius * 1.5) &&
                         !(Vector2.Distance(wayPoints.Last(), endPos) < (Empire.ProjectorRadius * 3.0))))
                        wayPoints.Add(ship.Center);
                }
            
            {
                // Planets are considered only when FTLInSystemModifier is at most 1.0. Their
                // spacing radius grows with population: ProjectorRadius plus 10 per population
                // unit, so population 500 adds 5000. Comparing against count makes the first
                // planet always accepted, whatever projectors came before it.
                if (GlobalStats.FTLInSystemModifier <= 1.0)
                {
                    int count = wayPoints.Count();
                    foreach (Planet planet in this.Owner.loyalty.GetPlanets())
                {
                    if (!(Vector2.Distance(planet.Position, endPos) < distance))
                        continue;
                    if (wayPoints.Count <= count || (!(Vector2.Distance(wayPoints.Last(), planet.Position) < (Empire.ProjectorRadius+ (10000.0f*planet.Population/1000f)) * 1.5) &&
                         !(Vector2.Distance(wayPoints.Last(), endPos) < (Empire.ProjectorRadius + (10000.0f * planet.Population / 1000f)) * 2.0)))
                        wayPoints.Add(planet.Position);
                }
                }

                // The next hop is chosen in two passes: first the up to three candidates nearest
                // startPos, then among those the one nearest endPos. Example: candidates 10k, 20k,
                // 30k and 40k from the start keep the first three, and whichever of those is
                // closest to endPos wins.
                IOrderedEnumerable<Vector2> source =
                    wayPoints.OrderBy<Vector2, float>(
                        (Func<Vector2, float>)(point => Vector2.Distance(startPos, point)));
                var nearestToStart = new List<Vector2>();
                int candidateCount = 0;
            
                foreach (Vector2 point in source)
                {
                    nearestToStart.Add(point);
                    ++candidateCount;
                    if (candidateCount == 3)
                        break;
                }
            
                source = nearestToStart.OrderBy<Vector2, float>((Func<Vector2, float>)(point => Vector2.Distance(point, endPos)));
                
                bool waypointQueued;
                // The Count check short-circuits, so First() is never reached on an empty list. If
                // endPos is nearer than the chosen hop, the detour is skipped and endPos is queued
                // directly.
                if (wayPoints.Count() <= 0 || (double)Vector2.Distance(endPos, startPos) < (double)Vector2.Distance(startPos, source.First<Vector2>()))
                    waypointQueued = false;
                else
                {
                    // The hop is queued before the rest of the course is plotted from it, so
                    // ActiveWayPoints ends up in travel order.
                    lock (GlobalStats.WayPointLock)
                        ActiveWayPoints.Enqueue(source.First<Vector2>());
                    // Plotting continues from the hop with PlotCourseToNew, which has no projector
                    // spacing or planet-modifier filter. Each candidate is strictly closer to
                    // endPos than its leg's start, so no point can be picked twice within one
                    // plot.
                    this.PlotCourseToNew(endPos, source.First<Vector2>());
                
                waypointQueued = true;
                }  
                    
                if (waypointQueued)
                    return;
                lock (GlobalStats.WayPointLock)
                    ActiveWayPoints.Enqueue(endPos);
            }
        }

        private void PlotCourseToNew(Vector2 endPos, Vector2 startPos)
        {
            // Leg selection works as in PlotCourseToNew2, except that every projector and planet
            // closer to endPos is a candidate, with no spacing filter and regardless of
            // FTLInSystemModifier.
            float distance = Vector2.Distance(startPos, endPos);
            if ((double)distance <= (double)Owner.CalculateRange())
            {
                lock (GlobalStats.WayPointLock)
                    ActiveWayPoints.Enqueue(endPos);
                return;
            }
            
            var wayPoints = new List<Vector2>();
            foreach (Ship ship in this.Owner.loyalty.GetShips())
            {
                if (!(ship.Name == "Subspace Projector"))
                    continue;
                if (!(Vector2.Distance(ship.Center, endPos) < distance))
                    continue;
                    wayPoints.Add(ship.Center);
            }
            foreach (Planet planet in this.Owner.loyalty.GetPlanets())
            {
                if (!(Vector2.Distance(planet.Position, endPos) < distance))
                    continue;
                wayPoints.Add(planet.Position);
            }
            
            {

                IOrderedEnumerable<Vector2> source =
                    wayPoints.OrderBy<Vector2, float>((Func<Vector2, float>)(point => Vector2.Distance(startPos, point)));
                var nearestToStart = new List<Vector2>();
                int candidateCount = 0;
                
                foreach (Vector2 point in source)
                {
                    nearestToStart.Add(point);
                    ++candidateCount;
                    if (candidateCount == 3)
                        break;
                }
                
                source = nearestToStart.OrderBy<Vector2, float>((Func<Vector2, float>)(point => Vector2.Distance(point, endPos)));
                
                bool waypointQueued;
                // With no candidates, or when endPos is closer than the best hop, endPos closes
                // the route. Otherwise the hop is queued and this method calls itself from that
                // hop.
                if (wayPoints.Count() <= 0 || (double)Vector2.Distance(endPos, startPos) < (double)Vector2.Distance(startPos, source.First<Vector2>()))
                    waypointQueued = false;
                else
                {
                    
                        lock (GlobalStats.WayPointLock)
                            ActiveWayPoints.Enqueue(source.First<Vector2>());
                        this.PlotCourseToNew(endPos, source.First<Vector2>());
                    
                    waypointQueued = true;
                }
                if (waypointQueued)
                    return;
                
                lock (GlobalStats.WayPointLock)
                    ActiveWayPoints.Enqueue(endPos);
            }
        }

        //Thrusts toward position. Will use warping if possible.
        private void ThrustTowardsPosition(Vector2 Position, float elapsedTime, float speedLimit)
        {
            // A zero speedLimit means no caller limit, and the ship's normal speed is used
            // instead.
            if (speedLimit == 0)
                speedLimit = Owner.speed;

            
            // distance is measured to the real target before the aim point is shifted, so all
            // later range checks use the true distance.
            float distance = Vector2.Distance(Position, Owner.Center);
            // Outside warp the aim point is moved back by the current velocity vector, steering
            // against existing drift rather than straight at the target.
            if (Owner.engineState != Ship.MoveState.Warp)
                Position -=Owner.Velocity;


            if (!Owner.EnginesKnockedOut)
            {
                Owner.isThrusting = true;
                Vector2 vectorToTarget = Vector2.Normalize(HelperFunctions.FindVectorToTarget(Owner.Center, Position));
                var facing = new Vector2((float)(Math.Sin((double)Owner.Rotation)), -(float)(Math.Cos((double)Owner.Rotation)));
                Vector2 left = new Vector2(-facing.Y, facing.X);
                float angleDiff =
                    (float)Math.Acos(Vector2.Dot(vectorToTarget, facing));
                float turnDirection = Vector2.Dot(vectorToTarget, left) > 0.0 ? 1f : -1f;
                // When the ship is in warp, more than 0.25 rad off its heading and farther than
                // 2500 units away, it decides whether to drop out. With further waypoints it
                // judges the second queued one: within 50000 units it leaves warp above 0.65 rad
                // off, and beyond 50000 only above 1.65 rad. At exactly 50000 it stays in warp.
                if (angleDiff > .25 && distance > 2500 && Owner.engineState == Ship.MoveState.Warp)
                {
                    if (ActiveWayPoints.Count > 1)
                    {
                        Vector2 vectorToWayPoint =
                            Vector2.Normalize(HelperFunctions.FindVectorToTarget(Owner.Center, ActiveWayPoints.ElementAt(1)));
                        float angleDiff2 = (float)Math.Acos(Vector2.Dot(vectorToWayPoint, facing));
                        float distanceWaypoint =
                            Vector2.Distance(Owner.Position, ActiveWayPoints.ElementAt(1));

                        if (distanceWaypoint < 50000)
                        {
                            if (angleDiff2 > .65)
                                Owner.HyperspaceReturn();
                        }
                        else if ((double) distanceWaypoint > 50000 && angleDiff2 > 1.65)
                        {
                            Owner.HyperspaceReturn();
                        }
                    }
                    else if (Target != null)
                    {
                        // With a target, the ship leaves warp if it is more than 0.4 rad off or
                        // the target is over 25000 units away.
                        float distanceTarget = Vector2.Distance(Target.Center, Owner.Center);
                        if (angleDiff > .4)
                            Owner.HyperspaceReturn();
                        else if (distanceTarget > 25000)
                        {
                            Owner.HyperspaceReturn();
                        }
                    }
                    else if (State == AIState.AwaitingOrders && OrderQueue.Count > 0)
                    {
                        // While awaiting orders, the last queued order's planet is judged the same
                        // way, and an order without a planet keeps the ship in warp. Any case not
                        // covered by these branches drops out of warp.
                        if (OrderQueue.Last().TargetPlanet != null)
                        {
                            float distanceOrderPlanet = Vector2.Distance(OrderQueue.Last().TargetPlanet.Position, Owner.Center);
                            if (angleDiff > .4)
                                Owner.HyperspaceReturn();
                            else if (distanceOrderPlanet > 25000)
                            {
                                Owner.HyperspaceReturn();
                            }
                        }
                    }
                    else
                        Owner.HyperspaceReturn();
                        
                }

                //Drop out of warp if unit is close to target, or if we are close enough to best weapon range and have a target.
                if (hasPriorityTarget)
                {
                    // A priority target ends warp once it is within maxWeaponsRange. Otherwise
                    // warp ends within 1000 units when no priority order is set and at most one
                    // waypoint remains.
                    if (distance < Owner.maxWeaponsRange)
                    {
                        if (Owner.engineState == Ship.MoveState.Warp)
                            Owner.HyperspaceReturn();
                    }
                }
                else if (!HasPriorityOrder && !hasPriorityTarget && distance < 1000f)
                {
                    if (ActiveWayPoints.Count <= 1 && Owner.engineState == Ship.MoveState.Warp)
                        Owner.HyperspaceReturn();

                }

                
                //Roll and turn based on turn speed.
                if ((double)angleDiff > 0.025)
                {
                    
                    // The step is turnDirection times the smaller of angleDiff and this frame's
                    // turn budget, so its magnitude never exceeds angleDiff. No thrust is added
                    // while turning in this branch, so the ship coasts on its existing velocity.
                    float desiredRotation = turnDirection*Math.Min(angleDiff,
                        elapsedTime*Owner.rotationRadiansPerSecond);
                    if (desiredRotation > 0)
                    {
                        if(Owner.yRotation > (0 - Owner.maxBank))
                            Owner.yRotation -= Owner.yBankAmount;
                        
                    }
                    else if (desiredRotation < 0)
                    {
                        if(Owner.yRotation < Owner.maxBank)
                            Owner.yRotation +=Owner.yBankAmount;
                    }
                    Owner.isTurning = true;
                    Owner.Rotation += desiredRotation > angleDiff ? angleDiff : desiredRotation;
                }
                else
                {
                    // Ships outside a fleet formation warp move on their own. Being aligned within
                    // 0.025 rad here, they engage star drive beyond 7500 units out of combat or
                    // beyond 15000 units in combat.
                    if (State != AIState.FormationWarp || Owner.fleet == null)
                    {
                        if (distance > 7500 && !Owner.InCombat && angleDiff < .25f)
                        {
                            Owner.EngageStarDrive();
                        }else if (distance > 15000 && Owner.InCombat && angleDiff < .25)
                        {
                            Owner.EngageStarDrive();
                        }
                        // In warp the cap is velocityMaximum. Otherwise full normal speed is used
                        // while farther than ten times speed, e.g. beyond 2000 units for speed
                        // 200, and the caller's limit applies only on the final approach.
                        if (Owner.engineState == Ship.MoveState.Warp)
                            speedLimit = Owner.velocityMaximum;

                        else if (distance > Owner.speed*10)
                            speedLimit = Owner.speed;

                        Owner.Velocity += Vector2.Normalize(facing) * (elapsedTime * speedLimit);
                        if (Owner.Velocity.Length() > speedLimit)
                            Owner.Velocity = Vector2.Normalize(Owner.Velocity) * speedLimit;
                        return;
                    }  

                    // In formation warp, star drive waits for the whole fleet. A single ship that
                    // is not ReadyToWarp, or is below 20% stored power and not spooling, blocks
                    // it. The added 0.01 keeps the power ratio finite when PowerStoreMax is zero.
                    if (distance > 7500)
                    {
                        bool fleetready = true;
                        foreach (Ship ship in Owner.fleet.Ships)
                        {
                            if (!ship.GetAI().ReadyToWarp ||
                                (double)((float)ship.PowerCurrent / (ship.PowerStoreMax + 0.01f)) < 0.2 &&
                                !ship.isSpooling)
                            {
                                fleetready = false;
                                break;
                            }
                        }
                        speedLimit = Owner.fleet.speed ;
                        speedLimit = Owner.fleet.speed*Owner.loyalty.data.FTLModifier;
                        // Speed is then set relative to this ship's slot, the fleet's average
                        // position plus FleetOffset. Farther than 1000 from the slot but nearer
                        // the goal than the slot, the ship slows to a quarter of fleet speed.
                        // Farther than 4000 and behind the slot, it uses velocityMaximum.
                        // Otherwise, within 7500 of the slot, it matches fleet speed; for example,
                        // a ship 3000 behind its slot gets fleet speed.
                        float distToCenter = Vector2.Distance(Owner.Center, Owner.fleet.findAveragePosition() + Owner.FleetOffset);
                        float distGoalToCenter = Vector2.Distance(Owner.fleet.findAveragePosition() + Owner.FleetOffset,
                            Position);

                        float fleetradius = 1000f;
                        //Out of fleet range and ahead of the fleet: slow down.
                        if ((double)distToCenter > fleetradius && distance < distGoalToCenter)
                            speedLimit = Owner.fleet.speed * .25f;
                        //Far behind the fleet: catch up at full speed.
                        else if ((double)distToCenter > fleetradius*4 && distance > distGoalToCenter)
                            speedLimit = Owner.velocityMaximum;
                        else if (distToCenter < 7500f)
                            speedLimit = Owner.fleet.speed;


                        // Warp follows fleet readiness each frame, so one unready ship pulls this
                        // ship back to normal space.
                        if (fleetready)
                            Owner.EngageStarDrive();
                        else if (Owner.engineState == Ship.MoveState.Warp)
                            Owner.HyperspaceReturn();
                    }
                    else if (Owner.engineState == Ship.MoveState.Warp)
                    {
                        // Within 7500 units of the goal a formation ship leaves warp and keeps
                        // moving at the chosen speed.
                        Owner.HyperspaceReturn();
                    }

                    // Velocity keeps its direction but its length is limited to the speedLimit
                    // chosen above.
                    Owner.Velocity += Vector2.Normalize(facing) * (elapsedTime * speedLimit);
                    if (Owner.Velocity.Length() > speedLimit)
                        Owner.Velocity = Vector2.Normalize(Owner.Velocity) * speedLimit;
                }
            }
        }
        #endregion
    }
    #endregion

}
