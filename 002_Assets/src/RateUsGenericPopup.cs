/*
 * A popup asking the user to rate the app. Yes records that the user was asked, hides the popup,
 * marks the app as rated and opens the store page. No only hides. Each flag is kept both in a
 * field and in ObscuredPrefs. OnPopupHided fires once the close completes, whichever button was
 * pressed.
 */
using System;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class RateUsGenericPopup : Popup
{
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    public Action OnPopupHided;

    private bool _appRated;
    private bool _rateUsAsked;

    /// <summary>
    /// The setter writes to prefs only when the value changes. Setting true twice writes once.
    /// </summary>
    private bool AppRated
    {
        get { return _appRated; } 
        set
        {
            if (_appRated == value)
            {
                return;
            }

            _appRated = value;
            ObscuredPrefs.SetBool(AppRatedPref,value);
        }
    }

    private const string AppRatedPref = "RateUsNotified";
    private const string RateUsAskedPref = "RateUsAsked";
    
    protected override void Init()
    {
        base.Init();
        // Hooked up in Init, so listeners are notified after every close.
        OnCloseComplete += () => OnPopupHided.SafeInvoke();
        _yesButton.onClick.AddListener(() =>
        {
            SetRateUsAsked(true);
            Hide();
            // Persisted under the key "RateUsNotified".
            AppRated = true;
            Application.OpenURL("market://details?id=com.raldadex.pliq");

        });

        _noButton.onClick.AddListener(() =>
        {
            Hide();
        });
    }

    private void SetRateUsAsked(bool b)
    {
        // Stored as an int, 1 or 0, while the rated flag is stored as a bool.
        ObscuredPrefs.SetInt(RateUsAskedPref,b ? 1 : 0);
        _rateUsAsked = b;
    }

}
