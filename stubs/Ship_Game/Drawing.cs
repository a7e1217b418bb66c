// Stand-in for the host game's 2D drawing helpers: plain, nothing is drawn.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ship_Game
{
    public static class Primitives2D
    {
        public static void FillRectangle(SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
        }
    }
}
