// Stand-in for Firebase.Analytics (analytics service): logged events are recorded in FirebaseAnalytics.Events.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public string Name { get; }
        public object Value { get; }

        public override string ToString() => Name + "=" + System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Holds each event as text like "name {a=1}" all process long; the real SDK has no such
        /// list.
        /// </summary>
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Events.Add(name + " {" + string.Join(", ", (parameters ?? new Parameter[0]).Select(p => p.ToString())) + "}");
    }
}
