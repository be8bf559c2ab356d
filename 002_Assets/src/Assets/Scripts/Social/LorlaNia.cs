using Assets.Scripts.Helpers.Util;
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Social
{
    /// <summary>
    /// Wraps the Facebook SDK for the game. Most calls finish through SDK callbacks, and each flow
    /// reports its result through one of the events below.
    /// </summary>
    public class LorlaNia
    {
        public event Action<bool> LoggedInCompleted;

        public event Action<bool> ReauthorizedCompleted;

        public event Action<bool, IGraphResult> RequestFriendsForWhoPlayGameCompleted;

        public event Action<bool, IGraphResult> RequestFriendsForWhoNotPlayGameCompleted;

        public static event Action<Texture2D> GetProfileImageResponseEvent;

        public static event Action InitializationCompleted;

        /// <summary>
        /// Oyunun gösterilip gösterilmediğini tutan değer
        /// </summary>
        [HideInInspector]
        public bool IsGameShowing = true;

        /// <summary>
        /// Platformdan alınan initialize edilip edilmediğini tutan değer
        /// </summary>
        [HideInInspector]
        public bool IsInitializedFacebook = false;

        /// <summary>
        /// Yayın yapma yetkisi olup olmadığını tutan değer
        /// </summary>
        [HideInInspector]
        public bool HasPublishPermission;

        /// <summary>
        /// Email yetkisi olup olmadığını tutan değer
        /// </summary>
        [HideInInspector]
        public bool HasEmailPermission;

        /// <summary>
        /// arkadaşlarının yetkisi olup olmadığını tutan değer
        /// </summary>
        [HideInInspector]
        public bool HasFriendsPermission = false;

        /// <summary>
        /// Kullanıcının unique id'sini tutan değer
        /// </summary>
        [HideInInspector]
        public string UserId;

        /// <summary>
        /// Kullanıcının app unique id'sini tutan değer
        /// </summary>
        [HideInInspector]
        public string UserThirdPartyId;

        /// <summary>
        /// Kullanıcının cinsiyetini tutan değer
        /// </summary>
        [HideInInspector]
        public string Gender;

        /// <summary>
        /// Kullanıcının yaş aralığı minimum değerini tutan değer
        /// </summary>
        [HideInInspector]
        public string AgeRangeMin;

        /// <summary>
        /// Kullanıcının yaş aralığı maximum değerini tutan değer
        /// </summary>
        [HideInInspector]
        public string AgeRangeMax;

        /// <summary>
        /// Kullanıcının display name'ini tutan değer
        /// </summary>
        [HideInInspector]
        public string FacebookName = "Default";

        /// <summary>
        /// Kullanıcının display ismini tutan değer
        /// </summary>
        [HideInInspector]
        public string FacebookFirstName = "Default";

        /// <summary>
        /// Kullanıcının cüzdan kodunu tutan değer
        /// </summary>
        [HideInInspector]
        public string UserCurrency = "USD";

        /// <summary>
        /// Kullanıcın email'ini tutan değer
        /// </summary>
        [HideInInspector]
        public string Email = string.Empty;

        /// <summary>
        /// Kullanıcının profil resmini tutan değer
        /// </summary>
        [HideInInspector]
        public Texture2D ProfileImageTexture;

        /// <summary>
        /// Kullanıcının profil resmi linkini tutan değer
        /// </summary>
        public string ProfileImageUrl;

        /// <summary>
        /// Facebook account key name.
        /// </summary>
        private const string FbCredentials = "FBCredentials";

        /// <summary>
        /// Facebook graph api version.
        /// </summary>
        private const string FacebookGraphApiVersion = "";

        /// <summary>
        /// Facebook game name.
        /// </summary>
        private const string FacebookGameName = "pliqgame";

        /// <summary>
        /// Social controller.
        /// </summary>
        private SocialController _socialController;

        /// <summary>
        /// Facebook modülü için constructor
        /// </summary>
        public LorlaNia()
        {
            // The constructor starts SDK initialisation, so creating a second instance after init
            // only calls FB.ActivateApp and never calls OnInitCompleteStart again.
            if (!this.IsInitialized())
            {
                // OnInitCompleteStart runs after FB.Init returns, and a session restored during
                // init is loaded from there.
                this.InitFacebook(OnInitCompleteStart);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Oyun ilk açıldığında, Firebase initiliaze oluyorsa facebook'u da initiliaze etmek gerekebilir.
        /// Onun için ilk açılış en uygun yer.
        /// </summary>
        private void OnInitCompleteStart()
        {
            // Activation happens before the login check, so the app launch is reported even when
            // the player is not logged in.
            FB.ActivateApp();

            // A token kept from an earlier session skips LogIn and goes straight to loading the
            // profile.
            if (this.IsLoggedIn())
            {
                this.GetInformationsAfterLogin();
            }

            // InitializationCompleted is static, so it fires for listeners of every instance and
            // is raised whether or not the player is logged in.
            if (InitializationCompleted != null)
            {
                InitializationCompleted();
            }

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Notify, string.Format("OnInitCompleteStart Is Logged In -> {0}", this.IsLoggedIn()), "LorlaNia");
        }

        /// <summary>
        /// Facebook modülünde ilk açılış için kullanılan init fonksiyonu.
        /// Önce init yapılır. Init callback'inde activate app diyip FB tarafına login olduk
        /// mu diye sorulacak
        /// </summary>
        /// <param name="completionHandler">FB.Init callback fonksiyonu (OnInitCompleteStart)</param>
        public void InitFacebook(FB.InitDelegate completionHandler)
        {
            // OnHideUnity is passed as the SDK's hide callback, so it pauses and resumes the game
            // whenever the SDK overlay changes visibility.
            FB.Init(completionHandler, this.OnHideUnity);
        }

        /// <summary>
        /// Oyunun gösterilip gösterilmediğini kontrol eden fonksiyon. Oyun arkaplana atılmışsa, sunucudan veri
        /// alınmamalı.
        /// </summary>
        /// <param name="isGameShown">Facebook modülünden gelen oyun gösteriliyor mu?</param>
        private void OnHideUnity(bool isGameShown)
        {
            // A time scale of 0 freezes time-based updates while the game is hidden, and 1
            // restores normal speed.
            Time.timeScale = isGameShown ? 1 : 0;
            this.IsGameShowing = isGameShown;
        }

        /// <summary>
        /// Initialization yapılıp yapılmadığını kontrol eden fonksiyon.
        /// </summary>
        /// <returns>Initialization yapılmışsa true yapılmamışsa false dönüyor</returns>
        public bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        /// <summary>
        /// Kullanıcı logging.
        /// </summary>
        public void LogIn()
        {
            // Only read permissions are asked for here. publish_actions needs the separate
            // ReauthorizeWithPublishPermissions flow.
            var readPermissions = new List<string>();

            readPermissions.Add("public_profile");
            readPermissions.Add("user_friends");

            FB.LogInWithReadPermissions(readPermissions, this.LoginCallback);
        }

        /// <summary>
        /// Init çalıştıktan sonra LogIn fonksiyonu çalışacak
        /// Facebook'a bağlanıp avatarını vs alıyoruz
        /// </summary>
        private void OnInitCompleteLogin()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Notify, "OnInitCompleteLogin", "LorlaNia");

            this.LogIn();
        }

        /// <summary>
        /// Login fonksiyonu her çalıştırıldığında sonrasında bu fonksiyon çalışacak.
        /// </summary>
        /// <param name="result">Login sonuçu</param>
        private void LoginCallback(ILoginResult result)
        {
            // A non-null result alone is not enough. The SDK must also report a logged-in session
            // before the profile is loaded.
            if (result != null && this.IsLoggedIn())
            {
                this.GetInformationsAfterLogin();
            }
            else
            {
                // If result is null, this branch dereferences it before the null check in the
                // error log below is ever reached.
                if (result.Cancelled)
                {
                    // OK'a basılmadan back tuşuna basıldı roundwinpanel'de bu şekilde çalışacak
                    this.UserId = "";
                    // A cancelled login only clears the id and the IsFacebookUser flag.
                    // LoggedInCompleted is not raised, so listeners waiting on it get no answer.
                    PlayerPrefs.SetInt("IsFacebookUser", 0);
                }
                else
                {
                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, string.Format("LoginCallback Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                    // Any failure other than a cancel is reported to listeners as a failed login.
                    this.FireLoggedInCompleted(false);
                }
            }
        }

        /// <summary>
        /// Kullanıcı ile ilgili bilgileri almaya yarayan fonksiyon
        /// </summary>
        public void GetInformationsAfterLogin()
        {
            // The name is misleading: this reads the permission flags from the current token and
            // then starts the profile request.
            this.CheckEmailPermission();
        }

        /// <summary>
        /// Email, FirstName ve publish_actions izinleri olup olmadığına bakıyor. Eğer kullanıcı FB üzerinden
        /// Game Account'ı yetki olarak kaldırırsa (Slotlar facebook kısmından Settings & Privacy > Settings >
        /// Business Integrations > Remove) yetkilere bakıldığı için Game Account olmadan giriş yapmış oluyoruz.
        /// </summary>
        public void CheckEmailPermission()
        {
            // All three flags are read from the locally stored token with no server round-trip.
            // They assume AccessToken.CurrentAccessToken is not null, so this must only run after
            // a login.
            this.HasEmailPermission = AccessToken.CurrentAccessToken.Permissions.Contains("email");
            this.HasFriendsPermission = AccessToken.CurrentAccessToken.Permissions.Contains("user_friends");
            this.HasPublishPermission = AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");

            // The email flag is set above before this request, because
            // CompletionHandlerForUserInformations keeps the email only when HasEmailPermission is
            // true.
            this.GetUserProfileInformations(this.CompletionHandlerForUserInformations);
        }

        /// <summary>
        /// İzinleri alma başarılı değilse hata dönüp log'layarak login işlemlerini tamamlar.
        /// Başarılıysa token'dan emailpermission ve publish action izinlerini alır.
        /// </summary>
        /// <param name="result">İzin sonucu</param>
        private void CheckEmailPermissionResponse(IGraphResult result)
        {
            // A result counts as failed if it is null, carries an error, or has an empty body. The
            // profile is requested after this check either way.
            if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, string.Format("CheckEmailPermissionResponse Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
            }
            else
            {
                this.HasEmailPermission = AccessToken.CurrentAccessToken.Permissions.Contains("email");
                this.HasPublishPermission = AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
            }

            this.GetUserProfileInformations(this.CompletionHandlerForUserInformations);
        }

        /// <summary>
        /// Requests one Graph call for the profile fields, the currency block, the age range and
        /// the picture URL. CompletionHandlerForUserInformations parses the reply.
        /// </summary>
        public void GetUserProfileInformations(FacebookDelegate<IGraphResult> complationHandler)
        {
            this.Api("me?fields=id,name,first_name,gender,email,currency,third_party_id,age_range,locale,picture{url}", HttpMethod.GET, complationHandler);
        }

        /// <summary>
        /// Kullanıcı ile ilgili bilgileri aldığı fonksiyon.
        /// </summary>
        /// <param name="result">Kullanıcı bilgileri</param>
        public void CompletionHandlerForUserInformations(IGraphResult result)
        {
            // On failure the login is reported as failed, even though the SDK session itself may
            // still be valid.
            if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, string.Format("CompletionHandlerForUserInformations Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                this.FireLoggedInCompleted(false);
                return;
            }

            // MiniJSON returns objects as Dictionary<string, object>. A body that is not an
            // object, such as an array, becomes null after the cast.
            var userInformations = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            // An empty or unparsable body returns without raising LoggedInCompleted, so listeners
            // get no result in that case.
            if (userInformations == null || userInformations.Count <= 0)
            {
                return;
            }

            // The id goes through long.Parse and back to text, so a non-numeric id throws
            // FormatException here before any later field is set.
            this.UserId = userInformations.ContainsKey("id") ? long.Parse(userInformations["id"].ToString()).ToString() : string.Empty;
            this.UserThirdPartyId = userInformations.ContainsKey("third_party_id") ? userInformations["third_party_id"].ToString() : string.Empty;
            this.FacebookName = userInformations.ContainsKey("name") ? userInformations["name"].ToString() : string.Empty;
            this.FacebookFirstName = userInformations.ContainsKey("first_name") ? userInformations["first_name"].ToString() : string.Empty;

            if (userInformations.ContainsKey("gender"))
            {
                this.Gender = userInformations["gender"].ToString();
            }

            if (userInformations.ContainsKey("age_range"))
            {
                var ageRange = userInformations["age_range"] as Dictionary<string, object>;

                if (ageRange != null && ageRange.Count > 0)
                {
                    this.AgeRangeMin = ageRange.ContainsKey("min") ? ageRange["min"].ToString() : string.Empty;
                    this.AgeRangeMax = ageRange.ContainsKey("max") ? ageRange["max"].ToString() : string.Empty;
                }
            }

            if (userInformations.ContainsKey("currency"))
            {
                var currency = userInformations["currency"] as Dictionary<string, object>;

                if (currency != null && currency.Count > 0)
                {
                    // UserCurrency keeps its "USD" default unless the currency object holds a
                    // user_currency key.
                    this.UserCurrency = currency.ContainsKey("user_currency") ? currency["user_currency"].ToString() : "USD";
                }
            }

            if (this.HasEmailPermission)
            {
                // Email is stored only when the token has the email permission, even if the
                // response contains the field.
                this.Email = userInformations.ContainsKey("email") ? userInformations["email"].ToString() : string.Empty;
            }

            if (userInformations.ContainsKey("picture"))
            {
                Dictionary<string, object> picture = userInformations["picture"] as Dictionary<string, object>;

                if (picture != null && picture.Count > 0)
                {
                    // picture["data"] is indexed directly without a ContainsKey check, so a
                    // picture object with no data key throws KeyNotFoundException.
                    Dictionary<string, object> data = picture["data"] as Dictionary<string, object>;

                    if (data != null && data.Count > 0)
                    {
                        this.ProfileImageUrl = data.ContainsKey("url") ? data["url"].ToString() : string.Empty;
                    }
                }
            }

            // The 250x250 image is requested separately through the picture edge. Its texture
            // arrives later in GetProfileImageResponse, after LoggedInCompleted has already fired.
            this.GetProfileImageForUserId(this.UserId, this.GetProfileImageResponse, 250, 250);

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("CompletionHandlerForUserInformations UserId ->{0} Name ->{1} Email ->{2} Currency -{3}", this.UserId, this.FacebookName, this.Email, this.UserCurrency), "LorlaNia");

            // Success is raised only after every profile field above has been assigned.
            this.FireLoggedInCompleted(true);
        }

        /// <summary>
        /// Kullanıcı profil bilgileri alındıktan sonra profil resmi almak için çağırılan fonksiyon.
        /// </summary>
        /// <param name="result">Kullanıcı profil resmi</param>
        private void GetProfileImageResponse(IGraphResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("GetProfileImageResponse Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                return;
            }
            // result.Texture is the decoded image body of the picture request. Listeners receive
            // the same texture that is stored here.
            this.ProfileImageTexture = result.Texture;
            if (GetProfileImageResponseEvent != null)
            {
                GetProfileImageResponseEvent(result.Texture);
            }
        }

        /// <summary>
        /// Yazma dahil tüm yetkiler aktif edilir.
        /// </summary>
        public void ReauthorizeWithPublishPermissions()
        {
            List<string> requiredPermissions = new List<string>();

            requiredPermissions.Add("publish_actions");

            // This opens the SDK login again for the publish permission. The outcome is read from
            // the token in CheckPublishPermissionResponse.
            FB.LogInWithPublishPermissions(requiredPermissions, this.ReauthorizeCallback);
        }

        /// <summary>
        /// Yetki isteği başarılıysa publish izni kontrol ediliyor, değilse işlem başarısız olarak bildiriliyor.
        /// </summary>
        /// <param name="result">Login sonucu</param>
        private void ReauthorizeCallback(ILoginResult result)
        {
            if (result != null && string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult))
            {
                this.CheckPublishPermission();
            }
            else
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("ReauthorizeCallback Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                this.FireReauthorizedCompleted(false);
            }
        }

        /// <summary>
        /// Publish action actif olup olmadığını atiflesip atifolmadığını kontrol ediyoruz.
        /// </summary>
        public void CheckPublishPermission()
        {
            // FacebookGraphApiVersion is prefixed to the path, so with its current value the path
            // starts at "me/".
            this.Api(string.Format("{0}me/permissions", FacebookGraphApiVersion), HttpMethod.GET, this.CheckPublishPermissionResponse);
        }

        /// <summary>
        /// Publish action için izin verilmemişse iznin kontrol et
        /// </summary>
        private void CheckPublishPermissionResponse(IGraphResult result)
        {
            if (result != null && string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult))
            {
                Debug.LogError(result.RawResult);

                // The permission is re-read from the local token, not parsed from the
                // /me/permissions response body.
                this.HasPublishPermission = AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
            }
            else
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("CheckPublishPermissionResponse Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
            }

            // Raised on both branches. On failure it reports whatever HasPublishPermission held
            // before this call.
            this.FireReauthorizedCompleted(this.HasPublishPermission);
        }

        /// <summary>
        /// Kullanıcıya ait profil resmi alma fonksiyonu.
        /// </summary>
        /// <param name="userId">Resmi alınacak kullanıcının id'si</param>
        /// <param name="complationHandler">Kullanıcı id'si varsa bu fonksiyon çalıştırılacak</param>
        public void GetProfileImageForUserId(string userId, FacebookDelegate<IGraphResult> complationHandler, int width, int height)
        {
            // Height comes before width in the query, which is the reverse of the parameter order.
            // For example, width 100 and height 50 becomes "picture?height=50&width=100".
            this.Api(string.Format("{0}{1}/picture?height={2}&width={3}", FacebookGraphApiVersion, userId, height, width), HttpMethod.GET, complationHandler);
        }

        /// <summary>
        /// Kullanıcı hesabına login olup olmadığınkontrol eden fonksiyon
        /// </summary>
        /// <returns>Login olduysa true olmadıysa false dönüyor</returns>
        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// FB'den çıkış yapan fonksiyon
        /// </summary>
        public void LogOut()
        {
            FB.LogOut();

            this.UserId = null;
            this.UserThirdPartyId = null;
            this.HasPublishPermission = false;
            this.Email = string.Empty;
        }

        /// <summary>
        /// Access token bilgisini dönen fonksiyon. (IsLogged olma durumunda valid geri dönüyor)
        /// Sürekli çekilince info request limit hatası alınıyor.Sadece login olma durumu içinde kullanılmalı.
        /// </summary>
        /// <returns>AccessToken dönüyor</returns>
        public AccessToken GetAccessToken()
        {
            return AccessToken.CurrentAccessToken;
        }

        /// <summary>
        /// Arkadaşlarımızdan oyunu oynayanları çekmeye yarayan ilk fonksiyon. Arkadaşlar okunabilmesi için user_friends izni aktif edilir.
        /// </summary>
        public void GetFriendsWhoPlayGame(Action<bool, IGraphResult> actionToInvoke = null)
        {
            // Without user_friends the call returns quietly, and actionToInvoke is never called.
            if (!this.HasFriendsPermission)
            {
                return;
            }

            // The handler is declared before it is assigned so the lambda can unsubscribe itself
            // after its first call.
            Action<bool, IGraphResult> getFriendsHandler = null;
            getFriendsHandler = (isSuccess, result) =>
            {
                actionToInvoke.SafeInvoke(isSuccess, result);
                // Every one-shot handler still subscribed is called on each completion. So with
                // two overlapping requests, the first reply reaches both callers, and the second
                // reply reaches neither.
                this.RequestFriendsForWhoPlayGameCompleted -= getFriendsHandler;
            };

            this.RequestFriendsForWhoPlayGameCompleted += getFriendsHandler;

            this.GetFriendsWhoPlayGame(this.CompletionHandlerForFriendsWhoPlayGame);
        }

        /// <summary>
        /// Arkadaşlarımızdan oyunu oynayanları çekmeye yarayan ikinci fonksiyon. Arkadaşlar okunabilmesi için user_friends izni aktif edilir.
        /// </summary>
        /// <param name="completionHandler">Arkadaşlar okunduktan sonra çağırılacak fonksiyon</param>
        public void GetFriendsWhoPlayGame(FacebookDelegate<IGraphResult> completionHandler)
        {
            this.Api(string.Format("{0}me/friends?fields=picture.type(square),name", FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
        }

        /// <summary>
        /// FB'den alınan arkadaşlar listesi.
        /// </summary>
        /// <param name="result">Arkadaş listesi</param>
        public void CompletionHandlerForFriendsWhoPlayGame(IGraphResult result)
        {
            // Error is compared to null here, not checked with IsNullOrEmpty as in the profile
            // handlers, so an empty error string counts as success.
            if (result != null && result.Error == null && !string.IsNullOrEmpty(result.RawResult))
            {
                this.FireRequestFriendsForWhoPlayGameCompleted(true, result);
            }
            else
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("CompletionHandlerForFriendsWhoPlayGame Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                this.FireRequestFriendsForWhoPlayGameCompleted(false, result);
            }
        }

        /// <summary>
        /// Arkadaşlarımızdan oyunu oynamayanları çekmeye yarayan ilk fonksiyon. Arkadaşlar okunabilmesi için user_friends izni aktif edilir.
        /// </summary>
        public void GetFriendsWhoNotPlayGame(Action<bool, IGraphResult> actionToInvoke = null)
        {
            // As with players, a missing friends permission means actionToInvoke is never called.
            if (!this.HasFriendsPermission)
            {
                return;
            }

            // This self-removing one-shot subscription has the same overlap behaviour as
            // GetFriendsWhoPlayGame.
            Action<bool, IGraphResult> getFriendsHandler = null;
            getFriendsHandler = (isSuccess, result) =>
            {
                actionToInvoke.SafeInvoke(isSuccess, result);
                this.RequestFriendsForWhoNotPlayGameCompleted -= getFriendsHandler;
            };

            this.RequestFriendsForWhoNotPlayGameCompleted += getFriendsHandler;

            this.GetFriendsWhoNotPlayGame(this.CompletionHandlerForFriendsWhoNotPlayGame);
        }

        /// <summary>
        /// Arkadaşlarımızdan oyunu oynamayanları çekmeye yarayan ikinci fonksiyon. Arkadaşlar okunabilmesi için user_friends izni aktif edilir.
        /// </summary>
        /// <param name="completionHandler">Arkadaşlar okunduktan sonra çağırılacak fonksiyon</param>
        public void GetFriendsWhoNotPlayGame(FacebookDelegate<IGraphResult> completionHandler)
        {
            // Only ids are requested, capped at 50 per page, and no later page is fetched.
            this.Api(string.Format("{0}me/invitable_friends?fields=id&limit=50", FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
        }

        /// <summary>
        /// FB'den alınan arkadaşlar listesi.
        /// </summary>
        /// <param name="result">Arkadaş listesi</param>
        public void CompletionHandlerForFriendsWhoNotPlayGame(IGraphResult result)
        {
            if (result != null && result.Error == null && !string.IsNullOrEmpty(result.RawResult))
            {
                this.FireRequestFriendsForWhoNotPlayGameCompleted(true, result);
            }
            else
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Success, string.Format("CompletionHandlerForFriendsWhoNotPlayGame Error -> {0}", result == null ? "Null" : result.Error), "LorlaNia");
                this.FireRequestFriendsForWhoNotPlayGameCompleted(false, result);
            }
        }

        /// <summary>
        /// Play Store versiyonu appinvite için bu fonksiyonu kullandık. Sadece kullanıcıya App üzerinden özel url dönüyor.
        /// </summary>
        /// <param name="completionHandler">App url alındıktan sonra çalıştırılacak fonksiyon</param>
        public void GetAppUrl(FacebookDelegate<IAppLinkResult> completionHandler)
        {
            // Before init this returns without ever calling completionHandler.
            if (this.IsInitialized())
            {
                FB.GetAppLink(completionHandler);
            }
        }

        /// <summary>
        /// Facebook'a tanımlı oyun için istek gönderen fonksiyon.
        /// </summary>
        /// <param name="message">Mesaj kutusu</param>
        /// <param name="title">İstek bölümünün altında yazılır </param>
        /// <param name="callback">Facebook arayüzü açılıp post gönderildikten sonra çalışacak fonksiyon. Recipt bilgileri geliyor ama kendi datasını gönderemiyoruz--callback that will be fired after game show.</param>
        /// <param name="to">İstek gönderilecek arkadaşların idleri.Boş olması halinde bütün arkadaşlar gözükür.</param>
        /// <param name="filters">Window içinde arkadaşları filtrelemek için açılacak seçenekler.Mesela sadece oyunu oynamayanlarıngözükmesini için "appusers" değeri verilebilir. Boş olması halinde applicable_to_only görünür</param>
        /// <param name="excludeIds">Window içindeki listeye dahil edilmeyecek oyunculara ait idler. Null bırakılabilir</param>
        /// <param name="data">Request durumunda maksimum arkadaşa mesaj gönder-Null bırakılabilir</param>
        public void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "")
        {
            // The arguments are passed in the SDK's order, which differs from this method's
            // parameter order. Title and callback move to the end.
            FB.AppRequest(
                       message,
                       to,
                       filters,
                       excludeIds,
                       maxRecipients,
                       data,
                       title,
                       callback);
        }

        /// <summary>
        /// Facebook'a tanımlı oyun için istek gönderen fonksiyon.
        /// </summary>
        /// <param name="message">Mesaj kutusu</param>
        /// <param name="title">İstek bölümünün altında yazılır </param>
        /// <param name="callback">Facebook arayüzü açılıp post gönderildikten sonra çalışacak fonksiyon. Recipt bilgileri geliyor ama kendi datasını gönderemiyoruz--callback that will be fired after game show.</param>
        /// <param name="to">İstek gönderilecek arkadaşların idleri.Boş olması halinde bütün arkadaşlar gözükür.</param>
        /// <param name="data">Request durumunda maksimum arkadaşa mesaj gönder-Null bırakılabilir</param>
        public void AppRequest(string message, OGActionType actionType, string objectId = "", string[] to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FB.AppRequest(message, actionType, objectId, to, data, title, callback);
        }

        /// <summary>
        /// Play Store versiyonu app invite için tanımlı olan fonksiyon
        /// </summary>
        /// <param name="appLinkUrl">Uygulama url'i</param>
        /// <param name="previewImageUrl">Uygulama resim url'i</param>
        /// <param name="callback">Facebook arayüzü açılıp post gönderildikten sonra çalışacak fonksiyon. Recipt bilgileri geliyor ama kendi datasını gönderemiyoruz--callback that will be fired after game show.</param>
        public void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
        {
            FB.Mobile.AppInvite(appLinkUrl, previewImageUrl, callback);
        }

        /// <summary>
        /// Farklı insanlara paylaşım yapmak için kullanılan fonksiyon. Facebook arayüzü açılıyor.
        /// </summary>
        /// <param name="contentUrl">Paylaşılmak istenen url</param>
        /// <param name="contentTitle">Paylaşılmak istenen title</param>
        /// <param name="contentDescription">Paylaşılmak istenen açıklama</param>
        /// <param name="photoUrl">Paylaşılmak istenen resim url'i</param>
        /// <param name="callback">Facebook arayüzü açılıp post gönderildikten sonra çalışacak fonksiyon. Recipt bilgileri geliyor ama kendi datasını gönderemiyoruz--callback that will be fired after game show at our time</param>
        public void ShareLink(Uri contentUrl = null, string contentTitle = "", string contentDescription = "", Uri photoUrl = null, FacebookDelegate<IShareResult> callback = null)
        {
            FB.ShareLink(contentUrl, contentTitle, contentDescription, photoUrl, callback);
        }

        /// <summary>
        /// Kullanıcı wallposta post atmak için kullanılır. Wallpost da ayrı bir task olduğu için create request ile ilgili bölüme dokunmuyor.
        /// </summary>
        /// <param name="toId">Kullanıcı id'si. Kullanıcının kendi walline post bırakmak için bu çağırılmak zorundadır.</param>
        /// <param name="callback">Facebook arayüzü açılıp post gönderildikten sonra çalışacak fonksiyon. Recipt bilgileri geliyor ama kendi datasını gönderemiyoruz--callback that will be fired after game show at our time</param>
        public void FeedShare(string toId = "", Uri linkUri = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri pictureUri = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            FB.FeedShare(toId, linkUri, linkName, linkCaption, linkDescription, pictureUri, mediaSource, callback);
        }

        /// <summary>
        /// Facebook'a server tarafından erişmek için kullanılan fonksiyon. Kullanıcının bu fonksiyonu kullanmadan önce login
        /// olmuş olması değerin doğru dönmesi için şarttır. Login, permission aktivate gibi kutulara da erişmek için kullanılabilir.
        /// </summary>
        /// <param name="query">İstek yolu , References altında genişçe anlatılmıştır</param>
        /// <param name="method">Bulunabilecek değerlerden biri Get, Post, Put, Deleye vb</param>
        /// <param name="complationHandler">İstek alındıktan sonra çalışacak fonksiyon</param>
        /// <param name="parameters">İstek parametreleri</param>
        public void Api(string query, HttpMethod method, FacebookDelegate<IGraphResult> complationHandler = null, Dictionary<string, string> parameters = null)
        {
            FB.API(query, method, complationHandler, parameters);
        }

        /// <summary>
        /// Send the request result score values to facebook
        /// </summary>
        /// <param name="actionType">Facebook tarafında tanımlı action type isimleri gönderiliyor. Mesela score alanına score diyoruz.</param>
        /// <param name="parameters">Facebook tarafında aggregate işlemine alınacak değerler.Score için score : 100 score olarak gönderilmeli</param>
        /// <param name="callback">Skor değerleri alındıktan sonra çalışacak fonksiyon</param>
        public void ShareAction(string actionType, Dictionary<string, string> parameters, FacebookDelegate<IGraphResult> callback = null)
        {
            // This builds a Graph path of the form "me/pliqgame:<actionType>" and posts parameters
            // as the action's fields.
            this.Api(string.Format("{0}me/{1}:{2}", FacebookGraphApiVersion, FacebookGameName, actionType), HttpMethod.POST, callback, parameters);
        }

        /// <summary>
        /// Kullanıcının üzerine gelen tüm istekleri okuyan fonksiyon.
        /// </summary>
        /// <param name="completionHandler">İstekler alındıktan sonra çalışacak fonksiyon.</param>
        public void GetRequestsSendToMe(FacebookDelegate<IGraphResult> completionHandler)
        {
            this.Api(string.Format("{0}me/apprequests?fields=from,action_type,id,message,object,created_time", FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
        }

        /// <summary>
        /// Facebook'dan bildirim silmeye yarayan fonksiyon. Kullanıcı bildirimleri Facebook'daki kendi alanında görüyor. Open graph'dan gelenleri okunduktan sonra silmek için kullanılıyor.
        /// </summary>
        /// <param name="requestId">Facebook'dan gelen bildirim id'si</param>
        /// <param name="completionHandler">Bildirim silindikten sonra çalışacak fonksiyon </param>
        public void DeleteFacebookRequests(string requestId, FacebookDelegate<IGraphResult> completionHandler)
        {
            // The request id alone is used as the Graph path, so the DELETE targets that object
            // directly.
            this.Api(requestId, HttpMethod.DELETE, completionHandler);
        }

        /// <summary>
        /// Login'den sonra Event firlatmasi icin
        /// </summary>
        /// <param name="isSuccessfull">isSuccessfull</param>    
        public void FireLoggedInCompleted(bool isSuccessfull)
        {
            // Listeners must subscribe before the asynchronous login finishes. The event is not
            // replayed to late subscribers.
            if (this.LoggedInCompleted != null)
            {
                this.LoggedInCompleted(isSuccessfull);
            }
        }

        /// <summary>
        /// Reauthorize Event firlatmasi icin
        /// </summary>
        /// <param name="isSuccessful">isSuccessful</param>    
        public void FireReauthorizedCompleted(bool isSuccessful)
        {
            if (this.ReauthorizedCompleted != null)
            {
                this.ReauthorizedCompleted(isSuccessful);
            }
        }

        public void FireRequestFriendsForWhoPlayGameCompleted(bool isSuccessful, IGraphResult result)
        {
            if (this.RequestFriendsForWhoPlayGameCompleted != null)
            {
                this.RequestFriendsForWhoPlayGameCompleted(isSuccessful, result);
            }
        }

        public void FireRequestFriendsForWhoNotPlayGameCompleted(bool isSuccessful, IGraphResult result)
        {
            if (this.RequestFriendsForWhoNotPlayGameCompleted != null)
            {
                this.RequestFriendsForWhoNotPlayGameCompleted(isSuccessful, result);
            }
        }

        /// <summary>
        /// Product satın alma için kullanıyoruz. Ödeme sağlayıcı olarak oyun içi kredileri facebook'a yükseltiliyor.
        /// Her bir pakete ait value değerleri ithalat/ihracat a verilerek ilgili paketin prod değeri alınıyor ve burada payment sağlayıcısına atılıyor.
        /// </summary>
        /// <param name="product">Pakete ait prod kodu</param>
        /// <param name="quantity">Satın alınan miktar</param>
        /// <param name="callback">Satın alma callback'i</param>
        /// <param name="quantityMin">Hide in browser</param>
        /// <param name="quantityMax">Hide in browser</param>
        /// <param name="requestId">Request id (for sell requests) to be included in response. Hide in browser</param>
        /// <param name="pricepointId">Hide in browser</param>
        /// <param name="testCurrency">Hide in browser</param>
        public void CanvasPay(string product, int quantity = 1, FacebookDelegate<IPayResult> callback = null, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null)
        {
            // The action is always "purchaseitem", and product is passed as the product
            // identifier.
            FB.Canvas.Pay(product, "purchaseitem", quantity, quantityMin, quantityMax, requestId, pricepointId, testCurrency, callback);
        }
    }
}
