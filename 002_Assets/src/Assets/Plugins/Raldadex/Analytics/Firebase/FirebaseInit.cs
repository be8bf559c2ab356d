namespace Assets.Plugins.Raldadex.Analytics.Firebase
{
    /// <summary>
    /// Firebase start-up, shared by the remote config and analytics managers. The Firebase SDK used
    /// here needs no dependency check, so there is nothing to wait for.
    /// </summary>
    public class FirebaseInit
    {
    }
}
