/*
 * Per-frame movement and combat manoeuvres for a ship's AI. Each method runs once per frame with
 * that frame's elapsedTime and writes straight to Owner's Rotation, Velocity and bank (yRotation).
 * Combat routines choose a goal point or facing and pass it to ThrustTowardsPosition,
 * MoveTowardsPosition or RotateToFacing, which apply one frame of turn and thrust. Order routines
 * act on the head of OrderQueue and remove it once their condition holds, so the next order runs
 * on a later frame; several also dequeue ActiveWayPoints under GlobalStats.WayPointLock. Fields
 * such as runTimer, AttackRunStarted, AttackRunAngle, OrbitalAngle and DistanceLast carry state
 * from frame to frame.
 */
#region

using System;
using Microsoft.Xna.Framework;
using System.Linq;
using Ship_Game;
using Ship_Game.Gameplay;

#endregion

namespace Stardrive_RalreVex.Mods
{
    internal partial class GremlinAI : ArtificialIntelligence
    {
        /// <summary>
        /// Keeps the target inside weapons range and turns the nose onto it. Beyond range it only
        /// closes in. Inside 75% of range it brakes against the facing while it is still closing,
        /// so it holds off rather than drifting in.
        /// </summary>
        new void DoNonFleetArtillery(float elapsedTime)
        {
            // Heading convention used throughout: a rotation of 0 points along -Y, forward is (sin
            // r, -cos r), and right is forward turned a quarter clockwise, (cos r, sin r).
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            Vector2 vectorToTarget = HelperFunctions.FindVectorToTarget(Owner.Center, Target.Center);
            // Angle between the nose and the target bearing, from 0 (dead ahead) to pi (directly
            // behind).
            var theta = (float)Math.Acos(Vector2.Dot(vectorToTarget, forward));

            float TargetDistance = Vector2.Distance(Owner.Center, Target.Center);
            if (TargetDistance > Owner.maxWeaponsRange)
            {
               ThrustTowardsPosition(Target.Center, elapsedTime, Owner.speed);
                return;
            }
            // The ship is closing if its position one frame ahead is nearer the target than it is
            // now.
            if (TargetDistance < Owner.maxWeaponsRange*.75f && Vector2.Distance(Owner.Center + Owner.Velocity * elapsedTime, Target.Center) < TargetDistance)
            {
                // Reverse thrust is one frame of velocityMaximum along -forward. With
                // velocityMaximum 500 and elapsedTime 0.02 that subtracts 10 from the speed along
                // the facing.
                Owner.Velocity = Owner.Velocity + Vector2.Normalize(-forward) * (elapsedTime * Owner.velocityMaximum);
            }

            // Within 0.02 rad the ship counts as on target and stops turning.
            if (theta <= .02f)
            {
                DeRotate();
                return;
            }
            float dotRight = Vector2.Dot(vectorToTarget, right);
            // A positive dot with right means the target lies to the right, so the turn is +1;
            // otherwise it is -1.
            float directionToFace = dotRight > 0 ? 1f : -1f;
            RotateToFacing(elapsedTime, theta, directionToFace);
        }

        /// <summary>
        /// Steers toward a point on a 1500-unit circle about the ship at OrbitalAngle. Once that
        /// point is within 1500 of Owner, the angle steps back 15 degrees and the aim moves to a
        /// 2500-unit circle, so the ship keeps chasing a point ahead of it around the ship.
        /// </summary>
        private void OrbitShipLeft(Ship ship, float elapsedTime)
        {
            OrbitPos = GeneratePointOnCircle(OrbitalAngle, ship.Center, 1500f);
            if (Vector2.Distance(OrbitPos, Owner.Center) < 1500f)
            {
                OrbitalAngle -= 15;
                if (OrbitalAngle >= 360)
                    OrbitalAngle -= 360;
                OrbitPos = GeneratePointOnCircle(OrbitalAngle, ship.Position, 2500f);
            }
            ThrustTowardsPosition(OrbitPos, elapsedTime, Owner.speed);
        }

