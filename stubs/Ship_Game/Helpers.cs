// Stand-in for the host game's helper functions: plain bodies, only what the mod uses.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public static partial class HelperFunctions
    {
        public static int GetRandomIndex(int count) => RandomMath.Random.Next(count);

        public static Vector2 GeneratePointOnCircle(float angle, Vector2 center, float distance) => center;
    }
}

