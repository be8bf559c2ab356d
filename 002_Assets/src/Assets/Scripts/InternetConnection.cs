using System;
using Assets.Scripts.Helpers.Util;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Watches the device's reachability and tells when the connection comes back. Bound into the
    /// project container from the loading scene, so it is kept across scene loads.
    /// </summary>
    public class InternetConnection : MonoBehaviour
    {
        private bool _wasReachable;

        public event Action OnInternetReconnected;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _wasReachable = IsReachable;
        }

        private void Update()
        {
            var isReachable = IsReachable;
            if (isReachable && !_wasReachable)
            {
                OnInternetReconnected.SafeInvoke();
            }
            _wasReachable = isReachable;
        }

        private static bool IsReachable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }
    }
}
