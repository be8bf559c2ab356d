/*
 * Builds the full URL of each backend endpoint by putting a fixed path after a base address. Each
 * property is an expression-bodied getter, so the string is rebuilt on every read. A change to the
 * client environment's server URL therefore reaches the next request without any reset. The
 * notification endpoints are the exception: they use a fixed host of their own instead of
 * ServerUrl.
 */
using System;
using Assets.Scripts.Game.Controllers.ClientEnvironment;

namespace Assets.Scripts.Helpers.Request.Common
{
    public static class ConnectionController
    {
        /// <summary>
        /// Read from the ClientEnvironmentController singleton on every access. Every path below
        /// starts with "/", so a base that already ends in "/" would give a doubled slash.
        /// </summary>
        public static string ServerUrl => ClientEnvironmentController.Instance.ServerUrl;

        #region Common
        /// <summary>
        /// The path is simply appended to the base. For a base B, this gives B followed by
        /// "/data/getCommonDataFile", with no escaping or validation.
        /// </summary>
        public static String GetCommonDataFile => $"{ServerUrl}{"/data/getCommonDataFile"}";
        #endregion

        #region Data
        public static String UpdateCommonDataFile => $"{ServerUrl}{"/data/updateCommonDataFile"}";

        public static String GetGameDataFile => $"{ServerUrl}{"/data/getGameDataFile"}";
        public static String UpdateGameDataFile => $"{ServerUrl}{"/data/updateGameDataFile"}";
        #endregion

        #region Payment
        public static String PurchasePackUnity => $"{ServerUrl}{"/payment/purchasePackUnity"}";
        #endregion

        #region Ranking
        public static String GetGeneralRanking => $"{ServerUrl}{"/ranking/getGeneralLeaderboard"}";

        public static String GetLocalRanking => $"{ServerUrl}{"/ranking/getLocalLeaderboard"}";

        public static String GetChapterRanking => $"{ServerUrl}{"/ranking/getChapterLeaderboard"}";

        public static String GetLevelLeaderboard => $"{ServerUrl}{"/ranking/getLevelLeaderboard"}";
        #endregion

        #region Notification

        /// <summary>
        /// This host is written into the string, so switching the client environment does not move
        /// the notification calls. The same host is repeated in the next two properties, so
        /// changing it means editing all three.
        /// </summary>
        public static String SendNotification => $"{"http://test.notifications.example:8090"}{"/notification/sendNotification"}";

        public static String CancelNotification => $"{"http://test.notifications.example:8090"}{"/notification/cancelNotification"}";

        public static String CancelNotificationMultiple => $"{"http://test.notifications.example:8090"}{"/notification/cancelNotificationMultiple"}";

        #endregion

        #region User

        public static String CheckUserExist => $"{ServerUrl}{"/user/checkUserExist"}";
        public static String RegisterUser=> $"{ServerUrl}{"/user/registerUser"}";
        public static String RegisterUserWithFacebook=> $"{ServerUrl}{"/user/registerUserWithFacebook"}";
        
        public static String FacebookOverride=> $"{ServerUrl}{"/user/facebookOverride"}";

        public static String LoginUser => $"{ServerUrl}{"/user/loginUser"}";

        public static String SyncUserData => $"{ServerUrl}{"/user/syncUserData"}";

        public static String GetUserProfile => $"{ServerUrl}{"/user/getUserProfile"}";

        public static String UpdateUserName => $"{ServerUrl}{"/user/updateUserName"}";
        public static String DeleteUser => $"{ServerUrl}{"/user/deleteUser"}";
        public static String DeleteByUserId => $"{ServerUrl}{"/user/deleteByUserId"}";
        #endregion
    }
}
