/*
 * Sends POST requests to the notification endpoints. Each method builds a CreaHttpRequest with the
 * optional callback and adds two headers, secret and gameId, both read from PliqUtils. It then
 * adds its form fields and sends through SendRequest, so the 2 and 5 second timeouts apply. The
 * methods return right away and share no state; any result arrives only through the callback.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helpers.Request.Common;
using Assets.Scripts.Helpers.Utility;
using BestHTTP;

namespace Assets.Scripts.Helpers.Request.Notification
{
    public static class NotificationRequestHelper
    {
        public static void SendNotification(string templateId, string pushUserId, string sendAfter, OnRequestFinishedDelegate actionToInvoke = null)
        {
            var request = new CreaHttpRequest(new Uri(ConnectionController.SendNotification), HTTPMethods.Post, actionToInvoke);

            request.AddHeader("secret", PliqUtils.GetNotificationSecret());
            request.AddHeader("gameId", PliqUtils.GetGameId());
            request.AddField("templateId", templateId);
            request.AddField("pushUserId", pushUserId);
            
            // A null or empty sendAfter leaves the field out entirely rather than sending an empty
            // value.
            if (!string.IsNullOrEmpty(sendAfter))
            {
                request.AddField("sendAfter", sendAfter);
            }

            request.SendRequest();
        }

        public static void CancelNotification(string notificationId, OnRequestFinishedDelegate actionToInvoke = null)
        {
            var request = new CreaHttpRequest(new Uri(ConnectionController.CancelNotification), HTTPMethods.Post, actionToInvoke);

            request.AddHeader("secret", PliqUtils.GetNotificationSecret());
            request.AddHeader("gameId", PliqUtils.GetGameId());
            // The id is sent as given, with no check, so a null or empty id still goes out.
            request.AddField("notificationId", notificationId);

            request.SendRequest();
        }

        public static void CancelNotificationMultiple(List<string> notificationIds, OnRequestFinishedDelegate actionToInvoke = null)
        {
            var request = new CreaHttpRequest(new Uri(ConnectionController.CancelNotificationMultiple), HTTPMethods.Post, actionToInvoke);

            request.AddHeader("secret", PliqUtils.GetNotificationSecret());
            request.AddHeader("gameId", PliqUtils.GetGameId());
            // The whole list becomes one string field, produced by
            // CreateJsonStringFromArrayWithBackSlashes, rather than one field per id.
            request.AddField("notificationIds", PliqUtils.CreateJsonStringFromArrayWithBackSlashes(notificationIds));

            request.SendRequest();
        }
    }
}
