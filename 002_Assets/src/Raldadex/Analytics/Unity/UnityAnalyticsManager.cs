/*
 * Logs events as Unity Analytics custom events, with the parameters passed as a name-to-value
 * dictionary.
 */
using System.Linq;

namespace Raldadex.Analytics.Unity
{
    /// <summary>
    /// Logs events as Unity Analytics custom events.
    /// </summary>
    public class UnityAnalyticsManager : IAnalyticsManager
    {
        public void LogGenericEvent(GenericAnalyticEvent analyticEvent, params AnalyticsParameter[] parameters)
        {
            LogEvent(analyticEvent.ToString(), parameters);
        }

        public void LogEvent(string eventName, params AnalyticsParameter[] parameters)
        {
            // ToDictionary throws when two parameters share a name, so names must be unique within
            // one event.
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters.ToDictionary(p => p.Name, p => p.Value));
        }
    }
}
