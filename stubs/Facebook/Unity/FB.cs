// Stand-in for Facebook.Unity.FB (sign-in service): logs in a local test account, answers Graph queries
// from the stand-in's own data, answers dialogs at once, records every call in FB.Calls; FB.TestLoginOutcome
// (set by a test or the player's `facebook` command) makes the following logins fail or be cancelled. Callbacks
// run at once, inside the call. The login is kept between runs, as the SDK keeps it on a device, in a file beside
// the player's preferences (PLAYERPREFS_FILE + ".facebook.json"): FB.Init restores it, FB.LogOut forgets it.
// All other state (switch included) is dropped when the engine is reset (EngineLoop.Reset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public delegate void InitDelegate();
        public delegate void HideUnityDelegate(bool isUnityShown);

        private static GameObject _session;
        private static bool _initialized;
        private static TestLoginOutcome _testLoginOutcome;

        public static readonly List<string> Calls = new List<string>();

        public static TestLoginOutcome TestLoginOutcome
        {
            get { Sync(); return _testLoginOutcome; }
            set { Sync(); _testLoginOutcome = value; }
        }

        public static bool IsInitialized { get { Sync(); return _initialized; } }

        public static bool IsLoggedIn { get { Sync(); return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Record("Init");
            _initialized = true;
            if (File.Exists(KeptLoginFile))
            {
                var kept = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(KeptLoginFile));
                AccessToken.CurrentAccessToken = new AccessToken(kept["access_token"], kept["user_id"], kept["permissions"].Split(','));
            }
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Record("ActivateApp");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            LogIn("LogInWithReadPermissions", permissions, callback);

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            LogIn("LogInWithPublishPermissions", permissions, callback);

        public static void LogOut()
        {
            Record("LogOut");
            AccessToken.CurrentAccessToken = null;
            File.Delete(KeptLoginFile);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Record("API " + method + " " + query + (formData == null ? "" : " " + string.Join("&", formData.Select(p => p.Key + "=" + p.Value))));
            var result = TestGraph.Answer(query, method, formData);
            callback?.Invoke(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            Request("AppRequest \"" + message + "\" title \"" + title + "\"", to, callback);

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null) =>
            Request("AppRequest " + actionType + " \"" + message + "\" object " + objectId, to, callback);

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null)
        {
            Record("ShareLink " + contentURL + " \"" + contentTitle + "\"");
            callback?.Invoke(Share());
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Record("FeedShare " + link + " \"" + linkCaption + "\"");
            callback?.Invoke(Share());
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Record("GetAppLink");
            callback?.Invoke(Result.Ok(new Dictionary<string, object>()));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Record("Mobile.AppInvite " + appLinkUrl);
                callback?.Invoke(IsLoggedIn ? Result.Ok(new Dictionary<string, object> { { "did_complete", true } }) : Result.Failed("Not logged in"));
            }
        }

        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
                string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Record("Canvas.Pay " + product + " x" + quantity);
                // This stub answers every call with a failed result. The SDK throws
                // InvalidOperationException when the Canvas interface is used off Canvas.
                callback?.Invoke(Result.Failed("Canvas payments are only available on Facebook Canvas."));
            }
        }

        private static void LogIn(string call, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var asked = permissions?.ToList() ?? new List<string>();
            Record(call + " " + string.Join(",", asked) + " -> " + _testLoginOutcome);
            Result result;
            if (_testLoginOutcome == TestLoginOutcome.Cancel)
                result = Result.Cancel();
            else if (_testLoginOutcome == TestLoginOutcome.Fail)
                result = Result.Failed("Login failed (test switch)");
            else
            {
                var granted = new List<string> { "public_profile" };
                var old = AccessToken.CurrentAccessToken;
                if (old != null) granted.AddRange(old.Permissions);
                granted.AddRange(asked);
                var token = new AccessToken("TEST-TOKEN-" + TestGraph.NewId(), TestGraph.UserId, granted.Distinct().ToList());
                AccessToken.CurrentAccessToken = token;
                var login = new Dictionary<string, object>
                {
                    { "access_token", token.TokenString },
                    { "user_id", token.UserId },
                    { "permissions", string.Join(",", token.Permissions) },
                    { "granted_permissions", string.Join(",", token.Permissions) },
                };
                File.WriteAllText(KeptLoginFile, JsonConvert.SerializeObject(login));
                result = Result.Ok(login);
            }
            callback?.Invoke(result);
        }

        private static void Request(string call, IEnumerable<string> to, FacebookDelegate<IAppRequestResult> callback)
        {
            Record(call);
            Result result;
            if (!IsLoggedIn)
                result = Result.Failed("Not logged in");
            else
            {
                var recipients = to?.ToList() ?? new List<string>();
                result = Result.Ok(new Dictionary<string, object> { { "request", TestGraph.NewId() }, { "to", string.Join(",", recipients) } });
            }
            callback?.Invoke(result);
        }

        private static Result Share() =>
            Result.Ok(new Dictionary<string, object> { { "post_id", TestGraph.UserId + "_" + TestGraph.NewId() } });

        private static string KeptLoginFile => PlayerPrefs.FilePath + ".facebook.json";

        private static void Record(string call)
        {
            Sync();
            Calls.Add(call);
        }

        private static void Sync()
        {
            // Unity's overloaded == reports a destroyed GameObject as null, while ReferenceEquals
            // still sees the object. A session object destroyed by the engine reset therefore
            // wipes all state. The very first call, with no object yet, only creates one.
            if (_session != null) return;
            if (!ReferenceEquals(_session, null))
            {
                _initialized = false;
                _testLoginOutcome = TestLoginOutcome.Succeed;
                AccessToken.CurrentAccessToken = null;
                Calls.Clear();
                TestGraph.Reset();
            }
            _session = new GameObject("[Facebook]");
            UnityEngine.Object.DontDestroyOnLoad(_session);
        }
    }
}
