/*
 * Exposes the application, build and config version strings as reactive properties.
 */
using Assets.Scripts.Helpers.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
	/// <summary>
	/// Holds the application, build and config versions
	/// </summary>
	public class VersionData
	{
	    public StringReactiveProperty Version { get; private set; }
        public StringReactiveProperty BuildVersion { get; private set; }
        public StringReactiveProperty ConfigVersion { get; private set; }

        public VersionData()
        {
            Version = new StringReactiveProperty(Application.version);
            // The build number from VersionProvider is converted to a string once, at
            // construction, while ConfigVersion starts empty.
            BuildVersion = new StringReactiveProperty(VersionProvider.Instance.BuildNumber.ToString());
            ConfigVersion = new StringReactiveProperty(string.Empty);
        }
    }
}
