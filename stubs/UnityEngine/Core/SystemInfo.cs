// Stand-in for UnityEngine.SystemInfo: the device's identity.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string _deviceId;

        /// <summary>Stable for this machine (DEVICE_ID overrides it); a test may set its own.</summary>
        public static string deviceUniqueIdentifier
        {
            get => _deviceId ?? (_deviceId = Environment.GetEnvironmentVariable("DEVICE_ID")
                ?? Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant());
            set => _deviceId = value;
        }
    }
}
