/*
 * Keeps three on/off toggles in two-way sync with the audio manager's ambient and effect volumes
 * and the vibration controller's active flag. Changes in those values arrive through UniRx
 * subscriptions that redraw every toggle. When the user flips any toggle, all three values are
 * written back at once.
 */
using Assets.Plugins.Raldadex.Vibration;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.UI;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.General
{
    public class AudioTogglesView : MonoBehaviour
    {
        public VisualToggle MusicToggle;
        public VisualToggle SoundToggle;
        public VisualToggle VibrationToggle;

        private AudioManager _audioManager;

        VibrationController vibrationController;

        [Inject]
        public void Initialize(AudioManager audioManager, VibrationController vibrationController)
        {
            _audioManager = audioManager;
            this.vibrationController = vibrationController;

            // Each subscription redraws the toggles when the value changes elsewhere, and AddTo
            // disposes it when this game object is destroyed.
            _audioManager.AmbientVolume.Subscribe(volume => RefreshToggles()).AddTo(gameObject);
            _audioManager.EffectVolume.Subscribe(volume => RefreshToggles()).AddTo(gameObject);
            this.vibrationController.Active.Subscribe(b => RefreshToggles()).AddTo(gameObject);

            MusicToggle.OnToggle += b => RefreshAudioState();
            SoundToggle.OnToggle += b => RefreshAudioState();
            VibrationToggle.OnToggle += b => RefreshAudioState();

            RefreshToggles();
        }

        private void RefreshToggles()
        {
            // A volume counts as on only above 0.001, so a near-zero value such as 0.0005 shows as
            // off.
            MusicToggle.State = _audioManager.AmbientVolume.Value > 0.001f;
            SoundToggle.State = _audioManager.EffectVolume.Value > 0.001f;
            VibrationToggle.State = vibrationController.Active.Value;
        }

        private void RefreshAudioState()
        {
            // All three values are rewritten from the current toggle states, not just the one that
            // changed. On maps to full volume 1 and off to 0, so any earlier partial volume is
            // replaced.
            _audioManager.AmbientVolume.Value = MusicToggle.State ? 1 : 0;
            _audioManager.EffectVolume.Value = SoundToggle.State ? 1 : 0;
            vibrationController.Active.Value = VibrationToggle.State;
        }
    }
}
