/*
 * Drives a vertical star meter and its badge icon. Each TotalStarCount change copies
 * GameData.StarMeterFill into CurrentFill. The setter clamps it to at most 1 and restarts a tween
 * that raises the fill, recolours it from FillRamp and puffs the star handle. Badge level-ups swap
 * the badge sprite and shrink it from triple size back to its original size.
 */
using Assets.Scripts.Game.Models.Data;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class StarMeterView : MonoBehaviour
    {
        private const float FillDuration = 1f;
        private const float BadgeFadeInDuration = 2f;

        private const float StarPuffUpScale = 4f;
        private const float StarPuffUpDuration = 0.05f;
        private const float StarPuffRevertDuration = 1f;

        public Image Fill;
        public Gradient FillRamp;

        public Image BadgeImage;
        public RectTransform StarHandle;

        private float CurrentFill
        {
            get => _currentFill;
            set
            {
                if (Mathf.Approximately(value, _currentFill))
                    return;

                _currentFill = value;
                // Clamps only from above; values over 1 keep the fill at the top.
                if (_currentFill > 1f) _currentFill = 1f;
                RefreshTween();
            }
        }

        private float _currentFill;
        private Tween _sequence;
        private Tween _badgeChangeTween;

        private GameData _gameData;
        private BadgeViewData _badgeViewData;
        private Vector2 _defaultBadgeSize;
        private TutorialData _tutorialData;

        [Inject]
        public void Initialize(GameData gameData, BadgeViewData badgeViewData, TutorialData tutorialData)
        {
            _gameData = gameData;
            _tutorialData = tutorialData;
            _badgeViewData = badgeViewData;
            _sequence.Kill(true);

            _gameData.TotalStarCount.Subscribe(l =>
            {
                CurrentFill = _gameData.StarMeterFill;
                
            }).AddTo(gameObject);

            // Stores the badge's inspector size as the end size of the level-up animation.
            _defaultBadgeSize = BadgeImage.transform.GetComponent<RectTransform>().sizeDelta;
            _gameData.OnBadgeLevelUp +=  RefreshBadge;
            RefreshBadge(_gameData.Badge);
        }

        private void Start()
        {
            BadgeImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(45, 45);
            CurrentFill = _gameData.StarMeterFill;
            RefreshTween();
        }

        private void OnDestroy()
        {
            _gameData.OnBadgeLevelUp -= RefreshBadge;
            _badgeChangeTween.Kill();
        }

        private void RefreshBadge(int badge)
        {
            // Asks for the sprite one above the level passed in, so level 0 shows sprite 1.
            BadgeImage.sprite = _badgeViewData.GetBadgeSprite(badge+1);

            _badgeChangeTween.Kill();
            var rectTransform = (RectTransform)BadgeImage.transform;
            if (rectTransform == null)
                return;

            // Starts at three times the stored size and shrinks back over BadgeFadeInDuration.
            rectTransform.sizeDelta = _defaultBadgeSize * 3;
            BadgeImage.color = new Color(BadgeImage.color.r, BadgeImage.color.g, BadgeImage.color.b, 1f);
         
            _badgeChangeTween = DOTween.Sequence().Append(BadgeImage.DOFade(1f, BadgeFadeInDuration).SetEase(Ease.InOutSine))
                .Join(rectTransform.DOSizeDelta(_defaultBadgeSize, BadgeFadeInDuration));
        }

        public void RefreshTween()
        {
            // Killed without completing, so a new fill starts from wherever the previous one had
            // reached.
            _sequence.Kill(false);

            var fillRect = (RectTransform) Fill.transform;
            _sequence = DOTween.Sequence()
                .Append(DOTween.Sequence()
                    .Append(fillRect.DOAnchorMax(new Vector2(fillRect.anchorMax.x, CurrentFill), FillDuration).SetEase(Ease.InOutSine).OnUpdate(() =>
                    {
                        // Keeps the top offset at 0 on every tween step, so the fill's top edge
                        // follows the animated anchor exactly.
                        fillRect.offsetMax = new Vector2(fillRect.offsetMax.x, 0);
                    }))
                    .Join(Fill.DOColor(FillRamp.Evaluate(CurrentFill), FillDuration)))
                    .Join(DOTween.Sequence()
                        .Append(StarHandle.DOScale(Vector3.one * StarPuffUpScale, StarPuffUpDuration))
                        .Append(StarHandle.DOScale(Vector3.one, StarPuffRevertDuration).SetDelay(0.5f)));
        }

        public void KillTween()
        {
            // Completes the fill sequence so it jumps to its final state, while the badge
            // animation is simply stopped.
            _sequence.Kill(true);
            _badgeChangeTween.Kill();
        }
    }
}
