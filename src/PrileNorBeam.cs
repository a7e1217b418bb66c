/*
 * Extends the game's beam so that its per-frame update can be replaced, reaching private
 * base-class fields through Fasterflect delegates that get and set them by field name. Each frame,
 * Update drains the owner's power, applies the empire's tag bonuses once, and aims the beam. It
 * then rebuilds the quad vertices through FillVertices and kills the beam when its power or its
 * time runs out. The wrapper properties let this code read and write those fields as if they were
 * its own.
 */
using System;
using Microsoft.Xna.Framework;
using Fasterflect;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Ship_Game;

namespace Stardrive_RalreVex.Mods
{
    class PrileNorBeam : Ship_Game.Beam
    {
        /// <summary>
        /// The getter and setter delegates are built once per type. The property below casts the
        /// object they return, so the field must hold a bool.
        /// </summary>
        public static readonly MemberGetter GetDamageToggleOn = typeof(Ship_Game.Beam).DelegateForGetFieldValue("DamageToggleOn");
        public static MemberSetter setDamageToggleOn = typeof(Ship_Game.Beam).DelegateForSetFieldValue("DamageToggleOn");
        private bool DamageToggleOn
        {
            get { return (bool)GetDamageToggleOn(this); }
            set { setDamageToggleOn(this, value); }
        }
        public static readonly MemberGetter GetDamageToggleSound = typeof(Ship_Game.Beam).DelegateForGetFieldValue("DamageToggleSound");
        public static MemberSetter setDamageToggleSound = typeof(Ship_Game.Beam).DelegateForSetFieldValue("DamageToggleSound");
        private Cue DamageToggleSound
        {
            get { return (Cue)GetDamageToggleSound(this); }
            set { setDamageToggleSound(this, value); }
        }
        public static readonly MemberGetter GetTarget = typeof(Ship_Game.Beam).DelegateForGetFieldValue("Target");
        public static MemberSetter setTarget = typeof(Ship_Game.Beam).DelegateForSetFieldValue("Target");
        private Ship_Game.GameplayObject Target
        {
            get { return (Ship_Game.GameplayObject)GetTarget(this); }
            set { setTarget(this, value); }
        }
        public static readonly MemberGetter GetquadEffect = typeof(Ship_Game.Beam).DelegateForGetFieldValue("quadEffect");
        public static MemberSetter setquadEffect = typeof(Ship_Game.Beam).DelegateForSetFieldValue("quadEffect");
        private BasicEffect quadEffect
        {
            get { return (BasicEffect)GetquadEffect(this); }
            set { setquadEffect(this, value); }
        }
        public static readonly MemberGetter GetBeamZ = typeof(Ship_Game.Beam).DelegateForGetFieldValue("BeamZ");
        public static MemberSetter setBeamZ = typeof(Ship_Game.Beam).DelegateForSetFieldValue("BeamZ");
        private float BeamZ
        {
            get { return (float)GetBeamZ(this); }
            set { setBeamZ(this, value); }
        }
        public void Update(Vector2 srcCenter, Vector2 dstCenter, int Thickness, Matrix view, Matrix projection, float elapsedTime)
        {
            
            // When nothing was hit this frame but the damage flag is still on, the flag is cleared
            // and any looping hit sound is stopped at once. If the owner is on screen, a fresh cue
            // is fetched, but it is not played here.
            if (!collidedThisFrame && this.DamageToggleOn)
            {
                this.DamageToggleOn = false;
                if (this.DamageToggleSound != null && this.DamageToggleSound.IsPlaying)
                {
                    this.DamageToggleSound.Stop(AudioStopOptions.Immediate);
                    if (this.Owner.InFrustum)
                    {
                        this.DamageToggleSound = Ship_Game.AudioManager.GetCue("sd_shield_static_1");
                    }
                }
            }
            // Power drains in proportion to time. For example, with PowerCost 10 and elapsedTime
            // 0.5, 5 power is removed. If this drives power below zero, it is clamped to 0, the
            // beam dies with Duration set to 0, and the method returns before any geometry is
            // built.
            this.Owner.PowerCurrent -= this.PowerCost * elapsedTime;
            if (this.Owner.PowerCurrent < 0f)
            {
                this.Owner.PowerCurrent = 0f;
                this.Die(null, false);
                this.Duration = 0f;
                return;
            }
            // The bonuses apply only on an update where Duration is exactly 2. While elapsedTime
            // is positive, the decrement below moves Duration off 2, so the bonuses don't stack on
            // later frames.
            if (this.Duration == 2f)
            {
                ModifyBeam(this);
            }
            this.Duration -= elapsedTime;
            this.Source = srcCenter;

            if (this.Target == null)
            {
                // With no target, the beam projects straight out to its full range, at the owner's
                // rotation less the weapon's offset angle.
                this.Destination = HelperFunctions.findPointFromAngleAndDistanceUsingRadians(this.Source, this.owner.Rotation - this.BeamOffsetAngle, this.range);
            }
            else if (Ship_Game.Gameplay.Ship.CheckIfInsideFireArc(this.weapon, this.Target.Center, this.Owner.Rotation))
            {
                this.Destination = this.Target.Center;
            }
            else
            {
                // The target is outside the fire arc, so the aim angle is clamped to the arc's
                // edges: owner rotation plus module facing, plus or minus half of FieldOfFire
                // converted from degrees. For example, with rotation 0, facing 0 and FieldOfFire
                // 90, the limits are ±0.785 rad, so a target at 1.2 rad is aimed at 0.785 instead.
                float angle = MathHelper.ToRadians(HelperFunctions.findAngleToTarget(srcCenter, this.Target.Center));
                if (angle > this.Owner.Rotation + this.weapon.moduleAttachedTo.facing + MathHelper.ToRadians(this.weapon.moduleAttachedTo.FieldOfFire) / 2)
                {
                    angle = this.Owner.Rotation + this.weapon.moduleAttachedTo.facing + MathHelper.ToRadians(this.weapon.moduleAttachedTo.FieldOfFire) / 2;
                }
                else if (angle < this.Owner.Rotation + this.weapon.moduleAttachedTo.facing - MathHelper.ToRadians(this.weapon.moduleAttachedTo.FieldOfFire) / 2)
                {
                    angle = this.Owner.Rotation + this.weapon.moduleAttachedTo.facing - MathHelper.ToRadians(this.weapon.moduleAttachedTo.FieldOfFire) / 2;
                }
                this.Destination = HelperFunctions.findPointFromAngleAndDistanceUsingRadians(srcCenter, angle, this.range);
            }
            this.quadEffect.View = view;
            this.quadEffect.Projection = projection;
            // The quad runs from srcCenter to ActualHitDestination, not to the Destination set
            // above. Its four corners come back in the order upper-left, upper-right, lower-left,
            // lower-right.
            Vector3[] BeamPoints = HelperFunctions.BeamPoints(srcCenter, this.ActualHitDestination, Thickness, new Vector2[4], 0, this.BeamZ);
            this.UpperLeft = BeamPoints[0];
            this.UpperRight = BeamPoints[1];
            this.LowerLeft = BeamPoints[2];
            this.LowerRight = BeamPoints[3];
            this.FillVertices();
            // Infinite beams skip this expiry. Any other beam dies once its time goes below zero.
            if (this.Duration < 0f && !this.infinite)
            {
                this.Die(null, true);
            }
        }
        /// <summary>
        /// Writes the current four corners into the shared vertex array, with texture u running
        /// from 0 to 1 across the width and v from 0 at the upper edge to 1 at the lower.
        /// </summary>
        private void FillVertices()
        {
            Vector2 UpperLeftTextureCoords = new Vector2(0f, 0f);
            Vector2 UpperRightTextureCoords = new Vector2(1f, 0f);
            Vector2 LowerLeftTextureCoords = new Vector2(0f, 1f);
            Vector2 LowerRightTextureCoords = new Vector2(1f, 1f);
            
            this.Vertices[0].Position = this.LowerLeft;
            this.Vertices[0].TextureCoordinate = LowerLeftTextureCoords;
            this.Vertices[1].Position = this.UpperLeft;
            this.Vertices[1].TextureCoordinate = UpperLeftTextureCoords;
            this.Vertices[2].Position = this.LowerRight;
            this.Vertices[2].TextureCoordinate = LowerRightTextureCoords;
            this.Vertices[3].Position = this.UpperRight;
            this.Vertices[3].TextureCoordinate = UpperRightTextureCoords;
            // The six indexes form two triangles, (0,1,2) and (2,1,3), which share the edge
            // between UpperLeft and LowerRight and together cover the quad.
            this.Indexes[0] = 0;
            this.Indexes[1] = 1;
            this.Indexes[2] = 2;
            this.Indexes[3] = 2;
            this.Indexes[4] = 1;
            this.Indexes[5] = 3;
        }
        private void ModifyBeam(Ship_Game.Beam beam)
        {
            // BeamClone refers to the same object as beam, so each tag block builds on values
            // already raised by the blocks before it. For example, with damage 10, a Beam tag of
            // 0.1 and an Energy tag of 0.2, damage goes 10 → 11 → 13.2.
            Ship_Game.Beam BeamClone = beam;
            if (beam.weapon.Tag_Beam)
            {
                // Damage and range grow by a fraction of their current value. Shield and armor
                // bonuses are raised by flat amounts taken from the owner empire's WeaponTags
                // entry for the same tag.
                BeamClone.damageAmount = BeamClone.damageAmount + this.owner.loyalty.data.WeaponTags["Beam"].Damage * beam.damageAmount;
                BeamClone.ShieldDamageBonus = BeamClone.ShieldDamageBonus + this.owner.loyalty.data.WeaponTags["Beam"].ShieldDamage;
                BeamClone.ArmorDamageBonus = BeamClone.ArmorDamageBonus + this.owner.loyalty.data.WeaponTags["Beam"].ArmorDamage;
                BeamClone.range = BeamClone.range + this.owner.loyalty.data.WeaponTags["Beam"].Range * beam.range;
            }
            if (beam.weapon.Tag_Energy)
            {
                BeamClone.damageAmount = BeamClone.damageAmount + this.owner.loyalty.data.WeaponTags["Energy"].Damage * beam.damageAmount;
                BeamClone.ShieldDamageBonus = BeamClone.ShieldDamageBonus + this.owner.loyalty.data.WeaponTags["Energy"].ShieldDamage;
                BeamClone.ArmorDamageBonus = BeamClone.ArmorDamageBonus + this.owner.loyalty.data.WeaponTags["Energy"].ArmorDamage;
                BeamClone.range = BeamClone.range + this.owner.loyalty.data.WeaponTags["Energy"].Range * beam.range;
            }
            if (beam.weapon.Tag_Hybrid)
            {
                BeamClone.damageAmount = BeamClone.damageAmount + this.owner.loyalty.data.WeaponTags["Hybrid"].Damage * beam.damageAmount;
                BeamClone.ShieldDamageBonus = BeamClone.ShieldDamageBonus + this.owner.loyalty.data.WeaponTags["Hybrid"].ShieldDamage;
                BeamClone.ArmorDamageBonus = BeamClone.ArmorDamageBonus + this.owner.loyalty.data.WeaponTags["Hybrid"].ArmorDamage;
                BeamClone.range = BeamClone.range + this.owner.loyalty.data.WeaponTags["Hybrid"].Range * beam.range;
            }
            // The PD tag is applied last, so its fraction scales damage and range that already
            // include any Beam, Energy or Hybrid bonuses.
            if (beam.weapon.Tag_PD)
            {
                BeamClone.damageAmount = BeamClone.damageAmount + this.owner.loyalty.data.WeaponTags["PD"].Damage * beam.damageAmount;
                BeamClone.ShieldDamageBonus = BeamClone.ShieldDamageBonus + this.owner.loyalty.data.WeaponTags["PD"].ShieldDamage;
                BeamClone.ArmorDamageBonus = BeamClone.ArmorDamageBonus + this.owner.loyalty.data.WeaponTags["PD"].ArmorDamage;
                BeamClone.range = BeamClone.range + this.owner.loyalty.data.WeaponTags["PD"].Range * beam.range;
            }
        }
    }
}
