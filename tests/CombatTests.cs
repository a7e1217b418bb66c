/*
 * Checks combat behaviour on plain objects built inside each test. It covers ship strength,
 * troop-bay launches, fire-arc checks against a weapon's field of fire and range, missile target
 * choice and steering, and a beam update that clamps its end point, draws power and fills its
 * quad. Each test calls Host.Start first. Private fields, such as a missile AI's TargetList and
 * Target or a beam's Target, are reached through Host.Get and Host.Set by their names as strings.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.Gameplay;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class CombatTests
    {
        /// <summary>
        /// A weapon with 1000 range on a module whose FieldOfFire is the given arc. The arcs used
        /// below (90 and 60) act as degrees in the expected results.
        /// </summary>
        private static Weapon Facing(float fieldOfFire) => new Weapon { Range = 1000f, moduleAttachedTo = new ShipModule { FieldOfFire = fieldOfFire } };

        /// <summary>
        /// A missile at the origin with rotation 0, a top speed of 400 and a 2 rad/s turn rate,
        /// paired with the AI that steers it.
        /// </summary>
        private static (MissileAI, Projectile) Missile()
        {
            var missile = new Projectile { speed = 100f, velocityMaximum = 400f, RotationRadsPerSecond = 2f };
            return (new MissileAI(missile), missile);
        }

        [Fact]
        public void StrengthSumsWeaponAndBayOffenseWithDefenseOfPoweredModules()
        {
            Host.Start();
            var ship = new Ship();
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Powered = true, Active = true, Health = 60, InstalledWeapon = new Weapon { DamageAmount = 50, fireDelay = 0.5f, Range = 1000 } } });
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Powered = true, Active = true, hangarShipUID = "No such fighter" } });
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Powered = true, Active = true, ModuleType = ShipModuleType.Armor, Health = 120, XSIZE = 2, shield_power = 20, shield_radius = 60 } });
            // This module is unpowered, so its 500-damage weapon and 1000 health add nothing to
            // the expected 433.75 = 100 + 300 + 3.75 + 15 + 15.
            ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { Active = true, Health = 1000, InstalledWeapon = new Weapon { DamageAmount = 500, fireDelay = 1f, Range = 1000 } } });

            // Offense 100 + 300 for the unknown craft; defense over 4 modules: 60/16 + 20 * 3/4 + 120 * 2/16.
            Assert.Equal(433.75f, ship.GetStrength());
        }

        [Fact]
        public void ScrambleLaunchesOneBoardingPartyPerTroopInSlotOrderAndLeavesTheOtherBaysIdle()
        {
            Host.Start();
            var ship = new Ship();
            var troops = new[] { new Troop { Name = "First" }, new Troop { Name = "Second" } };
            ship.TroopList.AddRange(troops);
            for (int i = 0; i < 5; i++)
                ship.ModuleSlotList.Add(new ModuleSlot { module = new ShipModule { ModuleType = ShipModuleType.Hangar, IsTroopBay = true } });

            // With two troops and five troop bays, the first two bays are expected to carry one
            // troop each, in list order, and the last three to have no hangar ship.
            ship.ScrambleAssaultShips();

            Assert.Empty(ship.TroopList);
            Assert.Equal(new[] { troops[0], troops[1], null, null, null }, ship.ModuleSlotList.Select(slot => slot.module.GetHangarShip()?.TroopList.Single()));
        }

        [Fact]
        public void FireArcHoldsPointsInsideTheArcAndRangeOnly()
        {
            Host.Start();
            var ship = new Ship();
            Weapon weapon = Facing(90f);
            var ahead = new Vector2(0f, -500f);
            var aside = new Vector2(500f, 0f);

            // Rotation 0 faces negative Y. So (0, -500) is dead ahead and within 1000, (500, 0)
            // lies 90 degrees off against a 45-degree half-arc, and (0, -2000) is ahead but out of
            // range.
            Assert.True(ship.CheckIfInsideFireArc(weapon, ahead));
            Assert.False(ship.CheckIfInsideFireArc(weapon, aside));
            Assert.False(ship.CheckIfInsideFireArc(weapon, new Vector2(0f, -2000f)));
            Assert.True(ship.CheckIfInsideFireArc(weapon, new Vector3(ahead, 0f)));
            Assert.False(ship.CheckIfInsideFireArc(weapon, new Vector3(aside, 0f)));
            // The static overload takes the facing angle as an argument. At pi/2 the arc points
            // along positive X, so the two results swap.
            Assert.False(Ship.CheckIfInsideFireArc(weapon, ahead, MathHelper.PiOver2));
            Assert.True(Ship.CheckIfInsideFireArc(weapon, aside, MathHelper.PiOver2));
        }

        [Fact]
        public void MissileTurnsTowardTheNearestTargetThatChooseTargetPicked()
        {
            Host.Start();
            var (ai, missile) = Missile();
            var near = new Ship { Center = new Vector2(1000f, 0f) };
            // The ship at (-5000, 0) comes first in the list but is five times farther away, so
            // ChooseTarget must go by distance rather than list order.
            Host.Get<List<Ship>>(ai, "TargetList").AddRange(new[] { new Ship { Center = new Vector2(-5000f, 0f) }, near });

            ai.ChooseTarget();
            Assert.Same(near, Host.Get<GameplayObject>(ai, "Target"));
            ai.Think(0.1f);

            // A right turn at 2 rad/s for 0.1 s; full speed along the heading it had.
            Assert.Equal(0.2f, missile.Rotation, 5);
            Assert.Equal(new Vector2(0f, -400f), missile.Velocity);
        }

        [Fact]
        public void MissileWithoutTargetFliesStraightOn()
        {
            Host.Start();
            var (ai, missile) = Missile();
            missile.Rotation = MathHelper.PiOver2;

            ai.Think(0.1f);

            Assert.Null(Host.Get<GameplayObject>(ai, "Target"));
            // With rotation r the expected velocity is 400 * (sin r, -cos r). Here pi/2 gives
            // (400, 0); in the test above, rotation 0 gives (0, -400).
            Assert.Equal(MathHelper.PiOver2, missile.Rotation);
            Assert.Equal(400f, missile.Velocity.X, 3);
            Assert.Equal(0f, missile.Velocity.Y, 3);
        }

        [Theory]
        [InlineData(0f, -500f, 0f, -500f)]
        [InlineData(3000f, 0f, 500f, -866.0254f)]
        public void BeamUpdateClampsToTheArcAndRangeAndFillsVertices(float targetX, float targetY, float destinationX, float destinationY)
        {
            Host.Start();
            var ship = new Ship { PowerCurrent = 100f };
            // A 60-degree arc reaches 30 degrees either side of straight ahead (negative Y). The
            // vertex check reads ActualHitDestination again after Update.
            var beam = new Beam { Owner = ship, owner = ship, weapon = Facing(60f), range = 1000f, Duration = 1f, PowerCost = 10f, ActualHitDestination = new Vector2(0f, -800f) };
            Host.Set(beam, "Target", new Ship { Center = new Vector2(targetX, targetY) });

            // In the second case, (3000, 0) is outside both arc and range, so the end is clamped
            // to the arc edge at full range: 1000 * (sin 30 degrees, -cos 30 degrees) = (500,
            // -866.0254). Power drops by PowerCost 10 times the 0.5 s step, so 100 - 5 = 95.
            beam.Update(Vector2.Zero, Vector2.Zero, 20, Matrix.Identity, Matrix.Identity, 0.5f);

            Assert.Equal(destinationX, beam.Destination.X, 3);
            Assert.Equal(destinationY, beam.Destination.Y, 3);
            Assert.Equal(95f, ship.PowerCurrent);
            Vector3[] points = HelperFunctions.BeamPoints(Vector2.Zero, beam.ActualHitDestination, 20, new Vector2[4], 0, 0f);
            // The four corners must come from BeamPoints for the same source, end and thickness,
            // in the order 2, 0, 3, 1. Indexes must form the two triangles 0-1-2 and 2-1-3.
            Assert.Equal(new[] { points[2], points[0], points[3], points[1] }, beam.Vertices.Select(v => v.Position));
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, beam.Indexes);
        }
    }
}
