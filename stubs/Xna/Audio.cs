// Stand-in for the XNA framework's audio: plain cues that keep their name and whether they play; nothing sounds.
namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class AudioListener
    {
    }

    public class AudioEmitter
    {
        public Vector3 Position;
    }

    public class Cue
    {
        public Cue(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }
}
