// Stand-in for the host game's helper functions and the agent screen's name picking: plain, only what the mod uses.
namespace Ship_Game
{
    public static class HelperFunctions
    {
        public static int GetRandomIndex(int count) => RandomMath.Random.Next(count);
    }

    public class AgentComponent
    {
        public static string GetName(string[] Tokens) => Tokens[RandomMath.Random.Next(Tokens.Length)];
    }
}
