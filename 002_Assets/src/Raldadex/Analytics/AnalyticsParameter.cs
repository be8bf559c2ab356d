namespace Raldadex.Analytics
{
    /// <summary>
    /// One named event value: a string, an integer, a floating point number or a bool.
    /// </summary>
    public class AnalyticsParameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public AnalyticsParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
