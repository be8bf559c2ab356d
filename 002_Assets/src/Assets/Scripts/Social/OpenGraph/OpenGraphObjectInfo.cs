/*
 * Pairs an action type with an object type for one Open Graph share.
 */
namespace Assets.Scripts.Social.OpenGraph
{
    public class OpenGraphObjectInfo
    {
        public FacebookActionTypes FacebookActionType { get; set; }
        public FacebookAssociatedObjects FacebookAssociatedObject { get; set; }
    }
}
