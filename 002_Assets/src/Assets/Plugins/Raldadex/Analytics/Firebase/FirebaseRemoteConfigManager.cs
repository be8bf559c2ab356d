namespace Assets.Plugins.Raldadex.Analytics.Firebase
{
    /// <summary>
    /// Remote config is not read by the game; the game config comes from GameConfigManager.
    /// </summary>
    public class FirebaseRemoteConfigManager
    {
        public FirebaseRemoteConfigManager(FirebaseInit firebaseInit)
        {
        }
    }
}
