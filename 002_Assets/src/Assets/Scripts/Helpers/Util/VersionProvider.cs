namespace Assets.Scripts.Helpers.Util
{
    /// <summary>
    /// The running build's number, as the store build carries it.
    /// </summary>
    public class VersionProvider
    {
        private static VersionProvider _instance;

        public static VersionProvider Instance
        {
            get { return _instance ?? (_instance = new VersionProvider()); }
        }

        public int BuildNumber { get; private set; }

        private VersionProvider()
        {
            BuildNumber = 1;
        }
    }
}
