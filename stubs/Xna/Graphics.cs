// Stand-in for the XNA framework's graphics: plain types, nothing is drawn.
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
    }

    public class Texture2D
    {
    }

    public class SpriteBatch
    {
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }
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
