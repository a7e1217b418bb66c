// Stand-in for the XNA framework's content pipeline: nothing is loaded.
namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
    }
}
