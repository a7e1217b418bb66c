// Stand-in for the XNA framework's graphics: plain types, nothing is drawn.
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
    }

    public class BasicEffect
    {
        public Matrix View;
        public Matrix Projection;
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D
    {
    }

    public class SpriteFont
    {
        public int LineSpacing;
    }

    public class SpriteBatch
    {
        /// <summary>
        /// Not in XNA: collects the text of each DrawString since the last Begin, while nothing is
        /// drawn.
        /// </summary>
        public System.Collections.Generic.List<string> DrawnStrings = new System.Collections.Generic.List<string>();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin()
        {
            DrawnStrings.Clear();
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            DrawnStrings.Add(text);
        }

        public void End()
        {
        }
    }
}
