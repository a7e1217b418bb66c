// Stand-in for the host game's helper functions: plain geometry and random picks.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public static class HelperFunctions
    {
        public static bool CheckIntersection(Rectangle rect, Vector2 pos) => rect.Contains(pos);

        public static int GetRandomIndex(int count) => RandomMath.Random.Next(count);
    }
}
