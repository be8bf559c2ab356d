/*
 * Drives the badge panel. A snapping scroll picks a rank page, and each BadgeView slot on that
 * page gets the sprite and star requirement of its badge index. Initialize, run by Zenject
 * injection, hooks scroll moves, star-count changes and the SlidePanel's open/close state to
 * RefreshBadges. It also listens for checked-badge changes so a counter can show how many earned
 * badges are still unchecked. Opening the panel dims the background, sets the current screen and
 * marks every badge up to the end of the shown page as checked, and a click on the dimmer closes
 * it.
 */
using System;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    [RequireComponent(typeof(SlidePanel))]
    public class BadgesView : MonoBehaviour
    {
        private const float FadeDuration = 0.25f;

        [SerializeField]
        private Dimmer _dimmer;

        [SerializeField]
        private HorizontalSnappingScroll _snappingScroll;

        [SerializeField]
        private BadgeView[] _badgeViews;

        [SerializeField]
        private GameObject _notificationBadge;

        private SlidePanel _slidePanel;
        private BadgeViewData _badgeViewData;
        private GameData _gameData;
        private ScreenData _screenData;

        private int _lastChecked;
        private int _newBadgeCount;

        [Inject]
        public void Initialize(GameData gameData, BadgeViewData badgeViewData, ScreenData screenData)
        {
            _gameData = gameData;
            _badgeViewData = badgeViewData;
            _screenData = screenData;

            // Any page change re-fills every slot for the new rank.
            _snappingScroll.PositionChanged += i => { RefreshBadges(); };

            _slidePanel = GetComponent<SlidePanel>();
            _slidePanel.OnStateChange += state =>
            {
                if (state)
                {
                    OnShow();
                }
                else
                {
                    OnHide();
                }
            };

            RefreshBadges();
            // AddTo ties this UniRx subscription to the GameObject's lifetime. The checked-badge
            // event has no such tie, so OnDestroy removes it.
            _gameData.TotalStarCount.Subscribe(cnt => { RefreshBadges(); }).AddTo(gameObject);

            _badgeViewData.OnCheckedBadgeChanged += OnCheckedBadgeChanged;
            
            // Runs the handler once by hand so the counter is right before any change event
            // arrives.
            OnCheckedBadgeChanged(_badgeViewData.LastCheckedBadge);
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject == _dimmer.gameObject)
            {
                _slidePanel.State = false;
            }
        }

        private void OnDestroy()
        {
            _badgeViewData.OnCheckedBadgeChanged -= OnCheckedBadgeChanged;
        }


        private void RefreshBadges()
        {
            for (int i = 0; i < _badgeViews.Length; i++)
            {
                BadgeView badgeView = _badgeViews[i];
                // Badge indexes are 1-based and run on across pages: with BadgesPerRank of 5, slot
                // i=2 on page 3 is badge 2+1+15 = 18.
                int targetIndex = i + 1 + _snappingScroll.Position * GameRules.BadgesPerRank;
                Sprite badgeSprite = _badgeViewData.GetBadgeSprite(targetIndex);
                int requiredStars = GameRules.GetTotalStarsRequiredForBadge(targetIndex);

                // Earned badges (index at or below GameData.Badge) get 0 remaining stars, which
                // BadgeView treats as unlocked. Other badges get the total stars required for that
                // badge, not the difference from the player's total.
                badgeView.SetIcon(badgeSprite, (_gameData.Badge >= targetIndex) ? 0 : requiredStars, (targetIndex <= _lastChecked));

                // While the panel is open, every refresh also marks the page as checked. This runs
                // once per slot, but it writes the same value each time.
                if (_slidePanel.State)
                {
                    RefreshCheckedBadges();
                }
            }
        }

        public void NextRank()
        {
            _snappingScroll.SetPosition(_snappingScroll.Position + 1);
        }

        public void PrevRank()
        {
            _snappingScroll.SetPosition(_snappingScroll.Position - 1);
        }

        private void OnShow()
        {
            _dimmer.Dim(this, FadeDuration);
            _screenData.Screen.Value = ScreenType.Badges;

            // The checked mark is taken before RefreshCheckedBadges moves it, so badges shown for
            // the first time now are passed as not seen.
            _lastChecked = _badgeViewData.LastCheckedBadge;

            RefreshBadges();
            RefreshCheckedBadges();
        }

        private void OnHide()
        {
            _dimmer.Hide(this, FadeDuration);
        }

        private void OnCheckedBadgeChanged(int checkedBadge)
        {
            // With Badge 12 and checked 10, the counter shows 2. Once the checked mark catches up
            // or passes, the counter hides and its text is left as it was.
            _notificationBadge.SetActive(checkedBadge < _gameData.Badge);
            _newBadgeCount = _gameData.Badge - checkedBadge;
            if (_newBadgeCount > 0)
            {
                _notificationBadge.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = _newBadgeCount.ToString();
            }
        }

        private void RefreshCheckedBadges()
        {
            // This is the last badge index on the current page: page 0 with 5 per rank gives 5. It
            // can exceed GameData.Badge when the page holds badges not yet earned.
            int lastShownBadge = (_snappingScroll.Position + 1) * GameRules.BadgesPerRank;
            _badgeViewData.LastCheckedBadge = lastShownBadge;
        }
    }
}
