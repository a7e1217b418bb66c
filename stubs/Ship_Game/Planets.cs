// Stand-in for the host game's planet surface, build queue and planet screens: plain state, only what the mod uses.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public class PlanetGridSquare
    {
        public int x;
        public int y;
        public int number_allowed_troops = 1;
        public Building building;
        public List<Troop> TroopsHere = new List<Troop>();
        public bool Habitable;
        public bool highlighted;
        public bool Biosphere;
        public QueueItem QItem;
        public Rectangle ClickRect;
    }

    public class QueueItem
    {
        public bool isBuilding;
        public bool isShip;
        public bool isTroop;
        public bool isRefit;
        public Building Building;
        public ShipData sData;
        public Troop troop;
        public float Cost;
        public float productionTowards;
        public PlanetGridSquare pgs;
        public Goal Goal;
    }

    public class OrbitalDrop
    {
        public PlanetGridSquare Target;
    }

    public class Shield
    {
        public Vector3 Center;
        public float Rotation;
        public float displacement;
        public float texscale;
        public float Radius;
        public PointLight pointLight = new PointLight();
    }

    public class SpaceStation
    {
        public Planet planet;
        public SolarSystem ParentSystem;

        public void LoadContent(ScreenManager screenManager)
        {
        }
    }

    public class CombatScreen : GameScreen
    {
        public Planet p;
        public List<SmallExplosion> Explosions = new List<SmallExplosion>();

        public class SmallExplosion
        {
            public Rectangle grid;

            public SmallExplosion(int size)
            {
            }
        }
    }

    public static class SteamManager
    {
        /// <summary>
        /// Nothing is recorded and the result is always false, unlike the host game, which records
        /// the named achievement on the player's account.
        /// </summary>
        public static bool SetAchievement(string name) => false;

        public static void SaveAllStatAndAchievementChanges()
        {
        }
    }
}
