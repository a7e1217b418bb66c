/*
 * Steers a missile projectile and picks its target, reading and writing the base MissileAI fields
 * Target, TargetList, thinkTimer and TargetSet through Fasterflect delegates. Targeting prefers
 * the launching ship's own AI target when it is an active enemy Ship, and otherwise takes the
 * nearest ship in TargetList. Think and Think2 are alternative per-frame updates: Think gates
 * retargeting and steering on the TargetSet flag, while Think2 gates on Target itself. Both either
 * turn toward the target while flying at maximum speed, or fly straight along the current heading.
 */
using Fasterflect;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using System;
using System.Linq;

namespace Stardrive_RalreVex.Mods
{
	public class GremlinMissileAI : MissileAI
	{
		private GameplayObject Target
		{
			get
			{
				return (GameplayObject)GetTarget.Invoke(this);
			}
			set
			{
				setTarget.Invoke(this, value);
			}
		}

		private System.Collections.Generic.List<Ship> TargetList
		{
			get
			{
				return (System.Collections.Generic.List<Ship>)GetTargetList.Invoke(this);
			}
			set
			{
				setTargetList.Invoke(this, value);
			}
		}

		private float thinkTimer
		{
			get
			{
				return (float)GetthinkTimer.Invoke(this);
			}
			set
			{
				setthinkTimer.Invoke(this, value);
			}
		}

		private bool TargetSet
		{
			get
			{
				return (bool)GetTargetSet.Invoke(this);
			}
			set
			{
				setTargetSet.Invoke(this, value);
			}
		}

		public GremlinMissileAI(Projectile owner) : base(owner)
		{

		}

		/// <summary>
		/// This matches ChooseTarget except that it assigns Target directly and leaves TargetSet
		/// unchanged.
		/// </summary>
		public void ChooseTarget2()
		{
			if (Owner.owner != null)
			{
				bool isEnemy = false;
				if (Owner.owner.GetAI().Target is Ship && Owner.owner.GetAI().Target != null)
				{
					Ship s = Owner.owner.GetAI().Target as Ship;
					isEnemy = s.loyalty != Owner.loyalty;
					if (Owner.owner.GetAI().Target.Active)
					{
						if (isEnemy)
						{
							Target = Owner.owner.GetAI().Target;
							return;
						}
					}
				}
			}
			Target = null;
			// This orders TargetList by distance from the missile and takes the first ship. An
			// empty list gives null.
			Target = (from ship in TargetList.AsParallel()
					  orderby Vector2.Distance(Owner.Center, ship.Center)
					  select ship ).FirstOrDefault<Ship>();
		}

		public void ChooseTarget()
		{
			if (Owner.owner != null)
			{
				bool isEnemy = false;
				if (Owner.owner.GetAI().Target is Ship && Owner.owner.GetAI().Target != null)
				{
					Ship s = Owner.owner.GetAI().Target as Ship;
					isEnemy = s.loyalty != Owner.loyalty;
					if (Owner.owner.GetAI().Target.Active)
					{
						if (isEnemy)
						{
							SetTarget(Owner.owner.GetAI().Target);
							return;
						}
					}
				}
			}
			Target = null;
			// With an empty TargetList this calls SetTarget(null), which still sets TargetSet to
			// true. Think then calls MoveTowardsTarget, which returns at once, so velocity is not
			// updated that frame.
			SetTarget((from ship in TargetList.AsParallel()
					   orderby Vector2.Distance(Owner.Center, ship.Center)
					   select ship ).FirstOrDefault<Ship>());
		}

		public void ClearTargets()
		{
			Target = null;
			TargetList.Clear();
		}

		/// <summary>
		/// This yields (target.X - owner.X, owner.Y - target.Y). For owner (0,0) and target (3,4)
		/// it gives (3,-4), and the caller flips Y back to (3,4).
		/// </summary>
		private Vector2 findVectorToTarget(Vector2 OwnerPos, Vector2 TargetPos)
		{
			Vector2 dirOut = new Vector2(0f, 0f)
			{
				X = -(OwnerPos.X - TargetPos.X),
				Y = OwnerPos.Y - TargetPos.Y
			};
			return dirOut;
		}

		private void MoveStraight(float elapsedTime)
		{
			// The heading comes from Rotation: 0 gives (0,-1) and π/2 gives (1,0).
			Vector2 dir = new Vector2((float)Math.Sin((double)Owner.Rotation), -(float)Math.Cos((double)Owner.Rotation));
			Vector2 temp2 = Vector2.Normalize(dir);
			Owner.Velocity = temp2 * (elapsedTime * Owner.speed);
			// Normalizing drops the magnitude set on the previous line, so speed always ends at
			// velocityMaximum.
			Owner.Velocity = Vector2.Normalize(Owner.Velocity) * Owner.velocityMaximum;
		}

