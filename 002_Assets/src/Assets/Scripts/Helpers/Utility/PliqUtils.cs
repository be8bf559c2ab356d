using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Helpers.Utility
{
    /// <summary>
    /// Clock, connection, device and server-session helpers shared by the game.
    /// </summary>
    public static class PliqUtils
    {
        private const string ServerTokenPrefName = "ServerToken";

        /// <summary>
        /// Local time, the same clock as the DateTime.Now that the callers mix with it.
        /// </summary>
        public static DateTime CurrentTime
        {
            get { return DateTime.Now; }
        }

        public static bool HasInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static string GetDeviceUniqueID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string GetServerToken()
        {
            return ObscuredPrefs.GetString(ServerTokenPrefName, string.Empty);
        }

        public static void SetServerToken(string token)
        {
            ObscuredPrefs.SetString(ServerTokenPrefName, token);
        }

        public static string GetNotificationSecret()
        {
            return Application.identifier;
        }

        public static string GetGameId()
        {
            return Application.identifier;
        }

        /// <summary>
        /// The ids as one JSON array string, quotes escaped: ["a","b"].
        /// </summary>
        public static string CreateJsonStringFromArrayWithBackSlashes(List<string> items)
        {
            return "[" + string.Join(",", items.Select(item => "\"" + item.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")) + "]";
        }

        /// <summary>
        /// The touches on the screen; the mouse counts as a touch where there are none.
        /// </summary>
        public static List<Touch> GetTouches()
        {
            var touches = Input.touches.ToList();
            if (touches.Count == 0 && Input.GetMouseButton(0))
            {
                touches.Add(new Touch { fingerId = -1, position = Input.mousePosition, phase = TouchPhase.Moved });
            }
            return touches;
        }

        public static T RandomElement<T>(this IList<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }

        public static T RandomElementRemove<T>(this IList<T> list)
        {
            var index = Random.Range(0, list.Count);
            var element = list[index];
            list.RemoveAt(index);
            return element;
        }

        /// <summary>
        /// Undoes a wipe's rotation and flip: z angle 0, positive x and y scale.
        /// </summary>
        public static void ResetZRotationAndFlip(this Transform transform)
        {
            var euler = transform.localEulerAngles;
            euler.z = 0f;
            transform.localEulerAngles = euler;

            var scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x);
            scale.y = Mathf.Abs(scale.y);
            transform.localScale = scale;
        }
    }
}
