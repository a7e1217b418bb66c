// Stand-in for the host game's helper functions: plain geometry and random picks.
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public static partial class HelperFunctions
    {
        public static int GetRandomIndex(int count) => RandomMath.Random.Next(count);
    }
}
