/*
 * Shows a level-up popup when the game data raises its badge level-up event: it saves the new
 * badge count, pauses the level, dims the screen and animates the badge, star count, glow and five
 * pooled angel figures placed on a circle. Show builds a DOTween sequence that, on completion, is
 * replaced in _tween by an endless badge pulse, and it starts a timer that calls Hide after a
 * fixed stay. Hide kills whichever tween _tween holds, fades everything out, then recycles the
 * angels, deactivates the popup and unpauses the level. All tweens and the timer run independently
 * of the time scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Spine;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using DG.Tweening;
using JetBrains.Annotations;
using Spine.Unity;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Sequence = DG.Tweening.Sequence;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class BadgeLevelUpView : Popup
    {
        private const float BadgeScaleInDuration = 1f;
        private const float BadgeScaleOutDuration = 0.25f;

        private const float GlowFadeInDuration = 0.5f;
        private const float GlowFadeOutDuration = 0.25f;
        private const float GlowFadeInDelay = 0.25f;
        private const float TotalStayDuration = 3f;
        private const float DimOpacity = 0.85f;

        /// <summary>
        /// Palette for the angels; Show copies it with ToList before drawing colours, so this
        /// shared static array is never changed.
        /// </summary>
        public static readonly Color[] AngelColors =
        {
            new Color(1f, 0.15f, 0.50f),
            new Color(1f, 0.40f, 0f),
            new Color(0.18f, 0.73f, 0.99f),
            new Color(0.76f, 0f, 0.98f),
            new Color(0f,  1f, 0.31f),
        };

        private const float BadgeScaleYoyoInterval = 1f;
        private const float StarCountFadeDuration = 0.5f;

        private const int AngelCount = 5;
        private const float AngelFadeInDuration = 0.5f;
        private const float AngelFadeOutDuration = 0.25f;
        public float SpawnRange;
        public Vector2 SpawnOffset;

        public RectTransform Badge;
        public Image BadgeIcon;
        public CanvasGroup Glow;

        public RectTransform AngelsParent;

        public TextMeshProUGUI StarCount;
        public CanvasGroup StarCountCanvasGroup;

        public GameObject AngelPrefab;

        public UserDataManager _userDataManager;

        private IPoolManager _poolManager;
        private BadgeViewData _badgeViewData;
        private LevelManager _levelManager;

        private AudioManager _audioManager;
        private GameData _gameData;

        private Tween _tween;
        private IDisposable _disappearTimerDisposable;

        /// <summary>
        /// Angels spawned from the pool by the current Show; each must be handed back through
        /// ClearAngels.
        /// </summary>
        private ICollection<GameObject> _angels;
        private const float AngelAnimationLength = 4.767f;

        [Inject]
        public void Initialize(IPoolManager poolManager, BadgeViewData badgeViewData, LevelManager levelManager, GameData gameData, UserDataManager userDataManager, AudioManager audioManager)
        {
            _poolManager = poolManager;
            _badgeViewData = badgeViewData;
            _levelManager = levelManager;
            _gameData = gameData;
            _userDataManager = userDataManager;

            // Subscribed here and removed in OnDestroy.
            _gameData.OnBadgeLevelUp += OnBadgeLevelUp;

            _angels = new List<GameObject>(AngelCount);
            // Activating the object here lets Unity run Start, which turns the popup off again
            // until a level-up shows it.
            gameObject.SetActive(true);
            _audioManager = audioManager;
        }

        private void Start()
        {
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Stops a pending auto-hide timer so it cannot call Hide on a destroyed view.
            _disappearTimerDisposable.SafeDispose();
            _gameData.OnBadgeLevelUp -= OnBadgeLevelUp;
            ClearAngels();
        }

        private void OnDrawGizmosSelected()
        {
            // Editor-only aid: draws the angel spawn circle, scaling SpawnRange into world units
            // through the x component of the transformed vector.
            Gizmos.DrawWireSphere(transform.TransformPoint(SpawnOffset),transform.TransformVector(SpawnRange*Vector3.one).x);
        }

        private void OnBadgeLevelUp(int badge)
        {
            _audioManager.Play(AudioClipType.Badge, 1f, false, 1f);
            // Stores the new badge count on the user progress and syncs it before the popup is
            // shown.
            _userDataManager.UserData.userProgress.badgeCount = badge;
            _userDataManager.SyncUserData();
            Show();
        }

        private void ClearAngels()
        {
            // Returns every spawned angel to the pool and empties the list, so a later Show starts
            // with none.
            foreach (var a in _angels)
            {
                _poolManager.Recycle(a);
            }
            _angels.Clear();
        }

        public override void Show()
        {
            gameObject.SetActive(true);
            DimmerView.Dim(this, FadeInDuration, DimOpacity);
            // Pauses the level for this popup; Hide's completion callback releases the same pause.
            _levelManager.SetPaused(this, true);

            // Drops angels left over from an earlier Show that was cut off before its Hide
            // finished.
            ClearAngels();

            // A repeat Show kills the previous intro, pulse or outro tween and the old timer, so
            // the pending callbacks of a half-finished Hide never run.
            _tween.Kill();
            _disappearTimerDisposable.SafeDispose();

            Badge.localScale = Vector3.zero;
            
            Glow.alpha = 0f;
            
            BadgeIcon.sprite = _badgeViewData.GetBadgeSprite(_gameData.Badge);
            // The shown number is the total stars minus the remainder, e.g. 47 total with 2
            // remaining displays 45.
            StarCount.text = (_gameData.TotalStarCount.Value - _gameData.RemainderStars).ToString();
            StarCountCanvasGroup.alpha = 0f;

            // Rebuilds the star count's parent layout at once so the new text is sized before it
            // fades in.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)StarCount.transform.parent);

            var s = DOTween.Sequence()
                .Append(Badge.DOScale(Vector3.one, BadgeScaleInDuration).SetEase(Ease.OutElastic))
                .Join(StarCountCanvasGroup.DOFade(1f, StarCountFadeDuration))
                .Join(Glow.DOFade(1f, GlowFadeInDuration).SetDelay(GlowFadeInDelay))
                .SetUpdate(true);

            var colors = AngelColors.ToList();

            for (var i = 0; i < AngelCount; i++)
            {
                var color = colors.RandomElementRemove();

                var g = _poolManager.Spawn(AngelPrefab, AngelsParent);

                // Places angel i on a circle of radius SpawnRange around SpawnOffset, rotated i ×
                // 72 degrees; for example, i = 1 sits 72 degrees around from the top.
                g.transform.localPosition = SpawnOffset + (Vector2) (Quaternion.Euler(0f, 0f, i*(360f/5)) * (Vector3.up*SpawnRange));

                var skeleton = g.GetComponentInChildren<SkeletonGraphic>();

                // Starts fully transparent so the fade joined below brings each angel in.
                skeleton.color = new Color(1f, 1f, 1f, 0f);
                skeleton.GetComponent<SpineColorSetter>().SetColor(color);

                // Advances each skeleton to a random point in its animation, so the angels do not
                // move in step.
                skeleton.Update(UnityEngine.Random.Range(0f, AngelAnimationLength));
                
                s.Join(skeleton.DOFade(1f, AngelFadeInDuration));

                _angels.Add(g);
            }

            _tween = s;

            // When the intro ends, the sequence in _tween is replaced by an endless pulse from 1
            // to 1.25 scale, which Hide or the next Show kills.
            _tween.OnComplete(() =>
            {
                _tween = Badge.DOScale(Vector3.one*1.25f, 1f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
            });

            // Auto-hides after three seconds of unscaled time, so the timer still runs while the
            // level is paused.
            _disappearTimerDisposable = Observable.Timer(TimeSpan.FromSeconds(TotalStayDuration), Scheduler.MainThreadIgnoreTimeScale).Subscribe(l => Hide());
        }

        public override void Hide()
        {
            DimmerView.Hide(this,FadeOutDuration);

            _disappearTimerDisposable.SafeDispose();
            
            // Stops the intro or the looping pulse before the outro scales the badge back to zero.
            _tween.Kill();

            var s = DOTween.Sequence()
                .Append(Badge.DOScale(Vector3.zero, BadgeScaleOutDuration))
                
                .Join(StarCountCanvasGroup.DOFade(0f, StarCountFadeDuration))
                .Join(Glow.DOFade(0f, GlowFadeOutDuration))
                .SetUpdate(true);

            foreach (var angel in _angels)
            {
                // Fades each angel through the first Graphic found under it.
                var graphic = angel.GetComponentInChildren<Graphic>();
                s.Join(graphic.DOFade(0f, AngelFadeOutDuration));
            }

            // Teardown waits for the fade-out so the angels stay visible until they are
            // transparent.
            s.OnComplete(() =>
            {
                ClearAngels();
                gameObject.SetActive(false);
                _levelManager.SetPaused(this, false);
            });
            
            _tween = s;
        }
    }
}