        /// <summary>
        /// Strafing run with state kept in runTimer and AttackRunStarted. Far away it resets and
        /// closes in. Inside 35% of weapons range it crosses the target at a sideways angle, then
        /// switches to artillery.
        /// </summary>
        new void DoAttackRun(float elapsedTime)
        {
            float distance = Vector2.Distance(Owner.Center, Target.Center);
            
            // Both tests must pass for the ship to close. Example: maxWeaponsRange 1000, Radius
            // 50, Target.Radius 30 gives 180 and 500, so the ship closes above 500 and runs below
            // 350. Between 350 and 500 it changes nothing this frame.
            if (distance > Owner.Radius * 3f + Target.Radius && distance > Owner.maxWeaponsRange * .5f)
            {
                // Leaving run range resets the run, so the next approach picks a new angle.
                runTimer = 0;
                AttackRunStarted = false;
                ThrustTowardsPosition(Target.Center, elapsedTime, Owner.speed);
                return;
            }
            if (distance < Owner.maxWeaponsRange *.35f)
            {
                runTimer += elapsedTime;
                // After 7 seconds inside run range the run gives way to artillery alone.
                if (runTimer > 7)
                {
                    DoNonFleetArtillery(elapsedTime);
                    return;
                }

                // Aims at where the target will be after one second of its current velocity.
                Vector2 pos = Target.Center + Target.Velocity;

                aiNewDir += findVectorToTarget(Owner.Center, pos) * 0.35f;


                // The run angle is chosen once per run, the first frame the ship is within three
                // times the summed radii.
                if ((double)distance < ((double)Owner.Radius + (double)Target.Radius) * 3.0 && !AttackRunStarted)
                {
                    AttackRunStarted = true;
                    int random = (int)(Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(1f, 100f);
                    // A roll of 1 to 50 picks one side and 51 to 100 the other, each with the same
                    // odds.
                    random = random <= 50 ? 1 : -1;
                    // The run bearing, in degrees, is the current heading plus or minus 75 to 100.
                    // Example: heading 90 and a roll of -80 give a bearing of 10.
                    AttackRunAngle = (float)(random *  (Owner.GetSystem() != null ? Owner.GetSystem().RNG : universeScreen.DeepSpaceRNG).RandomBetween(75f, 100f) + (double)MathHelper.ToDegrees(Owner.Rotation));
                    AttackVector = findPointFromAngleAndDistance(Owner.Center, AttackRunAngle, 1500f);
                }
                // Recomputed every frame from the ship's current centre, so the aim point stays
                // 1500 ahead along the fixed bearing instead of being a fixed spot in space.
                AttackVector = findPointFromAngleAndDistance(Owner.Center, AttackRunAngle, 1500f);

                MoveInDirection(AttackVector, elapsedTime);
                // From 2 seconds into the run the ship also turns and brakes as in artillery while
                // still moving along the run bearing.
                if (runTimer > 2)
                {
                    DoNonFleetArtillery(elapsedTime);
                    
                }
            }
        }
        /// <summary>
        /// Holding still takes two phases. While moving, the ship lines up with its own velocity
        /// and then calls Stop. Once stationary, it only turns to face the target.
        /// </summary>
        new void DoHoldPositionCombat(float elapsedTime)
        {
            // Normalizing a zero velocity would give NaN, so the alignment phase runs only while
            // the ship is moving.
            if (Owner.Velocity.Length() > .0f)
            {
                var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
                var right = new Vector2(-forward.Y, forward.X);
                var theta = (float)Math.Acos(Vector2.Dot(Vector2.Normalize(Owner.Velocity), forward));

                float dotRight = Vector2.Dot(Vector2.Normalize(Owner.Velocity), right);
                float directionToFace = dotRight > 0 ? 1f : -1f;
                // Alignment here only needs to be within 0.2 rad, looser than the 0.02 used for
                // facing a target.
                if (theta <= 0.2f)
                {
                    Stop(elapsedTime);
                    return;
                }
                RotateToFacing(elapsedTime, theta, directionToFace);
                return;
            }
            var forward2 = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right2 = new Vector2(-forward2.Y, forward2.X);
            Vector2 vectorToTarget2 = HelperFunctions.FindVectorToTarget(Owner.Center, Target.Center);
            var theta2 = (float)Math.Acos(Vector2.Dot(vectorToTarget2, forward2));

            if (theta2 <= .02f)
            {
                DeRotate();
                return;
            }
            float dotRight2 = Vector2.Dot(vectorToTarget2, right2);
            float directionToFace2 = dotRight2 > 0 ? 1f : -1f;
            RotateToFacing(elapsedTime, theta2, directionToFace2);
        }
        /// <summary>
        /// Keeps the artillery stance every frame and launches boarding craft when the troops
        /// aboard clearly outmatch the target's defences.
        /// </summary>
        new void DoAssaultShipCombat(float elapsedTime)
        {
            DoNonFleetArtillery(elapsedTime);

            float TroopStrengthOnBoard = 0f;
            foreach (Troop troop in Owner.TroopList)
                TroopStrengthOnBoard += troop.Strength;

            float targetDefensePower = 0f;
            if (Target != null && Target is Ship)
            {
                targetDefensePower = ((Target as Ship).MechanicalBoardingDefense + (Target as Ship).TroopBoardingDefense);
            }
            Ship enemyShip = Target as Ship;

            // Launch test: half the troop strength aboard must exceed the target's mechanical plus
            // troop boarding defence. Example: 10 strength against a defence of 4 launches (5 >
            // 4); against a defence of 5 it does not. A target that is not a Ship has a defence of
            // 0 but fails the enemyShip null test.
            if (TroopStrengthOnBoard / 2f > targetDefensePower &&
                enemyShip != null && enemyShip.GetStrength() > 0 && Owner.GetHangars().Count > 0)
            {
                Owner.ScrambleAssaultShips();

                foreach (ShipModule hangar in Owner.GetHangars())
                {
                    //Don't care about empty hangars
                    if (hangar.GetHangarShip() == null) continue;

                    if (Target != null)
                    {
                        // Only hangar ships whose role is "troop" get boarding orders, and only
                        // against the five larger roles listed.
                        if (hangar.GetHangarShip().Role == "troop")
                        {
                            if (((Target as Ship).Role == "frigate" ||
                                 (Target as Ship).Role == "carrier" ||
                                 (Target as Ship).Role == "corvette" ||
                                 (Target as Ship).Role == "cruiser" ||
                                 (Target as Ship).Role == "capital"))
                            {
                                hangar.GetHangarShip().GetAI().OrderTroopToBoardShip(Target as Ship);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Flees directly away from the average bearing of nearby hostile ships, aiming at a point
        /// 7500 units out on the opposite side.
        /// </summary>
        new void DoEvadeCombat(float elapsedTime)
        {
            Vector2 vectorSum;
            vectorSum = Vector2.Zero;
            int hostileCount = 0;
            foreach (ShipWeight shipWeight in NearbyShips)
            {
                if (shipWeight.ship.loyalty != Owner.loyalty)
                {
                    // Any ship of another loyalty counts as hostile if that loyalty is a faction,
                    // or if Owner's empire is at war with it.
                    if (shipWeight.ship.loyalty.isFaction || Owner.loyalty.GetRelations()[shipWeight.ship.loyalty].AtWar)
                    {
                        vectorSum = vectorSum + findVectorToTarget(Owner.Center, shipWeight.ship.Center);
                        ++hostileCount;
                    }
                }
            }
            // With no hostile ships nearby the ship keeps its current motion.
            if (hostileCount == 0)
                return;
            Vector2 averageDirection = vectorSum / (float)hostileCount;
            Vector2 vector = Vector2.Normalize(averageDirection);
            Vector2 position = Vector2.Negate(vector);
            Vector2 pos = position * 7500f;
            ThrustTowardsPosition(pos + Owner.Center, elapsedTime, Owner.speed);
        }

        /// <summary>
        /// Turns toward the goal's MovePosition. While the error is above 0.2 rad the ship also
        /// leaves hyperspace. Once within 0.2 rad it pops the current order.
        /// </summary>
        new void RotateToFaceMovePosition(float elapsedTime, ShipGoal goal)
        {
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            Vector2 vectorToTarget = HelperFunctions.FindVectorToTarget(Owner.Center, goal.MovePosition);
            var theta = (float)Math.Acos(Vector2.Dot(vectorToTarget, forward));
            if (theta > .2f)
            {
                Owner.HyperspaceReturn();
                float dotRight = Vector2.Dot(vectorToTarget, right);
                float directionToFace = dotRight > 0 ? 1f : -1f;
                RotateToFacing(elapsedTime, theta, directionToFace);
                 return;
            }
            if (OrderQueue.Count > 0)
                OrderQueue.RemoveFirst();
        }


        /// <summary>
        /// Flies a hangar craft back to its mothership, then removes the craft and frees its hangar
        /// for a relaunch.
        /// </summary>
        void DoReturnToHangar(float elapsedTime)
        {
            // Without a live mothership every order is dropped, not only this one.
            if (Owner.Mothership == null || !Owner.Mothership.Active)
            {
                OrderQueue.Clear();
                return;
            }
            ThrustTowardsPosition(Owner.Mothership.Center, elapsedTime, Owner.speed);

            if (Vector2.Distance(Owner.Center,Owner.Mothership.Center)  < 1000f)
            {
                // A single troop aboard goes back into the mothership if it has spare troop
                // capacity; otherwise it is lost with the craft.
                if (Owner.Mothership.TroopCapacity > Owner.Mothership.TroopList.Count
                    && Owner.TroopList.Count == 1)
                {
                    Owner.Mothership.TroopList.Add(Owner.TroopList[0]);
                }
                Owner.QueueTotalRemoval();

                foreach (ShipModule hangar in Owner.Mothership.GetHangars())
                {
                    // Only the hangar holding this craft is reset. Its timer restarts from the
                    // constant and its slot's ship Guid is cleared.
                    if (hangar.GetHangarShip() != Owner)
                        continue;
                    hangar.SetHangarShip(null);
                    hangar.hangarTimer = hangar.hangarTimerConstant;
                    hangar.installedSlot.HangarshipGuid = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Orbits the target planet until within 2500 units. Then it clears all orders, credits the
        /// planet with half of Owner.GetCost for its empire as production, and removes the ship.
        /// </summary>
        new void ScrapShip(float elapsedTime, ShipGoal goal)
        {
            if (Vector2.Distance(goal.TargetPlanet.Position, Owner.Center) >= 2500f)
            {
                DoOrbit(goal.TargetPlanet, elapsedTime);
                return;
            }
            OrderQueue.Clear();
            goal.TargetPlanet.ProductionHere = goal.TargetPlanet.ProductionHere + Owner.GetCost(Owner.loyalty) / 2f;
            Owner.QueueTotalRemoval();
        }

        /// <summary>
        /// Turns to goal.DesiredFacing, an angle in radians, by projecting it to a unit point from
        /// the origin to get a direction. Pops the order once within 0.02 rad.
        /// </summary>
        void RotateToDesiredFacing(float elapsedTime, ShipGoal goal)
        {
            Vector2 pos = HelperFunctions.findPointFromAngleAndDistanceUsingRadians(Vector2.Zero, goal.DesiredFacing, 1f);
            Vector2 vectorToTarget = HelperFunctions.FindVectorToTarget(Vector2.Zero, pos);
            Vector2 vectorToTargetNorm = Vector2.Normalize(vectorToTarget);
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            var theta = (float)Math.Acos(Vector2.Dot(vectorToTargetNorm, forward));

            float dotRight = Vector2.Dot(vectorToTargetNorm, right);
            float directionToFace = dotRight > 0 ? 1f : -1f;
            if (theta <= 0.02f)
            {
                OrderQueue.RemoveFirst();
                return;
            }
            RotateToFacing(elapsedTime, theta, directionToFace);
        }

        /// <summary>
        /// Thrusts toward goal.MovePosition and pops the order within an arrival radius. The radius
        /// is 1500 normally, but 15000 at warp while further waypoints remain, so warping ships can
        /// advance to the next waypoint early.
        /// </summary>
        void MoveToWithin1000(float elapsedTime, ShipGoal goal)
        {
            float distanceToMove = Vector2.Distance(Owner.Center, goal.MovePosition);
            ThrustTowardsPosition(goal.MovePosition, elapsedTime, Owner.speed);
            if (ActiveWayPoints.Count <= 1)
            {
                if (distanceToMove <= 1500)
                {
                    lock (GlobalStats.WayPointLock)
                    {
                        // The last waypoint is dequeued only if more than one remains, so it stays
                        // in ActiveWayPoints.
                        if (ActiveWayPoints.Count > 1) ActiveWayPoints.Dequeue();
                        if (OrderQueue.Count > 0) OrderQueue.RemoveFirst();
                    }
                }                
            }
            else
            {
                if (Owner.engineState == Ship.MoveState.Warp)
                {
                    if (distanceToMove <= 15000)
                    {
                        lock (GlobalStats.WayPointLock)
                        {
                            ActiveWayPoints.Dequeue();
                            if (OrderQueue.Count > 0) OrderQueue.RemoveFirst();
                        }
                    }
                }
                else if (distanceToMove <= 1500)
                {
                    lock (GlobalStats.WayPointLock)
                    {
                        ActiveWayPoints.Dequeue();
                        if (OrderQueue.Count > 0) OrderQueue.RemoveFirst();
                    }
                }
            }
        }

        /// <summary>
        /// Flies to this ship's slot in the formation, the fleet position plus FleetOffset, at the
        /// fleet's speed. Ends within 100 units.
        /// </summary>
        void MakeFinalApproachFleet(float elapsedTime, ShipGoal Goal)
        {
            float distance = Vector2.Distance(Owner.Center, Goal.fleet.Position + Owner.FleetOffset);
            // The approach also ends as soon as the distance grows from the last frame, meaning
            // the ship has passed its fleet slot. A last distance of zero means the approach has
            // just begun; an ended approach leaves zero for the next one.
            if (distance < 100f || DistanceLast > 0f && distance > DistanceLast)
            {
                OrderQueue.RemoveFirst();
                distance = 0f;
            }
            else
            {
                MoveTowardsPosition(Goal.fleet.Position + Owner.FleetOffset, elapsedTime, Goal.fleet.speed);
            }
            DistanceLast = distance;
        }

        /// <summary>
        /// One frame of turn and thrust toward Position, capped at speedLimit. A limit of 0 means
        /// 200.
        /// </summary>
        void MoveTowardsPosition(Vector2 Position, float elapsedTime, float speedLimit)
        {
            if (speedLimit == 0)
                speedLimit = 200;
            // Subtracting one second of current velocity from the aim point makes the ship steer
            // against its drift instead of past the target.
            Position -= Owner.Velocity;
            // With engines knocked out the ship neither turns nor thrusts and keeps its velocity.
            if (Owner.EnginesKnockedOut)
                return;
            Owner.isThrusting = true;
            Vector2 vectorToTarget = Vector2.Normalize(HelperFunctions.FindVectorToTarget(Owner.Center, Position));
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            var theta = (float)Math.Acos(Vector2.Dot(vectorToTarget, forward));

            float dotRight = Vector2.Dot(vectorToTarget, right);
            float directionToFace = dotRight > 0 ? 1f : -1f;
            if (theta > 0.02)
            {
                Owner.isTurning = true;
                // The step is one frame of turn rate, capped by theta in either direction.
                float rta = directionToFace * Math.Min(theta, elapsedTime * Owner.rotationRadiansPerSecond);

                if (rta != 0.0)
                {
                    // Each turning frame banks one yBankAmount step: right turns toward -maxBank,
                    // left turns toward +maxBank, stopping once the limit is passed.
                    if (rta > 0f)
                    {
                        if (Owner.yRotation > -Owner.maxBank)
                            Owner.yRotation -= Owner.yBankAmount;
                    }
                    else if (rta < 0.0 && Owner.yRotation < Owner.maxBank)
                        Owner.yRotation += Owner.yBankAmount;

                    Owner.Rotation = Owner.Rotation + rta;
                }
            }
            // While spooling for FTL the cap is scaled by the empire's FTLModifier.
            if (Owner.isSpooling)
                speedLimit *= Owner.loyalty.data.FTLModifier;
            // Thrust is added along the facing, not toward the target, so a ship still turning
            // drifts wide. Afterwards the total speed is clamped to the cap. Example: cap 300 and
            // elapsedTime 0.1 add 30 per frame.
            Owner.Velocity = Owner.Velocity + Vector2.Normalize(forward) * (elapsedTime * speedLimit);
            if ((double)Owner.Velocity.Length() <= speedLimit)
                return;
            Owner.Velocity = Vector2.Normalize(Owner.Velocity) * speedLimit;
        }

        /// <summary>
        /// Same as the capped overload but limited by Owner.speed. It stops dead within 50 units of
        /// Position and slows near it.
        /// </summary>
        void MoveTowardsPosition(Vector2 Position, float elapsedTime)
        {
            if (Vector2.Distance(Owner.Center, Position) < 50)
            {
                Owner.Velocity = new Vector2();
                return;
            }
            Position -= Owner.Velocity;
            if (Owner.EnginesKnockedOut)
                return;
            Owner.isThrusting = true;
            Vector2 vectorToTarget = Vector2.Normalize(HelperFunctions.FindVectorToTarget(Owner.Center, Position));
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            var theta = (float)Math.Acos(Vector2.Dot(vectorToTarget, forward));
            float dotRight = Vector2.Dot(vectorToTarget, right);
            float directionToFace = dotRight > 0 ? 1f : -1f;

            if (theta > 0.02)
            {
                Owner.isTurning = true;
                float rta = directionToFace * Math.Min(theta, elapsedTime * Owner.rotationRadiansPerSecond);
                if (rta > 0f)
                {
                    if (Owner.yRotation > -Owner.maxBank)
                        Owner.yRotation -= Owner.yBankAmount;
                }
                else if (rta < 0.0 && Owner.yRotation < Owner.maxBank)
                    Owner.yRotation += Owner.yBankAmount;

                Owner.Rotation = Owner.Rotation + rta;
            }
            float speedLimit = Owner.speed;
            if (Owner.isSpooling)
                speedLimit *= Owner.loyalty.data.FTLModifier;
            else if (Vector2.Distance(Position, Owner.Center) < speedLimit)
                speedLimit = Vector2.Distance(Position, Owner.Center) * .75f;
            Owner.Velocity = Owner.Velocity + Vector2.Normalize(forward) * (elapsedTime * speedLimit);
            if ((double)Owner.Velocity.Length() <= speedLimit)
                return;
            Owner.Velocity = Vector2.Normalize(Owner.Velocity) * speedLimit;
        }

        /// <summary>
        /// Ends a straight approach once the ship can coast the rest, and gives up on the approach
        /// when the ship stalls or strays too far from the planet of its last order.
        /// </summary>
        void MakeFinalApproach(float elapsedTime, ShipGoal Goal)
        {
            Owner.HyperspaceReturn();
            Vector2 velocity = Owner.Velocity;
            float distance = Vector2.Distance(Owner.Center, Goal.MovePosition);
            // Seconds at the goal's SpeedLimit that match the current speed; compared below
            // against the time to cover the remaining distance.
            float time = velocity.Length() / Goal.SpeedLimit;
            ShipGoal goal = OrderQueue.Last();
            // Because && binds tighter than ||, either condition alone resets the queue. The first
            // is a last order on a planet, with no fleet and the ship over 7500 units from that
            // planet. The second is a distance exactly equal to last frame's, meaning no progress.
            // Both keep only the last order.
            if ((goal.TargetPlanet != null) && (Owner.fleet == null) && Vector2.Distance(goal.TargetPlanet.Position, Owner.Center) > 7500f || DistanceLast == distance)
            {
                OrderQueue.Clear();
                OrderQueue.AddFirst(goal);
                return;
            }
            // The test reduces to distance <= current speed + 0.005 * SpeedLimit. Example: limit
            // 200 and speed 200 pop the order at 201 units or less.
            if ((double) (distance / Goal.SpeedLimit) <= (double) time + 0.00499999988824129)
            {
                OrderQueue.RemoveFirst();
            }
            else
            {
                ThrustTowardsPosition(Goal.MovePosition, elapsedTime, Goal.SpeedLimit);
            }
            DistanceLast = distance;
        }

        /// <summary>
        /// Turns the nose onto the direction of travel and pops the order within 0.2 rad. A ship
        /// that is not moving pops at once, since its velocity has no direction.
        /// </summary>
        void RotateInLineWithVelocity(float elapsedTime, ShipGoal Goal)
        {
            if (Owner.Velocity == Vector2.Zero)
            {
                OrderQueue.RemoveFirst();
                return;
            }
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            var right = new Vector2(-forward.Y, forward.X);
            var theta = (float)Math.Acos(Vector2.Dot(Vector2.Normalize(Owner.Velocity), forward));

            float dotRight = Vector2.Dot(Vector2.Normalize(Owner.Velocity), right);
            float directionToFace = dotRight > 0 ? 1f : -1f;
            if (theta <= 0.2f)
            {
                OrderQueue.RemoveFirst();
                return;
            }
            RotateToFacing(elapsedTime, theta, directionToFace);
        }

        /// <summary>
        /// Brings the ship to a halt at goal.MovePosition. It accelerates along the facing until it
        /// is within braking reach, then thrusts backward, and it snaps to zero once the target is
        /// reached or passed.
        /// </summary>
        void StopWithBackwardsThrust(float elapsedTime, ShipGoal Goal)
        {        
            // Player-owned ships record that a priority order was held before it is cleared.
            if (Owner.loyalty == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                HadPO = true;
            HasPriorityOrder = false;
            float distance = Vector2.Distance(Owner.Center, Goal.MovePosition);
            // Within 200 the goal and all waypoints are cleared and the ship stops there.
            if (distance < 200.0)
            {
                OrderQueue.RemoveFirst();
                lock (GlobalStats.WayPointLock)
                    ActiveWayPoints.Clear();
                Owner.Velocity = Vector2.Zero;
                if (Owner.loyalty == EmpireManager.GetEmpireByName(universeScreen.PlayerLoyalty))
                    HadPO = true;
                HasPriorityOrder = false;
                Owner.HyperspaceReturn();
                return;
            }
            Owner.HyperspaceReturn();
            var forward = new Vector2((float)Math.Sin(Owner.Rotation), -(float)Math.Cos(Owner.Rotation));
            // The ship stops dead and the order ends if the ship is already still, or if one more
            // frame at its velocity would move it farther from the goal, meaning it is passing it.
            // One waypoint is dequeued with it.
            if (Owner.Velocity == Vector2.Zero || Vector2.Distance(Owner.Center + Owner.Velocity * elapsedTime, Goal.MovePosition) > distance)
            {
                Owner.Velocity = Vector2.Zero;
                OrderQueue.RemoveFirst();
                if (ActiveWayPoints.Count > 0)
                    lock (GlobalStats.WayPointLock)
                        ActiveWayPoints.Dequeue();
            }
            else
            {
                float time = Owner.Velocity.Length() / Goal.SpeedLimit;
                // Same reach test as MakeFinalApproach, distance <= speed + 0.005 * SpeedLimit.
                // Inside it, the ship brakes along -forward, which slows it only while it faces
                // its direction of travel.
                if (Vector2.Distance(Owner.Center, Goal.MovePosition) / Goal.SpeedLimit <= time + 0.005)
                {
                    Owner.Velocity = Owner.Velocity + Vector2.Normalize(-forward) * (elapsedTime * Goal.SpeedLimit);
                    if (Owner.Velocity.Length() <= Goal.SpeedLimit)
                        return;
                    Owner.Velocity = Vector2.Normalize(Owner.Velocity) * Goal.SpeedLimit;
                }
                else
                {
                    Owner.Velocity = Owner.Velocity + Vector2.Normalize(forward) * (elapsedTime * Goal.SpeedLimit);
                    if ((double)Owner.Velocity.Length() <= Goal.SpeedLimit)
                        return;
                    Owner.Velocity = Vector2.Normalize(Owner.Velocity) * Goal.SpeedLimit;
                }
            }
        }

        /// <summary>
        /// Applies one frame of turn toward a target angleDiff away. facing gives the direction, +1
        /// or -1, and the step is capped so it never passes the target. Example: angleDiff 0.05,
        /// rate 2 rad/s, elapsedTime 0.1 gives +0.05 for facing +1 and -0.05 for facing -1.
        /// </summary>
        void RotateToFacing(float elapsedTime, float angleDiff, float facing)
        {
            Owner.isTurning = true;

            float turnStep = Math.Min(angleDiff, facing * elapsedTime * Owner.rotationRadiansPerSecond);

            // Math.Min only caps positive steps; a negative step can exceed angleDiff in size, so
            // it is clamped here keeping its sign.
            if (Math.Abs(turnStep) > angleDiff)
                turnStep = turnStep <= 0.0 ? -angleDiff : angleDiff;

            if (turnStep > 0.0)
            {
                if (Owner.yRotation > -Owner.maxBank)
                    Owner.yRotation -= Owner.yBankAmount;
            }
            else if (turnStep < 0.0 && Owner.yRotation < Owner.maxBank)
                Owner.yRotation += Owner.yBankAmount;

            // Math.Acos returns NaN when its argument falls outside [-1, 1], and a NaN step would
            // leave Rotation permanently NaN. Such a step also fails both bank tests above, so
            // that frame neither turns nor banks the ship.
            if (!float.IsNaN(turnStep))
                Owner.Rotation = Owner.Rotation + turnStep;
        }

    }
}
