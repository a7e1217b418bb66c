// Stand-in for the host game's game objects, weapons, projectiles, beams and missile guidance: plain state, only what the mod uses.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ship_Game.Gameplay;

namespace Ship_Game
{
    public class GameplayObject
    {
        public Vector2 Center;
        public Vector2 Position;
        public Vector2 Velocity;
        public float Rotation;
        public bool Active = true;
        public float Radius;
        public float Health;

        public virtual bool Damage(GameplayObject source, float damageAmount)
        {
            Health -= damageAmount;
            return true;
        }
    }

    public class Beam : Projectile
    {
        public Ship Owner;
        public bool collidedThisFrame;
        public float PowerCost;
        public float Duration;
        public bool infinite;
        public float range;
        public float damageAmount;
        public float ShieldDamageBonus;
        public float ArmorDamageBonus;
        public float BeamOffsetAngle;
        public Vector2 Source;
        public Vector2 Destination;
        public Vector2 ActualHitDestination;
        public Vector3 UpperLeft;
        public Vector3 UpperRight;
        public Vector3 LowerLeft;
        public Vector3 LowerRight;
        public VertexPositionTexture[] Vertices = new VertexPositionTexture[4];
        public int[] Indexes = new int[6];
        private bool DamageToggleOn;
        private Cue DamageToggleSound;
        private GameplayObject Target;
        private BasicEffect quadEffect = new BasicEffect();
        private float BeamZ;

        public void Die(GameplayObject source, bool cleanupOnly)
        {
            Active = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(Vector2 srcCenter, Vector2 dstCenter, int Thickness, Matrix view, Matrix projection, float elapsedTime)
        {
        }
    }
}

namespace Ship_Game.Gameplay
{
    public class Weapon
    {
        public ShipModule moduleAttachedTo;
        public Vector2 Center;
        public bool explodes;
        public bool isBeam;
        public bool TruePD;
        public float DamageAmount;
        public float fireDelay;
        public float Range;
        public float EMPDamage;
        public int SalvoCount;
        public float SalvoTimer;
        public bool Tag_Beam;
        public bool Tag_Energy;
        public bool Tag_Explosive;
        public bool Tag_Guided;
        public bool Tag_Hybrid;
        public bool Tag_Intercept;
        public bool Tag_Kinetic;
        public bool Tag_Missile;
        public bool Tag_Railgun;
        public bool Tag_Cannon;
        public bool Tag_PD;
        public bool Tag_SpaceBomb;
        public bool Tag_BioWeapon;
        public bool Tag_Drone;
        public bool Tag_Subspace;
        public bool Tag_Warp;
        public Ship Owner;
        public string WeaponType = "";
        public float timeToNextFire;
        public float ProjectileSpeed;
        public float OrdinanceRequiredToFire;
        public float PowerRequiredToFire;
        public bool IsRepairDrone;

        public Ship GetOwner() => Owner;

        public void Fire(Vector2 direction)
        {
        }

        public void FireMissile(Vector2 direction, GameplayObject target)
        {
        }

        public void FireTargetedBeam(Vector2 destination, GameplayObject target)
        {
        }

        public float BombPopulationKillPerHit;
        public int BombTroopDamage_Min;
        public int BombTroopDamage_Max;
        public int BombHardDamageMin;
        public int BombHardDamageMax;
        public string HardCodedAction;
    }

    public class Projectile : GameplayObject
    {
        public Weapon weapon;
        public Ship owner;
        public Empire loyalty;
        public float speed;
        public float velocityMaximum;
        public float RotationRadsPerSecond;
    }

    public class MissileAI
    {
        public Projectile Owner;
        private GameplayObject Target;
        private List<Ship> TargetList = new List<Ship>();
        private float thinkTimer;
        private bool TargetSet;

        public MissileAI(Projectile owner)
        {
            Owner = owner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Think(float elapsedTime)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChooseTarget()
        {
        }
    }
}
