/*
 * Turns AnalyticsParameter lists into Firebase Analytics parameters and logs them. A generic event
 * is logged under its enum member's name. Each parameter is converted by the runtime type of its
 * boxed value: whole numbers become long values, floating point numbers become doubles, and
 * everything else becomes text.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Plugins.Raldadex.Analytics.Firebase;
using Firebase.Analytics;

namespace Raldadex.Analytics.Firebase
{
    /// <summary>
    /// Logs events to Firebase Analytics. Integers go as long values, floating point numbers as
    /// doubles and everything else as text.
    /// </summary>
    public class FirebaseAnalyticsManager : IAnalyticsManager
    {
        public FirebaseAnalyticsManager(FirebaseInit firebaseInit)
        {
        }

        public void LogGenericEvent(GenericAnalyticEvent analyticEvent, params AnalyticsParameter[] parameters)
        {
            // GenericAnalyticEvent.start logs as the event name "start".
            LogEvent(analyticEvent.ToString(), parameters);
        }

        public void LogEvent(string eventName, params AnalyticsParameter[] parameters)
        {
            FirebaseAnalytics.LogEvent(eventName, parameters.Select(ToParameter).ToArray());
        }

        private static Parameter ToParameter(AnalyticsParameter parameter)
        {
            // Only boxed int and long take this branch; short, byte or decimal values fall through
            // to the text branch.
            if (parameter.Value is int || parameter.Value is long)
            {
                return new Parameter(parameter.Name, Convert.ToInt64(parameter.Value));
            }

            if (parameter.Value is float || parameter.Value is double)
            {
                return new Parameter(parameter.Name, Convert.ToDouble(parameter.Value));
            }

            // Strings and bools end up here. Invariant culture keeps the text the same on any
            // device locale, e.g. true becomes "True".
            return new Parameter(parameter.Name, Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
        }
    }
}
