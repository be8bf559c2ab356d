/*
 * Sends every analytics event to several IAnalyticsManager back ends. Managers are called in the
 * order they were given to the constructor, and each one gets the same event and the same
 * parameters array.
 */
namespace Raldadex.Analytics.Combined
{
    /// <summary>
    /// Passes every event on to each of the managers it holds.
    /// </summary>
    public class CombinedAnalyticsManager : IAnalyticsManager
    {
        private readonly IAnalyticsManager[] _analyticsManagers;

        /// <summary>
        /// With no arguments the array is empty and every log call does nothing; a null array
        /// passed on purpose makes both loops throw.
        /// </summary>
        public CombinedAnalyticsManager(params IAnalyticsManager[] analyticsManagers)
        {
            _analyticsManagers = analyticsManagers;
        }

        public void LogGenericEvent(GenericAnalyticEvent analyticEvent, params AnalyticsParameter[] parameters)
        {
            // An exception from one manager ends the loop, so the managers after it in the array
            // do not get that event.
            foreach (var analyticsManager in _analyticsManagers)
            {
                analyticsManager.LogGenericEvent(analyticEvent, parameters);
            }
        }

        public void LogEvent(string eventName, params AnalyticsParameter[] parameters)
        {
            foreach (var analyticsManager in _analyticsManagers)
            {
                analyticsManager.LogEvent(eventName, parameters);
            }
        }
    }
}
