// Stand-in for Unity audio (AudioClip, AudioSource, AudioListener): holds the values and the playing state, plays no sound.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    // A looping clip plays until Stop; a one-shot clip until its length has passed (in unscaled
    // time, as sound ignores Time.timeScale, sped up by pitch). Pause holds the position.
    public sealed class AudioSource : Behaviour
    {
        private bool _playing, _paused;
        private float _startTime, _pausedElapsed;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying => _playing && !_paused && clip != null && (loop || Elapsed < clip.length);

        private float Elapsed => _paused ? _pausedElapsed : (Time.unscaledTime - _startTime) * Mathf.Abs(pitch);

        public void Play()
        {
            if (_paused)
            {
                UnPause();
                return;
            }
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _pausedElapsed = Elapsed;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startTime = Time.unscaledTime - _pausedElapsed / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
        }
    }
}
