// Stand-in for the XNA framework's audio: plain types, nothing is played.
namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEmitter
    {
        public Vector3 Position;
    }

    public class AudioListener
    {
    }

    public class Cue
    {
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }

        public void Play()
        {
        }
    }
}
