/*
 * Runs a sibling ParticleSystem as a one-shot effect whose GameObject is active only while it
 * plays: Play activates and restarts it, and Update switches the object off once the system stops.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Helpers.Particles
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticlePlayer : MonoBehaviour
    {
        private ParticleSystem _particleSystem;

        private ParticleSystem ParticleSystem
        {
            get { return _particleSystem ?? (_particleSystem = GetComponent<ParticleSystem>()); }
        }

        private void Update()
        {
            if (!ParticleSystem.isPlaying) gameObject.SetActive(false);
        }

        public void Play(Color startColor)
        {
            var tmp = ParticleSystem.main;
            tmp.startColor = startColor;
            Play();
        }

        public void Play()
        {
            gameObject.SetActive(true);
            // Stopping first makes a replay start over even if the effect is still running.
            ParticleSystem.Stop();
            ParticleSystem.Play();
        }

        public void Stop()
        {
            gameObject.SetActive(false);
        }
    }
}
