/*
 * Sets up the main menu. It binds the user name label and the avatar image to polled values, shows
 * or hides the no-ads button from purchase data, and opens the version popup from the config
 * result. It opens the change-name or login popups and starts the level scene. Initialize
 * subscribes to user-data, social and purchase events, removing each handler before adding it
 * where it can. UniRx subscriptions are collected in a composite disposable. When server user data
 * arrives, the user-name binding is replaced with one on the new user data, and OnDestroy disposes
 * the subscriptions and removes every handler.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.Loading;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Utility;
using Assets.Scripts.Payment;
using Assets.Scripts.Social;
using System;
using System.Globalization;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Scripts.Game.Controllers
{
    public class MainMenuController : MonoBehaviour
    {
        public SceneType LevelScene;

        LoadingView _loadingView;
        ContinuePopupView _continuePopupView;
        ChangeUserNameView _changeUserNameView;
        GenericPopup _genericPopup;
        SavableLevelStateData _savableLevelStateData;

        UserDataManager _userDataManager;
        SocialController _socialController;
        LoginFailedPopupView _loginFailedPopupView;
        LoginFacebookPopUp _loginFacebookPopUp;
        ScheduledPopupsController _scheduledPopupsController;

        /// <summary>
        /// Holds the UniRx subscriptions made here so OnDestroy can dispose them together.
        /// </summary>
        CompositeDisposable _disposables;
        Image _avatarImage;
        NewVersionView _newVersionView;

        GameConfigManager _gameConfigManager;
        GameData _gameData;

        [SerializeField] private Button _noAdsButton;
        [SerializeField] private Text _userNameInputField;
        [SerializeField] private Button _changeUserNameButton;
        [SerializeField] private Button _facebookLoginButton;

        /// <summary>
        /// Kept separately so OnUserDataLoadedEvent can dispose this binding and rebind it to the
        /// newly loaded user data.
        /// </summary>
        IDisposable _userNameChangedObserver;

        [SerializeField] private MainMenuView _mainMenuView;

        [Inject]
        public void Initialize(LoadingView loadingView, ContinuePopupView continuePopupView, SocialController socialController,
                                SavableLevelStateData savableLevelStateData, UserDataManager userDataManager, 
                                ChangeUserNameView changeUserNameView, GenericPopup genericPopup,
                                LoginFailedPopupView loginFailedPopupView, ScheduledPopupsController scheduledPopupsController,
                                GameConfigManager gameConfigManager, NewVersionView newVersionView, LoginFacebookPopUp loginFacebookPopUp,
                                GameData gameData)
        {
            _loadingView = loadingView;
            _gameData = gameData;
            _continuePopupView = continuePopupView;
            _savableLevelStateData = savableLevelStateData;
            _scheduledPopupsController = scheduledPopupsController;
            _userDataManager = userDataManager;
            _genericPopup = genericPopup;
            _socialController = socialController;
            _changeUserNameView = changeUserNameView;
            _loginFailedPopupView = loginFailedPopupView;
            _gameConfigManager = gameConfigManager;
            _newVersionView = newVersionView;
            _loginFacebookPopUp = loginFacebookPopUp;
            _disposables = new CompositeDisposable();

            // Removing before adding keeps a repeated Initialize from subscribing these handlers
            // twice.
            _userDataManager.LocalUserDataLoaded -= OnLocalUserDataLoaded;
            _userDataManager.LocalUserDataLoaded += OnLocalUserDataLoaded;

            _userDataManager.UserDataLoaded -= OnUserDataLoadedEvent;
            _userDataManager.UserDataLoaded += OnUserDataLoadedEvent;

            if (_userDataManager.UserData != null && !string.IsNullOrEmpty(_userDataManager.UserData.userName))
            {
                HideNoAds();
            }

            // ObserveEveryValueChanged checks userName each frame on the UserData instance current
            // at this moment, and copies only non-empty names into the label.
            _userNameChangedObserver = _userDataManager.UserData.ObserveEveryValueChanged(x => x.userName)
                .Subscribe(userName =>
                {
                    if (string.IsNullOrEmpty(userName))
                    {
                        Debug.Log("User Name Null Or Empty => " + userName);
                        return;
                    }

                    Debug.Log("====>>> " + userName);

                    _userNameInputField.text = userName;
                }).AddTo(_disposables);

            // Renaming requires a Facebook login; logged-out players get the login prompt instead.
            _changeUserNameButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (_socialController.IsLoggedIn)
                {
                    _changeUserNameView.Show();
                }
                else
                {
                    _loginFacebookPopUp.Show();
                }
            });
            // Found by a fixed hierarchy path under the object named Canvas; renaming or moving
            // any element on that path makes Find return null and this call fail.
            _avatarImage =
                GameObject.Find("Canvas")
                .transform.Find("UI/UpperView/Profile/ProfileBannerHolder/ProfileBanner/Mask/AvatarHolder/AvatarMask/Avatar")
                .GetComponent<Image>();

            _socialController.LoggedInCompleted -= SocialControllerOnLoggedInCompleted;
            _socialController.LoggedInCompleted += SocialControllerOnLoggedInCompleted;

            _socialController.OnFacebookLoginFailed -= OnFacebookLoginFailed;
            _socialController.OnFacebookLoginFailed += OnFacebookLoginFailed;

            if (_socialController.IsLoggedIn)
            {
                _facebookLoginButton.gameObject.SetActive(false);
            }
            
            // A non-null profile texture becomes a sprite covering the whole texture, with a
            // centred pivot and 100 pixels per unit; a null texture hides the avatar.
            _socialController.ObserveEveryValueChanged(x => x.ProfileImageTexture)
                .Subscribe(facebookAvatar =>
                {
                    if (facebookAvatar != null)
                    {
                        var picture = Sprite.Create(facebookAvatar, new Rect(0, 0, facebookAvatar.width, facebookAvatar.height), new Vector2(.5f, .5f), 100);
                        _avatarImage.gameObject.SetActive(true);
                        _avatarImage.sprite = picture;
                    }
                    else
                    {
                        _avatarImage.gameObject.SetActive(false);
                    }
                })
                .AddTo(_disposables);

            // Checked once now and again each time the config manager's update result changes;
            // that subscription is tied to this GameObject rather than to _disposables.
            CheckVersion();

            _gameConfigManager.ObserveEveryValueChanged(x => x.LatestUpdateResult)
                .Subscribe(result =>
                {
                    CheckVersion();
                })
                .AddTo(gameObject);

            // A static event, so it is removed in OnDestroy to avoid calling into a destroyed
            // menu.
            PurchaseManager.PurchaseCompletedEvent += OnPurchaseCompleted;

            _scheduledPopupsController.CheckGenericPopupsCondition();
        }

        void CheckVersion()
        {
            // The popup is shown at most once: not while it is open, and not after its static
            // shown flag is set.
            if (_newVersionView.IsActive || NewVersionView.IsShowed)
            {
                return;
            }

            // An optional update prompts only when the stored version string is missing or differs
            // from the configured Android version. A required update always opens the forced
            // popup.
            if (_gameConfigManager.LatestUpdateResult == GameConfigManager.UpdateResult.Optional)
            {
                string lastVersion = ObscuredPrefs.GetString("VersionControl");

                var cVersion = _gameConfigManager.LatestVersion;

                string version = "1.0";

                version = cVersion.android_version;

                if (string.IsNullOrEmpty(lastVersion) || lastVersion != version)
                {
                    _newVersionView.ShowPopup(false, version);
                    return;
                }
            }
            else if (_gameConfigManager.LatestUpdateResult == GameConfigManager.UpdateResult.Required)
            {
                _newVersionView.ShowPopup(true, "0");
            }

        }

        /// <summary>
        /// Only a successful purchase hides the button, which is looked up by path each time; a
        /// missing object is ignored.
        /// </summary>
        void OnPurchaseCompleted(bool success)
        {
            if (success)
            {
                var obj = GameObject.Find("Canvas").transform.Find("UI/NoAdsButton");
                if (obj != null)
                {
                    obj.gameObject.SetActive(false);
                }
            }
        }

        void OnFacebookLoginFailed()
        {
            _loginFailedPopupView.Show();
        }

        public void FacebookLoginClicked()
        {
            _socialController.LoginWithFacebook();
        }

        void OnLocalUserDataLoaded(bool obj)
        {
            Debug.Log("===> Local User Loaded! " + obj);

            HideNoAds();
        }

        /// <summary>
        /// Server user data may be a new UserData instance, so the user-name binding is rebuilt on
        /// it. The badge, the no-ads button and the scheduled popups are refreshed after that.
        /// </summary>
        void OnUserDataLoadedEvent(bool status)
        {
            Debug.Log("===> User Data Loaded! " + status);

            if (_userNameChangedObserver != null)
            {
                _userNameChangedObserver.Dispose();
            }

            _userNameChangedObserver = _userDataManager.UserData.ObserveEveryValueChanged(x => x.userName)
                .Subscribe(userName =>
                {
                    if (string.IsNullOrEmpty(userName))
                    {
                        Debug.Log("User Name Null Or Empty => " + userName);
                        return;
                    }

                    _userNameInputField.text = userName;
                }).AddTo(_disposables);

            _mainMenuView.RefreshBadge();
            HideNoAds();
            _scheduledPopupsController.CheckGenericPopupsCondition();
        }

        /// <summary>
        /// Any non-empty purchased product id counts as the no-ads purchase and hides the button;
        /// otherwise the button is shown. A button that is not assigned is ignored.
        /// </summary>
        void HideNoAds()
        {
            if (_userDataManager.UserData.purchasedProducts != null &&
                !string.IsNullOrEmpty(_userDataManager.UserData.purchasedProducts.productId))
            {
                Debug.Log("Purchased: NoAd purchased");
                if (_noAdsButton != null)
                {
                    _noAdsButton.gameObject.SetActive(false);
                }
                
            }
            else
            {
                Debug.Log("===> No payment");
                if (_noAdsButton != null)
                {
                    _noAdsButton.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// A failed login only logs here, because the failure popup comes from
        /// OnFacebookLoginFailed.
        /// </summary>
        void SocialControllerOnLoggedInCompleted(bool isSuccess)
        {
            if (isSuccess == false)
            {
                Debug.Log("[MainMenuController] Facebook Login Failed");
                return;
            }

            Debug.Log("[MainMenuController] Facebook Login Success");

            _facebookLoginButton.gameObject.SetActive(false);

            _userDataManager.SetFacebookUserId(_socialController.FacebookUserId);

            // The flag is false until the first successful Facebook login. That login opens the
            // rename popup once and then sets the flag.
            if (_userDataManager.UserData.IsFirstFacebookLogin == false)
            {
                _changeUserNameView.Show();
                _userDataManager.UserData.IsFirstFacebookLogin = true;
            }

            string key = "FacebookRanking_LastShowTime_{0}_{1}";
            // Stores a time one day before now in invariant-culture form, then requests the friend
            // list.
            PlayerPrefs.SetString(key, PliqUtils.CurrentTime.AddDays(-1).ToString(CultureInfo.InvariantCulture));

            _socialController.GetFriends();
        }

        /// <summary>
        /// Same pattern as the game loader: the menu survives the scene switch until the loading
        /// coroutine calls back and destroys it.
        /// </summary>
        public void LoadLevel()
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(
                _loadingView.LoadSceneCoroutine(
                    LevelScene,
                    LoadSceneMode.Single,
                    () => { Destroy(gameObject); }
                ));
        }

        public void PlayButtonClicked()
        {
            // User data is saved before choosing between the continue popup and a new Classic
            // game.
            _userDataManager.SaveUserData();

            if (_savableLevelStateData.SaveExists)
            {
                _continuePopupView.Show();
            }
            else
            {
                _gameData.GameMode.Value = GameMode.Classic;
                LoadLevel();
            }
        }

        /// <summary>
        /// Disposes the polled bindings and removes every handler subscribed in Initialize from the
        /// longer-lived social, user-data and purchase sources.
        /// </summary>
        void OnDestroy()
        {
            if (_disposables != null && !_disposables.IsDisposed)
            {
                _disposables.Dispose();
            }

            PurchaseManager.PurchaseCompletedEvent -= OnPurchaseCompleted;
            _socialController.OnFacebookLoginFailed -= OnFacebookLoginFailed;
            _socialController.LoggedInCompleted -= SocialControllerOnLoggedInCompleted;
            _userDataManager.UserDataLoaded -= OnUserDataLoadedEvent;
            _userDataManager.LocalUserDataLoaded -= OnLocalUserDataLoaded;
        }
    }
}