		private void MoveTowardsTarget(float elapsedTime)
		{
			if (Target == null)
			{
				return;
			}
			try
			{
				Vector2 dir = new Vector2((float)Math.Sin((double)Owner.Rotation), -(float)Math.Cos((double)Owner.Rotation));
				// Dir rotated by 90 degrees. The sign of its dot product with the target direction
				// gives turnDir, either +1 or -1.
				Vector2 perpDir = new Vector2(-dir.Y, dir.X);
				Vector2 wantedPos = Target.Center;
				Vector2 vectorToTarget = findVectorToTarget(Owner.Center, wantedPos);
				vectorToTarget.Y = vectorToTarget.Y * -1f;
				Vector2 normalizedVTT = Vector2.Normalize(vectorToTarget);
				float angleDiff = (float)Math.Acos((double)Vector2.Dot(normalizedVTT, dir));
				float turnDir = (float)((double)Vector2.Dot(normalizedVTT, perpDir) > 0.0 ? 1 : -1);
				// Turning happens only when the heading is more than 0.2 rad off. With rate 2
				// rad/s, step 0.1 s and angleDiff 0.5, Min gives +0.2 for turnDir +1. For turnDir
				// -1 the negative step is always the smaller value, so it gives -0.2.
				if ((double)angleDiff > 0.200000002980232)
				{
					Owner.Rotation = Owner.Rotation + Math.Min(angleDiff, turnDir * elapsedTime * Owner.RotationRadsPerSecond);
				}
				// Velocity follows the missile's current heading rather than the target direction;
				// the target only affects rotation.
				normalizedVTT = Vector2.Normalize(dir);
				Owner.Velocity = normalizedVTT * (elapsedTime * Owner.speed);
				Owner.Velocity = Vector2.Normalize(Owner.Velocity) * Owner.velocityMaximum;
			}
			catch
			{
				// Any failure while steering drops the target, so the next ChooseTarget call picks
				// another one.
				Target = null;
			}
		}

		/// <summary>
		/// TargetSet becomes true even when target is null.
		/// </summary>
		public void SetTarget(GameplayObject target)
		{
			TargetSet = true;
			Target = target;
		}

		/// <summary>
		/// Think2 retargets only once the timer has expired and the target is missing, dying or
		/// inactive. The timer is reset to 2 only when it retargets, so otherwise the check repeats
		/// every frame after expiry.
		/// </summary>
		public void Think2(float elapsedTime)
		{
			thinkTimer -= elapsedTime;
			bool dying = false;
			if (Target is Ship)
			{
				Ship shipTarget = Target as Ship;
				dying = shipTarget.dying;
			}
			if (thinkTimer <= 0f)
			{
				if (Target == null || dying || !Target.Active)
				{
					ChooseTarget();
					thinkTimer = 2f;
				}
			}
			if(Target != null)
			{
				MoveTowardsTarget(elapsedTime);
			}
			else
			{
				MoveStraight(elapsedTime);
			}
		}

		public void Think(float elapsedTime)
		{
			thinkTimer -= elapsedTime;
			if (thinkTimer <= 0f)
			{
				// The timer resets to five frames of the current step: at 0.016 it becomes 0.08,
				// so retargeting is checked about every fifth frame.
				thinkTimer = 5f * elapsedTime;
				if (Target is Ship)
				{
					Ship shipTarget = Target as Ship;
					if (shipTarget.dying)
					{
						// Clearing TargetSet when the target ship is dying forces ChooseTarget on
						// the next line.
						TargetSet = false;
					}
				}
				if (Target == null || !TargetSet || !Target.Active)
				{
					ChooseTarget();
				}
			}
			if (TargetSet)
			{
				MoveTowardsTarget(elapsedTime);
			}
			else
			{
				MoveStraight(elapsedTime);
			}
		}

		private static readonly MemberGetter GetTarget = typeof(MissileAI).DelegateForGetFieldValue("Target");

		private static MemberSetter setTarget = typeof(MissileAI).DelegateForSetFieldValue("Target");

		private static readonly MemberGetter GetTargetList = typeof(MissileAI).DelegateForGetFieldValue("TargetList");

		private static MemberSetter setTargetList = typeof(MissileAI).DelegateForSetFieldValue("TargetList");

		private static readonly MemberGetter GetthinkTimer = typeof(MissileAI).DelegateForGetFieldValue("thinkTimer");

		private static MemberSetter setthinkTimer = typeof(MissileAI).DelegateForSetFieldValue("thinkTimer");

		private static readonly MemberGetter GetTargetSet = typeof(MissileAI).DelegateForGetFieldValue("TargetSet");

		private static MemberSetter setTargetSet = typeof(MissileAI).DelegateForSetFieldValue("TargetSet");

	}
}
