/*
 * Keeps one player record (UserData) in step between device storage in ObscuredPrefs and a game
 * server reached through UserRequestHelper, and copies its progress into GameData. Nothing runs at
 * construction: once the game config finishes loading, InitUserData runs on the main thread and
 * either loads the stored JSON or asks the server whether this device is known. From there,
 * callbacks chain register, login and LoadCompleted, which raises UserDataLoaded. A successful
 * login stores the server token and enables later uploads through SyncUserData. Facebook login,
 * no-ads purchases and the delete methods all change the same shared UserData and stored keys.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Helpers.Request.Server
{
  using System.Text;
  using BestHTTP;
  using Boomlagoon.JSON;
  using CodeStage.AntiCheat.ObscuredTypes;
  using Game.Models.Data;
  using JetBrains.Annotations;
  using LitJson;
  using Newtonsoft.Json;
  using Plugins.Raldadex.Extensions;
  using Scripts.Data;
  using Scripts.Dto;
  using Scripts.Game.Controllers;
  using Scripts.Helpers.Util;
  using Scripts.Helpers.Utility;
  using Scripts.Social;
  using UniRx;
  using UnityEngine.Networking;
  using Zenject;

  /// <summary>
  /// Every method reads or replaces the single UserData instance, and the handlers set up in the
  /// constructor tie it to config loading, Facebook login and purchase messages.
  /// </summary>
  public class UserDataManager
  {
    private SocialController _socialController;
    private GameData         _gameData;
    private GameConfigManager _gameConfigManager;
    private TutorialData     _tutorialData;

    
    /// <summary>
    /// Set to true by GetLocalUserData when the loaded id is neither "-1" nor "0"; nothing in this
    /// class sets it back to false.
    /// </summary>
    public bool UserRegistered;
    private bool _forceToGetUserData = false;
    /// <summary>
    /// Holds the result of the last login response, and SyncUserData uploads to the server only
    /// while it is true.
    /// </summary>
    private bool _syncWithServer = false;
    /// <summary>
    /// While true, FacebookLogin returns without doing anything.
    /// </summary>
    private bool _isNewbieUser = false;
    /// <summary>
    /// Replaced as a whole by GetLocalUserData, and by the login profile when the local record has
    /// no id, so outside code should read it through GetUserData each time rather than keep a
    /// reference.
    /// </summary>
    public UserData UserData = new UserData();
    /// <summary>
    /// Raised by LoadCompleted with true when a usable record is in place, or false when the
    /// offline path or a server request fails.
    /// </summary>
    public event Action<bool> UserDataLoaded;
    /// <summary>
    /// Raised with true when stored JSON parses or when defaults are built, and with false when the
    /// stored string is empty.
    /// </summary>
    public event Action<bool> LocalUserDataLoaded;
    /// <summary>
    /// Raised only by a successful login response, and always with true.
    /// </summary>
    public event Action<bool> LoginCompleted;
    
    /// <summary>
    /// Raised after the no-ads product has been recorded, saved and synced.
    /// </summary>
    public event Action<bool> PurchaseCompleted;

    /// <summary>
    /// Static, so listeners see server sync results from any instance; it carries the success flag
    /// of the sync response.
    /// </summary>
    public static event Action<bool> SyncUserDataCompleted;
    public static event Action       OnUserDataLoadedEventHandler;

    /// <summary>
    /// The constructor only wires handlers; InitUserData is not called until the config manager
    /// raises LoadGameDataCompleted.
    /// </summary>
    public UserDataManager(
      GameConfigManager gameConfigManager,
      SocialController  socialController,
      GameData          gameData,
      TutorialData      tutorialData)
    {
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserDataManager started.", "UserDataManager");
      _gameConfigManager = gameConfigManager;
      _socialController = socialController;
      _gameData = gameData;
      _tutorialData = tutorialData;
      // This subscription is the only route to InitUserData, so user data stays unloaded until the
      // game config has loaded.
      _gameConfigManager.LoadGameDataCompleted += LoadGameDataCompleted;

      _socialController.OnFacebookOverride += () => { };
      // The Facebook id and avatar are copied into UserData first, because
      // RegisterUserWithFacebook sends UserData.facebookAvatarUrl taken from the record rather
      // than from its own arguments.
      _socialController.LoggedInCompleted += status => {
        if (status)
        {
          // When login to facebook is completed, then register user data to server
          UserData.facebookUserId = _socialController.FacebookUserId;
          UserData.facebookAvatarUrl = _socialController.ProfileImageUrl;
          RegisterUserWithFacebook(_socialController.FacebookUserId, _socialController.FacebookUserEmail);
        }
      };
      // Any PurchaseSuccess published on the default broker marks no-ads as bought; the message
      // payload is not inspected.
      MessageBroker
        .Default
        .Receive<PurchaseSuccess>()
        .Subscribe(_ => { SetNoAdsPurchased(); });
    }

    /// <summary>
    /// Both arguments are ignored; InitUserData is scheduled on the main thread scheduler because
    /// it goes through ObscuredPrefs, which is built on Unity PlayerPrefs and must be used from the
    /// main thread.
    /// </summary>
    private void LoadGameDataCompleted(GameConfig arg1, string arg2)
    {
      Debug.Log("Is it here started");
      Observable
        .Start(() => { InitUserData(); }, Scheduler.MainThread)
        .Subscribe();
      Debug.Log("Is it here ended");
      
    }

    #region INITIALIZE

    // Init user data
    // It will be called at the game start.
    private void InitUserData()
    {
      // Stored data is loaded first; with no stored data the device either becomes an offline
      // guest or is looked up on the server, and the registration check below decides between
      // login and register.
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Init started", "UserDataManager.cs");


        // Check local user data.
        if (IsUserDataExist())
      {
        // User login with local data then register with server

        // Check data integrity
        // Compare the data in the device .

        GetLocalUserData();
      }
      else
      {
        // User data not found in device
        
        // If there is no save data in local, check that from server
        // If the user is true, user data returns
        // If the user is false, we have to make a new user data

        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserManager: User Data not exist",
          "UserDataManager.cs");
        
        // Check internet connection
        // If it's not connected. End

        if (!PliqUtils.HasInternetConnection())
        {
          // When there is no stored record and no connection, a default guest with id "-1" is
          // created and saved, and success is reported without contacting the server.
          CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info,"UserManager: Internet connection lost","UserDataManager.cs");

          // Create new user data
          CreateUser();

          // Passing true copies the badge count from the fresh default progress, which is 0 unless
          // the UserProgress type sets it.
          LoadCompleted(true);
          return;
        }
        
        // Find out user with pliq server. Verify that the user of this device exists with the server

        CheckUserExistFromServer();
      }

      // Check user exist from server method returns an Async. if so , follow the progress
      if (checkUserExistStarted)
      {
        // While the existence check is pending, OnCheckUserExistRequestFinished owns the rest of
        // the flow, so the registration check below is skipped.
        return;
      }
      
      // Check user registered
      // If the userId is -1 or 0 the user is not registered with the server
      
      if (IsUserRegistered())
      {
        // This point is reached only after stored data was loaded. Example: a stored id of "42"
        // leads to login, while "-1" falls through to RegisterUser.
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserManager: User registered",
          "UserDataManager.cs");

        if (!PliqUtils.HasInternetConnection())
        {
          // Connection lost. End
          UseLocalUserData();
          
          // Offline with a registered id, the stored progress replaces GameData values and
          // listeners get false, which LoadCompleted treats as "leave the badge untouched".
          LoadCompleted(false);
          return;
        }

        // A Facebook login kept from an earlier run is taken up once the server login is done.
        LoginCompleted += FacebookLoginAfterLogin;
        // Login is asynchronous; the outcome arrives in OnLoginUserRequestFinished.
        LoginUser(GetUserId());

        return;
      }

      // User Not registered

      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserManager: User not registered",
        "UserDataManager.cs");
      
      // A stored record that has no valid id is registered as a new device user; on success the
      // register handler goes straight on to login.
      RegisterUser();
    }

    /// <summary>
    /// Unlike SetUserProgress, which only ever raises GameData values, this overwrites the current
    /// difficulty's high score, the classic score and the star total with the stored values.
    /// </summary>
    private void UseLocalUserData()
    {
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Set local user data to settings.");
      if (UserData != null)
      {
        _gameData.ClassicHighScores[_gameData.Difficulty] = UserData.userProgress.highScore;
        _gameData.ClassicScore.Value = UserData.userProgress.highScore;
        _gameData.TotalStarCount.Value = UserData.userProgress.starCount;
      }
    }

    /// <summary>
    /// The badge is copied and the cache refreshed before the event fires, so listeners already see
    /// the updated badge; this needs UserData.userProgress to be non-null whenever status is true.
    /// </summary>
    private void LoadCompleted(bool status)
    {
      // Local User Data loaded invoke if Data is not null

      if (status)
      {
        _gameData.Badge = UserData.userProgress.badgeCount;
        _gameData.RefreshBadgeAndRemainderStarsCache();
      }

      UserDataLoaded?.Invoke(status);
    }

    #endregion

    #region Access USER DATA

    public UserData GetUserData()
    {
      return UserData;
    }

    /// <summary>
    /// null, "-1" and "0" all mean "not registered" and map to "". Example: "-1" returns "", and
    /// "57" returns "57".
    /// </summary>
    public string GetUserId()
    {
      if (UserData.userId != null && UserData.userId != "-1" && UserData.userId != "0")
      {
        return UserData.userId;
      }

      return "";
    }

    public void SetUserId(string userId)
    {
      // The id is saved to the device at once, so it survives a restart.
      UserData.userId = userId;
      SaveUserData();
    }
    
    /// <summary>
    /// The tutorialCompleted argument is not read; the stored flag is true only when both
    /// TutorialData flags are set. GameData values are only ever raised. Example: GameData 500 and
    /// highScore 300 leave GameData at 500, while UserData stores 300.
    /// </summary>
    public void SetUserProgress(int highScore, int starCount, bool tutorialCompleted)
    {
      UserData.userProgress.highScore = highScore;
      UserData.userProgress.starCount = starCount;
      if (_tutorialData.BasicTutorialCompleted.Value && _tutorialData.BlockedBlockTutorialCompleted.Value)
      {
        UserData.userProgress.tutorialCompleted = true;
      }
      else
      {
        UserData.userProgress.tutorialCompleted = false;
      }

      if (highScore > _gameData.ClassicHighScores[_gameData.Difficulty])
      {
        _gameData.ClassicHighScores[_gameData.Difficulty] = highScore;
      }

      if (starCount > _gameData.TotalStarCount.Value)
      {
        _gameData.TotalStarCount.Value = starCount;
      }

      SaveUserData();
    }

    public void UpdateSyncDate()
    {
      // SaveUserData then overwrites lastSyncDate with PliqUtils.CurrentTime, so the saved record
      // carries that time.
      UserData.lastSyncDate = new DateTime();
      SaveUserData();
    }
    
    #endregion

    public bool NoAdPurchased()
    {
      // Any non-empty product id counts, and the id is not compared to a particular product.
      if (UserData.purchasedProducts != null && !string.IsNullOrEmpty(UserData.purchasedProducts.productId))
      {
        return true;
      }

      return false;
    }

    public bool IsUserDataExist()
    {
      // Only checks that the key exists; a stored empty string still counts, and GetLocalUserData
      // handles that case.
      if (ObscuredPrefs.HasKey("USER_DATA"))
      {
        return true;
      }

      return false;
    }

    public bool IsFacebookUser()
    {
      // The "NaN" key holds the Facebook id; SetFacebookUserId writes it, and so does SaveUserData
      // whenever UserData.facebookUserId is non-null.
      if (ObscuredPrefs.HasKey("NaN"))
      {
        return true;
      }

      return false;
    }

    public bool IsUserRegistered()
    {
      if (GetUserId() != "")
      {
        return true;
      }

      return false;
    }

    public bool IsUserLoggedIn()
    {
      // The token is set only by a successful login response, so this is false before the first
      // login of a session unless PliqUtils keeps it elsewhere.
      if (String.IsNullOrEmpty(PliqUtils.GetServerToken()))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Order matters: the purchase is saved locally first, then SyncUserData refreshes progress and
    /// uploads only if login succeeded, and listeners are told last.
    /// </summary>
    public void SetNoAdsPurchased()
    {
      UserData.purchasedProducts = new UserData.PurchasedProducts();
      UserData.purchasedProducts.productId = "pliq_credits_removeads";
      UserData.purchasedProducts.purchaseDate = DateTime.Now;
      SaveUserData();
      SyncUserData();
      PurchaseCompleted?.Invoke(true);
    }

    #region Login

    private void CheckUserExistFromServer()
    {
      if (PliqUtils.HasInternetConnection())
      {
        // The flag is set only when a request is actually sent; offline, InitUserData sees it
        // false and carries on.
        checkUserExistStarted = true;

        string deviceId = PliqUtils.GetDeviceUniqueID();
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning,
          $"Device Unique Id > {deviceId}",
          "DataController.cs");

        UserRequestHelper.CheckUserExist(deviceId, OnCheckUserExistRequestFinished);
      }
    }

    /// <summary>
    /// True from sending the existence check until its handler finishes; InitUserData reads it to
    /// stop after sending the request.
    /// </summary>
    private bool checkUserExistStarted = false;

    /// <summary>
    /// There are three outcomes: the device is known on the server, it is not known (the request
    /// failed but not with a server error), or a server error occurred, which reports a load
    /// failure.
    /// </summary>
    private void OnCheckUserExistRequestFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
      bool isSuccess = response.IsSuccessful();
      bool hasServerError = response.HasServerError();
      ErrorCode responseErrorCode = (ErrorCode)response.GetErrorCode();
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning,
        $"OnCheckUserExistRequestFinished. Is Success > {isSuccess} - Has Server Error > {hasServerError} - Error Code > {responseErrorCode}",
        "DataController.cs");
      if (isSuccess)
      {
        Debug.Log("UserManager: User found on server.");
        // User found on server
        string userId = (string)JsonMapper.ToObject(response.DataAsText)["id"];
        Debug.Log("UserManager: User found on server. UserId:" + userId);
        
        // Is local data exist
        if (IsUserDataExist())
        {
          // The server id is compared with the stored USER_ID; on a mismatch only a message is
          // logged and no login starts from here.
          string localUserData = ObscuredPrefs.GetString("USER_ID");
          if (userId.Equals(localUserData))
          {
            // if exist local User data
            LoginUser(userId);
          }
          else
          {
            // Data conflicts. Open Override Popup
            Debug.Log("Open Override Popup");    
          }
        }
        else
        {
          // if not exist local User data
          LoginUser(userId, true);
        }
      }
      else if (!hasServerError)
      {
        Debug.Log("UserManager: Check User false > Register..");
        // A failure without a server error is treated as "device not known", so a new account is
        // registered.
        RegisterUser();
      }
      else
      {
        LoadCompleted(false);
      }

      // The flag is cleared after every branch, including the one that starts a login.
      checkUserExistStarted = false;
    }

    public void LoginUser(string userId, bool forceToGetUserData = false)
    {
      forceToGetUserData = true;
      string deviceId = PliqUtils.GetDeviceUniqueID();
      // The device id goes with the user id, and the response is handled by
      // OnLoginUserRequestFinished.
      UserRequestHelper.LoginUser(
        userId: userId,
        deviceUniqueId: deviceId,
        forceToGet: forceToGetUserData,
        actionToInvoke: OnLoginUserRequestFinished);
    }

    private void OnLoginUserRequestFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
      bool isSuccess = response.IsSuccessful();
      int errorCode = response.GetErrorCode();
      if (isSuccess)
      {
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, $"Login completed.", "UserDataManager");
      }
      else
      {
        var errorString = response == null ? "response null" : response.DataAsText;
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, "Login error", "UserDataManager");
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, "Login error: " + errorString, "UserDataManager");
      }

      // Error code 100 sends the flow back to RegisterUser, whose success calls LoginUser again
      // with the new id, so the two requests can alternate.
      if (errorCode == 100)
      {
        // FORCE TO RE - REGISTER USER
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, $"Re-registering User", "UserDataManager");
        RegisterUser();
        return;
      }
      
      // Uploads from SyncUserData are enabled only by a successful login and are turned off again
      // by a failed one.
      _syncWithServer = isSuccess;
      if (isSuccess)
      {
        Debug.Log("UserManager: Pliq Server Login success..");
        JSONObject jsonData = JSONObject.Parse(response.DataAsText);
        string userId = jsonData["userId"].Str;
        // The token stored here is what IsUserLoggedIn checks and what DeleteUser needs.
        PliqUtils.SetServerToken(jsonData["token"].Str);
        
        if (jsonData.ContainsKey("profile"))
        {
          UserData loginUserData = JsonMapper.ToObject<UserData>(jsonData["profile"].ToString());

          // The server profile replaces the local record as a whole only when the local record has
          // no id; otherwise fields are merged one by one below.
          if (UserData.userId == null && loginUserData.userId != null)
          {
            UserData = loginUserData; 
          }

          if (loginUserData.userName != UserData.userName)
          {
            UserData.userName = loginUserData.userName;
          }

          // Progress merges by keeping the higher value. Example: local 200, server 350 and
          // GameData 300 give UserData 350 and a GameData high score of 350; the classic score is
          // capped at 350.
          if (loginUserData.userProgress.highScore > UserData.userProgress.highScore)
          {
            UserData.userProgress.highScore = loginUserData.userProgress.highScore;
          }

          if (UserData.userProgress.highScore > _gameData.ClassicHighScores[_gameData.Difficulty])
          {
            _gameData.ClassicHighScores[_gameData.Difficulty] = UserData.userProgress.highScore;
          }
          
          if (_gameData.ClassicScore.Value > UserData.userProgress.highScore)
          {
            _gameData.ClassicScore.Value = UserData.userProgress.highScore;
          }

          if (loginUserData.userProgress.starCount > UserData.userProgress.starCount)
          {
            UserData.userProgress.starCount = loginUserData.userProgress.starCount;
          }

          if (UserData.userProgress.starCount > _gameData.TotalStarCount.Value)
          {
            _gameData.TotalStarCount.Value = UserData.userProgress.starCount;
          }

          // The tutorial is marked done whenever the server sends a profile, whatever the
          // TutorialData flags say.
          UserData.userProgress.tutorialCompleted = true;
          SaveUserData(UserData);
        }

        // The server's id is saved before LoadCompleted, and data listeners run before
        // LoginCompleted starts any pending Facebook login.
        SetUserId(userId);
        LoadCompleted(true);
        LoginCompleted?.Invoke(true);
      }
      else
      {
        LoadCompleted(false);
      }
    }

    public void RegisterUser()
    {
      string deviceId = PliqUtils.GetDeviceUniqueID();
      // Only the device id and an empty second value are sent; the reply handler takes the new id
      // from the "id" field.
      UserRequestHelper.RegisterUser(deviceId, "", OnRegisterUserRequestFinished);
    }

    private void OnRegisterUserRequestFinished(HTTPRequest originalrequest, HTTPResponse response)
    {
      bool isSuccess = response.IsSuccessful();
      CreaLogManager.Instance.Log(
        CreaLogManager.LogLevels.Warning,
        $"Register Completed. Is Success > {isSuccess}",
        "Baduka.cs");
      
      if (isSuccess)
      {
        Debug.Log("UserManager: User register..");
        string userId = (string)JsonMapper.ToObject(response.DataAsText)["id"];
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info,"Registered User Id:" + userId);
        // Registration only counts as complete once this login succeeds; a failure there is
        // reported by the login handler.
        LoginUser(userId);
      }
      else
      {
        LoadCompleted(false);
      }
    }
    #endregion

    #region FACEBOOK

    public void RegisterWithFacebook(Action<bool> callback = null)
    {
      if (PliqUtils.HasInternetConnection())
      {
        // The callback gets the Facebook login result, not the result of the server request
        // started below.
        _socialController.LoginWithFacebook(isSuccess =>
        {
          if (isSuccess)
          {
            RegisterUserWithFacebook(_socialController.FacebookUserId, _socialController.FacebookUserEmail);
          }

          callback.SafeInvoke(isSuccess);
        });
      }
      else
      {
        // Without a connection nothing is tried, and the callback reports false.
        callback.SafeInvoke(false);
      }
    }

    public void RegisterUserWithFacebook(string facebookUserId, string email)
    {  
      // The email is stored first because the request reads UserData.userEmail, along with the
      // current id, progress and avatar from the record.
      UserData.userEmail = email;

      string deviceId = PliqUtils.GetDeviceUniqueID();
      UserRequestHelper.FacebookOverride(
        UserData.userId,
        facebookUserId,
        UserData.userProgress.highScore.ToString(),
        UserData.userProgress.starCount.ToString(),
        UserData.facebookAvatarUrl,
        UserData.userEmail,
        OnRegisterUserWithFacebookRequestFinished);
    }

    private void OnRegisterUserWithFacebookRequestFinished(HTTPRequest originalrequest, HTTPResponse response)
    {
      if (response.IsSuccessful())
      {
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "OnRegisterUserWithFacebookRequestFinished Ok",
          "UserDataManager.cs");
        // The server answers with a "userId" field, which may differ from the local id; it is
        // adopted and then logged in.
        string userId = (string)JsonMapper.ToObject(response.DataAsText)["userId"];
        UserData.userId = userId;
        LoginUser(userId);
      }
      else
      {
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
          $"OnRegisterUserWithFacebookRequestFinished Error> {(response == null ? "response null" : response.DataAsText)}", "UserDataManager.cs");
        LoadCompleted(false);
      }
    }

    /// <summary>
    /// Does nothing when offline, for a newbie user, or when no Facebook id has ever been stored
    /// under the "NaN" key.
    /// </summary>
    public void FacebookLogin()
    {
      if (!PliqUtils.HasInternetConnection())
      {
        return;
      }

      if (_isNewbieUser)
      {
        return;
      }

      if (IsFacebookUser())
      {
        _socialController.LoginWithFacebook(null);
      }
    }

    private void FacebookLoginAfterLogin(bool isLogin)
    {
      // Unsubscribes first, so each subscription made in InitUserData fires once; the login flag
      // is not read.
      LoginCompleted -= FacebookLoginAfterLogin;
      FacebookLogin();
    }

    private void OverrideFacebookUser()
    {
      // Sends the stored record's Facebook data to the server; the result is only logged and
      // UserData is not changed.
      UserRequestHelper.FacebookOverride(
        UserData.userId,
        UserData.facebookUserId,
        UserData.userProgress.highScore.ToString(),
        UserData.userProgress.starCount.ToString(),
        UserData.facebookAvatarUrl,
        UserData.userEmail,
        (request, response) =>
        {
          bool isSuccess = response.IsSuccessful();
          ErrorCode errorCode = (ErrorCode) response.GetErrorCode();
          if (isSuccess)
          {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Facebook override completed",
              "UserDataManager");
          }
          else
          {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, "Facebook override error", "UserDataManager");
          }
        });
    }
    #endregion

    #region Save Load Sync

    public void SaveUserDataToServer()
    {
      // There is no connection check here; success or failure comes back through
      // SyncUserDataCompleted.
      UpdateSyncDate();
      UserRequestHelper.SyncUserData(UserData, OnSyncUserDataRequestFinished);
    }

    public void SyncUserData()
    {
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, $"SyncUserData. Sync User Data > {_syncWithServer}",
        "DataController.cs");
      // The Medium difficulty entry is read, whatever the current difficulty. If it is missing, 0
      // is passed; SetUserProgress then stores 0 in UserData while GameData keeps its own values.
      int highScore = _gameData.ClassicHighScores != null && _gameData.ClassicHighScores.ContainsKey(Difficulty.Medium)
        ? Convert.ToInt32(_gameData.ClassicHighScores[Difficulty.Medium])
        : 0;
      int starCount = _gameData.TotalStarCount.HasValue ? (int)_gameData.TotalStarCount.Value : 0;
      bool tutorialCompleted = false;
      SetUserProgress(highScore, starCount, tutorialCompleted);
      if (_syncWithServer )
      {
        SaveUserDataToServer();
      }
    }

    private void OnSyncUserDataRequestFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
      bool isSuccess = response.IsSuccessful();
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning,
        $"OnSyncUserDataRequestFinished. Is Success > {isSuccess}", "Baduka.cs");
      // Raised on every response, successful or not.
      SyncUserDataCompleted.SafeInvoke(isSuccess);
    }
    
    public UserData CreateUser()
    {
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserManager: Create default user", "UserDataManager.cs");

      // Defaults give the id "-1", which GetUserId reads as unregistered.
      CreateDefaultUserConfig();

      SaveUserData(UserData);
      
      return UserData;
    }

    public UserData GetLocalUserData()
    {
      if (IsUserDataExist())
      {
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "UserManager: Get Local User Data",
          "UserDataManager.cs");
        // An empty string leaves UserData unchanged and raises LocalUserDataLoaded(false); JSON
        // that fails to parse is replaced by saved defaults.
        string jsonUserdata = ObscuredPrefs.GetString("USER_DATA");
        try
        {
          if (jsonUserdata != "")
          {
            UserData = JsonMapper.ToObject<UserData>(jsonUserdata);
            Debug.Log("User Data loaded.. Username => " + UserData.userName);
            Debug.Log("User ID: => " + UserData.userId);
            LocalUserDataLoaded?.Invoke(true);
          }
          else
          {
            Debug.LogError("User Data String is empty...");
            LocalUserDataLoaded?.Invoke(false);
          }
        }
        catch (Exception exception)
        {
          CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, "LoadDataFromLocal error!",
            "UserDataManager.cs");
          CreateDefaultUserConfig();
          SaveUserData(UserData);
        }
      }

      // A null id also passes this test, so a record without an id still sets UserRegistered.
      if (UserData.userId != "-1" && UserData.userId != "0")
      {
        UserRegistered = true;
      }

      return UserData;
    }

    /// <summary>
    /// Sets the facebook user identifier.
    /// </summary>
    /// <param name="facebookUserId">Facebook user identifier.</param>
    public void SetFacebookUserId(string facebookUserId)
    {
      Debug.Log("SetFacebookUserId ====>>");
      // When an id was stored before, an override request is sent first, carrying the new id if it
      // changed; the id is then always stored.
      if (ObscuredPrefs.HasKey("NaN"))
      {
        if (ObscuredPrefs.GetString("NaN") != facebookUserId)
        {
          UserData.facebookUserId = facebookUserId;
        }

        OverrideFacebookUser();
      }

      ObscuredPrefs.SetString("NaN", facebookUserId);
      UserData.facebookUserId = facebookUserId;
    }

    /// <summary>
    /// Saves the user data. Set the user data to device
    /// </summary>
    public void SaveUserData(UserData userData)
    {
      Debug.Log("SaveUserData with UserData ====>>");
      // Stamps the passed object, not necessarily the field, and unlike the parameterless overload
      // it does not write the "NaN" key.
      userData.lastSyncDate = PliqUtils.CurrentTime;
      string jsonData = JsonMapper.ToJson(userData);

      ObscuredPrefs.SetString("USER_ID", userData.userId);
      ObscuredPrefs.SetString("USER_DATA", jsonData);
    }

    /// <summary>
    /// Saves the user data. Set the user data to device
    /// </summary>
    public void SaveUserData()
    {
      UserData.lastSyncDate = PliqUtils.CurrentTime;
      string jsonData = JsonMapper.ToJson(UserData);
      // Null ids are skipped, so an existing stored value stays in place.
      if (UserData.userId != null)
      {
        ObscuredPrefs.SetString("USER_ID", UserData.userId);
      }

      if (UserData.facebookUserId != null)
      {
        ObscuredPrefs.SetString("NaN", UserData.facebookUserId);
      }

      ObscuredPrefs.SetString("USER_DATA", jsonData);
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "User data saved to phone.", "UserDataManager");
    }

    /// <summary>
    /// Update the user user name.
    /// </summary>
    /// <param name="username">username</param>
    public void UpdateUserName(string username)
    {
      // Only the server is updated; UserData.userName changes locally only on a later login merge.
      string deviceId = PliqUtils.GetDeviceUniqueID();
      UserRequestHelper.UpdateUserName(username, OnUpdateUserNameRequestFinished);
    }

    private void OnUpdateUserNameRequestFinished(HTTPRequest originalrequest, HTTPResponse response)
    {
      bool isSuccess = response.IsSuccessful();
      CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning,
        $"OnUpdateUserNameRequestFinished. Is Success > {isSuccess}", "UserDataManager.cs");
      if (isSuccess)
      {
        Debug.Log("Username Changed");
      }
      else
      {
        Debug.LogWarning("Username not changed. Error" + (response == null ? "response null" : response.DataAsText));
      }
    }

    /// <summary>
    /// Creates the default user config.
    /// </summary>
    public void CreateDefaultUserConfig()
    {
      // "-1" marks the record as unregistered; currency and progress objects are replaced, and
      // LocalUserDataLoaded(true) fires even when this runs after a parse failure.
      UserData.userId = "-1";
      UserData.consecutiveDailyRewardClaimDay = 0;
      UserData.userName = "Guest";
      UserData.registrationDate = DateTime.Now;
      UserData.lastLifeGainTime = DateTime.Now;
      UserData.lastSyncDate = DateTime.Now;
      UserData.consecutiveDailyRewardClaimDay = 0;
      UserData.userCurrency = new UserData.UserCurrency();
      UserData.userCurrency.star = 0;

      UserData.userProgress = new UserData.UserProgress();
      UserData.userProgress.highScore = 0;
      UserData.userProgress.starCount = 0;
      UserData.userProgress.tutorialCompleted = false;
      LocalUserDataLoaded?.Invoke(true);
    }
    
    #endregion

    public void DeleteUser(Action<ErrorCode> actionToInvoke = null)
    {
      if (IsUserRegistered())
      {
        // Registered but without a token, the method logs and returns without calling the
        // callback.
        if (!IsUserLoggedIn())
        {
          CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
            $"DeleteUser > Token not found", "UserDataManager.cs");
          return;
        }


        UserRequestHelper.DeleteUser((request, response) =>
        {
          bool isSuccess = response.IsSuccessful();
          ErrorCode errorCode = (ErrorCode)response.GetErrorCode();
          // MissingUserData counts as success because the account is already gone on the server,
          // so local data is still wiped.
          if (errorCode == ErrorCode.MissingUserData)
          {
            isSuccess = true;
          }

          if (isSuccess)
          {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, $"DeleteUser Success",
              "UserDataManager.cs");
            //Delete all data
            DeleteAllData();
          }
          else
          {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
              $"DeleteUser Not Success - Error Code: {errorCode}", "UserDataManager.cs");
          }

          actionToInvoke.SafeInvoke(errorCode);
        });
      }
      else
      {
        // An unregistered user has nothing on the server, so only local data is wiped, and the
        // callback is not invoked.
        DeleteAllData();
      }
    }
    
    public void ForceToDeleteUser(Action<ErrorCode> actionToInvoke = null)
    {
      // A missing token is only logged; the request is still sent with the stored id.
      if (IsUserRegistered() && !IsUserLoggedIn())
      {
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
          $"DeleteUser > Token not found", "UserDataManager.cs");
      }

      UserRequestHelper.DeleteUser(UserData.userId, (request, response) =>
      {
        bool isSuccess = response.IsSuccessful();
        ErrorCode errorCode = (ErrorCode)response.GetErrorCode();
        if (errorCode == ErrorCode.MissingUserData)
        {
          isSuccess = true;
        }

        if (isSuccess)
        {
          CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, $"DeleteUser Success",
            "UserDataManager.cs");
        }
        else
        {
          CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
            $"DeleteUser Not Success - Error Code: {errorCode}", "UserDataManager.cs");
        }

        //Delete all data
        DeleteAllData();

        actionToInvoke.SafeInvoke(errorCode);
      });
    }

    public void DeleteUser(string userId, Action<ErrorCode> actionToInvoke = null)
    {
      // Local data is always wiped after the response, and the raw error code is passed on.
      UserRequestHelper.DeleteUser(userId, (request, response) =>
      {
        bool isSuccess = response.IsSuccessful();
        ErrorCode errorCode = (ErrorCode)response.GetErrorCode();
        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
          $"DeleteUser. Is Success > {isSuccess} - Error Code > {errorCode}", "Baduka.cs");

        //Delete all data
        DeleteAllData();

        actionToInvoke.SafeInvoke(errorCode);
      });
    }

    /// <summary>
    /// Deletes the user. Remove user data and invoke OnUserDataDeleted event. Not calling from server
    /// </summary>
    public void DeleteLocalUser(Action<ErrorCode> actionToInvoke = null)
    {
      //Delete all data
      DeleteAllData();
    }
    
    public void DeleteAllData()
    {
      Debug.Log("DeleteAllData: ");
      // Deleting all PlayerPrefs also removes the ObscuredPrefs keys, which are built on
      // PlayerPrefs; the in-memory UserData is left as it is.
      PlayerPrefs.DeleteAll();
      PlayerPrefs.Save();

      // Clears Unity's downloaded asset cache as well as the stored preferences.
      Caching.ClearCache();

      Debug.Log("Check User Data: " + ObscuredPrefs.HasKey("USER_DATA"));
    }
  }
}
