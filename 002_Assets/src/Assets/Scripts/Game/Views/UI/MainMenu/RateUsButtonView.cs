/*
 * A button that opens the store page for a review, stores the app as rated in ObscuredPrefs and
 * raises the static RateUsClicked event. Its notification badge shows only while the app is not
 * yet rated and the player's Badge value has reached the rate-us threshold.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Util;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    [RequireComponent(typeof(Button))]
    public class RateUsButtonView : MonoBehaviour
    {
        public static event Action RateUsClicked;
        private const string AppRatedPref = "RateUsNotified";
        [SerializeField] private GameObject _notificationBadge;
        private bool _appRated;
        private GameData _gameData;
        private bool AppRated
        {
            get { return _appRated; }
            set
            {
                // Prefs are written and the badge refreshed only on a real change; setting the
                // same value again does nothing.
                if (_appRated == value)
                {
                    return;
                }

                _appRated = value;
                ObscuredPrefs.SetBool(AppRatedPref, value);
                RefreshNotificationBadgeState();
            }
        }

        [Inject]
        public void Initialize(GameData gameData)
        {
            _gameData = gameData;
            // The backing field is set directly, so loading the stored value does not write it
            // back to prefs.
            _appRated = ObscuredPrefs.GetBool(AppRatedPref);
            RefreshNotificationBadgeState();
            GetComponent<Button>().onClick.AddListener(RequestReview);
        }

        private void RequestReview()
        {
            AppRated = true;
            Application.OpenURL("market://details?id=com.raldadex.pliq");
            RateUsClicked.SafeInvoke();
        }

        private void RefreshNotificationBadgeState()
        {
            // The badge is optional; when none is assigned, nothing is shown or hidden.
            if (!_notificationBadge)
            {
                return;
            }

            _notificationBadge.SetActive(!AppRated && _gameData.Badge >= GameRules.RateUsNotificationBadgeThreshold);
        }
    }
}
