// Stand-in for the OneSignal SDK 2.x state and notification types (global namespace).
using System.Collections.Generic;

public enum OSNotificationPermission
{
    NotDetermined = 0,
    Denied = 1,
    Authorized = 2
}

public class OSPermissionState
{
    public OSNotificationPermission status;
}

public class OSSubscriptionState
{
    public bool userSubscriptionSetting;
    public string userId;
    public string pushToken;
    public bool subscribed;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}

public class OSPermissionStateChanges
{
    public OSPermissionState to;
    public OSPermissionState from;
}

public class OSSubscriptionStateChanges
{
    public OSSubscriptionState to;
    public OSSubscriptionState from;
}

/// <summary>
/// Holds only body and additionalData; the OneSignal 2.x payload also carries title,
/// notificationID, launchURL and more.
/// </summary>
public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
