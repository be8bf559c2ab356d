/*
 * Shows stars earned in play: each one flies from its grid cell up to a midpoint, then to the star
 * counter, and ends in a glow flash. The displayed count (_starCount) is kept apart from GameData.
 * It is copied from the model only in SetStarView and on game reset, and otherwise goes up by one
 * as each star arrives. Handlers are attached to GameData in Initialize and removed in OnDestroy.
 * All star tweens share one sequence that runs on unscaled time.
 */
using System;
using System.Globalization;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.Levels.Star
{
    public class StarView : MonoBehaviour
    {
        private const float MidFlyDuration = 1f;
        private const float MidFlyHeight = 3f;

        private const float ScoreReachDuration = 1f;
        private const float ScoreReachFlexDuration = 0.1f;
        private const float ScoreReachFlexOutDuration = 0.8f;
        private const float StarFlex = 0.5f;
        private const float FadeScaleAmount = 2f;
        private const float FlashDuration = .1f;
        private const float FadeDuration = .1f;
        
        private const float InitialStarParticlePlayDuration = 0.3f;
        private const float TargetReachStarParticlePlayDuration = 0.75f;
        /// <summary>
        /// Horizontal spacing, in world units, between stars at the midpoint of the flight.
        /// </summary>
        private const float InBetweenGap = 0.75f;
        /// <summary>
        /// Start delay added per star index, so stars in one gain leave 0.25 s apart.
        /// </summary>
        private const float InBetweenDelay = 0.25f;
        
        [SerializeField] private GameObject _starPrefab;
        [SerializeField] private TextMeshProUGUI _starText;
        [SerializeField]private RectTransform _starTarget;
        
        private GameData _gameData;
        private IPoolManager _poolManager;
        private LevelManager _levelManager;
        private AudioManager _audioManager;

        private int _starCount;
        private IDisposable _refreshDisposable;

        [Inject]
        public void Initialize(GameData gameData, LevelManager levelManager, IPoolManager poolManager, AudioManager audioManager)
        {
            _gameData = gameData;
            _levelManager = levelManager;
            _poolManager = poolManager;
            _audioManager = audioManager;
            
            _gameData.OnStarGain += OnStarGain;
            _gameData.OnGameReset += OnGameReset;

            // The prefab is loaded from Resources here, replacing any value assigned in the
            // inspector.
            _starPrefab = Resources.Load<GameObject>("Game/Star");
        }

        public void SetStarView()
        {
            _starCount = _gameData.StarCount.Value;
            RefreshStarText();            
        }

        private void OnDestroy()
        {
            _gameData.OnStarGain -= OnStarGain;
            _gameData.OnGameReset -= OnGameReset;
            // Cancels a pending text refresh so it cannot run after this object is gone. Dropping
            // the prefab reference first lets UnloadUnusedAssets free it.
            _refreshDisposable.SafeDispose();
            
            _starPrefab = null;
            Resources.UnloadUnusedAssets();
        }

        private void OnStarGain(StarInfo starInfo)
        {
            // Exactly one star plays the single-star clip and more than one plays the general
            // clip. An amount of zero or less plays no sound and spawns no stars.
            if (starInfo.Amount == 1)
            {
                _audioManager.Play(AudioClipType.OneStarAppear, 1f);
            }
            else if (starInfo.Amount > 1)
            {
                _audioManager.Play(AudioClipType.StarAppear, 1f);
            }

            var seq = DOTween.Sequence();

            for (var i = 0; i < starInfo.Amount; i++)
            {
                // Stars are pooled as children of this view. Their particle system starts stopped
                // and is played only at set phases of the flight.
                var star = _poolManager.Spawn(_starPrefab, transform).transform;
                var starParticle = star.GetComponentInChildren<ParticleSystem>();
                starParticle.Stop();
                var sprite = star.GetComponentInChildren<SpriteRenderer>();
                // The glow is the first child under the star sprite. It starts fully transparent
                // and appears only during the final flash.
                var glow = sprite.transform.GetChild(0).GetComponentInChildren<SpriteRenderer>();

                star.position = _levelManager.Grid.GetIndexLocation(starInfo.Source.GridIndex);
                sprite.color = Color.white;
                glow.color = new Color(1f, 1f, 1f, 0f);
                // The star starts squeezed to half width and rotated 120 degrees. Both are undone
                // during the rise.
                star.localScale = new Vector3(StarFlex, 1f, 1f);
                sprite.transform.localEulerAngles = new Vector3(0, 0, 120);

                // The midpoint is relative to the star's start cell and uses integer division. For
                // Amount 3, i = 0, 1, 2 gives offsets x = -0.75, 0, 0.75, all 3 units up.
                var relativeEndPos = new Vector3((-starInfo.Amount / 2 + i) * InBetweenGap, MidFlyHeight);

                // Phase one rotates, raises and unsquashes the star over 1 s. Phase two moves it
                // to the counter while a nested flex, delayed by StarFlex seconds, squeezes and
                // springs its width. Phase three flashes the glow, hides the sprite and scales the
                // star up while the glow fades.
                var starSeq = DOTween.Sequence()
                    .Append(sprite.transform.DOLocalRotate(Vector3.zero, MidFlyDuration)
                        .SetEase(Ease.OutCirc))
                    .Join(star.DOMove(relativeEndPos, MidFlyDuration)
                        .SetRelative()
                        .SetEase(Ease.OutCirc)
                        .OnStart(() =>
                        {
                            starParticle.PlayFor(InitialStarParticlePlayDuration);
                        })
                    )
                    .Join(star.DOScaleX(1f, ScoreReachDuration).SetEase(Ease.OutQuint))
                    .Append(star.DOMove((Vector2) _starTarget.position, ScoreReachDuration)
                        .SetEase(Ease.InOutQuint)
                        .OnStart(() =>
                        {
                            starParticle.PlayFor(TargetReachStarParticlePlayDuration);
                        })
                    )
                    .Join(
                        DOTween.Sequence()
                            .Append(star.DOScaleX(StarFlex, ScoreReachFlexDuration))
                            .Append(star
                                .DOScaleX(1f, ScoreReachFlexOutDuration)
                                .SetEase(Ease.OutElastic)
                            )
                            .SetDelay(StarFlex)
                    )
                    .Append(DOTween.Sequence()
                        .Append(glow.DOColor(new Color(1f, 1f, 1f, 1f), FadeDuration)
                            .OnComplete(() => { sprite.color = Color.clear; }))
                        .Append(glow.DOColor(new Color(1f, 1f, 1f, 0), FadeDuration))
                        .Join(star.DOScale(Vector3.one * FadeScaleAmount, FadeDuration))
                        .OnStart(() =>
                        {
                            // Each arriving star counts one. Restarting the three-frame timer
                            // means stars that arrive within three frames of each other cause a
                            // single text refresh and a single StarPoint sound.
                            _starCount++;
                            _refreshDisposable.SafeDispose();
                            _refreshDisposable = Observable.TimerFrame(3).Subscribe((l) =>
                            {
                                RefreshStarText();
                                _audioManager.Play(AudioClipType.StarPoint, 1f);
                            });
                        })
                    ).SetDelay(InBetweenDelay * i).OnComplete(() =>
                    {
                        // The star returns to the pool only after its own full sequence has
                        // finished.
                        _poolManager.Recycle(star.gameObject);
                    });
                
                // Appending the first star and joining the rest makes all stars run in parallel.
                // Their own delays produce the stagger.
                if (i == 0)
                {
                    seq.Append(starSeq);
                }
                else
                {
                    seq.Join(starSeq);
                }
            }

            // Independent update makes the whole sequence, including nested tweens, ignore
            // Time.timeScale, so stars still fly while the game is paused.
            seq.SetUpdate(true);
        }

        private void RefreshStarText()
        {
            // "n0" with the invariant culture gives comma thousands separators and no decimals:
            // 12345 becomes "12,345".
            _starText.text = _starCount.ToString("n0", CultureInfo.InvariantCulture);
            // Rebuilds the layout now so parent layout groups size to the new text width in this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_starText.transform as RectTransform);
        }

        private void OnGameReset()
        {
            _starCount = _gameData.StarCount.Value;
            RefreshStarText();
        }
    }
}
