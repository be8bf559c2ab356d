/*
 * A popup asking whether to enable push notifications. Yes registers through OneSignalManager,
 * stores "NotificationSubscribed" as true and hides the popup. No only hides it.
 */
using System;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Notification;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class NotificationGenericPopup : Popup
{
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    public Action OnPopupHided;

    private OneSignalManager _oneSignalManager;
    
    [Inject]
    private void Initialize(OneSignalManager oneSignalManager)
    {
        _oneSignalManager = oneSignalManager;
        // Forwards close-complete to OnPopupHided, so subscribers learn the popup closed whichever
        // button was pressed.
        OnCloseComplete += () => OnPopupHided.SafeInvoke();
    }
    
    
    protected override void Init()
    {
        base.Init();

        _yesButton.onClick.AddListener(() =>
        {
            _oneSignalManager.RegisterForPushNotifications();
            ObscuredPrefs.SetBool("NotificationSubscribed",true);
            Hide();
        });

        _noButton.onClick.AddListener(() =>
        {
            Hide();
        });
    }

    
}
