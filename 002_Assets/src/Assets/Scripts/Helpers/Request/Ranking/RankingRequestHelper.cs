/*
 * Requests leaderboard data with POST calls that are authorised by the server token. Each method
 * reads PliqUtils.GetServerToken and sends it as the x-access-token header. The response goes to
 * an optional CreaHTTPRequest.CreaHTTPResponseDelegate. The chapter call also sends a list of
 * friend ids and, if one is given, a chapter number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Raldadex.CreaBestHTTP.Model;
using Assets.Scripts.Helpers.Request.Common;
using Assets.Scripts.Helpers.Utility;
using BestHTTP;
using UnityEngine;

namespace Assets.Scripts.Helpers.Request.Ranking
{
    public static class RankingRequestHelper
    {
        public static void GetGlobalRanking(CreaHTTPRequest.CreaHTTPResponseDelegate callback = null)
        {
            // A missing token is only logged. The request is still built and sent, with the
            // missing value put in the header.
            if (string.IsNullOrEmpty(PliqUtils.GetServerToken()))
            {
                Debug.LogError("Token Not found");
            }

            var request = new CreaHTTPRequest(new Uri(ConnectionController.GetGeneralRanking), HTTPMethods.Post, callback);

            request.AddHeader("x-access-token", PliqUtils.GetServerToken());

            request.SendRequest();
        }

        public static void GetLocalRanking(CreaHTTPRequest.CreaHTTPResponseDelegate callback = null)
        {
            if (string.IsNullOrEmpty(PliqUtils.GetServerToken()))
            {
                Debug.LogError("Token Not found");
            }

            var request = new CreaHTTPRequest(new Uri(ConnectionController.GetLocalRanking), HTTPMethods.Post, callback);

            request.AddHeader("x-access-token", PliqUtils.GetServerToken());

            request.SendRequest();
        }

        public static void GetChapterRanking(List<string> facebookFriendsIds, int chapterId = -1, CreaHTTPRequest.CreaHTTPResponseDelegate callback = null)
        {
            if (string.IsNullOrEmpty(PliqUtils.GetServerToken()))
            {
                Debug.LogError("Token Not found");
            }

            // ToList is called on the argument, so a null facebookFriendsIds throws
            // ArgumentNullException before any request is created. An empty list still produces a
            // string, from CreateJsonStringFromArrayWithBackSlashes.
            var idsAsJsonString = PliqUtils.CreateJsonStringFromArrayWithBackSlashes(facebookFriendsIds.ToList());

            var request = new CreaHTTPRequest(new Uri(ConnectionController.GetChapterRanking), HTTPMethods.Post, callback);

            request.AddHeader("x-access-token", PliqUtils.GetServerToken());

            request.AddField("facebookFriendsIds", idsAsJsonString);
            // The default of -1, and also 0, leaves chapterId out of the request. For example,
            // passing 3 adds the field "chapterId" with the value "3".
            if (chapterId > 0)
            {
                request.AddField("chapterId", chapterId.ToString());
            }

            request.SendRequest();
        }
    }
}
