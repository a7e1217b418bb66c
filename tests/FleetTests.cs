/*
 * Tests for fleet membership, fleet speed and fleet centre. Usable makes a ship that is active and
 * warp capable, which SetSpeed and findAveragePosition are expected to count. Each test then
 * alters one ship so that it is left out.
 */
using Microsoft.Xna.Framework;
using Ship_Game.Gameplay;
using Xunit;

namespace Stardrive_RalreVex.Tests
{
    public class FleetTests
    {
        private static Ship Usable(float speed, Vector2 position) =>
            new Ship { speed = speed, Position = position, IsWarpCapable = true, Active = true };

        [Fact]
        public void AddShipPutsTheShipIntoTheFleetAndItsFormationButNoStation()
        {
            Host.Start();
            var fleet = new Fleet();
            var fast = new Ship { speed = 300, RelativeFleetOffset = new Vector2(10, 0) };
            var slow = new Ship { speed = 150, RelativeFleetOffset = new Vector2(-10, 20) };
            var station = new Ship { Role = "station", speed = 0 };

            fleet.AddShip(fast);
            fleet.AddShip(slow);
            fleet.AddShip(station);

            Assert.Equal(new[] { fast, slow }, fleet.Ships);
            Assert.Same(fleet, slow.fleet);
            Assert.Null(station.fleet);
            Assert.Equal(150f, fleet.speed);
            Assert.Equal(new Vector2(10, 0), fast.FleetOffset);
            Assert.Equal(new Vector2(-10, 20), slow.FleetOffset);
        }

        [Fact]
        public void SetSpeedTakesTheSlowestShipThatCanKeepUp()
        {
            Host.Start();
            var fleet = new Fleet();
            Ship fighting = Usable(100, Vector2.Zero);
            fighting.InCombat = true;
            // The 100-speed ship is in combat and is expected to be skipped, leaving the minimum
            // of 300 and 250, which is 250.
            fleet.Ships.AddRange(new[] { Usable(300, Vector2.Zero), Usable(250, Vector2.Zero), fighting });

            fleet.SetSpeed();

            Assert.Equal(250f, fleet.speed);
        }

        [Fact]
        public void FindAveragePositionGivesTheCentreOfTheShipsThatCanMove()
        {
            Host.Start();
            // The preset position (-1, -1) shows that the result is computed from the ships, not
            // read back from the fleet.
            var fleet = new Fleet { Position = new Vector2(-1, -1) };
            Ship inhibited = Usable(100, new Vector2(1000, 1000));
            inhibited.Inhibited = true;
            fleet.Ships.AddRange(new[] { Usable(100, new Vector2(100, 0)), Usable(100, new Vector2(300, 200)), inhibited });

            // The inhibited ship at (1000, 1000) is left out. The centre is ((100 + 300) / 2, (0 +
            // 200) / 2) = (200, 100).
            Assert.Equal(new Vector2(200, 100), fleet.findAveragePosition());
        }
    }
}
