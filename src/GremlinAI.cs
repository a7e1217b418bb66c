/*
 * Gives GremlinAI typed access to state that lives outside this class. Each private property
 * forwards its get and set to a matching Get/Set delegate invoked on this instance, so nothing is
 * cached here and every access goes through the delegate again. Getter results come back as object
 * and are cast to the declared type at each read. Two methods forward calls the same way: one to a
 * repair-drone routine and one to the ship spatial manager's nearby query. troopsout is the only
 * value this class stores itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Fasterflect;

namespace Stardrive_RalreVex.Mods
{
    internal partial class GremlinAI : ArtificialIntelligence
	{
        /// <summary>
        /// Each read calls the getter anew, so a compound assignment such as findNewPosTimer -=
        /// elapsedTime makes one get call followed by one set call.
        /// </summary>
        private float findNewPosTimer
        {
            get
            {
                return (float)GetfindNewPosTimer.Invoke(this);
            }
            set
            {
                SetfindNewPosTimer.Invoke(this, value);
            }
        }

        private Vector2 OrbitPos
        {
            get
            {
                return (Vector2)GetOrbitPos.Invoke(this);
            }
            set
            {
                SetOrbitPos.Invoke(this, value);
            }
        }
        private float OrbitalAngle
        {
            get
            {
                return (float)GetOrbitalAngle.Invoke(this);
            }
            set
            {
                SetOrbitalAngle.Invoke(this, value);
            }
        }
        /// <summary>
        /// Planet is a reference type, so a null returned by the getter casts to null without
        /// throwing.
        /// </summary>
        private Planet awaitClosest
        {
            get
            {
                return (Planet)GetawaitClosest.Invoke(this);
            }
            set
            {
                SetawaitClosest.Invoke(this, value);
            }
        }

        /// <summary>
        /// An AI with no entry reads as false, so the flag defaults to off until something sets it.
        /// The lock serialises every reader and writer of the one static dictionary that all
        /// instances share.
        /// </summary>
        public bool troopsout
        {
            get { lock (TroopsOutByAI) return TroopsOutByAI.TryGetValue(this, out bool value) ? value : false; }
            set { lock (TroopsOutByAI) TroopsOutByAI[this] = value; }
        }

        // this is the host's ArtificialIntelligence at run time, so the flag is kept here, one per ship AI.
        private static readonly Dictionary<ArtificialIntelligence, bool> TroopsOutByAI = new Dictionary<ArtificialIntelligence, bool>();
		/// <summary>
		/// Boxes the arguments into a new object array on every call, weapon first and elapsed time
		/// second, and hands them to the invoker with this as the target.
		/// </summary>
		public void DoRepairDroneLogic(Weapon w, float elapsedTime)
        {
			doRepairDroneLogicInvoker.Invoke(this, new object[] {w, elapsedTime} );
        }

		/// <summary>
		/// Static, so it needs no AI instance: it runs the query on
		/// UniverseScreen.ShipSpatialManager for the given ship and casts the returned object to
		/// List&lt;GameplayObject&gt;.
		/// </summary>
		public static List<GameplayObject> GetNearby(Ship ship)
        {
			return (List<GameplayObject>)GetNearbyInvoker.Invoke( UniverseScreen.ShipSpatialManager, new object[] { ship } );
        }

        /// <summary>
        /// X is measured from owner to target, while Y is measured from target to owner. For
        /// example, owner (10,20) and target (30,5) give X = 30 - 10 = 20 and Y = 20 - 5 = 15.
        /// </summary>
        private Vector2 findVectorToTarget(Vector2 OwnerPos, Vector2 TargetPos)
        {
            Vector2 Distance = new Vector2();
            Distance.X = -(OwnerPos.X - TargetPos.X);
            Distance.Y = OwnerPos.Y - TargetPos.Y;
            return Distance;
        }

        private float TryRepairsTimer
        {
            get
            {
                return (float)GetTryRepairsTimer.Invoke(this);
            }
            set
            {
                SetTryRepairsTimer.Invoke(this, value);
            }
        }
        /// <summary>
        /// Values of other types are passed through as object and cast back on each read, so a
        /// stored value of another type throws InvalidCastException at the read.
        /// </summary>
        private FleetDataNode node
        {
            get
            {
                return (FleetDataNode)GetNode.Invoke(this);
            }
            set
            {
                SetNode.Invoke(this, value);
            }
        }
        private Vector2 FinalFacingVector
        {
            get
            {
                return (Vector2)GetFinalFacingVector.Invoke(this);
            }
            set
            {
                SetFinalFacingVector.Invoke(this, value);
            }
        }
        private float DesiredFacing
        {
            get
            {
                return (float)GetDesiredFacing.Invoke(this);
            }
            set
            {
                SetDesiredFacing.Invoke(this, value);
            }
        }

        /// <summary>
        /// A direct reference cast: a cleared target reads back as null, so callers must check for
        /// null before use.
        /// </summary>
        private GameplayObject fireTarget
        {
            get
            {
                return (GameplayObject)GetfireTarget.Invoke(this);
            }
            set
            {
                SetfireTarget.Invoke(this, value);
            }
        }
        private float ScanForThreatTimer
        {
            get
            {
                return (float)GetScanForThreatTimer.Invoke(this);
            }
            set
            {
                SetScanForThreatTimer.Invoke(this, value);
            }
        }
        private float runTimer
        {
            get
            {
                return (float)GetrunTimer.Invoke(this);
            }
            set
            {
                SetrunTimer.Invoke(this, value);
            }
        }
        /// <summary>
        /// (bool) unboxes the getter's result, so a null from the getter would throw rather than
        /// read as false.
        /// </summary>
        private bool AttackRunStarted
        {
            get
            {
                return (bool)GetAttackRunStarted.Invoke(this);
            }
            set
            {
                SetAttackRunStarted.Invoke(this, value);
            }
        }
        private Vector2 aiNewDir
        {
            get
            {
                return (Vector2)GetaiNewDir.Invoke(this);
            }
            set
            {
                SetaiNewDir.Invoke(this, value);
            }
        }
        private float AttackRunAngle
        {
            get
            {
                return (float)GetAttackRunAngle.Invoke(this);
            }
            set
            {
                SetAttackRunAngle.Invoke(this, value);
            }
        }
        private Vector2 AttackVector
        {
            get
            {
                return (Vector2)GetAttackVector.Invoke(this);
            }
            set
            {
                SetAttackVector.Invoke(this, value);
            }
        }
        private float DistanceLast
        {
            get
            {
                return (float)GetDistanceLast.Invoke(this);
            }
            set
            {
                SetDistanceLast.Invoke(this, value);
            }
        }
        /// <summary>
        /// Null passes through unchanged in both directions, so a null here means no colonize goal
        /// is held.
        /// </summary>
        private Goal ColonizeGoal
        {
            get
            {
                return (Goal)GetColonizeGoal.Invoke(this);
            }
            set
            {
                SetColonizeGoal.Invoke(this, value);
            }
        }

        /// <summary>
        /// Like the other float properties, the getter's object must box exactly a float, because
        /// unboxing to float rejects other numeric types.
        /// </summary>
        private float countdown
        {
            get
            {
                return (float)Getcountdown.Invoke(this);
            }
            set
            {
                Setcountdown.Invoke(this, value);
            }
        }
    }
}
