using UniRx;
using UnityEngine;

namespace Assets.Plugins.Raldadex.Vibration
{
    /// <summary>
    /// Vibration setting, kept in prefs across runs (on by default), and the device vibration that
    /// runs only while it is on.
    /// </summary>
    public class VibrationController
    {
        private const string ActivePref = "VibrationActive";

        public BoolReactiveProperty Active { get; private set; }

        public VibrationController()
        {
            Active = new BoolReactiveProperty(PlayerPrefs.GetInt(ActivePref, 1) == 1);
            Active.Subscribe(b => PlayerPrefs.SetInt(ActivePref, b ? 1 : 0));
        }

        /// <summary>
        /// The handheld vibration has a fixed length, so milliseconds is not applied.
        /// </summary>
        public void Vibrate(int milliseconds)
        {
            if (!Active.Value)
            {
                return;
            }

            Handheld.Vibrate();
        }
    }
}
