using System;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Social;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Offers the Facebook login; the player can also go on as a guest. Once shown, it is not queued
/// again by the scheduled prompts.
/// </summary>
public class LoginFacebookPopUp : Popup
{
    [SerializeField] private Button _loginButton;
    [SerializeField] private Button _guestButton;

    public Action OnPopupHided;

    private SocialController _socialController;
    private UserDataManager _userDataManager;

    [Inject]
    public void Initialize(SocialController socialController, UserDataManager userDataManager)
    {
        _socialController = socialController;
        _userDataManager = userDataManager;
        OnCloseComplete += () => OnPopupHided.SafeInvoke();
    }

    protected override void Init()
    {
        base.Init();

        _loginButton.onClick.AddListener(() =>
        {
            Hide();
            _socialController.LoginWithFacebook();
        });

        _guestButton.onClick.AddListener(() =>
        {
            Hide();
        });
    }

    public override void Show()
    {
        _userDataManager.UserData.IsFacebookGenericPopupShowed = true;
        base.Show();
    }
}
