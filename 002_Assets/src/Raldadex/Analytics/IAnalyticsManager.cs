/*
 * Contract for analytics back ends: log an enum event or a named event.
 */
namespace Raldadex.Analytics
{
    public interface IAnalyticsManager
    {
        void LogGenericEvent(GenericAnalyticEvent analyticEvent, params AnalyticsParameter[] parameters);

        void LogEvent(string eventName, params AnalyticsParameter[] parameters);
    }
}
