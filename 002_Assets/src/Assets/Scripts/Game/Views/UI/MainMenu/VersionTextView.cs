/*
 * Shows the version string in a TextMeshPro label and rebuilds it whenever the version, build
 * version or config version reactive value changes. Only the part of the config version after a
 * single colon is appended, and the build version only triggers a refresh. Each subscription is
 * disposed with the game object through AddTo.
 */
using Assets.Scripts.Game.Models.Data;
using System.Text;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class VersionTextView : MonoBehaviour
    {
        private TextMeshProUGUI _text;
        private VersionData _versionData;

        [Inject]
        public void Initialize(VersionData versionData)
        {
            _versionData = versionData;
            _text = GetComponent<TextMeshProUGUI>();

            _versionData.Version.SubscribeOn(Scheduler.MainThread).Subscribe(s => RefreshText()).AddTo(gameObject);
            _versionData.BuildVersion.SubscribeOn(Scheduler.MainThread).Subscribe(s => RefreshText()).AddTo(gameObject);
            _versionData.ConfigVersion.SubscribeOn(Scheduler.MainThread).Subscribe(s => RefreshText()).AddTo(gameObject);
        }

        private void RefreshText()
        {
            try
            {
                string configVersion = "";
                // Example: config version "cfg:12" splits into two parts and adds "12", so version
                // "1.4" shows "1.412". A value with no colon, or with more than one, adds nothing.
                if (!string.IsNullOrEmpty(_versionData.ConfigVersion.Value))
                {
                    var configStrs = _versionData.ConfigVersion.Value.Split(':');
                    if (configStrs.Length == 2)
                    {
                        configVersion = configStrs[1];
                    }
                }
                _text.text = _versionData.Version.Value + configVersion;
            }
            catch (System.Exception e)
            {
                // Any exception is logged, and the label keeps its previous text.
                Debug.LogError("Config version error:" + e.Message);
            }
        }

        /// <summary>
        /// Appends the string after a " - " separator when the builder already has content; null or
        /// empty strings are skipped.
        /// </summary>
        private static void AddString(StringBuilder builder, string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            if (builder.Length > 0)
            {
                builder.Append(" - ");
            }

            builder.Append(str);
        }
    }
}
