/*
 * Wraps the anti-cheat ObscuredPrefs store so callers read and write protected local preferences
 * by key through an instance that holds no state of its own.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Scripts.Data
{
	public class PlayerPrefsManager
	{
		public PlayerPrefsManager()
		{
		}

		public string GetPrefList(string key)
		{
			return ObscuredPrefs.GetString(key);
		}

		public void SetPrefBool(string key, bool val)
		{
			ObscuredPrefs.SetBool(key, val);
		}

		public void SetPrefDouble(string key, double val)
		{
			ObscuredPrefs.SetDouble(key, val);
		}

		public void SetPrefString(string key, string val)
		{
			ObscuredPrefs.SetString(key, val);
		}

		public void SetPrefInt(string key, int val)
		{
			ObscuredPrefs.SetInt(key, val);
		}

		public bool CheckPref(string key)
		{
			// A key counts as present only when reading it as a string gives a non-empty value, so
			// a stored empty string reads as absent.
			return ObscuredPrefs.GetString(key) != "" ? true : false;
		}
	}
}
