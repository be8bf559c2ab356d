/*
 * Runs the game-over overlay: Initialize wires dependencies and the leaderboard scroll and
 * Facebook buttons, and leaves the view hidden at alpha 0. Show fills the score, star, high-score
 * and badge fields, mutes the other audio, fades the panel in and plays a badge animation when the
 * score reaches the stored best. Hide stops the tweens and fades the panel out before deactivating
 * it. A purchase event and a user-data event both lead to HideNoAds, which hides the no-ads
 * buttons once any product id is recorded as purchased.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Payment;
using Assets.Scripts.Social;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class GameOverView : MonoBehaviour
    {
        private const float FadeInDuration = 0.35f;
        private const float FadeOutDuration = 0.35f;

        public Text ScoreText;
        public Text StarCountText;
        public Text HighScoreText;
        public Image Badge;

        [HideInInspector]
        public DG.Tweening.Tweener ScrollViewTweener;

        [SerializeField]
        private GameObject _confettiObject;

        private CanvasGroup _canvasGroup;

        private GameData _gameData;
        
        [SerializeField]
        private GameController _gameController;
        
        private SocialController _socialController;

        private ChangeUserNameView _changeUserNameView;

        private AdData _adData;

        private BadgeViewData _badgeViewData;

        private AudioFadeManager _audioFadeManager;

        [SerializeField]
        private CanvasGroup Glows;
        private UserDataManager _userDataManager;
        /// <summary>
        /// Holds whichever panel animation is current: the fade-in, then the badge sequence, then
        /// its endless pulse. Hide kills only the one held here.
        /// </summary>
        private Tween _tween;
        private PurchaseManager _purchaseManager;
        private AudioManager _audioManager;
        const float BadgeScaleOutDuration = .25f;
        const float GlowFadeInDuration = .5f;
        const float GlowFadeInDelay = .25f;
        const float BadgeScaleYoyoInterval = 1;

        private IPoolManager _poolManager;

        [Inject]
        public void Initialize(GameData gameData, AdData adData, BadgeViewData badgeViewData,
            IPoolManager poolManager, SocialController socialController, 
            AudioFadeManager audioFadeManager, ChangeUserNameView changeUserNameView, UserDataManager userDataManager, 
            PurchaseManager purchaseManager, AudioManager audioManager)
        {
            _gameData = gameData;
            _adData = adData;
            _audioManager = audioManager;
            _socialController = socialController;
            _badgeViewData = badgeViewData;
            _poolManager = poolManager;
            _audioFadeManager = audioFadeManager;
            _changeUserNameView = changeUserNameView;
            _userDataManager = userDataManager;
            _purchaseManager = purchaseManager;

            // Removing the handler before adding it keeps a repeated Initialize from registering
            // it twice.
            _userDataManager.UserDataLoaded -= UserDataManagerOnUserDataLoaded;
            _userDataManager.UserDataLoaded += UserDataManagerOnUserDataLoaded;
            
            _canvasGroup = GetComponent<CanvasGroup>();
            // Starting transparent and inactive lets Show's fade begin from alpha 0.
            _canvasGroup.alpha = 0;
            gameObject.SetActive(false);
            // True only when no best score exists yet for this difficulty; Show uses it to skip
            // the celebration on that first game.
            _isFirstTime = _gameData.ClassicHighScores[_gameData.Difficulty] == 0;

            var leftButton = transform.Find("Leaderboard/LeftArrow").GetComponent<Button>();
            var rightButton = transform.Find("Leaderboard/RightArrow").GetComponent<Button>();
            
            var scrollView = transform.Find("Leaderboard/Scroll").GetComponent<PointerEnterEvent>();
            // A press on the scroll area stops any arrow-driven scroll, so the user's drag does
            // not fight a running tween.
            scrollView.OnPointerDownHandler += () =>
            {
                if (ScrollViewTweener != null)
                {
                    ScrollViewTweener.Kill();
                    ScrollViewTweener = null;
                }
            };
            leftButton.onClick.AddListener(() =>
            {
                var sr = this.transform.Find("Leaderboard/Scroll").GetComponent<ScrollRect>();

                if (ScrollViewTweener != null)
                {
                    ScrollViewTweener.Kill();
                }

                // Moves the scroll to its left end (normalized 0) over 0.5 s, after killing any
                // scroll already under way.
                ScrollViewTweener = DOVirtual.Float(sr.horizontalNormalizedPosition, 0f, .5f, (value) => { sr.horizontalNormalizedPosition = value; });
            });
            rightButton.onClick.AddListener(() =>
            {
                var sr = this.transform.Find("Leaderboard/Scroll").GetComponent<ScrollRect>();

                if (ScrollViewTweener != null)
                {
                    ScrollViewTweener.Kill();
                }

                // Same as the left arrow, but toward the right end (normalized 1).
                ScrollViewTweener = DOVirtual.Float(sr.horizontalNormalizedPosition, 1f, .5f, (value) => { sr.horizontalNormalizedPosition = value; });
            });

            var facebookButton = transform.Find("Buttons/FacebookButton").GetComponent<Button>();
            
            // Login state is checked only once, here; a later login hides the button through the
            // callback below.
            if(_socialController.IsLoggedIn)
                facebookButton.gameObject.SetActive(false);
            else
                facebookButton.onClick.AddListener(() =>
                {
                    _socialController.LoginWithFacebook(success =>
                    {
                        if (!success) return;
                        
                        facebookButton.gameObject.SetActive(false);

                        // The rename popup appears only while IsFirstFacebookLogin is false, and
                        // setting it to true keeps it from showing again.
                        if(!_userDataManager.UserData.IsFirstFacebookLogin)
                        {
                            // for the first time show change user name popup
                            _changeUserNameView.Show();
                            _userDataManager.UserData.IsFirstFacebookLogin = true;
                        }
                    });
                });
        }

        private void OnPurchaseCompleted(bool success)
        {
            // The handler removes itself, so it reacts to one completion per Show; Show subscribes
            // it again.
            PurchaseManager.PurchaseCompletedEvent -= OnPurchaseCompleted;

            // The button is found by its scene path. If PopupCanvas is missing, the lookup throws,
            // and the empty catch swallows the error.
            try
            {
                if (success)
                {
                    Transform noad = GameObject.Find("PopupCanvas").transform.Find("Popups/GameOverOverlay/Buttons/NoAdsButton");
                    if (noad != null)
                    {
                        noad.gameObject.SetActive(false);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        void OnDestroy()
        {
            // PurchaseCompletedEvent is static, so without this removal it would keep calling into
            // the destroyed view.
            PurchaseManager.PurchaseCompletedEvent -= OnPurchaseCompleted;
            _userDataManager.UserDataLoaded -= UserDataManagerOnUserDataLoaded;

            _audioFadeManager.FadeIn( this );
        }

        public void Show()
        {
            // Every AudioManager source with a clip other than the game-over clip is muted, so
            // that clip plays alone. Sources with no clip are left as they are.
            var gameOverSound = _audioManager.AudioClips.FirstOrDefault(x => x.Key == AudioClipType.GameOver).Value.Clip;
            var audioSources = _audioManager.GetComponents<AudioSource>().Where(x => x.clip != null && x.clip != gameOverSound);
            foreach (var audioSource in audioSources.ToList())
            {
                audioSource.volume = 0;
            }
            
            PurchaseManager.PurchaseCompletedEvent -= OnPurchaseCompleted;
            PurchaseManager.PurchaseCompletedEvent += OnPurchaseCompleted;
            // Hides the no-ads button right away if a purchase was already recorded before this
            // Show.
            HideNoAds();

            _audioManager.Play(AudioClipType.GameOver);

            _gameController.IsGameOvered = true;
            _confettiObject.SetActive(false);

            // Speed mode shows the level reached instead of the classic score. Invariant "n0"
            // groups digits with commas, so 12345 becomes "12,345".
            ScoreText.text = _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value.ToString("n0", CultureInfo.InvariantCulture) : _gameData.ClassicScore.Value.ToString("n0", CultureInfo.InvariantCulture);
            StarCountText.text = _gameData.StarCount.Value.ToString("n0", CultureInfo.InvariantCulture);
            // The best score of the current difficulty, the one the record check compares with.
            HighScoreText.text = _gameData.ClassicHighScores[_gameData.Difficulty].ToString("n0", CultureInfo.InvariantCulture);
            // Any badge value of 0 or below is shown as badge 1.
            Badge.sprite = _badgeViewData.GetBadgeSprite(_gameData.Badge <= 0 ? 1 : _gameData.Badge);

            gameObject.SetActive(true);

            // Killing the earlier tween keeps a fade-out that is still running from finishing
            // later and deactivating the panel it just showed.
            if (_tween != null) _tween.Kill();
            _tween = _canvasGroup.DOFade(1, FadeInDuration);

            // Rebuilds the layout now, so the parent fits the new text widths in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)ScoreText.transform.parent);

            // The celebration needs the score to reach the stored best and the game not to be the
            // first one with no record.
            if (IsHighScore && !_isFirstTime)
            {
                _confettiObject.gameObject.SetActive(true);

                var badgeParent = this.transform
                    .Find("BadgeAndGlows/Badge")
                    .GetComponent<RectTransform>();

                // The badge scales to full size over 0.25 s, and the glows fade in over 0.5 s
                // after a 0.25 s delay, so both finish at 0.75 s. SetUpdate(true) makes both
                // ignore Time.timeScale.
                _tween = DOTween.Sequence()
                    .Append(badgeParent.DOScale(Vector3.one, BadgeScaleOutDuration).SetEase(Ease.OutElastic))
                    .Join(Glows.DOFade(1, GlowFadeInDuration).SetDelay(GlowFadeInDelay))
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        // Then the badge pulses between scale 1 and 1.25 with 1 s per leg and
                        // never stops, until Hide kills it.
                        _tween = badgeParent
                            .DOScale(Vector3.one * 1.25f, BadgeScaleYoyoInterval)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetUpdate(true);
                    });
            }

            var inGameLeaderboardView = this.GetComponentInChildren<InGameLeaderboardView>();
            if (inGameLeaderboardView != null)
            {
                inGameLeaderboardView.ReOrderRankingList();
            }

            _isFirstTime = false;
            
            // Show fades the other audio out and Hide fades it back in, both passing this view.
            _audioFadeManager.FadeOut(this);
        }

        public void Hide()
        {
            if (ScrollViewTweener != null)
            {
                ScrollViewTweener.Kill();
                ScrollViewTweener = null;
            }

            // Because Show replaces _tween, after a record this kills the badge pulse rather than
            // the fade-in.
            _tween.Kill();

            _tween = _canvasGroup
                .DOFade(0, FadeOutDuration)
                .OnComplete(() => gameObject.SetActive(false));
            
            _audioFadeManager.FadeIn( this );
        }

        bool IsHighScore
        {
            get
            {
                // A tie counts, so a score of 500 against a stored 500 is a high score.
                return _gameData.ClassicScore.Value >= _gameData.ClassicHighScores[_gameData.Difficulty];
            }
        }

        private bool _isFirstTime;

        private void UserDataManagerOnUserDataLoaded(bool status)
        {
            HideNoAds();
        }

        private void HideNoAds()
        {
            try
            {
                // Any non-empty product id is taken to mean that ads were removed; the id itself
                // is not checked.
                if (_userDataManager.UserData.purchasedProducts != null && !string.IsNullOrEmpty(_userDataManager.UserData.purchasedProducts.productId))
                {
                    Debug.Log("Purchased: NoAd purchased");

                    Transform noad = GameObject.Find("PopupCanvas").transform.Find("Popups/GameOverOverlay/Buttons/NoAdsButton");
                    Transform noad2 = GameObject.Find("PopupCanvas").transform.Find("Popups/PausePopup/Buttons/NoAdsButton");

                    if (noad != null)
                    {
                        noad.gameObject.SetActive(false);
                        // The pause popup's button is handled only when the game-over button was
                        // found.
                        if (noad2 != null)
                        {
                            noad2.gameObject.SetActive(false);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
