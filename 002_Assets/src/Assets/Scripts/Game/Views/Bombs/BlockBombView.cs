/*
 * Adds the block bomb's audio and bookkeeping on top of the shared bomb view. While enabled it
 * plays a looping fuse sound, a drop plays the drop sound and then a delayed contact sound, and an
 * explosion records the last-use and ad timestamps and plays the blast sound. All of these pending
 * sounds and timers share one disposable group, which is cleared on enable, on disable and on
 * explosion.
 */
using System;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Util;
using UniRx;
using Zenject;

namespace Assets.Scripts.Game.Views.Bombs
{
    public class BlockBombView : BombView
    {
        private const float ContactDelay = .33f;
        
        private AudioManager _audioManager;
        private CompositeDisposable _fuseDisposable;
        private AdData _adData;

        /// <summary>
        /// Creates the disposable group and sets the audio manager that every override below uses,
        /// so it must run before the first OnEnable.
        /// </summary>
        [Inject]
        public void Initialize(AudioManager audioManager, AdData adData)
        {
            _fuseDisposable = new CompositeDisposable();
            _audioManager = audioManager;
            _adData = adData;
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            _fuseDisposable.SafeDispose();
            _audioManager.AddAmbient(new AudioClipTypeVolumePair(AudioClipType.BombFuse)).AddTo(_fuseDisposable);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _fuseDisposable.SafeDispose();
        }

        protected override void OnDrop()
        {
            base.OnDrop();
            _audioManager.Play(AudioClipType.BombDrop);

            // The contact sound plays 0.33 s after the drop sound. Because the timer joins the
            // fuse group, disabling or exploding first cancels it.
            Observable.Timer(TimeSpan.FromSeconds(ContactDelay))
                .Subscribe(l => { _audioManager.Play(AudioClipType.BombContact); })
                .AddTo(_fuseDisposable);
        }

        protected override void OnExplode()
        {
            base.OnExplode();
            // Records the use both on the bomb model and on the block-bomb ad entry, using local
            // time.
            Bomb.GetComponent<BlockBomb>().SetLastBombUsedTime();
            _adData.LastWatchedAdTimes[InGameAdTypes.BlockBomb] = DateTime.Now;
            _fuseDisposable.SafeDispose();
            _audioManager.Play(AudioClipType.BombExplosion);
        }
    }
}
