// Stand-in for the XNA framework's graphics: plain types, nothing is drawn.
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
    }
}
