// Prints, as they happen, what the game asked of the ad, push, analytics, sign-in, link and vibration stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Player
{
    public class Recorder
    {
        /// <summary>
        /// Each list is fetched through a lambda on every call, so a list that has been replaced by
        /// a new instance is still read.
        /// </summary>
        private static readonly (string label, Func<IList<string>> list)[] Sources =
        {
            ("ads", () => UnityEngine.Advertisements.Advertisement.Shows),
            ("push", () => OneSignal.Calls),
            ("facebook", () => Facebook.Unity.FB.Calls),
            ("analytics/firebase", () => Firebase.Analytics.FirebaseAnalytics.Events),
            ("analytics/unity", () => UnityEngine.Analytics.Analytics.Events),
            ("open url", () => UnityEngine.Application.OpenedUrls),
            ("vibrate", () => UnityEngine.Handheld.Calls),
        };

        /// <summary>
        /// _seen[i] holds how many entries of source i have already been printed or skipped.
        /// </summary>
        private readonly int[] _seen = new int[Sources.Length];

        public void Reset()
        {
            // Marks everything present now as seen, so the next Flush prints only later entries.
            for (var i = 0; i < Sources.Length; i++) _seen[i] = Sources[i].list().Count;
        }

        public void Flush(Action<string> output)
        {
            for (var i = 0; i < Sources.Length; i++)
            {
                var list = Sources[i].list();
                // A list that has shrunk, for example after being cleared, is read again from the
                // start: seen 5 and now 2 prints both entries.
                if (list.Count < _seen[i]) _seen[i] = 0;
                // The new entries are copied before printing, so the loop runs over a snapshot
                // rather than the live list.
                foreach (var entry in list.Skip(_seen[i]).ToList()) output?.Invoke($"[{Sources[i].label}] {entry}");
                // Counts from the list as it stands after printing.
                _seen[i] = list.Count;
            }
        }
    }
}
