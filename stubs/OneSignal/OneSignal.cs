// Stand-in for the OneSignal SDK 2.x (push service): records what it is given (Calls),
// registers this device as a test player once initialised with consent, and raises the permission and
// subscription observers on the frame after a state change (OneSignalDriver, a hidden frame-loop object).
// Consent and the subscription setting are kept in PlayerPrefs, as the SDK keeps them on the device.
// State is dropped when the engine is reset (EngineLoop.Reset).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class OneSignal
{
    public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public const string kOSSettingsAutoPrompt = "kOSSettingsAutoPrompt";
    public const string kOSSettingsInAppLaunchURL = "kOSSettingsInAppLaunchURL";
    public const string TestUserId = "test-push-player-1";
    public const string TestPushToken = "test-push-token-1";

    private const string ConsentPref = "OneSignal_UserProvidedConsent";
    private const string SubscriptionPref = "OneSignal_UserSubscriptionSetting";

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);
    public delegate void PermissionObservable(OSPermissionStateChanges stateChanges);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

    private static PermissionObservable _permissionObserver;
    private static SubscriptionObservable _subscriptionObserver;

    public static event PermissionObservable permissionObserver
    {
        add { Sync(); _permissionObserver += value; }
        remove { _permissionObserver -= value; }
    }

    public static event SubscriptionObservable subscriptionObserver
    {
        add { Sync(); _subscriptionObserver += value; }
        remove { _subscriptionObserver -= value; }
    }

    public static readonly List<string> Calls = new List<string>();

    private static OneSignalDriver _driver;
    private static UnityBuilder _builder;
    private static bool _requiresConsent;
    private static int _nextNotificationId;
    private static OSPermissionState _permission = new OSPermissionState();
    private static OSSubscriptionState _subscription = new OSSubscriptionState();

    public class UnityBuilder
    {
        public UnityBuilder Settings(Dictionary<string, bool> settings) { Record("Settings " + JsonSerializer.Serialize(settings)); return this; }
        public UnityBuilder SetRequiresUserPrivacyConsent(bool required) { _requiresConsent = required; Record("SetRequiresUserPrivacyConsent " + required); return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { Record("InFocusDisplaying " + display); return this; }
        /// <summary>
        /// The handler is dropped, so it never runs in this stub, unlike the SDK, which calls it
        /// when a notification arrives while the app is open.
        /// </summary>
        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { return this; }
        /// <summary>
        /// The handler is dropped, so it never runs in this stub, unlike the SDK, which calls it
        /// when the user opens a notification.
        /// </summary>
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { return this; }

        public void EndInit()
        {
            Record("EndInit");
            _builder = this;
        }
    }

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) => Record("SetLogLevel " + logLevel + " " + visualLevel);

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        Record("StartInit " + appID + " " + googleProjectNumber);
        _requiresConsent = false;
        return new UnityBuilder();
    }

    public static void UserDidProvideConsent(bool consent)
    {
        Record("UserDidProvideConsent " + consent);
        PlayerPrefs.SetInt(ConsentPref, consent ? 1 : 0);
    }

    public static bool UserProvidedConsent()
    {
        Sync();
        return PlayerPrefs.GetInt(ConsentPref, 0) == 1;
    }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        Sync();
        return new OSPermissionSubscriptionState { subscriptionStatus = Copy(_subscription) };
    }

    public static void SetSubscription(bool enable)
    {
        Record("SetSubscription " + enable);
        PlayerPrefs.SetInt(SubscriptionPref, enable ? 1 : 0);
    }

    /// <summary>
    /// Nothing is sent: the answer is made locally, from the stub's subscription state alone,
    /// unlike the SDK, which posts the notification to the OneSignal service and answers with the
    /// service's reply.
    /// </summary>
    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        Record("PostNotification " + JsonSerializer.Serialize(data));
        if (!_subscription.subscribed)
        {
            onFailure?.Invoke(new Dictionary<string, object> { { "errors", new List<object> { "This device is not subscribed to push." } } });
            return;
        }
        var id = "test-notification-" + ++_nextNotificationId;
        onSuccess?.Invoke(new Dictionary<string, object> { { "id", id }, { "recipients", 1 } });
    }

    /// <summary>
    /// Only recorded here, unlike the SDK, which removes the app's notifications from the device's
    /// notification tray.
    /// </summary>
    public static void ClearOneSignalNotifications() => Record("ClearOneSignalNotifications");

    internal static void Refresh()
    {
        var registered = _builder != null && (!_requiresConsent || PlayerPrefs.GetInt(ConsentPref, 0) == 1);
        if (registered && _permission.status != OSNotificationPermission.Authorized)
        {
            var from = Copy(_permission);
            _permission.status = OSNotificationPermission.Authorized;
            _permissionObserver?.Invoke(new OSPermissionStateChanges { from = from, to = Copy(_permission) });
        }
        var next = new OSSubscriptionState
        {
            userSubscriptionSetting = PlayerPrefs.GetInt(SubscriptionPref, 1) == 1,
            userId = registered ? TestUserId : null,
            pushToken = registered ? TestPushToken : null,
        };
        next.subscribed = registered && _permission.status == OSNotificationPermission.Authorized && next.userSubscriptionSetting;
        if (next.subscribed != _subscription.subscribed || next.userId != _subscription.userId
            || next.userSubscriptionSetting != _subscription.userSubscriptionSetting)
        {
            var from = _subscription;
            _subscription = next;
            _subscriptionObserver?.Invoke(new OSSubscriptionStateChanges { from = Copy(from), to = Copy(next) });
        }
    }

    private static void Record(string call)
    {
        Sync();
        Calls.Add(call);
    }

    private static void Sync()
    {
        if (_driver != null) return;
        Calls.Clear();
        _permissionObserver = null;
        _subscriptionObserver = null;
        _builder = null;
        _requiresConsent = false;
        _nextNotificationId = 0;
        _permission = new OSPermissionState();
        _subscription = new OSSubscriptionState { userSubscriptionSetting = PlayerPrefs.GetInt(SubscriptionPref, 1) == 1 };
        var go = new GameObject("[OneSignal]");
        Object.DontDestroyOnLoad(go);
        _driver = go.AddComponent<OneSignalDriver>();
    }

    private static OSPermissionState Copy(OSPermissionState s) => new OSPermissionState { status = s.status };

    private static OSSubscriptionState Copy(OSSubscriptionState s) => new OSSubscriptionState
    {
        userSubscriptionSetting = s.userSubscriptionSetting, userId = s.userId, pushToken = s.pushToken, subscribed = s.subscribed
    };
}

public class OneSignalDriver : MonoBehaviour
{
    private void Update() => OneSignal.Refresh();
}
