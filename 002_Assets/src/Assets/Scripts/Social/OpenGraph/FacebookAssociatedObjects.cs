namespace Assets.Scripts.Social.OpenGraph
{
    /// <summary>
    /// Open Graph object names as defined on the Facebook side; the name is sent as text.
    /// </summary>
    public enum FacebookAssociatedObjects
    {
        Cup
    }
}
