// Stand-in for the Unity engine: sound, particles and animation as plain holders that play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop or Pause, even with no clip, whereas Unity clears it when the
            // clip ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        // Particles emitted by Emit since the system was created.
        public int particleCount { get; private set; }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        public void Emit(int count)
        {
            particleCount += count;
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        // Alive while playing.
        public bool IsAlive(bool withChildren)
        {
            return isPlaying;
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
