/*
 * Extends the base fleet with speed calculation, position averaging and ship addition. SetSpeed
 * and findAveragePosition each consider only the ships that pass their own filter. AddShip and
 * AddShipbroke append a ship, point it back at this fleet, set speed from the slowest member and
 * rerun AssignPositions with the current facing.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    class GremlinFleet : Fleet
    { 
        public GremlinFleet(bool temp, List<Ship> shiplist)
            : base(temp, shiplist)
        {

        }

        /// <summary>
        /// Fleet speed is the lowest speed among active, warp-capable, uninhibited, out-of-combat
        /// ships with working engines. Example: eligible speeds 300 and 150 give 150; with no
        /// eligible ship, or a slowest of 0, speed becomes 200.
        /// </summary>
        public void SetSpeed()
        {
            IOrderedEnumerable<Ship> ships = 
                from ship in Ships
                where  ship.EnginesKnockedOut == false && ship.IsWarpCapable == true
                 && ship.InCombat == false && ship.Inhibited == false
                 && ship.Active
                orderby ship.speed
                select ship;
            speed = ships.Count() > 0 ? ships.ElementAt(0).speed : 200;
            if (speed == 0)
                speed = 200;
        }

        public Vector2 findAveragePosition()
        {
            Vector2 Average = Vector2.Zero;
            bool anyUsable = false;
            foreach (Ship ship in Ships)
            {
                if (ship.EnginesKnockedOut == false && ship.IsWarpCapable == true &&
                    ship.Inhibited == false && ship.Active)
                {
                    Average = Average + ship.Position;
                    anyUsable = true;
                }
            }
            // With no usable ship, the first ship's position stands in, which throws on an empty
            // fleet.
            if (!anyUsable)
            {
                Average = Ships[0].Position;
            }

            // Count uses the same filter as the loop, so the result is the mean of usable
            // positions. Example: (0,0) and (100,50) give (50,25). With none usable, Count is
            // forced to 1 and the first ship's position is returned unchanged.
            float Count = Ships.Count(ship =>
                ship.EnginesKnockedOut == false && ship.IsWarpCapable == true
                && ship.Inhibited == false && ship.Active);

            if (Count < 1)
            {
                Count = 1;
            }
            return Average/Count;
        }
        /// <summary>
        /// Same as AddShip except that any exception closes the game and then shows the exception
        /// and its inner exception in a message box.
        /// </summary>
        public void AddShipbroke(Ship shiptoadd)
        {
            try
            {
                if (shiptoadd.Role == "station") return;
                if (shiptoadd == null)
                    return;
                if (this == null)
                    return;
                Ships.Add(shiptoadd);
                shiptoadd.fleet = this;


                // Unlike SetSpeed, this ordering includes every ship, so a disabled or inhibited
                // ship can set the fleet speed.
                IOrderedEnumerable<Ship> ships = from ship in Ships
                    orderby ship.speed
                    select ship;
                speed = ships.Count() > 0 ? ships.ElementAt(0).speed : 200;


                Vector2 MovePosition = shiptoadd.GetAI().MovePosition;
                this.AssignPositions(this.facing);
            }
            catch (Exception ex)
            {
                Ship_Game.Game1.Instance.Exit();
                MessageBox.Show(ex + "\n" + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
            }
        }

        public void AddShip(Ship shiptoadd)
        {
            // Ships with the station role are not added.
            if (shiptoadd.Role == "station") return;
            Ships.Add(shiptoadd);
            shiptoadd.fleet = this;

            IOrderedEnumerable<Ship> ships = from ship in Ships
                orderby ship.speed
                select ship;
            speed = ships.Count() > 0 ? ships.ElementAt(0).speed : 200;


            // Positions are reassigned for the fleet's current facing after every addition.
            AssignPositions(this.facing);
            
        }
    }
}
