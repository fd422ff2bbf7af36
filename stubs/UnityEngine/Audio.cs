// Stand-in for the Unity engine: AudioClip and AudioSource (played sounds are printed), kept plain.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds of game time a one-shot play lasts.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        private bool _playing;
        private float _startTime;

        // A looped source plays until stopped; a one-shot for its clip's length of game time.
        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
                return loop || Time.time - _startTime < clip.length;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            if (clip != null && Host.IsScene(gameObject))
                Host.Print("sound " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            _playing = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            Host.Print("sound " + clip.name);
        }
    }
}
