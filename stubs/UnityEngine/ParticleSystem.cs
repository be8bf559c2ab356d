// Stand-in for UnityEngine.ParticleSystem: emits nothing; tracks playing state (a non-looping system plays for main.duration of game time).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        private bool _playing;
        private float _startTime;
        private float _duration = 5f;
        private bool _loop = true;
        private Color _startColor = Color.white;

        public bool isPlaying => _playing && (_loop || Time.time - _startTime < _duration);

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            if (isPlaying) return;
            _playing = true;
            _startTime = Time.time;
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        /// <summary>
        /// stopBehavior is only handed on to children and changes nothing else. In Unity,
        /// StopEmittingAndClear also removes the particles still alive, while StopEmitting lets
        /// them finish.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playing = false;
            if (withChildren) ForChildren(p => p.Stop(false, stopBehavior));
        }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) action(p);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get => _system._duration; set => _system._duration = value; }
            public bool loop { get => _system._loop; set => _system._loop = value; }
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value.color; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
